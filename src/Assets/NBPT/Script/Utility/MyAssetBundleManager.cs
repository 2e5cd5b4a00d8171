/*
 * Loads Unity AssetBundles from local files, remembers which bundle holds which asset, and caches
 * what it has loaded, all in static fields. Other code fills the bundleName_* lists. The
 * *_AssetBundleManifestLoadAsync coroutines then read a manifest bundle and record, for each
 * listed bundle, the base names of the assets it holds. Sprite getters search those records to
 * pick a bundle, open it once into the matching assetBundleDic_* and cache the sprite. Audio
 * getters search only bundles that Load has placed in assetBundleDic. The unload and cache-clear
 * methods drop these tables again, so manifests must be reloaded before sprite lookups can
 * succeed.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;
using System;
using System.IO;

/*-----------------------------------------------

    AssetBundle管理クラス（シングルトン記述でstaticに生成した物）
   
 -----------------------------------------------*/

public class MyAssetBundleManager : MonoBehaviour {
	// アセットバンドルの名前をキーにして、一括管理
	public static Dictionary<string, AssetBundle> assetBundleDic = new Dictionary<string, AssetBundle>();

	/// <summary>
	/// Names of bundles stored in assetBundleDic by Load and by the list and manifest loaders, in
	/// the order they were loaded. Add runs on every load, so a bundle loaded twice is listed
	/// twice. CacheClear walks this list to unload them.
	/// </summary>
	public static List<string> assetBundleNameList = new List<string>();

	/// <summary>
	/// Shared FileManager used for every existence check and path lookup in this class; it is read
	/// once, when the class is first initialized.
	/// </summary>
	public static FileManager fileManager = FileManager.Instance;

	/// <summary>
	/// count is the number of Load coroutines still running. Each one sets isDone to false on
	/// entry, and only the one that brings count back to zero sets it to true. Callers can poll
	/// isDone to wait for a whole batch of Load calls.
	/// </summary>
	public static bool isDone = true;
	public static int count = 0;

	/// <summary>
	/// Per-category bundle names, filled outside this class. Every lookup walks these lists in
	/// order, so if two bundles list the same asset name, the earlier bundle wins.
	/// </summary>
	public static List<string> bundleName_CG  = new List<string>();
	public static List<string> bundleName_BG  = new List<string>();
	public static List<string> bundleName_BGM = new List<string>();
	public static List<string> bundleName_VOICE = new List<string>();
	public static List<string> bundleName_SE = new List<string>();
	public static List<string> bundleName_SYSSE = new List<string>();

	public static List<string> bundleName_BANNER = new List<string>();
	public static List<string> bundleName_ADVBT  = new List<string>();

	public static List<string> bundleName_UI  = new List<string>();
	
	/// <summary>
	/// Maps a bundle name to the asset base names that bundle contains, as parsed by the manifest
	/// loaders. A bundle whose manifest text asset was not found has no entry here, and the sprite
	/// getters skip it.
	/// </summary>
	public static Dictionary<string, List<string>> assetBundleManifestDic_BG  = new Dictionary<string, List<string>> ();
	public static Dictionary<string, List<string>> assetBundleManifestDic_CG  = new Dictionary<string, List<string>> ();
	public static Dictionary<string, List<string>> assetBundleManifestDic_BGM = new Dictionary<string, List<string>> ();
	public static Dictionary<string, List<string>> assetBundleManifestDic_BANNER = new Dictionary<string, List<string>> ();
	public static Dictionary<string, List<string>> assetBundleManifestDic_UI = new Dictionary<string, List<string>> ();
	public static Dictionary<string, List<string>> assetBundleManifestDic_ADVBT = new Dictionary<string, List<string>> ();

	/// <summary>
	/// Single-bundle slots. GetAssetBundleADVBTAsync unloads assetBundle_ADVBT on entry and stores
	/// its newly opened bundle there. TestBANNER sets assetBundle_BANNER to each banner bundle and
	/// unloads it.
	/// </summary>
	public static AssetBundle assetBundle_BG = new AssetBundle ();
	public static AssetBundle assetBundle_CG = new AssetBundle ();
	public static AssetBundle assetBundle_BGM = new AssetBundle ();
	public static AssetBundle assetBundle_BANNER = new AssetBundle ();
	public static AssetBundle assetBundle_UI = new AssetBundle ();
	public static AssetBundle assetBundle_ADVBT = new AssetBundle ();

	/// <summary>
	/// Bundles opened by the sprite getters, keyed by the plain bundle name rather than the file
	/// name found on disk. A later lookup of any asset in the same bundle reuses it.
	/// UnLoadAssetBundle unloads and empties these.
	/// </summary>
	public static Dictionary<string, AssetBundle> assetBundleDic_BG = new Dictionary<string, AssetBundle>();
	public static Dictionary<string, AssetBundle> assetBundleDic_CG = new Dictionary<string, AssetBundle>();
	public static Dictionary<string, AssetBundle> assetBundleDic_BGM = new Dictionary<string, AssetBundle>();
	public static Dictionary<string, AssetBundle> assetBundleDic_BANNER = new Dictionary<string, AssetBundle>();
	public static Dictionary<string, AssetBundle> assetBundleDic_UI = new Dictionary<string, AssetBundle>();
	public static Dictionary<string, AssetBundle> assetBundleDic_ADVBT = new Dictionary<string, AssetBundle>();

	/// <summary>
	/// Caches of loaded assets keyed by asset name. Each sprite getter checks its cache first; a
	/// null value counts as a miss.
	/// </summary>
	public static Dictionary<string, Sprite> assetBundleLoadedDataDic_BG = new Dictionary<string, Sprite>();
	public static Dictionary<string, Sprite> assetBundleLoadedDataDic_CG = new Dictionary<string, Sprite>();
	public static Dictionary<string, AudioClip> assetBundleLoadedDataDic_BGM = new Dictionary<string, AudioClip>();
	public static Dictionary<string, Sprite> assetBundleLoadedDataDic_BANNER = new Dictionary<string, Sprite>();
	public static Dictionary<string, Sprite> assetBundleLoadedDataDic_UI = new Dictionary<string, Sprite>();
	public static Dictionary<string, Sprite> assetBundleLoadedDataDic_ADVBT = new Dictionary<string, Sprite> ();


	public enum SpriteType
	{
		Sprite = 0,
		SpriteAtlas,
	}

	/////////////////////////////////////////////////////////
	public static void LoadedDataCacheClear() {
		// ここで管理してるデータだけを削除
		assetBundleLoadedDataDic_BG.Clear ();
		// The UI cache is not cleared here, so UI sprites stay referenced across this call.
		assetBundleLoadedDataDic_CG.Clear ();
		assetBundleLoadedDataDic_BANNER.Clear ();
		assetBundleLoadedDataDic_ADVBT.Clear ();

		// Runs after the dictionaries are emptied, so sprites no longer referenced by them can be
		// released.
		Resources.UnloadUnusedAssets ();
	}

