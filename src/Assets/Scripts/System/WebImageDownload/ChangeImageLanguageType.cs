/*
 * Loads a language-specific version of an image onto this object's Image. The name is baseFileName
 * with Config.GetLanguage() inserted before the extension. ProcessCoroutine tries the encrypted
 * form of that name first, falls back to the plain one, and gives up if neither exists. The static
 * count tracks loads in progress across instances. The static isProcessing stays true until the
 * last of them finishes, and ProcessingCheck sets it again every frame while a request is pending.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ChangeImageLanguageType : MonoBehaviour
{
    public static bool isProcessing = false;
    [SerializeField]
    string baseFileName = string.Empty;
    public static int count = 0;

    FileManager filemanager;
    Image image;
    void Awake()
    {
        // The shared counter is reset per instance in Awake, before Start increments it.
        count = 0;
        filemanager = FileManager.Instance;
        image = this.GetComponent<Image>();
    }
    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(ProcessCoroutine());
    }
    void Process()
    {
        isProcessing = true;
        Debug.Log(System.IO.Path.GetFileNameWithoutExtension(baseFileName) + Config.GetLanguage() + System.IO.Path.GetExtension(baseFileName));
        UnityWebRequest www = UnityWebRequestTexture.GetTexture(FileManager.URI + filemanager.FilePath(System.IO.Path.GetFileNameWithoutExtension(baseFileName) + Config.GetLanguage() + System.IO.Path.GetExtension(baseFileName)), true);
        www.Send();
        while (www.downloadProgress < 1.0f)
        {
            Debug.Log(www.downloadProgress);
        }
        Debug.Log(www.downloadProgress);
        image.sprite = SpriteFromTexture2D(DownloadHandlerTexture.GetContent(www));
        image.SetNativeSize();
        isProcessing = false;
    }
    IEnumerator ProcessCoroutine()
    {
        count++;
        // For example, "title.png" with language "en" gives "titleen.png", which is then passed
        // through EncryptionString.
        string filename = Encrypt_Decrypt.EncryptionString(Path.GetFileNameWithoutExtension(baseFileName) + Config.GetLanguage() + Path.GetExtension(baseFileName));
        bool decrypt = false;
        if (filemanager.FileExists(filename))
        {
        }
        else
        {
            filename = Path.GetFileNameWithoutExtension(baseFileName) + Config.GetLanguage() + Path.GetExtension(baseFileName);
        }

        if (!filemanager.FileExists(filename))
        {
            // Undoes the earlier increment, so count includes only loads that actually send a
            // request.
            count--;
            yield break;
        }

        isProcessing = true;
        UnityWebRequest www = UnityWebRequestTexture.GetTexture(FileManager.URI + filemanager.FilePath(filename), true);
        var coroutine = ProcessingCheck();
        StartCoroutine(coroutine);
        yield return www.Send();

        if (decrypt == true)
        {
            byte[] bytes = Encrypt_Decrypt.Decryption(www.downloadHandler.data);
            this.image.sprite = GetTexture2DorSprite.SpriteFromBinary(bytes);
        }
        else
        {
            image.sprite = SpriteFromTexture2D(DownloadHandlerTexture.GetContent(www));
        }
        image.SetNativeSize();
        // The per-frame setter is stopped before the decrement, so isProcessing becomes false only
        // when count returns to 0.
        StopCoroutine(coroutine);
        count--;
        if (count == 0)
        {
            isProcessing = false;
        }
        yield return null;
    }

    IEnumerator ProcessingCheck()
    {
        while (true)
        {
            isProcessing = true;
            yield return null;
        }
    }

    /// <summary>
    /// Makes a sprite covering the whole texture with its pivot at the bottom-left (Vector2.zero);
    /// returns null when there is no texture.
    /// </summary>
    public Sprite SpriteFromTexture2D(Texture2D texture)
    {
        Sprite sprite = null;
        if (texture)
        {
            sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }
        return sprite;
    }
}
