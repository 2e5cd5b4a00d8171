/*
 * Whenever this object is disabled, destroys every object GetAllChildren.GetAll returns for it.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnDisableChildObjectDestroy : MonoBehaviour {

	void OnDisable () {
		List<GameObject> list = GetAllChildren.GetAll(gameObject);
		foreach (GameObject obj in list)
		{
			Destroy(obj);
		}
	}
}
