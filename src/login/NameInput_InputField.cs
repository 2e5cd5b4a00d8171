/*
 * Lets the player enter a last and first name, each capped at five characters, and enables the
 * enter button only while both are filled. Decide posts both names to the server with the shared
 * event-system object disabled. On success it shows a completion dialog, then moves on to the main
 * scene through the stopover scene or to the story scene, depending on shared flags.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class NameInput_InputField : MonoBehaviour
{
	public InputField lastNameInputField;

	public InputField firstNameInputField;

	public Button enterButton;

	public ChangeSceneAsync changeSceneAsync;

	/// <summary>
	/// Frames run so far; the first frame leaves the button state alone, so it stays disabled as
	/// set in Awake.
	/// </summary>
	private int count;

	private void Awake()
	{
		enterButton.interactable = false;
	}

	private void Start()
	{
		if (lastNameInputField != null)
		{
			lastNameInputField.text = ADVManager.playerlastnames;
		}
		if (firstNameInputField != null)
		{
			firstNameInputField.text = ADVManager.playername;
		}
	}

	private void Update()
	{
		if (count > 0)
		{
			if (lastNameInputField.text != string.Empty && firstNameInputField.text != string.Empty)
			{
				enterButton.interactable = true;
			}
			if (lastNameInputField.text == string.Empty || firstNameInputField.text == string.Empty)
			{
				enterButton.interactable = false;
			}
		}
		// Trims each name to five characters every frame; for example, a six-character entry loses
		// its last character.
		if (lastNameInputField.text.Length > 5)
		{
			lastNameInputField.text = lastNameInputField.text.Substring(0, 5);
		}
		if (firstNameInputField.text.Length > 5)
		{
			firstNameInputField.text = firstNameInputField.text.Substring(0, 5);
		}
		count++;
	}

	public void Decide()
	{
		StartCoroutine(DecideCoroutine());
	}

	private IEnumerator DecideCoroutine()
	{
		NBPTMainSystem.eventSystemObj.SetActive(false);
		WWWForm form = new WWWForm();
		form.AddField("firstName", firstNameInputField.text);
		form.AddField("lastName", lastNameInputField.text);
		form.AddField("lang", "ja");
		Debug.Log("firstName\u3000：\u3000" + firstNameInputField.text);
		Debug.Log("lastName\u3000：\u3000" + lastNameInputField.text);
		IEnumerator coroutine = MyWebRequest.Post("user/name/save", MyWebRequest.ErrorDialogType.YESNO, form, true, null, null);
		yield return StartCoroutine(coroutine);
		// The request coroutine's last yielded value reports success; on failure input is
		// re-enabled and nothing else happens.
		if (!(bool)coroutine.Current)
		{
			NBPTMainSystem.eventSystemObj.SetActive(true);
		}
		else
		{
			NBPTMainSystem.eventSystemObj.SetActive(true);
			yield return FileManager.myDialog.ShowDialogCLOSE(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.nameChangeCompleted), SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.etc.nameChangeCompleted), MyDialog.POPSIZE.SS);
			NBPTMainSystem.eventSystemObj.SetActive(true);
			if (ADVManager.advReturn)
			{
				Stopover.nextScene = "Main";
				Stopover.nowloading = true;
				SceneManager.LoadScene("Stopover");
			}
			else if (NBPTMainSystem.isPrologue)
			{
				changeSceneAsync.LoadSceneAsync("Story");
			}
		}
	}
}
