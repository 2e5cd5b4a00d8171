/*
 * Runs the scenario player scene: it loads stage and time-of-day tables, picks one scenario
 * source, turns it into script text and passes it to MultiReadScript through a TextReader. Each
 * frame Update copies the message window's transparency settings and, while input is allowed,
 * hands keys and pad buttons to InputUpDate. InputUpDate starts quick save, quick load or the
 * window toggle, opens or closes the backlog, or routes input to the enter, long-press, skip and
 * auto checks. The shared flags skip, auto, skipend and autoend tie these paths together, and a
 * save, load or toggle asked for during skip is held back until skip ends.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using LitJson;

public partial class ADVManager : MonoBehaviour
{
	public Camera MainCamera;
	public Camera MaskCamera;
	public RenderTexture mainRT;
	public RenderTexture mainRT_iPhoneX;
	public RenderTexture maskRT;
	public RenderTexture maskRT_iPhoneX;
	public GameObject BGLayer;
	public GameObject BacklogScrollView;
	public GameObject RenderCanvas_BlackBG;
	private FileManager filemanager;
	private AudioManager audiomanager;
	/// <summary>
	/// Holds the trust target for choices.
	/// </summary>
	private int trustTarget;
	[SerializeField]
	private Transition transition;
	[SerializeField]
	private GameObject alphaTransition;
	[SerializeField]
	private GameObject DateCutIn;
	[SerializeField]
	private Slider backlogslider;
	[SerializeField]
	private GameObject backlogui;
	[SerializeField]
	private GameObject[] backlogpanel;
	[SerializeField]
	private GameObject messageui;
	[SerializeField]
	private CanvasGroup messageCanvasGroup;
	[SerializeField]
	private GameObject messagewait;
	[SerializeField]
	private MessageWindow messagescript;
	[SerializeField]
	private AutoSkip autoskipscript;
	[SerializeField]
	private Text charaname;
	[SerializeField]
	private Text maintext;
	[SerializeField]
	private Image bgimage;
	[SerializeField]
	private Image bgimage_prev;
	[SerializeField]
	private Image cgimage;
	[SerializeField]
	private Image cgimage_prev;
	[SerializeField]
	private Image efimage;
	[SerializeField]
	private Image efimage_prev;
	[SerializeField]
	private GameObject _canvasobj;
	[SerializeField]
	private GameObject _selectobj;
	[SerializeField]
	private GameObject[] _selectprefab;
	[SerializeField]
	private GameObject nameplate;
	[SerializeField]
	private GameObject JumpToLineInputPrefab;
	[SerializeField]
	private GameObject _UITransition;
	[SerializeField]
	private GameObject _CharaLayer;
	[SerializeField]
	private GameObject _CharaLayer_PreLoad;
	[SerializeField]
	private GameObject _windowCharaLayer;
	[SerializeField]
	private GameObject _CharaRenderer;
    [SerializeField]
    private GameObject aiCatchObj;
	private GameObject configprefab;
	private GameObject configobj;
	private GameObject systemmenuPrefab;
	private GameObject systemmenuobj;
	private GameObject[] CharaObjects;
	private GameObject[] CharaFaceObjects;
	private bool showname;
	private string voicedata;
	private string charanameStr;
	private string showcharaname;
	public static string talkobjname;
	public static bool lipSync;
	private bool checkenterbreak;
	private bool longpress;
	public static bool forceskip;
	public static bool auto;
	private string skipCheckStr;
	private int autowait;
	private bool autoend;
	private bool skipend;
	public static bool skipToPoint;
	private string loadbg;
	private string loadcg;
	private IEnumerator loadbgm;
	private int presstime;
	private bool caninput;
	private bool inputDisable;
	private bool inputed;
	private static bool canmovie;
	private int wait;
	private bool begintrans;
	/// <summary>
	/// Maps a stage name to its background file name; Awake fills it from the Json/stage resource.
	/// </summary>
	private Dictionary<string, string> stage;
	private string stagetime;
	/// <summary>
	/// Maps a time-of-day label to a file-name suffix, for example "夜" to "_c"; two labels, "夕" and
	/// "夕方", share "_b".
	/// </summary>
	private Dictionary<string, string> stagetimeDic;
	private List<GameObject>[] PreLoadCharaObjectList;
	private List<GameObject>[] PreLoadCharaFaceObjectList;
	private string target;
	private bool targetcheck;
	public static bool select;
	private int selline;
	[SerializeField]
	private Material imageMaterial;
	public static int loadline;
	public static int _loadline;
	public static int saveloadline;
	private string scenario_bak;
	public static int quickloadline;
	public static string quickloadname;
	public static string quickloadscenario;
	private int quick_loadblock;
	private bool quickloadflag;
	private bool convert;
	public GameObject charaprefab;
	/// <summary>
	/// Set when a save, load or window toggle is asked for during skip; while it is true
	/// InputUpDate takes the branch that hides the tap button and the choice panel.
	/// </summary>
	private bool skipend_afterfuncFlag;
	private bool isSelectExist;
	private bool isSkipNameEdit;
	private GameObject backlog_prevfocusObj;
	public bool sceneback;
	public static AsyncOperation configasync;
	/// <summary>
	/// Both mode flags start on; nothing in this part of the class changes them.
	/// </summary>
	private bool initDefaultPositionMode = true;
	private bool samePositionCharaDeleteMode = true;
	private List<CharaPrefabType> CharaPrefabTypeList = new List<CharaPrefabType>();
	public string playerdefaultname = "default";
	/// <summary>
	/// Stage names in the order they appear in the stage JSON, so they can be listed by index as
	/// well as looked up in stage.
	/// </summary>
	private List<string> stageList = new List<string>();
	/// <summary>
	/// Time-of-day labels in a fixed order, matching the keys of stagetimeDic.
	/// </summary>
	private List<string> stagetimeList = new List<string>();
	private string prevBGFileName = string.Empty;
	private string prevBGFileNameWithOutStageTime = string.Empty;
	/// <summary>
	/// Each value is a list of string lists. OnDestroy walks indexes from 0 to this dictionary's
	/// Count - 1 over CharaObjects and CharaFaceObjects.
	/// </summary>
	private Dictionary<string, List<List<string>>> CharaDic = new Dictionary<string, List<List<string>>>();
	private List<string[]> CharaStateList = new List<string[]>();
	private Dictionary<string, string[]> CharaStateDic = new Dictionary<string, string[]>();
	private Dictionary<string, int> CharaPosXDic = new Dictionary<string, int>();
	private Dictionary<string, int> CharaPosYDic = new Dictionary<string, int>();
	private Dictionary<string, int> CharaFaceDic = new Dictionary<string, int>();
	private Dictionary<string, int> CharaCheekDic = new Dictionary<string, int>();
	private Dictionary<string, string> CharaImageDic = new Dictionary<string, string>();
	private Dictionary<string, string> CharaFaceImageDic = new Dictionary<string, string>();
	private Dictionary<string, string[]> PreLoadCharaStateDic = new Dictionary<string, string[]>();
	private List<string> seltextList = new List<string>();
	private List<string> seltargetList = new List<string>();
	private List<int> seltrustList = new List<int>();
	private List<int> seltrustTargetList = new List<int>();
	private List<IEnumerator> coroutineList = new List<IEnumerator>();
	private ResourceRequest resReq;
	private bool cachewait;
	/// <summary>
	/// A second set of character-state tables, keyed and typed the same as the Chara* dictionaries
	/// above, plus the window face, layers, BG/CG, BGM and sound names below.
	/// </summary>
	private Dictionary<string, string[]> Quick_CharaStateDic = new Dictionary<string, string[]>();
	private Dictionary<string, int> Quick_CharaPosXDic = new Dictionary<string, int>();
	private Dictionary<string, int> Quick_CharaPosYDic = new Dictionary<string, int>();
	private Dictionary<string, int> Quick_CharaFaceDic = new Dictionary<string, int>();
	private Dictionary<string, int> Quick_CharaCheekDic = new Dictionary<string, int>();
	private Dictionary<string, string> Quick_CharaImageDic = new Dictionary<string, string>();
	private Dictionary<string, string> Quick_CharaFaceImageDic = new Dictionary<string, string>();
	private string quick_windowface = string.Empty;
	private List<string> quick_layerlist = new List<string>();
	private string quick_bgsprite_name = string.Empty;
	private string quick_cgsprite_name = string.Empty;
	private string quick_bgm_name = string.Empty;
	/// <summary>
	/// Eight slots each for sound names and looped sound names.
	/// </summary>
	private string[] quick_se_name = new string[8];
	private string[] quick_lse_name = new string[8];
	public static bool advReturn;
	public static string advReturnScenario;
	public static int advReturnLine;
	private string windowface = string.Empty;
	/// <summary>
	/// Holds the deferred action as a text name, such as "StartCoroutine(QuickSave())", recorded by
	/// InputUpDate while skipping.
	/// </summary>
	private string skipend_afterfunction = string.Empty;
	private GameObject _systemmenuobj;
	private float backlogslider_prevvalue = -1f;
	/// <summary>
	/// Starts at -1 so it differs from any backlog index 0 or above on the first comparison.
	/// </summary>
	private int backlog_prevno = -1;
	public Button tapButton;
	private string guit = string.Empty;
	private string _guit = string.Empty;
	private bool fpschanged = true;
	private List<GameObject> objlistcache = new List<GameObject>();
	public bool longtapflag;
	private Vector2 canvasReferenceResolution;
	[Tooltip("Input manager horizontal axis to use for UI navigation.")]
	public string m_HorizontalAxis = "Horizontal";
	[Tooltip("Input manager vertical axis to use for UI navigation.")]
	public string m_VerticalAxis = "Vertical";
	private bool axisX = true;
	private bool axisY = true;
	private GUIStyle style;
	private GUIStyleState stylestate;
	private List<FaceInfo> faceInfoList = new List<FaceInfo>();
	private static Dictionary<string, int> pu;
	
	/// <summary>
	/// Starts an async load of the PrefabManager resource and keeps the request in resReq, then
	/// yields one frame at a time until isDone is true.
	/// </summary>
	private IEnumerator PreLoad()
	{

		yield return resReq = Resources.LoadAsync<GameObject>("PrefabManager");
		while (!resReq.isDone)
			yield return 0;
	}

	/// <summary>
	/// Resets the choice flag and sets up face and character info before Start runs. It also loads
	/// the system menu prefab, which is the replay-mode variant unless isNormalPlay is true.
	/// </summary>
	void Awake()//Start()の前に実行される
	{
		select = false;
        InitFaceInfo();
		InitCharaInfo();
		filemanager = FileManager.Instance;
		audiomanager = AudioManager.Instance;
		// Resets the shared image material to opaque white so tint or fade from an earlier scene
		// does not carry over.
		imageMaterial.color = new Color(1, 1, 1, 1);

		if (isNormalPlay)
		{
			systemmenuPrefab = Resources.Load("Prefab/SystemMenuPanel") as GameObject;
		}
		else
		{
			systemmenuPrefab = Resources.Load("Prefab/SystemMenuPanel_ReplayMode") as GameObject;
		}

		voicedata = string.Empty;
		presstime = 0;
		stagetime = "昼";
		// Each label in stagetimeDic is added to stagetimeList in the same order, so an index into
		// the list gives a label that is always a key here.
		stagetimeDic = new Dictionary<string, string>() { { "昼", "_a" }, { "夕", "_b" }, {"夕方", "_b"}, { "夜", "_c" }, { "早朝（明け方）", "_d" },  { "深夜（消灯）", "_e" } };
		stagetimeList.Add("昼");
		stagetimeList.Add("夕");
		stagetimeList.Add("夕方");
		stagetimeList.Add("夜");
		stagetimeList.Add("早朝（明け方）");
		stagetimeList.Add("深夜（消灯）");
		StageList sl = null;
		TextAsset jsonDataText = (TextAsset)Resources.Load("Json/stage");
		// Turns the JSON into StageList; if the resource is missing, jsonDataText is null and
		// reading .text throws.
		sl = JsonMapper.ToObject<StageList>(jsonDataText.text);
		stage = new Dictionary<string, string>();
		for (int i = 0; i < sl.stagedata.Count; i++)
		{
			// Dictionary.Add throws on a duplicate stage name, so each stageName in the JSON must
			// be unique.
			stage.Add(sl.stagedata[i].stageName, sl.stagedata[i].fileName);
			stageList.Add(sl.stagedata[i].stageName);
		}
	}

	/// <summary>
	/// Clears the shared object list and sprite cache, stops all audio, and turns skip, auto and
	/// universal mode off. Then it builds the scenario index if needed and starts reading the
	/// current scenario.
	/// </summary>
	void Start()//ロード完了時に実行
	{
		// Stores the CanvasScaler reference resolution so layout math can use the design size
		// instead of the screen size.
		canvasReferenceResolution = _canvasobj.GetComponent<CanvasScaler>().referenceResolution;
		FileManager.objlist.Clear();
        filemanager.InitSpriteDic();
		cachewait = true;
		universal = false;
		skip = false;
		auto = false;
		audiomanager.StopAllAudio();
		// ScenarioID is filled only while it is empty, so later scene loads reuse it. Each key is
		// a TextAsset name under scenario/, and the value is its position in the LoadAll result;
		// two assets with the same name would make Add throw.
		if (ScenarioID.Count == 0)
		{
			TextAsset[] textassets = Resources.LoadAll<TextAsset>("scenario/");
			for (int i = 0; i < textassets.Length; i++)
			{
				ScenarioID.Add(textassets[i].name, i);
			}
		}

		// ReadScript runs as a coroutine, so the lines after it run in this frame before any
		// scenario line is shown.
		StartCoroutine(ReadScript(scenario));
		canmovie = true;
		style = new GUIStyle();
		style.fontSize = 30;
		stylestate = new GUIStyleState();
		stylestate.textColor = Color.blue;
		style.normal = stylestate;
		
		// initbacklog is a one-shot request: it is cleared before InitBackLog so the backlog is
		// set up only once per request.
		if (initbacklog)
		{
			initbacklog = false;
			InitBackLog();
		}
		// Gives asynchronous texture uploads 12 ms per frame.
		QualitySettings.asyncUploadTimeSlice = 12;
	}

	/// <summary>
	/// Empties the object, face and body caches and the sprite dictionary, and destroys each
	/// character body and face object. Then it nulls the arrays so the textures can be freed by
	/// UnloadUnusedAssets.
	/// </summary>
	private void OnDestroy()//Sceneが遷移してMainSceneが破棄されるときに実行
	{
		FileManager.objlist.Clear();
		FaceObjDic.Clear();
		BodyObjDic.Clear();
		filemanager.InitSpriteDic();

		for (int i = 0; i < CharaDic.Count; i++)
		{
			if (CharaObjects[i] != null)
			{
				Destroy(CharaObjects[i].gameObject);
				CharaObjects[i] = null;
			}

			if (CharaFaceObjects[i] != null)
			{
				Destroy(CharaFaceObjects[i].gameObject);
				CharaFaceObjects[i] = null;
			}
		}
		CharaObjects = null;
		CharaFaceObjects = null;
		GC.Collect();
		Resources.UnloadUnusedAssets();
		// Puts the frame rate back to 30 and sets the master mixer volume to 0 dB (Clamp of 0
		// within -80..0 gives 0) for whatever scene loads next.
		Application.targetFrameRate = 30;
		AudioManager.Mixer.SetFloat("MasterVolume", Mathf.Clamp(0f, -80f, 0f));
	}

	/// <summary>
	/// Syncs window and text alpha with the settings values every frame; the inequality checks
	/// write only when a value changed.
	/// </summary>
	private void Update()//1フレームごとに実行される
	{
		if (messageCanvasGroup.alpha != messageTransparent)
		{
			messageCanvasGroup.alpha = messageTransparent;
		}
		if (maintext.color.a != messageTextTransparent)
		{
			maintext.color = new Color(maintext.color.r, maintext.color.g, maintext.color.b, messageTextTransparent);
		}
		// Input is read while caninput is set or while a choice is showing, unless inputDisable
		// blocks it.
		if (caninput || select)
		{
			if (!inputDisable)
			{
				InputUpDate();
			}
		}
		// While convert is set, skip is forced back on every frame, so every line is skipped.
		if (convert)
		{
			skip = true;
		}
	}

	/// <summary>
	/// Does nothing while FileManager's dialog is shown. Normal input is handled only when no
	/// system menu object exists and no post-skip action is pending; otherwise the tap button and
	/// choice panel are hidden.
	/// </summary>
	private void InputUpDate()
	{
		if (!FileManager.myDialog.GetShowDialog())
		{
			if (systemmenuobj == null && !skipend_afterfuncFlag)
			{
				// inputed is cleared each frame and set by the first matching key, so R, T and B
				// are checked in that order and at most one of them acts per frame.
				inputed = false;
				if (!tapButton.gameObject.activeSelf)
				{
					tapButton.gameObject.SetActive(true);
				}
				// While the Movie scene is loaded, only CheckEnter runs, so save, load, backlog
				// and window toggling are all off.
				if (!SceneManager.GetSceneByName("Movie").isLoaded)//MovieScene上ではできなくする
				{
					// Turns the choice panel's raycast blocking back on, undoing the hide done in
					// the blocked branch below.
					if (!_selectobj.GetComponent<CanvasGroup>().blocksRaycasts)
					{
						_selectobj.GetComponent<CanvasGroup>().blocksRaycasts = true;
						_selectobj.SetActive(true);
					}
					if (backlogui == null || !backlogui.activeSelf)
					{
						if (!inputed)
						{
							if (Input.GetKeyDown(KeyCode.R) || Input.GetButtonDown("Left Shoulder"))
							{
								inputed = true;
								// While skipping, the quick save is only recorded here; skip stays
								// on and the flag sends later frames to the blocked branch.
								if (skip)//スキップ中は、スキップ終了後に実行
								{
									skipend_afterfuncFlag = true;
									skipend_afterfunction = "StartCoroutine(QuickSave())";
								}
								else
								{
									// Outside skip, skip and auto are stopped, and skipend/autoend
									// are set so their end handling runs before the save coroutine
									// starts.
									skip = false;
									skipend = true;
									auto = false;
									autoend = true;
									StartCoroutine(QuickSave());
								}
							}
						}
						if (!inputed)
						{
							if (Input.GetKeyDown(KeyCode.T) || Input.GetButtonDown("Right Shoulder"))
							{
								inputed = true;
								if (skip)//スキップ中は、スキップ終了後に実行
								{
									skipend_afterfuncFlag = true;
									skipend_afterfunction = "StartCoroutine(QuickLoad())";
								}
								else
								{
									skip = false;
									skipend = true;
									auto = false;
									autoend = true;
									StartCoroutine(QuickLoad());
								}
							}
						}
						if (!inputed)
						{
							if (Input.GetKeyDown(KeyCode.B) || Input.GetButtonDown("Cross"))
							{
								inputed = true;
								if (skip)//スキップ中は、スキップ終了後に実行
								{
									skipend_afterfuncFlag = true;
									skipend_afterfunction = "MessageWindowShowHide()";
								}
								else
								{
									skip = false;
									skipend = true;
									auto = false;
									autoend = true;
									MessageWindowShowHide();

								}
							}
						}
						// The enter, long-press, skip and auto checks run only while the message
						// window is active, so a window hidden with B takes no advance input.
						if (MessageWindow.active)
						{
							CheckEnter(false);
							CheckLongPress();
							CheckSkip(false);
							CheckAuto(false);

						}
					}
					else//バックログ呼び出し時
					{
						if (!inputed)
						{
							if (Input.GetKeyDown(KeyCode.B) || Input.GetButtonDown("Cross"))
							{
								inputed = true;
								skip = false;
								skipend = true;
								auto = false;
								autoend = true;
								talkobjname = string.Empty;
								// Closing by B plays the cancel sound and brings the message
								// window back, unless a choice is active.
								audiomanager.PlaySysSEStart("sysse_cancel");
								BackLogChangeActive();
								if (!select)
								{
									messagescript.MessageShow();
								}
							}
						}
						// If a choice is showing while the backlog is open, the backlog is closed
						// here without a key press and without a sound.
						if (select && _selectobj.activeSelf && backlogui != null && backlogui.activeSelf)
						{
							skip = false;
							skipend = true;
							auto = false;
							autoend = true;
							talkobjname = string.Empty;
							BackLogChangeActive();
						}
					}
				}
				else
				{
					CheckEnter(false);
				}
			}
			else
			{
				// Blocked branch: a system menu is open or a deferred action is pending, so the
				// tap button and choice panel are hidden.
				if (tapButton.gameObject.activeSelf)
				{
					tapButton.gameObject.SetActive(false);
				}
				if (_selectobj.activeSelf)
				{
					_selectobj.SetActive(false);
				}
				// While config is open the main canvas stops taking raycasts; once config closes
				// they are restored.
				if (_config)
				{
					if (_canvasobj.GetComponent<CanvasGroup>().blocksRaycasts)
					{
						_canvasobj.GetComponent<CanvasGroup>().blocksRaycasts = false;
					}
				}
				else
				{
					if (!_canvasobj.GetComponent<CanvasGroup>().blocksRaycasts)
					{
						_canvasobj.GetComponent<CanvasGroup>().blocksRaycasts = true;
					}
				}
				if (_selectobj.GetComponent<CanvasGroup>().blocksRaycasts)
				{
					_selectobj.GetComponent<CanvasGroup>().blocksRaycasts = false;
				}
			}
		}
	}
	/// <summary>
	/// Runs MultiReadScript in Convert mode over each scenario TextAsset in turn, waiting for each
	/// one to finish before opening the next reader.
	/// </summary>
	private IEnumerator ScenarioConvert()
	{
		TextAsset[] textassets = Resources.LoadAll<TextAsset>("scenario/");
		for (int i = 0; i < textassets.Length; i++)
		{
			using (StringReader sr = new StringReader(textassets[i].text))
			{
				yield return MultiReadScript(ReadScriptMode.Convert, sr, true, textassets[i].name);
			}
		}
	}

	/// <summary>
	/// Builds script text for a main scenario. The route body comes from routeChoice: 2 picks
	/// route2ScenarioData, and 1 or any other value picks route1ScenarioData. Each non-empty choice
	/// item adds a seladd tag aimed at *select01_01..03 with its trustadd points; [select] follows
	/// only when choice1Item is set. Each non-empty choice body sits under its own label and ends
	/// with a jump to *gouryu, the shared label before afterChoiceScenarioData. Example:
	/// routeChoice 2 with two choices gives route2 text, two seladd lines, [select], two labelled
	/// branches and the *gouryu tail.
	/// </summary>
	private string ConvertJsonScenarioText(NBPTMainSystem.ScenarioStart sd)
	{
		isSelectExist = false;
		string contents = string.Empty;
		contents += "*honbun01|\n\n";
		if (sd.routeChoice == 1) contents = sd.route1ScenarioData + "\n";
		else if (sd.routeChoice == 2) contents = sd.route2ScenarioData + "\n";
		else contents = sd.route1ScenarioData + "\n";

		if (sd.choice1Item != string.Empty && sd.choice1Item != null)
		{
			contents += "\n";
			contents += "[seladd text=\"" + sd.choice1Item + "\" target=*select01_01"
				+ " trustadd=" + sd.choice1GetStoryPoint
				+ "]\n";
		}
		if (sd.choice2Item != string.Empty && sd.choice2Item != null)
		{
			contents += "\n";
			contents += "[seladd text=\"" + sd.choice2Item + "\" target=*select01_02"
				+ " trustadd=" + sd.choice2GetStoryPoint
				+ "]\n";
		}
		if (sd.choice3Item != string.Empty && sd.choice3Item != null)
		{
			contents += "\n";
			contents += "[seladd text=\"" + sd.choice3Item + "\" target=*select01_03"
				+ " trustadd=" + sd.choice3GetStoryPoint
				+ "]\n";
		}

		if (sd.choice1Item != string.Empty && sd.choice1Item != null)
		{
			isSelectExist = true;
			contents += "[select]\n\n";
		}


		if (sd.choice1ScenarioData != string.Empty && sd.choice1ScenarioData != null)
		{
			contents += "*select01_01|\n\n";
			contents += sd.choice1ScenarioData + "\n\n";
			contents += "[next target=*gouryu]\n\n";
		}
		if (sd.choice2ScenarioData != string.Empty && sd.choice2ScenarioData != null)
		{
			contents += "*select01_02|\n\n";
			contents += sd.choice2ScenarioData + "\n\n";
			contents += "[next target=*gouryu]\n\n";
		}
		if (sd.choice3ScenarioData != string.Empty && sd.choice3ScenarioData != null)
		{
			contents += "*select01_03|\n\n";
			contents += sd.choice3ScenarioData + "\n\n";
			contents += "[next target=*gouryu]\n\n";
		}

		contents += "\n";
		contents += "*gouryu|\n\n";
		contents += sd.afterChoiceScenarioData + "\n";

		// A fresh finish record takes the scenario ID and the route, so the record fits the text
		// just built.
		NBPTMainSystem.scenarioFinish_Post = new NBPTMainSystem.ScenarioFinish_Post();
		NBPTMainSystem.scenarioFinish_Post.scenarioID = sd.scenarioID;
		NBPTMainSystem.scenarioFinish_Post.route = sd.routeChoice;

		// When this scenario is already marked as read, isSelectExist is cleared even though the
		// [select] tag stays in the text.
		if (isSelectExist && NBPTMainSystem.CheckScenarioReaded(sd))
		{
			isSelectExist = false;
		}

		// For story IDs holding "prologue_" that are already read, isSkipNameEdit is set; this
		// method never clears it.
		if (sd.storyID.IndexOf("prologue_") != -1 && NBPTMainSystem.CheckScenarioReaded(sd))
		{
			isSkipNameEdit = true;
		}

		return contents;
	}

	/// <summary>
	/// Builds side-story text in the same layout as the main-scenario overload, but the seladd tags
	/// carry no trustadd. It sets the side-story ID on the existing sideStoryFinish_Post instead of
	/// creating a new record.
	/// </summary>
	private string ConvertJsonScenarioText(NBPTMainSystem.SideStoryStart sd)
	{
		isSelectExist = false;
		string contents = string.Empty;
		contents += "*honbun01|\n\n";
		if (sd.routeChoice == 1) contents = sd.route1ScenarioData + "\n";
		else if (sd.routeChoice == 2) contents = sd.route2ScenarioData + "\n";
		else contents = sd.route1ScenarioData + "\n";

		if (sd.choice1Item != string.Empty && sd.choice1Item != null)
		{
			contents += "\n";
			contents += "[seladd text=\"" + sd.choice1Item + "\" target=*select01_01]\n";
		}
		if (sd.choice2Item != string.Empty && sd.choice2Item != null)
		{
			contents += "\n";
			contents += "[seladd text=\"" + sd.choice2Item + "\" target=*select01_02]\n";
		}
		if (sd.choice3Item != string.Empty && sd.choice3Item != null)
		{
			contents += "\n";
			contents += "[seladd text=\"" + sd.choice3Item + "\" target=*select01_03]\n";
		}
		if (sd.choice1Item != string.Empty && sd.choice1Item != null)
		{
			isSelectExist = true;
			contents += "[select]\n\n";
		}
		if (sd.choice1ScenarioData != string.Empty && sd.choice1ScenarioData != null)
		{
			contents += "*select01_01|\n\n";
			contents += sd.choice1ScenarioData + "\n\n";
			contents += "[next target=*gouryu]\n\n";
		}
		if (sd.choice2ScenarioData != string.Empty && sd.choice2ScenarioData != null)
		{
			contents += "*select01_02|\n\n";
			contents += sd.choice2ScenarioData + "\n\n";
			contents += "[next target=*gouryu]\n\n";
		}
		if (sd.choice3ScenarioData != string.Empty && sd.choice3ScenarioData != null)
		{
			contents += "*select01_03|\n\n";
			contents += sd.choice3ScenarioData + "\n\n";
			contents += "[next target=*gouryu]\n\n";
		}
		contents += "\n";
		contents += "*gouryu|\n\n";
		contents += sd.afterChoiceScenarioData + "\n";

		NBPTMainSystem.sideStoryFinish_Post.sideStoryID = sd.sideStoryID;

		return contents;
	}

	/// <summary>
	/// Builds event text in the same layout, without trustadd. It creates a new end record holding
	/// the event scenario ID and route.
	/// </summary>
	private string ConvertJsonScenarioText(NBPTMainSystem.EventScenarioStart sd)
	{
		isSelectExist = false;
		string contents = string.Empty;
		contents += "*honbun01|\n\n";
		if (sd.routeChoice == 1) contents = sd.route1ScenarioData + "\n";
		else if (sd.routeChoice == 2) contents = sd.route2ScenarioData + "\n";
		else contents = sd.route1ScenarioData + "\n";

		if (sd.choice1Item != string.Empty && sd.choice1Item != null)
		{
			contents += "\n";
			contents += "[seladd text=\"" + sd.choice1Item + "\" target=*select01_01]\n";
		}
		if (sd.choice2Item != string.Empty && sd.choice2Item != null)
		{
			contents += "\n";
			contents += "[seladd text=\"" + sd.choice2Item + "\" target=*select01_02]\n";
		}
		if (sd.choice3Item != string.Empty && sd.choice3Item != null)
		{
			contents += "\n";
			contents += "[seladd text=\"" + sd.choice3Item + "\" target=*select01_03]\n";
		}
		if (sd.choice1Item != string.Empty && sd.choice1Item != null)
		{
			isSelectExist = true;
			contents += "[select]\n\n";
		}
		if (sd.choice1ScenarioData != string.Empty && sd.choice1ScenarioData != null)
		{
			contents += "*select01_01|\n\n";
			contents += sd.choice1ScenarioData + "\n\n";
			contents += "[next target=*gouryu]\n\n";
		}
		if (sd.choice2ScenarioData != string.Empty && sd.choice2ScenarioData != null)
		{
			contents += "*select01_02|\n\n";
			contents += sd.choice2ScenarioData + "\n\n";
			contents += "[next target=*gouryu]\n\n";
		}
		if (sd.choice3ScenarioData != string.Empty && sd.choice3ScenarioData != null)
		{
			contents += "*select01_03|\n\n";
			contents += sd.choice3ScenarioData + "\n\n";
			contents += "[next target=*gouryu]\n\n";
		}

		contents += "\n";
		contents += "*gouryu|\n\n";
		contents += sd.afterChoiceScenarioData + "\n";

        NBPTMainSystem.eventScenarioEnd_Post = new NBPTMainSystem.EventScenarioEnd_Post();
        NBPTMainSystem.eventScenarioEnd_Post.scenarioID = sd.eventScenarioID;
		NBPTMainSystem.eventScenarioEnd_Post.route = sd.routeChoice;

		return contents;
	}
	/// <summary>
	/// Chooses one scenario source, in this order: event story, side story, main scenario JSON, a
	/// file on disk, editor preview text, then a Resources asset. It sets scenario to that source's
	/// ID or to filename, and feeds the text to MultiReadScript in Normal mode. The using blocks
	/// keep each reader open until MultiReadScript finishes.
	/// </summary>
	private IEnumerator ReadScript(string filename)
	{
		// An event or side story needs both its play flag and its start data; the main scenario
		// JSON needs only its start data.
		if (NBPTMainSystem.isEventStoryPlay && NBPTMainSystem.eventScenarioStart != null)
        {
			scenario = NBPTMainSystem.eventScenarioStart.eventScenarioID;
			string scenarioText = ConvertJsonScenarioText(NBPTMainSystem.eventScenarioStart);
			using (StringReader sr = new StringReader(scenarioText))
			{
				TextReader tr = sr;
				yield return MultiReadScript(ReadScriptMode.Normal, tr, true, null);
			}
		}
		else if (NBPTMainSystem.isSideStoryPlay && NBPTMainSystem.sideStoryStart != null)
		{
			scenario = NBPTMainSystem.sideStoryStart.sideStoryID;
			string scenarioText = ConvertJsonScenarioText(NBPTMainSystem.sideStoryStart);
			using (StringReader sr = new StringReader(scenarioText))
			{
				TextReader tr = sr;
				yield return MultiReadScript(ReadScriptMode.Normal, tr, true, null);
			}
		}
		else if(NBPTMainSystem.scenarioStart != null)
		{
			scenario = NBPTMainSystem.scenarioStart.scenarioID;
			string scenarioText = ConvertJsonScenarioText(NBPTMainSystem.scenarioStart);
			using (StringReader sr = new StringReader(scenarioText))
			{
				TextReader tr = sr;
				yield return MultiReadScript(ReadScriptMode.Normal, tr, true, null);
			}
		}
		else if (filemanager.FileExists(filename))
		{
			scenario = filename;
			// Opens with FileShare.ReadWrite so the read still works if another process holds the
			// file open for writing.
			FileInfo fi = new FileInfo(filemanager.ScenarioFilePath(filename));
			using (StreamReader sr = new StreamReader(fi.Open(FileMode.Open, FileAccess.Read, FileShare.ReadWrite), Encoding.UTF8))
			{
				TextReader tr = sr;
				yield return MultiReadScript(ReadScriptMode.Normal, tr, true, null);
			}
		}
		else
		{
			scenario = filename;

			// The two BoolDic flags pick preview text from the story or event-route editor tools;
			// StoryManager wins if both are set, and a missing key reads as false.
			bool booldic = false;
			BoolDic.TryGetValue("StoryManager", out booldic);
			bool eventRootPreview = false;
			BoolDic.TryGetValue("EventRoot_Scenario_Manager", out eventRootPreview);
            if (booldic || eventRootPreview) 
            {
                using (StringReader sr = new StringReader(booldic ? CreateStoryManager.scenarioText : CreateEventRoot_Scenario_Manager.scenarioText))
                {
                    TextReader tr = sr;
                    yield return MultiReadScript(ReadScriptMode.Normal, tr, true, null);
                }
            }
            else
            {
                // Rebuilds a Resources path without the extension. Example: "ch1/ep01.txt" gives
                // dir "ch1/" and loads "scenario/ch1/ep01"; plain "ep01" has an empty dir and
                // loads "scenario/ep01". A missing asset makes textasset null, so reading .text
                // throws.
                string dir = Path.GetDirectoryName(filename);
                if (dir != null && dir != string.Empty)
                {
                    dir += "/";
                }
                TextAsset textasset = (TextAsset)Resources.Load("scenario/" + dir + Path.GetFileNameWithoutExtension(filename));
                string scenarioText = textasset.text;
                using (StringReader sr = new StringReader(scenarioText))
                {
                    TextReader tr = sr;
                    yield return MultiReadScript(ReadScriptMode.Normal, tr, true, null);
                }
            }
		}
		// Waits one more frame after the script finishes before the coroutine ends.
		yield return null;
	}
}
