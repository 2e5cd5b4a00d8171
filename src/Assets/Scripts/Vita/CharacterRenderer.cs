/*
 * Gives the camera on this object its own point-filtered render texture, created in Awake and
 * destroyed with the object. Other code reads the texture through GetRenderTexture.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CharacterRenderer : MonoBehaviour
{
    RenderTexture rt;

    public int RenderTextureWidth = 200;
    public int RenderTextureHeight = 200;

    // Use this for initialization
    void Awake()
    {
        // Depth 0 means the texture has no depth buffer. Size changes made after Awake have no
        // effect.
        rt = new RenderTexture(RenderTextureWidth, RenderTextureHeight, 0, RenderTextureFormat.ARGB32);
        rt.filterMode = FilterMode.Point;
        rt.Create();

        // Needs a Camera on the same object, otherwise this line throws.
        gameObject.GetComponent<Camera>().targetTexture = rt;
    }

    void Start()
    {

    }

    void OnDestroy()
    {
        if (rt != null)
        {
            // Render textures are not reclaimed by garbage collection, so this one is destroyed
            // explicitly.
            Destroy(rt);
        }
    }

    void Update()
    {

    }
    void LateUpdate()
    {

    }

    public RenderTexture GetRenderTexture()
    {
        return rt;
    }
}
