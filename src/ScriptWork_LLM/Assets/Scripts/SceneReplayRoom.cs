/*
 * Shows a paged replay menu. Awake loads one text list per character page from replaylistpath into
 * filenameList, skipping blank lines and lines that start with ';'. Each line is split on commas:
 * field 0 is the scenario, field 1 the caption, and the fields from 2 on are keys that must all be
 * read for the entry to unlock. Awake, SetScenarioPage, AddScenarioPage and AddCharaPage move
 * charaPage or scenarioPage, then refill the buttons with the same loop at 18 entries per page and
 * set the pageL and pageR arrows. Unlocked buttons call ReplayStart, which writes static
 * ADVManager and Stopover state and loads the Stopover scene.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.Events;

public class SceneReplayRoom : MonoBehaviour
{
    /// <summary>
    /// Taken from AudioManager.Instance in Awake; every handler plays its selection or error sound
    /// through it.
    /// </summary>
    AudioManager audiomanager;
    /// <summary>
    /// Paired by index with buttonTexts. The paging math shows 18 entries per page, and
    /// SetScenarioPage and AddScenarioPage index up to buttons[17].
    /// </summary>
    [SerializeField]
    Button[] buttons;
    [SerializeField]
    Text[] buttonTexts;
    /// <summary>
    /// Holds one object per character page. Its Length, not filenameList.Count, sets where
    /// AddCharaPage wraps, so filenameList needs at least that many lists.
    /// </summary>
    [SerializeField]
    GameObject[] charaPageObject;
    /// <summary>
    /// These arrows are shown only when a lower page exists (scenarioPage &gt; 0) or a higher one
    /// exists (scenarioPage &lt; scenarioPageMax).
    /// </summary>
    [SerializeField]
    GameObject pageL, pageR;
    [SerializeField]
    CommonUI commonUI_show;
    [SerializeField]
    CommonUI commonUI_hide;

    /// <summary>
    /// Resources paths of the replay lists; their order fixes the charaPage index of each list.
    /// </summary>
    public string[] replaylistpath;

    /// <summary>
    /// Index into both filenameList and charaPageObject; it starts at 0.
    /// </summary>
    int charaPage;
    /// <summary>
    /// Zero-based; button i shows entry i + scenarioPage * 18 of the current list.
    /// </summary>
    int scenarioPage;
    /// <summary>
    /// Highest page index, computed as current.Count / 18 in integer division. For example, 40
    /// entries give 2, so pages 0, 1 and 2 exist and page 2 shows entries 36 to 39.
    /// </summary>
    int scenarioPageMax;

    /// <summary>
    /// One list of raw lines per replaylistpath entry, in the same order.
    /// </summary>
    List<List<string>> filenameList = new List<List<string>>();
    

    void Awake()
    {
        audiomanager = AudioManager.Instance;

        foreach (string path in replaylistpath)
        {
            // The path must name a TextAsset under a Resources folder; otherwise textFile is null
            // and reading .text throws.
            var textFile = Resources.Load(path) as TextAsset;
            using (StringReader txtReader = new StringReader(textFile.text))
            {
                List<string> filename = new List<string>();
                for (string line = txtReader.ReadLine(); line != null; line = txtReader.ReadLine())
                {
                    // The length check comes first because Substring(0, 1) throws on an empty
                    // line. A ';' counts only as the very first character, so a ';' line with
                    // leading spaces is kept.
                    if (line.TrimStart().Length == 0) continue;
                    else if (line.Substring(0, 1) == ";") continue;
                    filename.Add(line);
                }
                filenameList.Add(filename);
            }
        }

        // charaPage and scenarioPage are still 0 here, so the first page of the first list is
        // shown; replaylistpath must not be empty.
        List<string> current = filenameList[charaPage];
        for (int i = 0; i < buttons.Length; i++)
        {
            // Slots past the end of the list are disabled and blanked. For example, page 1 of a
            // 20-entry list fills only i = 0 and 1, showing entries 18 and 19.
            if ((i + scenarioPage * 18) >= current.Count)
            {
                buttons[i].interactable = false;
                buttonTexts[i].text = string.Empty;
                continue;
            }
            string[] splits = current[i + scenarioPage * 18].Split(',');
            buttons[i].interactable = true;

            bool trophyFlag = true;
            // Keys run from field 2 up to the first empty field. TryGetValue leaves val at 0 for a
            // missing key, so an entry 's,Caption,k1,k2' unlocks only when both k1 and k2 map to
            // 1.
            for (int j = 2; j < splits.Length; j++)
            {
                if (splits[j] == string.Empty) break;
                int val;
                ADVManager.AlreadyRead_Scenario.TryGetValue(splits[j], out val);
                if (val != 1)
                {
                    trophyFlag = false;
                    break;
                }
            }
            // Clears the listeners added by earlier refills so that a click fires only one action;
            // RemoveAllListeners does not touch listeners set in the Inspector.
            buttons[i].onClick.RemoveAllListeners();
            if (trophyFlag)
            {
                // splits is declared inside the loop, so each lambda keeps its own line. The first
                // key, field 2, is passed to ReplayStart as the label.
                buttons[i].onClick.AddListener(() => ReplayStart(splits[0], splits[2]));
                buttonTexts[i].text = splits[1];
            }
            else
            {
                // Locked entries stay clickable but only play the error sound.
                buttonTexts[i].text = "？？？？？？？？？？？？？";
                buttons[i].onClick.AddListener(()=>PlaySysSE("sysse_error"));
            }
        }

        // Recomputed from the current list on every refill.
        scenarioPageMax = current.Count / 18;

        // pageL and pageR are set from the new page on every refill, so they show which directions
        // stay within 0..scenarioPageMax.
        if (scenarioPage > 0)
        {
            pageL.SetActive(true);
        }
        else
        {
            pageL.SetActive(false);
        }
        if (scenarioPage < scenarioPageMax)
        {
            pageR.SetActive(true);
        }
        else
        {
            pageR.SetActive(false);
        }
    }

    void Start()
    {
    }

    void Update()
    {
        // The shoulder buttons and the R and T keys flip character pages with wrap-around. The
        // axis names must exist in the Input Manager, or GetButtonDown throws.
        if (Input.GetButtonDown("Left Shoulder") || Input.GetKeyDown(KeyCode.R))
        {
            audiomanager.PlaySysSEStart("sysse_select");
            AddCharaPage(-1);
        }
        else if (Input.GetButtonDown("Right Shoulder") || Input.GetKeyDown(KeyCode.T))
        {
            audiomanager.PlaySysSEStart("sysse_select");
            AddCharaPage(1);
        }

    }

    /// <summary>
    /// リプレイリストから指定シナリオへ遷移する
    /// </summary>
    /// <param name="filename">シナリオファイル名</param>
    /// <param name="label">所定のラベルから読み始める場合</param>
    public void ReplayStart(string filename, string label="")
    {
        // Every static field is written before LoadScene, so each one is already set when the
        // Stopover scene loads; isNormalPlay is cleared and initbacklog is set.
        audiomanager.PlaySysSEStart("sysse_ok");
        ADVManager.scenario = filename;
        ADVManager.replayLabel = label;
        ADVManager.isNormalPlay = false;
        ADVManager.initbacklog = true;
        Stopover.nextScene = "Main";
        Stopover.nowloading = true;
        SceneManager.LoadScene("Stopover");
    }
    /// <summary>
    /// Used as the click action of locked entries, with sysse_error.
    /// </summary>
    public void PlaySysSE(string filename)
    {
        audiomanager.PlaySysSEStart(filename);
    }

    public int GetScenarioPage()
    {
        return scenarioPage;
    }
    /// <summary>
    /// 指定シナリオリストへ遷移する
    /// </summary>
    /// <param name="no">リストページ番号</param>
    public void SetScenarioPage(int no)
    {
        // no is an absolute page and is not range-checked. The focus switch below tests its sign,
        // the same test AddScenarioPage applies to its step.
        audiomanager.PlaySysSEStart("sysse_select");
        scenarioPage = no;

        // A selected object is required; if currentSelectedGameObject is null, reading .name
        // throws. On a negative value, bt01 to bt09 move focus to buttons[NN + 8]; on a positive
        // value, bt10 to bt18 move it to buttons[NN - 10]. For example, bt03 goes to buttons[11]
        // and bt12 to buttons[2]; any other name leaves the focus where it is.
        switch (EventSystem.current.currentSelectedGameObject.name)
        {
            case "bt01":
                if (no < 0) EventSystem.current.SetSelectedGameObject(buttons[9].gameObject);
                break;
            case "bt02":
                if (no < 0) EventSystem.current.SetSelectedGameObject(buttons[10].gameObject);
                break;
            case "bt03":
                if (no < 0) EventSystem.current.SetSelectedGameObject(buttons[11].gameObject);
                break;
            case "bt04":
                if (no < 0) EventSystem.current.SetSelectedGameObject(buttons[12].gameObject);
                break;
            case "bt05":
                if (no < 0) EventSystem.current.SetSelectedGameObject(buttons[13].gameObject);
                break;
            case "bt06":
                if (no < 0) EventSystem.current.SetSelectedGameObject(buttons[14].gameObject);
                break;
            case "bt07":
                if (no < 0) EventSystem.current.SetSelectedGameObject(buttons[15].gameObject);
                break;
            case "bt08":
                if (no < 0) EventSystem.current.SetSelectedGameObject(buttons[16].gameObject);
                break;
            case "bt09":
                if (no < 0) EventSystem.current.SetSelectedGameObject(buttons[17].gameObject);
                break;
            case "bt10":
                if (no > 0) EventSystem.current.SetSelectedGameObject(buttons[0].gameObject);
                break;
            case "bt11":
                if (no > 0) EventSystem.current.SetSelectedGameObject(buttons[1].gameObject);
                break;
            case "bt12":
                if (no > 0) EventSystem.current.SetSelectedGameObject(buttons[2].gameObject);
                break;
            case "bt13":
                if (no > 0) EventSystem.current.SetSelectedGameObject(buttons[3].gameObject);
                break;
            case "bt14":
                if (no > 0) EventSystem.current.SetSelectedGameObject(buttons[4].gameObject);
                break;
            case "bt15":
                if (no > 0) EventSystem.current.SetSelectedGameObject(buttons[5].gameObject);
                break;
            case "bt16":
                if (no > 0) EventSystem.current.SetSelectedGameObject(buttons[6].gameObject);
                break;
            case "bt17":
                if (no > 0) EventSystem.current.SetSelectedGameObject(buttons[7].gameObject);
                break;
            case "bt18":
                if (no > 0) EventSystem.current.SetSelectedGameObject(buttons[8].gameObject);
                break;
        }

        // Same refill as in Awake, now run for the chosen page.
        List<string> current = filenameList[charaPage];
        for (int i = 0; i < buttons.Length; i++)
        {
            if ((i + scenarioPage * 18) >= current.Count)
            {
                buttons[i].interactable = false;
                buttonTexts[i].text = string.Empty;
                continue;
            }
            string[] splits = current[i + scenarioPage * 18].Split(',');
            buttons[i].interactable = true;

            bool trophyFlag = true;
            for (int j = 2; j < splits.Length; j++)
            {
                if (splits[j] == string.Empty) break;
                int val;
                ADVManager.AlreadyRead_Scenario.TryGetValue(splits[j], out val);
                if (val != 1)
                {
                    trophyFlag = false;
                    break;
                }
            }
            buttons[i].onClick.RemoveAllListeners();
            if (trophyFlag)
            {
                buttons[i].onClick.AddListener(() => ReplayStart(splits[0], splits[2]));
                buttonTexts[i].text = splits[1];
            }
            else
            {
                buttonTexts[i].text = "？？？？？？？？？？？？？";
                buttons[i].onClick.AddListener(()=>PlaySysSE("sysse_error"));
            }
        }

        scenarioPageMax = current.Count / 18;

        if (scenarioPage>0)
        {
            pageL.SetActive(true);
        }
        else
        {
            pageL.SetActive(false);
        }
        if (scenarioPage < scenarioPageMax)
        {
            pageR.SetActive(true);
        }
        else
        {
            pageR.SetActive(false);
        }
    }

    /// <summary>
    /// シナリオリストのページを1ページずつ変更させる
    /// </summary>
    /// <param name="add">ページ進行方向</param>
    public void AddScenarioPage(int add)
    {
        audiomanager.PlaySysSEStart("sysse_select");
        // There is no bounds check here; the refill below turns on pageL and pageR only for steps
        // that stay within 0..scenarioPageMax.
        scenarioPage += add;

        // Same focus mapping as in SetScenarioPage, driven by the sign of add.
        switch (EventSystem.current.currentSelectedGameObject.name)
        {
            case "bt01":
                if (add < 0) EventSystem.current.SetSelectedGameObject(buttons[9].gameObject);
                break;
            case "bt02":
                if (add < 0) EventSystem.current.SetSelectedGameObject(buttons[10].gameObject);
                break;
            case "bt03":
                if (add < 0) EventSystem.current.SetSelectedGameObject(buttons[11].gameObject);
                break;
            case "bt04":
                if (add < 0) EventSystem.current.SetSelectedGameObject(buttons[12].gameObject);
                break;
            case "bt05":
                if (add < 0) EventSystem.current.SetSelectedGameObject(buttons[13].gameObject);
                break;
            case "bt06":
                if (add < 0) EventSystem.current.SetSelectedGameObject(buttons[14].gameObject);
                break;
            case "bt07":
                if (add < 0) EventSystem.current.SetSelectedGameObject(buttons[15].gameObject);
                break;
            case "bt08":
                if (add < 0) EventSystem.current.SetSelectedGameObject(buttons[16].gameObject);
                break;
            case "bt09":
                if (add < 0) EventSystem.current.SetSelectedGameObject(buttons[17].gameObject);
                break;
            case "bt10":
                if (add > 0) EventSystem.current.SetSelectedGameObject(buttons[0].gameObject);
                break;
            case "bt11":
                if (add > 0) EventSystem.current.SetSelectedGameObject(buttons[1].gameObject);
                break;
            case "bt12":
                if (add > 0) EventSystem.current.SetSelectedGameObject(buttons[2].gameObject);
                break;
            case "bt13":
                if (add > 0) EventSystem.current.SetSelectedGameObject(buttons[3].gameObject);
                break;
            case "bt14":
                if (add > 0) EventSystem.current.SetSelectedGameObject(buttons[4].gameObject);
                break;
            case "bt15":
                if (add > 0) EventSystem.current.SetSelectedGameObject(buttons[5].gameObject);
                break;
            case "bt16":
                if (add > 0) EventSystem.current.SetSelectedGameObject(buttons[6].gameObject);
                break;
            case "bt17":
                if (add > 0) EventSystem.current.SetSelectedGameObject(buttons[7].gameObject);
                break;
            case "bt18":
                if (add > 0) EventSystem.current.SetSelectedGameObject(buttons[8].gameObject);
                break;
        }

        List<string> current = filenameList[charaPage];
        for (int i = 0; i < buttons.Length; i++)
        {
            if ((i + scenarioPage * 18) >= current.Count)
            {
                buttons[i].interactable = false;
                buttonTexts[i].text = string.Empty;
                continue;
            }
            string[] splits = current[i + scenarioPage * 18].Split(',');
            buttons[i].interactable = true;

            bool trophyFlag = true;
            for (int j = 2; j < splits.Length; j++)
            {
                if (splits[j] == string.Empty) break;
                int val;
                ADVManager.AlreadyRead_Scenario.TryGetValue(splits[j], out val);
                if (val != 1)
                {
                    trophyFlag = false;
                    break;
                }
            }
            buttons[i].onClick.RemoveAllListeners();
            if (trophyFlag)
            {
                buttons[i].onClick.AddListener(() => ReplayStart(splits[0], splits[2]));
                buttonTexts[i].text = splits[1];
            }
            else
            {
                buttonTexts[i].text = "？？？？？？？？？？？？？";
                buttons[i].onClick.AddListener(()=>PlaySysSE("sysse_error"));
            }
        }

        scenarioPageMax = current.Count / 18;

        if (scenarioPage > 0)
        {
            pageL.SetActive(true);
        }
        else
        {
            pageL.SetActive(false);
        }
        if (scenarioPage < scenarioPageMax)
        {
            pageR.SetActive(true);
        }
        else
        {
            pageR.SetActive(false);
        }
    }

    /// <summary>
    /// キャラクターページ進行処理
    /// </summary>
    /// <param name="add">ページ進行方向</param>
    public void AddCharaPage(int add)
    {
        // prev is kept so that the old page object can be hidden after the refill.
        int prev = charaPage;

        charaPage += add;
        // Wraps at both ends: with 6 page objects, 5 + 1 gives 0 and 0 - 1 gives 5.
        if (charaPage < 0)
        {
            charaPage = charaPageObject.Length - 1;
        }
        else if (charaPage >= charaPageObject.Length)
        {
            charaPage = 0;
        }
        // A newly chosen character always starts on its first scenario page.
        scenarioPage = 0;

        List<string> current = filenameList[charaPage];
        for (int i = 0; i < buttons.Length; i++)
        {
            // リスト範囲外ならインタラクトせずテキスト無し
            if ((i + scenarioPage * 18) >= current.Count)
            {
                buttons[i].interactable = false;
                buttonTexts[i].text = string.Empty;
                continue;
            }
            string[] splits = current[i + scenarioPage * 18].Split(',');
            buttons[i].interactable = true;

            bool trophyFlag = true;
            for (int j = 2; j < splits.Length; j++)
            {
                if (splits[j] == string.Empty) break;
                int val;
                ADVManager.AlreadyRead_Scenario.TryGetValue(splits[j], out val);
                if (val != 1)
                {
                    trophyFlag = false;
                    break;
                }
            }
            buttons[i].onClick.RemoveAllListeners();
            if (trophyFlag)
            {
                buttons[i].onClick.AddListener(() => ReplayStart(splits[0], splits[2]));
                buttonTexts[i].text = splits[1];
            }
            else
            {
                buttonTexts[i].text = "？？？？？？？？？？？？？";
                buttons[i].onClick.AddListener(()=>PlaySysSE("sysse_error"));
            }
        }

        scenarioPageMax = current.Count / 18;

        if (scenarioPage > 0)
        {
            pageL.SetActive(true);
        }
        else   
        {
            pageL.SetActive(false);
        }
        if (scenarioPage < scenarioPageMax)
        {
            pageR.SetActive(true);
        }
        else
        {
            pageR.SetActive(false);
        }

        // Hides before it shows: with only one page object, prev equals charaPage, and this order
        // leaves that object active.
        charaPageObject[prev].SetActive(false);
        charaPageObject[charaPage].SetActive(true);
    }

    /// <summary>
    /// Returns the highest page index set by the last refill.
    /// </summary>
    public int GetScenarioPageMax()
    {
        return scenarioPageMax;
    }
    /// <summary>
    /// Returns the list held in filenameList itself, so changes made to it affect later refills.
    /// </summary>
    public List<string> GetFileList()
    {
        return filenameList[charaPage];
    }

    /// <summary>
    /// トロフィー獲得状況を確認する
    /// </summary>
    void CheckTrophy()
    {
        // Runs the unlock test over every entry of every list and stops at the first entry with an
        // unread key. It then repeats the test for filenameList[5] alone. Both results lead to if
        // blocks that contain no statements.
        bool trophyFlag = true;
        foreach(List<string> list in filenameList)
        {
            foreach(string line in list)
            {
                string[] splits = line.Split(',');
                for (int i = 2; i < splits.Length; i++)
                {
                    if (splits[i] == string.Empty) break;
                    int val;
                    ADVManager.AlreadyRead_Scenario.TryGetValue(splits[i], out val);
                    if (val != 1)
                    {
                        trophyFlag = false;
                        break;
                    }
                }
                if (!trophyFlag) break;
            }
            if (!trophyFlag) break;
        }

        // xリプレイルームトロフィー獲得処理x⇒廃止
        if (trophyFlag)
        {
        }

        trophyFlag = true;
        // This is the sixth list; it throws ArgumentOutOfRangeException when replaylistpath has
        // fewer than six paths.
        foreach (string line in filenameList[5])
        {
            string[] splits = line.Split(',');
            for (int i = 2; i < splits.Length; i++)
            {
                if (splits[i] == string.Empty) break;
                int val;
                ADVManager.AlreadyRead_Scenario.TryGetValue(splits[i], out val);
                if (val != 1)
                {
                    trophyFlag = false;
                    break;
                }
            }
            if (!trophyFlag) break;
        }

        if (trophyFlag)
        {
        }
    }

}
