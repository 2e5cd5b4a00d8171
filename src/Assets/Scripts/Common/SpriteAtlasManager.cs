/*
 * Component that, on Awake and on each OnEnable, looks up a sprite by filename and assigns it to
 * the Image on its GameObject, along with highlighted, pressed and disabled sprites for a
 * sprite-swap Button. Sprites come from statically cached atlases, or from MyAssetBundleManager
 * for the ADVBT type. Static coroutines fill those caches from asset bundle files found through
 * FileManager, and they must finish before components read the caches. processingCount counts
 * cache coroutines in progress, and isDone becomes true when the count returns to zero, so callers
 * can wait on isDone.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class SpriteAtlasManager : MonoBehaviour {
	/// <summary>
	/// Main UI atlas, loaded by the parameterless SpriteAtlasCache and emptied by CacheClear.
	/// </summary>
	public static SpriteAtlas	spriteAtlas = null;
	/// <summary>
	/// Fallback atlas loaded from Resources; CacheClear leaves it in place.
	/// </summary>
	public static SpriteAtlas	spriteAtlas_InitialData = null;

	SpriteAtlas			privatespriteAtlas;

	public enum Type
	{
		UISpriteAtlas,
		ADVBTSpriteAtlas,
		UISpriteAtlas_InitialData
	};
	public SpriteAtlasManager.Type	spriteAtlasType;

	/// <summary>
	/// Keyed by name2 of SpriteAtlasCache(name1, name2) or by each entry of files; a repeated key
	/// overwrites the earlier atlas.
	/// </summary>
	public static Dictionary<string, SpriteAtlas> spriteAtlasDic = new Dictionary<string,SpriteAtlas>();
	public string	filename;
	public string	highlightedSpriteFileName;
	public string	pressedSpriteFileName;
	public string	disabledSpriteFileName;

	public bool		setNativeSize = true;

	public static bool isDone = true;
	/// <summary>
	/// If two cache coroutines overlap, the count reaches 2 and isDone stays false until both have
	/// finished.
	/// </summary>
	public static int processingCount = 0;
	/// <summary>
	/// Asset names that ADVBTSpriteAtlasCache loads from the adv_bt bundle; each one also becomes
	/// its dictionary key.
	/// </summary>
	public static string[] files = {"c01_bt_SpriteAtlas", "c02_bt_SpriteAtlas", "c03_bt_SpriteAtlas", "c04_bt_SpriteAtlas", "c05_bt_SpriteAtlas", "c06_bt_SpriteAtlas"};

	bool	onEnable = true;

	void Awake()
	{
		SetSprite ();
	}

	/// <summary>
	/// On first activation this runs right after Awake, so SetSprite runs twice; later
	/// reactivations pick up atlases cached in the meantime.
	/// </summary>
	void OnEnable()
	{
		SetSprite ();
	}

	public static void CacheClear()
	{
		spriteAtlas = null;
		spriteAtlasDic.Clear ();
	}

	/// <summary>
	/// With an empty filename nothing is assigned. A missing atlas or sprite logs and returns
	/// early, which leaves the Image's previous sprite in place and skips the resize.
	/// </summary>
	void SetSprite()
	{
		if( filename != null && filename != string.Empty )
		{
			Image image = GetComponent<Image>();
			Sprite sprite = null;
			Button button = null;
			UnityEngine.UI.SpriteState	spritestate = new UnityEngine.UI.SpriteState();
			bool	isButton = false;
			if( GetComponent<Button>() != null )
			{
				button = GetComponent<Button>();
			}

			switch( spriteAtlasType ){
			case Type.UISpriteAtlas:
				if (spriteAtlas == null) {
					Debug.Log("spriteAtlas = null : " + filename );
					return;
				}
				sprite = spriteAtlas.GetSprite(filename);

				// The sprite is looked up in the initial-data atlas only when the main atlas lacks
				// it.
				if( sprite == null )
				{
					if (spriteAtlas_InitialData == null)
					{
						Debug.Log("spriteAtlas = null : " + filename );
						return;
					}
					sprite = spriteAtlas_InitialData.GetSprite(filename);
				}

				// Button state sprites always come from the main atlas, even when the normal
				// sprite came from the fallback.
				if( button != null && button.transition == Button.Transition.SpriteSwap )
				{
					spritestate.highlightedSprite = spriteAtlas.GetSprite( highlightedSpriteFileName );
					spritestate.pressedSprite = spriteAtlas.GetSprite( pressedSpriteFileName );
					spritestate.disabledSprite = spriteAtlas.GetSprite( disabledSpriteFileName );

					isButton = true;
				}
				break;

			case Type.ADVBTSpriteAtlas:

				// ADVBT sprites set no button states.
				sprite = MyAssetBundleManager.GetAssetBundleADVBT( filename );

				break;
			case Type.UISpriteAtlas_InitialData:
				if (spriteAtlas_InitialData == null) {
					Debug.Log("spriteAtlas = null : " + filename );
					return;
				}
				sprite = spriteAtlas_InitialData.GetSprite(filename);

				if( button != null && button.transition == Button.Transition.SpriteSwap )
				{
					spritestate.highlightedSprite = spriteAtlas_InitialData.GetSprite( highlightedSpriteFileName );
					spritestate.pressedSprite = spriteAtlas_InitialData.GetSprite( pressedSpriteFileName );
					spritestate.disabledSprite = spriteAtlas_InitialData.GetSprite( disabledSpriteFileName );

					isButton = true;
				}
				break;
			}
			if (sprite != null)
			{
				image.sprite = sprite;
			}else{
				Debug.Log("sprite = null : " + filename );
				return;
			}

			if( isButton )
			{
				button.spriteState = spritestate;
			}

			// Resizes the Image to the sprite's pixel size, overriding the layout size.
			if( setNativeSize )
			{
				image.SetNativeSize();
			}
		} else if (spriteAtlas == null) {
			Debug.Log ("spriteAtlas = null : " + filename );
			return;
		}

		onEnable = false;
	}

	/// <summary>
	/// Waits for the asynchronous load; when no sprite comes back, the GameObject is hidden rather
	/// than left with its old sprite.
	/// </summary>
	IEnumerator SetADVBTSpriteCoroutine()
	{
		IEnumerator coroutine = MyAssetBundleManager.GetAssetBundleADVBTAsync( filename );

		yield return coroutine;

		Sprite sprite = (Sprite)coroutine.Current;

		if( sprite != null )
		{
			Image image = GetComponent<Image>();
			image.sprite = (Sprite)coroutine.Current;
		}
		else
		{
			gameObject.SetActive( false );
		}
	}

	void Update()
	{

	}

	/// <summary>
	/// Loads the atlas named "UISpriteAtlas" from the bundle for the current language. A file saved
	/// under the plain bundle name is preferred, and the encrypted name is the fallback. When
	/// neither file exists, the coroutine ends with the counter rebalanced.
	/// </summary>
	public static IEnumerator SpriteAtlasCache()
	{
		FileManager	fileManager = FileManager.Instance;
		isDone = false;
		processingCount++;

		string BundleName = "spriteatlas" + Config.GetLanguage();
		string filename = Encrypt_Decrypt.EncryptionString( "spriteatlas" + Config.GetLanguage() );

		if (fileManager.FileExists (BundleName))
		{
			filename = BundleName;
		}
		else if (!fileManager.FileExists (filename))
		{
			processingCount--;
			if( processingCount == 0 )
			{
				isDone = true;
			}
			yield break;
		}

		if( !fileManager.FileExists( filename ) )
		{
			processingCount--;
			if( processingCount == 0 )
			{
				isDone = true;
			}
			yield break;
		}

		AssetBundleCreateRequest	bundleLoadRequest = AssetBundle.LoadFromFileAsync( fileManager.FilePath( filename ) );
		yield return bundleLoadRequest;

		AssetBundleRequest	reqABR = bundleLoadRequest.assetBundle.LoadAssetAsync (Path.GetFileNameWithoutExtension ("UISpriteAtlas"), typeof(SpriteAtlas));
		yield return reqABR;
		spriteAtlas = reqABR.asset as SpriteAtlas;

		// Passing false frees the bundle but keeps the atlas already loaded from it usable.
		bundleLoadRequest.assetBundle.Unload (false);

		processingCount--;
		if( processingCount == 0 )
		{
			isDone = true;
		}
	}

	/// <summary>
	/// name1 is encrypted to find the bundle file. name2 is stripped of any extension to form the
	/// asset name but is used unchanged as the dictionary key; for example, name2 "x.spriteatlas"
	/// loads asset "x" and is stored under "x.spriteatlas".
	/// </summary>
	public static IEnumerator SpriteAtlasCache( string name1, string name2 )
	{
		isDone = false;
		processingCount++;

		string	filename = Encrypt_Decrypt.EncryptionString( name1 );

		FileManager	fileManager = FileManager.Instance;
		if( !fileManager.FileExists( filename ) )
		{
			processingCount--;
			if( processingCount == 0 )
			{
				isDone = true;
			}
			yield break;
		}
		AssetBundleCreateRequest	bundleLoadRequest = AssetBundle.LoadFromFileAsync(fileManager.FilePath( filename ));
		yield return bundleLoadRequest;

		// Unlike the other loaders, this one keeps the bundle open and registers it with
		// MyAssetBundleManager.
		MyAssetBundleManager.assetBundleDic[bundleLoadRequest.assetBundle.name] = bundleLoadRequest.assetBundle;
		MyAssetBundleManager.assetBundleNameList.Add(bundleLoadRequest.assetBundle.name);

		AssetBundleRequest	reqABR = bundleLoadRequest.assetBundle.LoadAssetAsync (Path.GetFileNameWithoutExtension (name2), typeof(SpriteAtlas));
		yield return reqABR;
		spriteAtlasDic[name2] = reqABR.asset as SpriteAtlas;

		processingCount--;
		if( processingCount == 0 )
		{
			isDone = true;
		}
	}

	/// <summary>
	/// Loads synchronously, so no counter is involved; the path ends with the language suffix.
	/// </summary>
	public static void SpriteAtlasCache_InitialData()
	{
		spriteAtlas_InitialData = Resources.Load<SpriteAtlas>("SpriteAtlas/UISpriteAtlas_InitialData" + Config.GetLanguage() );
	}

	public static IEnumerator ADVBTSpriteAtlasCache( )
	{
		isDone = false;
		processingCount++;

		string	filename = Encrypt_Decrypt.EncryptionString( "adv_bt" );

		FileManager	fileManager = FileManager.Instance;
		if( !fileManager.FileExists( filename ) )
		{
			processingCount--;
			if( processingCount == 0 )
			{
				isDone = true;
			}
			yield break;
		}
		AssetBundleCreateRequest	bundleLoadRequest = AssetBundle.LoadFromFileAsync(fileManager.FilePath( filename ));
		yield return bundleLoadRequest;

		// Atlases load one after another from the single bundle, which is unloaded only after the
		// last one.
		for( int i = 0; i < files.Length; i++ )
		{
			AssetBundleRequest	reqABR = bundleLoadRequest.assetBundle.LoadAssetAsync (Path.GetFileNameWithoutExtension (files[i]), typeof(SpriteAtlas));
			yield return reqABR;
			spriteAtlasDic[files[i]] = reqABR.asset as SpriteAtlas;
		}

		bundleLoadRequest.assetBundle.Unload (false);

		processingCount--;
		if( processingCount == 0 )
		{
			isDone = true;
		}
	}
}
