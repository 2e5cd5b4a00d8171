/*
 * Fills the login bonus popup from the schedule held in NBPTMainSystem.loginBonusGet and grants an
 * extra reward after a rewarded video. SetLoginBonusPOP runs from Awake and picks today's entry
 * and the following days' entries. Once the fixed loginBonus list runs out, it falls back to the
 * repeating loginLoop list. ShowAds asks for the video, and Update polls the static
 * addBonusItemStart flag to run AddBonusItem. AddBonusItem calls the server in a fixed order,
 * fills the reward popup and records the reward in PlayerPrefs, so later Awake calls hide the
 * getMore button.
 */
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using AWSI = Amazon.CognitoIdentity;
using AWSS3 = Amazon.S3;
using Debug = UnityEngine.Debug;

//----------------------------
public class LoginBonusManager : MonoBehaviour
{
    public GameObject                   watchPOPObj;
    public GameObject                   watchedPOPObj;
    public ShowRewardedVideoScript      showRewordedVideoScript;
    public Image                        todayLoginBonusImage;
    public Text                         loginBonusText;
    public Text                         loginBonusNumText;

    public Image[]                      sinceTomorrowLoginBonusImage;
    public Text[]                       sinceTomorrowLoginBonusNumText;

    public Image                        rewardItemImage;
    public Text                         rewardText;
    public Text                         rewardNumText;
    public Button                       getMore;

    /// <summary>
    /// Public static flags shared by every instance; ShowAds raises showRewordedVideoStart before
    /// asking for the video, and Update polls addBonusItemStart each frame.
    /// </summary>
    public static bool                  showRewordedVideoStart = false;
    public static bool                  addBonusItemStart = false;

    void Awake()
    {
        SetLoginBonusPOP();

        //視聴済みに応じたPOPを表示する
        if (PlayerPrefs.GetInt("nbpt_loginbonus_ad_reward", 0) != 0)
        {
            // Once AddBonusItem has stored a nonzero value under this key, the button for watching
            // another video stays hidden.
            getMore.gameObject.SetActive(false);
        }
    }

    //---------------------------
    void Start ()
    {
	}

    //---------------------------
    void Update ()
    {
        // The flag is cleared right after the coroutine starts, so one raised flag starts
        // AddBonusItem once rather than every frame.
        if(addBonusItemStart)
        {
            StartCoroutine(AddBonusItem());

            addBonusItemStart = false;
        }
    }

    public void ShowAds()
    {
        // Does nothing when no video script is assigned in the inspector.
        if(showRewordedVideoScript!=null)
        {
            showRewordedVideoStart = true;

            showRewordedVideoScript.ShowRewardedVideo("LoginBonus");
        }
    }

