/*
 * Plays all game audio from one persistent GameObject: a BGM source, a movie source, eight
 * non-looping SE, eight looping SE and eight voice channels, plus shared SE and system-voice
 * sources, each routed to a group of the mixer loaded from Resources. Init must run first, since
 * all play, stop and pause methods use sources it creates or assigns. Clip-loading coroutines try
 * the preview server, local files, asset bundles and Resources in an order picked by the static
 * preViewMode, then assign and play the clip. Scene loads pick a BGM by scene name, and
 * frame-driven fade coroutines share the bgmstop flag so a new PlayBGM can cancel a StopBGM fade.
 */
using UnityEngine;

using System.Collections;

using System.Collections.Generic;

using UnityEngine.SceneManagement;

using UnityEngine.Networking;

using System.IO;

using System;

using static WebPreViewScript;

using UnityEngine.Audio;

/// <summary>
/// The required AudioSource becomes the BGM source in Init; every other source is added at runtime
/// by Init.
/// </summary>
[RequireComponent(typeof(AudioSource))]

public class AudioManager : MonoBehaviour
{
    /// <summary>
    /// Sample buffer read by OnAudioRead; it must hold at least sampleRate values.
    /// </summary>
    WavUtility.AudioData audioData;

    /// <summary>
    /// Channel counts for seArray, lseArray and voiceArray. StopSEAll, PauseSEAll and UnPauseSEAll
    /// index lseArray with seArray's index, so LSE_CHANNEL must be no smaller than SE_CHANNEL.
    /// </summary>
    const int SE_CHANNEL = 8;

    const int LSE_CHANNEL = 8;

    const int VOICE_CHANNEL = 8;

    public AudioClip[] audioClipCaches;

    /// <summary>
    /// System SE clips preloaded by Init and keyed by file name without extension; PlaySysSE checks
    /// here before any file or bundle lookup.
    /// </summary>
    Dictionary<string, AudioClip> audioClipDic = new Dictionary<string, AudioClip>();

    public AudioClip otherClip;

    FileManager filemanager;

    AudioSource voice, movie, se, lse, sysse, sysvoice;

    public AudioSource bgm;

    public static string prev_selectobjectname = "";

    public List<AudioClip> voiceaudioClip = new List<AudioClip>() { null, null, null, null, null, null, null, null };

    /// <summary>
    /// Eight-slot ring buffers for clips handed to PlayOneShot; secount, syssecount and
    /// sysvoicecount index them and wrap to 0 when they reach Count.
    /// </summary>
    public List<AudioClip> audioClip = new List<AudioClip>() { null, null, null, null, null, null, null, null, };

    public List<AudioClip> laudioClip = new List<AudioClip>() { null, null, null, null, null, null, null, null, };

    public List<AudioClip> sysaudioClip = new List<AudioClip>() { null, null, null, null, null, null, null, null, };

    public List<AudioClip> sysvoiceaudioClip = new List<AudioClip>() { null, null, null, null, null, null, null, null, };

    /// <summary>
    /// Maps a character name to a mixer group name for voice routing; a missing key falls back to
    /// "ETC".
    /// </summary>
    Dictionary<string, string> VoiceGroupDic = new Dictionary<string, string>();

    /// <summary>
    /// Name of the BGM last chosen by ChangeSceneBGMCoroutine, or emptied by StopBGM; compared with
    /// the scene's BGM to decide whether to start a new track.
    /// </summary>
    string playingBGMName;

    int voicecount;

    int secount = 0, lsecount = 0, syssecount = 0, sysvoicecount = 0;

    bool initialized = false;

    AudioSource[] voiceArray, seArray, lseArray;

    /// <summary>
    /// Index into the system-voice prefix list used by PlaySysVoice; a value equal to
    /// sysvoiceCharaMax (the prefix count) means a random prefix on each call.
    /// </summary>
    public static int sysvoiceCharaNo;

    public static int sysvoiceCharaMax;

    List<string> sysvoiceCharaFilePreFix = new List<string>();

    static AudioManager mInstance;

    public static AudioMixer Mixer;

    public AudioMixerGroup MASTER, BGMGROUP, SEGROUP, VOICEGROUP, ETC_VOICE;

    public static AudioManager Instance
    {

        // Lazily creates the singleton on a new GameObject; AddComponent runs Awake at once, so
        // the returned instance already has its sources built.
        get
        {

            if (mInstance == null)

            {

                GameObject go = new GameObject();

                go.name = "AudioManager";

                mInstance = go.AddComponent<AudioManager>();

                // Keeps the manager alive across scene loads, so sceneLoaded events keep reaching
                // it and playing BGM is not cut by a scene change.
                DontDestroyOnLoad(go);

            }

            Assert.NonNull(mInstance);

            return mInstance;

        }

    }



    /// <summary>
    /// Builds the sources before anything can call a play method, then picks the BGM for the scene
    /// the manager wakes up in; later scenes go through OnSceneLoaded.
    /// </summary>
    void Awake()

    {

        filemanager = FileManager.Instance;



        if (!initialized)

        {

            Init();

        }



        ChangeSceneBGM();

    }

    public static float bgmMaxVol = 1.0f;

    public static float seMaxVol = 1.0f;

    bool _mousedown = false;

    bool bgmstop = false;

    /// <summary>
    /// Plays a test voice on channel 0 and logs a loudness string: the interleaved samples are
    /// split into chunks of 735 values, and each chunk's positive peak is mapped to 0, 1 or 2.
    /// </summary>
    public void GetTest()
    {

        AudioClip testclip = Resources.Load("voice/s_af_do_03_se23") as AudioClip;
        string testdata = "";


        voiceArray[0].clip = testclip;
        voiceArray[0].Play();

        float[] data = new float[testclip.samples * testclip.channels];
        testclip.GetData(data, 0);

        Debug.Log(data.Length);
        int count = 0;
        int waitcount = 0;
        Debug.Log(testclip.samples);
        bool flg = true;

        // Example trace: chunk peaks 0.8, 0.9, 0.3 and 0.01 give "1,2,1,0,", and the line after
        // the loop adds "0,", so the log shows "1,2,1,0,0,".
        for (int i = 0; i < data.Length; i += 735)
        {
            float max = 0.0f;
            for (int j = 0; j < 735; j++)
            {
                if ((i + j) >= data.Length) break;
                if (max < data[i + j])
                {
                    max = data[i + j];
                }
            }

            string values = "";
            // The first loud chunk after a quiet one yields 1 and clears flg; later loud chunks
            // yield 2 until a quiet chunk (peak below 0.05) sets flg again. A medium chunk does
            // not reset flg.
            if (Mathf.Abs(max) >= 0.7f)
            {
                if (flg)
                {
                    values = 1 + ",";
                    flg = false;
                }
                else
                {
                    values = 2 + ",";
                }
            }
            else if (Mathf.Abs(max) >= 0.05f)
            {
                values = 1 + ",";
            }
            else
            {
                values = 0 + ",";
                flg = true;
            }
            testdata += values;
        }
        testdata += 0 + ",";

        Debug.Log("count = " + waitcount);
        Debug.Log(testdata);

    }