	//アンロード
	public static void UnLoadAssetBundle(){
		// Unload(false) frees each bundle but keeps assets already taken from it alive. The
		// UnloadUnusedAssets call below then releases the ones nothing references any more.
		UnloadAssetBundleDic (assetBundleDic_BG,     bundleName_BG);
		UnloadAssetBundleDic (assetBundleDic_CG,     bundleName_CG);
		UnloadAssetBundleDic (assetBundleDic_ADVBT,  bundleName_ADVBT);
		UnloadAssetBundleDic (assetBundleDic_BANNER, bundleName_BANNER);
		UnloadAssetBundleDic (assetBundleDic_BGM,    bundleName_BGM);
		UnloadAssetBundleDic (assetBundleDic_UI,    bundleName_UI);

		Resources.UnloadUnusedAssets ();
	}

	//リストに格納されている文字列に沿ってアンロードする
	public static void UnloadAssetBundleDic(Dictionary<string,AssetBundle> dictionary, List<string>bundleName){
		// Only bundles whose key appears in bundleName are unloaded. The Clear afterwards removes
		// every entry either way.
		for (int i = 0; i < bundleName.Count; i++) {
			AssetBundle assetBundle = null;
			// Names that were never opened leave assetBundle null and are skipped.
			dictionary.TryGetValue (bundleName[i], out assetBundle);
			if (assetBundle != null) {
				assetBundle.Unload (false);
			}
		}
		dictionary.Clear ();
	}
	//アンロードチェック

	public static bool CheckUnloadAssetBundle(){
		// Returns true while any of the six per-category dictionaries still holds a bundle, that
		// is, when UnLoadAssetBundle would have something to release. The general assetBundleDic
		// is not checked.
		if (assetBundleDic_ADVBT.Count != 0) {
			return true;
		}
		if (assetBundleDic_BANNER.Count != 0) {
			return true;
		}
		if (assetBundleDic_BG.Count != 0) {
			return true;
		}
		if (assetBundleDic_BGM.Count != 0) {
			return true;
		}
		if (assetBundleDic_CG.Count != 0) {
			return true;
		}
		if (assetBundleDic_UI.Count != 0) {
			return true;
		}

		return false;
	}



	/// <summary>
	/// Opens one bundle file asynchronously into assetBundleDic and tracks progress with count and
	/// isDone. Example: starting two Load coroutines from count 0 raises it to 2 and sets isDone
	/// false. The first to finish brings count to 1, and the second brings it to 0 and sets isDone
	/// back to true.
	/// </summary>
	public static IEnumerator Load(string BundleName,string category) {
		Debug.Log (BundleName);
		count++;
		isDone = false;
		bool decrypt = false;

		string filename;
		// The plain name is preferred. Otherwise the name produced by
		// Encrypt_Decrypt.EncryptionString is tried. If neither file exists, the coroutine still
		// undoes its count increment before leaving, so isDone can return to true.
		if (fileManager.FileExists (BundleName)) {
			filename = BundleName;
		} else {
			filename = Encrypt_Decrypt.EncryptionString (BundleName);
			if (!fileManager.FileExists (filename)) {
				count--;
				if(count == 0){
					isDone = true;
				}
				yield break;
			}
		}

		UnityEngine.AssetBundleCreateRequest bundleLoadRequest = AssetBundle.LoadFromFileAsync (fileManager.FilePath(filename));
			yield return bundleLoadRequest;

				// Stored under the plain name even when the transformed file was opened, because
				// the audio getters look bundles up by the plain names in bundleName_BGM,
				// bundleName_SE and so on. The indexer replaces any earlier bundle stored under
				// that key.
				assetBundleDic [BundleName] = bundleLoadRequest.assetBundle;


			assetBundleNameList.Add (BundleName);
		Debug.Log (BundleName);


		// Waits one more frame before count is decremented, so isDone turns true no sooner than
		// the frame after the bundle is stored.
		yield return null;
		count--;
		if(count == 0){
			isDone = true;
		}
	}

	/// <summary>
	/// Builds assetBundleManifestDic_BG. The manifest file is read through UnityWebRequest at
	/// FileManager.URI plus its local path, then opened from memory and stored in assetBundleDic
	/// under whichever file name was found. For each name in bundleName_BG, a TextAsset of that
	/// name is read, and every line containing "Assets/" contributes its base name. Example: the
	/// line "- Assets/Images/bg/bg001.png" yields "bg001".
	/// </summary>
	public static IEnumerator BG_AssetBundleManifestLoadAsync(){

		string filename = "bg_assetbundlemanifestlist";
		if (!fileManager.FileExists (filename)) {
			filename = Encrypt_Decrypt.EncryptionString (filename);
			if (!fileManager.FileExists (filename)) {
				Debug.Log ("AssetBundleManifestLoadAsync : " + filename);
				yield break;
			}
		}

		Debug.Log ("AssetBundleManifestLoadAsync : " + filename);

		UnityWebRequest load = UnityWebRequest.Get (FileManager.URI + fileManager.FilePath(filename));
		yield return load.SendWebRequest ();
		AssetBundleCreateRequest acr = AssetBundle.LoadFromMemoryAsync (load.downloadHandler.data);
		yield return acr;

		assetBundleDic [filename] = acr.assetBundle;
		assetBundleNameList.Add (filename);

		TextAsset textasset = null;

		// Cleared before parsing so names dropped from bundleName_BG leave no old entries.
		// bundleName_BG must already be filled, or the dictionary stays empty.
		assetBundleManifestDic_BG.Clear ();

		for (int i = 0; i < bundleName_BG.Count; i++) {
			textasset = acr.assetBundle.LoadAsset<TextAsset> (bundleName_BG [i]);
			if (null != textasset) {
				var strList = new List<string> ();
				using( var reader = new StringReader( textasset.text ) )
				{
					string line;
					while( (line = reader.ReadLine()) != null )
					{
						// Lines without "Assets/" are skipped, so only asset paths become entries.
						if (line.IndexOf ("Assets/") != -1) {
							strList.Add (System.IO.Path.GetFileNameWithoutExtension (line));
						}
					}

					// The list is stored even when no line matched, so that bundle's entry can be
					// an empty list.
					assetBundleManifestDic_BG[bundleName_BG[i]] = strList;
				}
			}
		}


		yield return null;
	}

	/// <summary>
	/// Same steps as the BG loader, using the CG manifest file and bundleName_CG, and filling
	/// assetBundleManifestDic_CG for the CG getters.
	/// </summary>
	public static IEnumerator CG_AssetBundleManifestLoadAsync(){

		string filename = "cg_assetbundlemanifestlist";
		if (!fileManager.FileExists (filename)) {
			filename = Encrypt_Decrypt.EncryptionString (filename);
			if (!fileManager.FileExists (filename)) {
				Debug.Log ("AssetBundleManifestLoadAsync : " + filename);
				yield break;
			}
		}

		Debug.Log ("AssetBundleManifestLoadAsync : " + filename);

		UnityWebRequest load = UnityWebRequest.Get (FileManager.URI + fileManager.FilePath(filename));
		yield return load.SendWebRequest ();
		AssetBundleCreateRequest acr = AssetBundle.LoadFromMemoryAsync (load.downloadHandler.data);
		yield return acr;

		assetBundleDic [filename] = acr.assetBundle;
		assetBundleNameList.Add (filename);

		TextAsset textasset = null;

		assetBundleManifestDic_CG.Clear ();

		for (int i = 0; i < bundleName_CG.Count; i++) {
			textasset = acr.assetBundle.LoadAsset<TextAsset> (bundleName_CG [i]);
			if (null != textasset) {
				var strList = new List<string> ();
				using( var reader = new StringReader( textasset.text ) )
				{
					string line;
					while( (line = reader.ReadLine()) != null )
					{
						if (line.IndexOf ("Assets/") != -1) {
							strList.Add (System.IO.Path.GetFileNameWithoutExtension (line));
						}
					}

					assetBundleManifestDic_CG[bundleName_CG[i]] = strList;
				}
			}
		}


		yield return null;
	}

