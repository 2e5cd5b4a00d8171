/*
 * Shares to Twitter after logging in, with either a fresh screenshot or a share image from the app
 * package. Compose callbacks only set the sucsses string; Update checks it each frame, deletes the
 * screenshot file or starts the incentive coroutine, then clears it so each result is handled
 * once. isShoot stops a second share from starting while a login is pending. The incentive
 * coroutine asks the server for the share present and sets a PlayerPrefs flag after the first
 * success.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TwitterKit.Unity;

public class TwitterAction : MonoBehaviour {

	// --- キーマネージャ系　--- 

	private string _AccessToken;
	private string _Secret;

	// --- キーマネージャ系　--- 

	//スクリーンショットの取得終了判定
	private string sucsses = string.Empty;

	//投稿文章
	private string shareTitle = "ストーリーを楽しみながら\"こころを軽く、楽にする\"ゲームをプレイ中！";

	//ハッシュタグ
	private string[] shareTag = { "#問題のあるシェアハウス" };

	//投稿に載せる画像URL
	private string shareImage = "http://share-site.example/images/mainvisual.jpg";

	//スクリーンショットを投稿しているかしたか確認用
	private bool isShoot = false;

	// ------ Twitter Integration Sample ------
	void Start()
	{
		//Twitterの初期化
		Twitter.Init();

		// Only logs whether a session exists after Init.
		TwitterSession session = Twitter.Session;
		if(session == null){
			Debug.Log ("null");
		}else{
			Debug.Log (string.Empty);
		}
	}


	private void Update(){
		// "donesc" follows a screenshot tweet and deletes the captured file; "donetw" follows a
		// share-image tweet and starts the incentive.
		if (sucsses == "donesc") {
			string saveImagePath = Application.persistentDataPath + "/Screenshot.png";
			if (System.IO.File.Exists(saveImagePath))
			{
				System.IO.File.Delete(saveImagePath);
			}

			sucsses = null;
		}else if(sucsses == "donetw"){

			sucsses = null;
			StartCoroutine(IncentiveReceive());
		}
	}

	//スクリーンショットを伴ったツイートボタンを押したとき
	public void TweetActionScreenShot()
	{
		// isShoot stays true until login fails or Compose has been called, so repeated taps start
		// only one login.
		if (!isShoot) {

			isShoot = true;

			//スクリーンショットを撮る
			UnityEngine.ScreenCapture.CaptureScreenshot("Screenshot.png");
			Debug.Log("Screenshot location=" + Application.persistentDataPath + "/Screenshot.png");

			//画像のパスを格納
			string imageUri = Application.persistentDataPath + "/Screenshot.png";

			Debug.Log ("startLogin()");

			//ログインを開始する
			Twitter.LogIn(LoginCompleteWithComposeScreenShot,
				(ApiError error) => {
					// On login failure the screenshot is deleted here, because Update removes it
					// only after a successful tweet.
					if (System.IO.File.Exists(imageUri))
					{
						System.IO.File.Delete(imageUri);
					}
					isShoot = false;
					Debug.Log (error.message);
				}
			);

		}
	}

	//ログイン成功時
	public void LoginCompleteWithComposeScreenShot(TwitterSession session){

		//画像のパスを格納
		string imageUri = "file://" + Application.persistentDataPath + "/Screenshot.png";

		//データを送信
		Twitter.Compose (session, imageUri, shareTitle, shareTag,
			(string SucssesCallBack) => {
				sucsses = "donesc";
			},
			(ApiError error) => {
				Debug.Log ("Tweet Failed " + error.message);
			},
			() => {
				Debug.Log ("Compose cancelled");
			}
		);

		// isShoot is cleared as soon as Compose is called, not when the tweet finishes.
		isShoot = false;
	}

	//アプリで使っている画像を使ったツイートボタンを押したとき
	public void TweetActionTweetOnly()
	{
		if (!isShoot) {

			isShoot = true;

			Debug.Log ("startLogin()");
			Twitter.LogIn (
				LoginCompleteWithComposeTwieet,
				(ApiError error) => {
					isShoot = false;

					Debug.Log (error.message);
				}
			);

		}


	}

	//ログイン成功時
	//アプリで使っている画像を使ったツイートボタンを押したとき
	public void LoginCompleteWithComposeTwieet(TwitterSession session){
		string outputFile = "ShareImage.jpg";
		string imagePath = "jar:file://" + Application.dataPath + "!/assets/" + outputFile;

		// The loop below holds this method until the read is done, before its bytes are used.
		WWW www = new WWW (imagePath);
		// Wait for download to complete
		while (!www.isDone) {}

		string fileNa = Application.persistentDataPath + "/" + outputFile;

		System.IO.File.WriteAllBytes(fileNa, www.bytes);

		//おまじない
		fileNa = "file://" + Application.persistentDataPath + "/" + outputFile;

		//データを送信
		Twitter.Compose (session, fileNa, shareTitle, shareTag,
			(string SucssesCallBack) => {
				sucsses = "donetw";
			},
			(ApiError error) => {
				Debug.Log ("Tweet Failed " + error.message);
			},
			() => {
				Debug.Log ("Compose cancelled");
			}
		);

		isShoot = false;

	}


	//インセンティブ処理
	IEnumerator IncentiveReceive(){

		// Returns at once when the flag is set, so the present is requested only until one add
		// succeeds.
		if (PlayerPrefs.GetInt ("nbpt_share_incentive_recieve", 0) != 0) {
			yield break;
		}

		// Input stays off for the requests and is restored on every exit after this point.
		NBPTMainSystem.eventSystemObj.SetActive (false);
		IEnumerator coroutine = null;


		WWWForm form = new WWWForm();



		form = new WWWForm ();
		form.AddField("presentID", "share_incentive");
		coroutine = MyWebRequest.Post("user/present/add", MyWebRequest.ErrorDialogType.YESNO, form, true);
		yield return StartCoroutine(coroutine);

		// The flag is saved only after present/add succeeds; if it fails, a later share tries
		// again.
		if (false == (bool)coroutine.Current) {
			NBPTMainSystem.eventSystemObj.SetActive (true);
			yield break;
		}
		PlayerPrefs.SetInt ("nbpt_share_incentive_recieve", 1);
		PlayerPrefs.Save();

		form = new WWWForm ();
		// presentID is read from NBPTMainSystem.presentAdd after the add request has completed.
		form.AddField("presentID", NBPTMainSystem.presentAdd.presentID);
		form.AddField("lang",      Config.GetLanguage().Split('_')[1]);
		coroutine = MyWebRequest.Post("user/present/get", MyWebRequest.ErrorDialogType.OK_RETRY, form);
		yield return StartCoroutine(coroutine);

		coroutine = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY, null);
		yield return StartCoroutine(coroutine);

		if (false == (bool)coroutine.Current) {
			NBPTMainSystem.eventSystemObj.SetActive (true);
			yield break;
		}

		// The mail mark flag is set only when user/status succeeds.
		MailManager.isChackSurprisedMark = true;
		NBPTMainSystem.eventSystemObj.SetActive (true);
	}


}