    /// <summary>
    /// Unity側から順次再生するためのデータを要求された際に呼ばれます。
    /// </summary>
    /// <param name="data"></param>
    public void OnAudioRead(float[] data)
    {
        // Fills the whole requested buffer by cycling over the first sampleRate values of
        // audioData.data, using position modulo sampleRate; with sampleRate 4 and position 6 the
        // next value read is index 2. sampleRate must be above zero and the data at least
        // sampleRate long, or the modulo or the indexing throws.
        Debug.Log("OnAudioRead");

        Debug.Log(data.Length);

        int count = 0;
        Debug.Log("sampleRate = " + sampleRate);
        Debug.Log(position % sampleRate);

        while (count < data.Length)
        {
            if (position == 0)
            {
                data[count] = audioData.data[position % sampleRate];
            }
            else
            {
                data[count] = audioData.data[position % sampleRate];
            }

            position++;
            count++;
        }
    }

    public float frequency = 440f;
    public int sampleRate;
    public int position;

    float[] waveData_ = new float[1024];


    /// <summary>
    /// Unity側から特定の位置からデータを再生するよう要求された際に呼ばれます。
    /// </summary>
    /// <param name="newPosition"></param>
    public void OnAudioSetPosition(int newPosition)
    {
        Debug.Log("OnAudioSetPosition");
        // Only moves the read cursor; the next OnAudioRead continues from newPosition modulo
        // sampleRate.
        position = newPosition;
    }


    void OnSceneLoaded(Scene scene, LoadSceneMode sceneMode)

    {
        // Runs on every scene load after Start subscribes, re-evaluating the BGM for the new
        // active scene.
        ChangeSceneBGM();
    }


    // Use this for initialization

    void Start()

    {

        // Awake already handled the first scene, so this subscription makes OnSceneLoaded cover
        // the scenes loaded afterwards.
        SceneManager.sceneLoaded += OnSceneLoaded;



        ConfigLoad();

    }



    // Update is called once per frame

    void Update()

    {
    }



    void OnGUI()

    {

    }



    /// <summary>
    /// Loads the four system SE clips and the mixer, reads the system-voice prefix list, then
    /// creates and routes every AudioSource. The mixer must contain groups matching "Master",
    /// "BGM", "SE" and "VOICE", because each lookup takes element [0] of the match array and throws
    /// on an empty result.
    /// </summary>
    void Init()

    {

        //システムSE

        audioClipDic["sysse_cancel"] = Resources.Load<AudioClip>("sysse/sysse_cancel");

        audioClipDic["sysse_error"] = Resources.Load<AudioClip>("sysse/sysse_error");

        audioClipDic["sysse_ok"] = Resources.Load<AudioClip>("sysse/sysse_ok");

        audioClipDic["sysse_select"] = Resources.Load<AudioClip>("sysse/sysse_select");



        //Mixer

        Mixer = Resources.Load("NewAudioMixer") as AudioMixer;

        MASTER = Mixer.FindMatchingGroups("Master")[0]; BGMGROUP = Mixer.FindMatchingGroups("BGM")[0];

        SEGROUP = Mixer.FindMatchingGroups("SE")[0]; VOICEGROUP = Mixer.FindMatchingGroups("VOICE")[0];

        VoiceGroupDic.Add("キャラ名", "ETC"); //一覧表更新時ここを変更する必要がある



        //システムボイス

        TextAsset systxt = Resources.Load("config/sysvoice_info") as TextAsset;

        using (System.IO.StringReader reader = new System.IO.StringReader(systxt.text))
        {

            // Each non-blank line that does not start with ';' becomes one trimmed prefix, and the
            // order of the lines fixes the index used by sysvoiceCharaNo. Only the first raw
            // character is checked, so a line with whitespace before ';' is kept.
            for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
            {

                if (line.TrimStart().Length == 0) continue;

                // Substring(0, 1) cannot fail here, because the blank-line check above leaves at
                // least one character.
                if (line.Substring(0, 1) == ";") continue;

                sysvoiceCharaFilePreFix.Add(line.Trim());

            }

        }

        // The count also serves as the "random" choice in PlaySysVoice.
        sysvoiceCharaMax = sysvoiceCharaFilePreFix.Count;



        seArray = new AudioSource[SE_CHANNEL]; lseArray = new AudioSource[LSE_CHANNEL];

        voiceArray = new AudioSource[VOICE_CHANNEL];

        bgm = GetComponent<AudioSource>();
        bgm.outputAudioMixerGroup = BGMGROUP;

        movie = gameObject.AddComponent<AudioSource>(); movie.outputAudioMixerGroup = BGMGROUP;

        voice = gameObject.AddComponent<AudioSource>(); voice.outputAudioMixerGroup = VOICEGROUP;

        se = gameObject.AddComponent<AudioSource>(); se.outputAudioMixerGroup = SEGROUP;

        lse = gameObject.AddComponent<AudioSource>(); lse.outputAudioMixerGroup = SEGROUP;

        sysse = gameObject.AddComponent<AudioSource>(); sysse.outputAudioMixerGroup = SEGROUP;

        sysvoice = gameObject.AddComponent<AudioSource>(); sysvoice.outputAudioMixerGroup = VOICEGROUP;

        // lse and every lseArray source loop, so looped SE keep sounding until they are stopped,
        // paused or replaced.
        lse.loop = true;

        for (int i = 0; i < SE_CHANNEL; i++)

        {

            AudioSource source = gameObject.AddComponent<AudioSource>(); source.outputAudioMixerGroup = SEGROUP;

            seArray[i] = source;

        }



        for (int i = 0; i < LSE_CHANNEL; i++)

        {

            AudioSource source = gameObject.AddComponent<AudioSource>(); source.outputAudioMixerGroup = SEGROUP;

            source.loop = true;

            lseArray[i] = source;

        }





        for (int i = 0; i < VOICE_CHANNEL; i++)

        {

            AudioSource source = gameObject.AddComponent<AudioSource>(); source.outputAudioMixerGroup = VOICEGROUP;

            voiceArray[i] = source;

        }



        // Resets the ring-buffer indices into the clip lists.
        secount = lsecount = syssecount = sysvoicecount = 0;

    }

