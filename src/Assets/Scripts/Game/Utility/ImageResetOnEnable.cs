/*
 * Each time it is enabled, puts the serialized sprite back on the attached Image and resizes the
 * Image to the sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

//disable → enableしたときにSpriteが初期化される。onenableだけでは表示でなかったケースを回避。
public class ImageResetOnEnable : MonoBehaviour {

	[SerializeField]
	private Sprite sprite;

	private void OnEnable () {
		var image = GetComponent<Image>();
		image.sprite = sprite;
		image.SetNativeSize();
	}

}
