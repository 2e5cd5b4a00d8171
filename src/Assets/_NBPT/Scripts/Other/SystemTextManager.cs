/*
 * Holds the game's localized system strings and returns them in the player's language.
 * InitSystemText loads them once from the JSON text asset Json/SystemText into the static
 * systemTextJson. Entries are grouped into help, FAQ and miscellaneous sections. Each field is a
 * SystemLanguage with a title and a body in English, French, German and Japanese. Callers pass one
 * of these fields to a selector method, which picks the language from Config.GetLanguage or from a
 * code passed in, falls back to Japanese for any other code, and strips tab characters.
 * TextReplace fills placeholders such as [num] in the returned strings. As a component, it writes
 * the terms-of-service text into a UI Text on Awake.
 */
using UnityEngine;
using UnityEngine.UI;

public class SystemTextManager : MonoBehaviour
{

    /// <summary>
    /// Root of the JSON document. LitJson matches its keys to these three section fields by name,
    /// so renaming a field changes which key is read.
    /// </summary>
    [System.Serializable]
    public class SystemTextJson
    {
        public SystemTextItem_Help help;
        public SystemTextItem_FAQ faq;
        public SystemTextItem_ETC etc;
    }

    /// <summary>
    /// Help-screen entries. Each field is one title-and-text pair, read from the help section under
    /// the same name.
    /// </summary>
    [System.Serializable]
    public class SystemTextItem_Help
    {
        public SystemLanguage story;
        public SystemLanguage storyGauge;
        public SystemLanguage affection;
        public SystemLanguage gem;
        public SystemLanguage useOfMaterials;
        public SystemLanguage dataTransfer;
        public SystemLanguage compatibleTerminal;
        public SystemLanguage compatibleTerminal_ios;
        public SystemLanguage inquire;
        public SystemLanguage privacyPolicy;
        public SystemLanguage termsOfService;
        public SystemLanguage notationBasedOnFundSettlementLaw;
        public SystemLanguage displayBasedOnSpecifiedCommercialTransactionsLaw;
        public SystemLanguage displayBasedOnSpecifiedCommercialTransactionsLaw_ios;
        public SystemLanguage credit;
    }

    /// <summary>
    /// FAQ entries, read from the faq section by field name.
    /// </summary>
    [System.Serializable]
    public class SystemTextItem_FAQ
    {
        public SystemLanguage whatIsProblemShareHousedHouse;
        public SystemLanguage aboutTheStory;
        public SystemLanguage aboutMission;
        public SystemLanguage aboutMindCheck;
        public SystemLanguage aboutStressCheck;
        public SystemLanguage aboutPoints;
        public SystemLanguage aboutReliability;
        public SystemLanguage aboutDiamond;
        public SystemLanguage aboutHeart;
        public SystemLanguage aboutMindHeartVoice;
        public SystemLanguage aboutEvents;
        public SystemLanguage aboutGacha;
        public SystemLanguage aboutTrade;
    }