    public void ConfigLoad()

    {

    }

    void ChangeSceneBGM()

    {

        StartCoroutine(ChangeSceneBGMCoroutine());

    }



    IEnumerator ChangeSceneBGMCoroutine()

    {

        // The scene name is read one frame after the coroutine starts.
        yield return null;



        string tmp = playingBGMName;



        // Scenes not listed leave tmp equal to playingBGMName, so the BGM carries on unchanged.
        // "Error" and "Main" set an empty name; PlayBGM returns at once for an empty name, so this
        // clears playingBGMName without stopping the current track, and a later scene with a named
        // track calls PlayBGM again.
        switch (SceneManager.GetActiveScene().name)

        {

            case "Error":

                tmp = "";

                break;



            case "MyPage":

            case "Story":

            case "StorySelectEnd":

            case "StorySelectRoute":

            case "StoryMission":

            case "StoryMissionAffection":

                tmp = "bgm008_d";

                break;

            case "Gacha":

                tmp = "bgm007_a";

                break;

            case "FREE":

                tmp = "bgm008_b";

                break;



            case "DownloadAssets":

            case "Loading":

            case "Top":

            case "Stopover":

            case "ChangeName":

            case "CharacterIntroduction":

            case "DateTransfer":

            case "Help":

            case "FAQ":

            case "ImageAlbum":

            case "LoginBonus":

            case "Menu":

            case "MyDate":

            case "ScenarioAlbum":

            case "SelectCharacter":

                tmp = "bgm008_d";

                break;



            case "Main":

                tmp = "";

                break;

        }



        // Only a changed name starts PlayBGM, with no fade-in and no fade-out of the old track.
        // PlayBGM still skips the swap when the loaded clip's name matches the current clip.
        if (tmp != playingBGMName)

        {

            playingBGMName = tmp;

            StartCoroutine(PlayBGM(playingBGMName, false, false, true));

        }

    }



    /// <summary>
    /// Loads a voice into voiceArray[channel] and routes it to the character's mixer group. A local
    /// file is loaded with WWW and started at once. Otherwise the clip comes from an asset bundle
    /// or from Resources "voice/" and is only assigned, ready for PlayVoice(int) to start. chara
    /// must not be null, because TryGetValue throws on a null key.
    /// </summary>
    public IEnumerator PreLoadVoice(string voicedata, string chara = "", int channel = 0)

    {

        string group = "";

        AudioClip _audioclip = null;



        VoiceGroupDic.TryGetValue(chara, out group);

        if (group == null) group = "ETC";



        //local

        if (filemanager.FileExists(voicedata))

        {



            WWW www = new WWW(FileManager.URI + filemanager.FilePath(voicedata));

            yield return www;



            // An empty download stops the channel so an earlier voice does not keep playing, and
            // ends without assigning a clip.
            if (www.bytesDownloaded == 0)

            {

                voiceArray[channel].Stop(); www.Dispose(); yield break;

            }



            voiceArray[channel].volume = 1.0f;

            voiceArray[channel].clip = www.GetAudioClip();

            voiceArray[channel].outputAudioMixerGroup = Mixer.FindMatchingGroups(group)[0];

            voiceArray[channel].Play();

            voicename = voicedata;

            www.Dispose();



        }

        //assetbundle

        else

        {

            _audioclip = MyAssetBundleManager.GetAssetBundleVOICE(Path.GetFileNameWithoutExtension(voicedata));

            if (_audioclip == null)

            {


                // Waits one frame after the synchronous Resources load; a clip that is still
                // missing ends the coroutine and leaves the channel as it was.
                _audioclip = Resources.Load("voice/" + Path.GetFileNameWithoutExtension(voicedata), typeof(AudioClip)) as AudioClip; yield return _audioclip;

            }

            if (_audioclip == null) yield break;

            voiceArray[channel].clip = _audioclip;

            // Yielding the assigned value sets the volume to 1 and waits one frame before the
            // mixer group is set.
            yield return voiceArray[channel].volume = 1.0f;

            voiceArray[channel].outputAudioMixerGroup = Mixer.FindMatchingGroups(group)[0];

            voicename = voicedata;

            yield return null;

        }

    }

    public void PlayVoiceStart(string voicedata, string chara = "", int channel = 0)
    {
        StartCoroutine(PlayVoice(voicedata, chara, channel));
    }

