/*
 * Shows a one-time intro dialog on first start and handles character picks: after a yes/no
 * confirmation the chosen index goes into NBPTMainSystem and PlayerPrefs, then the prologue flow
 * moves to Stopover aimed at MyPage and any other flow loads the Story scene.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using static NBPTMainSystem;
using System.Collections.Generic;
using LitJson;
using UnityEngine.SceneManagement;

public class SelectCharacter : MonoBehaviour {

	[SerializeField] public ChangeSceneAsync changeSceneAsync;

	void Start () {
		// The flag is saved before the dialog opens, so the dialog shows at most once on this
		// device even if the app closes mid-dialog.
		if (PlayerPrefs.GetInt ("nbpt_prologue_pop2", 0) == 0) {
			PlayerPrefs.SetInt ("nbpt_prologue_pop2", 1);
			PlayerPrefs.Save ();
			ShowProloguePOP ();
		}
	}

	void Update () {
	}

	private void ShowProloguePOP() {

		string text_tmp = "次の画面でストーリーを進めたいキャラクターを選んでください。";
		text_tmp += "\n後からいつでも変更することができます。";
		text_tmp += "\nまた、複数のストーリーを同時進行することができます。";

		StartCoroutine (FileManager.myDialog.ShowDialogCLOSE(text_tmp, string.Empty, MyDialog.POPSIZE.SS));
	}

	public void SetSelectCharacter (int no) {
		StartCoroutine (SetSelectCharacterCoroutine(no));
	}

	private IEnumerator SetSelectCharacterCoroutine (int no) {
		string text_tmp = characterGet.characters[no].lastName + " " + characterGet.characters [no].firstName + "でよろしいですか？";
		text_tmp += "\n※すでに進行中のストーリーがある場合、ルートを変更しても信頼度・ポイントはリセットされません";
		string title = "ルート選択";

		yield return FileManager.myDialog.ShowDialogYESNO(text_tmp, title, MyDialog.POPSIZE.SS);

		if (FileManager.myDialog.GetReturnYESNO ()) {
			NBPTMainSystem.selectCharaNumber = no;

			PlayerPrefs.SetInt ("nbpt_select_chara_number", no);
			PlayerPrefs.Save ();

			// Cleared here so a later pick takes the Story path.
			if (NBPTMainSystem.isPrologue) {
				NBPTMainSystem.isPrologue = false;
				Stopover.nextScene = "MyPage";
				SceneManager.LoadScene("Stopover");
			} else
			{
				changeSceneAsync.SetReturnScene ();
				changeSceneAsync.LoadSceneAsync ("Story");
			}
		}

	}
}
