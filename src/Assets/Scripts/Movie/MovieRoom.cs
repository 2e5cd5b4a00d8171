/*
 * Builds the movie-room menu, where button i is paired with filename[i]. A button is unlocked only
 * if ADVManager.AlreadyRead_Movie holds 1 for that file's name without extension. Locked buttons
 * get the noImage sprite and only an error sound. Unlocked ones play the movie, switch UI and
 * store their index in the static returnfocus. When the scene loads again, Start selects that
 * button and resets returnfocus to -1.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class MovieRoom : MonoBehaviour
{
    [SerializeField]
    CommonUI commonui_Show;
    [SerializeField]
    CommonUI commonui_Hide;
    public SetFocusButton setfocusbutton;

    public Button[] Buttons;

    public Sprite noImage;

    public string[] filename;

    /// <summary>
    /// -1 means there is no button to restore; any other value must be a valid index into Buttons.
    /// </summary>
    public static int returnfocus = -1;

    // Use this for initialization
    void Awake()
    {
        int already = 0;
        // Buttons and filename are matched by index, so filename needs at least as many entries as
        // Buttons.
        for (int i = 0; i < Buttons.Length; i++)
        {
            // A missing key makes TryGetValue set already to 0, so movies never recorded count as
            // locked.
            ADVManager.AlreadyRead_Movie.TryGetValue(Path.GetFileNameWithoutExtension(filename[i]), out already);

            // The copy gives each lambda its own index; capturing the shared loop variable i would
            // give every listener its final value.
            int k = i;
            if (already != 1)
            {
                Buttons[i].onClick.AddListener(() => commonui_Show.PlaySysSE("sysse_error"));

                Image buttonimage = Buttons[i].gameObject.GetComponent<Image>();
                buttonimage.sprite = this.noImage;
                buttonimage.SetNativeSize();
            }
            else
            {
                Buttons[i].onClick.AddListener(() => commonui_Hide.PlayMovie(filename[k]));
                Buttons[i].onClick.AddListener(() => commonui_Show.PlaySysSE("sysse_ok"));
                Buttons[i].onClick.AddListener(() => commonui_Show.SetMovieReturnScene("MovieRoom"));
                Buttons[i].onClick.AddListener(() => commonui_Show.ChangeUI(commonui_Hide.gameObject));
                Buttons[i].onClick.AddListener(() => SetReturnFocus(k));
                Buttons[i].onClick.AddListener(() => setfocusbutton.SetfocusValue(Buttons[k]));
                Buttons[i].onClick.AddListener(() => SetMoviePlayerMode());
            }
        }
    }

    void Start()
    {
        if (returnfocus >= 0)
        {
            setfocusbutton.enabled = false;
            Buttons[returnfocus].Select();
            returnfocus = -1;
        }
    }


    public void SetReturnFocus(int focus)
    {
        returnfocus = focus;
    }
    public void SetMoviePlayerMode()
    {
        Movie.moviePlayerMode = true;
    }

    public void CheckTrophy()
    {
        bool hoge = true;
        foreach (var v in filename)
        {
            int already = 0;
            ADVManager.AlreadyRead_Movie.TryGetValue(Path.GetFileNameWithoutExtension(v), out already);
            if (already != 1)
            {
                hoge = false;
                break;
            }
        }
    }
}