    /// <summary>
    /// Starts whatever clip is already on the channel, such as one left by PreLoadVoice, and
    /// returns only once playback time has moved past zero or the source has stopped.
    /// </summary>
    public IEnumerator PlayVoice(int channel = 0)
    {
        voiceArray[channel].Play();
        while (voiceArray[channel].time == 0 && voiceArray[channel].isPlaying)
        {
            yield return null;
        }
    }
    /// <summary>
    /// Resolves the mixer group, loads the clip through the chain for the current preViewMode, then
    /// plays it on voiceArray[channel] and sets voicename. Server uses only the preview URL.
    /// ServerAndLocalAndBuildIn tries the preview URL, the local file, an asset bundle, then
    /// Resources "voice/". LocalAndBuildIn starts from the local file, and any other mode uses only
    /// the asset bundle and Resources.
    /// </summary>
    public IEnumerator PlayVoice(string voicedata, string chara = "", int channel = 0)
    {

        string group = "";
        // TryGetValue throws on a null key, so null is turned into "", which then falls back to
        // "ETC".
        if (chara == null) chara = "";

        VoiceGroupDic.TryGetValue(chara, out group);
        if (group == null) group = "ETC";

        UnityWebRequest requestM = null;
        AudioClip _audioclip = null;

        if ((preViewMode == WebPreViewScript.PreViewMode.Server))
        {
            requestM = GetUnityWebRequestMultimediaAudioClip(preViewFileURL + preViewFileDir_VOICE + voicedata);
            yield return requestM.Send();
            if (!requestM.isHttpError && !requestM.isNetworkError)
            {
                _audioclip = DownloadHandlerAudioClip.GetContent(requestM);
            }
        }
        else if (preViewMode == (PreViewMode.ServerAndLocalAndBuildIn))
        {
            requestM = GetUnityWebRequestMultimediaAudioClip(preViewFileURL + preViewFileDir_VOICE + voicedata);
            yield return requestM.Send();
            if (!requestM.isHttpError && !requestM.isNetworkError)
            {
                _audioclip = DownloadHandlerAudioClip.GetContent(requestM);
            }

            if (_audioclip == null)
            {
                requestM = GetUnityWebRequestMultimediaAudioClip(FileManager.URI + filemanager.VoiceFilePath(voicedata));
                yield return requestM.Send();
                if (!requestM.isNetworkError)
                {
                    _audioclip = DownloadHandlerAudioClip.GetContent(requestM);
                }
            }

            if (_audioclip == null)
            {
                IEnumerator coroutine = MyAssetBundleManager.GetAssetBundleVOICEAsync(Path.GetFileNameWithoutExtension(voicedata));
                yield return StartCoroutine(coroutine);
                // After the nested coroutine finishes, its last yielded value is cast to the clip;
                // a null result falls through to Resources.
                _audioclip = (AudioClip)coroutine.Current;
                if (_audioclip == null)
                {
                    ResourceRequest resReq = Resources.LoadAsync<AudioClip>("voice/" + Path.GetFileNameWithoutExtension(voicedata));
                    // Polls once per frame until the asynchronous load completes.
                    while (!resReq.isDone) { yield return 0; }
                    _audioclip = resReq.asset as AudioClip;
                }
            }
        }
        else if (preViewMode == (PreViewMode.LocalAndBuildIn))
        {
            requestM = GetUnityWebRequestMultimediaAudioClip(FileManager.URI + filemanager.VoiceFilePath(voicedata));
            yield return requestM.Send();
            if (!requestM.isNetworkError)
            {
                _audioclip = DownloadHandlerAudioClip.GetContent(requestM);
            }

            if (_audioclip == null)
            {
                IEnumerator coroutine = MyAssetBundleManager.GetAssetBundleVOICEAsync(Path.GetFileNameWithoutExtension(voicedata));
                yield return StartCoroutine(coroutine);
                _audioclip = (AudioClip)coroutine.Current;
                if (_audioclip == null)
                {
                    ResourceRequest resReq = Resources.LoadAsync<AudioClip>("voice/" + Path.GetFileNameWithoutExtension(voicedata));
                    while (!resReq.isDone) { yield return 0; }
                    _audioclip = resReq.asset as AudioClip;
                }
            }
        }
        else
        {
            IEnumerator coroutine = MyAssetBundleManager.GetAssetBundleVOICEAsync(Path.GetFileNameWithoutExtension(voicedata));
            yield return StartCoroutine(coroutine);
            _audioclip = (AudioClip)coroutine.Current;
            if (_audioclip == null)
            {
                ResourceRequest resReq = Resources.LoadAsync<AudioClip>("voice/" + Path.GetFileNameWithoutExtension(voicedata));
                while (!resReq.isDone) { yield return 0; }
                _audioclip = resReq.asset as AudioClip;
            }

        }

        // When no source provides a clip, the channel is stopped so the previous line on it does
        // not keep playing.
        if (_audioclip == null)
        {
            voiceArray[channel].Stop();
            yield break;
        }

        voiceArray[channel].clip = _audioclip;
        yield return voiceArray[channel].volume = 1.0f;
        voiceArray[channel].outputAudioMixerGroup = Mixer.FindMatchingGroups(group)[0];
        voiceArray[channel].Play();
        voicename = voicedata;
        // Waiting until time advances lets a caller that yields on this coroutine resume only
        // after output has begun. A clip that ends or fails before advancing also ends the wait,
        // because isPlaying turns false.
        while (voiceArray[channel].time == 0 && voiceArray[channel].isPlaying)
        {
            yield return null;
        }
    }

    public float GetVoiceTime(int channel = 0)
    {
        return voiceArray[channel].time;
    }

    public bool GetVoiceisPlay(int channel = 0)
    {
        return voiceArray[channel].isPlaying;
    }

    public void StopVoice(int channel = 0)

    {

        voiceArray[channel].Stop();

    }



    public void PauseVoice(int channel = 0)

    {

        voiceArray[channel].Pause();

    }



    public void UnPauseVoice(int channel = 0)

    {

        voiceArray[channel].UnPause();

    }



    /// <summary>
    /// Uses the separate movie source, routed to the BGM group, so movie audio leaves bgm's clip
    /// and state untouched.
    /// </summary>
    public void PlayMovieBGM(AudioClip clip)

    {

        movie.clip = clip;

        movie.Play();

    }



    public void StopMovieBGM()

    {

        movie.Stop();

    }



    public void PauseMovieBGM()

    {

        movie.Pause();

    }



    public void UnPauseMovieBGM()

    {

        movie.UnPause();

    }

    public void PlayBGMStart(string sounddata, bool fade = false, bool stopfade = true, bool _loop = true)
    {

        StartCoroutine(PlayBGM(sounddata, fade, stopfade, _loop));

    }


    public IEnumerator PlayBGM(string sounddata, bool fade = false, bool stopfade = true, bool _loop = true)