	/// <summary>
	/// Same steps as the BG loader for BGM. The audio getters in this class search assetBundleDic
	/// by bundle name and do not read assetBundleManifestDic_BGM.
	/// </summary>
	public static IEnumerator BGM_AssetBundleManifestLoadAsync(){

		string filename = "bgm_assetbundlemanifestlist";
		if (!fileManager.FileExists (filename)) {
			filename = Encrypt_Decrypt.EncryptionString (filename);
			if (!fileManager.FileExists (filename)) {
				Debug.Log ("AssetBundleManifestLoadAsync : " + filename);
				yield break;
			}
		}

		Debug.Log ("AssetBundleManifestLoadAsync : " + filename);

		UnityWebRequest load = UnityWebRequest.Get (FileManager.URI + fileManager.FilePath(filename));
		yield return load.SendWebRequest ();
		AssetBundleCreateRequest acr = AssetBundle.LoadFromMemoryAsync (load.downloadHandler.data);
		yield return acr;

		assetBundleDic [filename] = acr.assetBundle;
		assetBundleNameList.Add (filename);

		TextAsset textasset = null;

		assetBundleManifestDic_BGM.Clear ();

		for (int i = 0; i < bundleName_BGM.Count; i++) {
			textasset = acr.assetBundle.LoadAsset<TextAsset> (bundleName_BGM [i]);
			if (null != textasset) {
				var strList = new List<string> ();
				using( var reader = new StringReader( textasset.text ) )
				{
					string line;
					while( (line = reader.ReadLine()) != null )
					{
						if (line.IndexOf ("Assets/") != -1) {
							strList.Add (System.IO.Path.GetFileNameWithoutExtension (line));
						}
					}

					assetBundleManifestDic_BGM[bundleName_BGM[i]] = strList;
				}
			}
		}


		yield return null;
	}

	/// <summary>
	/// Same steps as the BG loader for banners. The resulting entries drive both
	/// GetAssetBundleBANNER and TestBANNER.
	/// </summary>
	public static IEnumerator BANNER_AssetBundleManifestLoadAsync(){

		string filename = "banner_assetbundlemanifestlist";
		if (!fileManager.FileExists (filename)) {
			filename = Encrypt_Decrypt.EncryptionString (filename);
			if (!fileManager.FileExists (filename)) {
				Debug.Log ("AssetBundleManifestLoadAsync : " + filename);
				yield break;
			}
		}

		Debug.Log ("AssetBundleManifestLoadAsync : " + filename);

		UnityWebRequest load = UnityWebRequest.Get (FileManager.URI + fileManager.FilePath(filename));
		yield return load.SendWebRequest ();
		AssetBundleCreateRequest acr = AssetBundle.LoadFromMemoryAsync (load.downloadHandler.data);
		yield return acr;

		assetBundleDic [filename] = acr.assetBundle;
		assetBundleNameList.Add (filename);

		TextAsset textasset = null;

		assetBundleManifestDic_BANNER.Clear ();


		for (int i = 0; i < bundleName_BANNER.Count; i++) {
			textasset = acr.assetBundle.LoadAsset<TextAsset> (bundleName_BANNER [i]);
			if (null != textasset) {
				var strList = new List<string> ();
				using( var reader = new StringReader( textasset.text ) )
				{
					string line;
					while( (line = reader.ReadLine()) != null )
					{
						if (line.IndexOf ("Assets/") != -1) {
							strList.Add (System.IO.Path.GetFileNameWithoutExtension (line));
						}
					}

					assetBundleManifestDic_BANNER[bundleName_BANNER[i]] = strList;
				}
			}
		}


		yield return null;
	}

	/// <summary>
	/// Same as the BG loader, except that double quotes are removed from each matching line before
	/// its base name is taken.
	/// </summary>
	public static IEnumerator UI_AssetBundleManifestLoadAsync(){

		string filename = "ui_assetbundlemanifestlist";
		if (!fileManager.FileExists (filename)) {
			filename = Encrypt_Decrypt.EncryptionString (filename);
			if (!fileManager.FileExists (filename)) {
				Debug.Log ("AssetBundleManifestLoadAsync : " + filename);
				yield break;
			}
		}

		Debug.Log ("AssetBundleManifestLoadAsync : " + filename);

		UnityWebRequest load = UnityWebRequest.Get (FileManager.URI + fileManager.FilePath(filename));
		yield return load.SendWebRequest ();
		AssetBundleCreateRequest acr = AssetBundle.LoadFromMemoryAsync (load.downloadHandler.data);
		yield return acr;

		assetBundleDic [filename] = acr.assetBundle;
		assetBundleNameList.Add (filename);

		TextAsset textasset = null;

		assetBundleManifestDic_UI.Clear ();


		for (int i = 0; i < bundleName_UI.Count; i++) {
			textasset = acr.assetBundle.LoadAsset<TextAsset> (bundleName_UI [i]);
			if (null != textasset) {
				var strList = new List<string> ();
				using( var reader = new StringReader( textasset.text ) )
				{
					string line;
					while( (line = reader.ReadLine()) != null )
					{
						if (line.IndexOf ("Assets/") != -1) {
							// After removing the quotes, a quoted path such as
							// "Assets/UI/btn_ok.png" in quotes gives the same name, btn_ok, as the
							// unquoted path.
							line = line.Replace("\"", string.Empty);
							strList.Add (System.IO.Path.GetFileNameWithoutExtension (line));
						}
					}

					assetBundleManifestDic_UI[bundleName_UI[i]] = strList;
				}
			}
		}


		yield return null;
	}

	/// <summary>
	/// Same as the UI loader, with quote removal, for the ADVBT bundles. The manifest file name
	/// here begins with "bt_", not "advbt_", and each bundle name is logged as it is read.
	/// </summary>
	public static IEnumerator ADVBT_AssetBundleManifestLoadAsync(){

		string filename = "bt_assetbundlemanifestlist";
		if (!fileManager.FileExists (filename)) {
			filename = Encrypt_Decrypt.EncryptionString (filename);
			if (!fileManager.FileExists (filename)) {
				Debug.Log ("AssetBundleManifestLoadAsync : " + filename);
				yield break;
			}
		}

		Debug.Log ("AssetBundleManifestLoadAsync : " + filename);

		UnityWebRequest load = UnityWebRequest.Get (FileManager.URI + fileManager.FilePath(filename));
		yield return load.SendWebRequest ();
		AssetBundleCreateRequest acr = AssetBundle.LoadFromMemoryAsync (load.downloadHandler.data);
		yield return acr;

		assetBundleDic [filename] = acr.assetBundle;
		assetBundleNameList.Add (filename);

		TextAsset textasset = null;

		assetBundleManifestDic_ADVBT.Clear ();


		for (int i = 0; i < bundleName_ADVBT.Count; i++) {
			textasset = acr.assetBundle.LoadAsset<TextAsset> (bundleName_ADVBT [i]);
			// Logged before the null check, so names with no matching text asset also show up in
			// the log.
			Debug.Log (bundleName_ADVBT [i]);
			if (null != textasset) {
				var strList = new List<string> ();
				using( var reader = new StringReader( textasset.text ) )
				{
					string line;
					while( (line = reader.ReadLine()) != null )
					{
						if (line.IndexOf ("Assets/") != -1) {
							line = line.Replace("\"", string.Empty);
							strList.Add (System.IO.Path.GetFileNameWithoutExtension (line));
						}
					}

					assetBundleManifestDic_ADVBT[bundleName_ADVBT[i]] = strList;
				}
			}
		}


		yield return null;
	}

