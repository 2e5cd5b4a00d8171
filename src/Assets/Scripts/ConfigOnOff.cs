/*
 * A two-state toggle whose value (0 or 1) mirrors one setting picked by flags, checked in this
 * order: a mixer group's voice volume, ADVManager.forceskip or PlayerFaceConfig.faceON. The value
 * is reloaded from that setting in Awake, in OnEnable, and in every Update and FixedUpdate while
 * Config.initConfig is set. Unless Config.upDateStop is set, Update reads horizontal moves from
 * the shared button/slider event and writes an in-range change back to the setting.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigOnOff : MonoBehaviour {
	private AudioManager audiomanager;

	public MyButtonSliderEvent mybutontslider;
	public bool isVoice;
	public string VoiceGroup;
    public bool isSkipMode;
    public bool isFaceWindow;

	public GameObject on;
	public GameObject off;

	[Range(0,1)] public int value;

	int time;
	int wait;

	// Input actions
	[Tooltip("Input manager horizontal axis to use for UI navigation.")]
	public string m_HorizontalAxis = "Horizontal";
	[Tooltip("Input manager vertical axis to use for UI navigation.")]
	public string m_VerticalAxis = "Vertical";

	void Awake()
	{
		audiomanager = AudioManager.Instance;

		if(isVoice)
		{
			float vol;
			AudioManager.Mixer.GetFloat (VoiceGroup + "Volume", out vol);
			// The mixer holds decibels; 10^(dB/20) gives linear gain and the int cast truncates,
			// so only 0 dB reads as 1, and anything quieter, such as -80 dB (0.0001), reads as 0.
			value = (int)Mathf.Pow (10f, vol / 20f);
		}
		else if (isSkipMode)
		{
			if (ADVManager.forceskip)
				value = 1;
			else
				value = 0;
		}
        else if (isFaceWindow)
        {
            if (PlayerFaceConfig.faceON)
                value = 1;
            else
                value = 0;
        }
    }

    private void OnEnable()
    {
        if (isVoice)
        {
            float vol;
            AudioManager.Mixer.GetFloat(VoiceGroup + "Volume", out vol);
            value = (int)Mathf.Pow(10f, vol / 20f);
        }
        else if (isSkipMode)
        {
            if (ADVManager.forceskip)
                value = 1;
            else
                value = 0;
        }
        else if (isFaceWindow)
        {
            if (PlayerFaceConfig.faceON)
                value = 1;
            else
                value = 0;
        }
    }

    // Use this for initialization
    void Start () {
		time = 0;
		wait = 5;
	}

	// Update is called once per frame
	void Update () {

		if (Config.initConfig) {
			Init ();
		}

		if (!Config.upDateStop) {
			Active ();
		}
	}

	void FixedUpdate () {
		if (Config.initConfig) {
			Init ();
		}
	}

	void Init () {
		if (isVoice) {
			float vol;
			AudioManager.Mixer.GetFloat (VoiceGroup + "Volume", out vol);
			value = (int)Mathf.Pow (10f, vol / 20f);
		} else if (isSkipMode) {
			if (ADVManager.forceskip)
				value = 1;
			else
				value = 0;
		} else if (isFaceWindow)
        {
            if (PlayerFaceConfig.faceON)
                value = 1;
            else
                value = 0;
        }
    }

	void Active () {

		Vector2 vec = mybutontslider.GetMove ();

		if (vec.x != 0f) {
			// Subtracting means a positive x lowers the value. A move that would leave 0..1 is
			// clamped and ignored: no write, no sound, no change flag. Any in-range result, even
			// from an x that truncates to 0, re-applies the setting and plays the confirm sound.
			value -= (int)vec.x;
			if (value > 1)
				value = 1;
			else if (value < 0) {
				value = 0;
			}
			else {
				// Marks the settings as changed for Config.
				Config.changeParam = true;

				if(isVoice)
					VoiceUpDate ();
				else if(isSkipMode)
					SkipModeUpDate ();
                else if (isFaceWindow)
                    FaceWindowUpDate();

                StartCoroutine(audiomanager.PlaySysSE("sysse_ok"));
			}
			time = 0;
		}

		time++;

        if (Input.GetButtonDown("Circle"))
        {
        }
        else if (Input.GetKeyDown(KeyCode.Return))
        {
        }
	}

	void VoiceUpDate(){
		// Value 1 maps to 0 dB, and value 0 is clamped to 0.0001, which is -80 dB, the bottom of
		// the mixer range.
		float volume = Mathf.Clamp ((float)value, 0.0001f, 1f);
		float vol = 20f * Mathf.Log10 (volume);
		AudioManager.Mixer.SetFloat (VoiceGroup + "Volume", Mathf.Clamp (vol, -80f, 0f));
	}

	void SkipModeUpDate(){
		if (value == 0)
			ADVManager.forceskip = false;
		else
			ADVManager.forceskip = true;
	}

    void FaceWindowUpDate()
    {
        if (value == 0)
            PlayerFaceConfig.faceON = false;
        else
            PlayerFaceConfig.faceON = true;
    }

    public int GetValue()
	{
		return value;
	}
}
