/*
 * Holds the static settings that decide where preview assets are read from: a server base URL, a
 * folder name for each asset kind, and a PreViewMode. LoadConfigFile reads two text files from
 * ExternalResources/config, one level above Application.dataPath. It blocks until each request
 * finishes and overwrites these statics from the lines it recognises. When a file can't be
 * fetched, its settings keep their current values, so the defaults declared here (BuildIn mode,
 * the lowercase folder names, an empty URL) stay in force. Start and Update do nothing.
 */
using UnityEngine;
using System.IO;
using System;

//▼WebGLのプレビュー（ローカルファイルでは無いので特別な処理が必要）を実現するスクリプトです

public class WebPreViewScript : MonoBehaviour
{
	void Start ()
	{
	}

	void Update ()
	{

	}


    //▼プレビューツールが設置されたサーバのURL、基本的には自由でいいのですが、空白にしないでください
    public static string preViewFileURL = "";

    //▼以下の「preview」の後の「/」は決定ではありません、開発者がプレビューファイルに設定した場所が正しいということです。
    //▼なお、preViewFileURLの後の「/」はこちらが指定しているので後ろに「/」は不要です。
    //▼キャラクターが設定されているファイルの場所
    public static string preViewFileDir_CharaCSV = "characsv/";
    public static string preViewFileDir_CharaImage = "charaimage/";

    //▼背景画像が設定されているファイルの場所
    public static string preViewFileDir_BG = "bg/";

    //▼CG画像が設定されているファイルの場所
    public static string preViewFileDir_CG = "cg/";

    //▼BGMファイルが設定されているファイルの場所
    public static string preViewFileDir_BGM = "bgm/";

    //▼SEファイルが設定されているファイルの場所
    public static string preViewFileDir_SE = "se/";

    //▼Voiceファイルが設定されているファイルの場所
    public static string preViewFileDir_VOICE = "voice/";

    //▼キャラ表情画像が設定されているファイルの場所
    public static string preViewFileDir_FaceCSV = "facecsv/";


    //▼データ読み込み先の指定、0番目が以下の通りになります
    //ビルドインデータ  （ビルド済みゲームのデータ場所、基本的には追加が不可能で尚且つプレビューでは変化しない部分）
    //ローカルファイル  （ビルド済みゲームと同じディレクトリにある「ExternalResources」フォルダ内のデータ、プレビューツールがない場合はここにあるデータを参照します）
    //サーバーファイル  （httpからのアクセスで参照できるファイル場所）
    //ExternalResourcesはあくまでも、プレビューツールを使用してローカルにゲームを保存した際に入っていた場所がそのまま引き継がれますので、構造を変更しないでください。
    public enum PreViewMode
    {
        /// <summary>
        /// These four distinct values are the only modes LoadConfigFile can select, each by a line
        /// holding exactly its name.
        /// </summary>
        AllServer = 0x00,
        ServerAndLocalAndBuildIn = 0x01,
        LocalAndBuildIn = 0x02,
        BuildIn = 0x03,
        //▼呼び出し側の別名（いずれもサーバーのみから読み込む）
        Server = AllServer, ServerOnly = AllServer, WebPre = AllServer,
    }
    /// <summary>
    /// Stays BuildIn when preview_mode.txt can't be fetched or names no mode; when several lines
    /// name modes, the last one read wins.
    /// </summary>
    public static PreViewMode preViewMode = PreViewMode.BuildIn;


