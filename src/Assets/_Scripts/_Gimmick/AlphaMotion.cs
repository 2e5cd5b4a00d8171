/*
 * Fades the alpha of a CanvasGroup, an Image, or both on the same object by addalpha per frame
 * after a start delay. motiontype 1 fades up to alphaMax, 2 fades down to zero, 3 bounces between
 * alphaMin and alphaMax, and 0 holds still. Awake and OnEnable record or restore the starting
 * alpha, and may copy the alpha (and, in loop mode, the step direction) from inheritanceObject so
 * this object continues where another left off. Update drives the chosen action until animationend
 * is set. The static Config.upDateStop flag is raised while a fade-in or fade-out runs, and
 * cleared when it ends or the component is disabled.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AlphaMotion : MonoBehaviour
{
    public bool endDisable;
    public float alphaMin;//ループアニメーションの最小透明度
    /// <summary>
    /// Added once per active frame. In loop mode its sign is the direction and LoopAction negates
    /// it at each bound; a fade-out subtracts it, so a positive value fades down.
    /// </summary>
    public float addalpha = 0.01f;//増えるか減るか
    public float alphaMax = 1.0f;//最大の透明度
    /// <summary>
    /// 0 does nothing, 1 fades in, 2 fades out, 3 loops; any other value falls through the switch
    /// and does nothing.
    /// </summary>
    public byte motiontype;//動作切り替え
    public bool _canvasgroup;//キャンバスグループの時
    public bool _image;//Imageの時
    private Image image;
    private CanvasGroup canvasgroup;
    /// <summary>
    /// Set by ShowAction or HideAction on reaching their bound; LoopAction never sets it, so a loop
    /// runs until the component is disabled or SetAnimationEnd is called.
    /// </summary>
    private bool animationend;//アニメーションが終了したかどうか
    public bool inheritance;//引き継ぎフラグ
    public GameObject inheritanceObject;//引き継ぎのオブジェクト
    /// <summary>
    /// Alpha captured in Awake or by InitAlphaUpdate and restored by every OnEnable; when both
    /// flags are set the Image alpha is kept, since it is read second.
    /// </summary>
    private float initalpha;//初期の透明度
    private int framecount;
    private int delayframecount;
    public int delay;
    /// <summary>
    /// Makes Config.upDateStop get cleared only on the first frame after the animation ends, not on
    /// every frame after it.
    /// </summary>
    private bool vitainputchangeOnce;//入出力デバイスを変更させるのが1回だけか
    public bool vitainputNoChange;//入出力デバイスの変更をしない

    // Use this for initialization
    void Awake()
    {
        vitainputchangeOnce = false;
        framecount = 0;
        delayframecount = 0;
        animationend = false;
        image = GetComponent<Image>();
        canvasgroup = GetComponent<CanvasGroup>();
        if (_canvasgroup)
        {
            initalpha = canvasgroup.alpha;
        }
        if (_image)
        {
            initalpha = (image.color).a;
        }
        // When inheriting, take the source's current alpha or colour instead; inheritanceObject
        // must carry the components the flags select.
        if (inheritance)
        {
            if (_canvasgroup)
            {
                canvasgroup.alpha = inheritanceObject.GetComponent<CanvasGroup>().alpha;
            }
            if (_image)
            {
                image.color = inheritanceObject.GetComponent<Image>().color;
            }
            // In loop mode also take the source's current step, sign included, so both objects
            // pulse in the same direction.
            if(motiontype == 3)
            {
                if(inheritanceObject.GetComponent<AlphaMotion>())
                {
                    addalpha = inheritanceObject.GetComponent<AlphaMotion>().GetAddAlpha();
                }
            }
        }
    }

    void Start()
    {
        SceneManager.sceneLoaded += OnSceneLoaded;
    }

    void OnDisable()
    {
        animationend = false;
        // Disabling mid-fade must clear the shared flag here, because the end-of-animation branch
        // in Update that would clear it will not run again.
        Config.upDateStop = false;
    }

    public void OnEnable()
    {
        // Counters reset so each activation waits the delay again from zero and replays the fade
        // from initalpha (or the inherited value).
        vitainputchangeOnce = false;
        framecount = 0;
        delayframecount = 0;
        animationend = false;
        if (_canvasgroup)
        {
            canvasgroup.alpha = initalpha;
        }
        if (_image)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, initalpha);
        }
        if (inheritance)
        {
            if (_canvasgroup)
            {
                canvasgroup.alpha = inheritanceObject.GetComponent<CanvasGroup>().alpha;
            }
            if (_image)
            {
                image.color = inheritanceObject.GetComponent<Image>().color;
            }
            if (motiontype == 3)
            {
                if (inheritanceObject.GetComponent<AlphaMotion>())
                {
                    addalpha = inheritanceObject.GetComponent<AlphaMotion>().GetAddAlpha();
                }
            }
        }
    }

    void OnSceneLoaded(Scene scene, LoadSceneMode sceneMode)
    {
    }

    void Update()
    {
        // With endDisable the component turns itself off one Update after the fade finishes; its
        // OnDisable then clears Config.upDateStop.
        if (animationend && endDisable)
        {
            enabled = false;
            return;
        }
        // Nothing happens on the first Update after enabling, since framecount is still 0, nor
        // before delayframecount reaches delay. For example, delay 3 first steps on the fourth
        // Update (count 3), and delay 0 on the second.
        if (delay <= delayframecount && framecount != 0)
        {
            if (!animationend)
            {
                switch (motiontype)
                {
                    case 0:
                        break;
                    case 1:
                        Config.upDateStop = true;
                        ShowAction();
                        break;
                    case 2:
                        Config.upDateStop = true;
                        HideAction();
                        break;
                    case 3:
                        LoopAction();
                        break;
                }
            }
            else
            {
                if (!vitainputchangeOnce)
                {
                    Config.upDateStop = false;
                    vitainputchangeOnce = true;
                }
            }
        }
        framecount++;
        delayframecount++;
    }
    /// <summary>
    /// Raises alpha by addalpha and clamps it at alphaMax, marking the end there. For example, from
    /// 0 with addalpha 0.01 and alphaMax 1 it takes about 100 steps; the clamp removes float
    /// overshoot.
    /// </summary>
    void ShowAction()
    {
        if (_canvasgroup)
        {
            canvasgroup.alpha = canvasgroup.alpha + addalpha;
            if (canvasgroup.alpha >= alphaMax)
            {
                canvasgroup.alpha = alphaMax;
                animationend = true;
            }
        }
        if (_image)
        {
            // Color is a struct, so only the alpha is changed by building a new Color with the
            // same RGB.
            image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a + addalpha);
            if (image.color.a >= alphaMax)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, alphaMax);
                animationend = true;
            }
        }
    }
    /// <summary>
    /// Lowers alpha by addalpha to a floor of 0 and marks the end there; alphaMin plays no part in
    /// a fade-out.
    /// </summary>
    void HideAction()
    {
        if (_canvasgroup)
        {
            canvasgroup.alpha = canvasgroup.alpha - addalpha;
            if (canvasgroup.alpha <= 0.0f)
            {
                canvasgroup.alpha = 0.0f;
                animationend = true;
            }
        }
        if (_image)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a - addalpha);
            if (image.color.a <= 0.0f)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, 0.0f);
                animationend = true;
            }
        }
    }

    /// <summary>
    /// Ping-pongs: rising past alphaMax or falling past alphaMin clamps the alpha and negates
    /// addalpha. For example, alphaMin 0.3, alphaMax 1 and addalpha 0.02 climbs to 1, falls 0.02
    /// per frame to 0.3, then climbs again. The sign checks leave a value outside the range that is
    /// already heading back to return, rather than flipping it again.
    /// </summary>
    void LoopAction()
    {
        if (_canvasgroup)
        {
            canvasgroup.alpha = canvasgroup.alpha + addalpha;
            if (canvasgroup.alpha >= alphaMax && addalpha > 0)
            {
                canvasgroup.alpha = alphaMax;
                addalpha = addalpha * -1;
            }
            else if (canvasgroup.alpha <= alphaMin && addalpha < 0)
            {
                canvasgroup.alpha = alphaMin;
                addalpha = addalpha * -1;
            }
        }
        if (_image)
        {
            image.color = new Color(image.color.r, image.color.g, image.color.b, image.color.a + addalpha);
            if (image.color.a >= alphaMax && addalpha > 0)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, alphaMax);
                addalpha = addalpha * -1;
            }
            else if (image.color.a <= alphaMin && addalpha < 0)
            {
                image.color = new Color(image.color.r, image.color.g, image.color.b, alphaMin);
                addalpha = addalpha * -1;
            }
        }
    }

    /// <summary>
    /// Read by another AlphaMotion that inherits from this one, so it picks up the current
    /// direction.
    /// </summary>
    public float GetAddAlpha()
    {
        return addalpha;
    }

    public bool GetAnimationEnd()
    {
        return animationend;
    }

    /// <summary>
    /// Setting false on a finished fade resumes stepping from the current alpha on the next frame;
    /// setting true stops stepping and, with endDisable, turns the component off.
    /// </summary>
    public void SetAnimationEnd(bool flag)
    {
        animationend = flag;
    }

    /// <summary>
    /// Re-captures the current alpha as the value every later OnEnable restores.
    /// </summary>
    public void InitAlphaUpdate()
    {
        if (_canvasgroup)
        {
            initalpha = canvasgroup.alpha;
        }
        if (_image)
        {
            initalpha = (image.color).a;
        }
    }
}