	/////////////////////////////////////////////////////////
	public static IEnumerator IAPListLoadAsync() {

		// The file is looked up as "iaplist", but the asset inside the bundle is named "IAPList".
		// If no file is found, NBPTMainSystem.purchaseProducts is left as it was.
		string filename   = "iaplist";
		string bundleName = "IAPList";
		if (!fileManager.FileExists (filename)) {
			filename = Encrypt_Decrypt.EncryptionString (filename);
			if (!fileManager.FileExists (filename)) {
				Debug.Log ("IAPListLoadAsync : " + filename);
				yield break;
			}
		}

		Debug.Log ("IAPListLoadAsync : " + filename);

		UnityWebRequest load = UnityWebRequest.Get (FileManager.URI + fileManager.FilePath(filename));
		yield return load.SendWebRequest ();
		AssetBundleCreateRequest acr = AssetBundle.LoadFromMemoryAsync (load.downloadHandler.data);
		yield return acr;

		assetBundleDic [filename] = acr.assetBundle;
		assetBundleNameList.Add (filename);

		TextAsset textasset = acr.assetBundle.LoadAsset<TextAsset> (bundleName);
		// LitJson maps the JSON text onto NBPTMainSystem.IAPList, and only its list field is kept.
		NBPTMainSystem.IAPList iapList = LitJson.JsonMapper.ToObject<NBPTMainSystem.IAPList> (textasset.text);
		NBPTMainSystem.purchaseProducts = iapList.list;

		yield return null;
	}

	public static IEnumerator AssetBundleListLoadAsync() {

		// Same steps as IAPListLoadAsync. The whole NBPTMainSystem.assetBundleList object is
		// replaced by the parsed JSON.
		string filename   = "assetbundlelist";
		string bundleName = "AssetBundleList";
		if (!fileManager.FileExists (filename)) {
			filename = Encrypt_Decrypt.EncryptionString (filename);
			if (!fileManager.FileExists (filename)) {
				Debug.Log ("AssetBundleListLoadAsync : " + filename);
				yield break;
			}
		}
		Debug.Log ("AssetBundleListLoadAsync : " + filename);

		UnityWebRequest load = UnityWebRequest.Get (FileManager.URI + fileManager.FilePath(filename));
		yield return load.SendWebRequest ();
		AssetBundleCreateRequest acr = AssetBundle.LoadFromMemoryAsync (load.downloadHandler.data);
		yield return acr;

		assetBundleDic [filename] = acr.assetBundle;
		assetBundleNameList.Add (filename);

		TextAsset textasset = acr.assetBundle.LoadAsset<TextAsset> (bundleName);
		NBPTMainSystem.assetBundleList = LitJson.JsonMapper.ToObject<NBPTMainSystem.AssetBundleList> (textasset.text);

		yield return null;
	}
	/////////////////////////////////////////////////////////
	public static int unloadTime = 0;
	//CG
	public static Sprite GetAssetBundleCG(string filename) {
		// Synchronous CG lookup. It returns a cached sprite first. Otherwise it walks
		// bundleName_CG and finds the first bundle whose manifest entry lists filename, reuses
		// that bundle or opens it, and loads the sprite. Example: if bundle "cg01" lists "ev_001",
		// the first call opens cg01, caches it under "cg01" and caches the sprite under "ev_001".
		// The second call returns that sprite from the cache.
		AssetBundle assetBundle = null;
		Sprite resultData = null;
		// Every sprite lookup resets the shared unloadTime counter to zero.
		unloadTime = 0;
		Debug.Log ("filename = " + filename);

		assetBundleLoadedDataDic_CG.TryGetValue (filename, out resultData);
		if (resultData != null) {
			return resultData;
		}

		for (int i = 0; i < bundleName_CG.Count; i++) {
			List<string> strList = new List<string> ();
			// TryGetValue overwrites the new list. For a bundle with no manifest entry, strList
			// becomes null and the bundle is skipped.
			assetBundleManifestDic_CG.TryGetValue(bundleName_CG[i], out strList);
			if (strList != null) {
				for (int j = 0; j < strList.Count; j++) {
					// filennameが含まれているbundleName_CGを特定したらアセットバンドルを取得
					if (strList [j] == filename) {
						string translitaratedData = String.Empty;
						// File resolution works as in Load: the plain name first, then the name
						// produced by EncryptionString.
						if (fileManager.FileExists (bundleName_CG[i])) {
							translitaratedData = bundleName_CG [i];
						} else {
							translitaratedData = Encrypt_Decrypt.EncryptionString (bundleName_CG [i]);
							if (!fileManager.FileExists (translitaratedData)) {
								// Returning here ends the whole search, even if a later bundle
								// also lists the same name.
								return null;
							}
						}

						assetBundleDic_CG.TryGetValue (bundleName_CG [i], out assetBundle);
						//これが入ってたら、これがすでにロードされてる
						if (assetBundle != null) {
							// This path does not write to assetBundleLoadedDataDic_CG, so each
							// call for an asset from an already open bundle loads it from the
							// bundle again.
							resultData = assetBundle.LoadAsset<Sprite> (filename);
							return resultData;
						} else {
							//取得して配列か辞書に突っ込みたい
							assetBundle = AssetBundle.LoadFromFile (fileManager.FilePath(translitaratedData));
							if (assetBundle == null) {
								//NGじゃん
								return null;
							}

							resultData = assetBundle.LoadAsset<Sprite> (filename);
							// Keyed by the plain bundle name, which is the key the TryGetValue
							// call above checks.
							assetBundleDic_CG [bundleName_CG [i]] = assetBundle;
							assetBundleLoadedDataDic_CG [filename] = resultData;

							return resultData;
						}
					}
				}
			}
		}
		// Reached only when no manifest lists filename; resultData is still null.
		return resultData;
	}

