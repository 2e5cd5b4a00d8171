/*
 * Runs a CG gallery screen. On load it checks whether every slot on all six pages has its names
 * marked 1 in ADVManager.AlreadyRead_CG, and if so it sets the last P6files entry to 1. After 30
 * frames Update either cycles pages with the shoulder inputs, or, while CGView is open, steps
 * between unlocked slots, toggles Setumei, or offers a scenario replay. CGShowStart opens the
 * viewer and runs CGShowStartCoroutine, which shows each read image of a slot through the CGShow
 * crossfade and closes with CGHide. The wait and canupdate flags block input while fades or the
 * replay dialog run.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.IO;
using UnityEngine.EventSystems;

public class CGmode : MonoBehaviour
{
	private FileManager filemanager;
	private AudioManager audiomanager;

	[SerializeField]
	private GameObject CGView;

	[SerializeField]
	Image Setumei;
	[SerializeField]
	Image cgimage;
	[SerializeField]
	Image cgimage_prev;

	[SerializeField]
	GameObject[] Buttons;
	[SerializeField]
	GameObject[] Pages;
	[SerializeField]
	GameObject[] HidePages;
	/// <summary>
	/// Index of the shown page into Pages, HidePages, Buttons and SetFocusButtons; the switches in
	/// Update map 0 to 5 onto the P1 to P6 arrays.
	/// </summary>
	int pageNo;
	/// <summary>
	/// Slot on the current page that the viewer's shoulder inputs step from; it indexes a page's
	/// files, buttons and scenario arrays in parallel, so those arrays must line up index by index.
	/// </summary>
	int buttonNo;

	[SerializeField]
	private CommonUI commonui;
	[SerializeField]
	private CommonUI commonui_hide;

	/// <summary>
	/// Each entry is one gallery slot of one or more image names separated by ';'; a slot counts as
	/// unlocked when any of its names is 1 in AlreadyRead_CG.
	/// </summary>
	[SerializeField]
	string[] P1files;
	[SerializeField]
	string[] P2files;
	[SerializeField]
	string[] P3files;
	[SerializeField]
	string[] P4files;
	[SerializeField]
	string[] P5files;
	[SerializeField]
	string[] P6files;
	[SerializeField]
	UnityEngine.UI.Button[] P1buttons;
	[SerializeField]
	UnityEngine.UI.Button[] P2buttons;
	[SerializeField]
	UnityEngine.UI.Button[] P3buttons;
	[SerializeField]
	UnityEngine.UI.Button[] P4buttons;
	[SerializeField]
	UnityEngine.UI.Button[] P5buttons;
	[SerializeField]
	UnityEngine.UI.Button[] P6buttons;
	/// <summary>
	/// Each entry is split on ',' into a scenario name and a replay label for SceneReplay; an empty
	/// string marks a slot with no replay.
	/// </summary>
	[SerializeField]
	string[] P1Scenario;
	[SerializeField]
	string[] P2Scenario;
	[SerializeField]
	string[] P3Scenario;
	[SerializeField]
	string[] P4Scenario;
	[SerializeField]
	string[] P5Scenario;
	[SerializeField]
	string[] P6Scenario;

	[SerializeField]
	SetFocusButton[] SetFocusButtons;

	/// <summary>
	/// True while an image fades, so the viewer inputs in Update are ignored until the fade ends.
	/// </summary>
	bool wait;
	/// <summary>
	/// Keeps Setumei from being shown again for each image of the same viewing; reset when the
	/// viewer closes.
	/// </summary>
	bool setumei_show;
	bool memoryclear;

	/// <summary>
	/// Gate for every input in Update: off for the first 30 frames and while a replay is being
	/// asked for.
	/// </summary>
	bool canupdate;

	int framecount;

	// Use this for initialization
	void Awake ()
	{
		filemanager = FileManager.Instance;
		audiomanager = AudioManager.Instance;

		#region トロフィー
		// allOK stays true only if every name in every slot of every page holds 1; once it turns
		// false, each remaining page ends after its first slot.
		bool allOK = true;
		int isread=0;
		foreach (string files in P1files)
		{
			string[] strArray = files.Split(';');
			foreach (string filename in strArray)
			{
				ADVManager.AlreadyRead_CG.TryGetValue(filename, out isread);	
				if (isread != 1)
				{
					allOK = false;
					break;
				}
			}
			if (!allOK)
			{
				break;
			}
		}
		foreach (string files in P2files)
		{
			string[] strArray = files.Split(';');
			foreach (string filename in strArray)
			{
				ADVManager.AlreadyRead_CG.TryGetValue(filename, out isread);
				if (isread != 1)
				{
					allOK = false;
					break;
				}
			}
			if (!allOK)
			{
				break;
			}
		}
		foreach (string files in P3files)
		{
			string[] strArray = files.Split(';');
			foreach (string filename in strArray)
			{
				ADVManager.AlreadyRead_CG.TryGetValue(filename, out isread);
				if (isread != 1)
				{
					allOK = false;
					break;
				}
			}
			if (!allOK)
			{
				break;
			}
		}
		foreach (string files in P4files)
		{
			string[] strArray = files.Split(';');
			foreach (string filename in strArray)
			{
				ADVManager.AlreadyRead_CG.TryGetValue(filename, out isread);
				if (isread != 1)
				{
					allOK = false;
					break;
				}
			}
			if (!allOK)
			{
				break;
			}
		}
		foreach (string files in P5files)
		{
			string[] strArray = files.Split(';');
			foreach (string filename in strArray)
			{
				ADVManager.AlreadyRead_CG.TryGetValue(filename, out isread);
				if (isread != 1)
				{
					allOK = false;
					break;
				}
			}
			if (!allOK)
			{
				break;
			}
		}
		foreach (string files in P6files)
		{
			string[] strArray = files.Split(';');
			foreach (string filename in strArray)
			{
				// A name equal to the whole last P6files entry stops its slot's check, so that
				// last slot, when it holds a single name, is not required for the result it
				// unlocks.
				if (filename == P6files[P6files.Length - 1])
				{
					break;
				}
				ADVManager.AlreadyRead_CG.TryGetValue(filename, out isread);
				if (isread != 1)
				{
					allOK = false;
					break;
				}
			}
			if (!allOK)
			{
				break;
			}
		}
		if (allOK)
		{
			// Marks the last P6 slot as read, which unlocks it in the viewer and in any check for
			// the value 1.
			ADVManager.AlreadyRead_CG[P6files[P6files.Length - 1]] = 1;
		}
		#endregion
	}

	void Start ()
	{
	
	}

	// Update is called once per frame
	void Update ()
	{
		// Fires once, as framecount keeps rising past 30; input is ignored before this frame.
		if (framecount == 30)
		{
			canupdate = true;
		}

		if (canupdate)
		{
			// With the viewer closed, the shoulder inputs cycle pages with wraparound; with 6
			// pages, left from page 0 goes to page 5 and right from page 5 goes to page 0.
			if (!CGView.activeSelf)
			{
				if (Input.GetButtonDown("Left Shoulder") || Input.GetKeyDown(KeyCode.R))
				{
					Pages[pageNo].SetActive(false);
					// HidePages is indexed like Pages, so when it is not empty it needs an entry
					// for every page.
					if (HidePages.Length > 0)
						HidePages[pageNo].SetActive(false);
					if (pageNo > 0)
					{
						pageNo--;
					}
					else
					{
						pageNo = Pages.Length - 1;
					}
					// Focus goes to the first child button of the new page's Buttons object before
					// the page is shown.
					Buttons[pageNo].GetComponent<SetFocusButton>().SetfocusValue(Buttons[pageNo].transform.GetChild(0).GetComponent<UnityEngine.UI.Button>());
					Pages[pageNo].SetActive(true);
					if (HidePages.Length > 0)
						HidePages[pageNo].SetActive(true);
					audiomanager.PlaySysSEStart("sysse_select");
					// Lets assets no longer referenced by the hidden page be freed.
					Resources.UnloadUnusedAssets();
				}
				else if (Input.GetButtonDown("Right Shoulder") || Input.GetKeyDown(KeyCode.T))
				{
					Pages[pageNo].SetActive(false);
					if (HidePages.Length > 0)
						HidePages[pageNo].SetActive(false);
					if (pageNo < Pages.Length - 1)
					{
						pageNo++;
					}
					else
					{
						pageNo = 0;
					}
					Buttons[pageNo].GetComponent<SetFocusButton>().SetfocusValue(Buttons[pageNo].transform.GetChild(0).GetComponent<UnityEngine.UI.Button>());
					Pages[pageNo].SetActive(true);
					if (HidePages.Length > 0)
						HidePages[pageNo].SetActive(true);
					audiomanager.PlaySysSEStart("sysse_select");
					Resources.UnloadUnusedAssets();
				}
			}
			else
			{
				if (!wait)
				{
					if (Input.GetButtonDown("Square") || Input.GetKeyDown(KeyCode.S))
					{
						// Toggles Setumei between fully clear and fully opaque without touching
						// its color.
						if (Setumei.color.a > 0)
						{
							Setumei.color = new Color(Setumei.color.r, Setumei.color.g, Setumei.color.b, 0.0f);
						}
						else
						{
							Setumei.color = new Color(Setumei.color.r, Setumei.color.g, Setumei.color.b, 1.0f);
						}
					}
					else if (Input.GetButtonDown("Triangle") || Input.GetKeyDown(KeyCode.A))
					{
						// Input stays off until SceneReplay finishes, or comes back right away
						// when the slot has no scenario.
						canupdate = false;
						switch (pageNo)
						{
						case 0:
							string[] strArray_P1_scenario = P1Scenario[buttonNo].Split(',');
							// An empty scenario string splits into one empty part, which takes the
							// error branch.
							if (strArray_P1_scenario != null && strArray_P1_scenario[0].Length != 0)
							{
								StartCoroutine(SceneReplay(strArray_P1_scenario));
							}
							else
							{
								audiomanager.PlaySysSEStart("sysse_error");
								canupdate = true;
							}
							break;
						case 1:
							string[] strArray_P2_scenario = P2Scenario[buttonNo].Split(',');
							if (strArray_P2_scenario != null && strArray_P2_scenario[0].Length != 0)
							{
								StartCoroutine(SceneReplay(strArray_P2_scenario));
							}
							else
							{
								audiomanager.PlaySysSEStart("sysse_error");
								canupdate = true;
							}
							break;
						case 2:
							string[] strArray_P3_scenario = P3Scenario[buttonNo].Split(',');
							if (strArray_P3_scenario != null && strArray_P3_scenario[0].Length != 0)
							{
								StartCoroutine(SceneReplay(strArray_P3_scenario));
							}
							else
							{
								audiomanager.PlaySysSEStart("sysse_error");
								canupdate = true;
							}
							break;
						case 3:
							string[] strArray_P4_scenario = P4Scenario[buttonNo].Split(',');
							if (strArray_P4_scenario != null && strArray_P4_scenario[0].Length != 0)
							{
								StartCoroutine(SceneReplay(strArray_P4_scenario));
							}
							else
							{
								audiomanager.PlaySysSEStart("sysse_error");
								canupdate = true;
							}
							break;
						case 4:
							string[] strArray_P5_scenario = P5Scenario[buttonNo].Split(',');
							if (strArray_P5_scenario != null && strArray_P5_scenario[0].Length != 0)
							{
								StartCoroutine(SceneReplay(strArray_P5_scenario));
							}
							else
							{
								audiomanager.PlaySysSEStart("sysse_error");
								canupdate = true;
							}
							break;
						case 5:
							string[] strArray_P6_scenario = P6Scenario[buttonNo].Split(',');
							if (strArray_P6_scenario != null && strArray_P6_scenario[0].Length != 0)
							{
								StartCoroutine(SceneReplay(strArray_P6_scenario));
							}
							else
							{
								audiomanager.PlaySysSEStart("sysse_error");
								canupdate = true;
							}
							break;
						}
					}
					else if (Input.GetButtonDown("Left Shoulder") || Input.GetKeyDown(KeyCode.R))
					{
						// Steps back one slot with wraparound, then ShowCGLeftCheck skips back
						// over locked slots; on a 4-slot page, left from slot 0 gives 3, and if 3
						// is locked but 2 is unlocked, slot 2 is shown.
						buttonNo--;
						if (buttonNo < 0)
						{
							buttonNo = new string[][] { P1files, P2files, P3files, P4files, P5files, P6files }[pageNo].Length - 1;
						}
						// Stops the current slot's CGShowStartCoroutine and its fade, so only the
						// newly started one drives the images and the wait flag.
						StopAllCoroutines();
						switch (pageNo)
						{
						case 0:
							buttonNo = ShowCGLeftCheck(P1files, buttonNo);
							CGShowStart(P1files[buttonNo]);
							SetFocusButtons[pageNo].SetfocusValue(P1buttons[buttonNo]);
							break;
						case 1:
							buttonNo = ShowCGLeftCheck(P2files, buttonNo);
							CGShowStart(P2files[buttonNo]);
							SetFocusButtons[pageNo].SetfocusValue(P2buttons[buttonNo]);
							break;
						case 2:
							buttonNo = ShowCGLeftCheck(P3files, buttonNo);
							CGShowStart(P3files[buttonNo]);
							SetFocusButtons[pageNo].SetfocusValue(P3buttons[buttonNo]);
							break;
						case 3:
							buttonNo = ShowCGLeftCheck(P4files, buttonNo);
							CGShowStart(P4files[buttonNo]);
							SetFocusButtons[pageNo].SetfocusValue(P4buttons[buttonNo]);
							break;
						case 4:
							buttonNo = ShowCGLeftCheck(P5files, buttonNo);
							CGShowStart(P5files[buttonNo]);
							SetFocusButtons[pageNo].SetfocusValue(P5buttons[buttonNo]);
							break;
						case 5:
							buttonNo = ShowCGLeftCheck(P6files, buttonNo);
							CGShowStart(P6files[buttonNo]);
							SetFocusButtons[pageNo].SetfocusValue(P6buttons[buttonNo]);
							break;
						}
					}
					else if (Input.GetButtonDown("Right Shoulder") || Input.GetKeyDown(KeyCode.T))
					{
						// Mirror of the left step: forward with wraparound to 0, then
						// ShowCGRightCheck skips forward over locked slots.
						buttonNo++;
						if (buttonNo >= new string[][] { P1files, P2files, P3files, P4files, P5files, P6files }[pageNo].Length)
						{
							buttonNo = 0;
						}
						StopAllCoroutines();
						switch (pageNo)
						{
						case 0:
							buttonNo = ShowCGRightCheck(P1files, buttonNo);
							CGShowStart(P1files[buttonNo]);
							SetFocusButtons[pageNo].SetfocusValue(P1buttons[buttonNo]);
							break;
						case 1:
							buttonNo = ShowCGRightCheck(P2files, buttonNo);
							CGShowStart(P2files[buttonNo]);
							SetFocusButtons[pageNo].SetfocusValue(P2buttons[buttonNo]);
							break;
						case 2:
							buttonNo = ShowCGRightCheck(P3files, buttonNo);
							CGShowStart(P3files[buttonNo]);
							SetFocusButtons[pageNo].SetfocusValue(P3buttons[buttonNo]);
							break;
						case 3:
							buttonNo = ShowCGRightCheck(P4files, buttonNo);
							CGShowStart(P4files[buttonNo]);
							SetFocusButtons[pageNo].SetfocusValue(P4buttons[buttonNo]);
							break;
						case 4:
							buttonNo = ShowCGRightCheck(P5files, buttonNo);
							CGShowStart(P5files[buttonNo]);
							SetFocusButtons[pageNo].SetfocusValue(P5buttons[buttonNo]);
							break;
						case 5:
							buttonNo = ShowCGRightCheck(P6files, buttonNo);
							CGShowStart(P6files[buttonNo]);
							SetFocusButtons[pageNo].SetfocusValue(P6buttons[buttonNo]);
							break;
						}
					}

				}
			}
		}
		framecount++;
	}

	/// <summary>
	/// Opens the viewer only if any ';'-separated name of the slot is read; otherwise it plays the
	/// error sound and changes nothing, and an empty string does nothing at all. Selection is
	/// cleared and commonui and the page's Buttons object stay off until CGShowStartCoroutine
	/// closes the viewer.
	/// </summary>
	public void CGShowStart(string _filename)
	{
		if (_filename != string.Empty)
		{
			string[] strArray = _filename.Split(';');
			int isread = 0;
			foreach (string filename in strArray)
			{
				ADVManager.AlreadyRead_CG.TryGetValue(filename, out isread);
				if (isread == 1)
				{
					break;
				}
			}
			if (isread != 1)
			{
				audiomanager.PlaySysSEStart("sysse_error");
				return;
			}
			audiomanager.PlaySysSEStart("sysse_ok");
			CGView.SetActive(true);
			EventSystem.current.SetSelectedGameObject(null);
			commonui.enabled = false;
			Buttons[pageNo].SetActive(false);
			StartCoroutine(CGShowStartCoroutine(_filename));
		}
	}

	/// <summary>
	/// Shows each read name of the slot in order and skips unread ones; after each image it waits
	/// for a click, touch, Circle, Return, Cross or B while no dialog is shown. Once all names are
	/// done or cancelled, it fades out and restores the gallery.
	/// </summary>
	public IEnumerator CGShowStartCoroutine(string _filename)
	{
		string[] strArray = _filename.Split(';');
		int isread = 0;
		for (int i = 0;i < strArray.Length;i++)
		{
			strArray[i].Trim();
			wait = true;
			ADVManager.AlreadyRead_CG.TryGetValue(strArray[i], out isread);
			if (isread == 1)
			{
				yield return CGShow(strArray[i]);
				
				if (!setumei_show)
				{
					setumei_show = true;
					Setumei.color = new Color(Setumei.color.r, Setumei.color.g, Setumei.color.b, 1.0f);
				}
				
				wait = false;
				while (!(Input.GetMouseButtonDown(0) || Input.touchCount > 0 || Input.GetButtonDown("Circle") || Input.GetKeyDown(KeyCode.Return)
					|| Input.GetButtonDown("Cross") || Input.GetKeyDown(KeyCode.B)) || FileManager.myDialog.GetShowDialog())
				{
					yield return null;
				}
				// The same frame's input is checked again: Cross or B ends the slot early with the
				// cancel sound, while the other inputs go on to the next name.
				if (Input.GetButtonDown("Cross") || Input.GetKeyDown(KeyCode.B))
				{
					audiomanager.PlaySysSEStart("sysse_cancel");
					break;
				}
			}
		}
		wait = true;
		Setumei.color = new Color(Setumei.color.r, Setumei.color.g, Setumei.color.b, 0.0f);	
		yield return CGHide();
		wait = false;
		setumei_show = false;
		commonui.enabled = true;
		Buttons[pageNo].SetActive(true);
		CGView.SetActive(false);
	}

	/// <summary>
	/// Loads the image from disk through FileManager when the file exists there, else from
	/// Resources under cg/ by name without extension. It then crossfades: cgimage_prev keeps the
	/// old sprite and color while cgimage rises by 0.03 per frame, taking 34 frames from 0 to 1.
	/// </summary>
	public IEnumerator CGShow(string _filename)
	{
		Texture2D texture = null;
		Sprite sprite = null;
		if (filemanager.FileExists(_filename))
		{
			using (WWW www = new WWW(FileManager.URI + filemanager.CGFilePath(_filename)))
			{
				while (!www.isDone) { }
				texture = www.texture;
			}
		}
		else
		{
			sprite = Resources.Load<Sprite>("cg/" + Path.GetFileNameWithoutExtension(_filename));
		}
		
		// When neither source gives an image, the current picture stays and no fade runs.
		if (texture != null || sprite != null)
		{
			cgimage_prev.enabled = true;
			cgimage_prev.sprite = cgimage.sprite;
			cgimage_prev.color = cgimage.color;
			cgimage.color = new Color(1, 1, 1, 0.0f);
			if (texture != null)
			{
				// The whole texture becomes the sprite, with its pivot at the bottom-left corner.
				cgimage.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
			}
			else if (sprite != null)
			{
				cgimage.sprite = sprite;
			}
			
			while (cgimage.color.a < 1.0f)
			{
				cgimage.color = new Color(1, 1, 1, cgimage.color.a + 0.03f);
				yield return null;
			}
			// The 0.03 steps overshoot to 1.02, so alpha is set back to exactly 1.
			cgimage.color = new Color(1, 1, 1, 1.0f);
			cgimage_prev.sprite = null;
			cgimage_prev.enabled = false;
		}
	}

	/// <summary>
	/// Fades cgimage out by 0.03 per frame, ending slightly below zero, then clears its sprite; the
	/// next CGShow starts from alpha 0 regardless.
	/// </summary>
	public IEnumerator CGHide()
	{
		while (cgimage.color.a > 0.0f)
		{
			cgimage.color = new Color(1, 1, 1, cgimage.color.a - 0.03f);
			yield return null;
		}
		cgimage.sprite = null;
		cgimage_prev.enabled = false;
	}

	/// <summary>
	/// Sets the slot that the viewer's left and right inputs step from.
	/// </summary>
	public void SetButtonNo(int no)
	{
		buttonNo = no;
	}

	/// <summary>
	/// Returns no when that slot has a read name, otherwise walks left with wraparound to the
	/// nearest slot that has one. The search only ends if the page has at least one unlocked slot.
	/// </summary>
	int ShowCGLeftCheck(string[] filenames, int no)
	{
		string[] strArray = filenames[no].Split(';');
		int isread = 0;
		foreach (string filename in strArray)
		{
			ADVManager.AlreadyRead_CG.TryGetValue(filename, out isread);	
			if (isread == 1)
			{
				break;
			}
		}
		if (isread == 0)
		{
			while (isread == 0)
			{
				no--;
				if (no < 0)
				{
					no = filenames.Length - 1;
				}
				strArray = filenames[no].Split(';');
				foreach (string filename in strArray)
				{
					ADVManager.AlreadyRead_CG.TryGetValue(filename, out isread);
					if (isread == 1)
					{
						break;
					}
				}
			}
		}
		return no;
	}

	/// <summary>
	/// Same search as ShowCGLeftCheck, walking right and wrapping from the last slot to 0.
	/// </summary>
	int ShowCGRightCheck(string[] filenames, int no)
	{
		string[] strArray = filenames[no].Split(';');
		int isread = 0;
		foreach (string filename in strArray)
		{
			ADVManager.AlreadyRead_CG.TryGetValue(filename, out isread);	
			if (isread == 1)
			{
				break;
			}
		}
		if (isread == 0)
		{
			while (isread == 0)
			{
				no++;
				if (no >= filenames.Length)
				{
					no = 0;
				}
				strArray = filenames[no].Split(';');
				foreach (string filename in strArray)
				{
					ADVManager.AlreadyRead_CG.TryGetValue(filename, out isread);
					if (isread == 1)
					{
						break;
					}
				}
			}
		}
		return no;
	}

	void CheckTrophy()
	{
		bool allOK = true;
		bool partOK = true;
		int isread = 0;
		partOK = true;
		foreach (string files in P1files)
		{
			string[] strArray = files.Split(';');
			foreach (string filename in strArray)
			{
				ADVManager.AlreadyRead_CG.TryGetValue(filename, out isread);
				if (isread != 1)
				{
					partOK = false;
					break;
				}
			}
			if (!partOK)
			{
				break;
			}
		}
		if (partOK)
		{
			
		}
		else
		{
			allOK = false;
		}
		partOK = true;
		foreach (string files in P2files)
		{
			string[] strArray = files.Split(';');
			foreach (string filename in strArray)
			{
				ADVManager.AlreadyRead_CG.TryGetValue(filename, out isread);
				if (isread != 1)
				{
					partOK = false;
					break;
				}
			}
			if (!partOK)
			{
				break;
			}
		}
		if (partOK)
		{
			
		}
		else
		{
			allOK = false;
		}
		partOK = true;
		foreach (string files in P3files)
		{
			string[] strArray = files.Split(';');
			foreach (string filename in strArray)
			{
				ADVManager.AlreadyRead_CG.TryGetValue(filename, out isread);
				if (isread != 1)
				{
					partOK = false;
					break;
				}
			}
			if (!partOK)
			{
				break;
			}
		}
		if (partOK)
		{
			
		}
		else
		{
			allOK = false;
		}
		partOK = true;
		foreach (string files in P4files)
		{
			string[] strArray = files.Split(';');
			foreach (string filename in strArray)
			{
				ADVManager.AlreadyRead_CG.TryGetValue(filename, out isread);
				if (isread != 1)
				{
					partOK = false;
					break;
				}
			}
			if (!partOK)
			{
				break;
			}
		}
		if (partOK)
		{
			
		}
		else
		{
			allOK = false;
		}
		partOK = true;
		foreach (string files in P5files)
		{
			string[] strArray = files.Split(';');
			foreach (string filename in strArray)
			{
				ADVManager.AlreadyRead_CG.TryGetValue(filename, out isread);
				if (isread != 1)
				{
					partOK = false;
					break;
				}
			}
			if (!partOK)
			{
				break;
			}
		}
		if (partOK)
		{
			
		}
		else
		{
			allOK = false;
		}
		partOK = true;
		foreach (string files in P6files)
		{
			string[] strArray = files.Split(';');
			foreach (string filename in strArray)
			{
				ADVManager.AlreadyRead_CG.TryGetValue(filename, out isread);
				if (isread != 1)
				{
					partOK = false;
					break;
				}
			}
			if (!partOK)
			{
				break;
			}
		}
		if (partOK)
		{
			
		}
		else
		{
			allOK = false;
		}
		if (allOK)
		{
			
		}
	}

	/// <summary>
	/// Asks for confirmation with a yes/no dialog; on yes it passes the scenario name and replay
	/// label to ADVManager's static fields, marks a still replay, and swaps commonui for
	/// commonui_hide with nextscene set to Main. The string needs a ',' before the label, as
	/// strArray[1] is read.
	/// </summary>
	IEnumerator SceneReplay(string[] strArray)
	{
		canupdate = false;
		audiomanager.PlaySysSEStart("sysse_ok");
		// The selection is saved before the dialog and restored after it, whichever answer is
		// given.
		GameObject obj = EventSystem.current.currentSelectedGameObject;
		yield return FileManager.myDialog.ShowDialogYESNO("スチルシーン再生を開始します。\nよろしいですか？", string.Empty, MyDialog.POPSIZE.M);
		if (FileManager.myDialog.GetReturnYESNO())
		{
			commonui.gameObject.SetActive(false);
			commonui_hide.gameObject.SetActive(true);
			commonui_hide.nextscene = "Main";
			ADVManager.scenario = strArray[0];
			ADVManager.replayLabel = strArray[1];
			ADVManager.initbacklog = true;
			ADVManager.isNormalPlay = false;
			ADVManager.isStillRePlay = true;
		}
		EventSystem.current.SetSelectedGameObject(obj);
		canupdate = true;
	}
}
