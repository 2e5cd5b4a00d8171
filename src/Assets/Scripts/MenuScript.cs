/*
 * Handles menu buttons: opening the gem shop behind a one-time consent dialog, opening the support
 * mail, and clearing cached download data before switching to the DownloadAssets scene.
 */
using Amazon.S3;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using System.IO;

//---------------
public class MenuScript : MonoBehaviour {

    public GameObject               purchaseGemsPOP;

    // Use this for initialization
    void Start () {

    }
	
	// Update is called once per frame
	void Update () {

    }

    public void Shop()
    {
        StartCoroutine(ShopCoroutine());
    }

    //----------------
    public IEnumerator ShopCoroutine()
    {
        // The consent dialog appears until the player answers yes once, and that answer is stored.
        // A no closes without opening the shop, so the question comes back next time.
        if (PlayerPrefs.GetInt("nbpt_shop_alert", 0) == 0)
        {
            yield return FileManager.myDialog.ShowDialogYESNO("未成年者のご利用は、必ず保護者の同意が必要です", "ダイヤ購入",MyDialog.POPSIZE.SS);
            if (FileManager.myDialog.GetReturnYESNO())
            {
                PlayerPrefs.SetInt("nbpt_shop_alert", 1);
                PlayerPrefs.Save();
            }
            else
            {
                yield break;
            }
        }

        purchaseGemsPOP.SetActive(true);
    }

    public void Inquire()
    {
        MailerRequest.OpenMailer();
    }

    //--------------
    public void ClearCache()
    {
        StartCoroutine(ClearCacheCoroutine());
    }

    //----------------
    private IEnumerator ClearCacheCoroutine()
    {
        yield return FileManager.myDialog.ShowDialogYESNO(
    SystemTextManager.GetSystemTextAutoLanguageSelect(
        SystemTextManager.systemTextJson.etc.deletingTheCachedData),
    string.Empty,MyDialog.POPSIZE.M);
        if (FileManager.myDialog.GetReturnYESNO())
        {
            // The Cache folder under persistentDataPath is deleted with its contents only if it
            // exists. The four per-language timestamp keys are removed along with it, and the
            // DownloadAssets scene loads a frame later.
            if (System.IO.Directory.Exists(Application.persistentDataPath + "/Cache"))
            {
                System.IO.Directory.Delete(Application.persistentDataPath + "/Cache", true);
            }

            PlayerPrefs.DeleteKey("nbpt_timestamp_ja");
            PlayerPrefs.DeleteKey("nbpt_timestamp_en");
            PlayerPrefs.DeleteKey("nbpt_timestamp_de");
            PlayerPrefs.DeleteKey("nbpt_timestamp_fr");

            yield return null;

            SceneManager.LoadScene("DownloadAssets");
        }
    }
}
