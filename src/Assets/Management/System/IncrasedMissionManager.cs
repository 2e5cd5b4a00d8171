/*
 * Sets three UI texts once in Start from static values on NBPTMainSystem, showing either the
 * before/now affection pair or the regular mission point addition, as type selects.
 */
using UnityEngine;
using UnityEngine.UI;

public class IncrasedMissionManager : MonoBehaviour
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
            // Now minus before fills [num], so before 7 and now 10 puts 3 into the message.
            yourChoice.text = SystemTextManager.TextReplace(yourChoice.text, "[num]", (NBPTMainSystem.nowAffection - NBPTMainSystem.beforeAffection).ToString());
            beforeText.text = NBPTMainSystem.beforeAffection.ToString();
            nowText.text = NBPTMainSystem.nowAffection.ToString();
        }
        else if (type == Type.ReplenishIncreased)
        {
            yourChoice.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.theMissonPointIncreased);
            yourChoice.text = SystemTextManager.TextReplace(yourChoice.text, "[num]", NBPTMainSystem.missionPointAdd.addMissionPoint.ToString());
            // The earlier total is current minus added, so current 40 and added 15 displays 25.
            beforeText.text = (NBPTMainSystem.missionPointAdd.currentMissionPoint - NBPTMainSystem.missionPointAdd.addMissionPoint).ToString();
            nowText.text = NBPTMainSystem.missionPointAdd.currentMissionPoint.ToString();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Passes the given object to Unity's Destroy, which removes it at the end of the frame.
    /// </summary>
    public void DestroyObject(GameObject obj)
    {
        Destroy(obj);
    }

}
