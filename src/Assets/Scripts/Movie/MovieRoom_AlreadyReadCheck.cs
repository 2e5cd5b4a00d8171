/*
 * Locks one movie-room button unless at least one of the comma-separated names in filename is
 * marked 1 in ADVManager.AlreadyRead_Movie. The names are looked up exactly as written.
 */
using UnityEngine;
using UnityEngine.UI;

public class MovieRoom_AlreadyReadCheck : MonoBehaviour
{
    [SerializeField]
    CommonUI commonui_Show;
    [SerializeField]
    CommonUI commonui_Hide;
    [SerializeField]
    MovieRoom movieroom;
    [SerializeField]
    SetFocusButton setfocusbutton;

    public Sprite noImage;

    public string filename;

    public Button button;

    public CommonUI commonui;

    // Use this for initialization
    void Awake()
    {
        int already = 0;
        string[] hoge = filename.Split(',');
        
        foreach(var v in hoge)
        {
            // A miss resets already to 0, so after the loop it is 1 only if some name matched.
            ADVManager.AlreadyRead_Movie.TryGetValue(v, out already);
            if (already == 1)
            {
                break;
            }
        }
        
        if (already != 1)
        {
            button.onClick.AddListener(() => commonui.PlaySysSE("sysse_error"));

            Image buttonimage = GetComponent<Image>();
            buttonimage.sprite = this.noImage;
            buttonimage.SetNativeSize();
        }
    }
}