	//CG_Async
	public static IEnumerator GetAssetBundleCGAsync(string filename) {
		AssetBundle assetBundle = null;
		Sprite resultData = null;
		unloadTime = 0;
		Debug.Log ("filename = " + filename);

		assetBundleLoadedDataDic_CG.TryGetValue (filename, out resultData);
		if (resultData != null) {
			yield return resultData;
			yield break;
		}

		for (int i = 0; i < bundleName_CG.Count; i++) {
			List<string> strList = new List<string> ();
			assetBundleManifestDic_CG.TryGetValue(bundleName_CG[i], out strList);
			if (strList != null) {
				for (int j = 0; j < strList.Count; j++) {
					// filennameが含まれているbundleName_CGを特定したらアセットバンドルを取得
					if (strList [j] == filename) {
						string BundleName = String.Empty;
						if (fileManager.FileExists (bundleName_CG[i])) {
							BundleName = bundleName_CG [i];
						} else {
							BundleName = Encrypt_Decrypt.EncryptionString (bundleName_CG [i]);
							if (!fileManager.FileExists (BundleName)) {
								// Ends without yielding a sprite when neither file name exists.
								yield break;
							}
						}

						assetBundleDic_CG.TryGetValue (bundleName_CG [i], out assetBundle);
						if (assetBundle != null) {
							resultData = assetBundle.LoadAsset<Sprite> (filename);
							yield return resultData;
							yield break;
						} else {
							// Opening the bundle and loading the asset each take a yield, so the
							// result can arrive several frames later.
							AssetBundleCreateRequest myLoadedAssetBundle = AssetBundle.LoadFromFileAsync (fileManager.FilePath(BundleName));
							yield return myLoadedAssetBundle;
							if (myLoadedAssetBundle == null) {
								yield break;
							}
							AssetBundleRequest reqABR = myLoadedAssetBundle.assetBundle.LoadAssetAsync (filename ,typeof(Sprite));
							yield return reqABR;

							resultData = reqABR.asset as Sprite;
							// The bundle and the sprite are both stored only after the asset
							// request finishes, so a second lookup started in the meantime does
							// not see them.
							assetBundleDic_CG [bundleName_CG [i]] = myLoadedAssetBundle.assetBundle;
							assetBundleLoadedDataDic_CG [filename] = resultData;

							yield return resultData;
							yield break;
						}
					}
				}
			}
		}

		// Yields null when no manifest lists filename.
		yield return resultData;
	}

	//BG
	public static Sprite GetAssetBundleBG(string filename) {
		// Synchronous BG lookup, identical in flow to GetAssetBundleCG but using the BG lists,
		// manifests, bundles and cache.
		AssetBundle assetBundle = null;
		Sprite resultData = null;
		unloadTime = 0;
		Debug.Log ("filename = " + filename);

		assetBundleLoadedDataDic_BG.TryGetValue (filename, out resultData);

		if (resultData != null) {
			return resultData;
		}

		for (int i = 0; i < bundleName_BG.Count; i++) {
			List<string> strList = new List<string> ();
			assetBundleManifestDic_BG.TryGetValue(bundleName_BG[i], out strList);
			if (strList != null) {
				for (int j = 0; j < strList.Count; j++) {
					// filennameが含まれているbundleName_BGを特定したらアセットバンドルを取得
					if (strList [j] == filename) {
						string translitaratedData = String.Empty;
						if (fileManager.FileExists (bundleName_BG[i])) {
							translitaratedData = bundleName_BG [i];
						} else {
							translitaratedData = Encrypt_Decrypt.EncryptionString (bundleName_BG [i]);
							if (!fileManager.FileExists (translitaratedData)) {
								return null;
							}
						}

						// A bundle opened earlier by either BG getter is reused. Sprites loaded
						// this way are returned without being cached.
						assetBundleDic_BG.TryGetValue (bundleName_BG [i], out assetBundle);
						//これが入ってたら、これがすでにロードされてる
						if (assetBundle != null) {
							resultData = assetBundle.LoadAsset<Sprite> (filename);
							return resultData;
						} else {
							//取得して配列か辞書に突っ込みたい
							assetBundle = AssetBundle.LoadFromFile (fileManager.FilePath(translitaratedData));
							if (assetBundle == null) {
								//NGじゃん
								return null;
							}

							resultData = assetBundle.LoadAsset<Sprite> (filename);
							assetBundleDic_BG [bundleName_BG [i]] = assetBundle;
							assetBundleLoadedDataDic_BG [filename] = resultData;

							return resultData;
						}
					}
				}
			}
		}
		return resultData;
	}

	//BG非同期
	public static IEnumerator GetAssetBundleBGAsync(string filename) {
		AssetBundle assetBundle = null;
		Sprite resultData = null;
		unloadTime = 0;

		Debug.Log ("filename = " + filename);

		assetBundleLoadedDataDic_BG.TryGetValue (filename, out resultData);
		if (resultData != null) {
			yield return resultData;
			yield break;
		}

		for (int i = 0; i < bundleName_BG.Count; i++) {
			List<string> strList = new List<string> ();
			assetBundleManifestDic_BG.TryGetValue(bundleName_BG[i], out strList);
			if (strList != null) {
				for (int j = 0; j < strList.Count; j++) {
					// filennameが含まれているbundleName_BGを特定したらアセットバンドルを取得
					if (strList [j] == filename) {
						string BundleName = String.Empty;
						if (fileManager.FileExists (bundleName_BG[i])) {
							BundleName = bundleName_BG [i];
						} else {
							BundleName = Encrypt_Decrypt.EncryptionString (bundleName_BG [i]);
							if (!fileManager.FileExists (BundleName)) {
								yield break;
							}
						}
						assetBundleDic_BG.TryGetValue (bundleName_BG [i], out assetBundle);
						if (assetBundle != null) {
							resultData = assetBundle.LoadAsset<Sprite> (filename);
							yield return resultData;
							yield break;
						} else {
							AssetBundleCreateRequest myLoadedAssetBundle = AssetBundle.LoadFromFileAsync (fileManager.FilePath(BundleName));
							yield return myLoadedAssetBundle;
							if (myLoadedAssetBundle == null) {
								yield break;
							}

							AssetBundleRequest reqABR = myLoadedAssetBundle.assetBundle.LoadAssetAsync (filename ,typeof(Sprite));
							yield return reqABR;

							resultData = reqABR.asset as Sprite;
							// Stored under the plain bundle name so the sync BG getter can reuse
							// this bundle too.
							assetBundleDic_BG [bundleName_BG [i]] = myLoadedAssetBundle.assetBundle;
							assetBundleLoadedDataDic_BG [filename] = resultData;

							yield return resultData;
							yield break;
						}
					}
				}
			}
		}

		yield return resultData;
	}

	//BGM
	public static AudioClip GetAssetBundleBGM(string filename) {
		// Returns the first clip found across the bundles named in bundleName_BGM that Load has
		// placed in assetBundleDic. No manifest or cache is used. The directory and extension are
		// stripped from filename first, so "bgm/title.ogg" looks for the asset "title". Returns
		// null if no open bundle holds the clip.
		AssetBundle assetBundle = null;
		AudioClip resultData = null;

		for (int i = 0; i < bundleName_BGM.Count; i++) {
			assetBundleDic.TryGetValue (bundleName_BGM [i], out assetBundle);
			if (assetBundle != null) {
				resultData = assetBundle.LoadAsset<AudioClip> (Path.GetFileNameWithoutExtension (filename));
				if (resultData != null) {
					return resultData;
				}
			}
		}

		return resultData;
	}

