/*
 * Switches the header between the status display and a page-name bar, and shows the title object
 * and description text for each loaded scene. OnSceneLoaded leaves MyPage with the status display
 * only. For any other scene it turns the page-name bar on and lets CheckPageNameShow activate the
 * matching title object and turn the others off. SetPageDescription fills the description, sizes
 * it and restarts the auto-scroll cycle that Update runs on the description's ScrollRect.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HeaderPagenameManager : MonoBehaviour {
    public GameObject statusUI;
    public GameObject pageNameUI;

    public GameObject pagenameOnlyUI;
    public Text pageDescription;
    public ScrollRect scrollRect;
    public ContentSizeFitter contentSizeFitter;

    public GameObject changename;
    public GameObject characterintro;
    public GameObject chat;
    public GameObject datetransfer;
    public GameObject _event;
    public GameObject free;
    public GameObject gacha;
    public GameObject help;
    public GameObject imagealbum;
    public GameObject menu;
    public GameObject mydate;
    public GameObject recommended;
    public GameObject scenarioalbum;
    public GameObject selectchara;
    public GameObject shop;
    public GameObject story;
    public GameObject storyselectend;
    public GameObject languageselect;
    public GameObject mission;
    public GameObject item;
    public GameObject eventlist;
    public GameObject trade;
    public GameObject mindcheck;
    public GameObject checklist;
    public GameObject stresscheck;
    public GameObject checkresult;
    public GameObject birthday;
    public GameObject itembox;
    public GameObject voicealbum;
    public GameObject faq;
    public GameObject storymissionaffection;
    public GameObject osusume;

    string sceneName;

    // Use this for initialization
    void Awake() {
        SceneManager.sceneLoaded += OnSceneLoaded;
        sceneName = SceneManager.GetActiveScene().name;
    }

    /// <summary>
    /// Drives the description's auto-scroll. It falls by 0.01 per frame, and only values in [0, 1]
    /// are applied to the scroll position.
    /// </summary>
    private float countf = 0;
    void Update () {
        // One cycle from 2: about 100 frames held at the top (2 down to 1), about 100 frames
        // scrolling from top (1) to bottom (0), then about 100 frames resting at the bottom until
        // the value drops below -1. The step is per frame, so the scroll speed follows the frame
        // rate.
        countf -= 0.01f;
        if(countf >= 0f && countf <= 1f) {
            scrollRect.verticalNormalizedPosition = countf;
        }
        // Below -1 the cycle restarts at 2 and the text jumps back to the top. Before the first
        // SetPageDescription, countf starts at 0, so for about 100 frames nothing is applied until
        // this reset.
        if(countf < -1f) {
            countf = 2f;
            scrollRect.verticalNormalizedPosition = 1f;
        }
    }

    /// <summary>
    /// A MyPage load only touches the three header containers. Every other scene name goes through
    /// CheckPageNameShow, including names that match no block.
    /// </summary>
    void OnSceneLoaded(Scene scene , LoadSceneMode sceneMode) {
        if (CheckPageNameUIShow(scene.name)) {
            CheckPageNameShow(scene.name);
        }
    }


    /// <summary>
    /// Returns whether a page name should be shown. For MyPage it shows statusUI and hides both
    /// page-name containers. Any other name turns pageNameUI on and leaves statusUI to
    /// CheckPageNameShow.
    /// </summary>
    private bool CheckPageNameUIShow(string targetName) {
        switch (targetName) {
            case "MyPage":
                statusUI.SetActive(true);
                pagenameOnlyUI.SetActive(false);
                pageNameUI.SetActive(false);
                return false;
            default:
                pageNameUI.SetActive(true);
                return true;
        }
    }

    private void CheckPageNameShow(string targetName) {
        // Resets to the status layout before the blocks below run; DateTransfer, Help, MyDate and
        // FAQ then swap it for the page-name-only layout. Without statusUI, both the reset and
        // those swaps are skipped.
        if (statusUI != null) {
            statusUI.SetActive(true);
            pagenameOnlyUI.SetActive(false);
        }

        // Each block below compares the full scene name exactly and sets its object from the
        // result, so one call leaves at most one title object on. An unmatched name turns them all
        // off and keeps the previous description.
        if (targetName == "ChangeName") {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseChooseTheNameYouWantToCallInTheStory));
            changename.SetActive(true);
        } else {
            changename.SetActive(false);
        }

        if (targetName == "CharacterIntroduction") {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.itIsAnExplanationOfCharactersThatAppear));
            characterintro.SetActive(true);
        } else {
            characterintro.SetActive(false);
        }

        if (targetName == "CHAT") {
            // Blocks that pass string.Empty, such as CHAT, Event and FREE, clear the description
            // and still restart the scroll cycle.
            SetPageDescription(string.Empty);
            chat.SetActive(true);
        } else {
            chat.SetActive(false);
        }

        if (targetName == "DateTransfer") {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanTakeOverGameDataToANewTerminal));
            datetransfer.SetActive(true);
            if (statusUI != null) {
                statusUI.SetActive(false);
                // CheckPageNameUIShow turned pageNameUI on, and it is turned off again here,
                // leaving only the name-only bar.
                pageNameUI.SetActive(false);
                pagenameOnlyUI.SetActive(true);
            }
        } else {
            datetransfer.SetActive(false);
        }

        if (targetName == "Event") {
            SetPageDescription(string.Empty);
            eventlist.SetActive(true);
        } else {
            eventlist.SetActive(false);
        }

        if (targetName == "FREE") {
            SetPageDescription(string.Empty);
            free.SetActive(true);
        } else {
            free.SetActive(false);
        }

        if (targetName == "Gacha") {
            SetPageDescription(string.Empty);
            gacha.SetActive(true);
        } else {
            gacha.SetActive(false);
        }

        if (targetName == "Help") {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.tapToReadTheDetailedDescriptionOfEachFunction));
            help.SetActive(true);
            if (statusUI != null) {
                statusUI.SetActive(false);
                pageNameUI.SetActive(false);
                pagenameOnlyUI.SetActive(true);
            }
        } else {
            help.SetActive(false);
        }

        if (targetName == "ImageAlbum") {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanLookBackAtTheImageAcquiredWithHAPPYRouteAtAnyTime));
            imagealbum.SetActive(true);
        } else {
            imagealbum.SetActive(false);
        }

        if (targetName == "Menu") {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.itIsAMenuListTapToPage));
            menu.SetActive(true);

        } else {
            menu.SetActive(false);
        }

        if (targetName == "MyDate") {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.itIsProgressOfTheCurrentGame));
            mydate.SetActive(true);
            if(statusUI!=null) {
                statusUI.SetActive(false);
                pageNameUI.SetActive(false);
                pagenameOnlyUI.SetActive(true);
            }
        } else {
            mydate.SetActive(false);
        }

        // Both mini-game scenes share the mindcheck title.
        if (targetName == "MiniGame" || targetName == "MiniGameMain") {
            SetPageDescription(string.Empty);
            mindcheck.SetActive(true);
        } else {
            mindcheck.SetActive(false);
        }

        if (targetName == "Recommended") {
            SetPageDescription(string.Empty);
            recommended.SetActive(true);
        } else {
            recommended.SetActive(false);
        }

        if (targetName == "ScenarioAlbum") {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanReadBackTheStoryYouHaveFinishedReadingAsManyTimesAsYouLike));
            scenarioalbum.SetActive(true);
        } else {
            scenarioalbum.SetActive(false);
        }

        if (targetName == "SelectCharacter") {
            SetPageDescription(string.Empty);
            selectchara.SetActive(true);
        } else {
            selectchara.SetActive(false);
        }

        if (targetName == "Shop") {
            SetPageDescription(string.Empty);
            shop.SetActive(true);
        } else {
            shop.SetActive(false);
        }

        // Story and StorySelectRoute share the story title. StorySelectEnd below uses the same
        // text with its own object.
        if (targetName == "Story" || targetName == "StorySelectRoute") {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseReadThroughTheStoryAStoryTicketIsNecessaryToProceed));
            story.SetActive(true);
        } else {
            story.SetActive(false);
        }

        if (targetName == "StorySelectEnd") {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.pleaseReadThroughTheStoryAStoryTicketIsNecessaryToProceed));
            storyselectend.SetActive(true);
        } else {
            storyselectend.SetActive(false);
        }

        if(targetName == "LanguageSelect") {
            SetPageDescription(SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.youCanChangeTheLanguageOfTheGameEvenIfYouChangeTheLanguageAllTheDataIsRetained));
            languageselect.SetActive(true);
        } else {
            languageselect.SetActive(false);
        }

        // From here on the blocks only toggle their objects, so the description text and scroll
        // cycle stay as the previous page left them.
        if (targetName == "BirthDayRegist") {
            birthday.SetActive(true);
        } else {
            birthday.SetActive(false);
        }

        if (targetName == "Item") {
            itembox.SetActive(true);
        } else {
            itembox.SetActive(false);
        }

        if (targetName == "StressCheckTop") {
            checklist.SetActive(true);
        } else {
            checklist.SetActive(false);
        }

        if (targetName == "StressCheckMain") {
            stresscheck.SetActive(true);
        } else {
            stresscheck.SetActive(false);
        }

        if (targetName == "StressCheckResult") {
            checkresult.SetActive(true);
        } else {
            checkresult.SetActive(false);
        }

        if (targetName == "Trade") {
            trade.SetActive(true);
        }else {
            trade.SetActive(false);
        }

        if(targetName == "VoiceAlbum") {
            voicealbum.SetActive(true);
        } else {
            voicealbum.SetActive(false);
        }

        if (targetName == "FAQ") {
            faq.SetActive(true);
            if (statusUI != null) {
                statusUI.SetActive(false);
                pageNameUI.SetActive(false);
                pagenameOnlyUI.SetActive(true);
            }
        } else {
            faq.SetActive(false);
        }

        if (targetName == "StoryMissionAffection") {
            storymissionaffection.SetActive(true);
        } else {
            storymissionaffection.SetActive(false);
        }

        // StoryMissionAffection is checked above as its own exact name, so it does not also turn
        // on mission.
        if (targetName == "StoryMission") {
            mission.SetActive(true);
        } else {
            mission.SetActive(false);
        }

        if(targetName == "OsusumeGame") {
            osusume.SetActive(true);
        } else {
            osusume.SetActive(false);
        }
    }

    /// <summary>
    /// Called here on each page change and public for other callers. Sets the text, resizes the
    /// text rect's height to its preferred height, and forces the ContentSizeFitter to recompute so
    /// the scroll content matches before jumping to the top.
    /// </summary>
    public void SetPageDescription(string text) {
        pageDescription.text = text;
        pageDescription.rectTransform.sizeDelta = new Vector2(pageDescription.rectTransform.sizeDelta.x, pageDescription.preferredHeight);
        contentSizeFitter.SetLayoutVertical();
        scrollRect.verticalNormalizedPosition = 1f;
        // Restarts the Update cycle from 2, so the new text rests at the top for about 100 frames
        // before it scrolls.
        countf = 2f;
    }
}
