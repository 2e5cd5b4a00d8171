/*
 * Keeps local copies of server resource files in Application.persistentDataPath up to date, and
 * offers upload and image-loading helpers. Test, started from Start, compares a server
 * creation-time response with the cached GetResourcesCreateTime.dat. On a difference or a missing
 * cache, it fetches the file name list and a per-file date JSON, selects the names whose dates
 * differ from GetResourcesDate.dat or are new, and downloads them one at a time. The isProcessing
 * flag is shared by the transfer loops and the progress coroutines, and each progress display runs
 * only while it is true. Three text fields show the current file name, a percentage and an "i / n"
 * counter during transfers.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System.IO;
using System;

using LitJson;

using UnityEngine.Networking;
using UnityEngine.SceneManagement;

public class ResourcesUpLoad : MonoBehaviour
{
    public Text text;
    public Image image;

    public Text filenametext;
    public Text progress;

    public Text num;

    /// <summary>
    /// True while a transfer runs; the progress coroutines stop once it goes false, and both Push
    /// methods return at once if it is already set.
    /// </summary>
    bool isProcessing = false;

    // Use this for initialization
    void Start ()
    {
        StartCoroutine(Test());
    }

	// Update is called once per frame
	void Update () {
	}

    IEnumerator Test()
    {
        isProcessing = true;

        bool update = false;
        // Bytes of the server's creation-time response, written to GetResourcesCreateTime.dat only
        // when an update ran and every download succeeded.
        byte[] createTimeData = null;

        //サーバーのResourcesが変更されているかの確認      
        UnityWebRequest request = UnityWebRequest.Get("http://resource-server.example/sharefile/Test/php/GetResourcesCreateTime.php");
        yield return request.Send();

        //file保存があるかの確認
        if (File.Exists(Application.persistentDataPath + "/" + System.IO.Path.GetFileName("GetResourcesCreateTime.dat")))
        {
            //取得しているファイルの確認
            string tmp = request.downloadHandler.text;

            //『Resourcesフォルダに追加があったか』と『ファイルの名前が変更されていないか』の確認
            //『既存のファイルが変更されていないか』の確認は行いません。
            //理由は、既存のファイルが変更されているならば『Resourcesフォルダに追加があったか』で確認が取れるので省ける。
            FileInfo Date_fileInfo = new FileInfo(Application.persistentDataPath + "/" + System.IO.Path.GetFileName("GetResourcesCreateTime.dat"));
            String GetResourcesCreateTimeData;

            using (StreamReader sr = new StreamReader(Date_fileInfo.OpenRead(), System.Text.Encoding.UTF8))
            {
                //保存ファイルの取得
                GetResourcesCreateTimeData = sr.ReadToEnd();

            }
            // Compared as whole text, so any difference in the server response triggers an update,
            // and equal text skips every download below.
            if (GetResourcesCreateTimeData != tmp)
            {
                //サーバーとファイルの内容が違った場合、新しいファイルに置き換えて、update用フラグを立てる。
                //1.新規追加
                //2.削除
                //3.変更

                //uptate用フラグ
                //ファイルに書き込み
                createTimeData = request.downloadHandler.data;
                update = true;
            }
            else
            {
                UnityEngine.Debug.Log("あああああ");
            }
        }
        else
        {
            //保存ファイルがないので更新する

            //ファイルに書き込み
            createTimeData = request.downloadHandler.data;
            update = true;
        }

        if (update)
        { 
            // Receives only the names that will actually be downloaded.
            List<string> filenames = new List<string>();

            request = UnityWebRequest.Get("http://resource-server.example/sharefile/Test/php/GetResourcesFileName.php");
            yield return request.Send();

            // Expected to be a JSON array of strings; each name is both a key of the date JSON and
            // the filename field posted for the download.
            string[] filenamesArray = JsonMapper.ToObject<string[]>(request.downloadHandler.text);

            //サーバーのResourcesが変更されているかの確認      
            request = UnityWebRequest.Get("http://resource-server.example/sharefile/Test/php/GetResourcesDate.php");
            yield return request.Send();

            //バイナリで保存用
            byte[] dateBytes = request.downloadHandler.data;

            //確認用
            JsonData json = JsonMapper.ToObject(request.downloadHandler.text);

            UnityEngine.Debug.Log(request.downloadHandler.text);

            //file保存があるかの確認
            if (File.Exists(Application.persistentDataPath + "/" + System.IO.Path.GetFileName("GetResourcesDate.dat")))
            {

                UnityEngine.Debug.Log("いいいいい");
                //取得しているファイルの確認
                FileInfo fileInfo = new FileInfo(Application.persistentDataPath + "/" + System.IO.Path.GetFileName("GetResourcesDate.dat"));
                JsonData cache;

                using (StreamReader sr = new StreamReader(fileInfo.OpenRead(), System.Text.Encoding.UTF8))
                {
                      cache = JsonMapper.ToObject(sr.ReadToEnd());
                }


                // Example: server dates {"a.png":"t2","b.png":"t1"}, cache {"a.png":"t1"} and
                // names [a.png, b.png] queue both files, a.png because its date changed and b.png
                // because it is new.
                for (int i = 0; i < filenamesArray.Length; i++)
                {
                    try
                    {
                        // A name missing from either JSON object makes the LitJson indexer throw,
                        // and any exception here queues the name as new.
                        if (json[filenamesArray[i]].ToString() != cache[filenamesArray[i]].ToString())
                        {
                            //変更があったものだけ読み込み
                            filenames.Add(filenamesArray[i]);
                        }
                    }
                    catch
                    {
                        //新規で増えたファイルを読み込み
                        filenames.Add(filenamesArray[i]);
                    }
                }
            }
            else
            {
                // Without a cached date file, every listed name is downloaded.
                for (int i = 0; i < filenamesArray.Length; i++)
                {
                    filenames.Add(filenamesArray[i]);
                }
            }

            

            // Cleared and shown before the loop, and hidden again after it whether or not any
            // download failed.
            filenametext.text = string.Empty;
            progress.text = string.Empty;
            num.text = string.Empty;

            filenametext.gameObject.SetActive(true);
            progress.gameObject.SetActive(true);
            num.gameObject.SetActive(true);

            // Reset before the loop so the first wait passes at once. Each iteration sets the flag
            // for its own download, which keeps that file's progress coroutine running, and clears
            // it afterwards.
            isProcessing = false;
            bool downloadFailed = false;

            for (int i = 0; i < filenames.Count; i++)
            {
                while (isProcessing)
                {
                    yield return null;
                }

                isProcessing = true;


                WWWForm form = new WWWForm();

                UnityEngine.Debug.Log(filenames[i]);

                form.AddField("filename", filenames[i]);

                request = UnityWebRequest.Post("http://resource-server.example/sharefile/Test/php/DownloadResources.php", form);

                num.text = (i+1) +" / "+ filenames.Count;

                // Started before Send so the display updates while the request is in flight.
                StartCoroutine(UnityWebRequestDownloadProgressShow(filenames[i], request));
                yield return request.Send();
                // After Send completes, waits further frames until downloadProgress reports 1.
                while (request.downloadProgress < 1)
                {
                    yield return null;
                }

                // A failed file is logged and skipped while the loop continues, but a single
                // failure keeps both cache files from being written, so the next run compares
                // against the old state again.
                if (request.isNetworkError || request.isHttpError)
                {
                    UnityEngine.Debug.Log(request.error);
                    downloadFailed = true;
                }
                else
                {
                    // Path.GetFileName keeps only the last path segment, so a name such as a/b.png
                    // is stored as b.png directly in persistentDataPath.
                    File.WriteAllBytes(Application.persistentDataPath + "/" + System.IO.Path.GetFileName(filenames[i]), request.downloadHandler.data);
                }

                isProcessing = false;
            }


            if (!downloadFailed)
            {
                // An existing GetResourcesDate.dat is left as it is; only a missing one is created
                // from this run's date response.
                if (!File.Exists(Application.persistentDataPath + "/" + System.IO.Path.GetFileName("GetResourcesDate.dat")))
                {
                    File.WriteAllBytes(Application.persistentDataPath + "/" + System.IO.Path.GetFileName("GetResourcesDate.dat"), dateBytes);
                }
                File.WriteAllBytes(Application.persistentDataPath + "/" + System.IO.Path.GetFileName("GetResourcesCreateTime.dat"), createTimeData);
            }

            filenametext.gameObject.SetActive(false);
            progress.gameObject.SetActive(false);
            num.gameObject.SetActive(false);
        }
        // Cleared on every path, including when no update was needed.
        isProcessing = false;
    }

    public void Folder_Browser_Dialog()
    {
    }

    public void Open_File_Dialog()
    {
    }

    /// <summary>
    /// Uploads each byte array, using the name at the same index as both the multipart file name
    /// and a filename field, so filenames needs at least as many entries as dataList. Only HTTP
    /// errors are logged as errors. The method returns immediately if a transfer is already
    /// running.
    /// </summary>
    IEnumerator PushMultiDataProcessing(List<string> filenames, List<byte[]> dataList)
    {
    
        if (isProcessing) yield break;

        filenametext.text = string.Empty;
        progress.text = string.Empty;
        num.text = string.Empty;

        filenametext.gameObject.SetActive(true);
        progress.gameObject.SetActive(true);
        num.gameObject.SetActive(true);

        for (int i = 0; i < dataList.Count; i++)
        {
            while (isProcessing)
            {
                yield return null;
            }
            isProcessing = true;

            WWWForm form = new WWWForm();

            UnityEngine.Debug.Log(filenames[i]);
            form.AddBinaryData("file", dataList[i], filenames[i],"file");
            form.AddField("filename", filenames[i]);

            UnityWebRequest request = UnityWebRequest.Post("http://resource-server.example/sharefile/Test/php/UpLoadFile.php", form);

            num.text = (i + 1) + " / " + dataList.Count;

            StartCoroutine(UnityWebRequestUpLoadProgressShow(filenames[i], request));
            yield return request.Send();

            if (request.isHttpError)
            {
                UnityEngine.Debug.Log(request.error);
            }
            else
            {
                UnityEngine.Debug.Log(request.responseCode);
                UnityEngine.Debug.Log(request.downloadHandler.text);
            }

            isProcessing = false;
        }

        filenametext.gameObject.SetActive(false);
        progress.gameObject.SetActive(false);
        num.gameObject.SetActive(false);

    }

    /// <summary>
    /// Single-file form of the upload loop. It sets isProcessing itself, so the upload progress
    /// coroutine runs until the flag clears or uploadProgress reaches 1.
    /// </summary>
    IEnumerator PushDataProcessing(string filename, byte[] data)
    {
        if (isProcessing) yield break;

        isProcessing = true;

        filenametext.text = string.Empty;
        progress.text = string.Empty;

        filenametext.gameObject.SetActive(true);
        progress.gameObject.SetActive(true);

        WWWForm form = new WWWForm();

        UnityEngine.Debug.Log(filename);
        form.AddBinaryData("file", data, filename, "file");
        form.AddField("filename", filename);

        UnityWebRequest request = UnityWebRequest.Post("http://resource-server.example/sharefile/Test/php/UpLoadFile.php", form);

        StartCoroutine(UnityWebRequestUpLoadProgressShow(filename, request));
        yield return request.Send();

        if (request.isHttpError)
        {
            UnityEngine.Debug.Log(request.error);
        }
        else
        {
            UnityEngine.Debug.Log(request.responseCode);
            UnityEngine.Debug.Log(request.downloadHandler.text);
        }

        isProcessing = false;

        filenametext.gameObject.SetActive(false);
        progress.gameObject.SetActive(false);
    }

    /// <summary>
    /// Shows the truncated percentage, so an uploadProgress of 0.456 displays 45%. It ends when
    /// uploadProgress reaches 1 or isProcessing goes false, whichever comes first.
    /// </summary>
    public IEnumerator UnityWebRequestUpLoadProgressShow(string filename, UnityWebRequest request)
    {
        while (isProcessing)
        {
            UnityEngine.Debug.Log(filename + " : " + request.uploadProgress);

            filenametext.text = filename;
            progress.text = ((int)(request.uploadProgress * 100)).ToString() + "%";

            if (request.uploadProgress >= 1)
            {
                yield break ;
            }
            yield return null;
        }
    }

    public IEnumerator UnityWebRequestDownloadProgressShow(string filename ,UnityWebRequest request)
    {
        // Holds the highest progress seen so far, so the displayed percentage never goes down.
        float tmp_progress = 0;
        while (isProcessing)
        {
            if(tmp_progress < request.downloadProgress)
            {
                tmp_progress = request.downloadProgress;
            }

            UnityEngine.Debug.Log(filename + " : " + tmp_progress);

            filenametext.text = filename;
            progress.text = ((int)(tmp_progress * 100)).ToString() + "%";

            // Ends once the download reports complete; otherwise it ends when the caller clears
            // isProcessing.
            if (tmp_progress >= 1)
            {
                yield break;
            }
            yield return null;
        }
    }

    public Sprite SpriteFromTexture2D(Texture2D texture)
    {
        Sprite sprite = null;

        if (texture)
        {
            // The sprite covers the whole texture with its pivot at Vector2.zero, the bottom-left
            // corner; a null or destroyed texture yields null.
            sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }
        return sprite;
    }

    public Sprite SpriteFromFile(string path)
    {
        Sprite sprite = null;

        // Returns null when the file does not exist.
        Texture2D texture = Texture2DFromFile(path);
        if (texture)
        {
            sprite = SpriteFromTexture2D(texture);
        }
        texture = null;
        return sprite;
    }

    public Texture2D Texture2DFromFile(string path)
    {
        Texture2D texture = null;

        if (File.Exists(path))
        {
            FileStream fileStream = new FileStream(path, FileMode.Open, FileAccess.Read);
            BinaryReader bin = new BinaryReader(fileStream);
            // Reads the entire file in one call, with its length cast to int.
            byte[] bytes = bin.ReadBytes((int)bin.BaseStream.Length);

            bin.Close();
            fileStream.Dispose();
            fileStream = null;

            if (bytes != null)
            {
                // LoadImage replaces the initial 2x2 size with the decoded image's dimensions, and
                // the texture is created without mipmaps.
                texture = new Texture2D(2, 2, TextureFormat.RGBA32, false);
                texture.LoadImage(bytes);
            }

            bytes = null;
        }
        return texture;
    }
}
