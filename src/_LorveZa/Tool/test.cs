using UnityEngine;

public class test : MonoBehaviour {

    /// <summary>
    /// Holds a render texture assigned in the inspector and has no behaviour.
    /// </summary>
    public RenderTexture rt;
    // Use this for initialization
    void Start ()
    {
	}
	
	// Update is called once per frame
	void Update ()
    {
	
	}
}
