using UnityEngine;

/// <summary>
/// Stays invisible until ChangeImageLanguageType finishes processing, then shows once.
/// </summary>
public class CanvasGroupAutoLoadSceneAlpha : MonoBehaviour {

    CanvasGroup canvasgroup;

    bool updated;

	// Use this for initialization
	void Awake () {
        if (GetComponent<CanvasGroup>() != null)
        {
            canvasgroup = GetComponent<CanvasGroup>();
        }
        else
        {
            canvasgroup = gameObject.AddComponent<CanvasGroup>();
        }

        canvasgroup.alpha = 0;
	}
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
        if (updated == false && ChangeImageLanguageType.isProcessing == false)
        {
            // Set first so alpha is never forced back to 1 later.
            updated = true;
            canvasgroup.alpha = 1;
        }
	}
}
