/*
 * Mirrors the layout and scroll state of this scroll view onto a second target scroll view, both
 * in play mode and in the editor. Awake caches the RectTransforms, ScrollRects, scrollbars and
 * content size fitters of both views, finding the target's parts by their child names. Each Update
 * copies the parent layers' and the views' transforms, the scrollbar values and sizes, and the
 * fitter modes to the target. LateUpdate then moves the target's content to this content's
 * position. Start passes the buttons list to a MyScroll component when this object has one.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

//ScrollRectの座標をコピーするスクリプト
[ExecuteInEditMode]
public class ByPassScrollView : MonoBehaviour
{
    /// <summary>
    /// Optional; only when both parent layers are set is this layer's RectTransform layout copied
    /// onto targetParentLayer every frame.
    /// </summary>
    [SerializeField]
    GameObject thisParentLayer;

    [SerializeField]
    GameObject targetParentLayer;

    /// <summary>
    /// The view that receives the copied layout; Awake needs it and looks up its children named
    /// "Content", "Scrollbar" and "Scrollbar Horizontal".
    /// </summary>
    [SerializeField]
    GameObject targetScrollViewObj;

    [SerializeField]
    CommonUI commonui_show;

    [SerializeField]
    CommonUI commonui_hide;

    [SerializeField]
    ReturnButtonScript returnbutton;

    GameObject targetContentObj;

    GameObject thisContentObj;

    RectTransform targetParentLayerRT;

    RectTransform thisParentLayerRT;

    RectTransform targetRT;

    RectTransform thisRT;

    ScrollRect targetScrollRect;

    ScrollRect thisScrollRect;

    Scrollbar targetVerticalScrollbar;

    Scrollbar targetHorizontalScrollbar;

    ContentSizeFitter targetContentSizeFitter;

    ContentSizeFitter thisContentSizeFitter;

    /// <summary>
    /// Emptied in Awake, then handed to a MyScroll component on this object in Start.
    /// </summary>
    public List<Button> buttons = new List<Button>();

    // Use this for initialization
    void Awake()
    {
        // The parent RectTransforms stay null when the layer fields are unset, which turns off the
        // parent copy in TargetUpdate.
        if (thisParentLayer != null)
        {
            thisParentLayerRT = thisParentLayer.GetComponent<RectTransform>();
        }

        if (targetParentLayer != null)
        {
            targetParentLayerRT = targetParentLayer.GetComponent<RectTransform>();
        }
        

        // Both views need a direct child named "Content"; otherwise Find returns null and reading
        // gameObject throws.
        thisContentObj = transform.Find("Content").gameObject;
        targetContentObj = targetScrollViewObj.transform.Find("Content").gameObject;

        targetRT = targetScrollViewObj.GetComponent<RectTransform>();
        thisRT = GetComponent<RectTransform>();

        targetScrollRect = targetScrollViewObj.GetComponent<ScrollRect>();
        thisScrollRect = GetComponent<ScrollRect>();

        // Scrollbars are optional: a missing child leaves the reference null, and TargetUpdate
        // then skips that axis.
        if (targetScrollViewObj.transform.Find("Scrollbar") != null)
        {
            targetVerticalScrollbar = targetScrollViewObj.transform.Find("Scrollbar").GetComponent<Scrollbar>();
        }

        if (targetScrollViewObj.transform.Find("Scrollbar Horizontal") != null)
        {
            targetHorizontalScrollbar = targetScrollViewObj.transform.Find("Scrollbar Horizontal").GetComponent<Scrollbar>();
        }

        // The fitters come from each ScrollRect's content reference, not from the "Content"
        // children found above.
        targetContentSizeFitter = targetScrollRect.content.GetComponent<ContentSizeFitter>();
        thisContentSizeFitter = thisScrollRect.content.GetComponent<ContentSizeFitter>();

        buttons.Clear();
    }

    // Use this for initialization
    void Start()
    {

        List<Transform> thisContentList = new List<Transform>();
        List<Transform> targetContentList = new List<Transform>();
        foreach (Transform n in thisContentObj.transform)
        {
            thisContentList.Add(n);
        }
        foreach (Transform x in targetContentObj.transform)
        {
            targetContentList.Add(x);
        }

        //For Myscroll
        bool isMyScroll = false;
        // MyScroll gets this list and rebuilds its buttons only after Awake has emptied it.
        if (GetComponent<MyScroll>() != null)
        {
            isMyScroll = true;
        }
        if (isMyScroll)
        {
            GetComponent<MyScroll>().buttons = buttons;
            GetComponent<MyScroll>().ButtonUpdate();
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Skips all copying when the target view has no RectTransform.
        if (targetRT != null)//親画面が生成されている場合
        {
            TargetUpdate();
        }
    }



    void FixedUpdate()
    {
    }

    //GUIのUpdateパート
    void LateUpdate()
    {
        // Runs after every Update in the frame, so the target content takes the position this
        // content has after this frame's scrolling.
        targetContentObj.transform.localPosition = thisContentObj.transform.localPosition;
    }
    void TargetUpdate()
    {
        // Position, size, anchored position, pivot, rotation and scale are copied; the anchors are
        // not.
        if (thisParentLayerRT != null && targetParentLayerRT != null)
        {
            targetParentLayerRT.localPosition = thisParentLayerRT.localPosition;
            targetParentLayerRT.sizeDelta = thisParentLayerRT.sizeDelta;
            targetParentLayerRT.anchoredPosition = thisParentLayerRT.anchoredPosition;
            targetParentLayerRT.pivot = thisParentLayerRT.pivot;
            targetParentLayerRT.localRotation = thisParentLayerRT.localRotation;
            targetParentLayerRT.localScale = thisParentLayerRT.localScale;
        }

        targetRT.localPosition = thisRT.localPosition;
        targetRT.sizeDelta = thisRT.sizeDelta;
        targetRT.anchoredPosition = thisRT.anchoredPosition;
        targetRT.pivot = thisRT.pivot;
        targetRT.localRotation = thisRT.localRotation;
        targetRT.localScale = thisRT.localScale;

        // Value and size come from the scrollbars assigned to this ScrollRect, so the target
        // handle matches in place and length.
        if (targetVerticalScrollbar != null && thisScrollRect != null)
        {
            targetVerticalScrollbar.value = thisScrollRect.verticalScrollbar.value;
            targetVerticalScrollbar.size = thisScrollRect.verticalScrollbar.size;
        }

        if (targetHorizontalScrollbar != null && thisScrollRect != null)
        {
            targetHorizontalScrollbar.value = thisScrollRect.horizontalScrollbar.value;
            targetHorizontalScrollbar.size = thisScrollRect.horizontalScrollbar.size;
        }

        // Only the fit modes are copied; the target fitter then sizes its own content.
        if (targetContentSizeFitter != null && thisContentSizeFitter != null)
        {
            targetContentSizeFitter.horizontalFit = thisContentSizeFitter.horizontalFit;
            targetContentSizeFitter.verticalFit = thisContentSizeFitter.verticalFit;
        }


    }



}
