/*
 * Detaches this object's Camera from its render texture when it is destroyed.
 */
using UnityEngine;

public class CameraTargetTextureUnLoad : MonoBehaviour
{
    void OnDestroy()
    {
        GetComponent<Camera>().targetTexture = null;
    }
}
