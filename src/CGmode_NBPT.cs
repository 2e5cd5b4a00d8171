/*
 * Builds the still list for the chosen tab. It clears the content's children, takes the character
 * at tabNo + 1 in characterGet, and adds a frame for each still whose characterID or characterIDs
 * includes that character, using the unowned prefab when enable is false. Owned frames show the
 * sprite loaded by the image's file name and open it full screen in CGView; CGHide closes it.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.IO;

// イメージアルバム：TabManagerで選んだキャラクターのスチルを一覧にし、押したスチルを全画面で見せる
public class CGmode_NBPT : MonoBehaviour
{
	public ScrollRect scrollRect;
	public GameObject content;
	public GameObject still_frame_prefab;
	public GameObject still_frame_unhave_prefab;
	// 全画面表示（押すと閉じる）
	public GameObject CGView;
	public Image cgimage;

	public void SetStillLine(int tabNo)
	{
		foreach (GameObject o in GetAllChildren.GetAll(content))
		{
			Destroy(o);
		}
		// The tab at tabNo uses character entry tabNo + 1. A tab past the end, or missing data,
		// leaves the list empty after clearing.
		if (NBPTMainSystem.stillGet == null || NBPTMainSystem.characterGet == null || tabNo + 1 >= NBPTMainSystem.characterGet.characters.Length)
		{
			return;
		}
		string characterID = NBPTMainSystem.characterGet.characters[tabNo + 1].characterID;

		foreach (NBPTMainSystem.StillData still in NBPTMainSystem.stillGet.stills)
		{
			if (still.characterID != characterID && (still.characterIDs == null || System.Array.IndexOf(still.characterIDs, characterID) < 0))
			{
				continue;
			}
			GameObject _instance = Instantiate(still.enable ? still_frame_prefab : still_frame_unhave_prefab, new Vector3(0f, 0f, 0f), transform.rotation);
			_instance.transform.SetParent(content.transform, false);
			_instance.transform.Find("Button/Text").GetComponent<Text>().text = still.title;
			if (still.enable)
			{
				Sprite sprite = MyAssetBundleManager.GetAssetBundleCG(Path.GetFileNameWithoutExtension(still.imagePath));
				_instance.transform.Find("Button").GetComponent<Image>().sprite = sprite;
				_instance.transform.Find("Button").GetComponent<Button>().onClick.AddListener(() => CGShow(sprite));
			}
			_instance.SetActive(true);
		}

		content.GetComponent<ContentSizeFitter>().SetLayoutVertical();
		scrollRect.verticalNormalizedPosition = 1f;
	}

	void CGShow(Sprite sprite)
	{
		cgimage.sprite = sprite;
		CGView.SetActive(true);
	}

	public void CGHide()
	{
		CGView.SetActive(false);
	}
}