	//BGM非同期
	public static IEnumerator GetAssetBundleBGMAsync(string filename) {
		// Async form of GetAssetBundleBGM. It logs each bundle name tried and yields the clip, or
		// null when none is found.
		AssetBundle assetBundle = null;
		AudioClip resultData = null;

		for (int i = 0; i < bundleName_BGM.Count; i++) {
			Debug.Log (bundleName_BGM [i]);
			assetBundleDic.TryGetValue (bundleName_BGM [i], out assetBundle);
			if (assetBundle != null) {
				resultData = assetBundle.LoadAsset<AudioClip> (Path.GetFileNameWithoutExtension (filename));
				if (resultData != null) {
					yield return resultData;
					yield break;
				}
			}
		}

		yield return resultData;
	}


	//SE
	public static AudioClip GetAssetBundleSE(string filename) {
		// Same search as GetAssetBundleBGM, over the bundles named in bundleName_SE.
		AssetBundle assetBundle = null;
		AudioClip resultData = null;

		for (int i = 0; i < bundleName_SE.Count; i++) {
			assetBundleDic.TryGetValue (bundleName_SE [i], out assetBundle);
			if (assetBundle != null) {
				resultData = assetBundle.LoadAsset<AudioClip> (Path.GetFileNameWithoutExtension (filename));
				if (resultData != null) {
					return resultData;
				}
			}
		}

		return resultData;
	}

	//SE非同期
	public static IEnumerator GetAssetBundleSEAsync(string filename) {
		// Async form of GetAssetBundleSE. It yields the first clip found, or null.
		AssetBundle assetBundle = null;
		AudioClip resultData = null;

		for (int i = 0; i < bundleName_SE.Count; i++) {
			assetBundleDic.TryGetValue (bundleName_SE [i], out assetBundle);
			if (assetBundle != null) {
				resultData = assetBundle.LoadAsset<AudioClip> (Path.GetFileNameWithoutExtension (filename));
				if (resultData != null) {
					yield return resultData;
					yield break;
				}
			}
		}

		yield return resultData;
	}

	//SYS_SE
	public static AudioClip GetAssetBundleSysSE(string filename) {
		// Same search as GetAssetBundleBGM, over the bundles named in bundleName_SYSSE.
		AssetBundle assetBundle = null;
		AudioClip resultData = null;

		for (int i = 0; i < bundleName_SYSSE.Count; i++) {
			assetBundleDic.TryGetValue (bundleName_SYSSE [i], out assetBundle);
			if (assetBundle != null) {
				resultData = assetBundle.LoadAsset<AudioClip> (Path.GetFileNameWithoutExtension (filename));
				if (resultData != null) {
					return resultData;
				}
			}
		}

		return resultData;
	}

	//SYS_SE非同期
	public static IEnumerator GetAssetBundleSysSEAsync(string filename) {
		// Async form of GetAssetBundleSysSE. It yields the first clip found, or null.
		AssetBundle assetBundle = null;
		AudioClip resultData = null;

		for (int i = 0; i < bundleName_SYSSE.Count; i++) {
			assetBundleDic.TryGetValue (bundleName_SYSSE [i], out assetBundle);
			if (assetBundle != null) {
				resultData = assetBundle.LoadAsset<AudioClip> (Path.GetFileNameWithoutExtension (filename));
				if (resultData != null) {
					yield return resultData;
					yield break;
				}
			}
		}

		yield return resultData;
	}



	//VOICE
	public static AudioClip GetAssetBundleVOICE(string filename) {
		// Same search as GetAssetBundleBGM, over the bundles named in bundleName_VOICE. Nothing is
		// cached, so each call loads the clip from the bundle again.
		AssetBundle assetBundle = null;
		AudioClip resultData = null;

		for (int i = 0; i < bundleName_VOICE.Count; i++) {
			assetBundleDic.TryGetValue (bundleName_VOICE [i], out assetBundle);
			if (assetBundle != null) {
				resultData = assetBundle.LoadAsset<AudioClip> (Path.GetFileNameWithoutExtension (filename));
				if (resultData != null) {
					return resultData;
				}
			}
		}

		return resultData;
	}

	//VOICE非同期
	public static IEnumerator GetAssetBundleVOICEAsync(string filename) {
		// Async form of GetAssetBundleVOICE. It yields the first clip found, or null.
		AssetBundle assetBundle = null;
		AudioClip resultData = null;

		for (int i = 0; i < bundleName_VOICE.Count; i++) {
			assetBundleDic.TryGetValue (bundleName_VOICE [i], out assetBundle);
			if (assetBundle != null) {
				resultData = assetBundle.LoadAsset<AudioClip> (Path.GetFileNameWithoutExtension (filename));
				if (resultData != null) {
					yield return resultData;
					yield break;
				}
			}
		}

		yield return resultData;
	}

	//BANNER
	public static IEnumerator TestBANNER() {
		// Preloads every sprite listed in each banner bundle's manifest into
		// assetBundleLoadedDataDic_BANNER, then unloads that bundle. The bundles are never put
		// into assetBundleDic_BANNER, so later banner lookups find the sprites in the cache.
		Sprite resultData = null;

		for (int i = 0; i < bundleName_BANNER.Count; i++) {
			string BundleName = String.Empty;
			if (fileManager.FileExists (bundleName_BANNER[i])) {
				BundleName = bundleName_BANNER [i];
			} else {
				BundleName = Encrypt_Decrypt.EncryptionString (bundleName_BANNER [i]);
				if (!fileManager.FileExists (BundleName)) {
					// A missing file ends the whole preload, so banner bundles later in the list
					// are not processed.
					yield break;
				}
			}

			AssetBundleCreateRequest myLoadedAssetBundle = AssetBundle.LoadFromFileAsync (fileManager.FilePath(BundleName));
			yield return myLoadedAssetBundle;

			List<string> strList = new List<string> ();
			assetBundleManifestDic_BANNER.TryGetValue (bundleName_BANNER[i], out strList);
			if (strList != null) {
				for (int j = 0; j < strList.Count; j++) {
					AssetBundleRequest reqABR = myLoadedAssetBundle.assetBundle.LoadAssetAsync (Path.GetFileNameWithoutExtension(strList [j]) ,typeof(Sprite));
					yield return reqABR;
					// Entries are written even when the asset is not a sprite. Such null entries
					// are treated as misses by the banner getters.
					assetBundleLoadedDataDic_BANNER [strList [j]] = reqABR.asset as Sprite;
					if (assetBundleLoadedDataDic_BANNER [strList [j]] != null) {
						string bannerName = strList [j];
					}

				}
			}

			// Unload(false) keeps the sprites loaded above usable after their bundle is released.
			assetBundle_BANNER = myLoadedAssetBundle.assetBundle;
			if (assetBundle_BANNER != null) {
				assetBundle_BANNER.Unload (false);				
			}

		}
	}

