using UnityEngine;
using UnityEngine.UI;

public class GroupFade : MonoBehaviour
{

    [SerializeField]
    Material imageMaterial;

    CanvasGroup canvasgroup;

    // Start is called before the first frame update
    void Start()
    {
        // Cached here. It is null if this object has no CanvasGroup.
        canvasgroup = this.GetComponent<CanvasGroup>();
    }
}
