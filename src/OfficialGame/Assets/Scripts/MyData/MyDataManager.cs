/*
 * Fills the my-data screen once in Awake with the user's name, ID and birthday, then one progress
 * text per character. Each character text first gets a default with an empty story and a trust of
 * 0. For every scenario in the story status, it looks for mydata entries whose charaID matches a
 * character at index 1 or above and whose storyID matches. A match is written through SetText into
 * charaTexts[k - 1], so character 1 fills the first text.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyDataManager : MonoBehaviour {

    public Text userNameText;       // ユーザー名
    public Text idText;             // ユーザーID
    public Text birthDayText;       // 生年月日

    public Text[] charaTexts;

	// Use this for initialization
	void Awake ()
    {
        userNameText.text = NBPTMainSystem.userStatus.lastName + " " + NBPTMainSystem.userStatus.firstName;
        // userID is a nullable value, so .Value needs it to be set.
        idText.text = NBPTMainSystem.userStatus.userID.Value.ToString();
        if (NBPTMainSystem.userStatus.birthday != null)
        {
            birthDayText.text = NBPTMainSystem.userStatus.birthday;
        }
        else
        {
            birthDayText.text = "未登録";
        }

        // キャラクターのやり込み率初期化
        for (int i = 0; i < charaTexts.Length; ++i)
        {
            // Defaults are written first, so characters without a matching story still show a
            // trust of 0.
            string text = string.Empty;

            text += "ストーリー：";
            text += "\n信頼度：0";

            charaTexts[i].text = text;
        }

        for (int i = 0; i < NBPTMainSystem.storyStatus.scenarioData.Length; ++i)
        {
            NBPTMainSystem.StoryStatusScenarioData scenarioData = NBPTMainSystem.storyStatus.scenarioData[i];

            NBPTMainSystem.MyData mydata = null;

            // シナリオが格納されているmydataを探す
            for (int j = 0; j < NBPTMainSystem.mydata.Length; ++j)
            {
                Debug.Log("NBPTMainSystem.mydata[j].charaID : " + NBPTMainSystem.mydata[j].charaID);

                // Character 0 is skipped by starting k at 1. The break leaves only this inner
                // loop, so later mydata entries are still checked, and a second match for the same
                // story overwrites the text with that entry.
                for (int k = 1; k < NBPTMainSystem.characterGet.characters.Length; ++k)
                {
                    if (NBPTMainSystem.mydata[j].charaID == NBPTMainSystem.characterGet.characters[k].characterID)
                    {
                        mydata = NBPTMainSystem.mydata[j];

                        // 同じストーリーだったら終了
                        if (scenarioData.storyID == mydata.storyID)
                        {
                            SetText(charaTexts[k - 1], scenarioData, mydata);
                            
                            break;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// テキスト代入
    /// </summary>
    /// <param name="targetText">Target text.</param>
    /// <param name="scenarioData">Scenario data.</param>
    /// <param name="mydata">Mydata.</param>
    void SetText(Text targetText, NBPTMainSystem.StoryStatusScenarioData scenarioData, NBPTMainSystem.MyData mydata)
    {
        string text = string.Empty;

        // 全stageから既読数を取得
        int readCount = 0;
        int maxReadCount = 0;
        // Counts the read scenarios and all scenarios across every stage; for example, 3 read out
        // of 12 gives a rate of 25. With no scenarios at all, the float division is 0 / 0, which
        // gives NaN.
        for (int i = 0; i < scenarioData.stages.Length; ++i)
        {
            for (int j = 0; j < scenarioData.stages[i].scenarios.Length; ++j)
            {
                if (scenarioData.stages[i].scenarios[j].read)
                {
                    ++readCount;
                }

                ++maxReadCount;
            }
        }

        // やり込み率計算
        float rate = ((float)readCount / (float)maxReadCount) * 100f;

        text += "ストーリー：" + mydata.scenario;
        text += "\n信頼度：" + mydata.affection;

        targetText.text = text;
    }
	
	void Start ()
    {
        
	}

    void Update()
    {
        
    }
}
