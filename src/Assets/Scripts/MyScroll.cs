/*
 * Pages a horizontal ScrollRect, where num is the current page in 0..max. Each frame, Update eases
 * horizontalNormalizedPosition toward num/max unless a drag is in progress. The prev and next
 * buttons and the end of a drag all go through SetNum, which clamps the page and refreshes the
 * buttons. SetMax re-clamps the current page against the new limit.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

// ページ送りのスクロール（ScrollRectと同じオブジェクトに付ける）
// num : 表示中のページ（0～max）、buttons[0] : 前へ、buttons[1] : 次へ
public class MyScroll : MonoBehaviour, IBeginDragHandler, IEndDragHandler
{
    public List<Button> buttons = new List<Button>();

    private int num;
    private int max;
    private bool isDrag;
    private ScrollRect scrollRect;
    private List<Button> wiredButtons = new List<Button>();

    void Awake()
    {
        scrollRect = GetComponent<ScrollRect>();
    }

    void Start()
    {
        ButtonUpdate();
    }

    void Update()
    {
        if (scrollRect == null || isDrag)
        {
            return;
        }
        // 現在のページまでコンテンツを動かす
        float target = max > 0 ? (float)num / max : 0f;
        float pos = scrollRect.horizontalNormalizedPosition;
        // The position moves 30% of the remaining gap per frame and snaps once within 0.001. For
        // example, with max 4 and num 1 the target is 0.25, so from 0 it goes to 0.075, then
        // 0.1275.
        scrollRect.horizontalNormalizedPosition = Mathf.Abs(target - pos) < 0.001f ? target : Mathf.Lerp(pos, target, 0.3f);
    }

    public int GetNum()
    {
        return num;
    }

    public void SetNum(int _num)
    {
        // Mathf.Max keeps the upper bound at 0 when max is negative, so num stays 0 then.
        num = Mathf.Clamp(_num, 0, Mathf.Max(max, 0));
        ButtonUpdate();
    }

    public void SetMax(int _max)
    {
        max = _max;
        SetNum(num);
    }

    // 前へ・次へボタンを端で押せなくする
    public void ButtonUpdate()
    {
        for (int i = 0; i < buttons.Count && i < 2; i++)
        {
            if (buttons[i] == null)
            {
                continue;
            }
            // wiredButtons gives each button its click listener only once, however often
            // ButtonUpdate runs.
            if (!wiredButtons.Contains(buttons[i]))
            {
                int add = i == 0 ? -1 : 1;
                // The lambda reads num at click time, so each press moves one page from wherever
                // the view is then.
                buttons[i].onClick.AddListener(() => SetNum(num + add));
                wiredButtons.Add(buttons[i]);
            }
            buttons[i].interactable = i == 0 ? num > 0 : num < max;
        }
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        isDrag = true;
    }

    // 指を離したら一番近いページに合わせる
    public void OnEndDrag(PointerEventData eventData)
    {
        isDrag = false;
        if (scrollRect != null)
        {
            // Rounds the released position to the nearest page. With max 4, a position of 0.6
            // gives 2.4, so the view settles on page 2.
            SetNum(Mathf.RoundToInt(scrollRect.horizontalNormalizedPosition * Mathf.Max(max, 0)));
        }
    }
}
