/*
 * Sets the attached Scrollbar's value to 0 each time it is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackLogScrollber : MonoBehaviour {

	private void OnEnable () {
        GetComponent<Scrollbar>().value = 0;
	}
}
