/*
 * Drives the data-takeover screen. ShowTransferCanvas fills in the localized instructions and
 * clears the inputs. DecideTransfer then posts the typed transfer code and password to transfer/do
 * and reports the result in a dialog. A code equal to the one this device saved under
 * nbpt_transfer_code is refused before any request is sent. A server error that carries an hour
 * count is shown as a wait message. The shared event-system object is switched back on before each
 * dialog or exit, so the screen accepts input again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine;

public class TopManager : MonoBehaviour
{
    public GameObject DataTransferCanvas;
    public InputField inputField_id;
    public InputField inputField_password;
    public Text notes;
    public Text ReadText;

    // Use this for initialization
    void Start ()
    {
        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    // Update is called once per frame
    void Update ()
    {

    }

    public void ShowTransferCanvas()
    {
        notes.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.notes);

        // The four paragraphs are joined in a fixed order with a blank line between each.
        ReadText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.ifYouTakeoverBetweenDifferentOSs);
        ReadText.text += "\n\n" + SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.whenTrasrferOfTheAbovePattern);
        ReadText.text += "\n\n" + SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.enterYourDataTransferIDAndPassword);
        ReadText.text += "\n\n" + SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.currentPlayDataWillBeDeleted);

        // Clears earlier entries so each opening of the canvas starts empty.
        inputField_id.text = string.Empty;
        inputField_password.text = string.Empty;

        DataTransferCanvas.SetActive(true);
    }

    public void DecideTransfer()
    {
        StartCoroutine(DecideTransferCoroutine());
    }

    private IEnumerator DecideTransferCoroutine()
    {
        IEnumerator coroutine = null;

        // フォームにデータを作成
        WWWForm form = new WWWForm();

        // フォームにデータを作成
        form = new WWWForm();

        // Compares the entry with the transfer code saved on this device. Entering the device's
        // own code shows a dialog, and no request is sent.
        if (inputField_id.text == PlayerPrefs.GetString("nbpt_transfer_code"))
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseUseThisCodeOnADifferentTerminal));
            yield break;
        }

        string platform = string.Empty;
        platform = "android";

        form.AddField("transferCode", inputField_id.text);
        form.AddField("password", inputField_password.text);
        form.AddField("platform", platform);
        // Language codes have the form "_en", so splitting on '_' gives {"", "en"} and index 1
        // sends "en".
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);

        Debug.Log("transferCode = " + inputField_id.text);
        Debug.Log("platform = " + platform);
        Debug.Log("lang = " + Config.GetLanguage().Split('_')[1]);

        // 認証サーバーに送信
        coroutine = MyWebRequest.Post("transfer/do", MyWebRequest.ErrorDialogType.OK, form, true, SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.iDAndPASSAreWrong));
        // The last value the request coroutine yields is read as a bool. False ends the attempt
        // with the canvas still open, so the player can try again.
        yield return StartCoroutine(coroutine);

        if (!(bool)coroutine.Current)
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // A non-null hour in apiError after the call means the takeover was refused for a waiting
        // period. The canvas closes, and [num] in the message is replaced with that hour value.
        if (NBPTMainSystem.apiError != null && NBPTMainSystem.apiError.hour != null)
        {
            // 再引き継ぎ不可
            NBPTMainSystem.eventSystemObj.SetActive(true);
            Debug.Log("NBPTMainSystem.transferDoError.hour.Value ; " + NBPTMainSystem.apiError.hour.Value);
            DataTransferCanvas.SetActive(false);
            yield return FileManager.myDialog.ShowDialogOK(SystemTextManager.TextReplace(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanTakeOverAgainAfterHoursSinceTheLastTakeover), "[num]", new string[] { NBPTMainSystem.apiError.hour.Value.ToString() }));
            yield break;
        }

        NBPTMainSystem.eventSystemObj.SetActive(true);

        // The completion dialog uses fixed Japanese strings, not the localized table.
        string title = "引き継ぎ完了";
        string text = "データの引き継ぎが正常に完了しました。";
        text += "\nストーリーの進行状況に影響はありませんが、選択中ルートは引き継ぎされていませんので、再度ルート選択より選択してください。";

        // ダイアログを表示
        yield return FileManager.myDialog.ShowDialogCLOSE(text, title, MyDialog.POPSIZE.SS);

        // Runs only after the dialog coroutine finishes, so the canvas stays open behind the
        // dialog until then.
        DataTransferCanvas.SetActive(false);
    }

    public void ContactButton()
    {
        MailerRequest.OpenMailer();
    }
}
