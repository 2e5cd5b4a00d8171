/*
 * Builds a scrollable list of voice entries for the character picked by the tab bar, and plays an
 * entry when its button is pressed. Start and Update rebuild the list through InitVoiceList
 * whenever the tab number changes. TabIconUpdate and PlayVoice both read and write the shared
 * voice data in NBPTMainSystem.albumVoiceGet. Each button runs PlayVoice, which first reports an
 * unlistened voice to the server, marks it listened, refreshes the tab badges and then plays the
 * audio. Both InitVoiceList and PlayVoice finish by turning NBPTMainSystem.eventSystemObj back on.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class VoiceAlbum : MonoBehaviour
{
    public bool debug;
    public TabManager TAB1;
    public ScrollRect scrollRect;
    public GameObject content;

    public GameObject voice_frame_prefab;
    public GameObject voice_frame_unhave_prefab;
    public Text commingSoonText;

    /// <summary>
    /// Last tab number the list was built for. Update compares it with TAB1.tabNo to spot a tab
    /// change.
    /// </summary>
    private int tab1No = 0;
    private AudioManager audioManager;
    private List<NBPTMainSystem.AlbumVoiceData> voiceDataList = new List<NBPTMainSystem.AlbumVoiceData>();

    // Use this for initialization
    void Start()
    {
        audioManager = AudioManager.Instance;

        tab1No = TAB1.tabNo;
        TabIconUpdate();

        InitVoiceList();
    }

    // Update is called once per frame
    void Update()
    {
        if (TAB1.tabNo != tab1No)
        {
            tab1No = TAB1.tabNo;

            InitVoiceList();
        }

        // Tabs 3 and 5 show the fixed notice text, and every other tab clears it. This runs every
        // frame.
        if (TAB1.tabNo == 3 || TAB1.tabNo == 5)
        {
            commingSoonText.text = "メインストーリー配信開始までお待ちください";
        }
        else
        {
            commingSoonText.text = string.Empty;
        }
    }

    public void TabIconUpdate()
    {
        // All badges are cleared first, so only tabs that still have owned, unlistened voices end
        // up lit.
        for (int j = 0; j < TAB1.tabList.Count; j++)
        {
            TAB1.tabList[j].Icon.SetActive(false);
        }

        for (int i = 0; i < NBPTMainSystem.albumVoiceGet.voices.Length; i++)
        {
            NBPTMainSystem.AlbumVoiceData voiceData = NBPTMainSystem.albumVoiceGet.voices[i];

            for (int j = 0; j < TAB1.tabList.Count; j++)
            {
                // Tab j maps to characters[j+1], one index higher. For example, tab 0 checks
                // characters[1], so the character list needs at least tabList.Count + 1 entries.
                if (voiceData.charaID == NBPTMainSystem.characterGet.characters[j+1].characterID && voiceData.have && voiceData.listened == false)
                {
                    TAB1.tabList[j].Icon.SetActive(true);
                }
            }
        }
    }

    public void InitVoiceList()
    {
        // Input is turned off while old buttons are destroyed and new ones are built. The last
        // line of this method turns it back on.
        NBPTMainSystem.eventSystemObj.SetActive(false);

        // 全ての子供を取得する
        List<GameObject> go = GetAllChildren.GetAll(content);
        foreach (var o in go)
        {
            Destroy(o);
        }

        for (int i = 0; i < NBPTMainSystem.albumVoiceGet.voices.Length; i++)
        {
            NBPTMainSystem.AlbumVoiceData voiceData = NBPTMainSystem.albumVoiceGet.voices[i];

            // Uses the same tab-to-character offset of one as TabIconUpdate.
            if (voiceData.charaID == NBPTMainSystem.characterGet.characters[tab1No + 1].characterID)
            {
                voiceDataList.Add(voiceData);

                GameObject _instance = null;
                if (voiceData.have)
                {
                    _instance = Instantiate(voice_frame_prefab, new Vector3(0f, 0f, 0f), transform.rotation);
                }
                else
                {
                    _instance = Instantiate(voice_frame_unhave_prefab, new Vector3(0f, 0f, 0f), transform.rotation);
                }
                _instance.transform.SetParent(content.transform, false);
                _instance.transform.Find("Button/Text").GetComponent<Text>().text = voiceData.description;
                Button btn = _instance.transform.Find("Button").GetComponent<Button>();

                GameObject icon = _instance.transform.Find("Button/Icon").gameObject;
                // The unlistened icon shows only when the voice is owned. The next lines hide it
                // for voices that are not owned.
                icon.SetActive(!voiceData.listened);//まだ聴いていないボイスはアイコンをTrueに

                if (!voiceData.have)
                    icon.SetActive(false);//ボイスを持っていなければアイコンを出さない

                //ボイスボタンを押した時のイベント
                btn.onClick.AddListener(delegate ()
                {
                    // The lambda captures this iteration's voiceData and icon, so each button acts
                    // on its own entry.
                    StartCoroutine(PlayVoice(voiceData, icon));
                });

                _instance.SetActive(true);
            }
        }

        // コンテンツの高さを子要素に合わせる
        content.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        // A value of 1 scrolls the list back to the top after each rebuild.
        scrollRect.verticalNormalizedPosition = 1f;

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    private IEnumerator PlayVoice(NBPTMainSystem.AlbumVoiceData voiceData, GameObject newIcon)
    {
        if (voiceData.have)
        {
            if (voiceData.listened == false)
            {
                WWWForm form = new WWWForm();
                IEnumerator coroutine = null;

                form.AddField("voiceID", voiceData.voiceID);
                // Sends the text after the first underscore of the language setting, so "xx_YY"
                // sends "YY".
                form.AddField("lang", Config.GetLanguage().Split('_')[1]);

                coroutine = MyWebRequest.Post("user/albumvoice/listen", MyWebRequest.ErrorDialogType.YESNO, form);
                yield return StartCoroutine(coroutine);
                // The request coroutine's last yielded value is its success flag. On failure,
                // input is turned back on and nothing is marked or played.
                if ((bool)coroutine.Current == false)
                {
                    NBPTMainSystem.eventSystemObj.SetActive(true);
                    yield break;
                }

                for (int i = 0; i < NBPTMainSystem.albumVoiceGet.voices.Length; i++)
                {
                    // Updates the shared array by voiceID, so TabIconUpdate and later rebuilds see
                    // the voice as listened.
                    if (NBPTMainSystem.albumVoiceGet.voices[i].voiceID == voiceData.voiceID)
                    {
                        NBPTMainSystem.albumVoiceGet.voices[i].listened = true;
                    }
                }
            }

            newIcon.SetActive(false);

            TabIconUpdate();
            // Passes the file name without folder or extension, so "voice/a01.ogg" becomes "a01".
            yield return audioManager.PlayVoice(System.IO.Path.GetFileNameWithoutExtension(voiceData.voiceFile));
        }
        else
        {
            //アンロック条件を満たしていません
            audioManager.PlaySysSEStart("sysse_ok");
            // Voices that are not owned play a system sound and show their unlock condition in a
            // dialog.
            yield return FileManager.myDialog.ShowDialogCLOSE(voiceData.conditonText);
        }
        NBPTMainSystem.eventSystemObj.SetActive(true);
    }
}