    {

        // A null or empty name does nothing, leaving the current track and its loop flag
        // untouched.
        if (sounddata == null || sounddata == string.Empty) yield break;



        bgm.loop = _loop;

        // Clearing bgmstop makes a running StopBGM fade leave its loop and return without stopping
        // the source.
        bgmstop = false;

        UnityWebRequest requestM = null;
        AudioClip _audioclip = null;

        if ((preViewMode == WebPreViewScript.PreViewMode.Server))
        {
            requestM = GetUnityWebRequestMultimediaAudioClip(preViewFileURL + preViewFileDir_BGM + sounddata);
            yield return requestM.Send();
            if (!requestM.isHttpError && !requestM.isNetworkError)
            {
                _audioclip = DownloadHandlerAudioClip.GetContent(requestM);
            }
        }
        else if (preViewMode == (PreViewMode.ServerAndLocalAndBuildIn))
        {
            requestM = GetUnityWebRequestMultimediaAudioClip(preViewFileURL + preViewFileDir_BGM + sounddata);
            yield return requestM.Send();
            if (!requestM.isHttpError && !requestM.isNetworkError)
            {
                _audioclip = DownloadHandlerAudioClip.GetContent(requestM);
            }

            if (_audioclip == null)
            {
                requestM = GetUnityWebRequestMultimediaAudioClip(FileManager.URI + filemanager.BGMFilePath(sounddata));
                yield return requestM.Send();
                if (!requestM.isNetworkError)
                {
                    _audioclip = DownloadHandlerAudioClip.GetContent(requestM);
                }
            }

            if (_audioclip == null)
            {
                IEnumerator coroutine = MyAssetBundleManager.GetAssetBundleBGMAsync(Path.GetFileNameWithoutExtension(sounddata));
                yield return StartCoroutine(coroutine);
                _audioclip = (AudioClip)coroutine.Current;
                if (_audioclip == null)
                {
                    ResourceRequest resReq = Resources.LoadAsync<AudioClip>("bgm/" + Path.GetFileNameWithoutExtension(sounddata));
                    while (!resReq.isDone) { yield return 0; }
                    _audioclip = resReq.asset as AudioClip;
                }
            }
        }
        else if (preViewMode == (PreViewMode.LocalAndBuildIn))
        {
            requestM = GetUnityWebRequestMultimediaAudioClip(FileManager.URI + filemanager.BGMFilePath(sounddata));
            yield return requestM.Send();
            if (!requestM.isNetworkError)
            {
                _audioclip = DownloadHandlerAudioClip.GetContent(requestM);
            }

            if (_audioclip == null)
            {
                IEnumerator coroutine = MyAssetBundleManager.GetAssetBundleBGMAsync(Path.GetFileNameWithoutExtension(sounddata));
                yield return StartCoroutine(coroutine);
                _audioclip = (AudioClip)coroutine.Current;
                if (_audioclip == null)
                {
                    ResourceRequest resReq = Resources.LoadAsync<AudioClip>("bgm/" + Path.GetFileNameWithoutExtension(sounddata));
                    while (!resReq.isDone) { yield return 0; }
                    _audioclip = resReq.asset as AudioClip;
                }
            }
        }
        else
        {
            IEnumerator coroutine = MyAssetBundleManager.GetAssetBundleBGMAsync(Path.GetFileNameWithoutExtension(sounddata));
            yield return StartCoroutine(coroutine);
            _audioclip = (AudioClip)coroutine.Current;
            if (_audioclip == null)
            {
                ResourceRequest resReq = Resources.LoadAsync<AudioClip>("bgm/" + Path.GetFileNameWithoutExtension(sounddata));
                while (!resReq.isDone) { yield return 0; }
                _audioclip = resReq.asset as AudioClip;
            }
        }



        // When no source provides a clip, the current BGM stays as it is.
        if (_audioclip == null) yield break;

        // bgm.clip.name holds the sounddata string assigned below, so this compares the freshly
        // loaded clip's own name with the name last requested. A match keeps the current track
        // playing, with no restart, no fade and no heard-mark.
        if (bgm.clip != null && _audioclip != null && _audioclip.name == bgm.clip.name) yield break;


        // Fade-out subtracts frame/endframe from the starting volume, a fixed rate rather than one
        // scaled by that volume. At targetFrameRate 60, endframe = 1000 / 16.7 ≈ 59.9 and frame
        // grows by about 1 per frame, so full volume fades in about one second and volume 0.5 in
        // about half that. At targetFrameRate 30, endframe ≈ 29.9 while frame still counts
        // sixtieths of a second, so the fade runs about twice as fast.
        if (bgm.isPlaying && stopfade)
        {
            float volume = bgm.volume;
            float frame = 0;
            float endframe = 1000 / (16.7f * (60f / Application.targetFrameRate));
            // The NaN test ends the loop if the volume ever becomes NaN.
            while (bgm.volume != 0f && !float.IsNaN(bgm.volume))
            {
                bgm.volume = volume - ((1f * (frame / endframe)));
                if (bgm.volume < 0f) bgm.volume = 0f;
                frame += Time.deltaTime * 60;
                yield return null;
            }
        }

        bgm.Stop();
        bgm.clip = _audioclip;
        // Renames the clip object to the requested name, which the repeat check above compares on
        // the next call.
        bgm.clip.name = sounddata;
        bgm.Play();

        // Fade-in starts from silence after Play and rises to 1 over the same endframe span as the
        // fade-out.
        if (fade)
        {
            bgm.volume = 0;
            float frame = 0;
            float endframe = 1000 / (16.7f * (60f / Application.targetFrameRate));
            while (bgm.volume != 1f && !float.IsNaN(bgm.volume))
            {
                bgm.volume = 1f * (frame / endframe);
                if (bgm.volume > 1f) bgm.volume = 1f;
                frame += Time.deltaTime * 60;
                yield return null;
            }
        }
        // Marks the track as heard under its upper-cased file name without extension, so
        // "bgm/bgm008_d.ogg" becomes "BGM008_D". The early returns above never reach this line.
        ADVManager.AlreadyRead_BGM[Path.GetFileNameWithoutExtension(sounddata).ToUpper()] = 1;
        // Leaves the source at full volume whether or not it faded in.
        bgm.volume = 1f;
    }

    /// <summary>
    /// time is a fade length on the same scale as PlayBGM's 1000-based fade, and 0 or less stops at
    /// once. A finished stop clears the clip and playingBGMName, so the next
    /// ChangeSceneBGMCoroutine treats the scene's track as new.
    /// </summary>
    public IEnumerator StopBGM(int time = 1000)

    {



        // A later PlayBGM clears this flag, which cancels the fade below.
        bgmstop = true;



        if (bgm.isPlaying)

        {

            if (time <= 0)

            {

                bgm.volume = 0;

                bgm.Stop();

                bgm.clip = null;

                playingBGMName = string.Empty;

                yield break;

            }



            float volume = bgm.volume;

            float frame = 0;

            // Example: time 500 at targetFrameRate 60 gives endframe ≈ 29.9, about half a second.
            // Volume drops in proportion to its starting value, so 0.6 and 1.0 both reach zero at
            // the same moment.
            float endframe = time / (16.7f * (60f / Application.targetFrameRate));

            while (bgm.volume != 0f && !float.IsNaN(bgm.volume) && bgmstop)

            {



                // A skip cuts the fade short and stops at once, without clearing playingBGMName.
                if (ADVManager.skip)

                {

                    bgm.volume = 0;

                    bgm.Stop();

                    bgm.clip = null;

                    yield break;

                }



                bgm.volume = volume - (volume * (frame / endframe));

                if (bgm.volume < 0f) bgm.volume = 0f;

                frame += Time.deltaTime * 60;

                Debug.Log(frame);

                yield return null;

            }



            // bgmstop is false when PlayBGM took over during the fade, so the source is left to
            // it.
            if (!bgmstop) { yield break; }

            bgm.volume = 0;

            bgm.Stop();

            bgm.clip = null;

            playingBGMName = string.Empty;

        }

        else

        {

            // When nothing is playing, this only waits a frame; the clip and playingBGMName are
            // left as they are.
            yield return null;

        }

    }





    /// <summary>
    /// pause=false calls Play rather than UnPause; UnPauseBGM is the UnPause path.
    /// </summary>
    public IEnumerator PauseBGM(bool pause = true)

    {

        if (pause)

        {

            bgm.Pause();

        }

        else

        {

            bgm.Play();

        }

        yield return null;

    }



    public IEnumerator UnPauseBGM()

    {

        bgm.UnPause();

        yield return null;

    }



