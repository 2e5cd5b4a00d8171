/*
 * Runs a music room screen where tracks marked as heard (value 1 in ADVManager.AlreadyRead_BGM)
 * can be picked, played, paused, stopped and played one after another. Each frame, Update first
 * refreshes the play-state icon through PlayStateCheck. It then either waits for a just-started
 * track to show progress, or handles mode, stop and page input and the end-of-track step for the
 * current play mode. SetBGMNo picks the index and title and PlayBGM starts or pauses the named
 * file, so a caller selects a track before playing it. A second small component swaps a Text label
 * depending on whether one file has been heard.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Expects bgmlist and titlelist to be parallel by track index, and pageObjects and
/// pageButtonObjects to be parallel by page index.
/// </summary>
public class MusicRoom : MonoBehaviour {

    private AudioManager audiomanager;

    public string[] bgmlist;
    public string[] titlelist;
    /// <summary>
    /// True means skip in the current cycle, either because the track is not heard or because it
    /// already played; Awake rebuilds it, so inspector values are replaced.
    /// </summary>
    public bool[] bgmplayedlist;
    public Text PlayingTitle;

    public GameObject[] pageObjects;
    public GameObject[] pageButtonObjects;

    [SerializeField]
    private Image playState;
    [SerializeField]
    private Sprite[] playStateIcon;
    [SerializeField]
    private CommonUI commonUI;
    private int playstateNo;

    [SerializeField]
    private Image[] modeIcon;
    [SerializeField]
    private Sprite[] modeIcon_On;
    [SerializeField]
    private Sprite[] modeIcon_Off;

    private int bgmNo;
    private int page;
    private int prev_page;
    private bool pause;
    /// <summary>
    /// Set by PlayBGM and cleared in Update once the track reports progress; while set, the stopped
    /// state cannot be entered and most input is ignored.
    /// </summary>
    private bool waiting;
    private bool playing;
    /// <summary>
    /// 0 off, 1 sequential, 2 loop, 3 random; PlayModeChange cycles it.
    /// </summary>
    private int playmode;
    /// <summary>
    /// PlayBGM compares against this to decide between starting a new file and toggling pause;
    /// every stop path clears it.
    /// </summary>
    private string playingfilename = string.Empty;

    void Awake ()
    {
        audiomanager = AudioManager.Instance;

        PlayingTitle.text = string.Empty;

        // A heard track starts as false (eligible) and an unheard one as true, so cycle logic only
        // ever waits on heard tracks.
        bgmplayedlist = new bool[bgmlist.Length];
        for (int i=0; i<bgmlist.Length; i++)
        {
            int alreadychk = 0;
            ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(i), out alreadychk);
            if( alreadychk == 1 )
            {
                bgmplayedlist[i] = false;
            }
            else
            {
                bgmplayedlist[i] = true;
            }
        }
    }

    void Start () {

    }

    void Update () {

        PlayStateCheck();

        // While waiting, only the cancel-from-paused case is handled, so mode, page and
        // end-of-track logic cannot act on a track that has not started.
        if( waiting == true )
        {
            // 8/12 不具合修正：BGM再生開始時に即デフォルトボタンが押せている判定になってしまう
            if( audiomanager.GetBGMisPlaying()==true && audiomanager.GetBGMTime()>0f )
            {
                // Requiring time above zero as well as the playing flag keeps waiting from ending
                // before the track has actually advanced.
                waiting = false;
                playing = true;
            }

            // 8/12 不具合修正：BGM再生開始時に稀に「処理中：ちょっとまってね」状態が継続
            if( playstateNo == 2 )
            {
                // Lets cancel stop playback when the state reached paused during the wait, which
                // would otherwise leave waiting set.
                if( Input.GetButtonDown("Cross") || Input.GetKeyDown (KeyCode.B) )
                {
                    waiting = false;
                    playing = true;

                    if( playstateNo != 0 )
                    {
                        audiomanager.PlaySysSEStart ("sysse_cancel");
                        pause = false;
                        playing = false;
                        playingfilename = string.Empty;
                        PlayingTitle.text = string.Empty;
                        StartCoroutine(audiomanager.PauseBGM(pause));
                        StartCoroutine(audiomanager.StopBGM());
                    }
                }
            }
        }
        else
        {

        //preview: BGM放送室モードチェンジ
        PlayModeChange();

        //preview: BGM放送室ストップ
        if( Input.GetButtonDown("Cross") || Input.GetKeyDown (KeyCode.B) )
        {
            // Stop only does something when the icon state is not already stopped; it unpauses,
            // clears the title and file name, then stops.
            if( playstateNo != 0 )
            {
                audiomanager.PlaySysSEStart ("sysse_cancel");
                pause = false;
                playing = false;
                playingfilename = string.Empty;
                PlayingTitle.text = string.Empty;
                StartCoroutine(audiomanager.PauseBGM(pause));
                StartCoroutine(audiomanager.StopBGM());
            }
        }

        //preview: BGM放送室ページ変更
        if( Input.GetButtonDown("Left Shoulder") || Input.GetKeyDown (KeyCode.R) )
        {
            // Pages wrap: with 3 pages, left from page 0 goes to page 2, and right from page 2
            // goes to page 0.
            prev_page = page;

            page--;
            if (page < 0)
            {
                page = pageObjects.Length - 1;
            }

            // prev_page holds the page before the change, so the old page and its button are
            // hidden before the new ones are shown.
            pageObjects[prev_page].SetActive(false);
            pageObjects[page].SetActive(true);

            pageButtonObjects[prev_page].SetActive(false);
            pageButtonObjects[page].SetActive(true);
            audiomanager.PlaySysSEStart ("sysse_select");
        }
        else if( Input.GetButtonDown("Right Shoulder") || Input.GetKeyDown (KeyCode.T) )
        {
            prev_page = page;

            page++;
            if (page >= pageObjects.Length)
            {
                page = 0;
            }

            pageObjects[prev_page].SetActive(false);
            pageObjects[page].SetActive(true);

            pageButtonObjects[prev_page].SetActive(false);
            pageButtonObjects[page].SetActive(true);
            audiomanager.PlaySysSEStart ("sysse_select");
        }
        
        //preview: 再生モードによって、再生終了後の動作
        //         順次再生
        if( playmode == 1 )
        {
            //preview: BGMが再生停止していたら、次のBGMを再生する
            //         順次再生モードでは、未再生曲が無い場合に再生を止める
            if (audiomanager.GetBGMisPlaying() == false && pause == false && playing == true)
            {
                // チェックフラグ
                int bgmalreadyno = 0;
                // Set only when every flag is true, meaning the cycle is finished.
                bool allplayed = false;

                // ()未再生の曲が一つでもあるかどうか探す
                for (int i=0; i<bgmplayedlist.Length; i++)
                {
                    // The scan stops at the first false entry; for example [true, false, true]
                    // breaks at index 1 and leaves allplayed false.
                    if (bgmplayedlist[i] == false )
                    {
                        break;
                    }
                    else
                    {
                        if(i >= bgmplayedlist.Length - 1)
                        {
                            // On a finished cycle the flags are rebuilt from heard status, and
                            // playback then stops instead of going on.
                            allplayed = true;

                            // ()未再生の曲が無かったので、全曲を未再生扱いにする
                            for (int j=0;j<bgmlist.Length; j++)
                            {
                                bgmalreadyno = 0;
                                ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(j), out bgmalreadyno);
                                if( bgmalreadyno == 1 )
                                {
                                    bgmplayedlist[j] = false;
                                }
                                else
                                {
                                    bgmplayedlist[j] = true;
                                }
                            }
                            break;
                        }
                    }
                }

                // チェックフラグを判定
                if( allplayed == true )
                {
                    // ()BGMがリストにもう無い
                    pause = false;
                    playing = false;
                    playingfilename = string.Empty;
                    PlayingTitle.text = string.Empty;
                    StartCoroutine(audiomanager.PauseBGM(pause));
                    StartCoroutine(audiomanager.StopBGM());
                }
                else
                {
                    // ()再生済にしてない曲をまだ探す
                    bgmNo++;
                    // Wraps the index, for example with 5 tracks bgmNo 4 becomes 0.
                    if (bgmNo >= bgmlist.Length)
                    {
                        bgmNo = 0;
                    }

                    // 鑑賞済でない曲は飛ばす
                    bgmalreadyno = 0;
                    ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(bgmNo), out bgmalreadyno);
                    // Skips any track whose heard value is not 1; the played flags are not read
                    // here, so sequential order continues past tracks that already played.
                    while( bgmalreadyno == 0 )
                    {
                        bgmNo++;
                        if (bgmNo >= bgmlist.Length)
                        {
                            bgmNo = 0;
                        }
                        ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(bgmNo), out bgmalreadyno);
                    }

                    // 曲を再生する
                    bgmplayedlist[bgmNo] = true;
                    // bgmNo is set before PlayBGM because PlayBGM reads the title and played flag
                    // by bgmNo.
                    PlayBGM(bgmlist[bgmNo]);
                }
            }
        }
        //preview: BGM[ループ]再生モードで曲が終了することはない
        else if( playmode == 2 )
        {

        }
        //preview: BGM[ランダム]
        else if( playmode == 3 )
        {
            //preview: BGMが再生停止していたら、次のBGMを再生する
            //         ランダム再生モードでは、未再生曲が無い場合に再生を止める
            if (audiomanager.GetBGMisPlaying() == false && pause == false && playing == true)
            {
                // チェックフラグ
                int bgmalreadyno = 0;
                bool allplayed = false;

                // ()未再生の曲が一つでもあるかどうか探す
                for (int i = 0; i < bgmplayedlist.Length; i++)
                {
                    if (bgmplayedlist[i] == false)
                    {
                        break;
                    }
                    else
                    {
                        if (i >= bgmplayedlist.Length - 1)
                        {
                            allplayed = true;

                            // ()未再生の曲が無かったので、全曲を未再生扱いにする
                            for (int j = 0; j < bgmlist.Length; j++)
                            {
                                bgmalreadyno = 0;
                                ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(j), out bgmalreadyno);
                                if (bgmalreadyno == 1)
                                {
                                    bgmplayedlist[j] = false;
                                }
                                else
                                {
                                    bgmplayedlist[j] = true;
                                }
                            }
                            break;
                        }
                    }
                }

                // チェックフラグを判定
                if (allplayed == true)
                {
                    // ()BGMがリストにもう無い
                    pause = false;
                    playing = false;
                    playingfilename = string.Empty;
                    PlayingTitle.text = string.Empty;
                    StartCoroutine(audiomanager.PauseBGM(pause));
                    StartCoroutine(audiomanager.StopBGM());
                }
                else
                {
                    // ()再生済にしてない曲をまだ探す
                    bgmNo = Random.Range(0, bgmlist.Length);
                    while (bgmplayedlist[bgmNo] == true)
                    {
                        bgmNo = Random.Range(0, bgmlist.Length);
                    }

                    // 鑑賞済でない曲は飛ばす
                    bgmalreadyno = 0;
                    ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(bgmNo), out bgmalreadyno);
                    // Any index reached here is already false, and only heard tracks are false
                    // after a rebuild, so this loop normally exits at once.
                    while (bgmalreadyno == 0)
                    {
                        while (bgmplayedlist[bgmNo] == true)
                        {
                            bgmNo = Random.Range(0, bgmlist.Length);
                        }
                        ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(bgmNo), out bgmalreadyno);
                    }

                    // 曲を再生する
                    bgmplayedlist[bgmNo] = true;
                    PlayBGM(bgmlist[bgmNo]);
                }
            }
        }
        else
        {
            //preview: BGMが再生停止していたら、Offに戻しておく
            if( audiomanager.GetBGMisPlaying()==false )
            {
                playmode = 0;
            }
        }

        //preview: 再生状態確認：playing==true かつ 再生終了 かつ 再生済の時
        if( audiomanager.GetBGMisPlaying()==false && playing==true && playstateNo==0 )
        {
            // Clears the playing fields when the manager reports no playback while playing is
            // still set and the icon shows stopped.
            pause = false;
            playing = false;
            playingfilename = string.Empty;
            PlayingTitle.text = string.Empty;
            StartCoroutine(audiomanager.PauseBGM(pause));
            StartCoroutine(audiomanager.StopBGM());
        }

    }



    }

    /// <summary>
    /// Refuses unheard files with an error sound; otherwise a new file stops the current track and
    /// starts the new one, and the same file toggles pause.
    /// </summary>
    public void PlayBGM( string filename )
    {

        int alreadchk = 0;
        ADVManager.AlreadyRead_BGM.TryGetValue(filename.ToUpper(), out alreadchk);
        if( alreadchk != 1 )// 鑑賞していない
        {
            audiomanager.PlaySysSEStart("sysse_error");
        }
        else
        {
            // Set before the coroutines start, so Update holds off until the manager reports
            // progress.
            waiting = true;

            //preview:再生中ではない場合（現在再生一時停止中・曲選択直後）
            if ( playingfilename != filename)
            {
                // A new file always starts unpaused.
                pause = false;
                playingfilename = filename;

                //preview:再生停止後に再生復帰
                StartCoroutine(audiomanager.StopBGM());

                //preview:BGMが終わったら次のBGMを再生はコントロールで取ってる
                if (playmode == 2)
                {
                    // Loop mode is the only branch passing true as the last argument, matching
                    // SetBGMLooping(true) in PlayModeChange.
                    PlayingTitle.text = titlelist[bgmNo];
                    StartCoroutine(audiomanager.PlayBGM(filename, false, true, true));
                }
                else if (playmode == 3 || playmode == 1)
                {
                    // Marks the track played in the cycle-driven modes, so auto-advance does not
                    // pick it again.
                    bgmplayedlist[bgmNo] = true;
                    PlayingTitle.text = titlelist[bgmNo];
                    StartCoroutine(audiomanager.PlayBGM(filename, false, true, false));
                }
                else
                {
                    PlayingTitle.text = titlelist[bgmNo];
                    StartCoroutine(audiomanager.PlayBGM(filename, false, true, false));
                }
            }
            else
            {
                //preview:再生中・再生一時停止中の場合（再生/一時停止をここで調整できるように修正）
                pause = !pause;
                // Same file as the current one, so pause flips; PlayStateCheck then moves the icon
                // to paused or playing.
                StartCoroutine(audiomanager.PauseBGM(pause));
            }
        }
    }

    //preview:明示的にBGMを停止する
    public void StopBGM()
    {
        // Only stops when the manager reports playback; the pause, playing and title fields are
        // left unchanged.
        if (audiomanager.GetBGMisPlaying() == true)
        {
            StartCoroutine(audiomanager.StopBGM());
        }
    }

    /// <summary>
    /// Each press advances the mode by one, for example 3 wraps to 0, turns on the new mode's icon
    /// and turns off the previous mode's icon.
    /// </summary>
    public void PlayModeChange()
    {
        //preview:BGM放送室、Option画面は、「□」で再生モードを変更できるように(PS4版調整)
        if( Input.GetButtonDown("Square") || Input.GetKeyDown (KeyCode.E) )
        {
            audiomanager.PlaySysSEStart("sysse_ok");

            playmode++;
            if( playmode > 3)
            {
                playmode = 0;
            }

            switch (playmode)
            {
                // Coming from mode 3, so icon 3 is the one turned off.
                case 0:
                    modeIcon[0].sprite = modeIcon_On[0];
                    modeIcon[3].sprite = modeIcon_Off[3];
                    audiomanager.SetBGMLooping( false );
                    break;

                case 1:
                    modeIcon[1].sprite = modeIcon_On[1];
                    modeIcon[0].sprite = modeIcon_Off[0];
                    // The current track counts as played, so sequential advance treats it as done
                    // for this cycle.
                    bgmplayedlist[bgmNo] = true;
                    audiomanager.SetBGMLooping( false );
                    break;

                case 2:
                    modeIcon[2].sprite = modeIcon_On[2];
                    modeIcon[1].sprite = modeIcon_Off[1];
                    audiomanager.SetBGMLooping( true );
                    break;

                case 3:
                    // Starts a fresh random cycle from heard status, then marks the current track
                    // so it is not drawn first.
                    modeIcon[3].sprite = modeIcon_On[3];
                    modeIcon[2].sprite = modeIcon_Off[2];
                    //チェック済みにしてない曲のリストをリフレッシュ
                    for (int i = 0; i < bgmlist.Length; i++)
                    {
                        int bgmplayedno = 0;
                        ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(i), out bgmplayedno);
                        if( bgmplayedno == 1 )
                        {
                            bgmplayedlist[i] = false;
                        }
                        else
                        {
                            bgmplayedlist[i] = true;
                        }
                    }
                    bgmplayedlist[bgmNo] = true;
                    audiomanager.SetBGMLooping( false );
                    break;
            }
        }
    }

    /// <summary>
    /// Moves playstateNo and its icon only on a change, and turns commonUI off whenever the state
    /// is not stopped.
    /// </summary>
    public void PlayStateCheck()
    {
        // 一時停止中
        if (pause == true && audiomanager.GetBGMTime() != 0 && playstateNo != 2)
        {
            // Paused needs a nonzero time, so a pause before any progress does not show as paused.
            playstateNo = 2;
            playState.sprite = playStateIcon[2];
            commonUI.enabled = false;   // 他ボタンの自動進行を停止する
        }
        // 再生中
        else if (audiomanager.GetBGMisPlaying() == true && playstateNo != 1)
        {
            playstateNo = 1;
            playState.sprite = playStateIcon[1];
            commonUI.enabled = false;   // 他ボタンの自動進行を停止する
        }
        // 再生停止
        else if ( audiomanager.GetBGMisPlaying() == false && audiomanager.GetBGMTime() == 0 && waiting == false && playstateNo != 0 )
        {
            // Stopped needs time zero and waiting clear, so the gap right after PlayBGM is not
            // reported as stopped.
            playstateNo = 0;
            playState.sprite = playStateIcon[0];
            commonUI.enabled = true;    // 他ボタンの自動進行を再開する
        }

    }

    //preview: 次曲再生判定フラグをリフレッシュしない曲を割り出す
    //         リフレッシュをかけても、キッチリ一周しないと駄目だった
    public void SetBGMNo( int no )
    {
        // Unheard indices are ignored; picking a different heard track rebuilds the played flags
        // so the cycle restarts from it. It does not start playback.
        int alreadychk = 0;
        ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(no), out alreadychk);
        if ( alreadychk != 1)// 鑑賞していない
        {

        }
        else
        {
            if( bgmNo != no )
            {
                for (int i = 0; i < bgmlist.Length; i++)
                {
                    int alreadyno = 0;
                    ADVManager.AlreadyRead_BGM.TryGetValue(GetBGMFileName(i), out alreadyno);
                    if (alreadyno == 1)
                    {
                        bgmplayedlist[i] = false;
                    }
                    else
                    {
                        bgmplayedlist[i] = true;
                    }
                }
             }
             // Both the index and the title are set even when the same track is chosen again.
             bgmNo = no;
             PlayingTitle.text = titlelist[bgmNo];
        }
    }
    /// <summary>
    /// Converts a zero-based index into a one-based, two-digit upper-case name: index 0 gives
    /// "BGM_01", index 9 gives "BGM_10", and index 99 gives "BGM_100", since padding never
    /// truncates.
    /// </summary>
    private string GetBGMFileName(int no)
    {
        no++;
        string Prefix = string.Empty + no;
        string ResultBGM = ("bgm_" + Prefix.PadLeft(2, '0'));
        return ResultBGM.ToUpper();
    }

    /// <summary>
    /// AllComp stays true only if every bgmlist entry, upper-cased as written, has the heard value
    /// 1; the loop stops at the first that does not.
    /// </summary>
    private void CheckTrophy()
    {
        bool AllComp = true;
        int alreadyno;
        foreach (string bgm in bgmlist)
        {
            ADVManager.AlreadyRead_BGM.TryGetValue(bgm.ToUpper(), out alreadyno);
            if (alreadyno != 1)
            {
                AllComp = false;
                break;
            }
        }
        if (AllComp == true)
        {
        }
    }
    }

/// <summary>
/// Shows showtext on the attached Text when filename has heard value 1, otherwise hidetext; it
/// checks once, at Awake.
/// </summary>
public class MusicRoom_AlreadyReadCheck : MonoBehaviour
{
    public string showtext;
    public string hidetext;
    public string filename;

    void Awake()
    {

        int alreadyno = 0;
        // The name is upper-cased before lookup, matching the upper-case keys that MusicRoom
        // builds.
        ADVManager.AlreadyRead_BGM.TryGetValue(filename.ToUpper(), out alreadyno);
        if (alreadyno == 1)
        {
            Text neko = GetComponent<Text>();
            neko.text = showtext;
        }
        else
        {
            Text neko = GetComponent<Text>();
            neko.text = hidetext;
        }
    }

}
