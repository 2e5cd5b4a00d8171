/*
 * Lists the rewards earned at the end of an event scenario in a horizontal strip under the event
 * banner. CreateItemList empties the content and adds a header spacer. It then adds one reward
 * card for clearPresentID when that is set, one per specialPresentIDs entry, and finally a footer
 * spacer. Each card is first filled from the present list by ID. If that entry or its image path
 * is missing, the present item data is used instead, and if neither has an image the card stays as
 * instantiated. The list is built once in Start, and Update does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class EventEndingAfter : MonoBehaviour
{
    public GameObject thumnailObject;
    public GameObject headerFooterObject;
    public MyScroll thumnailMyScroll;
    public ScrollRect scrollRect;
    public GameObject content;

    public Image banner;

    // Use this for initialization
    void Start()
    {
        InitBanner();
        CreateItemList();
    }

    // Update is called once per frame
    void Update()
    {
    }

    void InitBanner()
    {
        banner.sprite = MyAssetBundleManager.GetAssetBundleBANNER(System.IO.Path.GetFileNameWithoutExtension(NBPTMainSystem.GetEventCurrentBannerPath()));
    }

    void CreateItemList()
    {
        // Old children are destroyed before the new header, cards and footer are added under the
        // same content object.
        System.Collections.Generic.List<GameObject> childObjects = GetAllChildren.GetAll(content);
        foreach (GameObject child in childObjects)
        {
            Destroy(child);
        }

        GameObject itemObject = null;

        itemObject = Instantiate(headerFooterObject, new Vector3(0f, 0f, 0f), transform.rotation);
        itemObject.transform.SetParent(content.transform, false);
        itemObject.name = "header";
        itemObject.SetActive(true);

        // The main clear reward, when present, is placed before any special rewards.
        if (NBPTMainSystem.eventScenarioEnd.clearPresentID != null)
        {
            itemObject = null;
            itemObject = Instantiate(thumnailObject, new Vector3(0f, 0f, 0f), transform.rotation);
            itemObject.transform.SetParent(content.transform, false);
            itemObject.SetActive(true);
            EventRewardItemScript thumnailScript = itemObject.GetComponent<EventRewardItemScript>();
            NBPTMainSystem.PresentList info = NBPTMainSystem.GetEventPresentInfo(NBPTMainSystem.eventScenarioEnd.clearPresentID);
            // A present-list entry is used only when it has an image path; otherwise the same ID
            // is looked up as a present item.
            if (info != null && info.presentImagePath != null)
            {
                thumnailScript.SetItemIcon(System.IO.Path.GetFileNameWithoutExtension(info.presentImagePath));
                thumnailScript.titleText.text = info.presentTitle;
                thumnailScript.DescriptionText.text = info.presentDescription;
            } else
            {
                // When this lookup also fails or has no image path, the card stays in the strip
                // with its prefab icon and texts.
                NBPTMainSystem.PresentItem info2 = NBPTMainSystem.GetEventPresentItemInfo(NBPTMainSystem.eventScenarioEnd.clearPresentID);
                if (info2 != null && info2.itemImagePath != null)
                {
                    thumnailScript.SetItemIcon(System.IO.Path.GetFileNameWithoutExtension(info2.itemImagePath));
                    thumnailScript.titleText.text = info2.itemName;
                    thumnailScript.DescriptionText.text = info2.itemDescription;
                }
            }
        }

        // One card per special present ID, in array order, after the clear reward. An empty array
        // adds none.
        for (int i = 0; i < NBPTMainSystem.eventScenarioEnd.specialPresentIDs.Length; i++)
        {
            itemObject = null;
            itemObject = Instantiate(thumnailObject, new Vector3(0f, 0f, 0f), transform.rotation);
            itemObject.transform.SetParent(content.transform, false);
            itemObject.SetActive(true);
            EventRewardItemScript thumnailScript = itemObject.GetComponent<EventRewardItemScript>();
            // Same two-step lookup as the clear reward: present list first, then present item
            // data.
            NBPTMainSystem.PresentList info = NBPTMainSystem.GetEventPresentInfo(NBPTMainSystem.eventScenarioEnd.specialPresentIDs[i]);
            if (info != null && info.presentImagePath != null)
            {
                thumnailScript.SetItemIcon(System.IO.Path.GetFileNameWithoutExtension(info.presentImagePath));
                thumnailScript.titleText.text = info.presentTitle;
                thumnailScript.DescriptionText.text = info.presentDescription;
            }
            else
            {
                NBPTMainSystem.PresentItem info2 = NBPTMainSystem.GetEventPresentItemInfo(NBPTMainSystem.eventScenarioEnd.specialPresentIDs[i]);
                if (info2 != null && info2.itemImagePath != null)
                {
                    thumnailScript.SetItemIcon(System.IO.Path.GetFileNameWithoutExtension(info2.itemImagePath));
                    thumnailScript.titleText.text = info2.itemName;
                    thumnailScript.DescriptionText.text = info2.itemDescription;
                }
            }
        }

        // The footer spacer closes the strip after all reward cards.
        itemObject = null;
        itemObject = Instantiate(headerFooterObject, new Vector3(0f, 0f, 0f), transform.rotation);
        itemObject.transform.SetParent(content.transform, false);
        itemObject.name = "footer";
        itemObject.SetActive(true);

    }

}