    public bool GetBGMisPlaying()

    {

        return bgm.isPlaying;

    }





    public float GetBGMTime()

    {

        return bgm.time;

    }



    public void SetBGMLooping(bool loop)

    {

        bgm.loop = loop;

    }


    public void PlaySEStart(string sounddata, int channel = 0)
    {
        StartCoroutine(PlaySE(sounddata, channel));
    }

    /// <summary>
    /// Loads an SE with the same source order as PlayVoice, using SeFilePath and Resources "se/",
    /// and plays it once on seArray[channel]. A missing clip leaves the channel untouched.
    /// </summary>
    public IEnumerator PlaySE(string sounddata, int channel = 0)
    {

        UnityWebRequest requestM = null;
        AudioClip _audioclip = null;

        if ((preViewMode == WebPreViewScript.PreViewMode.Server))
        {
            requestM = GetUnityWebRequestMultimediaAudioClip(preViewFileURL + preViewFileDir_SE + sounddata);
            yield return requestM.Send();
            if (!requestM.isHttpError && !requestM.isNetworkError)
            {
                _audioclip = DownloadHandlerAudioClip.GetContent(requestM);
            }
        }
        else if (preViewMode == PreViewMode.ServerAndLocalAndBuildIn)
        {
            requestM = GetUnityWebRequestMultimediaAudioClip(preViewFileURL + preViewFileDir_SE + sounddata);
            yield return requestM.Send();
            if (!requestM.isHttpError && !requestM.isNetworkError)
            {
                _audioclip = DownloadHandlerAudioClip.GetContent(requestM);
            }

            if (_audioclip == null)
            {
                requestM = GetUnityWebRequestMultimediaAudioClip(FileManager.URI + filemanager.SeFilePath(sounddata));
                yield return requestM.Send();
                if (!requestM.isNetworkError)
                {
                    _audioclip = DownloadHandlerAudioClip.GetContent(requestM);
                }
            }

            if (_audioclip == null)
            {
                IEnumerator coroutine = MyAssetBundleManager.GetAssetBundleSEAsync(Path.GetFileNameWithoutExtension(sounddata));
                yield return StartCoroutine(coroutine);
                _audioclip = (AudioClip)coroutine.Current;
                if (_audioclip == null)
                {
                    ResourceRequest resReq = Resources.LoadAsync<AudioClip>("se/" + Path.GetFileNameWithoutExtension(sounddata));
                    while (!resReq.isDone) { yield return 0; }
                    _audioclip = resReq.asset as AudioClip;
                }
            }
        }
        else if (preViewMode == PreViewMode.LocalAndBuildIn)
        {
            requestM = GetUnityWebRequestMultimediaAudioClip(FileManager.URI + filemanager.SeFilePath(sounddata));
            yield return requestM.Send();
            if (!requestM.isNetworkError)
            {
                _audioclip = DownloadHandlerAudioClip.GetContent(requestM);
            }

            if (_audioclip == null)
            {
                IEnumerator coroutine = MyAssetBundleManager.GetAssetBundleSEAsync(Path.GetFileNameWithoutExtension(sounddata));
                yield return StartCoroutine(coroutine);
                _audioclip = (AudioClip)coroutine.Current;
                if (_audioclip == null)
                {
                    ResourceRequest resReq = Resources.LoadAsync<AudioClip>("se/" + Path.GetFileNameWithoutExtension(sounddata));
                    while (!resReq.isDone) { yield return 0; }
                    _audioclip = resReq.asset as AudioClip;
                }
            }
        }
        else
        {
            IEnumerator coroutine = MyAssetBundleManager.GetAssetBundleSEAsync(Path.GetFileNameWithoutExtension(sounddata));
            yield return StartCoroutine(coroutine);
            _audioclip = (AudioClip)coroutine.Current;
            if (_audioclip == null)
            {
                ResourceRequest resReq = Resources.LoadAsync<AudioClip>("se/" + Path.GetFileNameWithoutExtension(sounddata));
                while (!resReq.isDone) { yield return 0; }
                _audioclip = resReq.asset as AudioClip;
            }
        }

        if (_audioclip == null)
        {
            yield break;
        }

        seArray[channel].clip = _audioclip;
        // Resetting the volume to 1 undoes an earlier StopSE fade, which leaves the source at
        // volume 0; the yield waits one frame before Play.
        yield return seArray[channel].volume = 1.0f;
        seArray[channel].Play();
    }
    public void PlayLSEStart(string sounddata, int channel = 0)
    {
        StartCoroutine(PlayLSE(sounddata, channel));
    }
    /// <summary>
    /// Uses the same loading chain as PlaySE but plays on lseArray[channel], whose sources loop
    /// (set in Init) until StopLSE, PauseLSE or another clip replaces them.
    /// </summary>
    public IEnumerator PlayLSE(string sounddata, int channel = 0)
    {
        UnityWebRequest requestM = null;
        AudioClip _audioclip = null;

        if ((preViewMode == WebPreViewScript.PreViewMode.Server))
        {
            requestM = GetUnityWebRequestMultimediaAudioClip(preViewFileURL + preViewFileDir_SE + sounddata);
            yield return requestM.Send();
            if (!requestM.isHttpError && !requestM.isNetworkError)
            {
                _audioclip = DownloadHandlerAudioClip.GetContent(requestM);
            }
        }
        else if (preViewMode == PreViewMode.ServerAndLocalAndBuildIn)
        {
            requestM = GetUnityWebRequestMultimediaAudioClip(preViewFileURL + preViewFileDir_SE + sounddata);
            yield return requestM.Send();
            if (!requestM.isHttpError && !requestM.isNetworkError)
            {
                _audioclip = DownloadHandlerAudioClip.GetContent(requestM);
            }

            if (_audioclip == null)
            {
                requestM = GetUnityWebRequestMultimediaAudioClip(FileManager.URI + filemanager.SeFilePath(sounddata));
                yield return requestM.Send();
                if (!requestM.isNetworkError)
                {
                    _audioclip = DownloadHandlerAudioClip.GetContent(requestM);
                }
            }

            if (_audioclip == null)
            {
                IEnumerator coroutine = MyAssetBundleManager.GetAssetBundleSEAsync(Path.GetFileNameWithoutExtension(sounddata));
                yield return StartCoroutine(coroutine);
                _audioclip = (AudioClip)coroutine.Current;
                if (_audioclip == null)
                {
                    ResourceRequest resReq = Resources.LoadAsync<AudioClip>("se/" + Path.GetFileNameWithoutExtension(sounddata));
                    while (!resReq.isDone) { yield return 0; }
                    _audioclip = resReq.asset as AudioClip;
                }
            }
        }
        else if (preViewMode == PreViewMode.LocalAndBuildIn)
        {
            requestM = GetUnityWebRequestMultimediaAudioClip(FileManager.URI + filemanager.SeFilePath(sounddata));
            yield return requestM.Send();
            if (!requestM.isNetworkError)
            {
                _audioclip = DownloadHandlerAudioClip.GetContent(requestM);
            }

            if (_audioclip == null)
            {
                IEnumerator coroutine = MyAssetBundleManager.GetAssetBundleSEAsync(Path.GetFileNameWithoutExtension(sounddata));
                yield return StartCoroutine(coroutine);
                _audioclip = (AudioClip)coroutine.Current;
                if (_audioclip == null)
                {
                    ResourceRequest resReq = Resources.LoadAsync<AudioClip>("se/" + Path.GetFileNameWithoutExtension(sounddata));
                    while (!resReq.isDone) { yield return 0; }
                    _audioclip = resReq.asset as AudioClip;
                }
            }
        }
        else
        {
            IEnumerator coroutine = MyAssetBundleManager.GetAssetBundleSEAsync(Path.GetFileNameWithoutExtension(sounddata));
            yield return StartCoroutine(coroutine);
            _audioclip = (AudioClip)coroutine.Current;
            if (_audioclip == null)
            {
                ResourceRequest resReq = Resources.LoadAsync<AudioClip>("se/" + Path.GetFileNameWithoutExtension(sounddata));
                while (!resReq.isDone) { yield return 0; }
                _audioclip = resReq.asset as AudioClip;
            }
        }

        if (_audioclip == null)
        {
            yield break;
        }

        lseArray[channel].clip = _audioclip;
        yield return lseArray[channel].volume = 1.0f;
        lseArray[channel].Play();
    }

