/*
 * Every frame, and once in Start, sets the x and y local scale of each target object to (width /
 * height × reference height) / reference width. Width and height are the RectTransform sizeDelta
 * truncated to whole numbers, and the reference size comes from the CanvasScaler.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoScreenMatch : MonoBehaviour {
    [SerializeField] GameObject[] targetObjects;

    void Awake()
    {
    }
    // Use this for initialization
    void Start () {
		Canvas c = GetComponent<Canvas>();
		CanvasScaler cs = GetComponent<CanvasScaler>();

        int w = (int)GetComponent<RectTransform>().sizeDelta.x;
        int h = (int)GetComponent<RectTransform>().sizeDelta.y;

		// Example: reference 1280×720 with a 1920×1080 rect gives 1920/1080 × 720 = 1280, so scale
		// 1; a wider 2400×1080 rect gives 1600 / 1280 = 1.25.
		float aspect = (float)w / (float)h * cs.referenceResolution.y;
        for (int i = 0; i < targetObjects.Length; i++)
        {
            targetObjects [i].transform.SetLocalScaleX (aspect / cs.referenceResolution.x);
            targetObjects [i].transform.SetLocalScaleY (aspect / cs.referenceResolution.x);
        }


    }

    // Update is called once per frame
    void Update () {
        Canvas c = GetComponent<Canvas>();
        CanvasScaler cs = GetComponent<CanvasScaler>();

        int w = (int)GetComponent<RectTransform>().sizeDelta.x;
        int h = (int)GetComponent<RectTransform>().sizeDelta.y;

        float aspect = (float)w / (float)h * cs.referenceResolution.y;
        for (int i = 0; i < targetObjects.Length; i++)
        {
            targetObjects[i].transform.SetLocalScaleX(aspect / cs.referenceResolution.x);
            targetObjects[i].transform.SetLocalScaleY(aspect / cs.referenceResolution.x);
        }
    }
}
