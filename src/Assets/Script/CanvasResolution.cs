/*
 * Keeps the CanvasScaler's reference resolution equal to the current screen size, setting it in
 * Awake and again every Update so window resizes are followed.
 */
using UnityEngine;

public class CanvasResolution : MonoBehaviour
{
    int width;

    int height;

    UnityEngine.UI.CanvasScaler canvasscaler;

    void Awake()
    {
        width = Screen.width;
        height = Screen.height;

        canvasscaler = gameObject.GetComponent<UnityEngine.UI.CanvasScaler>();
        canvasscaler.referenceResolution = new Vector2(width, height);
    }

    void Start()
    {
    }

    void Update()
    {
        width = Screen.width;
        height = Screen.height;
        canvasscaler.referenceResolution = new Vector2(width, height);

    }
}
