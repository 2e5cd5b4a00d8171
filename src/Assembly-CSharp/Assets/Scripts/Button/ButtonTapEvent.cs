/*
 * Forwards pointer input to optional scene objects. Pointer-down sets the ADVManager long-tap flag
 * and calls CheckEnter(true), and pointer-up clears the flag. Pointer-enter calls PushStart on
 * each title object that is set. Each reference is checked for null, so the component works with
 * only some of them assigned; the other handlers do nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;


public class ButtonTapEvent : MonoBehaviour,IPointerClickHandler,ISubmitHandler,IMoveHandler,IPointerDownHandler,IPointerUpHandler,IPointerEnterHandler,IPointerExitHandler,ISelectHandler,IDeselectHandler,IEventSystemHandler
{
    /// <summary>
    /// マウスやスクリーンをタップしたとき
    /// SelectableのInteractableがFalseの場合呼ばれない
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {

    }

    /// <summary>
    /// ActionButtonのsubmitボタンが押された後とSelectButtonのUIボタン押下中
    /// </summary>
    /// <param name="eventData"></param>
    public void OnSubmit(BaseEventData eventData)
    {
    }

    /// <summary>
    /// SelectButtonから他のボタンにマウスカーソルもしくはフォーカスが移った時に呼ばれる
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDeselect(BaseEventData eventData)
    {
    }

    /// <summary>
    /// 他のボタンからマウスもしくはフォーカスが移った時に呼ばれる
    /// 指定方向をうまく取得できれば矢印キーのInput用に使える
    /// (Vector3.x==1なら右、-1なら左、 Vector3.y==1なら上、-1なら下）
    /// </summary>
    /// <param name="eventData"></param>
    public void OnMove(AxisEventData eventData)
    {
    }

    /// <summary>
    /// マウスが押下中に呼ばれる
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
        //長押しフラグを立てる
        if (advManager != null) {
            // The long-tap flag is set before CheckEnter is called.
            advManager.SetLongTapFlag (true);
            advManager.CheckEnter (true);
        }

    }

    /// <summary>
    /// 画面にカーソルをあてると呼ばれる
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        // When both title objects are set, both are called, in this order.
        if (titlePushStart != null) {
            titlePushStart.PushStart ();
        }

        if (titlePushStart2 != null) {
            titlePushStart2.PushStart ();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    /// <summary>
    /// 押下を離した時
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerUp(PointerEventData eventData)
    {
        //長押しフラグを落とす
        if (advManager != null) {
            // Only the flag is cleared; CheckEnter is not called on release.
            advManager.SetLongTapFlag (false);
        }
    }

    /// <summary>
    /// マウスもしくはフォーカスが乗った時に呼ばれる
    /// </summary>
    /// <param name="eventData"></param>
    public void OnSelect(BaseEventData eventData)
    {
    }


    /// <summary>
    /// Assigned in the Inspector; any of these three may be left empty.
    /// </summary>
    [SerializeField] private TitlePushStart titlePushStart;
    [SerializeField] private TitlePushStart2 titlePushStart2;
    [SerializeField] private ADVManager advManager;

}
