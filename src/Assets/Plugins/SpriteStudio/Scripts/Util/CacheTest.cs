/*
 * Holds a serialized array of sprites on a component that also runs in edit mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class CacheTest : MonoBehaviour {

    public Sprite[] sprite;
}
