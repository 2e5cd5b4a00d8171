/*
 * Shows the sprite for the shared system voice character index and cycles that index with
 * horizontal input. The image is refreshed on Awake, on OnEnable and while Config.initConfig is
 * set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfigSystemVoice : MonoBehaviour {
	private AudioManager audiomanager;

	public MyButtonSliderEvent mybutontslider;

	[SerializeField] private Image targetImage;
	[SerializeField] private Sprite[] sprites;

	void Awake()
	{
		audiomanager = AudioManager.Instance;
		targetImage.sprite = sprites[AudioManager.sysvoiceCharaNo];
		// Resizes the Image to the sprite's own pixel size.
		targetImage.SetNativeSize ();
	}

	void OnEnable()
	{
		targetImage.sprite = sprites[AudioManager.sysvoiceCharaNo];
		targetImage.SetNativeSize ();
	}

	// Use this for initialization
	void Start () {
		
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
		targetImage.sprite = sprites[AudioManager.sysvoiceCharaNo];
		targetImage.SetNativeSize ();
	}

	void Active () {
		Vector2 vec = mybutontslider.GetMove ();

		if (vec.x != 0f) {
			Config.changeParam = true;
			//サウンド再生
			bool se = true;
			if(se)
				StartCoroutine(audiomanager.PlaySysSE("sysse_select"));

			// Wraps at both ends with sysvoiceCharaMax as the highest valid index, so sprites
			// needs at least sysvoiceCharaMax + 1 entries; a left move from 0 goes to that
			// maximum.
			if (vec.x < 0f) {
				AudioManager.sysvoiceCharaNo--;
				if (AudioManager.sysvoiceCharaNo < 0)
					AudioManager.sysvoiceCharaNo = AudioManager.sysvoiceCharaMax;
			} else if(vec.x > 0f) {
				AudioManager.sysvoiceCharaNo++;
				if (AudioManager.sysvoiceCharaNo > AudioManager.sysvoiceCharaMax)
					AudioManager.sysvoiceCharaNo = 0;
			}

			targetImage.sprite = sprites[AudioManager.sysvoiceCharaNo];
			targetImage.SetNativeSize ();
		}

        if (Input.GetButtonDown("Circle"))
        {
        }
        else if (Input.GetKeyDown(KeyCode.Return))
        {
        }
	}
}
