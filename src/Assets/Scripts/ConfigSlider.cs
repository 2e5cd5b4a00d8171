/*
 * A UI slider bound to one of six settings chosen by flags: the voice, BGM or SE mixer volume, or
 * one of three ADVManager message values. OnEnable loads the setting into the slider as a fraction
 * of its maximum, and the Slider_ handlers write back from the slider passed to them. With no flag
 * set, the slider is set to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigSlider : MonoBehaviour
{
    public bool messageTextTransparent;
    public bool messageTransparent;
    public bool messageSpeed;
 
	public bool voice;
	public bool bgm;
	public bool se;

	Slider slider;

	void Awake()
	{
		slider = GetComponent<Slider> ();
	}

	void Start()
	{

	}

	void OnEnable()
	{
		float MAXVol = 1f;
		float vol = 1f;
		if (voice) {
			MAXVol = 1f;
			AudioManager.Mixer.GetFloat ("VOICEVolume", out vol);
			// Converts mixer decibels back to linear gain.
			vol = Mathf.Pow (10f, vol / 20f);
		}else if (bgm) {
			MAXVol = AudioManager.bgmMaxVol;
			AudioManager.Mixer.GetFloat ("BGMVolume", out vol);
			vol = Mathf.Pow (10f, vol / 20f);
		}else if (se) {
			MAXVol = AudioManager.seMaxVol;
			AudioManager.Mixer.GetFloat ("SEVolume", out vol);
			vol = Mathf.Pow (10f, vol / 20f);
		} else if (messageTransparent) {
            MAXVol = 1f;
            vol = ADVManager.messageTransparent;
        }
        else if (messageSpeed) {
            MAXVol = 1f;
            vol = ADVManager.messageSpeed;
        }
        else if (messageTextTransparent)
        {
            MAXVol = 1f;
            vol = ADVManager.messageTextTransparent;
        }

		// For BGM with bgmMaxVol 0.5 and the mixer at about -6.02 dB, the gain is 0.5 and the
		// slider shows 1, the inverse of Slider_BGM.
		slider.value = (vol / MAXVol);
	}

    public void Slider_MessageTextTransparent(Slider slider)
    {
        ADVManager.messageTextTransparent = slider.value;
    }

    public void Slider_MessageTransparent(Slider slider)
    {
        ADVManager.messageTransparent = slider.value;
    }

    public void Slider_MessageSpeed(Slider slider)
    {
        ADVManager.messageSpeed = slider.value;
    }

    public void Slider_VOICE (Slider slider)
    {
		float volume = Mathf.Clamp(slider.value,0.0001f,1f);
		float vol = 20f * Mathf.Log10(volume);
		AudioManager.Mixer.SetFloat("VOICEVolume",Mathf.Clamp(vol,-80f,0f));
	}

	public void Slider_BGM (Slider slider)
    {
		// Scales the slider to the group maximum and clamps away zero so Log10 stays finite; a
		// slider at 0 gives -80 dB.
		float volume = Mathf.Clamp(slider.value * AudioManager.bgmMaxVol,0.0001f,AudioManager.bgmMaxVol);
		float vol = 20f * Mathf.Log10(volume);
		AudioManager.Mixer.SetFloat("BGMVolume",Mathf.Clamp(vol,-80f,0f));
	}

	public void Slider_SE (Slider slider)
    {
		float volume = Mathf.Clamp(slider.value * AudioManager.seMaxVol,0.0001f,AudioManager.seMaxVol);
		float vol = 20f * Mathf.Log10(volume);
		AudioManager.Mixer.SetFloat("SEVolume",Mathf.Clamp(vol,-80f,0f));
	}
}
