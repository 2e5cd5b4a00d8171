/*
 * Copies another Image's current sprite onto this Image and resizes to native size, once in Awake
 * and again on every enable.
 */
using UnityEngine;
using UnityEngine.UI;

//他のイメージのスプライトを自動で入れるやつ。
public class SpriteCopy : MonoBehaviour {

	[SerializeField]
	Image copyImage;

	Image image;

	void Awake () {
		image = GetComponent<Image>();
		image.sprite = copyImage.sprite;
		image.SetNativeSize();
	}

	void Start () {
		
	}

	void OnEnable () {
		image.sprite = copyImage.sprite;
		image.SetNativeSize();
	}
}
