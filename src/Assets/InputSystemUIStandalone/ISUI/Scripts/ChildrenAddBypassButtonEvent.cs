/*
 * At Awake, gives each Button found among this object's children a BypassButtonEvent with
 * onPointerEnter set, targeting the Button at the same index among targetGameObject's children.
 * Both hierarchies must list matching elements in the same order.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 子要素にInputFieldなどにUIを透過させたいボタンを付けるためのスクリプト
/// </summary>
/// <remarks>
/// 最初に配置したUIオブジェクトは後方に配置するようにしてください。
/// 配置順を並び替えたい場合は事前にオブジェクトの順番を入れ替えるか、別クラスを追加してください。
/// </remarks>
public class ChildrenAddBypassButtonEvent : MonoBehaviour
{
	[SerializeField]
	private GameObject targetGameObject;

	private void Awake()
	{
		List<GameObject> fromList = GetAllChildren.GetAll(gameObject);
		List<GameObject> targetList = GetAllChildren.GetAll(targetGameObject);
		for (int i = 0; i < fromList.Count; i++)
		{
			//Buttonコンポーネントがある子要素なら、
			if (fromList[i].GetComponent<Button>() != null)
			{
				BypassButtonEvent bypassButton = fromList[i].AddComponent<BypassButtonEvent>();
				bypassButton.onPointerEnter = true;
				// Index i is shared by both lists, so targetList must be at least as long as
				// fromList.
				bypassButton.target = targetList[i].GetComponent<Button>();

			}
		}
	}
}
