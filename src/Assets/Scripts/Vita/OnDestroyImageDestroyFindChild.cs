/*
 * On destruction, clears the sprite of every Image among the objects GetAllChildren.GetAll returns
 * for this object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class OnDestroyImageDestroyFindChild : MonoBehaviour {

	void OnDestroy() {
		List<GameObject> list = GetAllChildren.GetAll(gameObject);
		foreach (GameObject obj in list)
		{
			if (obj.GetComponent<Image>() != null)
			{
				obj.GetComponent<Image>().sprite = null;
			}
		}
	}
}
