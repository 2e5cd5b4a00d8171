/*
 * When the object is destroyed, clears the sprite on this object's Image, dropping the reference.
 */
using UnityEngine;
using UnityEngine.UI;

public class OnDestroyImageDestroy : MonoBehaviour {

	void OnDestroy() {
		GetComponent<Image> ().sprite = null;
	}
}
