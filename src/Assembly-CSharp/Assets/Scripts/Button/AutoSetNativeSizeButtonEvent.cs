/*
 * Listens for every pointer, selection, move and submit event on its object. It answers each one
 * by calling SetNativeSize on the object's Image, resetting the Image to its sprite's native pixel
 * size after any interaction. Each handler looks the Image up again with GetComponent, so an Image
 * must be on the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class AutoSetNativeSizeButtonEvent : MonoBehaviour, IPointerClickHandler,ISubmitHandler,IMoveHandler,IPointerDownHandler,IPointerUpHandler,IPointerEnterHandler,IPointerExitHandler,ISelectHandler,IDeselectHandler,IEventSystemHandler
{
    /// <summary>
    /// マウスやスクリーンをタップしたとき
    /// SelectableのInteractableがFalseの場合呼ばれない
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        // Like every handler here, this one touches only the Image size and does not read the
        // event data.
        GetComponent<Image> ().SetNativeSize ();

    }

    /// <summary>
    /// ActionButtonのsubmitボタンが押された後とSelectButtonのUIボタン押下中
    /// </summary>
    /// <param name="eventData"></param>
    public void OnSubmit(BaseEventData eventData)
    {
        GetComponent<Image> ().SetNativeSize ();
    }

    /// <summary>
    /// SelectButtonから他のボタンにマウスカーソルもしくはフォーカスが移った時に呼ばれる
    /// </summary>
    /// <param name="eventData"></param>
    public void OnDeselect(BaseEventData eventData)
    {
        GetComponent<Image> ().SetNativeSize ();
    }

    /// <summary>
    /// 他のボタンからマウスもしくはフォーカスが移った時に呼ばれる
    /// 指定方向をうまく取得できれば矢印キーのInput用に使える
    /// (Vector3.x==1なら右、-1なら左、 Vector3.y==1なら上、-1なら下）
    /// </summary>
    /// <param name="eventData"></param>
    public void OnMove(AxisEventData eventData)
    {
        GetComponent<Image> ().SetNativeSize ();
    }

    /// <summary>
    /// マウスが押下中に呼ばれる
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerDown(PointerEventData eventData)
    {
        // Pointer-down also logs this object's name before resizing.
        Debug.Log(name);
        GetComponent<Image> ().SetNativeSize ();
    }

    /// <summary>
    /// 画面にカーソルをあてると呼ばれる
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerEnter(PointerEventData eventData)
    {
        GetComponent<Image> ().SetNativeSize ();
    }

    /// <summary>
    /// Runs when the pointer leaves the object and resizes the Image like the other handlers.
    /// </summary>
    public void OnPointerExit(PointerEventData eventData)
    {
        GetComponent<Image> ().SetNativeSize ();
    }

    /// <summary>
    /// 押下を離した時
    /// </summary>
    /// <param name="eventData"></param>
    public void OnPointerUp(PointerEventData eventData)
    {
        GetComponent<Image> ().SetNativeSize ();
    }

    /// <summary>
    /// マウスもしくはフォーカスが乗った時に呼ばれる
    /// </summary>
    /// <param name="eventData"></param>
    public void OnSelect(BaseEventData eventData)
    {
        GetComponent<Image> ().SetNativeSize ();
    }
   
}
