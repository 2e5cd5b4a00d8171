/*
 * Decides from the loaded scene's name whether the shared header or footer should be visible. Both
 * lists hide the bar on a fixed set of scenes. The header list also hides it on EventRoute,
 * EventMain, EventMission and EventData, where the footer stays visible. In any other scene the
 * bar shows unless ADVManager.advReturn is set.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class HeaderHooterCommonScript : MonoBehaviour {
    public enum Type {
        Header,
        Footer,
    }

    /// <summary>
    /// Returns false for any type other than Header or Footer. Scene names are matched exactly, so
    /// a renamed scene falls through to the default branch.
    /// </summary>
    public static bool CheckHeaderFooter(Scene scene, Type type) {
        if (type == Type.Header) {
            switch (scene.name) {
                case "Main":
                case "Stopover":
                case "Top":
                case "Loading":
                case "DownloadAssets":
                case "PrivacyPolicy":
                case "LoginBonus":
                case "HowToPlay":
                case "ScriptWorkTitle":
                case "PrologueEnd":
                case "EventRoute":
                case "EventMain":
                case "EventMission":
                case "EventData":
                case "BirthDayRegist":
                    return false;
                case "LanguageSelect":
                    // LanguageSelect hides the bar while the nbpt_first_startup preference is 0 or
                    // absent; otherwise it behaves like the default branch.
                    if (PlayerPrefs.GetInt("nbpt_first_startup", 0) == 0) {
                        return false;
                    } else {
                        if (ADVManager.advReturn) {
                            return false;
                        } else {
                            return true;
                        }
                    }
                // Example: a scene named Shop with advReturn false returns true; with advReturn
                // true it returns false.
                default:
                    if (ADVManager.advReturn) {
                        return false;
                    } else {
                        return true;
                    }
            }
        } else if (type == Type.Footer) {
            switch (scene.name) {
                case "Main":
                case "Stopover":
                case "Top":
                case "Loading":
                case "DownloadAssets":
                case "PrivacyPolicy":
                case "LoginBonus":
                case "HowToPlay":
                case "ScriptWorkTitle":
                case "PrologueEnd":
                case "BirthDayRegist":
                    return false;
                case "LanguageSelect":
                    if (PlayerPrefs.GetInt("nbpt_first_startup", 0) == 0) {
                        return false;
                    } else {
                        if (ADVManager.advReturn) {
                            return false;
                        } else {
                            return true;
                        }
                    }
                default:
                    if (ADVManager.advReturn) {
                        return false;
                    } else {
                        return true;
                    }
            }
        } else {
            return false;
        }
    }
}