    /// <summary>
    /// Miscellaneous dialog and label strings. youCanTakeOverAgainAfterHoursSinceTheLastTakeover is
    /// expected to contain a [num] placeholder, which the takeover screen fills through
    /// TextReplace.
    /// </summary>
    [System.Serializable]
    public class SystemTextItem_ETC
    {
        public SystemLanguage appName;
        public SystemLanguage mailerRequestTitle;
        public SystemLanguage mailerRequestCAUTION;
        public SystemLanguage startLanguageSelect;
        public SystemLanguage dontDisplay;
        public SystemLanguage useYourGems;
        public SystemLanguage possessionDiamond;
        public SystemLanguage LetsPurchaseGems;
        public SystemLanguage diaPurchaseText1;
        public SystemLanguage diaPurchaseText2;
        public SystemLanguage yourChoiceIncreased;
        public SystemLanguage before;
        public SystemLanguage now;
        public SystemLanguage useYourGemsToEarnTheTrust;
        public SystemLanguage buyGemsToEarnTheTrust;
        public SystemLanguage useYourGemsToEarnTheAffection;
        public SystemLanguage buyGemsToEarnTheAffection;
        public SystemLanguage youCanDoItAsManyTimesAsYouLike;
        public SystemLanguage thereIsCharacterNameLimit;
        public SystemLanguage informationWillNotBeShared;
        public SystemLanguage letsCreateTheNecessaryCodeForDateTakeover;
        public SystemLanguage enterThePassword;
        public SystemLanguage passwordSetAtCodeCreation;
        public SystemLanguage pleaseInputUsingHalfWidthEnglishNumbersAndLetters;
        public SystemLanguage pleaseInputPassword;
        public SystemLanguage afterInputTheCodeIsCreatedAutomatically;
        public SystemLanguage retypePassword;
        public SystemLanguage pleaseSaveCarefullyWithScreenshotsAndMemosEtc;
        public SystemLanguage ifYouTakeoverBetweenDifferentOSs;
        public SystemLanguage whenTrasrferOfTheAbovePattern;
        public SystemLanguage afterDownloadingTheGameOnTheDestinationTerminal;
        public SystemLanguage enterYourDataTransferIDAndPassword;
        public SystemLanguage currentPlayDataWillBeDeleted;
        public SystemLanguage notes;
        public SystemLanguage iDAndPASSAreWrong;
        public SystemLanguage displayHistoryFor14Days;
        public SystemLanguage youHaveUsedGemsToReplenish;
        public SystemLanguage thereAreNoUnreceivedItems;
        public SystemLanguage deletingTheCachedData;
        public SystemLanguage nameChangeCompleted;
        public SystemLanguage couldNotConnectToTheNetworkDoYouWantToReconnect;
        public SystemLanguage timeIsOutOfOrder;
        public SystemLanguage inPreparationPleaseTryAgainAfterAWhile;
        public SystemLanguage skippingIsPossibleAfterTheNextTime;
        public SystemLanguage timeSettingErrorPleaseRestartTheApplication;
        public SystemLanguage networkConnectionIsRequiredForGameProgress;
        public SystemLanguage pleaseInputUsingMoreThan8CharactersButLessThan12;
        public SystemLanguage pleaseEnterTheSamePasswordInTheTwoFields;
        public SystemLanguage youCanTakeOverAgainAfterHoursSinceTheLastTakeover;
        public SystemLanguage purchaseIsCompletedTheItemHasArrivedAtTheMailBox;
        public SystemLanguage doYouIncreaseYourAffectionWithGems;
        public SystemLanguage theAffectionIncreased;
        public SystemLanguage copyCompletedOnClipboard;
        public SystemLanguage pleaseUseThisCodeOnADifferentTerminal;
        public SystemLanguage youCanNotLogInBecauseItIsAHandedOverAccount;
        public SystemLanguage itIsADifferentPasswordPleaseEnterTheCorrectPassword;
        public SystemLanguage theAppHasANewVersion;
        public SystemLanguage connecting;
        public SystemLanguage errorOrCanceled;
        public SystemLanguage theStoryGreetedTheEnding;
        public SystemLanguage whenRereadingTheStoryFromTheBeginningOnlyAffectionIsReset;
        public SystemLanguage itIsAMenuListTapToPage;
        public SystemLanguage itIsProgressOfTheCurrentGame;
        public SystemLanguage pleaseChooseTheNameYouWantToCallInTheStory;
        public SystemLanguage youCanTakeOverGameDataToANewTerminal;
        public SystemLanguage itIsAnExplanationOfCharactersThatAppear;
        public SystemLanguage youCanReadBackTheStoryYouHaveFinishedReadingAsManyTimesAsYouLike;
        public SystemLanguage youCanLookBackAtTheImageAcquiredWithHAPPYRouteAtAnyTime;
        public SystemLanguage tapToReadTheDetailedDescriptionOfEachFunction;
        public SystemLanguage pleaseReadThroughTheStoryAStoryTicketIsNecessaryToProceed;
        public SystemLanguage youCanChangeTheLanguageOfTheGameEvenIfYouChangeTheLanguageAllTheDataIsRetained;
        public SystemLanguage couldNotInitializeStoreInformation;
        public SystemLanguage theMissonPointIncreased;
        public SystemLanguage doYouIncreaseYourMissionPointWithGems;
    }

    /// <summary>
    /// One translated entry. The selectors read only these four languages, so any other code falls
    /// back to ja.
    /// </summary>
    [System.Serializable]
    public class SystemLanguage
    {
        public SystemText en;
        public SystemText fr;
        public SystemText de;
        public SystemText ja;
    }

    /// <summary>
    /// Title and body of one entry in one language. Every selector removes all tabs from the field
    /// it returns.
    /// </summary>
    [System.Serializable]
    public class SystemText
    {
        public string title;
        public string text;
    }

    /// <summary>
    /// Shared by all callers through the static getters. It stays null until InitSystemText runs,
    /// so every lookup depends on that call having happened first.
    /// </summary>
    public static SystemTextJson systemTextJson;
    /// <summary>
    /// UI Text that Awake fills with the terms of service.
    /// </summary>
    public Text targetText;

    /// <summary>
    /// Needs systemTextJson already loaded. It reads help.termsOfService in the current language.
    /// </summary>
    void Awake()
    {
        string text = string.Empty;

        // テキストを取得
        text = GetSystemTextAutoLanguageSelect(systemTextJson.help.termsOfService);
        targetText.text = text.Replace("\t", string.Empty);
        // Keeps the current width and sets the height to preferredHeight, the height the new text
        // needs, so the rect is tall enough for the whole body.
        targetText.rectTransform.sizeDelta = new Vector2(targetText.rectTransform.sizeDelta.x, targetText.preferredHeight);

    }

