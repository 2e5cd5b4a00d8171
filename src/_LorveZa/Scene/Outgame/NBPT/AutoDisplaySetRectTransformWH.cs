/*
 * Keeps this object's RectTransform sizeDelta equal to that of the assigned Canvas object. It
 * copies the size once in Awake, then copies it again in LateUpdate on any frame where the two
 * differ.
 */
using UnityEngine;

public class AutoDisplaySetRectTransformWH : MonoBehaviour
{

    [SerializeField]
    private GameObject Canvas;

    private RectTransform canvasRT;
    private RectTransform thisRT;

    void Awake()
    {
        canvasRT = Canvas.GetComponent<RectTransform>();
        thisRT = GetComponent<RectTransform>();
        thisRT.sizeDelta = canvasRT.sizeDelta;
    }

    void Start()
    {
    }

    void LateUpdate()
    {
        if (thisRT.sizeDelta != canvasRT.sizeDelta)
        {
            thisRT.sizeDelta = canvasRT.sizeDelta;
        }
    }
}
