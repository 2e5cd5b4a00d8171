/*
 * Holds the scenario engine's state. Most of it is static and lives for the whole run, so other
 * scenes can set values such as the player name, the scenario and returnScene before an ADVManager
 * exists, and read results afterwards. The quick-save copies and Reminiscence are instance fields
 * and are lost with the ADVManager object. The backlog lists are meant to stay the same length, so
 * one index gives the same line in every list. Code that adds or removes an entry must do it to
 * all of them, or later lookups will mix lines.
 */
using System.Collections.Generic;
using UnityEngine;

// ADVManager (シナリオエンジン) の状態と型のうち、どのピースにも宣言がないもの
public partial class ADVManager
{
	// 他の画面も読み書きする状態 (Startup と Loading はシーンより先に書く)
	public static Dictionary<string, bool> BoolDic = new Dictionary<string, bool>() { { "isNormalPlay()", true } };
	public static bool isNormalPlay = true;
	public static bool initbacklog, isStillRePlay;
	public static Dictionary<string, int> ScenarioID = new Dictionary<string, int>();
	public static string scenario, replayLabel;
	public static string returnScene = string.Empty;
	public static string playername = string.Empty, playerlastnames = string.Empty;
	/// <summary>
	/// Defaults for message speed, auto speed and skip speed, and for window and text opacity,
	/// which start fully opaque at 1.
	/// </summary>
	public static float messageSpeed = 0.8f, messageTransparent = 1f, messageTextTransparent = 1f, autoSpeed = 1f, skipSpeed = 1f;
	public static Dictionary<string, int> AlreadyRead_CG = new Dictionary<string, int>();
	public static Dictionary<string, int> AlreadyRead_BGM = new Dictionary<string, int>();
	public static Dictionary<string, int> AlreadyRead_Movie = new Dictionary<string, int>();
	public static Dictionary<string, int> AlreadyRead_Scenario = new Dictionary<string, int>();

	// 既読 (行・選択肢・選択肢ジャンプ・バトル) と信頼度
	public static Dictionary<string, int> AlreadyRead = new Dictionary<string, int>();
	public static Dictionary<string, int> AlreadyRead_Select = new Dictionary<string, int>();
	public static Dictionary<string, int> AlreadyRead_SelectJump = new Dictionary<string, int>();
	public static Dictionary<string, int> AlreadyRead_Battle = new Dictionary<string, int>();
	/// <summary>
	/// Fixed at 16 entries, so valid indexes run from 0 to 15.
	/// </summary>
	public static int[] trustPoint = new int[16];

	// 読み込み位置 (ブロック) と途中再開のスキップ先
	public static int loadblock, _loadblock;
	public static int skipToPointBlock, skipToPointLine;
	public static bool skipToPointLineFlag;
	/// <summary>
	/// This is an instance field, unlike the state above, so each new ADVManager starts with it
	/// false.
	/// </summary>
	private bool Reminiscence;

	// シナリオの日付・タイトルと選択肢ジャンプ先
	public static int date_month, date_day, date_time;
	public static string scenarioTitle, scenarioRoot;
	public static string selJumpScenario, selJumpLabel, selJumpFlag;
	public static int selJump_date_month, selJump_date_day, selJump_date_time;

	// バックログ (1 行ごとに各リストへ 1 つずつ積む)
	public static List<string> backlogText = new List<string>(), backlogName = new List<string>(), backlogScenario = new List<string>();
	public static List<string[]> backlogVoice = new List<string[]>();
	public static List<int> backlogLine = new List<int>(), backlogBlock = new List<int>();
	public static List<string> backlogSelectJumpScenario = new List<string>(), backlogSelectJumpLabel = new List<string>(), backLogSelectJumpFlag = new List<string>();
	public static List<int> backLogSelectJumpMonth = new List<int>(), backLogSelectJumpDay = new List<int>(), backLogSelectJumpTime = new List<int>();
	public static List<string> scenarioTitle_back = new List<string>();
	public static List<int> date_month_back = new List<int>(), date_day_back = new List<int>(), date_time_back = new List<int>();

	// 立ち絵のプレハブ (キャラ名 -> 体・顔) とクイックセーブ
	public static Dictionary<string, GameObject> BodyObjDic = new Dictionary<string, GameObject>();
	public static Dictionary<string, GameObject> FaceObjDic = new Dictionary<string, GameObject>();
	/// <summary>
	/// The quick-save snapshots of the sprite prefab maps and the scenario position belong to the
	/// instance and do not survive a scene reload.
	/// </summary>
	private Dictionary<string, GameObject> Quick_BodyObjDic = new Dictionary<string, GameObject>();
	private Dictionary<string, GameObject> Quick_FaceObjDic = new Dictionary<string, GameObject>();
	private string quick_scenarioRoot, quick_scenarioTitle;
	private int quick_date_month, quick_date_day, quick_date_time;

	public enum ReadScriptMode { Normal, SkipBlock, SkipLine, Convert }
	public enum CharaPrefabType { Designated, CommonTypeA, CommonTypeB, CommonTypeC, CommonTypeD, CommonTypeE }
	public enum BustUpShowHideMoveType { Normal, Rising, SquatDown }
	public enum CharaArray { DRESS, DIRECTION }
	public class Face { public int face; public string facename; public int cheek; }
	public class FaceInfo { public string name; public int face; public int cheek; public string facestr; }
	// Resources の Json/stage: {"stagedata":[{"stageName":"...","fileName":"..."}, ...]}
	public class StageList { public List<StageData> stagedata; }
	/// <summary>
	/// One entry of the stagedata array. Its field names match the JSON keys so that a name-based
	/// parser can fill them in.
	/// </summary>
	public class StageData { public string stageName; public string fileName; }
}
