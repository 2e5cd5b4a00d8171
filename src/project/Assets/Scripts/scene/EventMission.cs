/*
 * Runs an event mission screen that compares the current event mission points with the requirement
 * of the scenario whose ID matches NBPTMainSystem.nextScenarioID. Start and then every Update
 * rewrite both point texts and choose which buttons to show by scanning the event's next
 * scenarios. When the requirement is met, only the clear button is shown; otherwise the replenish
 * and check buttons are shown. Replenish opens the gem purchase canvas or the replenish canvas,
 * and ReplenishEnd sets a flag that the next Update uses to hide the replenish canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventMission : MonoBehaviour
{
    public Text requiredValueText;

    public Text currentValueText;

    public Button replenishWithGemsButton;

    public Button checkButton;

    public Button clearButton;

    public GameObject PurchaseGemsCanvas;

    public GameObject ReplenishCanvas;

    public GameObject IncreasedEventMission;

    public ChangeSceneAsync changeSceneAsync;

    public Image banner;


    /// <summary>
    /// Set by ReplenishEnd and cleared in Update right after the replenish canvas is hidden.
    /// </summary>
    private bool isReplenishEnd;

    //*****************************************************************
    void Start()
    {
        InitBanner();
        TextUpdate();
        ButtonUpdate();
    }

    //*****************************************************************
    void Update()
    {
        TextUpdate();
        ButtonUpdate();

        if (isReplenishEnd)
        {
            ReplenishCanvas.SetActive(false);
            isReplenishEnd = false;
        }
    }

    private void InitBanner()
    {
        // The lookup key is the file name without folder or extension, so "dir/banner01.png"
        // becomes "banner01".
        banner.sprite = MyAssetBundleManager.GetAssetBundleBANNER(System.IO.Path.GetFileNameWithoutExtension(NBPTMainSystem.GetEventCurrentBannerPath()));
    }
    //*****************************************************************
    public void ButtonUpdate()
    {
        var nextScenarios = NBPTMainSystem.GetEventNextScenarios();
        for (int i = 0; i < nextScenarios.Length; i++)
        {
            if (NBPTMainSystem.nextScenarioID == nextScenarios[i].eventScenarioID)
            {
                // The requirement counts as met when the points are equal or higher, so a
                // requirement of 100 with 100 current points shows the clear button. If no
                // scenario ID matches, the buttons keep their last state.
                if (nextScenarios[i].route1RequiredMissionPoint <= NBPTMainSystem.GetEventCurrentMissionPoint())
                {
                    replenishWithGemsButton.gameObject.SetActive(false);
                    checkButton.gameObject.SetActive(false);
                    clearButton.gameObject.SetActive(true);
                }
                else
                {
                    replenishWithGemsButton.gameObject.SetActive(true);
                    checkButton.gameObject.SetActive(true);
                    clearButton.gameObject.SetActive(false);
                }

                break;
            }
        }
    }

    //*****************************************************************
    public void TextUpdate()
    {
        var nextScenarios = NBPTMainSystem.GetEventNextScenarios();
        for (int i = 0; i < nextScenarios.Length; i++)
        {
            if (NBPTMainSystem.nextScenarioID == nextScenarios[i].eventScenarioID)
            {
                requiredValueText.text = nextScenarios[i].route1RequiredMissionPoint.Value.ToString();
                break;
            }
        }

        // Updated even when no scenario matches, in which case the required text keeps its
        // previous value.
        currentValueText.text = NBPTMainSystem.GetEventCurrentMissionPoint().ToString();
    }

    //*****************************************************************
    public void GoCheck()
    {
        changeSceneAsync.LoadSceneAsync("MiniGame");
    }

    //*****************************************************************
    public void NextStory()
    {
        NBPTMainSystem.isEventStoryPlay = true;
        changeSceneAsync.LoadSceneAsync("Main");
        ADVManager.returnScene = "EventMain";
    }



    //*****************************************************************
    public void Replenish()
    {
        // A balance of zero or below goes to the purchase screen instead of the replenish dialog.
        if (NBPTMainSystem.userStatus.coin <= 0)
        {
            PurchaseGemsCanvas.SetActive(true);
            return;
        }

        // The type is set before the canvas is activated, so it is already in place when the
        // canvas's scripts run.
        ReplenishManager.type = ReplenishManager.Type.EventMission;
        ReplenishCanvas.SetActive(true);
    }

    //*****************************************************************
    public void ReplenishEnd()
    {
        isReplenishEnd = true;
    }
}
