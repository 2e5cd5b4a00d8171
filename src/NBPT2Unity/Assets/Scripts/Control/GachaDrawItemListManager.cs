/*
 * Rebuilds the list of presents won in the last gacha draw, read from NBPTMainSystem.gachaPlay,
 * each time the object is enabled. Old rows are destroyed and new rows are built while the canvas
 * is transparent. The layout is settled over several frames and scrolled to the top before the
 * list is shown and input returns. Tapping a row that carries a side-story ID starts that story on
 * the server and loads the Main scene with Gacha as the return scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using System.IO;
using UnityEngine.UI;

public class GachaDrawItemListManager : MonoBehaviour
{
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
        SetDrawItemList();
    }

    void Update()
    {
    }

    private void SetDrawItemList()
    {
        StartCoroutine(SetDrawItemListCoroutine());
    }

    private IEnumerator SetDrawItemListCoroutine()
    {
        NBPTMainSystem.eventSystemObj.SetActive(false);
        // destroy child object
        List<GameObject> allChildren = GetAllChildren.GetAll(gachaContent);
        {
            foreach (GameObject child in allChildren)
            {
                // Destroy takes effect at the end of the frame, so old rows still exist while new
                // ones are added.
                Destroy(child);
            }
        }

        CanvasGroup cg = canvas.GetComponent<CanvasGroup>();
        // Transparent while rows are added and layout settles, so the jumping layout is never
        // seen.
        cg.alpha = 0;

        for (int i = 0; i < NBPTMainSystem.gachaPlay.present.Length; i++)
        {
            GameObject obj = null;
            NBPTMainSystem.GachaPresent item = NBPTMainSystem.gachaPlay.present[i];

            obj = Instantiate(enableGachaItem, new Vector3(0, 0, 0), transform.rotation);
            obj.transform.SetParent(gachaContent.transform, false);
            obj.SetActive(true);

            GachaItemScript script = obj.GetComponent<GachaItemScript>();
            script.SetItemImage(Path.GetFileNameWithoutExtension(item.presentImagePath));
            script.SetTitleText(item.presentTitle);
            script.SetSubText(item.presentDescription);
            script.button.interactable = true;
            // Every row plays the OK sound, including rows with no story attached.
            script.button.onClick.AddListener(() =>
            {
                AudioManager.Instance.PlaySysSEStart("sysse_ok");
            });

            for (int j = 0; j < item.items.Length; j++)
            {
                NBPTMainSystem.GachaPresentItem subItem = item.items[j];
                // Only the first sub-item with a side-story ID gets a listener; the break stops a
                // row from starting two stories.
                if (subItem.itemSideStoryID != null)
                {
                    script.button.onClick.AddListener(() =>
                    {
                        // subItem is declared inside the loop, so each row's lambda keeps its own
                        // story ID.
                        StartCoroutine(SideStoryScenarioStart(subItem.itemSideStoryID));
                    });
                    break;
                }
            }
        }

        // A frame passes between each layout step, letting the content size update before the
        // scroll rect relies on it.
        yield return null;

        gachaContent.GetComponent<ContentSizeFitter>().SetLayoutVertical();

        yield return null;

        gachaScrollRect.SetLayoutVertical();

        yield return null;

        // A normalized position of 1 is the top of a vertical scroll rect.
        gachaScrollRect.verticalNormalizedPosition = 1;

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
        if (!(bool)coroutine.Current)
        {

            NBPTMainSystem.eventSystemObj.SetActive(true);
            yield break;
        }

        // Flags the next scenario as a side story; the Main scene returns to Gacha afterwards.
        NBPTMainSystem.isSideStoryPlay = true;

        ADVManager.returnScene = "Gacha";

        changeSceneAsync.LoadSceneAsync("Main");
    }
}