    //----------------
    public void SetLoginBonusPOP()
    {
        int                     currentDay = 0;
        string                  filename = string.Empty;


        // Days are 1-based: day 1 reads index 0, so currentDay must be at least 1 for the indexing
        // below.
        currentDay = NBPTMainSystem.loginBonusGet.currentDay.Value;

        //本日分のセット
        if (currentDay <= NBPTMainSystem.loginBonusGet.loginBonus.Length)
        {
            // Within the fixed schedule the day maps straight to loginBonus[currentDay - 1]; only
            // the file name without folder or extension is kept, because that is the key for the
            // sprite atlas lookup.
            filename = Path.GetFileNameWithoutExtension(NBPTMainSystem.loginBonusGet.loginBonus[currentDay - 1].presentImagePath);

            loginBonusText.text = NBPTMainSystem.loginBonusGet.loginBonus[currentDay - 1].presentDescription;

            if (NBPTMainSystem.loginBonusGet.loginBonus[currentDay - 1].itemCount!=null)
            {
                // A missing count leaves the number label empty instead of showing a multiplier.
                loginBonusNumText.text = "×" + NBPTMainSystem.loginBonusGet.loginBonus[currentDay - 1].itemCount;
            }
            else
            {
                loginBonusNumText.text = string.Empty;
            }
        }
        else
        {
            int loop = 0;

            // Past the fixed list, the day cycles through loginLoop with a 1-based position. With
            // 7 fixed days and a loop of 3, day 8 gives 1 (loginLoop[0]), and day 10 gives 0,
            // which the next check turns into 3 (loginLoop[2]).
            loop =  (currentDay - NBPTMainSystem.loginBonusGet.loginBonus.Length) % NBPTMainSystem.loginBonusGet.loginLoop.Length;

            if (loop == 0)
            {
                loop = NBPTMainSystem.loginBonusGet.loginLoop.Length;
            }

            filename = Path.GetFileNameWithoutExtension(NBPTMainSystem.loginBonusGet.loginLoop[loop - 1].presentImagePath);

            loginBonusText.text = NBPTMainSystem.loginBonusGet.loginLoop[loop - 1].presentDescription;

            if (NBPTMainSystem.loginBonusGet.loginLoop[loop - 1].itemCount != null)
            {
                loginBonusNumText.text = "×" + NBPTMainSystem.loginBonusGet.loginLoop[loop - 1].itemCount;
            }
            else
            {
                loginBonusNumText.text = string.Empty;
            }
        }

        // The main atlas is tried first and the initial-data atlas only if that gives nothing; if
        // neither holds the name, the image gets a null sprite.
        Sprite tmpSprite = null;

        if (SpriteAtlasManager.spriteAtlas != null)
        {
            tmpSprite = SpriteAtlasManager.spriteAtlas.GetSprite(filename);
        }

        if (tmpSprite == null)
        {
            if (SpriteAtlasManager.spriteAtlas_InitialData != null)
            {
                tmpSprite = SpriteAtlasManager.spriteAtlas_InitialData.GetSprite(filename);
            }
        }

        this.todayLoginBonusImage.sprite = tmpSprite;

        //明日以降
        for (int i =0; i< this.sinceTomorrowLoginBonusImage.Length;i++)
        {
            //明日分のインデックス取得
            int nextDay = currentDay + i + 1;

            // Preview slot i shows day currentDay + i + 1, so slot 0 is tomorrow. The count labels
            // use the same i, so sinceTomorrowLoginBonusNumText needs at least as many entries as
            // the image array. No description text is set for these days.
            if (nextDay <= NBPTMainSystem.loginBonusGet.loginBonus.Length)
            {
                filename = Path.GetFileNameWithoutExtension(NBPTMainSystem.loginBonusGet.loginBonus[nextDay - 1].presentImagePath);

                if (NBPTMainSystem.loginBonusGet.loginBonus[nextDay - 1].itemCount != null)
                {
                    sinceTomorrowLoginBonusNumText[i].text = "×" + NBPTMainSystem.loginBonusGet.loginBonus[nextDay - 1].itemCount;
                }
                else
                {
                    sinceTomorrowLoginBonusNumText[i].text = string.Empty;
                }
            }
            else
            {
                int loop = 0;

                // Same cyclic mapping as for today, applied to the future day.
                loop = (nextDay - NBPTMainSystem.loginBonusGet.loginBonus.Length) % NBPTMainSystem.loginBonusGet.loginLoop.Length;

                if (loop == 0)
                {
                    loop = NBPTMainSystem.loginBonusGet.loginLoop.Length;
                }

                filename = Path.GetFileNameWithoutExtension(NBPTMainSystem.loginBonusGet.loginLoop[loop - 1].presentImagePath);

                if (NBPTMainSystem.loginBonusGet.loginLoop[loop - 1].itemCount != null)
                {
                    sinceTomorrowLoginBonusNumText[i].text = "×" + NBPTMainSystem.loginBonusGet.loginLoop[loop - 1].itemCount;
                }
                else
                {
                    sinceTomorrowLoginBonusNumText[i].text = string.Empty;
                }
            }

            // Reset so that a sprite from the previous slot is not carried over when both atlas
            // lookups miss.
            tmpSprite = null;

            if (SpriteAtlasManager.spriteAtlas != null)
            {
                tmpSprite = SpriteAtlasManager.spriteAtlas.GetSprite(filename);
            }

            if (tmpSprite == null)
            {
                if (SpriteAtlasManager.spriteAtlas_InitialData != null)
                {
                    tmpSprite = SpriteAtlasManager.spriteAtlas_InitialData.GetSprite(filename);
                }
            }

            this.sinceTomorrowLoginBonusImage[i].sprite = tmpSprite;
        }
    }

