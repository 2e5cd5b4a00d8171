/*
 * Shows the present box and keeps its notification marks current. It fetches the present list into
 * NBPTMainSystem.presentGet and builds one row per present for either the unreceived tab (status
 * 1) or the history tab (status 0). The player can receive presents one at a time or all at once.
 * Each receive posts to the server, refreshes user status and the present list, then removes rows
 * and reruns ChackSurprisedMark to toggle the marks from the cached list. Network steps run as
 * coroutines with the shared EventSystem object disabled, and every exit turns it back on.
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

//----------------
public class MailManager : MonoBehaviour
{
    public GameObject           mailCanvas;
    public ScrollRect           mailScrollRect;
    public GameObject           mailContent;
    public GameObject           mail_item_S_prefab;
    public GameObject           mail_item_S_Recieved_prefab;
    public GameObject           surprisedmark;
    public GameObject           popupSurprisedmark;
    public Button               receiveAll;
    public Text                 historyText;
    public Text                 noUnreceivedText;

    private int                 listStatus;

    /// <summary>
    /// Public static request flag; when it is set, the next Update reruns ChackSurprisedMark, which
    /// clears it again.
    /// </summary>
    public static bool          isChackSurprisedMark = false;

    //--------------------
    private void Awake()
    {
        historyText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.displayHistoryFor14Days);
        noUnreceivedText.text = SystemTextManager.GetSystemTextAutoLanguageSelect(SystemTextManager.systemTextJson.etc.thereAreNoUnreceivedItems);

        // The canvas starts hidden and is shown only after ShowMailCoroutine has fetched and built
        // the list.
        this.mailCanvas.SetActive(false);
    }

    //--------------------
    private void Start ()
    {
        ChackSurprisedMark();
	}

    //--------------------
    private void Update ()
    {
        if(isChackSurprisedMark)
        {
            ChackSurprisedMark();
        }
	}

    //--------------------
    private void ChackSurprisedMark()
    {
        // Starts from the no-presents state. Any present with status 1 turns both marks on and
        // hides the empty message, and the loop stops at the first match.
        isChackSurprisedMark = false;

        this.surprisedmark.SetActive(false);
        this.popupSurprisedmark.SetActive(false);
        this.noUnreceivedText.gameObject.SetActive(true);

        for (int i = 0; i < NBPTMainSystem.presentGet.presents.Length; i++)
        {
            if (NBPTMainSystem.presentGet.presents[i].status==1)
            {
                this.surprisedmark.SetActive(true);
                this.popupSurprisedmark.SetActive(true);
                this.noUnreceivedText.gameObject.SetActive(false);
                break;
            }
        }
    }

    //--------------------
    public void ShowMail()
    {
        NBPTMainSystem.eventSystemObj.SetActive(false);

        // Always opens on the unreceived tab.
        StartCoroutine(ShowMailCoroutine(1));
    }

    //--------------------
    private IEnumerator ShowMailCoroutine(int status)
    {
        IEnumerator coroutine = null;

        NBPTMainSystem.eventSystemObj.SetActive(false);

        // The list is fetched fresh each time the mail screen opens, with a yes/no error dialog on
        // failure.
        coroutine = MyWebRequest.Post("user/present/get", MyWebRequest.ErrorDialogType.YESNO, null, true);
        yield return StartCoroutine(coroutine);
        if (!((bool)coroutine.Current))
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        SetMail(status);

        mailCanvas.SetActive(true);

        // Shown at zero alpha so the rows are laid out while invisible; the canvas must carry a
        // CanvasGroup.
        CanvasGroup cg = mailCanvas.GetComponent<CanvasGroup>();

        cg.alpha = 0;

        //Set内のコンテンツからの計算に１フレーム欲しい
        yield return null;


        // After one frame the content size fitter is forced to recompute its height. The scroll is
        // then set to 1, the top, so the view starts at the first row; another frame passes before
        // the canvas becomes visible.
        mailContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();
        mailScrollRect.verticalNormalizedPosition = 1.0f;

        yield return null;

        cg.alpha = 1;

        NBPTMainSystem.eventSystemObj.SetActive(true);

        yield return null;
    }

    //--------------------
    private void SetMail(int status)
    {
        //子１つ目、２つ目が Panel だったり、なんじゃかんやで 子のリスト取得
        List<GameObject> all = GetAllChildren.GetAll(mailContent);

        //allのリストに入っている全てのゲームオブジェクトを消す
        foreach (GameObject it in all)
        {
            // Destroy in Unity takes effect at the end of the frame, so the old rows still exist
            // while new ones are added in the same frame.
            Destroy(it);
        }

        bool noReceive = false;

        // Walks the array from its last entry to its first, so rows appear in reverse array order.
        // Entries whose status differs from the requested tab are skipped.
        int presentListCount = NBPTMainSystem.presentGet.presents.Length;

        for (int index = presentListCount - 1;index >= 0;index--)
        {
            if (NBPTMainSystem.presentGet.presents[index].status.Value != status)
            {
                continue;
            }

            GameObject obj = null;

            //履歴プレゼントの場合
            if (status == 0)
            {
                if(mail_item_S_Recieved_prefab==null)
                {
                    // When the history prefab is not assigned, it is loaded from Resources on
                    // first use and kept in the field.
                    mail_item_S_Recieved_prefab = Resources.Load<GameObject>("Prefab/Mail/Mail_Item_S_Recieved");
                }

                obj = Instantiate(mail_item_S_Recieved_prefab, new Vector3(0, 0, 0), this.transform.rotation);
            }
            else//未受取の場合
            {
                obj = Instantiate(mail_item_S_prefab, new Vector3(0, 0, 0), this.transform.rotation);
            }

            // Passing false keeps the prefab's local layout values instead of converting its world
            // position into the content's space.
            obj.transform.SetParent(mailContent.transform,false);

            MailItemScript mailItemScript = obj.GetComponent<MailItemScript>();

            if (status == 0)
            {
                // receivedDate is split into date and time on the space, the date parts on '-' and
                // the time parts on ':'. Seconds are parsed as a float with invariant culture and
                // truncated, so "12:34:56.7" gives 56. The value is taken as UTC and shown in
                // device local time.
                int year = int.Parse(NBPTMainSystem.presentGet.presents[index].receivedDate.Split(' ')[0].Split('-')[0]);
                int month = int.Parse(NBPTMainSystem.presentGet.presents[index].receivedDate.Split(' ')[0].Split('-')[1]);
                int day = int.Parse(NBPTMainSystem.presentGet.presents[index].receivedDate.Split(' ')[0].Split('-')[2]);
                
                int hour = int.Parse(NBPTMainSystem.presentGet.presents[index].receivedDate.Split(' ')[1].Split(':')[0]);
                int min = int.Parse(NBPTMainSystem.presentGet.presents[index].receivedDate.Split(' ')[1].Split(':')[1]);
                int sec = (int)float.Parse(NBPTMainSystem.presentGet.presents[index].receivedDate.Split(' ')[1].Split(':')[2], System.Globalization.CultureInfo.InvariantCulture);

                mailItemScript.titleText.text = new System.DateTime(year, month, day, hour, min, sec, System.DateTimeKind.Utc).ToLocalTime()
                    .ToString("yyyy-MM-dd HH:mm:ss");
            }
            else
            { 
                // Unreceived rows show presentDate instead, parsed the same way.
                int year = int.Parse(NBPTMainSystem.presentGet.presents[index].presentDate.Split(' ')[0].Split('-')[0]);
                int month = int.Parse(NBPTMainSystem.presentGet.presents[index].presentDate.Split(' ')[0].Split('-')[1]);
                int day = int.Parse(NBPTMainSystem.presentGet.presents[index].presentDate.Split(' ')[0].Split('-')[2]);

                int hour = int.Parse(NBPTMainSystem.presentGet.presents[index].presentDate.Split(' ')[1].Split(':')[0]);
                int min = int.Parse(NBPTMainSystem.presentGet.presents[index].presentDate.Split(' ')[1].Split(':')[1]);
                int sec = (int)float.Parse(NBPTMainSystem.presentGet.presents[index].presentDate.Split(' ')[1].Split(':')[2], System.Globalization.CultureInfo.InvariantCulture);
                
                //タイムゾーンを指定したDateTimeを生成
                System.DateTime dt1 = new System.DateTime(year, month, day, hour, min, sec, System.DateTimeKind.Utc);

                // Converting the UTC DateTime to a DateTimeOffset gives a zero offset, and
                // ToLocalTime then shifts it into the device's time zone.
                System.DateTimeOffset dto1=(System.DateTimeOffset)dt1;

                UnityEngine.Debug.Log(dto1.ToLocalTime().LocalDateTime);

                mailItemScript.titleText.text =      dto1.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");

            }

            mailItemScript.DescriptionText.text = NBPTMainSystem.presentGet.presents[index].presentDescription;

             var spriteAtlasManager = mailItemScript.itemIconObject.GetComponent<SpriteAtlasManager>();

            // The icon component gets only the file name of the first item's image, so each
            // present needs at least one item.
            spriteAtlasManager.filename = Path.GetFileNameWithoutExtension(NBPTMainSystem.presentGet.presents[index].items[0].itemImagePath);
            spriteAtlasManager.gameObject.SetActive(true);

            if (status == 0)
            {
                mailItemScript.recieveButton.gameObject.SetActive(false);
            }
            else
            {
                noReceive = true;
                // The for-loop variable is shared across iterations, so copying it here gives each
                // listener its own index; obj is already declared per iteration.
                int presentIndex = index;
                mailItemScript.recieveButton.onClick.AddListener(() =>
                {
                    // The present is read from the array when the button is clicked, not when the
                    // row is built.
                    StartCoroutine(ReceiveCoroutine(obj, NBPTMainSystem.presentGet.presents[presentIndex]));
                });
            }
        }

        // The receive-all button appears only on the unreceived tab and is enabled only when at
        // least one row was built; the history tab shows the history note instead.
        if (status == 1)
        {
            receiveAll.gameObject.SetActive(true);
            historyText.gameObject.SetActive(false);

            if(noReceive)
            {
                noUnreceivedText.gameObject.SetActive(false);
                receiveAll.interactable = true;
            }
            else
            {
                noUnreceivedText.gameObject.SetActive(true);
                receiveAll.interactable = false;
            }
        }
        else
        {
            receiveAll.gameObject.SetActive(false);
            historyText.gameObject.SetActive(true);
            noUnreceivedText.gameObject.SetActive(false);
        }
    }

    //--------------------
    private IEnumerator ReceiveCoroutine(GameObject obj, NBPTMainSystem.PresentList present)
    {
        // Uses one present, then refreshes user status and the present list in that order. On
        // success only this row is destroyed and the marks are recomputed; the other rows are not
        // rebuilt.
        IEnumerator coroutine = null;

        NBPTMainSystem.eventSystemObj.SetActive(false);

        WWWForm form = new WWWForm();

        form.AddField("presentID", present.presentID); //ターゲットプレゼントID
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);       //返却される説明文の言語として「en or jp」

        // Only this first request shows a yes/no dialog on failure; the two refreshes after it use
        // OK/retry.
        coroutine = MyWebRequest.Post("user/present/use", MyWebRequest.ErrorDialogType.YESNO, form,true);
        yield return StartCoroutine(coroutine);
        if (!((bool)coroutine.Current))
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        coroutine = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY, null, true);
        yield return StartCoroutine(coroutine);
        if (!((bool)coroutine.Current))
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        coroutine = MyWebRequest.Post("user/present/get", MyWebRequest.ErrorDialogType.OK_RETRY, null, true);
        yield return StartCoroutine(coroutine);
        if (!((bool)coroutine.Current))
        {
            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        Destroy(obj);

        ChackSurprisedMark();

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    /// <summary>
    /// Switches tabs by rebuilding from the cached present list without a new request.
    /// </summary>
    public void ChangeStatus(int status)
    {
        SetMail(status);
    }

    public void ReceiveAll()
    {
        StartCoroutine(ReceiveAllCoroutine());
    }

    /// <summary>
    /// Sends one use request per present whose status is not 0, one after another. It stops at the
    /// first failure and leaves the rest unsent.
    /// </summary>
    public IEnumerator ReceiveAllCoroutine()
    {
        IEnumerator     coroutine = null;

        NBPTMainSystem.eventSystemObj.SetActive(false);

        WWWForm form = new WWWForm();

        bool isPresentGet = false;

        for (int i = 0; i < NBPTMainSystem.presentGet.presents.Length; i++)
        {
            if (NBPTMainSystem.presentGet.presents[i].status == 0)
            {
                continue;
            }

            isPresentGet = true;

            form = new WWWForm();
            form.AddField("presentID", NBPTMainSystem.presentGet.presents[i].presentID); //ターゲットプレゼントID
            form.AddField("lang", Config.GetLanguage().Split('_')[1]);       //返却される説明文の言語として「en or jp」

            coroutine = MyWebRequest.Post("user/present/use", MyWebRequest.ErrorDialogType.OK_RETRY, form,true);
            yield return StartCoroutine(coroutine);
            //バグ回避のため、一つでも失敗したら処理を中断する。
            //中途半端な状態、エラー後の正常処理後でも、一部が重複受け取りされて
            //すべてNGの状態になるため
            if (!((bool)coroutine.Current))
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }
        }


        // Status and list are refreshed only when at least one use request was sent.
        if (isPresentGet)
        {
            coroutine = MyWebRequest.Post("user/status", MyWebRequest.ErrorDialogType.OK_RETRY, null, true);
            yield return StartCoroutine(coroutine);
            if (!((bool)coroutine.Current))
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }

            coroutine = MyWebRequest.Post("user/present/get", MyWebRequest.ErrorDialogType.OK_RETRY, null, true);
            yield return StartCoroutine(coroutine);
            if (!((bool)coroutine.Current))
            {
                NBPTMainSystem.eventSystemObj.SetActive(true);
                yield break;
            }
        }

        //子１つ目、２つ目が Panel だったり、なんじゃかんやで 子のリスト取得
        List<GameObject> all = GetAllChildren.GetAll(mailContent);

        //allのリストに入っている全てのゲームオブジェクトを消す
        foreach (GameObject it in all)
        {
            // All rows are removed afterwards, even when nothing was sent, and the marks are
            // recomputed from the cached list.
            Destroy(it);
        }

        ChackSurprisedMark();

        NBPTMainSystem.eventSystemObj.SetActive(true);
    }
}
