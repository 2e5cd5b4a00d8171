/*
 * Fills the FAQ screen's title labels from localized system text and shows a popup with the title
 * and body of one entry. Each entry is addressed by a string key that has to match a case in both
 * GetHelpTitle and GetHelpText; an unknown key yields empty strings. SetPOPUPHelpText fills the
 * popup and sizes its body text, and ShowHelpCanvas reveals the popup after letting layout run for
 * one frame.
 */
using static NBPTMainSystem;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class FAQScript : MonoBehaviour
{
    /// <summary>
    /// One label per FAQ entry; Awake writes each entry's title into it, and any left unassigned is
    /// skipped.
    /// </summary>
    public Text whatIsProblemShareHousedHouse;
    public Text aboutTheStory;
    public Text aboutMission;
    public Text aboutMindCheck;
    public Text aboutStressCheck;
    public Text aboutPoints;
    public Text aboutReliability;
    public Text aboutDiamond;
    public Text aboutHeart;
    public Text aboutMindHeartVoice;
    public Text aboutEvents;
    public Text aboutGacha;
    public Text aboutTrade;
    public Text popUpTitleText;
    public Text popUpText;
    public GameObject popUpObj;
    public ScrollRect scrollRect;
    public GameObject content;

    // Use this for initialization
    void Awake()
    {
        // Each key here has to match a case in GetHelpTitle; a key without a case would leave its
        // label empty.
        SetHelpTitle("whatIsProblemShareHousedHouse", whatIsProblemShareHousedHouse);
        SetHelpTitle("aboutTheStory", aboutTheStory);
        SetHelpTitle("aboutMission", aboutMission);
        SetHelpTitle("aboutMindCheck", aboutMindCheck);
        SetHelpTitle("aboutStressCheck", aboutStressCheck);
        SetHelpTitle("aboutPoints", aboutPoints);
        SetHelpTitle("aboutReliability", aboutReliability);
        SetHelpTitle("aboutDiamond", aboutDiamond);
        SetHelpTitle("aboutHeart", aboutHeart);
        SetHelpTitle("aboutMindHeartVoice", aboutMindHeartVoice);
        SetHelpTitle("aboutEvents", aboutEvents);
        SetHelpTitle("aboutGacha", aboutGacha);
        SetHelpTitle("aboutTrade", aboutTrade);

        // The popup starts hidden until ShowHelpCanvas activates it.
        popUpObj.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {

    }

    /// <summary>
    /// Does nothing when the label is not assigned, so a scene may leave out any of the entries.
    /// </summary>
    void SetHelpTitle(string item, Text text)
    {
        if(text != null)
        {
            text.text = GetHelpTitle(item);
        }
    }

    /// <summary>
    /// Loads title and body for the key and removes tab characters from both before display.
    /// </summary>
    public void SetPOPUPHelpText(string item)
    {
        popUpTitleText.text = GetHelpTitle(item).Replace("\t", string.Empty);
        popUpText.text = GetHelpText(item).Replace("\t", string.Empty);
        // Sets the body's height to the height its text prefers at the current width, so the
        // scroll content can later be fitted around the whole body.
        popUpText.rectTransform.sizeDelta = new Vector2(popUpText.rectTransform.sizeDelta.x, popUpText.preferredHeight);
    }

    public void ShowHelpCanvas()
    {
        StartCoroutine(ShowHelpCanvasCoroutine());
    }

    /// <summary>
    /// Shows the popup invisibly for one frame so layout can settle, then fits the content, scrolls
    /// to the top and makes it visible.
    /// </summary>
    IEnumerator ShowHelpCanvasCoroutine()
    {
        // Input is blocked while the popup is still invisible and being laid out.
        eventSystemObj.SetActive(false);
        // Clamped while the content is resized so it cannot overshoot and bounce back; Elastic is
        // restored once the layout is done.
        scrollRect.movementType = ScrollRect.MovementType.Clamped;
        popUpObj.SetActive(true);
        var cg = popUpObj.GetComponent<CanvasGroup>();
        cg.alpha = 0;

        // Waits one frame so the newly active popup is laid out before the content is fitted.
        yield return null;

        content.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        // 1 is the top end of a vertical scroll rect.
        scrollRect.verticalNormalizedPosition = 1.0f;
        cg.alpha = 1;
        scrollRect.movementType = ScrollRect.MovementType.Elastic;
        eventSystemObj.SetActive(true);
    }

    /// <summary>
    /// Maps a key to its faq entry and returns that entry's title in the language SystemTextManager
    /// selects; unknown keys return an empty string.
    /// </summary>
    private string GetHelpTitle(string item)
    {
        switch (item)
        {
            case "whatIsProblemShareHousedHouse":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.whatIsProblemShareHousedHouse);

            case "aboutTheStory":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutTheStory);

            case "aboutMission":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutMission);

            case "aboutMindCheck":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutMindCheck);

            case "aboutStressCheck":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutStressCheck);

            case "aboutPoints":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutPoints);

            case "aboutReliability":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutReliability);

            case "aboutDiamond":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutDiamond);

            case "aboutHeart":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutHeart);

            case "aboutMindHeartVoice":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutMindHeartVoice);

            case "aboutEvents":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutEvents);

            case "aboutGacha":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutGacha);

            case "aboutTrade":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutTrade);

            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Same key set as GetHelpTitle but returns the entry's body text, so a new entry needs a case
    /// in both switches.
    /// </summary>
    private string GetHelpText(string item)
    {
        switch (item)
        {
            case "whatIsProblemShareHousedHouse":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.whatIsProblemShareHousedHouse);

            case "aboutTheStory":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutTheStory);

            case "aboutMission":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutMission);

            case "aboutMindCheck":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutMindCheck);

            case "aboutStressCheck":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutStressCheck);

            case "aboutPoints":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutPoints);

            case "aboutReliability":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutReliability);

            case "aboutDiamond":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutDiamond);

            case "aboutHeart":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutHeart);

            case "aboutMindHeartVoice":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutMindHeartVoice);

            case "aboutEvents":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutEvents);

            case "aboutGacha":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutGacha);

            case "aboutTrade":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.faq.aboutTrade);

            default:
                return string.Empty;
        }
    }
}