    private IEnumerator AddBonusItem()
    {
        IEnumerator coroutine = null;

        // Disables the shared EventSystem object to block input while the three requests run;
        // every early exit turns it back on.
        NBPTMainSystem.eventSystemObj.SetActive(false);

        //POPの表示前にサーバー情報の更新
        WWWForm form = new WWWForm();

        form = new WWWForm();
        // The first request adds a fixed present. The second then uses the presentID read back
        // from NBPTMainSystem.presentAdd, so the two must run in this order.
        form.AddField("presentID", "login_reward_item001"); //ターゲットプレゼントID
        // Config.GetLanguage returns a suffix such as "_en"; splitting on '_' and taking element 1
        // sends "en".
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);

        coroutine = MyWebRequest.Post("user/present/add", MyWebRequest.ErrorDialogType.OK_RETRY, form,true);
        yield return StartCoroutine(coroutine);
        // The request coroutine ends with a bool as its Current value; false means the request
        // failed, so the flow stops here.
        if (!((bool)coroutine.Current))
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        form = new WWWForm();
        form.AddField("presentID", NBPTMainSystem.presentAdd.presentID); //ターゲットプレゼントID
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);       //返却される説明文の言語として「en or jp」

        coroutine = MyWebRequest.Post("user/present/use", MyWebRequest.ErrorDialogType.OK_RETRY, form,true);
        yield return StartCoroutine(coroutine);
        if (!((bool)coroutine.Current))
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // Refreshes the user status after the present is used and before the reward is shown.
        coroutine = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY, null, true);
        yield return StartCoroutine(coroutine);
        if (!((bool)coroutine.Current))
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        Sprite tmpSprite = null;
        string filename = string.Empty;

        // Only the first item of the present is shown, so items must hold at least one entry; the
        // sprite lookup mirrors SetLoginBonusPOP.
        filename = Path.GetFileNameWithoutExtension(NBPTMainSystem.presentAdd.items[0].itemImagePath);

        Debug.Log(filename);

        if (SpriteAtlasManager.spriteAtlas != null)
        {
            tmpSprite = SpriteAtlasManager.spriteAtlas.GetSprite(filename);
        }

        if (tmpSprite == null)
        {
            if (SpriteAtlasManager.spriteAtlas_InitialData != null)
            {
                tmpSprite = SpriteAtlasManager.spriteAtlas_InitialData.GetSprite(filename);
            }
        }

        rewardItemImage.sprite = tmpSprite;

        rewardText.text = NBPTMainSystem.presentAdd.presentDescription;

        //アイテム個数が設定されていない場合は、"1"を表示しない
        if (NBPTMainSystem.presentAdd.items[0].amount == null)
        {
            rewardNumText.text = string.Empty;
        }
        else
        {
            rewardNumText.text = "×" + NBPTMainSystem.presentAdd.items[0].amount;
        }

        // Swaps the watch prompt for the result popup.
        watchPOPObj.SetActive(false);
        watchedPOPObj.SetActive(true);

        // Saved at once so the reward state survives a restart; Awake reads this key to hide
        // getMore.
        PlayerPrefs.SetInt("nbpt_loginbonus_ad_reward", 1);
        PlayerPrefs.Save();

        NBPTMainSystem.eventSystemObj.SetActive(true);


        yield break;
    }
}
