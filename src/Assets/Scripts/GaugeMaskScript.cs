/*
 * Hides part of a gauge by sliding this mask rect one way and its target rects the opposite way by
 * the same amount, so a target parented under the mask keeps its screen place while the mask edge
 * moves. LateUpdate passes value to MaskFunc only when value or type has changed since the last
 * call. MaskFunc turns value into a signed offset for SetPosition.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Makes LateUpdate run in the editor too, so Inspector edits preview the gauge.
/// </summary>
[ExecuteInEditMode] //Editor拡張
public class GaugeMaskScript : MonoBehaviour {
    public Slider slider;
    public GameObject[] targets;

    public enum Type {
        LeftToRight,
        RightToLeft,
        TopToBottom,
        BottomToTop,
    }

    [SerializeField]
    Type type;

    [Range(0f, 1f)]
    public float value = 1f;
    private float prevValue;
    private Type prevType;

    private void Awake() {
        prevValue = value;
    }

	// Use this for initialization
	void Start ()
    {
	}

    private void LateUpdate() {
        if (slider != null) {
            // An assigned slider overrides the Inspector value each frame.
            value = slider.value;
        }

        if (value != prevValue || type != prevType) {
            MaskFunc();
        }
    }

    private void MaskFunc() {
        RectTransform RT = this.GetComponent<RectTransform>();

        RectTransform[] targetRTs = new RectTransform[targets.Length];

        for (int i = 0; i < targetRTs.Length; i++) {
            targetRTs[i] = targets[i].GetComponent<RectTransform>();
        }

        float setValue = 0f;

        switch (type) {
            case Type.LeftToRight:
            case Type.RightToLeft:
                // A width of 200 with value 0.25 gives 150 hidden pixels; value 1 gives 0.
                setValue = RT.sizeDelta.x * (1f - value);
                break;
            case Type.TopToBottom:
            case Type.BottomToTop:
                setValue = RT.sizeDelta.y * (1f - value);
                break;
        }

        switch (type) {
            case Type.LeftToRight:
            case Type.TopToBottom:
                SetPosition(RT, targetRTs, setValue);
                break;
            case Type.RightToLeft:
            case Type.BottomToTop:
                // The reversed directions negate the offset: 150 puts the mask at +150 and the
                // targets at -150 on that axis.
                SetPosition(RT, targetRTs, -setValue);
                break;
        }

        prevValue = value;
        prevType = type;
    }

    void SetPosition(RectTransform RT, RectTransform[] targetRTs, float setValue) {
        switch(type) {
            case Type.LeftToRight:
            case Type.RightToLeft:
                RT.SetAnchoredPositionX(-setValue);
                // The unused axis is zeroed, so switching between horizontal and vertical types
                // clears the old offset.
                RT.SetAnchoredPositionY(0f);
                for (int i = 0; i < targetRTs.Length; i++) {
                    targetRTs[i].SetAnchoredPositionX(setValue);
                    targetRTs[i].SetAnchoredPositionY(0f);
                }
                break;
            case Type.TopToBottom:
            case Type.BottomToTop:
                RT.SetAnchoredPositionY(-setValue);
                RT.SetAnchoredPositionX(0f);
                for (int i = 0; i < targetRTs.Length; i++) {
                    targetRTs[i].SetAnchoredPositionY(setValue);
                    targetRTs[i].SetAnchoredPositionX(0f);
                }
                break;
        }
    }
}