    /// <summary>
    /// Plays the clip once on the shared se source through PlayOneShot, so overlapping calls do not
    /// cut each other off, and also stores it in the next ring slot. A call written PlaySE(clip)
    /// binds to this overload, because C# prefers the candidate that needs no default arguments.
    /// </summary>
    public IEnumerator PlaySE(AudioClip clip)

    {



        audioClip[secount] = clip;

        // Yielding the clip waits one frame before playing.
        yield return clip;



        se.volume = 1.0f;

        se.PlayOneShot(audioClip[secount]);

        secount++;

        // secount runs from 0 to 7, so the ninth call reuses slot 0.
        if (secount >= audioClip.Count)

            secount = 0;

    }



    /// <summary>
    /// Replaces the chosen channel's clip; a null clip is still assigned before the early return.
    /// </summary>
    public IEnumerator PlaySE(AudioClip clip, int channel = 0)

    {



        seArray[channel].clip = clip;

        if (seArray[channel].clip == null) yield break;



        yield return seArray[channel].volume = 1.0f;

        seArray[channel].Play();



        yield return null;



    }



    public IEnumerator PlayLSE(AudioClip clip, int channel = 0)

    {



        lseArray[channel].clip = clip;

        if (lseArray[channel].clip == null) yield break;



        yield return lseArray[channel].volume = 1.0f;

        lseArray[channel].Play();



        yield return null;



    }



    /// <summary>
    /// Starts the fade on the channel and returns after one frame, without waiting for the fade to
    /// end.
    /// </summary>
    public IEnumerator StopSE(int channel = 0, int time = 0)

    {

        StartCoroutine(StopSE(seArray[channel], time));

        yield return null;

    }



    public IEnumerator StopLSE(int channel = 0, int time = 0)

    {

        StartCoroutine(StopSE(lseArray[channel], time));

        yield return null;

    }



    /// <summary>
    /// The loop indexes lseArray with seArray's index, which covers both arrays only because the
    /// channel counts are equal; the shared lse and se sources are faded too.
    /// </summary>
    public IEnumerator StopSEAll(int time = 0)

    {

        for (int i = 0; i < seArray.Length; i++)

        {

            StartCoroutine(StopSE(seArray[i], time));

            StartCoroutine(StopSE(lseArray[i], time));

        }

        StartCoroutine(StopSE(lse, time));

        StartCoroutine(StopSE(se, time));

        yield return null;

    }



    /// <summary>
    /// Each frame lowers the volume by volume / time * 60 * (60 / targetFrameRate) * deltaTime *
    /// 60, then stops the source and leaves it at volume 0. A source already at volume 0 is stopped
    /// at once.
    /// </summary>
    IEnumerator StopSE(AudioSource source, int time = 0)

    {

        float volume = source.volume;

        while (source.volume != 0f && !float.IsNaN(source.volume))

        {

            // Example at targetFrameRate 60 with deltaTime 1/60: time 600 removes a tenth of the
            // starting volume per frame, ten frames in all. With time 0 the float division gives
            // infinity, the volume clamps to 0 in the first step, and Stop runs on the next frame.
            source.volume -= (volume / time * (60f * (60f / Application.targetFrameRate))) * (Time.deltaTime * 60f);

            if (source.volume < 0)

                source.volume = 0;

            yield return null;

        }

        source.Stop();

    }



    public void PauseSE(int channel = 0)

    {

        seArray[channel].Pause();

    }



    public void PauseLSE(int channel = 0)

    {

        lseArray[channel].Pause();

    }



    /// <summary>
    /// Only the channel arrays are paused here; the shared se, lse and system sources are not
    /// touched.
    /// </summary>
    public void PauseSEAll()

    {

        for (int i = 0; i < seArray.Length; i++)

        {

            seArray[i].Pause();

            lseArray[i].Pause();

        }

    }



    public void UnPauseSE(int channel = 0)

    {

        seArray[channel].UnPause();

    }



    public void UnPauseLSE(int channel = 0)

    {

        lseArray[channel].UnPause();

    }



    public void UnPauseSEAll()

    {

        for (int i = 0; i < seArray.Length; i++)

        {

            seArray[i].UnPause();

            lseArray[i].UnPause();

        }

    }



    /// <summary>
    /// Returns the live array, not a copy, so callers see and can change the channel sources
    /// directly.
    /// </summary>
    public AudioSource[] GetPlaySE()

    {

        return seArray;

    }



    public AudioSource[] GetPlayLSE()

    {

        return lseArray;

    }



    public void PlaySysSEStart(string sounddata)
    {
        StartCoroutine(PlaySysSE(sounddata));
    }

    /// <summary>
    /// Prefers a clip preloaded by Init under the file name without extension, then a local file
    /// through WWW, then an asset bundle, then Resources "sysse/" with the name exactly as passed.
    /// Each hit plays once on sysse and advances the eight-slot ring index.
    /// </summary>
    public IEnumerator PlaySysSE(string sounddata)

