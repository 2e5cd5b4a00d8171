/*
 * Shows an increase in three UI texts, filled once in Start from static values on NBPTMainSystem:
 * the before/now affection pair, or the event story point addition, depending on type.
 */
using UnityEngine;
using UnityEngine.UI;

public class IncrasedEventAffectionManager : MonoBehaviour
{
    /// <summary>
    /// 上昇率選択/上昇率補填
    /// </summary>
    public enum Type { ChoiceIncreased, ReplenishIncreased }

    public Text beforeText;
    public Text nowText;
    public Text yourChoice;

    public Type type;

    private void Awake()
    {
    }

    // Start is called before the first frame update
    void Start()
    {
        if (type == Type.ChoiceIncreased)
        {
            yourChoice.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.yourChoiceIncreased);
            // The localized template's [num] becomes the gain, so before 30 and now 45 gives 15.
            yourChoice.text = SystemTextManager.TextReplace(yourChoice.text, "[num]", (NBPTMainSystem.nowAffection - NBPTMainSystem.beforeAffection).ToString());
            beforeText.text = NBPTMainSystem.beforeAffection.ToString();
            nowText.text = NBPTMainSystem.nowAffection.ToString();
        }
        else if (type == Type.ReplenishIncreased)
        {
            yourChoice.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.theAffectionIncreased);
            yourChoice.text = SystemTextManager.TextReplace(yourChoice.text, "[num]", NBPTMainSystem.eventStoryPointAdd.addStoryPoint.ToString());
            // The earlier value is derived as current minus added, so current 50 and added 10
            // shows 40.
            beforeText.text = (NBPTMainSystem.eventStoryPointAdd.currentStoryPoint - NBPTMainSystem.eventStoryPointAdd.addStoryPoint).ToString();
            nowText.text = NBPTMainSystem.eventStoryPointAdd.currentStoryPoint.ToString();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Exposes Unity's Destroy with the target as a parameter; Unity removes the object at the end
    /// of the frame, not at once.
    /// </summary>
    public void DestroyObject(GameObject obj)
    {
        Destroy(obj);
    }

}
