/*
 * Loads game data for a Unity scene from three sources: prefabs and sprites in Resources, files
 * fetched with WWW and optionally cached under persistentDataPath, and files found on disk in
 * per-category folders under ExternalResources. One component runs all the coroutines; it is
 * created on first use of Instance and kept across scene loads. The Resources loaders share one
 * request field and fill the static objlist, alwaysobjlist and spriteDic collections. The
 * single-path preloaders stall until preload is true, which Update sets when ADVManager.skip is
 * on. Downloads are cached at the path FilePath picks, so FileExists, LoadFile and LoadURL agree
 * on where a cached copy lives.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// With this attribute, Start and Update also run in the editor outside play mode, not only in a
/// playing build.
/// </summary>
[ExecuteInEditMode]
public class FileManager : MonoBehaviour
{
	/// <summary>
	/// The URI.
	/// </summary>
	public static string URI = "file://";
    /// <summary>
    /// Sprites keyed by their asset name; AddSpriteDic and PreLoadSpriteData write here, and a
    /// later sprite with the same name replaces the earlier one.
    /// </summary>
    public static Dictionary<string, Sprite> spriteDic = new Dictionary<string, Sprite>();
	/// <summary>
	/// Per-download progress values; the Get*Progress methods sum these and divide by the count of
	/// fileNotExistList.
	/// </summary>
	private Dictionary<string, float> progressMap = new Dictionary<string, float>();

	private Dictionary<string, bool> finishedMap = new Dictionary<string, bool>();

	/// <summary>
	/// Its Count is the divisor in every Get*Progress method, so it sets what 100% means.
	/// </summary>
	private List<string> fileNotExistList = new List<string>();

	/// <summary>
	/// Returned as is by GetStartProgress.
	/// </summary>
	private bool startProgress;

	/// <summary>
	/// Built in Start as a 30-point font drawn in blue.
	/// </summary>
	private GUIStyle style;

	private GUIStyleState stylestate;

	private string guitxt;

	/// <summary>
	/// Not read or written anywhere in this class.
	/// </summary>
	private int count_dl;

	/// <summary>
	/// Filled only by PreLoadAlwaysData, as opposed to objlist, which the other prefab loaders
	/// fill.
	/// </summary>
	public static List<GameObject> alwaysobjlist = new List<GameObject> ();
	/// <summary>
	/// The objlist.
	/// </summary>
	public static List<GameObject> objlist = new List<GameObject> ();

	public static List<Sprite> spritelist = new List<Sprite>();
	/// <summary>
	/// The instance.
	/// </summary>
	private static FileManager mInstance;

	/// <summary>
	/// The res req.
	/// </summary>
	private ResourceRequest resReq;

	/// <summary>
	/// Not assigned anywhere in this class.
	/// </summary>
	private GameObject prefabmanager;

	/// <summary>
	/// Gate for PreLoadData(string) and PreLoadAlwaysData: both wait frame by frame until this is
	/// true. Update only ever sets it to true, never back to false.
	/// </summary>
	public bool preload;

	/// <summary>
	/// The fps.
	/// </summary>
	private float fps;

	/// <summary>
	/// Holds the instantiated dialog once Start has run; a non-null value makes Start skip creating
	/// another.
	/// </summary>
	private GameObject dialog;

	/// <summary>
	/// Static handle to the MyDialog component of the dialog that Start creates, so callers can
	/// reach it without a FileManager reference.
	/// </summary>
	public static MyDialog myDialog;

	private int objlistsize;

	public delegate void FileManagerLoad(string url, WWW www);

	/// <summary>
	/// Callback for LoadURL: progress runs 0 to 100 (rounded up) and finished turns true once the
	/// transfer has stopped or failed.
	/// </summary>
	public delegate void FileManagerProgress(string url, float progress, bool finished);

	/// <summary>
	/// Unity creates components through AddComponent, so the Instance getter is the way to obtain
	/// one.
	/// </summary>
	private FileManager()
	{
	}

	/// <summary>
	/// The Instance.
	/// </summary>
	public static FileManager Instance
	{
		// Lazily builds a GameObject named FileManager with this component on first access and
		// marks it DontDestroyOnLoad, so the same instance and its coroutines survive scene
		// changes.
		get
		{
			if (mInstance == null)
			{
				GameObject Go = new GameObject ();
				Go.name = "FileManager";
				mInstance = Go.AddComponent<FileManager> ();
				DontDestroyOnLoad (Go);
			}
			Assert.NonNull (mInstance);
			return mInstance;
		}
	}

	void Start(){
		// Loads Prefab/Dialog from Resources, instantiates it at the origin with this object's
		// rotation, and keeps it across scene loads; later calls skip this once dialog is set.
		if (dialog == null) {
			dialog = Resources.Load("Prefab/Dialog") as GameObject;
			dialog = Instantiate(dialog,new Vector3(0,0,0),this.transform.rotation);
			dialog.name = "Dialog";
			myDialog = dialog.GetComponent<MyDialog>();
			DontDestroyOnLoad (dialog);
		}
		// The GUI style is rebuilt on every Start.
		style = new GUIStyle ();
		style.fontSize = 30;
		stylestate = new GUIStyleState ();
		stylestate.textColor = Color.blue; 
		style.normal = stylestate;
		guitxt = String.Empty;
	}


    /// <summary>
    /// Writes each sprite under its name, so passing two sprites named "eye" keeps only the second.
    /// </summary>
    public void AddSpriteDic(List<Sprite> _spritelist)
    {
        foreach(var s in _spritelist)
        {
            spriteDic[s.name] = s;
        }
    }

    /// <summary>
    /// Clears the shared static dictionary, which empties it for every user of spriteDic, not just
    /// this instance.
    /// </summary>
    public void InitSpriteDic()
    {
        spriteDic.Clear();
    }

	/// <returns>The pre load data.</returns>
	/// <param name="path">Path.</param>
	public IEnumerator StartPreLoadData(string path)
	{
		// Resolves the path inside a Resources folder without an extension; yielding the nested
		// enumerator makes this coroutine wait until PreLoadData has read every line.
		TextAsset textasset = Resources.Load(path) as TextAsset;
		yield return PreLoadData(textasset);
	}

    /// <summary>
    /// Starts the pre load sprite data.
    /// 複数枚の画像を読み込ませたい場合は、.csvに各画像のパスを記述して渡す
    /// </summary>
    public IEnumerator StartPreLoadSpriteData(string path)
    {
        // The text asset lists one sprite path per line, each relative to Resources/FaceParts.
        TextAsset textasset = Resources.Load(path) as TextAsset;
        yield return PreLoadSpriteData(textasset);
    }


    /// <summary>
    /// csv→Sprite
    /// </summary>
    public IEnumerator PreLoadSpriteData(TextAsset textasset)
    {
        // Loads the sprites one at a time: each line starts an async load that is polled once per
        // frame until done, so N lines take at least N frames.
        string strLine = string.Empty;
        using (StringReader sr = new StringReader (textasset.text))
        {
            while ((strLine=sr.ReadLine()) != null) {
                if (strLine.Length > 0)
                {
                    // Example: a line "eye_01" loads Resources/FaceParts/eye_01. The shared resReq
                    // field is overwritten by each loader before it polls.
                    resReq = Resources.LoadAsync<Sprite>("FaceParts/" + strLine);
                    while (!resReq.isDone)
                    {
                        yield return 0;
                    }
                    Sprite sp = resReq.asset as Sprite;
                    // The key is the loaded sprite's own name, not the line text, so two lines can
                    // land on one key.
                    spriteDic[sp.name] = sp;
                }
            }
        }
        yield return null;
    }

	/// <returns>The pre load data.</returns>
	/// <param name="textasset">Textasset.</param>
	public IEnumerator PreLoadData(TextAsset textasset)
	{
        // Reads a list of prefab paths, one per line; empty lines are skipped, and each remaining
        // line is loaded in order and appended to objlist.
        string strLine = string.Empty;
		using (StringReader sr = new StringReader (textasset.text))
		{
			while ((strLine=sr.ReadLine()) != null) {
				if (strLine.Length > 0)
				{
					// A line starting with ';' is a comment and is skipped.
					if (strLine.Substring(0, 1) == ";")
                    {
						continue;
					}
					// Any line containing ".prefab" anywhere is skipped, so only lines without
					// that text reach the load below.
					if (strLine.IndexOf(".prefab") != -1)
                    {
						continue;
					}
                    resReq = Resources.LoadAsync<GameObject>(strLine.Replace(".prefab", string.Empty));
					while (!resReq.isDone)
					{
						yield return 0;
					}
                    // The asset is cast with 'as', so a path that loads nothing or loads a
                    // non-GameObject appends null to objlist.
                    objlist.Add(resReq.asset as GameObject);
				}
			}
		}
        yield return null;
	}

	/// <returns>The pre load data.</returns>
	/// <param name="path">Path.</param>
	public IEnumerator PreLoadData(string path, object unused1 = null, object unused2 = null)
	{
		// Waits every frame until preload becomes true, either set by a caller or by Update when
		// ADVManager.skip is on; the two trailing parameters are ignored.
		while (!preload) {
			yield return 0;
		}
		resReq = Resources.LoadAsync<GameObject>(path);
		while (!resReq.isDone)
		{
			yield return 0;
		}
		// Appends to objlist, so the order of entries follows the order in which the loads finish.
		objlist.Add(resReq.asset as GameObject);
	}

	/// <summary>
	/// Same as PreLoadData(string), but the result goes to alwaysobjlist.
	/// </summary>
	public IEnumerator PreLoadAlwaysData(string path)
	{
		while (!preload) {
			yield return 0;
		}
		resReq = Resources.LoadAsync<GameObject>(path);
		while (!resReq.isDone)
		{
			yield return 0;
		}
		alwaysobjlist.Add(resReq.asset as GameObject);
	}

	/// <returns>The bust up.</returns>
	private IEnumerator LoadBustUp(){
		// Reads chara/chara_info from Resources and, for each "dress" row that names a prefab,
		// loads that prefab and its "_face" partner from Resources/chara into objlist.
		var path = "chara/chara_info";
		TextAsset textasset = Resources.Load(path) as TextAsset;
		string tmp = string.Empty;
		using (StringReader sr = new StringReader (textasset.text)) {
			// Yields at least once per non-empty, non-comment line, so the file is spread over
			// several frames even when no row matches.
			while ((tmp=sr.ReadLine()) != null) {
				if (tmp.Length > 0) {
					//コメントアウト
					if (tmp.Substring(0, 1) == ";") {
						continue;
					}
					
					// Removes every space by splitting on spaces and joining the pieces back
					// together, then splits the line into tab-separated fields.
					var s = tmp.Split(new Char[]{' '});
					var sentence = string.Empty;
					for (var i = 0; i < s.Length; i++) {
						sentence = sentence + s[i];
					}
					s = sentence.Split(new Char[]{'\t'});
					if (s[0] == "dress") {
						// Takes the text between the first pair of double quotes after the first
						// '=' in the fourth field; for example image="hero.prefab" gives
						// hero.prefab. A row with fewer than four fields, or with no '=' or quote
						// there, throws an index exception.
						var imagefile = s[3].Split(new Char[]{'='})[1].Split(new Char[]{'"'})[1];
						// The extension check ignores case, so .prefab and .Prefab both match;
						// other extensions skip the loads but still yield.
						if (Path.GetExtension(imagefile).ToUpper() == ".PREFAB") {
							resReq = Resources.LoadAsync<GameObject>("chara/" + Path.GetFileNameWithoutExtension(imagefile));
							while (!resReq.isDone) {
								yield return 0;
							}
							objlist.Add(resReq.asset as GameObject);
							// The partner prefab name is the base name plus "_face", for example
							// chara/hero_face for hero.prefab.
							resReq = Resources.LoadAsync<GameObject>("chara/" + Path.GetFileNameWithoutExtension(imagefile) + "_face");
							while (!resReq.isDone) {
								yield return 0;
							}
							objlist.Add(resReq.asset as GameObject);
							yield return null;
						}
						yield return null;
					}
					yield return null;
				}
			}
		}
	}

    void OnGUI(){
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	void Update () {
        
        // Reads ADVManager.skip every frame and opens the preload gate when it is set; the gate
        // stays open after skip turns off.
        if (ADVManager.skip)
		{
            preload = true;
        }
        // Instant frame rate from the last frame time, for example 1 / 0.02 s = 50; it is stored
        // but not read in this class.
        fps = 1.0f / Time.deltaTime;
	}

	/// <summary>
	/// Loads the file.
	/// </summary>
	/// <param name="url">URL.</param>
	/// <param name="loadDelegate">Load delegate.</param>
	/// <param name="cache">If set to <c>true</c> cache.</param>
	public void LoadFile (string url, FileManagerLoad loadDelegate, bool cache = true)
	{
        if (FileExists(url))
        {
            url = URI + FilePath(url);
        }
		StartCoroutine (Load (url, loadDelegate, cache));
	}

	/// <summary>
	/// Load the specified url, loadDelegate and cache.
	/// </summary>
	/// <returns>The load.</returns>
	/// <param name="url">URL.</param>
	/// <param name="loadDelegate">Load delegate.</param>
	/// <param name="cache">If set to <c>true</c> cache.</param>
	IEnumerator Load (string url, FileManagerLoad loadDelegate, bool cache = true)
	{
		// Polls the request once per frame and hands the finished WWW to the delegate before
		// disposing it, so the delegate must read bytes or text during the call.
		Debug.LogFormat("Start Download: {0}", url);
		WWW www = new WWW (url);
		while (!www.isDone) {
			yield return null;
		}
		
		loadDelegate.Invoke (url, www);
		Debug.LogFormat("Finish Download: {0}", url);

		if (cache && !url.Contains (URI) && string.IsNullOrEmpty (www.error)) {
			var targetpath = FilePath (url);
            // Writes to the path FilePath picks, which is an existing copy found in a subfolder,
            // or else the root of persistentDataPath.
            File.WriteAllBytes(targetpath, www.bytes);
			Debug.LogFormat("Finish download: \n{0} \n{1}", url, targetpath);
		}

		www.Dispose ();
	}

	/// <summary>
	/// Loads the URL.
	/// </summary>
	/// <param name="url">URL.</param>
	/// <param name="progressDelegate">Progress delegate.</param>
	/// <param name="cache">If set to <c>true</c> cache.</param>
	public void LoadURL (string url, FileManagerProgress progressDelegate, bool cache = true)
	{
        // If a cached copy exists, this returns at once and the progress delegate is never called
        // for this URL.
        if (FileExists (url))
        {
            return;
		}
		StartCoroutine (Load (url, progressDelegate, cache));
	}

	/// <returns>The load.</returns>
	/// <param name="url">URL.</param>
	/// <param name="progressDelegate">Progress delegate.</param>
	/// <param name="cache">If set to <c>true</c> cache.</param>
	IEnumerator Load(string url, FileManagerProgress progressDelegate, bool cache = true)
	{
		Debug.LogFormat("Start Download: {0}", url);
		WWW www = new WWW (url);
		while (!www.isDone)
		{
            // The download continues only while the active scene is "Download" or "DownloadLite";
            // in any other scene the request is disposed and the coroutine ends with no finished
            // callback.
            if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Download")
            {
				if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "DownloadLite"){
					www.Dispose ();
					yield break;
				}
			}
            // Reports progress as a rounded-up percentage, for example 0.423 becomes 43.
            progressDelegate(url, Mathf.Ceil(www.progress * 100), false);
            yield return null;
		}
        // On an error, 99 is reported with finished true and nothing is cached, so an error cannot
        // be told apart from success by the value alone.
        if (!string.IsNullOrEmpty(www.error))
        {
            progressDelegate(url, 99, true);
            www.Dispose ();
            yield break;
        }
        // Keeps reporting 99 and finished each frame until the reported size equals the bytes
        // received.
        while (www.size != www.bytesDownloaded)
        {
            progressDelegate(url, 99, true);
            yield return null;
        }
        // Then reports the real percentage with finished true until it rounds up to 100, followed
        // by a last report of exactly 100.
        while (Mathf.Ceil(www.progress * 100) < 100)
        {
            progressDelegate(url, Mathf.Ceil(www.progress * 100), true);
            yield return null;
        }
        progressDelegate(url, 100, true);
		Debug.LogFormat("Finish Download: {0}", url);
        
		// Unlike the LoadFile path, this caches without checking the URL prefix, writing to the
		// same path FilePath returns.
		if (cache)
		{
			var targetpath = FilePath (url);
            File.WriteAllBytes(targetpath, www.bytes);
			Debug.LogFormat("Finish download: \n{0} \n{1}", url, targetpath);
		}
		www.Dispose ();
	}

	/// <summary>
	/// File when you exist.
	/// </summary>
	/// <param name="url">URL.</param>
	public bool FileExists(string url)
	{
		// Checks the path FilePath resolves: a match in any subfolder of persistentDataPath,
		// otherwise the same file name at its root.
		var targetpath = FilePath (url);
		var file = new FileInfo (targetpath);
		if (file == null || !file.Exists) {
			return false;
		}
		return true;
	}

	/// <summary>
	/// View file path.
	/// </summary>
	/// <returns>The path.</returns>
	/// <param name="url">URL.</param>
	public string FilePath(string url){
        var path = String.Empty;
        // GetDirectories lists subfolders at every depth but not persistentDataPath itself; a file
        // sitting at the root is covered by the fallback below.
        var dirInfo = Directory.GetDirectories(Application.persistentDataPath, "*", SearchOption.AllDirectories);
        for (var i = 0; i < dirInfo.Length; i++){
            // The first subfolder in the returned list that holds the name wins, for example
            // persistentDataPath/img/b.png.
            var file = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
            if (file != null && file.Exists) {
                path = dirInfo [i] + "/" + Path.GetFileName(url);
                break;
            }
        }
        
        // With no match, the root path is returned whether or not a file exists there, which makes
        // it the write target for new cache files.
        if (string.IsNullOrEmpty(path))path = Application.persistentDataPath + "/" + Path.GetFileName(url);
        return path;
	}

	/// <summary>
	/// Views file streaming assets path.
	/// </summary>
	/// <returns>The streaming asset path.</returns>
	/// <param name="url">URL.</param>
	public string StreamingAssetsFilePath(string url){
		// Returns the root of persistentDataPath plus the file name, with no search and no
		// streamingAssets involved.
		var path = Application.persistentDataPath + "/" + Path.GetFileName(url);
		return path;
	}

	/// <summary>
	/// Scenario file path.
	/// </summary>
	/// <returns>The file path.</returns>
	/// <param name="url">URL.</param>
	public string ScenarioFilePath(string url){
		// Searches every subfolder of ExternalResources/scenario beside the Data folder for the
		// file name and returns the first match, or else that folder plus the name. When the
		// folder is missing, it falls back to the root of persistentDataPath.
		var path = "";
		var dir = Application.dataPath + "/../ExternalResources/scenario";
		if (!Directory.Exists(dir)) {
			return Application.persistentDataPath + "/" + Path.GetFileName(url);
		}
        var dirInfo = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories);
        for (var i = 0; i < dirInfo.Length; i++){
            var file = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
            if (file != null && file.Exists) {
                path = dirInfo [i] + "/" + Path.GetFileName(url);
                break;
            }
        }

        if (string.IsNullOrEmpty(path)) {
            path = dir + "/" + Path.GetFileName(url);
        }
        return path;
	}

	/// <summary>
	/// Voices the file path.
	/// </summary>
	/// <returns>The file path.</returns>
	/// <param name="url">URL.</param>
	public string VoiceFilePath(string url){
		// Same lookup as ScenarioFilePath, over ExternalResources/voice.
		var path = "";
		var dir = Application.dataPath + "/../ExternalResources/voice";
		if (!Directory.Exists(dir)) {
			return Application.persistentDataPath + "/" + Path.GetFileName(url);
		}
        var dirInfo = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories);
        for (var i = 0; i < dirInfo.Length; i++){
            var file = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
            if (file != null && file.Exists) {
                path = dirInfo [i] + "/" + Path.GetFileName(url);
                break;
            }
        }

        if (string.IsNullOrEmpty(path))
        {
            path = dir + "/" + Path.GetFileName(url);
		}
		return path;
	}
	/// <summary>
	/// Voices the csv file path.
	/// </summary>
	/// <returns>The csv file path.</returns>
	/// <param name="url">URL.</param>
	public string VoiceCSVFilePath(string url){
		// Same lookup as ScenarioFilePath, over ExternalResources/voicecsv.
		var path = "";
		var dir = Application.dataPath + "/../ExternalResources/voicecsv";
		if (!Directory.Exists(dir)) {
			return Application.persistentDataPath + "/" + Path.GetFileName(url);
		}
		var dirInfo = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories);
		for (var i = 0; i < dirInfo.Length; i++){
			var file = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
			if (file != null && file.Exists) {
				path = dirInfo [i] + "/" + Path.GetFileName(url);
				break;
			}	
		}

		if (string.IsNullOrEmpty(path)){
			path = dir + "/" + Path.GetFileName(url);
		}
		return path;
	}

	/// <summary>
	/// Bs the GF file path.
	/// </summary>
	/// <returns>The GF file path.</returns>
	/// <param name="url">URL.</param>
	public string BGFilePath(string url){
		// Same lookup as ScenarioFilePath, over ExternalResources/bg.
		var path = "";
		var dir = Application.dataPath + "/../ExternalResources/bg";
		if (!Directory.Exists(dir)) {
			return Application.persistentDataPath + "/" + Path.GetFileName(url);
		}
		var dirInfo = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories);
		for (var i = 0; i < dirInfo.Length; i++){
			var file = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
			if (file != null && file.Exists) {
				path = dirInfo [i] + "/" + Path.GetFileName(url);
				break;
			}	
		}

		if (string.IsNullOrEmpty(path)){
			path = dir + "/" + Path.GetFileName(url);
		}
		return path;
	}

	/// <summary>
	/// Cs the GF file path.
	/// </summary>
	/// <returns>The GF file path.</returns>
	/// <param name="url">URL.</param>
	public string CGFilePath(string url){
		// Same lookup as ScenarioFilePath, over ExternalResources/cg.
		var path = "";
		var dir = Application.dataPath + "/../ExternalResources/cg";
		if (!Directory.Exists(dir)) {
			return Application.persistentDataPath + "/" + Path.GetFileName(url);
		}
		var dirInfo = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories);
		for (var i = 0; i < dirInfo.Length; i++){
			var file = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
			if (file != null && file.Exists) {
				path = dirInfo [i] + "/" + Path.GetFileName(url);
				break;
			}	
		}

		if (string.IsNullOrEmpty(path)){
			path = dir + "/" + Path.GetFileName(url);
		}
		return path;
	}

	/// <summary>
	/// Charas the file path.
	/// </summary>
	/// <returns>The file path.</returns>
	/// <param name="url">URL.</param>
	public string CharaFilePath(string url){
		// Like ScenarioFilePath over ExternalResources/chara, but a name with no extension is
		// tried with image extensions in turn.
		var path = "";
		var dir = Application.dataPath + "/../ExternalResources/chara";
		if (!Directory.Exists(dir)) {
			return Application.persistentDataPath + "/" + Path.GetFileName(url);
		}
		var dirInfo = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories);
		// A name with an extension is matched exactly and the match is logged.
		if (Path.GetExtension(url) != String.Empty) {
			for (var i = 0; i < dirInfo.Length; i++){
				var file = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
				if (file != null && file.Exists) {
					Debug.Log (dirInfo [i] + "/" + Path.GetFileName(url));
					path = dirInfo [i] + "/" + Path.GetFileName(url);
					break;
				}	
			}	
		} else {
			// Inside each subfolder, .png is tried before .jpg and .jpeg. The subfolder order
			// comes first, so a .jpeg in an earlier subfolder beats a .png in a later one.
			// Example: "hero" with only sub/hero.jpg gives sub/hero.jpg.
			var extlist = new List<String> () {".png",".jpg",".jpeg"};
			for (var i = 0; i < dirInfo.Length; i++){
				var file1 = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
				if (file1 != null && new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url) + extlist[0]).Exists) {
					path = dirInfo [i] + "/" + Path.GetFileName(url) + extlist[0];
					break;
				}
				var file2 = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
				if (file2 != null && new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url) + extlist[1]).Exists) {
					path = dirInfo [i] + "/" + Path.GetFileName(url) + extlist[1];
					break;
				}
				var file3 = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
				if (file3 != null && new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url) + extlist[2]).Exists) {
					path = dirInfo [i] + "/" + Path.GetFileName(url) + extlist[2];
					break;
				}
			}	
		}

        if (string.IsNullOrEmpty(path))
        {
            // With no match, the fallback keeps the name as given, so an extensionless request
            // returns a path without an extension.
            path = dir + "/" + Path.GetFileName(url);
        }
		return path;
	}

	/// <summary>
	/// Charas the csv file path.
	/// </summary>
	/// <returns>The csv file path.</returns>
	/// <param name="url">URL.</param>
	public string CharaCSVFilePath(string url){
		// Same lookup as ScenarioFilePath over ExternalResources/characsv, except that an
		// extensionless name is searched as name.csv; the fallback keeps the bare name.
		var path = "";
		var dir = Application.dataPath + "/../ExternalResources/characsv";
		if (!Directory.Exists(dir)) {
			return Application.persistentDataPath + "/" + Path.GetFileName(url);
		}
		var dirInfo = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories);
		if (Path.GetExtension(url) != String.Empty) {
			for (var i = 0; i < dirInfo.Length; i++){
				var file = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
				if (file != null && file.Exists) {
					Debug.Log (dirInfo [i] + "/" + Path.GetFileName(url));
					path = dirInfo [i] + "/" + Path.GetFileName(url);
					break;
				}	
			}	
		} else {
			for (var i = 0; i < dirInfo.Length; i++){
				var file1 = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
				if (file1 != null && new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url) + ".csv").Exists) {
					path = dirInfo [i] + "/" + Path.GetFileName(url) + ".csv";
					break;
				}
			}	
		}

		if (string.IsNullOrEmpty(path)){
			path = dir + "/" + Path.GetFileName(url);
		}
		return path;
	}

	/// <summary>
    /// チャラ・イメージ・ファイル・パス
	/// </summary>
	/// <returns>The image file path.</returns>
	/// <param name="url">URL.</param>
	public string CharaImageFilePath(string url){
		// Same lookup as CharaFilePath, including the png, jpg, jpeg order for extensionless
		// names, over ExternalResources/charaimage.
		var path = "";
		var dir = Application.dataPath + "/../ExternalResources/charaimage";
		if (!Directory.Exists(dir)) {
			return Application.persistentDataPath + "/" + Path.GetFileName(url);
		}
		var dirInfo = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories);
		if (Path.GetExtension(url) != String.Empty) {
			for (var i = 0; i < dirInfo.Length; i++){
				var file = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
				if (file != null && file.Exists) {
					Debug.Log (dirInfo [i] + "/" + Path.GetFileName(url));
					path = dirInfo [i] + "/" + Path.GetFileName(url);
					break;
				}	
			}	
		} else {
			var extlist = new List<String> () {".png",".jpg",".jpeg"};
			for (var i = 0; i < dirInfo.Length; i++){
				var file1 = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
				if (file1 != null && new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url) + extlist[0]).Exists) {
					path = dirInfo [i] + "/" + Path.GetFileName(url) + extlist[0];
					break;
				}
				var file2 = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
				if (file2 != null && new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url) + extlist[1]).Exists) {
					path = dirInfo [i] + "/" + Path.GetFileName(url) + extlist[1];
					break;
				}
				var file3 = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
				if (file3 != null && new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url) + extlist[2]).Exists) {
					path = dirInfo [i] + "/" + Path.GetFileName(url) + extlist[2];
					break;
				}
			}

		}

		if (string.IsNullOrEmpty(path)){
			path = dir + "/" + Path.GetFileName(url);
		}
		return path;
	}
	/// <summary>
	/// Images the file path.
	/// </summary>
	/// <returns>The file path.</returns>
	/// <param name="url">URL.</param>
	public string ImageFilePath(string url){
		// Same lookup as ScenarioFilePath, over ExternalResources/image.
		var path = "";
		var dir = Application.dataPath + "/../ExternalResources/image";
		if (!Directory.Exists(dir)) {
			return Application.persistentDataPath + "/" + Path.GetFileName(url);
		}
		var dirInfo = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories);
		for (var i = 0; i < dirInfo.Length; i++){
			var file = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
			if (file != null && file.Exists) {
				path = dirInfo [i] + "/" + Path.GetFileName(url);
				break;
			}	
		}

        if (string.IsNullOrEmpty(path))
        {
            path = dir + "/" + Path.GetFileName(url);
        }
		return path;
	}

	/// <summary>
    /// JSON・ファイル・パス
	/// </summary>
	/// <returns>The file path.</returns>
	/// <param name="url">URL.</param>
	public string JsonFilePath(string url){
		// Same lookup as ScenarioFilePath, over ExternalResources/json.
		var path = "";
		var dir = Application.dataPath + "/../ExternalResources/json";
		if (!Directory.Exists(dir)) {
			return Application.persistentDataPath + "/" + Path.GetFileName(url);
		}
		var dirInfo = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories);
		for (var i = 0; i < dirInfo.Length; i++){
			var file = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
			if (file != null && file.Exists) {
				path = dirInfo [i] + "/" + Path.GetFileName(url);
				break;
			}	
		}

		if (string.IsNullOrEmpty(path)){
			path = dir + "/" + Path.GetFileName(url);
		}
		return path;
	}

	/// <summary>
	/// Bgms the file path.
	/// </summary>
	/// <returns>The file path.</returns>
	/// <param name="url">URL.</param>
	public string BGMFilePath(string url){
		// Differs from the other category lookups: a missing bgm folder is not an early exit, and
		// a file directly in the bgm folder is returned only if it exists.
		var path = "";
		var dir = Application.dataPath + "/../ExternalResources/bgm";
		if (Directory.Exists(dir)) {
			var dirInfo = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories);
			for (var i = 0; i < dirInfo.Length; i++){
				var file = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
				if (file != null && file.Exists) {
					path = dirInfo [i] + "/" + Path.GetFileName(url);
					break;
				}	
			}
		}
		if (!string.IsNullOrEmpty(path)) {
			return path;
		}
		// When neither a subfolder nor the bgm folder has the file, the result comes from
		// FilePath, so a downloaded copy under persistentDataPath is used.
		if (!new FileInfo (Application.dataPath + "/../ExternalResources/bgm/"  + Path.GetFileName(url)).Exists) {
			return FilePath (url);
		}
		return Application.dataPath + "/../ExternalResources/bgm/"  + Path.GetFileName(url);
	}

	/// <summary>
	/// Ses the file path.
	/// </summary>
	/// <returns>The file path.</returns>
	/// <param name="url">URL.</param>
	public string SeFilePath(string url){
		// Same lookup as ScenarioFilePath, over ExternalResources/se.
		var path = "";
		var dir = Application.dataPath + "/../ExternalResources/se";
		if (!Directory.Exists(dir)) {
			return Application.persistentDataPath + "/" + Path.GetFileName(url);
		}
		var dirInfo = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories);
		for (var i = 0; i < dirInfo.Length; i++){
			var file = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
			if (file != null && file.Exists) {
				path = dirInfo [i] + "/" + Path.GetFileName(url);
				break;
			}	
		}

		if (string.IsNullOrEmpty(path)){
			path = dir + "/" + Path.GetFileName(url);
		}
		return path;
	}

	/// <summary>
	/// Syss the se file path.
	/// </summary>
	/// <returns>The se file path.</returns>
	/// <param name="url">URL.</param>
	public string SysSeFilePath(string url){
		// Same lookup as ScenarioFilePath, over ExternalResources/sysse.
		var path = "";
		var dir = Application.dataPath + "/../ExternalResources/sysse";
		if (!Directory.Exists(dir)) {
			return Application.persistentDataPath + "/" + Path.GetFileName(url);
		}
		var dirInfo = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories);
		for (var i = 0; i < dirInfo.Length; i++){
			var file = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
			if (file != null && file.Exists) {
				path = dirInfo [i] + "/" + Path.GetFileName(url);
				break;
			}	
		}

        if (string.IsNullOrEmpty(path))
        {
            path = dir + "/" + Path.GetFileName(url);
        }
		return path;
	}

	/// <summary>
	/// Syss the voice file path.
	/// </summary>
	/// <returns>The voice file path.</returns>
	/// <param name="url">URL.</param>
	public string SysVoiceFilePath(string url){
		// Same lookup as ScenarioFilePath, over ExternalResources/sysvoice.
		var path = "";
		var dir = Application.dataPath + "/../ExternalResources/sysvoice";
		if (!Directory.Exists(dir)) {
			return Application.persistentDataPath + "/" + Path.GetFileName(url);
		}
		var dirInfo = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories);
		for (var i = 0; i < dirInfo.Length; i++){
			var file = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
			if (file != null && file.Exists) {
				path = dirInfo [i] + "/" + Path.GetFileName(url);
				break;
			}	
		}

        if (string.IsNullOrEmpty(path))
        {
            path = dir + "/" + Path.GetFileName(url);
        }
		return path;
	}

	/// <summary>
	/// Movies the file path.
	/// </summary>
	/// <returns>The file path.</returns>
	/// <param name="url">URL.</param>
	public string MovieFilePath(string url){
		// Same lookup as ScenarioFilePath, over ExternalResources/movie.
		var path = "";
		var dir = Application.dataPath + "/../ExternalResources/movie";
		if (!Directory.Exists(dir)) {
			return Application.persistentDataPath + "/" + Path.GetFileName(url);
		}
		var dirInfo = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories);
		for (var i = 0; i < dirInfo.Length; i++){
			var file = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
			if (file != null && file.Exists) {
				path = dirInfo [i] + "/" + Path.GetFileName(url);
				break;
			}	
		}

		if (string.IsNullOrEmpty(path)){
			path = dir + "/" + Path.GetFileName(url);
		}
		return path;
	}

	/// <summary>
	/// Faces the C SV file path.
	/// </summary>
	/// <returns>The C SV file path.</returns>
	/// <param name="url">URL.</param>
	public string FaceCSVFilePath(string url){
		// Same lookup as ScenarioFilePath, over ExternalResources/facecsv.
		var path = "";
		var dir = Application.dataPath + "/../ExternalResources/facecsv";
		if (!Directory.Exists(dir)) {
			return Application.persistentDataPath + "/" + Path.GetFileName(url);
		}
		var dirInfo = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories);
		for (var i = 0; i < dirInfo.Length; i++){
			var file = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
			if (file != null && file.Exists) {
				path = dirInfo [i] + "/" + Path.GetFileName(url);
				break;
			}	
		}

		if (string.IsNullOrEmpty(path)){
			path = dir + "/" + Path.GetFileName(url);
		}
		return path;
	}

	/// <summary>
	/// Scenarios the convert file path.
	/// </summary>
	/// <returns>The convert file path.</returns>
	/// <param name="url">URL.</param>
	public string ScenarioConvertFilePath(string url){
		// Same lookup as ScenarioFilePath, over ExternalResources/scenarioconvert.
		var path = "";
		var dir = Application.dataPath + "/../ExternalResources/scenarioconvert";
		if (!Directory.Exists(dir)) {
			return Application.persistentDataPath + "/" + Path.GetFileName(url);
		}
		var dirInfo = Directory.GetDirectories(dir, "*", SearchOption.AllDirectories);
		for (var i = 0; i < dirInfo.Length; i++){
			var file = new FileInfo (dirInfo [i] + "/" + Path.GetFileName(url));
			if (file != null && file.Exists) {
				path = dirInfo [i] + "/" + Path.GetFileName(url);
				break;
			}	
		}

		if (string.IsNullOrEmpty(path)){
			path = dir + "/" + Path.GetFileName(url);
		}
		return path;
	}

	/// <summary>
	/// Files the streaming asset path.
	/// </summary>
	/// <returns>The streaming asset path.</returns>
	public string FileStreamingAssetsPath(string url){
		// Builds the path from the file name only, with no existence check.
		var path = Application.streamingAssetsPath + "/" + Path.GetFileName(url);
		return path;
	}

	/// <summary>
	/// Scenarios the file streaming assets path.
	/// </summary>
	/// <returns>The file streaming assets path.</returns>
	/// <param name="url">URL.</param>
	public string ScenarioFileStreamingAssetsPath(string url){
		// This and the methods below build fixed paths one level above streamingAssetsPath in
		// ExternalResources/<category>, without searching subfolders or checking that the file
		// exists.
		var path = Application.streamingAssetsPath + "/../ExternalResources/scenario/"  + Path.GetFileName(url);
		return path;
	}

	/// <summary>
	/// Voices the file streaming assets path.
	/// </summary>
	/// <returns>The file streaming assets path.</returns>
	/// <param name="url">URL.</param>
	public string VoiceFileStreamingAssetsPath(string url){
		var path = Application.streamingAssetsPath + "/../ExternalResources/voice/"  + Path.GetFileName(url);
		return path;
	}

	/// <summary>
	/// Bs the GF file streaming assets path.
	/// </summary>
	/// <returns>The GF file streaming assets path.</returns>
	/// <param name="url">URL.</param>
	public string BGFileStreamingAssetsPath(string url){
		var path = Application.streamingAssetsPath + "/../ExternalResources/bg/"  + Path.GetFileName(url);
		return path;
	}

	/// <summary>
	/// Cs the GF file streaming assets path.
	/// </summary>
	/// <returns>The GF file streaming assets path.</returns>
	/// <param name="url">URL.</param>
	public string CGFileStreamingAssetsPath(string url){
		var path = Application.streamingAssetsPath + "/../ExternalResources/cg/"  + Path.GetFileName(url);
		return path;
	}

	/// <summary>
	/// Charas the file streaming assets path.
	/// </summary>
	/// <returns>The file streaming assets path.</returns>
	/// <param name="url">URL.</param>
	public string CharaFileStreamingAssetsPath(string url){
		var path = Application.streamingAssetsPath + "/../ExternalResources/chara/"  + Path.GetFileName(url);
		return path;
	}

	/// <summary>
	/// Images the file streaming assets path.
	/// </summary>
	/// <returns>The file streaming assets path.</returns>
	/// <param name="url">URL.</param>
	public string ImageFileStreamingAssetsPath(string url){
		var path = Application.streamingAssetsPath + "/../ExternalResources/image/"  + Path.GetFileName(url);
		return path;
	}

	/// <summary>
	/// Jsons the file streaming assets path.
	/// </summary>
	/// <returns>The file streaming assets path.</returns>
	/// <param name="url">URL.</param>
	public string JsonFileStreamingAssetsPath(string url){
		var path = Application.streamingAssetsPath + "/../ExternalResources/json/"  + Path.GetFileName(url);
		return path;
	}

	/// <summary>
	/// Bgms the file streaming assets path.
	/// </summary>
	/// <returns>The file streaming assets path.</returns>
	/// <param name="url">URL.</param>
	public string BGMFileStreamingAssetsPath(string url){
		var path = Application.streamingAssetsPath + "/../ExternalResources/bgm/"  + Path.GetFileName(url);
		return path;
	}

	/// <summary>
	/// Ses the file streaming assets path.
	/// </summary>
	/// <returns>The file streaming assets path.</returns>
	/// <param name="url">URL.</param>
	public string SeFileStreamingAssetsPath(string url){
		var path = Application.streamingAssetsPath + "/../ExternalResources/se/"  + Path.GetFileName(url);
		return path;
	}

	/// <summary>
	/// Movies the file streaming assets path.
	/// </summary>
	/// <returns>The file streaming assets path.</returns>
	/// <param name="url">URL.</param>
	public string MovieFileStreamingAssetsPath(string url){
		var path = Application.streamingAssetsPath + "/../ExternalResources/movie/"  + Path.GetFileName(url);
		return path;
	}

	/// <summary>
	/// Removes the file cache.
	/// </summary>
	/// <param name="url">URL.</param>
	public void RemoveFileCache (string url)
	{
		// Deletes the file at the path FilePath resolves; FileInfo.Delete does nothing when that
		// file does not exist.
		var targetpath = FilePath (url);
		var file = new FileInfo (targetpath);
		file.Delete ();
	}

	/// <summary>
	/// パーセンテージを返します
	/// </summary>
	/// <returns>The progress.</returns>
	public string GetProgress()
	{
		// Averages the summed progress over the fileNotExistList count and rounds up, for example
		// 50 and 100 over a count of 2 give "75%", and 33.2 gives "34%".
		float all = 0f;
		foreach (float i in progressMap.Values)
		{
			all += i;
		}

        all /= fileNotExistList.Count;

		// An empty progressMap gives an empty string; this check comes after the division, so its
		// result is unused in that case.
		if(progressMap.Values.Count == 0)
		{
			return String.Empty;
		}
        // A 0/0 division produces NaN, which this string comparison turns into "0%".
        if (Mathf.Ceil(all).ToString() == "NaN")
        {
            return "0%";
        }
        return Mathf.Ceil(all).ToString() + "%";
	}
	
	/// <summary>
	/// パーセンテージを返します
	/// </summary>
	/// <returns>The progress.</returns>
	public int GetIntProgress()
	{
		// Same average as GetProgress, but the cast truncates rather than rounds up, for example
		// 74.9 gives 74.
		float all = 0f;
        foreach (float i in progressMap.Values)
        {
                all += i;
        }
        all /= fileNotExistList.Count;

		return (int)all;
	}

	/// <summary>
	/// パーセンテージを返します
	/// </summary>
	/// <returns>The progress.</returns>
	public float GetFloatProgress()
	{
		// Same average, returned unrounded, for example 74.9.
		float all = 0f;
		foreach (float i in progressMap.Values)
		{
			all += i;
		}
		
		all /= fileNotExistList.Count;
		return all;
	}
	
	/// <summary>
	/// DLの数を返します
	/// </summary>
	/// <returns>The progress.</returns>
	public int GetProgressCount()
	{
		// Counts the entries in progressMap, not the entries in fileNotExistList used as the
		// divisor.
		return progressMap.Values.Count;
	}

	/// <summary>
	/// DLの数を返します
	/// </summary>
	/// <returns>The progress.</returns>
	public bool GetStartProgress()
	{
		return startProgress;
	}
}