    {

        AudioClip _audioclip = null;



        // Both "sysse_ok.wav" and "sysse_ok" find the preloaded clip, because the extension is
        // stripped before the lookup.
        audioClipDic.TryGetValue(Path.GetFileNameWithoutExtension(sounddata), out _audioclip);



        if (_audioclip != null)

        {

            sysaudioClip[syssecount] = _audioclip;

            sysse.volume = 1.0f;

            sysse.PlayOneShot(sysaudioClip[syssecount]);

            syssecount++;

            if (syssecount >= sysaudioClip.Count)

                syssecount = 0;

        }

        else if (filemanager.FileExists(sounddata))

        {

            WWW www = new WWW(FileManager.URI + filemanager.FilePath(sounddata));

            yield return www;

            sysaudioClip[syssecount] = www.GetAudioClip();

            sysse.volume = 1.0f;

            sysse.PlayOneShot(sysaudioClip[syssecount]);

            syssecount++;

            if (syssecount >= sysaudioClip.Count)

                syssecount = 0;



            www.Dispose();

        }

        else

        {

            IEnumerator coroutine = MyAssetBundleManager.GetAssetBundleSysSEAsync(Path.GetFileNameWithoutExtension(sounddata));
            yield return StartCoroutine(coroutine);
            _audioclip = (AudioClip)coroutine.Current;

            if (_audioclip == null)

            {

                ResourceRequest _resReq = Resources.LoadAsync<AudioClip>("sysse/" + sounddata);

                while (!_resReq.isDone) { yield return 0; }



                _audioclip = _resReq.asset as AudioClip;

            }



            if (_audioclip == null) yield break;



            sysaudioClip[syssecount] = _audioclip;

            sysse.volume = 1.0f;

            sysse.PlayOneShot(sysaudioClip[syssecount]);

            syssecount++;

            if (syssecount >= sysaudioClip.Count)

                syssecount = 0;

        }



        yield return null;

    }



    /// <summary>
    /// Plays the given clip once on sysse after a one-frame wait, using the same ring index as the
    /// string overload.
    /// </summary>
    public IEnumerator PlaySysSE(AudioClip clip)

    {

        sysaudioClip[syssecount] = clip;

        yield return sysse.volume = 1.0f;

        sysse.PlayOneShot(sysaudioClip[syssecount]);

        syssecount++;



        if (syssecount >= sysaudioClip.Count)

            syssecount = 0;

    }



    public static string voicename;

    public void PlaySysVoiceStart(string sounddata)
    {
        StartCoroutine(PlaySysVoice(sounddata));
    }

    /// <summary>
    /// When prefixes are loaded, the name gets one as a prefix. A sysvoiceCharaNo equal to the
    /// prefix count picks one at random; any other value is used as an index and must lie from 0 to
    /// count-1. With prefixes "a" and "b", sysvoiceCharaNo 2 and the name "title", the result is
    /// "a_title" or "b_title".
    /// </summary>
    public IEnumerator PlaySysVoice(string sounddata)

    {

        if (sysvoiceCharaFilePreFix.Count != 0)

        {

            int voicecharano = 0;

            if (sysvoiceCharaNo == sysvoiceCharaFilePreFix.Count)

            { //RANDOM

                // The integer Range excludes its maximum, so every prefix index can be drawn and
                // none beyond it.
                voicecharano = UnityEngine.Random.Range(0, sysvoiceCharaFilePreFix.Count);

            }

            else

            {

                voicecharano = sysvoiceCharaNo;

            }

            sounddata = sysvoiceCharaFilePreFix[voicecharano] + "_" + sounddata;

        }



        if (filemanager.FileExists(sounddata))

        {

            WWW www = new WWW(FileManager.URI + filemanager.FilePath(sounddata));

            yield return www;

            sysvoiceaudioClip[sysvoicecount] = www.GetAudioClip();

            sysvoice.volume = 1.0f;

            // Stopping first means only one system voice sounds at a time, unlike the system SE
            // path.
            sysvoice.Stop();

            sysvoice.PlayOneShot(sysvoiceaudioClip[sysvoicecount]);

            if (sysvoicecount >= sysvoiceaudioClip.Count)

                sysvoicecount = 0;



            www.Dispose();

        }

        else

        {

            // The Resources path is the prefixed name as it stands, with no folder added.
            ResourceRequest resReq = Resources.LoadAsync<AudioClip>(sounddata);

            while (!resReq.isDone) { yield return 0; }

            sysvoiceaudioClip[sysvoicecount] = resReq.asset as AudioClip;

            sysvoice.volume = 1.0f;

            sysvoice.Stop();

            sysvoice.PlayOneShot(sysvoiceaudioClip[sysvoicecount]);

            if (sysvoicecount >= sysvoiceaudioClip.Count)

                sysvoicecount = 0;

        }

        yield return null;

    }



    public bool GetSysVoiceisPlaying()

    {

        return sysvoice.isPlaying;

    }



    /// <summary>
    /// Builds a clip request with AudioType.UNKNOWN. A URL without an extension gets ".wav"
    /// appended, so "voice01" becomes "voice01.wav" while "voice01.ogg" is left alone.
    /// </summary>
    public UnityWebRequest GetUnityWebRequestMultimediaAudioClip(string url)

    {

        if (System.IO.Path.GetExtension(url) != null && System.IO.Path.GetExtension(url) != "")

        {

            return UnityWebRequestMultimedia.GetAudioClip(url, AudioType.UNKNOWN);

        }

        else

        {

            return UnityWebRequestMultimedia.GetAudioClip(url + ".wav", AudioType.UNKNOWN);

        }

    }

    static Dictionary<string, int> pv = new Dictionary<string, int>();

    /// <summary>
    /// Stops voice channel 0 and the BGM at once and starts zero-length fades on the SE sources;
    /// other voice channels and the system sources are not touched.
    /// </summary>
    public void StopAllAudio()
    {

        StopVoice();
        StartCoroutine(StopBGM(0));
        StartCoroutine(StopSEAll(0));
        StartCoroutine(StopLSE(0, 0));
    }

    /// <summary>
    /// Pauses voice channel 0, the BGM and the SE channel arrays; UnPauseAllAudio undoes the same
    /// set.
    /// </summary>
    public void PauseAllAudio()
    {

        PauseVoice();
        StartCoroutine(PauseBGM());
        PauseSEAll();
    }

    public void UnPauseAllAudio()
    {

        UnPauseVoice();
        StartCoroutine(UnPauseBGM());
        UnPauseSEAll();
    }
}
