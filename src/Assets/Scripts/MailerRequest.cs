/*
 * Opens the device mail app with a support request whose subject is localized and whose body
 * carries a localized notice, the app name and device details, all built from SystemTextManager
 * texts.
 */
using UnityEngine;
using System;

//--------------------------
public class MailerRequest : MonoBehaviour
{
	/// <summary>
	/// Written into the body as the Ver line; it is not read from the build.
	/// </summary>
	private const string APP_VERSION = "1.0";
    private const string MAIL_ADRESS = "support@app-support.example";
    private const string NEW_LINE_STRING = "\n";

    //----------------------------------------------
    //バグレポート画面表示
    //
    //----------------------------------------------
	public void OpenMailerFunc()
	{
        OpenMailer();
    }

    //－－－－－－－－－－－－－－－－－－－－－－－－－－－
    //メーラーを開く
    //－－－－－－－－－－－－－－－－－－－－－－－－－－－
    public static void OpenMailer()
	{
        string title = string.Empty;

        // "_en", "_fr" and "_de" pick those languages, and any other value falls back to the
        // Japanese text.
        switch (Config.GetLanguage())
        {
            case "_en":
                title = SystemTextManager.systemTextJson.etc.mailerRequestTitle.en.text;

                break;
            case "_fr":
                title = SystemTextManager.systemTextJson.etc.mailerRequestTitle.fr.text;
                break;
            case "_de":
                title = SystemTextManager.systemTextJson.etc.mailerRequestTitle.de.text;
                break;
            default:
                title = SystemTextManager.systemTextJson.etc.mailerRequestTitle.ja.text;

                break;

        };

        string deviceName = string.Empty;

        deviceName = SystemInfo.deviceModel;

        //－－－－－－－－－－－－－－－－－－－－－－－－－－－
        //メールの本文
        //－－－－－－－－－－－－－－－－－－－－－－－－－－－
        string text = string.Empty;

        // The body starts with two blank lines, then the notice and the app name in the same
        // language as the subject.
        switch (Config.GetLanguage())
        {
            case "_en":
                text = text + NEW_LINE_STRING + NEW_LINE_STRING + SystemTextManager.systemTextJson.etc.mailerRequestCAUTION.en.text + NEW_LINE_STRING;
                text = text + "APP_Name : " + SystemTextManager.systemTextJson.etc.appName.en.text + NEW_LINE_STRING;
                break;
            case "_fr":
                text = text + NEW_LINE_STRING + NEW_LINE_STRING + SystemTextManager.systemTextJson.etc.mailerRequestCAUTION.fr.text + NEW_LINE_STRING;
                text = text + "APP_Name : " + SystemTextManager.systemTextJson.etc.appName.fr.text + NEW_LINE_STRING;
                break;
            case "_de":
                text = text + NEW_LINE_STRING + NEW_LINE_STRING + SystemTextManager.systemTextJson.etc.mailerRequestCAUTION.de.text + NEW_LINE_STRING;
                text = text + "APP_Name : " + SystemTextManager.systemTextJson.etc.appName.de.text + NEW_LINE_STRING;
                break;
            default:
                text = text + NEW_LINE_STRING + NEW_LINE_STRING + SystemTextManager.systemTextJson.etc.mailerRequestCAUTION.ja.text + NEW_LINE_STRING;
                text = text + "APP_Name : " + SystemTextManager.systemTextJson.etc.appName.ja.text + NEW_LINE_STRING;

                break;
        };

        // -1 is the default when no user ID is stored, and then the UserID line is left blank
        // after its label.
        int userId = PlayerPrefs.GetInt("nbpt_user_id", -1);

        if(userId==-1)
        {
            text = text + "UserID   : " +  NEW_LINE_STRING;
        }
        else
        {
            text = text + "UserID   : " + userId + NEW_LINE_STRING;
        }

        text = text + "Device   : " + deviceName + NEW_LINE_STRING;
        text = text + "OS       : " + SystemInfo.operatingSystem + NEW_LINE_STRING;
        text = text + "Ver      : " + APP_VERSION + NEW_LINE_STRING;
        text = text + "Language : " + Application.systemLanguage.ToString() + NEW_LINE_STRING;

        // Subject and body are percent-encoded so spaces, newlines and non-ASCII text survive
        // inside the mailto URL; for example "\n" becomes %0A.
        var body        = Uri.EscapeDataString(text);

        title          = Uri.EscapeDataString(title);

        Application.OpenURL("mailto:" + MAIL_ADRESS + "?subject=" + title + "&body=" + body);

	}
}
