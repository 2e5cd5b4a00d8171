using UnityEngine;
using UnityEngine.UI;

public class IPhoneXRawImageScript : MonoBehaviour {
    public RenderTexture iPhoneX_RT;
    // Use this for initialization
    void Start () {
        bool isIphoneX_ERR = false;
    }

    // Update is called once per frame
    void Update () {

	}
}
