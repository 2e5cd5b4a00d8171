/*
 * Shows the story points the player has against what the chosen next event scenario needs, and
 * offers either a clear button or a gem replenish path. Each frame, the entry in
 * GetEventNextScenarios whose eventScenarioID equals NBPTMainSystem.nextScenarioID is searched
 * again, so both texts and the button choice follow any change to the current story point.
 * ReplenishOrPurchase stores that scenario's requirement in ReplenishManager before opening a
 * popup. NextStory flags the event story and loads the Main scene.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventAffection : MonoBehaviour
{
    public Text requiredValueText;
    public Text currentValueText;
    public Image banner;
    public Button replenishWithGemsButton;
    public Button clearButton;
    public GameObject PurchaseGemsCanvas;
    public GameObject ReplenishCanvas;
    public GameObject IncreasedEventAffection; //好感度増加演出

	public ChangeSceneAsync changeSceneAsync;

    // Use this for initialization
    void Start()
    {
        InitBanner();
		TextUpdate ();
		ButtonUpdate ();
    }

    // Update is called once per frame
    void Update()
    {
        TextUpdate();
        ButtonUpdate();
    }

    void InitBanner()
    {
        banner.sprite = MyAssetBundleManager.GetAssetBundleBANNER(System.IO.Path.GetFileNameWithoutExtension(NBPTMainSystem.GetEventCurrentBannerPath()));
    }

    public void ButtonUpdate()
    {
        // If no entry matches nextScenarioID, neither button is touched, so both keep whatever
        // active state they already had.
        for (int i = 0; i < NBPTMainSystem.GetEventNextScenarios().Length; i++)
        {
            if (NBPTMainSystem.nextScenarioID == NBPTMainSystem.GetEventNextScenarios()[i].eventScenarioID)
            {
                // Equal counts as enough. With 300 required and 300 current, the clear button
                // shows and the gem button hides.
                if (NBPTMainSystem.GetEventNextScenarios()[i].route1RequiredStoryPoint <= NBPTMainSystem.GetEventCurrentStoryPoint())
                {
                    replenishWithGemsButton.gameObject.SetActive(false);
                    clearButton.gameObject.SetActive(true);
                }
                else
                {
                    replenishWithGemsButton.gameObject.SetActive(true);
                    clearButton.gameObject.SetActive(false);
                }
                break;
            }

        }

    }

    public void TextUpdate()
    {
        for (int i = 0; i < NBPTMainSystem.GetEventNextScenarios().Length; i++)
        {
            if (NBPTMainSystem.nextScenarioID == NBPTMainSystem.GetEventNextScenarios()[i].eventScenarioID)
            {
                requiredValueText.text = NBPTMainSystem.GetEventNextScenarios()[i].route1RequiredStoryPoint.Value.ToString();
                break;
            }

        }
        // Written even when no scenario matches; in that case the required text keeps its previous
        // value.
        currentValueText.text = NBPTMainSystem.GetEventCurrentStoryPoint().ToString();
    }

    public void ReplenishOrPurchase()
    {
        for (int i = 0; i < NBPTMainSystem.GetEventNextScenarios().Length; i++)
        {
            if (NBPTMainSystem.nextScenarioID == NBPTMainSystem.GetEventNextScenarios()[i].eventScenarioID)
            {

                // Stores this scenario's requirement in ReplenishManager.limitEventAffection
                // before either popup opens.
                ReplenishManager.limitEventAffection = NBPTMainSystem.GetEventNextScenarios()[i].route1RequiredStoryPoint.Value;
                break;
            }
        }
        // A coin count of zero or below opens the purchase popup instead of the replenish one.
        if (NBPTMainSystem.userStatus.coin <= 0)//ジェムが無い
        {
            PurchaseGemsCanvas.SetActive(true);
        }
        else//ジェムがある
        {
            ReplenishManager.type = ReplenishManager.Type.EventAffrction;
            ReplenishCanvas.SetActive(true);
        }

    }

    public void NextStory()
    {
        NBPTMainSystem.isEventStoryPlay = true;
		// Sets isEventStoryPlay, loads Main and sets ADVManager.returnScene to EventMain.
		// EventMain and EventEndRoute start a story with the same three steps.
		changeSceneAsync.LoadSceneAsync ("Main");
        ADVManager.returnScene = "EventMain";
    }
}
