using UnityEngine;
using UnityEngine.UI;

public class charatest : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}

	// Update is called once per frame
	void Update () {
	}
	void LateUpdate () {
	}

	public void SetRawImage (GameObject obj) {
		// obj needs a child named Camera with a CharacterRenderer. The RawImage takes the
		// texture's size, 200 by 200 by default.
		GameObject chara_camera = obj.transform.Find ("Camera").gameObject;
		RawImage raw_image = GetComponent<RawImage> ();
		raw_image.texture = chara_camera.GetComponent<CharacterRenderer> ().GetRenderTexture ();
		raw_image.SetNativeSize();
	}
}
