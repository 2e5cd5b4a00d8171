// Stand-in for the Unity engine (UnityEngine.UI): the uGUI components the game uses, keeping their state
// (text, sprite, colour, values) and raising their events as a user's clicks, drags and edits would. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;
        public RectTransform rectTransform { get { return transform as RectTransform; } }
        public virtual void SetNativeSize() { }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public bool preserveAspect { get; set; }
        public override void SetNativeSize()
        {
            if (sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
        }
    }

    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
        public override void SetNativeSize()
        {
            if (texture != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(texture.width, texture.height);
        }
    }

    public class Text : MaskableGraphic
    {
        string content = string.Empty;
        public virtual string text
        {
            get { return content; }
            set
            {
                if (content == (value ?? string.Empty)) return;
                content = value ?? string.Empty;
                if (!meshDirty && GetComponents<IMeshModifier>().Length > 0) { meshDirty = true; UnityHost.AtNextFrame(RebuildMesh); }
            }
        }
        bool meshDirty;
        // The canvas's rebuild: one quad (6 vertices) per character, left to right by fontSize, handed to the mesh modifiers beside the text.
        void RebuildMesh()
        {
            meshDirty = false;
            if (destroyed) return;
            List<UIVertex> quads = new List<UIVertex>();
            for (int i = 0; i < content.Length; i++)
            {
                float x0 = i * fontSize, x1 = x0 + fontSize, y0 = 0f, y1 = -fontSize;
                foreach (Vector2 p in new[] { new Vector2(x0, y0), new Vector2(x1, y0), new Vector2(x1, y1), new Vector2(x1, y1), new Vector2(x0, y1), new Vector2(x0, y0) })
                    quads.Add(new UIVertex { position = new Vector3(p.x, p.y, 0f), color = color });
            }
            VertexHelper helper = new VertexHelper();
            helper.AddUIVertexTriangleStream(quads);
            foreach (IMeshModifier m in GetComponents<IMeshModifier>()) m.ModifyMesh(helper);
        }
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public float lineSpacing { get; set; } = 1f;

        // No font is rendered here: each character takes fontSize in width, each line 1.2 * fontSize in height.
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string line in content.Split('\n')) longest = Math.Max(longest, line.Length);
                return longest * fontSize;
            }
        }
        public float preferredHeight { get { return content.Split('\n').Length * fontSize * 1.2f * lineSpacing; } }
    }


    public struct ColorBlock
    {
        public Color normalColor { get; set; }
        public Color disabledColor { get; set; }
        public static ColorBlock defaultColorBlock
        {
            get { return new ColorBlock { normalColor = Color.white, disabledColor = new Color(0.78f, 0.78f, 0.78f, 0.5f) }; }
        }
    }

    public struct SpriteState
    {
        public Sprite highlightedSprite { get; set; }
        public Sprite pressedSprite { get; set; }
        public Sprite disabledSprite { get; set; }
    }

    public struct Navigation
    {
        public enum Mode { None = 0, Horizontal = 1, Vertical = 2, Automatic = 3, Explicit = 4 }
        public Mode mode { get; set; }
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
    }

    public class Selectable : UIBehaviour, IMoveHandler, IPointerDownHandler, IPointerUpHandler, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
    {
        public enum Transition { None = 0, ColorTint = 1, SpriteSwap = 2, Animation = 3 }
        bool isInteractable = true;
        /// <summary>
        /// Only the flag changes; colors, spriteState and transition are stored but never applied
        /// to any graphic, unlike Unity, which retints or swaps sprites on state changes.
        /// </summary>
        public bool interactable { get { return isInteractable; } set { isInteractable = value; } }
        public ColorBlock colors { get; set; } = ColorBlock.defaultColorBlock;
        public SpriteState spriteState { get; set; }
        public Transition transition { get; set; } = Transition.ColorTint;

        public override bool IsActive() { return base.IsActive(); }
        public virtual bool IsInteractable() { return isInteractable; }
        public virtual void Select()
        {
            if (EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject);
        }
        /// <summary>The scene's explicit navigation: a move selects the neighbour set for its direction.</summary>
        public Navigation navigation { get; set; }
        public virtual void OnMove(AxisEventData eventData)
        {
            Navigation n = navigation;
            Selectable next = eventData.moveDir == MoveDirection.Up ? n.selectOnUp : eventData.moveDir == MoveDirection.Down ? n.selectOnDown
                : eventData.moveDir == MoveDirection.Left ? n.selectOnLeft : eventData.moveDir == MoveDirection.Right ? n.selectOnRight : null;
            if (next != null && next.IsActive() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(next.gameObject);
        }
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsInteractable() && EventSystem.current != null) EventSystem.current.SetSelectedGameObject(gameObject, eventData);
        }
        public virtual void OnPointerUp(PointerEventData eventData) { }
        public virtual void OnPointerEnter(PointerEventData eventData) { }
        public virtual void OnPointerExit(PointerEventData eventData) { }
        public virtual void OnSelect(BaseEventData eventData) { }
        public virtual void OnDeselect(BaseEventData eventData) { }
    }

    public class Button : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        ButtonClickedEvent clicked = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get { return clicked; } }

        void Press()
        {
            if (!IsActive() || !IsInteractable()) return;
            clicked.Invoke();
        }
        /// <summary>
        /// Any pointer button presses the button here; Unity's Button ignores every button but the
        /// left one.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { Press(); }
        public virtual void OnSubmit(BaseEventData eventData) { Press(); }
    }

    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        bool on;
        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();
        public bool isOn
        {
            get { return on; }
            set
            {
                if (on == value) return;
                on = value;
                onValueChanged.Invoke(on);
            }
        }
        /// <summary>
        /// Any pointer button flips the toggle here, while Unity's answers only the left button.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
        public virtual void OnSubmit(BaseEventData eventData) { if (IsActive() && IsInteractable()) isOn = !isOn; }
    }

    /// <summary>
    /// Holds no toggles, so turning one on leaves the others as they are, unlike Unity's group,
    /// which switches the rest off.
    /// </summary>
    public class ToggleGroup : UIBehaviour { }

    public class Slider : Selectable
    {
        [Serializable] public class SliderEvent : UnityEvent<float> { }
        float current;
        public SliderEvent onValueChanged { get; set; } = new SliderEvent();
        public float maxValue { get; set; } = 1f;
        public virtual float value
        {
            get { return current; }
            set
            {
                // The bottom of the range is always 0 here, as there is no minValue; with maxValue
                // 5, for example, setting 7 stores 5 and setting -1 stores 0.
                float v = Mathf.Clamp(value, 0f, maxValue);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(current);
            }
        }
        /// <summary>Left/right navigation steps the value by a tenth of the range, as Unity's Slider does.</summary>
        public override void OnMove(AxisEventData eventData)
        {
            float step = maxValue * 0.1f;
            if (eventData.moveDir == MoveDirection.Left) value -= step;
            else if (eventData.moveDir == MoveDirection.Right) value += step;
            else base.OnMove(eventData);
        }
    }

    public class Scrollbar : Selectable
    {
        [Serializable] public class ScrollEvent : UnityEvent<float> { }
        float current;
        public ScrollEvent onValueChanged { get; set; } = new ScrollEvent();
        public float size { get; set; } = 0.2f;
        public float value
        {
            get { return current; }
            set
            {
                float v = Mathf.Clamp01(value);
                if (v == current) return;
                current = v;
                onValueChanged.Invoke(current);
            }
        }
    }

    public class ScrollRect : UIBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        Vector2 normalized = new Vector2(0f, 1f);
        public RectTransform content { get; set; }
        public bool vertical { get; set; } = true;
        public MovementType movementType { get; set; } = MovementType.Elastic;
        public Scrollbar horizontalScrollbar { get; set; }
        public Scrollbar verticalScrollbar { get; set; }
        public ScrollRectEvent onValueChanged { get; set; } = new ScrollRectEvent();
        public float horizontalNormalizedPosition { get { return normalized.x; } set { SetNormalized(new Vector2(value, normalized.y)); } }
        public float verticalNormalizedPosition { get { return normalized.y; } set { SetNormalized(new Vector2(normalized.x, value)); } }
        void SetNormalized(Vector2 v)
        {
            if (movementType == MovementType.Clamped) v = new Vector2(Mathf.Clamp01(v.x), Mathf.Clamp01(v.y));
            if (v == normalized) return;
            // Only the stored position, the scrollbars and the event change; the content is not
            // moved, whereas Unity shifts the content to match.
            normalized = v;
            if (horizontalScrollbar != null) horizontalScrollbar.value = v.x;
            if (verticalScrollbar != null) verticalScrollbar.value = v.y;
            onValueChanged.Invoke(v);
        }
        public virtual void SetLayoutVertical() { }
        public virtual void OnBeginDrag(PointerEventData eventData) { }
        public virtual void OnDrag(PointerEventData eventData)
        {
            RectTransform vp = transform as RectTransform;
            if (content == null || vp == null) return;
            // For example, content 1000 high in a 400 high view gives a range of 600, so a drag of
            // 60 upwards lowers verticalNormalizedPosition by 0.1; there is no inertia or elastic
            // pull-back as in Unity, and horizontal drags do nothing.
            float range = content.sizeDelta.y - vp.sizeDelta.y;
            if (vertical && range > 0) verticalNormalizedPosition -= eventData.delta.y / range;
        }
        public virtual void OnEndDrag(PointerEventData eventData) { }
    }

    public class InputField : Selectable, IPointerClickHandler, ISubmitHandler
    {
        [Serializable] public class SubmitEvent : UnityEvent<string> { }
        [Serializable] public class OnChangeEvent : UnityEvent<string> { }
        string content = string.Empty;
        bool focused;
        int caret;

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();
        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();
        public int caretPosition { get { return caret; } set { caret = Mathf.Clamp(value, 0, content.Length); } }

        public string text
        {
            get { return content; }
            set
            {
                string v = value ?? string.Empty;
                if (v == content) return;
                content = v;
                caret = Math.Min(caret, content.Length);
                UpdateLabel();
                onValueChanged.Invoke(content);
            }
        }

        /// <summary>What typing and confirming a text does (the host's "type" command).</summary>
        public void TypeAndEndEdit(string value)
        {
            ActivateInputField();
            text = value;
            caret = content.Length;
            DeactivateInputField();
            onEndEdit.Invoke(content);
        }

        public void ActivateInputField() { focused = true; }
        public void DeactivateInputField() { focused = false; }
        /// <summary>
        /// Does nothing here; Unity's copies the text into the field's text component.
        /// </summary>
        protected void UpdateLabel() { }
        protected override void Start() { base.Start(); UpdateLabel(); }
        protected virtual void LateUpdate() { }
        public virtual void OnPointerClick(PointerEventData eventData) { ActivateInputField(); }
        public virtual void OnSubmit(BaseEventData eventData) { ActivateInputField(); }
        public override void OnDeselect(BaseEventData eventData) { DeactivateInputField(); base.OnDeselect(eventData); }
        public override void OnPointerDown(PointerEventData eventData) { base.OnPointerDown(eventData); }
    }

    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class OptionData
        {
            public OptionData() { }
            public OptionData(string text) { this.text = text; }
            public string text { get; set; }
        }
        [Serializable] public class DropdownEvent : UnityEvent<int> { }
        int current;
        public List<OptionData> options { get; set; } = new List<OptionData>();
        public Text captionText { get; set; }
        public DropdownEvent onValueChanged { get; set; } = new DropdownEvent();
        public int value
        {
            get { return current; }
            set
            {
                int v = options.Count == 0 ? 0 : Mathf.Clamp(value, 0, options.Count - 1);
                if (v == current) return;
                current = v;
                RefreshShownValue();
                onValueChanged.Invoke(current);
            }
        }
        public void AddOptions(List<string> texts) { foreach (string t in texts) options.Add(new OptionData(t)); RefreshShownValue(); }
        public void ClearOptions() { options.Clear(); current = 0; RefreshShownValue(); }
        public void RefreshShownValue()
        {
            if (captionText != null) captionText.text = current < options.Count ? options[current].text : string.Empty;
        }
        public virtual void OnPointerClick(PointerEventData eventData) { Show(); }
        public virtual void OnSubmit(BaseEventData eventData) { Show(); }
        // a tap opens the list: a child "Dropdown List" with one button "Item i: text" per option; a tap on one picks it
        public void Show()
        {
            if (!IsActive() || !IsInteractable() || List() != null) return;
            GameObject list = new GameObject("Dropdown List");
            list.transform.SetParent(transform, false);
            for (int i = 0; i < options.Count; i++)
            {
                int index = i;
                GameObject item = new GameObject("Item " + i + ": " + options[i].text, typeof(Button));
                item.transform.SetParent(list.transform, false);
                item.GetComponent<Button>().onClick.AddListener(() => { value = index; Hide(); });
            }
        }
        public void Hide()
        {
            GameObject list = List();
            if (list != null) Destroy(list);
        }
        GameObject List()
        {
            for (int i = 0; i < transform.childCount; i++) if (transform.GetChild(i).name == "Dropdown List") return transform.GetChild(i).gameObject;
            return null;
        }
    }

    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }
        public Vector2 referenceResolution { get; set; } = new Vector2(800, 600);
        public ScaleMode uiScaleMode { get; set; }
        public float matchWidthOrHeight { get; set; }

        protected override void OnEnable() { Handle(); }
        void Update() { Handle(); }
        // as Unity sizes a root canvas: its RectTransform is the screen divided by the scaler's scale factor
        void Handle()
        {
            RectTransform rt = GetComponent<RectTransform>();
            if (rt == null || rt.parent != null) return;
            // ConstantPhysicalSize gives scale 1 here, where Unity derives it from the screen DPI.
            // For ScaleWithScreenSize, a 1080 by 1920 screen, an 800 by 600 reference and match 0
            // give scale 1080/800 = 1.35, so the canvas becomes 800 by about 1422.
            float scale = uiScaleMode != ScaleMode.ScaleWithScreenSize ? 1f : Mathf.Pow(2f, Mathf.Lerp((float)Math.Log(Screen.width / referenceResolution.x, 2), (float)Math.Log(Screen.height / referenceResolution.y, 2), matchWidthOrHeight));
            rt.sizeDelta = new Vector2(Screen.width / scale, Screen.height / scale);
        }
    }

    public class ContentSizeFitter : UIBehaviour
    {
        public enum FitMode { Unconstrained = 0, MinSize = 1, PreferredSize = 2 }
        public FitMode horizontalFit { get; set; }
        public FitMode verticalFit { get; set; }
        RectTransform rect { get { return transform as RectTransform; } }
        // A fitter sizes its object to the preferred size of its Text (the only layout element the game fits).
        public virtual void SetLayoutHorizontal()
        {
            Text t = FitText();
            // MinSize is treated like Unconstrained here, whereas Unity sizes the object to the
            // layout's minimum.
            if (horizontalFit == FitMode.PreferredSize && t != null) rect.sizeDelta = new Vector2(t.preferredWidth, rect.sizeDelta.y);
        }
        public virtual void SetLayoutVertical()
        {
            Text t = FitText();
            if (verticalFit == FitMode.PreferredSize && t != null) rect.sizeDelta = new Vector2(rect.sizeDelta.x, t.preferredHeight);
        }
        Text FitText()
        {
            foreach (Component c in gameObject.components) if (c is Text t) return t;
            return null;
        }
    }

    public class Mask : UIBehaviour
    {
    }

    public struct UIVertex
    {
        public Vector3 position;
        public Color color;
    }

    public class VertexHelper : IDisposable
    {
        readonly List<UIVertex> stream = new List<UIVertex>();
        public void Clear() { stream.Clear(); }
        public void GetUIVertexStream(List<UIVertex> output) { output.Clear(); output.AddRange(stream); }
        public void AddUIVertexTriangleStream(List<UIVertex> verts) { stream.AddRange(verts); }
        public void Dispose() { }
    }

    public interface IMeshModifier
    {
        void ModifyMesh(Mesh mesh);
        void ModifyMesh(VertexHelper verts);
    }
}

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool blocksRaycasts { get; set; } = true;
    }
}