	/// <summary>
	/// Synchronous banner lookup, identical in flow to GetAssetBundleCG but using the banner
	/// tables. Sprites preloaded by TestBANNER are returned from the cache without opening a
	/// bundle.
	/// </summary>
	public static Sprite GetAssetBundleBANNER(string filename) {
		AssetBundle assetBundle = null;
		Sprite resultData = null;
		unloadTime = 0;
		Debug.Log ("filename = " + filename);

		assetBundleLoadedDataDic_BANNER.TryGetValue (filename, out resultData);
		if (resultData != null) {
			return resultData;
		}

		for (int i = 0; i < bundleName_BANNER.Count; i++) {
			List<string> strList = new List<string> ();
			assetBundleManifestDic_BANNER.TryGetValue (bundleName_BANNER[i], out strList);
			if (strList != null) {
				for (int j = 0; j < strList.Count; j++) {
					// filennameが含まれているbundleName_BANNERを特定したらアセットバンドルを取得
					if (strList [j] == filename) {
						string translitaratedData = String.Empty;
						if (fileManager.FileExists (bundleName_BANNER[i])) {
							translitaratedData = bundleName_BANNER [i];
						} else {
							translitaratedData = Encrypt_Decrypt.EncryptionString (bundleName_BANNER [i]);
							if (!fileManager.FileExists (translitaratedData)) {
								return null;
							}
						}

						assetBundleDic_BANNER.TryGetValue (bundleName_BANNER [i], out assetBundle);
						//これが入ってたら、これがすでにロードされてる
						if (assetBundle != null) {
							resultData = assetBundle.LoadAsset<Sprite> (filename);
							return resultData;
						} else {
							//取得して配列か辞書に突っ込みたい
							assetBundle = AssetBundle.LoadFromFile (fileManager.FilePath(translitaratedData));
							if (assetBundle == null) {
								//NGじゃん
								return null;
							}

							resultData = assetBundle.LoadAsset<Sprite> (filename);
							assetBundleDic_BANNER [bundleName_BANNER [i]] = assetBundle;
							assetBundleLoadedDataDic_BANNER [filename] = resultData;

							return resultData;
						}
					}
				}
			}
		}

		return resultData;
	}

	//BANNER非同期
	public static IEnumerator GetAssetBundleBANNERAsync(string filename) {
		// Async banner lookup with the same flow and result handling as GetAssetBundleCGAsync.
		AssetBundle assetBundle = null;
		Sprite resultData = null;
		unloadTime = 0;
		Debug.Log ("filename = " + filename);

		assetBundleLoadedDataDic_BANNER.TryGetValue (filename, out resultData);
		if (resultData != null) {
			yield return resultData;
			yield break;
		}

		for (int i = 0; i < bundleName_BANNER.Count; i++) {
			List<string> strList = new List<string> ();
			assetBundleManifestDic_BANNER.TryGetValue (bundleName_BANNER[i], out strList);
			if (strList != null) {
				for (int j = 0; j < strList.Count; j++) {
					// filennameが含まれているbundleName_BANNERを特定したらアセットバンドルを取得
					if (strList [j] == filename) {
						string BundleName = String.Empty;
						if (fileManager.FileExists (bundleName_BANNER[i])) {
							BundleName = bundleName_BANNER [i];
						} else {
							BundleName = Encrypt_Decrypt.EncryptionString (bundleName_BANNER [i]);
							if (!fileManager.FileExists (BundleName)) {
								yield break;
							}
						}

						assetBundleDic_BANNER.TryGetValue (bundleName_BANNER [i], out assetBundle);
						if (assetBundle != null) {
							resultData = assetBundle.LoadAsset<Sprite> (filename);
							yield return resultData;
							yield break;
						} else {
							AssetBundleCreateRequest myLoadedAssetBundle = AssetBundle.LoadFromFileAsync (fileManager.FilePath(BundleName));
							yield return myLoadedAssetBundle;
							if (myLoadedAssetBundle == null) {
								yield break;
							}

							AssetBundleRequest reqABR = myLoadedAssetBundle.assetBundle.LoadAssetAsync (filename ,typeof(Sprite));
							yield return reqABR;

							resultData = reqABR.asset as Sprite;
							assetBundleDic_BANNER [bundleName_BANNER [i]] = myLoadedAssetBundle.assetBundle;
							assetBundleLoadedDataDic_BANNER [filename] = resultData;

							yield return resultData;
							yield break;
						}
					}
				}
			}
		}

		yield return resultData;
	}
	/// <summary>
	/// Synchronous UI lookup with the same flow as GetAssetBundleCG. Its cache is not emptied by
	/// LoadedDataCacheClear.
	/// </summary>
	public static Sprite GetAssetBundleUI(string filename) {
		AssetBundle assetBundle = null;
		Sprite resultData = null;
		unloadTime = 0;
		Debug.Log ("filename = " + filename);

		assetBundleLoadedDataDic_UI.TryGetValue (filename, out resultData);
		if (resultData != null) {
			return resultData;
		}

		for (int i = 0; i < bundleName_UI.Count; i++) {
			List<string> strList = new List<string> ();
			assetBundleManifestDic_UI.TryGetValue (bundleName_UI[i], out strList);
			if (strList != null) {
				for (int j = 0; j < strList.Count; j++) {
					// filennameが含まれているbundleName_UIを特定したらアセットバンドルを取得
					if (strList [j] == filename) {
						string translitaratedData = String.Empty;
						if (fileManager.FileExists (bundleName_UI[i])) {
							translitaratedData = bundleName_UI [i];
						} else {
							translitaratedData = Encrypt_Decrypt.EncryptionString (bundleName_UI [i]);
							if (!fileManager.FileExists (translitaratedData)) {
								return null;
							}
						}

						// A bundle opened by either UI getter is reused. Sprites loaded this way
						// are returned without being cached.
						assetBundleDic_UI.TryGetValue (bundleName_UI [i], out assetBundle);
						//これが入ってたら、これがすでにロードされてる
						if (assetBundle != null) {
							resultData = assetBundle.LoadAsset<Sprite> (filename);
							return resultData;
						} else {
							//取得して配列か辞書に突っ込みたい
							assetBundle = AssetBundle.LoadFromFile (fileManager.FilePath(translitaratedData));
							if (assetBundle == null) {
								//NGじゃん
								return null;
							}

							resultData = assetBundle.LoadAsset<Sprite> (filename);
							assetBundleDic_UI [bundleName_UI [i]] = assetBundle;
							assetBundleLoadedDataDic_UI [filename] = resultData;

							return resultData;
						}
					}
				}
			}
		}

		return resultData;
	}