    //▼プレビュー設定用の情報を読み込む。
    public static void LoadConfigFile()
    {
        FileManager fileManager = FileManager.Instance;

        // FileManager.URI is prefixed to the absolute file path, and the path steps up from
        // Application.dataPath into the sibling ExternalResources folder.
        UnityEngine.Networking.UnityWebRequest request = UnityEngine.Networking.UnityWebRequest.Get(FileManager.URI + Application.dataPath + "/../ExternalResources/config/preview_mode.txt");
        request.Send();

        // Polls on the calling thread until the request is done, leaving early on a network error,
        // so the method returns only after both files have been tried.
        while (!request.isDone)
        {
            if (request.isNetworkError)
            {
                break;
            }
        }
        // On a network error nothing is parsed and preViewMode keeps whatever value it already
        // had.
        if (!request.isNetworkError)
        {
            //▼テキスト処理開始
            //以下はファイルが存在した場合、プレビュー設定用ファイルの読み込みと、一行毎の処理
            string line;
            StringReader sr = new StringReader(request.downloadHandler.text);
            // Blank lines are skipped, and only a ';' in the very first column marks a comment. A
            // mode line must be exactly the name, with nothing before or after it. For " BuildIn"
            // the trimmed length of 7 passes, but the first seven characters are " BuildI". For
            // "BuildIn " the trimmed length is 8. Lines that match nothing are ignored.
            while ((line = sr.ReadLine()) != null)
            {
                //▼#####は項目で特別な意味を持たない、左詰の「;」はコメント扱いで内容を一切無視する
                if (line.TrimStart().Length != 0)
                {
                    //▼コメントは無視
                    if (line.Substring(0, 1) == ";") continue;
                    //▼全てサーバーから情報を読み込む設定
                    if (line.TrimStart().Length == 9 && line.Substring(0, 9) == "AllServer")
                    {
                        preViewMode = PreViewMode.AllServer;
                    }
                    //▼ファイルサーバとビルトイン情報を読み込む設定
                    if (line.TrimStart().Length == 24 && line.Substring(0, 24) == "ServerAndLocalAndBuildIn")
                    {
                        preViewMode = PreViewMode.ServerAndLocalAndBuildIn;
                    }
                    //▼ローカルファイルとビルトイン情報を読み込む設定
                    if (line.TrimStart().Length == 15 && line.Substring(0, 15) == "LocalAndBuildIn")
                    {
                        preViewMode = PreViewMode.LocalAndBuildIn;
                    }
                    //▼ビルトイン情報（配信ビルド）を読み込む設定
                    if (line.TrimStart().Length == 7 && line.Substring(0, 7) == "BuildIn")
                    {
                        preViewMode = PreViewMode.BuildIn;
                    }
                }
            }

            //▼実際に設定されたものを確認
            switch (preViewMode)
            {
                // Server, ServerOnly and WebPre share AllServer's value, so this case covers them
                // as well.
                case PreViewMode.AllServer:
                    UnityEngine.Debug.Log("AllServer");
                    break;
                case PreViewMode.ServerAndLocalAndBuildIn:
                    UnityEngine.Debug.Log("ServerAndLocalAndBuildIn");
                    break;
                case PreViewMode.LocalAndBuildIn:
                    UnityEngine.Debug.Log("LocalAndBuildIn");
                    break;
                case PreViewMode.BuildIn:
                    UnityEngine.Debug.Log("BuildIn");
                    break;
            }
        }

        //▼第二プレビュー設定用の情報を読み込む。
        
        request = UnityEngine.Networking.UnityWebRequest.Get(FileManager.URI + Application.dataPath + "/../ExternalResources/config/preview_ServerURL.txt");
        request.Send();

        while (!request.isDone)
        {
            if (request.isNetworkError)
            {
                break;
            }
        }
        // As with the mode file, a failed fetch leaves every URL and folder field at its previous
        // value.
        if (!request.isNetworkError)
        {
            //▼テキスト処理開始
            //以下はファイルが存在した場合、プレビュー設定用ファイルの読み込みと、一行毎の処理
            string line;
            StringReader sr = new StringReader(request.downloadHandler.text);
            while ((line = sr.ReadLine()) != null)
            {
                //▼#####は項目で特別な意味を持たない、左詰の「;」はコメント扱いで内容を一切無視する
                if (line.TrimStart().Length != 0)
                {
                    //▼コメントは無視
                    if (line.Substring(0, 1) == ";") continue;



                    // The key is everything before the first '=', so spaces around the key prevent
                    // a match. The value is the text between the first and second double quote:
                    // BG="bg2/" sets the BG folder to bg2/. A matching line with no double quote
                    // has no element 1 and throws.
                    if (line.Split('=')[0] == "ServerURL")
                    {
                        preViewFileURL = line.Split('"')[1];
                        UnityEngine.Debug.Log("preViewFileURL = " + preViewFileURL);
                    }
                    // The key Chara sets the character image folder, while character CSVs use the
                    // separate CharaCSV key below.
                    if (line.Split('=')[0] == "Chara")
                    {
                        preViewFileDir_CharaImage = line.Split('"')[1];
                        UnityEngine.Debug.Log("preViewFileDir_CharaImage = " + preViewFileDir_CharaImage);
                    }
                    if (line.Split('=')[0] == "CharaCSV")
                    {
                        preViewFileDir_CharaCSV = line.Split('"')[1];
                        UnityEngine.Debug.Log("preViewFileDir_CharaCSV = " + preViewFileDir_CharaCSV);
                    }
                    if (line.Split('=')[0] == "BG")
                    {
                        preViewFileDir_BG = line.Split('"')[1];
                        UnityEngine.Debug.Log("preViewFileDir_BG = " + preViewFileDir_BG);
                    }
                    if (line.Split('=')[0] == "CG")
                    {
                        preViewFileDir_CG = line.Split('"')[1];
                        UnityEngine.Debug.Log("preViewFileDir_CG = " + preViewFileDir_CG);
                    }
                    if (line.Split('=')[0] == "BGM")
                    {
                        preViewFileDir_BGM = line.Split('"')[1];
                        UnityEngine.Debug.Log("preViewFileDir_BGM = " + preViewFileDir_BGM);
                    }
                    if (line.Split('=')[0] == "SE")
                    {
                        preViewFileDir_SE = line.Split('"')[1];
                        UnityEngine.Debug.Log("preViewFileDir_SE = " + preViewFileDir_SE);
                    }
                    if (line.Split('=')[0] == "VOICE")
                    {
                        preViewFileDir_VOICE = line.Split('"')[1];
                        UnityEngine.Debug.Log("preViewFileDir_VOICE = " + preViewFileDir_VOICE);
                    }
                    if (line.Split('=')[0] == "FaceCSV")
                    {
                        preViewFileDir_FaceCSV = line.Split('"')[1];
                        UnityEngine.Debug.Log("preViewFileDir_FaceCSV = " + preViewFileDir_FaceCSV);
                    }
                }
            }
        }
    }
}
