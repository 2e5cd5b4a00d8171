// Stand-in for the Unity engine (UnityEngine.EventSystems): the event system, its event data and handler interfaces.
// The input module's part is small: Submit/Cancel/axis presses fed by the host reach the selected object.
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public interface IEventSystemHandler { }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }
    public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData eventData); }
    public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData eventData); }
    public interface IMoveHandler : IEventSystemHandler { void OnMove(AxisEventData eventData); }
    public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData eventData); }
    public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
    public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
    public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }

    public enum MoveDirection { Left = 0, Up = 1, Right = 2, Down = 3, None = 4 }

    public class BaseEventData
    {
        /// <summary>
        /// The eventSystem argument is ignored and nothing is stored, unlike Unity, whose
        /// BaseEventData keeps the event system and exposes state such as the selected object and
        /// input module.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
        public Vector2 position { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 delta { get; set; }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }
        public MoveDirection moveDir { get; set; } = MoveDirection.None;
    }

    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public static class ExecuteEvents
    {
        /// <summary>Calls the handlers of type T on the object, or on its nearest parent that has one.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, Action<T> handler) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                List<T> found = new List<T>();
                foreach (Component c in t.gameObject.components.ToArray())
                    if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled)) found.Add(h);
                if (found.Count == 0) continue;
                foreach (T h in found) UnityHost.Guard(() => handler(h));
                return t.gameObject;
            }
            return null;
        }
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem currentSystem;
        GameObject selected;

        public static EventSystem current
        {
            get { return currentSystem != null && !currentSystem.destroyed ? currentSystem : null; }
            set { currentSystem = value; }
        }

        public GameObject currentSelectedGameObject { get { return selected != null ? selected : null; } }
        public GameObject firstSelectedGameObject { get; set; }

        protected override void OnEnable() { if (current == null) current = this; }
        protected override void OnDisable() { if (current == this) current = null; }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, new BaseEventData(this)); }
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (this.selected == selected) return;
            GameObject old = this.selected;
            this.selected = selected;
            // Deselect and select go up the hierarchy here, so a parent's handler runs when the
            // object has none. Unity's SetSelectedGameObject sends them only to the object itself,
            // and it also guards against selecting again from inside these handlers.
            if (old != null) ExecuteEvents.ExecuteHierarchy<IDeselectHandler>(old, h => h.OnDeselect(pointer));
            if (selected != null) ExecuteEvents.ExecuteHierarchy<ISelectHandler>(selected, h => h.OnSelect(pointer));
        }

        // The standalone input module's part: navigation keys, Submit and Cancel go to the selected object.
        protected virtual void Update()
        {
            if (current != this) return;
            float h = Input.GetAxisRaw("Horizontal"), v = Input.GetAxisRaw("Vertical");
            // the pad's direction buttons navigate as the axes do (the Vita's input settings map them to Horizontal/Vertical)
            if (h == 0) h = Input.GetButton("Dright") ? 1 : Input.GetButton("Dleft") ? -1 : 0;
            if (v == 0) v = Input.GetButton("Dup") ? 1 : Input.GetButton("Ddown") ? -1 : 0;
            if ((selected == null || !selected.activeInHierarchy) && firstSelectedGameObject != null && firstSelectedGameObject.activeInHierarchy && v != 0) { SetSelectedGameObject(firstSelectedGameObject); return; }
            if (selected == null) return;
            // A move event is sent on every frame that the axis or D-pad is held. Unity's
            // standalone input module sends one move and then repeats only after a delay at a
            // fixed rate.
            if (h != 0 || v != 0)
            {
                AxisEventData axis = new AxisEventData(this);
                axis.moveDir = Math.Abs(h) > Math.Abs(v) ? (h > 0 ? MoveDirection.Right : MoveDirection.Left) : (v > 0 ? MoveDirection.Up : MoveDirection.Down);
                ExecuteEvents.ExecuteHierarchy<IMoveHandler>(selected, x => x.OnMove(axis));
            }
            if (Input.GetButtonDown("Submit")) ExecuteEvents.ExecuteHierarchy<ISubmitHandler>(selected, x => x.OnSubmit(new BaseEventData(this)));
            if (Input.GetButtonDown("Cancel")) ExecuteEvents.ExecuteHierarchy<ICancelHandler>(selected, x => x.OnCancel(new BaseEventData(this)));
        }
    }
}