    // Start is called before the first frame update
    void Start()
    {
        
    }

    /// <summary>
    /// Loads the text asset from a Resources folder and deserializes it with LitJson, replacing any
    /// earlier systemTextJson. Call it before any other member of this class reads systemTextJson.
    /// </summary>
    public static void InitSystemText()
    {
        TextAsset textAsset = Resources.Load("Json/SystemText") as TextAsset;
        systemTextJson = LitJson.JsonMapper.ToObject<SystemTextJson>(textAsset.text);
    }

    /// <summary>
    /// Replaces occurrences of target one at a time, left to right, with successive entries of
    /// strArray. Each pass searches from the start of the current string. For text "A[num]B[num]",
    /// target "[num]" and values {"1","2"}, the first pass gives "A1B[num]" and the second gives
    /// "A1B2". Occurrences beyond the number of values are left as they are, and an empty array
    /// returns the text unchanged.
    /// </summary>
    public static string TextReplace(string text, string target, params string[] strArray)
    {
        string tuluText = text;
        string sentensu1 = string.Empty;
        string sentensu2 = string.Empty;

        for (int i = 0; i < strArray.Length; i++)
        {
            // Each value needs a remaining occurrence of target. When none is left, IndexOf
            // returns -1 and Substring throws ArgumentOutOfRangeException. A value that itself
            // contains target would be found again by the next pass.
            int i1 = tuluText.IndexOf(target);
            sentensu1 = tuluText.Substring(0, i1);
            sentensu2 = tuluText.Substring(i1 + target.Length, tuluText.Length - i1 - target.Length);
            tuluText = sentensu1 + strArray[i] + sentensu2;
        }

        return tuluText;
    }

    /// <summary>
    /// Returns the body text for the code from Config.GetLanguage, matched as "_en", "_fr", "_de"
    /// or "_ja". Any other code returns the Japanese text. Tabs are removed from the result.
    /// </summary>
    public static string GetSystemTextAutoLanguageSelect(SystemLanguage systenLanguage)
    {
        switch (Config.GetLanguage())
        {
            case "_en":
                // 英語
                return systenLanguage.en.text.Replace("\t", string.Empty);
            case "_fr":
                // フランス語
                return systenLanguage.fr.text.Replace("\t", string.Empty);
            case "_de":
                // ドイツ語
                return systenLanguage.de.text.Replace("\t", string.Empty);
            case "_ja":
            default:
                // 日本語
                return systenLanguage.ja.text.Replace("\t", string.Empty);
        }
    }

    /// <summary>
    /// Same language choice as GetSystemTextAutoLanguageSelect, but returns the title field.
    /// </summary>
    public static string GetSystemTitleAutoLanguageSelect(SystemLanguage systenLanguage)
    {
        switch (Config.GetLanguage())
        {
            case "_en":
                // 英語
                return systenLanguage.en.title.Replace("\t", string.Empty);
            case "_fr":
                // フランス語
                return systenLanguage.fr.title.Replace("\t", string.Empty);
            case "_de":
                // ドイツ語
                return systenLanguage.de.title.Replace("\t", string.Empty);
            case "_ja":
            default:
                // 日本語
                return systenLanguage.ja.title.Replace("\t", string.Empty);
        }
    }

    /// <summary>
    /// Same selection rule as the automatic version, but the caller passes the code in the same
    /// underscore-prefixed form. This lets a string be shown in a language other than the current
    /// setting.
    /// </summary>
    public static string GetSystemTextLanguageSelect(SystemLanguage systenLanguage, string lang)
    {
        switch (lang)
        {
            case "_en":
                // 英語
                return systenLanguage.en.text.Replace("\t", string.Empty);
            case "_fr":
                // フランス語
                return systenLanguage.fr.text.Replace("\t", string.Empty);
            case "_de":
                // ドイツ語
                return systenLanguage.de.text.Replace("\t", string.Empty);
            case "_ja":
            default:
                // 日本語
                return systenLanguage.ja.text.Replace("\t", string.Empty);
        }
    }

    /// <summary>
    /// Title counterpart of GetSystemTextLanguageSelect, with the same Japanese fallback.
    /// </summary>
    public static string GetSystemTitleLanguageSelect(SystemLanguage systenLanguage, string lang)
    {
        switch (lang)
        {
            case "_en":
                // 英語
                return systenLanguage.en.title.Replace("\t", string.Empty);
            case "_fr":
                // フランス語
                return systenLanguage.fr.title.Replace("\t", string.Empty);
            case "_de":
                // ドイツ語
                return systenLanguage.de.title.Replace("\t", string.Empty);
            case "_ja":
            default:
                // 日本語
                return systenLanguage.ja.title.Replace("\t", string.Empty);
        }
    }
}
