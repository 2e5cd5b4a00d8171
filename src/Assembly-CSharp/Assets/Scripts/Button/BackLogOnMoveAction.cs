/*
 * Handles one backlog entry button. OnMove takes its direction from the D-pad buttons rather than
 * from the move event. It sends that direction to ADVManager.ChangeBackLogSliderValue when the
 * move is sideways or leaves the top or bottom entry, then reselects this button. In Update, while
 * this object is selected, F12 or Triangle rewinds to the scene stored by SetBackScene. If a scene
 * is stored it plays an ok sound and runs BackScene, which asks for confirmation and calls
 * LoadBackScene; otherwise it plays an error sound.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class BackLogOnMoveAction : MonoBehaviour,IPointerClickHandler,ISubmitHandler,IMoveHandler,IPointerDownHandler,IPointerUpHandler,IPointerEnterHandler,IPointerExitHandler,ISelectHandler,IDeselectHandler,IEventSystemHandler
{

    public bool top = false;        //一番上のロコバックボタンか
    public bool bottom = false;     //一番下のロコバックボタンか

    //ADVManagerの参照
    public ADVManager advmanager = null;

    /// <summary>
    /// Cached from AudioManager.Instance in Awake and used for the ok and error sounds.
    /// </summary>
    AudioManager audiomanager;

    //セーブデータから読み込んだ時のためのシーン情報
    private int loadline;
    private int loadblock;
    private string scenario;

    /// <summary>
    /// Set once a rewind is confirmed so Update ignores further presses; OnEnable clears it.
    /// </summary>
    private bool loadbackscene = false;

    /// <summary>
    /// Read with Input.GetButtonDown, so the name must be defined in the Input Manager.
    /// </summary>
    [Tooltip("Input manager horizontal axis to use for UI navigation.")]
    public string m_HorizontalAxis = "Horizontal";

    [Tooltip("Input manager vertical axis to use for UI navigation.")]
    public string m_VerticalAxis = "Vertical";

    void Awake()
    {
        audiomanager = AudioManager.Instance;
    }

    void OnEnable()
    {
        loadbackscene = false;
    }
    public void OnPointerClick(PointerEventData eventData)
    {
    }

    public void OnSubmit(BaseEventData eventData)
    {
    }

    public void OnDeselect(BaseEventData eventData)
    {
    }

    public void OnMove(AxisEventData eventData)
    {
        Vector2 v;
        v = new Vector2();
        //横方向に動かしたらページ数を加算


        //横移動の挙動が怪しいものであったため強引に実装
        if (Input.GetButton("Dleft"))
        {
            // Later checks win when opposite buttons are held together: right overrides left, and
            // down overrides up.
            v.x = -1f;
        }
        if (Input.GetButton("Dup"))
        {
            v.y = 1f;
        }
        if (Input.GetButton("Dright"))
        {
            v.x = 1f;
        }
        if (Input.GetButton("Ddown"))
        {
            v.y = -1f;
        }

        // A component already set by the D-pad keeps its sign and is set to exactly 1 or −1 when
        // this axis button goes down this frame.
        if (Input.GetButtonDown(m_HorizontalAxis))
        {
            if (v.x < 0)
            {
                v.x = -1f;
            }
            if (v.x > 0)
            {
                v.x = 1f;
            }
        }
        if (Input.GetButtonDown(m_VerticalAxis))
        {
            if (v.y < 0)
            {
                v.y = -1f;
            }
            if (v.y > 0)
            {
                v.y = 1f;
            }
        }
        // Order matters: leaving the list at the top or bottom, then any sideways move, is sent to
        // the slider; a vertical move between inner entries does nothing here.
        if (top && v.y > 0)
        {
            //一番上のボタンで上に移動した場合
            advmanager.ChangeBackLogSliderValue(v);
            // Forwards a select event to the BypassButtonEvent target, then selects this Button so
            // focus stays on this entry.
            GetComponent<BypassButtonEvent>().target.OnSelect(eventData);
            GetComponent<Button>().Select();
        }
        else if (bottom && v.y < 0)
        {
            //一番下のボタンで下に移動した場合
            advmanager.ChangeBackLogSliderValue(v);
            GetComponent<BypassButtonEvent>().target.OnSelect(eventData);
            GetComponent<Button>().Select();
        }
        else if (v.x != 0)
        {
            advmanager.ChangeBackLogSliderValue(v);
            GetComponent<BypassButtonEvent>().target.OnSelect(eventData);
            GetComponent<Button>().Select();
        }
        //縦移動
        else if (v.y != 0)
        {
        }

    }

    public void OnPointerDown(PointerEventData eventData)
    {
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
    }

    public void OnPointerExit(PointerEventData eventData)
    {
    }

    public void OnPointerUp(PointerEventData eventData)
    {
    }

    public void OnSelect(BaseEventData eventData)
    {
    }



    void Update()
    {
        if (!loadbackscene)
        {
            if (EventSystem.current.currentSelectedGameObject != null)
            {
                //メニューの選択状態がといれば
                if (EventSystem.current.currentSelectedGameObject == this.gameObject)
                {
                    //triangleボタンが押されていれば
                    if(Input.GetKeyDown(KeyCode.F12) || Input.GetButtonDown("Triangle") == true){
                        // A scene counts as stored when scenario is non-empty and loadline is not
                        // −1.
                        if(scenario != null && scenario != string.Empty && loadline != -1)
                        {
						    audiomanager.PlaySysSEStart("sysse_ok");
                            StartCoroutine(BackScene());
                        }else{
						    audiomanager.PlaySysSEStart("sysse_error");
                        }
                    }
                }  
            }
        }
    }

    /// <summary>
    /// セーブデータから読み込んだ時に、戻るためのシーン情報を入れる
    /// </summary>
    public void SetBackScene(int line, int block, string _scenario)
    {
        // Only stores the values; they are used when Triangle or F12 is pressed while this button
        // is selected.
        loadline = line;
        loadblock = block;
        scenario = _scenario;
    }


    private IEnumerator BackScene()
    {
        // The selected object is saved here and restored after the dialog, whatever the answer.
        GameObject obj = EventSystem.current.currentSelectedGameObject;

        yield return FileManager.myDialog.ShowDialogYESNO("選択したシーンまで巻き戻します。\nよろしいですか？", string.Empty, MyDialog.POPSIZE.M);

        if(FileManager.myDialog.GetReturnYESNO())
        {
            // Set before the rewind starts so Update stops reacting to presses on this entry.
            loadbackscene = true;
            advmanager.LoadBackScene(loadline, loadblock, scenario);
        }
        EventSystem.current.SetSelectedGameObject(obj);
    }
}
