/*
 * Each time it is enabled, rebuilds the item list of one gacha from NBPTMainSystem.gachaDetail.
 * Owned items use the enabled prefab and unowned items use the disabled one. Rows are built behind
 * a transparent canvas, and the layout is settled over several frames and scrolled to the top
 * before it shows. An owned item linked to a side story starts that story through the server and
 * loads the Main scene, which returns to Gacha.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using UnityEngine.UI;

public class GachaItemListManager : MonoBehaviour
{
    public GameObject disableGachaItem;
    public GameObject enableGachaItem;
    public GameObject canvas;
    public ScrollRect gachaScrollRect;
    public GameObject gachaContent;
    public ChangeSceneAsync changeSceneAsync;


    void Start()
    {
    }

    void OnEnable()
    {
        SetItemList();
    }

    void Update()
    {
    }

    private void SetItemList()
    {
        StartCoroutine(SetItemListCoroutine());
    }

    private IEnumerator SetItemListCoroutine()
    {
        NBPTMainSystem.eventSystemObj.SetActive(false);
        // destroy child object
        List<GameObject> allChildren = GetAllChildren.GetAll(gachaContent);
        {
            foreach (GameObject child in allChildren)
            {
                // Removal is deferred to the end of the frame, so old and new rows exist together
                // until then.
                Destroy(child);
            }
        }

        CanvasGroup cg = canvas.GetComponent<CanvasGroup>();
        cg.alpha = 0;

        for (int i = 0; i < NBPTMainSystem.gachaDetail.gachas.items.Length; i++)
        {
            GameObject obj = null;
            NBPTMainSystem.GachaDetailItem item = NBPTMainSystem.gachaDetail.gachas.items[i];

            // Ownership picks the prefab, so owned and unowned items look different.
            if (!item.have)
            {
                obj = Instantiate(disableGachaItem, new Vector3(0, 0, 0), transform.rotation);
            }
            else
            {
                obj = Instantiate(enableGachaItem, new Vector3(0, 0, 0), transform.rotation);
            }
            obj.transform.SetParent(gachaContent.transform, false);
            obj.SetActive(true);

            GachaItemScript script = obj.GetComponent<GachaItemScript>();
            script.SetItemImage(Path.GetFileNameWithoutExtension(item.imagePath));
            script.SetTitleText(item.presentTitle);
            script.SetSubText(item.presentDescription);
            // Only owned items can be tapped; listeners are still attached to unowned rows, but a
            // non-interactable button does not fire them.
            script.button.interactable = item.have;
            script.button.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlaySysSEStart("sysse_ok");
            });

            // Attaches at most one story listener per row: the first sub-item with a non-null
            // side-story ID wins.
            for (int j = 0; j < item.items.Length; j++)
            {
                NBPTMainSystem.GachaDetailItemDetail subItem = item.items[j];
                if (subItem.itemSideStoryID != null)
                {
                    script.button.onClick.AddListener(() =>
                    {
                        // subItem is scoped to this iteration, so each row keeps its own story ID.
                        StartCoroutine(SideStoryScenarioStart(subItem.itemSideStoryID));
                    });
                    break;
                }
            }
        }

        // One frame between each layout pass lets sizes settle before the scroll position is set
        // to the top.
        yield return null;

        gachaContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();

        yield return null;

        gachaScrollRect.SetLayoutVertical();

        yield return null;

        gachaScrollRect.verticalNormalizedPosition = 1;

        // The list becomes visible only after layout and scrolling are done.
        cg.alpha = 1;
        NBPTMainSystem.eventSystemObj.SetActive(true);
    }

    private IEnumerator SideStoryScenarioStart(string sideStoryID)
    {
        IEnumerator coroutine;

        NBPTMainSystem.eventSystemObj.SetActive(false);
        WWWForm form = new WWWForm();
        form.AddField("sideStoryID", sideStoryID);
        form.AddField("lang", Config.GetLanguage().Split('_')[1]);
        coroutine = MyWebRequest.Post(
            "user/sidestory/start",
            MyWebRequest.ErrorDialogType.YESNO,
            form,
            true,
            null,
            null);

        yield return StartCoroutine(coroutine);
        // On failure, input is restored and the player stays on the list.
        if (!(bool)coroutine.Current)
        {

            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        NBPTMainSystem.isSideStoryPlay = true;

        // Tells the Main scene to come back to Gacha when the side story ends.
        ADVManager.returnScene = "Gacha";

        changeSceneAsync.LoadSceneAsync("Main");
    }
}
