using UnityEngine;

public class IPhoneXCameraTargetTextureScript : MonoBehaviour {
    public RenderTexture iPhoneX_RT;

	// Use this for initialization
	void Start () {
        bool isIphoneX_ERR = false;
    }

    // Update is called once per frame
    void Update () {
		
	}
}