	//UI非同期
	public static IEnumerator GetAssetBundleUIAsync(string filename) {
		// Async UI lookup with the same flow as GetAssetBundleCGAsync. When no manifest lists
		// filename, it ends without yielding any value.
		AssetBundle assetBundle = null;
		Sprite resultData = null;
		unloadTime = 0;
		Debug.Log ("filename = " + filename);

		assetBundleLoadedDataDic_UI.TryGetValue (filename, out resultData);
		if (resultData != null) {
			yield return resultData;
			yield break;
		}

		for (int i = 0; i < bundleName_UI.Count; i++) {
			List<string> strList = new List<string> ();
			assetBundleManifestDic_UI.TryGetValue (bundleName_UI[i], out strList);
			if (strList != null) {
				for (int j = 0; j < strList.Count; j++) {
					// filennameが含まれているbundleName_UIを特定したらアセットバンドルを取得
					if (strList [j] == filename) {
						string BundleName = String.Empty;
						if (fileManager.FileExists (bundleName_UI[i])) {
							BundleName = bundleName_UI [i];
						} else {
							BundleName = Encrypt_Decrypt.EncryptionString (bundleName_UI [i]);
							if (!fileManager.FileExists (BundleName)) {
								yield break;
							}
						}

						assetBundleDic_UI.TryGetValue (bundleName_UI [i], out assetBundle);
						if (assetBundle != null) {
							resultData = assetBundle.LoadAsset<Sprite> (filename);
							yield return resultData;
							yield break;
						} else {
							AssetBundleCreateRequest myLoadedAssetBundle = AssetBundle.LoadFromFileAsync (fileManager.FilePath(BundleName));
							yield return myLoadedAssetBundle;
							if (myLoadedAssetBundle == null) {
								yield break;
							}

							AssetBundleRequest reqABR = myLoadedAssetBundle.assetBundle.LoadAssetAsync (filename ,typeof(Sprite));
							yield return reqABR;

							resultData = reqABR.asset as Sprite;
							// Stored under the plain bundle name so the sync UI getter can reuse
							// this bundle too.
							assetBundleDic_UI [bundleName_UI [i]] = myLoadedAssetBundle.assetBundle;
							assetBundleLoadedDataDic_UI [filename] = resultData;

							yield return resultData;
							yield break;
						}
					}
				}
			}
		}

	}

	//ADVBT
	public static Sprite GetAssetBundleADVBT(string filename) {
		// Synchronous ADVBT lookup with the same flow as GetAssetBundleCG, using the ADVBT tables.
		AssetBundle assetBundle = null;
		Sprite resultData = null;
		unloadTime = 0;
		Debug.Log ("filename = " + filename);

		assetBundleLoadedDataDic_ADVBT.TryGetValue (filename, out resultData);
		if (resultData != null) {
			return resultData;
		}

		for (int i = 0; i < bundleName_ADVBT.Count; i++) {
			List<string> strList = new List<string> ();
			assetBundleManifestDic_ADVBT.TryGetValue (bundleName_ADVBT[i], out strList);
			if (strList != null) {
				for (int j = 0; j < strList.Count; j++) {
					// filennameが含まれているbundleName_ADVBTを特定したらアセットバンドルを取得
					if (strList [j] == filename) {
						string translitaratedData = String.Empty;
						if (fileManager.FileExists (bundleName_ADVBT[i])) {
							translitaratedData = bundleName_ADVBT [i];
						} else {
							translitaratedData = Encrypt_Decrypt.EncryptionString (bundleName_ADVBT [i]);
							if (!fileManager.FileExists (translitaratedData)) {
								return null;
							}
						}

						assetBundleDic_ADVBT.TryGetValue (bundleName_ADVBT [i], out assetBundle);
						//これが入ってたら、これがすでにロードされてる
						if (assetBundle != null) {
							resultData = assetBundle.LoadAsset<Sprite> (filename);
							return resultData;
						} else {
							//取得して配列か辞書に突っ込みたい
							assetBundle = AssetBundle.LoadFromFile (fileManager.FilePath(translitaratedData));
							if (assetBundle == null) {
								//NGじゃん
								return null;
							}

							resultData = assetBundle.LoadAsset<Sprite> (filename);
							assetBundleDic_ADVBT [bundleName_ADVBT [i]] = assetBundle;
							assetBundleLoadedDataDic_ADVBT [filename] = resultData;

							return resultData;
						}
					}
				}
			}
		}

		return resultData;
	}

	//ADVBT非同期
	public static IEnumerator GetAssetBundleADVBTAsync(string filename) {
		// Unloads the bundle that the previous async ADVBT call opened. Unload(false) keeps
		// sprites already taken from it, so entries cached in assetBundleLoadedDataDic_ADVBT stay
		// usable. Unlike the other sprite getters, this one does not reset unloadTime.
		if (assetBundle_ADVBT != null) {
			assetBundle_ADVBT.Unload (false);
		}

		AssetBundle assetBundle = null;
		Sprite resultData = null;
		Debug.Log ("filename = " + filename);

		assetBundleLoadedDataDic_ADVBT.TryGetValue (filename, out resultData);
		if (resultData != null) {
			yield return resultData;
			yield break;
		}

		for (int i = 0; i < bundleName_ADVBT.Count; i++) {
			List<string> strList = new List<string> ();
			assetBundleManifestDic_ADVBT.TryGetValue (bundleName_ADVBT[i], out strList);
			if (strList != null) {
				for (int j = 0; j < strList.Count; j++) {
					// filennameが含まれているbundleName_ADVBTを特定したらアセットバンドルを取得
					if (strList [j] == filename) {
						string BundleName = String.Empty;
						if (fileManager.FileExists (bundleName_ADVBT[i])) {
							BundleName = bundleName_ADVBT [i];
						} else {
							BundleName = Encrypt_Decrypt.EncryptionString (bundleName_ADVBT [i]);
							if (!fileManager.FileExists (BundleName)) {
								yield break;
							}
						}

						assetBundleDic_ADVBT.TryGetValue (bundleName_ADVBT [i], out assetBundle);
						// A bundle opened by the sync ADVBT getter is reused here without being
						// unloaded first.
						if (assetBundle != null) {
							resultData = assetBundle.LoadAsset<Sprite> (filename);
							yield return resultData;
							yield break;
						}

							AssetBundleCreateRequest myLoadedAssetBundle = AssetBundle.LoadFromFileAsync (fileManager.FilePath(BundleName));
							yield return myLoadedAssetBundle;
							if (myLoadedAssetBundle == null) {
								yield break;
							}

							AssetBundleRequest reqABR = myLoadedAssetBundle.assetBundle.LoadAssetAsync (filename ,typeof(Sprite));
							yield return reqABR;

							resultData = reqABR.asset as Sprite;
							// Remembered so that the next call to this method unloads it on entry.
							assetBundle_ADVBT = myLoadedAssetBundle.assetBundle;
							assetBundleDic_ADVBT [bundleName_ADVBT [i]] = myLoadedAssetBundle.assetBundle;
							assetBundleLoadedDataDic_ADVBT [filename] = resultData;

							yield return resultData;
							yield break;
						
					}
				}
			}
		}

	}

	/// <summary>
	/// Unloads, with Unload(true), every bundle recorded by Load and by the list and manifest
	/// loaders. This also destroys assets loaded from them. It then empties assetBundleNameList and
	/// assetBundleDic. The per-category dictionaries and caches are left untouched.
	/// </summary>
	public static void CacheClear() {
		for (int i = 0; i < assetBundleNameList.Count; i++) {
			Debug.Log (assetBundleNameList [i]);
			// The indexer needs each listed name to be a key in assetBundleDic. Every Add to
			// assetBundleNameList in this class comes with an assignment to assetBundleDic under
			// the same name.
			if (assetBundleDic [assetBundleNameList [i]] != null) {
				//assetbundle上のメモリを開放して、使用中のassetbundleは表示されてるやつなので、メモリ開放してもメモリ上から消えない
				assetBundleDic [assetBundleNameList [i]].Unload(true) ;
			}
		}

		// Both collections are cleared together, so each listed name stays a key in assetBundleDic
		// until the next load.
		assetBundleNameList.Clear ();
		assetBundleDic.Clear ();
	}
}
