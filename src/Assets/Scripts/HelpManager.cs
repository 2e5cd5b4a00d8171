/*
 * Fills the help screen's item titles and popup texts from localized system text keyed by item
 * name. Awake writes each title Text through SetHelpTitle and hides both popups. SetPOPUPHelpText
 * loads one item's title and body into the popup, and ShowHelpCanvas opens it, blocking input for
 * a frame while the layout settles. ShowToiawase opens the separate contact popup scrolled to the
 * top.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class HelpManager : MonoBehaviour {
    public Text story;
    public Text storyGauge;
    public Text affection;
    public Text gem;
    public Text useOfMaterials;
    public Text dataTransfer;
    public Text compatibleTerminal;
    public Text inquire;
    public Text privacyPolicy;
    public Text termsOfService;
    public Text notationBasedOnFundSettlementLaw;
    public Text displayBasedOnSpecifiedCommercialTransactionsLaw;
    public Text credit;

    public Text popUpTitleText;
    public Text popUpText;
    public GameObject popUpObj;

    public ScrollRect helpCanvasScrollRect;
    public GameObject helpCanvasContent;

    public GameObject popUpObj_toiawase;
    public ScrollRect toiawaseScrollRect;
    public ContentSizeFitter toiawaseContentSizeFitter;

    // Use this for initialization
    void Awake() {
        // Each key must match a case in GetHelpTitle and GetHelpText; an unknown key yields an
        // empty string. Text fields left unassigned are skipped.
        SetHelpTitle("story", story);
        SetHelpTitle("storyGauge", storyGauge);
        SetHelpTitle("affection", affection);
        SetHelpTitle("gem", gem);
        SetHelpTitle("useOfMaterials", useOfMaterials);
        SetHelpTitle("dataTransfer", dataTransfer);
        SetHelpTitle("compatibleTerminal", compatibleTerminal);
        SetHelpTitle("inquire", inquire);
        SetHelpTitle("privacyPolicy", privacyPolicy);
        SetHelpTitle("termsOfService", termsOfService);
        SetHelpTitle("notationBasedOnFundSettlementLaw", notationBasedOnFundSettlementLaw);
        SetHelpTitle("displayBasedOnSpecifiedCommercialTransactionsLaw", displayBasedOnSpecifiedCommercialTransactionsLaw);
        SetHelpTitle("credit", credit);

        // The contact content is laid out and scrolled to the top here and again in ShowToiawase,
        // so it opens at its start each time.
        toiawaseContentSizeFitter.SetLayoutVertical();
        toiawaseScrollRect.verticalNormalizedPosition = 1f;

        // Both popups start hidden. SetPOPUPHelpText fills the help popup without showing it;
        // ShowHelpCanvas shows it.
        popUpObj_toiawase.SetActive(false);
        popUpObj.SetActive(false);
    }

    void Start() {
    }

    /// <summary>
    /// Lays out the contact content again in case it changed since Awake, then shows the popup
    /// scrolled to the top.
    /// </summary>
    public void ShowToiawase() {
        toiawaseContentSizeFitter.SetLayoutVertical();
        toiawaseScrollRect.verticalNormalizedPosition = 1f;
        popUpObj_toiawase.SetActive(true);
    }

    private void SetHelpTitle(string item, Text text) {
        if(text!=null) {
            text.text = GetHelpTitle(item);
        }
    }

    public void SetPOPUPHelpText(string item) {
        // Title and body come from the same help entry, read with the title and text getters, with
        // tab characters stripped.
        popUpTitleText.text = GetHelpTitle(item).Replace("\t",string.Empty);
        popUpText.text = GetHelpText(item).Replace("\t", string.Empty);
        // Height is set to the text's preferred height so the help canvas's ContentSizeFitter can
        // size the scroll content to the whole body.
        popUpText.rectTransform.sizeDelta = new Vector2(popUpText.rectTransform.sizeDelta.x, popUpText.preferredHeight);
    }

    /// <summary>
    /// Runs as a coroutine because the layout step has to wait a frame.
    /// </summary>
    public void ShowHelpCanvas() {
        StartCoroutine(ShowHelpCanvasCoroutine());
    }

    IEnumerator ShowHelpCanvasCoroutine() {
        // Input stays off from here until the end of the coroutine, so taps cannot reach the popup
        // while it is still being laid out.
        NBPTMainSystem.eventSystemObj.SetActive(false);
        // The ScrollRect stays Clamped while its content is resized and repositioned, and is set
        // back to Elastic afterwards.
        helpCanvasScrollRect.movementType = ScrollRect.MovementType.Clamped;

        popUpObj.SetActive(true);
        // popUpObj needs a CanvasGroup; otherwise cg is null here.
        CanvasGroup cg= popUpObj.GetComponent<CanvasGroup>();
        // The popup is active but transparent for one frame. The yield lets the just-activated
        // content take its layout before the fitter recomputes and the scroll moves to the top,
        // and only then is the popup made visible.
        cg.alpha = 0f;
        yield return null;
        helpCanvasContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        helpCanvasScrollRect.verticalNormalizedPosition = 1f;
        cg.alpha = 1f;

        helpCanvasScrollRect.movementType = ScrollRect.MovementType.Elastic;
        NBPTMainSystem.eventSystemObj.SetActive(true);

    }

    /// <summary>
    /// Maps an item key to its localized title. An unknown key gives an empty string, which
    /// SetHelpTitle then writes as a blank title.
    /// </summary>
    private string GetHelpTitle(string item) {
        switch (item) {
            case "story":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.story);
            case "storyGauge":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.storyGauge);
            case "affection":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.affection);
            case "gem":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.gem);
            case "useOfMaterials":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.useOfMaterials);
            case "dataTransfer":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.dataTransfer);
            case "compatibleTerminal":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.compatibleTerminal);
            case "inquire":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.inquire);
            case "privacyPolicy":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.privacyPolicy);
            case "termsOfService":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.termsOfService);
            case "notationBasedOnFundSettlementLaw":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.notationBasedOnFundSettlementLaw);
            case "displayBasedOnSpecifiedCommercialTransactionsLaw":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.displayBasedOnSpecifiedCommercialTransactionsLaw);
            case "credit":
                return SystemTextManager.GetSystemTitleAutoLanguageSelect(SystemTextManager.systemTextJson.help.credit);
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Uses the same keys as GetHelpTitle but returns the body text of each entry.
    /// </summary>
    private string GetHelpText(string item) {
        switch (item) {
            case "story":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.story);
            case "storyGauge":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.storyGauge);
            case "affection":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.affection);
            case "gem":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.gem);
            case "useOfMaterials":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.useOfMaterials);
            case "dataTransfer":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.dataTransfer);
            case "compatibleTerminal":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.compatibleTerminal);
            case "inquire":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.inquire);
            case "privacyPolicy":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.privacyPolicy);
            case "termsOfService":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.termsOfService);
            case "notationBasedOnFundSettlementLaw":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.notationBasedOnFundSettlementLaw);
            case "displayBasedOnSpecifiedCommercialTransactionsLaw":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.displayBasedOnSpecifiedCommercialTransactionsLaw);
            case "credit":
                return SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.help.credit);
            default:
                return string.Empty;
        }
    }
}
