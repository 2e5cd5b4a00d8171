/*
 * Runs the name-entry screen. The player builds a name of at most four characters in the static
 * name field in two steps: first they pick a cell on a fixed character grid with NameInputCursor,
 * then they pick one character from a scrollable list built for that cell, moving over it with
 * NameInputCursor2. LateUpdate acts as a small state machine. While isMain is set it calls Main,
 * unless a dialog coroutine is open. After a confirmed back dialog it fades out and loads the
 * Stopover scene toward Title; after a confirmed decide dialog it waits for the system voice,
 * fades out and heads toward RouteSelect. _text holds the candidate list in 13-character lines,
 * and both cursors' positions are turned into indexes into it and into the grid tables.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Text.RegularExpressions;          // 正規表現用
using System.IO;

public class NameInput : MonoBehaviour
{
    /// <summary>
    /// Row label texts, redrawn every frame by Main. Indexes 0 to 9 and 12 to 14 are written, so
    /// the array needs at least 15 elements.
    /// </summary>
    public Text[] hiragana;

    /// <summary>
    /// Static, so the entered name survives scene loads and can be read by other code as
    /// NameInput.name. Start and NameUpDate cut it to four characters.
    /// </summary>
    public static string name = "らんたん";
    /// <summary>
    /// Copy of name taken in Awake. A confirmed back-to-title dialog restores name from it,
    /// dropping whatever was entered on this visit.
    /// </summary>
    private string name_BAK;

    /// <summary>
    /// Name put back by the Triangle/F1 key, and used in place of an empty name when Start/End is
    /// pressed.
    /// </summary>
    public string initname;

    /// <summary>
    /// One slot per name character; slots past the name length are blanked.
    /// </summary>
    public Text[] text;
    /// <summary>
    /// Only the underbar at index name.Length is shown, marking where the next character goes. None
    /// is shown once the name fills every underbar.
    /// </summary>
    public GameObject[] underbar;

    public NameInputCursor nameinputcursor;
    public GameObject selectname;
    public NameInputCursor2 nameinputcursor2;

    public Text selectnametext;

    /// <summary>
    /// Scroll row the candidate window was last drawn from. Main calls SetText again whenever
    /// NameInputCursor2's scroll index differs from it.
    /// </summary>
    private int curindex = 0;

    private int prev_namelength = 0;

    /// <summary>
    /// Range tables indexed [row, column], matching the 5 x 11 layout of strArray. Each cell of a
    /// charArray table is the first code and the matching cell of its charArray2 partner is the
    /// last code, inclusive; -1 means that table adds nothing for the cell. The _hira, _kata and
    /// _extra pairs fill the top of the candidate list, and the plain pair fills the part after
    /// them.
    /// </summary>
    private int[,] charArray;
    private int[,] charArray2;

    private int[,] charArray_hira;
    private int[,] charArray2_hira;

    private int[,] charArray_kata;
    private int[,] charArray2_kata;
    private int[,] charArray_extra;
    private int[,] charArray2_extra;

    private string[,] strArray;

    /// <summary>
    /// True while the candidate window is open. Main then reads NameInputCursor2 instead of the
    /// grid cursor.
    /// </summary>
    private bool onNameWindow = false;

    /// <summary>
    /// Candidates for the chosen cell, written as lines of exactly 13 characters each followed by
    /// '\n', so one line takes 14 positions.
    /// </summary>
    private string _text;

    private AudioManager audiomanager;
    /// <summary>
    /// isMain stays true while input is taken and is cleared when a dialog is confirmed;
    /// isBackToTitle then picks the title branch over RouteSelect, and isHide records that the fade
    /// has started.
    /// </summary>
    private bool isMain = false;
    private bool isHide;
    private bool isBackToTitle = false;
    private AsyncOperation async;

    /// <summary>
    /// Fades the screen out before the scene change; LateUpdate polls it each frame for the end of
    /// the animation.
    /// </summary>
    public AlphaMotion nameinputalphamotion;

    private void Awake()
    {
        audiomanager = AudioManager.Instance;
        isMain = true;

        // Taken before any edit, so BackDialog can restore the name this screen started with.
        name_BAK = name;

        strArray = new string[,] { { "あ", "い", "う", "え", "お", "は", "ひ", "ふ", "へ", "ほ", "" },
                                   { "か", "き", "く", "け", "こ", "ま", "み", "む", "め", "も", "" },  //対象文字列の作成
                                   { "さ", "し", "す", "せ", "そ", "や", "　", "ゆ", "　", "よ", "英" }, 
                                   { "た", "ち", "つ", "て", "と", "ら", "り", "る", "れ", "ろ", "数" }, 
                                   { "な", "に", "ぬ", "ね", "の", "わ", "　", "を", "　", "ん", "記" }, 
        };
    }

    private void OnDestroy()
    {
        Destroy(this.gameObject);

        // Releases assets that nothing references any more once this screen goes away.
        Resources.UnloadUnusedAssets();
    }

    private void Start()
    {
        ADVManager.isNormalPlay = true;

        charArray = new int[,]{
            {0x889f, 0x88c8, 0x8945, 0x8960, 0x8997, 0x9462, 0x94d9, 0x9573, 0x95b8, 0x95db, -1},
            {0x89ba, 0x8ae9, 0x8be3, 0x8c54, 0x8cc1, 0x9680, 0x96a1, 0x96b1, 0x96bb, 0x96cc, -1},
            {0x8db1, 0x8e64, 0x9079, 0x90a2, 0x9158, 0x96e7, -1, 0x96f9, -1, 0x975c, 0x8260},
            {0x91bc, 0x926c, 0x92c3, 0x92e0, 0x9365, 0x9785, 0x9798, 0x97da, 0x97df, 0x9843, 0x824f},
            {0x93de, 0x93f1, 0x9447, 0x9448, 0x9454, 0x9860, -1, 1, -1, 1, 0x8148},
        };
        charArray2 = new int[,]{
            {0x88c7, 0x8944, 0x895f, 0x8996, 0x89b9, 0x94d8, 0x9572, 0x95b7, 0x95da, 0x967e, -1},
            {0x8ae8, 0x8be2, 0x8c53, 0x8cc0, 0x8db0, 0x96a0, 0x96b0, 0x96ba, 0x96cb, 0x96e6, -1},
            {0x8e63, 0x9078, 0x90a1, 0x9157, 0x91bb, 0x96f8, -1, 0x975b, -1, 0x9784, 0x829a},
            {0x926b, 0x92c2, 0x92df, 0x9364, 0x93dd, 0x9797, 0x97d9, 0x97de, 0x9842, 0x985f, 0x8258},
            {0x93f0, 0x9446, 0x9447, 0x9453, 0x9461, 0x9872, -1, -1, -1, -1, 0x81fc},
         };

        // ひらがな
        charArray_hira = new int[,]{
            { 0x829f, 0x82a1, 0x82a3, 0x82a5, 0x82a7, 0x82cd, 0x82d0, 0x82d3, 0x82d6, 0x82d9, -1},
            { 0x82a9, 0x82ab, 0x82ad, 0x82af, 0x82b1, 0x82dc, 0x82dd, 0x82de, 0x82df, 0x82e0, -1},
            { 0x82b3, 0x82b5, 0x82b7, 0x82b9, 0x82bb, 0x82e1, -1, 0x82e3, -1, 0x82e5, -1},
            { 0x82bd, 0x82bf, 0x82c1, 0x82c4, 0x82c6, 0x82e7, 0x82e8, 0x82e9, 0x82ea, 0x82eb, -1},
            { 0x82c8, 0x82c9, 0x82ca, 0x82cb, 0x82cc, 0x82ec, -1, 0x82f0, -1, 0x82f1, -1},
        };
        charArray2_hira = new int[,]{
            { 0x82a0, 0x82a2, 0x82a4, 0x82a6, 0x82a8, 0x82cf, 0x82d2, 0x82d5, 0x82d8, 0x82db, -1},
            { 0x82aa, 0x82ac, 0x82ae, 0x82b0, 0x82b2, 0x82dc, 0x82dd, 0x82de, 0x82df, 0x82e0, -1},
            { 0x82b4, 0x82b6, 0x82b8, 0x82ba, 0x82bc, 0x82e2, -1, 0x82e4, -1, 0x82e6, -1},
            { 0x82be, 0x82c0, 0x82c3, 0x82c5, 0x82c7, 0x82e7, 0x82e8, 0x82e9, 0x82ea, 0x82eb, -1},
            { 0x82c8, 0x82c9, 0x82ca, 0x82cb, 0x82cc, 0x82ef, -1, 0x82f0, -1, 0x82f1, -1},
        };

        // カタカナ
        charArray_kata = new int[,]{
            { 0x8340, 0x8342, 0x8344, 0x8346, 0x8348, 0x836e, 0x8371, 0x8374, 0x8377, 0x837a, -1},
            { 0x834a, 0x834c, 0x834e, 0x8350, 0x8352, 0x837d, 0x837e, 0x8380, 0x8381, 0x8382, -1},
            { 0x8354, 0x8356, 0x8358, 0x835a, 0x835c, 0x8383, -1, 0x8385, -1, 0x8387, -1},
            { 0x835e, 0x8360, 0x8362, 0x8365, 0x8367, 0x8389, 0x838a, 0x838b, 0x838c, 0x838d, -1},
            { 0x8369, 0x836a, 0x836b, 0x836c, 0x836d, 0x838e, -1, 0x8392, -1, 0x8393, -1},
        };
        charArray2_kata = new int[,]{
            { 0x8341, 0x8343, 0x8345, 0x8347, 0x8349, 0x8370, 0x8373, 0x8376, 0x8379, 0x837c, -1},
            { 0x834b, 0x834d, 0x834f, 0x8351, 0x8353, 0x837d, 0x837e, 0x8380, 0x8381, 0x8382, -1},
            { 0x8355, 0x8357, 0x8359, 0x835b, 0x835d, 0x8384, -1, 0x8386, -1, 0x8388, -1},
            { 0x835f, 0x8361, 0x8364, 0x8366, 0x8368, 0x8389, 0x838a, 0x838b, 0x838c, 0x838d, -1},
            { 0x8369, 0x836a, 0x836b, 0x836c, 0x836d, 0x8391, -1, 0x8392, -1, 0x8393, -1},
        };

        // その他
        charArray_extra = new int[,]{
            { -1, -1, 0x8394, -1, -1, -1, -1, -1, -1, -1, -1},
            { 0x8395, -1, -1, 0x8396, -1, -1, -1, -1, -1, -1, -1},
            { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1},
            { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1},
            { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1},
        };
        charArray2_extra = new int[,]{
            { -1, -1, 0x8394, -1, -1, -1, -1, -1, -1, -1, -1},
            { 0x8395, -1, -1, 0x8396, -1, -1, -1, -1, -1, -1, -1},
            { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1},
            { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1},
            { -1, -1, -1, -1, -1, -1, -1, -1, -1, -1, -1},
        };
        // 文字
        for (int i = 0; i < text.Length; i++)
        {
            text[i].text = "";
        }
        // A name longer than four characters carried in the static field is cut to four before it
        // is drawn.
        if (name.Length > 4)
        {
            name = name.Substring(0, 4);
        }
        // Needs at least name.Length elements in text.
        for (int i = 0; i < name.Length; i++)
        {
            text[i].text = name.Substring(i, 1);
        }
        // 下線
        for (int i = 0; i < underbar.Length; i++)
        {
            underbar[i].SetActive(false);
        }
        // When the name already fills every underbar, none is shown.
        if (name.Length < underbar.Length)
        {
            underbar[name.Length].SetActive(true);
        }

        // 名前文字数
        prev_namelength = name.Length;
    }

    private void LateUpdate()
    {
        if (isMain)
        {
            // While a dialog coroutine runs, Main is skipped, so key presses meant for the dialog
            // are not also taken as name input.
            if (showDialog)
            {

            }
            else
            {
                Main();
            }
        }
        else if (isBackToTitle)
        {
            // The first frame here starts the fade. Later frames wait for it to finish, then load
            // the Stopover scene with Title as the next scene.
            if (!isHide)
            {
                NameInputHide();
            }
            else
            {
                // 終了検知
                if (nameinputalphamotion.GetAnimationEnd())
                {
                    // タイトルへ戻る
                    Stopover.nextScene = "Title";
                    Stopover.nowloading = true;
                    SceneManager.LoadScene("Stopover");
                }
            }
        }
        else
        {
            // 選択完了
            if (!audiomanager.GetSysVoiceisPlaying())
            {
                // Reached after a name is confirmed. The fade starts only once the system voice
                // has stopped, then the Stopover scene is loaded with RouteSelect as the next
                // scene.
                if (!isHide)
                {
                    NameInputHide();
                }
                else
                {
                    // 終了検知
                    if (nameinputalphamotion.GetAnimationEnd())
                    {
                        // ルート選択へ
                        Stopover.nextScene = "RouteSelect";
                        Stopover.nowloading = true;
                        SceneManager.LoadScene("Stopover");
                    }
                }
            }
        }
    }

    /// <summary>
    /// Handles one frame of input. It first highlights the grid label or candidate under the active
    /// cursor. It then acts on at most one of Circle/Return, Cross/Escape, Triangle/F1 or
    /// Start/End, checked in that order. Finally it redraws the candidate window if it was
    /// scrolled.
    /// </summary>
    private void Main()
    {
        // 文字の色変え
        if (!onNameWindow)
        {
            // Index of the label holding the cursor's cell: columns 0 to 4 map to labels 0 to 4 by
            // row, columns 5 to 9 to labels 5 to 9, and column 10 to labels 10 to 14. For example,
            // posX 7 and posY 3 give (7/5)*5+3 = 8, the らりるれろ label.
            int num = (nameinputcursor.GetPosX() / 5) * 5 + nameinputcursor.GetPosY();
            // Every label is reset each frame, so last frame's color tag is gone before a new one
            // is added.
            hiragana[0].text = "あいうえお";
            hiragana[1].text = "かきくけこ";
            hiragana[2].text = "さしすせそ";
            hiragana[3].text = "たちつてと";
            hiragana[4].text = "なにぬねの";
            hiragana[5].text = "はひふへほ";
            hiragana[6].text = "まみむめも";
            hiragana[7].text = "や　ゆ　よ";
            hiragana[8].text = "らりるれろ";
            hiragana[9].text = "わ　を　ん";
            hiragana[12].text = "英";
            hiragana[13].text = "数";
            hiragana[14].text = "記";
            // (posX/5)*5 + posX%5 equals posX, so this is strArray[posY, posX]; for posX 7 and
            // posY 3 it is る.
            var text = strArray[nameinputcursor.GetPosY(), (nameinputcursor.GetPosX() / 5) * 5 + nameinputcursor.GetPosX() % 5];
            // Wraps that label in a black color tag inside its row text.
            hiragana[num].text = hiragana[num].text.Replace(text, "<color=#000000>" + text + "</color>");
        }
        else
        {
            // Removes last frame's white highlight tags before the new one is applied.
            selectnametext.text = selectnametext.text.Replace("<color=#FFFFFF>", "");
            selectnametext.text = selectnametext.text.Replace("</color>", "");
            // Position in _text of the candidate under NameInputCursor2. Each line takes 14
            // positions, and the visible row is offset by the scroll index. For example, posX 2,
            // posY 1 and scroll 3 give 2 + (1+3)*14 = 58.
            var num = nameinputcursor2.GetPosX() + ((nameinputcursor2.GetPosY() + nameinputcursor2.GetCurIndexY()) * 14);
            if (num < _text.Length)
            {
                // Padding spaces are never highlighted. Replace colors every occurrence of the
                // character in the visible text.
                if(_text.Substring(num, 1) != "　")
                {
                    selectnametext.text = selectnametext.text.Replace(_text.Substring(num, 1), "<color=#FFFFFF>" + _text.Substring(num, 1) + "</color>");
                }
            }
        }

        if (Input.GetButtonDown("Circle") || Input.GetKeyDown(KeyCode.Return))
        {
            // Once the name has four characters, confirm only plays an error sound, in either
            // mode.
            if (name.Length == 4)
            {
                audiomanager.PlaySysSEStart("sysse_error");
            }
            // 押されたキーの判定
            else if (!onNameWindow)
            {
                audiomanager.PlaySysSEStart("sysse_ok");
                // 文字の配列インデックス
                int x = nameinputcursor.GetPosX();
                int y = nameinputcursor.GetPosY();

                // ひらがな
                int start = charArray_hira[y, x];
                int end = charArray2_hira[y, x];
                // The list is rebuilt on every confirm. countup counts the characters on the
                // current line and ketcount counts lines.
                _text = "";
                int countup = 0;
                int ketcount = 0;
                if (start != -1)
                {
                    // Each code from start to end, inclusive, is written as four hex digits and
                    // split into a high byte and a low byte; "abcd" gives bytes 0xab and 0xcd. The
                    // pair is decoded with the shift_jis encoding, and a result of "?" is left out
                    // and not counted toward the line.
                    for (var i = start; i <= end; i++)
                    {
                        var word = i.ToString("x4");
                        var splited = new String[] { word.Substring(0, 2), word.Substring(2, 2) };         // 偶数文字ずつに分割
                        var bytes = new Byte[splited.Length];
                        for (var j = 0; j < splited.Length; j++)
                        {
                            bytes[j] = System.Convert.ToByte(splited[j], 16);                         // バイト値を取得するためにバイト型へ変換
                        }
                        if (System.Text.Encoding.GetEncoding("shift_jis").GetString(bytes) != "?")
                        {
                            _text += System.Text.Encoding.GetEncoding("shift_jis").GetString(bytes);
                            countup++;
                        }

                        // 改行
                        if (countup == 13)
                        {
                            // A line ends after 13 kept characters, which keeps the 14-position
                            // stride that the cursor index relies on.
                            _text += '\n';
                            countup = 0;
                            ketcount++;
                        }
                    }
                }
                // カタカナ
                start = charArray_kata[y, x];
                end = charArray2_kata[y, x];
                if (start != -1)
                {
                    for (var i = start; i <= end; i++)
                    {
                        var word = i.ToString("x4");
                        var splited = new String[] { word.Substring(0, 2), word.Substring(2, 2) };         // 偶数文字ずつに分割
                        var bytes = new Byte[splited.Length];
                        for (var j = 0; j < splited.Length; j++)
                        {
                            bytes[j] = System.Convert.ToByte(splited[j], 16);                         // バイト値を取得するためにバイト型へ変換
                        }
                        if (System.Text.Encoding.GetEncoding("shift_jis").GetString(bytes) != "?")
                        {
                            _text += System.Text.Encoding.GetEncoding("shift_jis").GetString(bytes);
                            countup++;
                        }

                        // 改行
                        if (countup == 13)
                        {
                            _text += '\n';
                            countup = 0;
                            ketcount++;
                        }
                    }
                }
                // その他
                start = charArray_extra[y, x];
                end = charArray2_extra[y, x];
                if (start != -1)
                {
                    for (var i = start; i <= end; i++)
                    {
                        var word = i.ToString("x4");
                        var splited = new String[] { word.Substring(0, 2), word.Substring(2, 2) };         // 偶数文字ずつに分割
                        var bytes = new Byte[splited.Length];
                        for (var j = 0; j < splited.Length; j++)
                        {
                            bytes[j] = System.Convert.ToByte(splited[j], 16);                         // バイト値を取得するためにバイト型へ変換
                        }
                        if (System.Text.Encoding.GetEncoding("shift_jis").GetString(bytes) != "?")
                        {
                            _text += System.Text.Encoding.GetEncoding("shift_jis").GetString(bytes);
                            countup++;
                        }

                        // 改行
                        if (countup == 13)
                        {
                            _text += '\n';
                            countup = 0;
                            ketcount++;
                        }
                    }
                }
                // 通常
                start = charArray[y, x];
                end = charArray2[y, x];
                if(start == 0x8260 || start == 0x8148)
                {
                    ketcount--;
                }
                // A cell that is -1 here opens no window, even when the hiragana or katakana
                // tables have filled _text.
                if (start != -1)
                {
                    // If earlier ranges left characters, the current line is padded with
                    // ideographic spaces (U+3000) up to 13 and then ended. This range therefore
                    // begins a fresh line and the 14-position stride still holds.
                    if (_text.Length!=0)
                        {
                        if (countup < 13)
                        {
                            for (var i = countup; i < 13; i++)
                            {
                                _text += '\u3000';
                            }
                        }
                        _text += '\n';
                    }
                    
                    countup = 0;
                    ketcount++;

                    for (var i = start; i <= end; i++)
                    {
                        var word = i.ToString("x4");
                        var splited = new String[] { word.Substring(0, 2), word.Substring(2, 2) };         // 偶数文字ずつに分割
                        var bytes = new Byte[splited.Length];
                        for (var j = 0; j < splited.Length; j++)
                        {
                            bytes[j] = System.Convert.ToByte(splited[j], 16);                         // バイト値を取得するためにバイト型へ変換
                        }
                        if (System.Text.Encoding.GetEncoding("shift_jis").GetString(bytes) != "?")
                        {
                            _text += System.Text.Encoding.GetEncoding("shift_jis").GetString(bytes);
                            countup++;
                        }

                        // 改行
                        if (countup == 13)
                        {
                            _text += '\n';
                            countup = 0;
                            ketcount++;
                        }
                    }
                    // 文字数調整
                    var maxposy = ketcount - 4;
                    if (maxposy >= 0)
                    {
                        nameinputcursor2.SetCurMaxIndexY(maxposy);
                    }
                    else
                    {
                        nameinputcursor2.SetCurMaxIndexY(0);
                    }

                    // Draws the window from the current scroll row before input moves to the
                    // candidate cursor.
                    SetText();

                    // Stops the grid cursor, starts the candidate cursor and shows the window;
                    // from the next frame Main reads the candidate cursor instead.
                    nameinputcursor.CurStop();
                    nameinputcursor2.CurStart();
                    selectname.SetActive(true);
                    onNameWindow = true;
                }
            }
            else
            {
                // Same index as the highlight above. Positions past the end of _text, or on
                // padding spaces, are ignored without a sound.
                int num = nameinputcursor2.GetPosX() + ((nameinputcursor2.GetPosY() + nameinputcursor2.GetCurIndexY()) * 14);
                if (num < _text.Length)
                {
                    if (_text.Substring(num, 1) != "　")
                    {
                        audiomanager.PlaySysSEStart("sysse_ok");
                        // NameUpDate cuts the name to four characters and refreshes the slots. The
                        // window is then hidden with its CanvasGroup alpha set to 0, and input
                        // returns to the grid.
                        name += _text.Substring(num, 1);

                        NameUpDate();

                        nameinputcursor.CurStart();
                        nameinputcursor2.CurStop();
                        selectname.GetComponent<CanvasGroup>().alpha = 0;
                        selectname.SetActive(false);
                        onNameWindow = false;
                    }
                }
            }
        }
        else if (Input.GetButtonDown("Cross") || Input.GetKeyDown(KeyCode.Escape))
        {
            // 戻るキー
            if (!onNameWindow)
            {
                // Cross deletes the last character. On an empty name it opens the back-to-title
                // dialog instead.
                if (name.Length != 0)
                {
                    audiomanager.PlaySysSEStart("sysse_cancel");
                    // 末尾の文字を1つ削除
                    name = name.Substring(0, name.Length - 1);

                    NameUpDate();
                }
                else
                {
                    StartCoroutine(BackDialog());
                }
            }
            else
            {
                // In the candidate window, Cross only closes it; the name is unchanged.
                audiomanager.PlaySysSEStart("sysse_cancel");
                nameinputcursor.CurStart();
                nameinputcursor2.CurStop();
                selectname.GetComponent<CanvasGroup>().alpha = 0;
                selectname.SetActive(false);
                onNameWindow = false;
            }
        }
        else if (Input.GetButtonDown("Triangle") || Input.GetKeyDown(KeyCode.F1))
        {
            // データを戻すキー
            audiomanager.PlaySysSEStart("sysse_ok");
            // Replaces whatever was typed with initname.
            name = initname;

            NameUpDate();
        }
        else if (Input.GetButtonDown("Start") || Input.GetKeyDown(KeyCode.End))
        {
            // 決定可能
            if (!onNameWindow)
            {
                audiomanager.PlaySysSEStart("sysse_ok");
                // An empty name is filled with initname instead of being confirmed, so the decide
                // dialog opens only for a non-empty name.
                if (name == string.Empty)
                {
                    name = initname;

                    NameUpDate();
                }
                else
                {
                    StartCoroutine(DecideDialog());
                }
            }
        }

        // Catches scrolling done by NameInputCursor2, which changes its index without notifying
        // this class.
        if(curindex != nameinputcursor2.GetCurIndexY())
        {
            SetText();
        }

    }

    /// <summary>
    /// Starts the fade-out. Setting isHide makes LateUpdate call this only once and then poll for
    /// the end of the fade.
    /// </summary>
    private void NameInputHide()
    {
        isHide = true;
        nameinputalphamotion.InitAlphaUpdate();
        nameinputalphamotion.motiontype = MotionType.FADE_OUT;
        nameinputalphamotion.OnEnable();
    }

    /// <summary>
    /// Keeps the slots and the underbar in step with name after every edit: it cuts the name to
    /// four characters, writes one character per slot, blanks the remaining slots and moves the
    /// underbar.
    /// </summary>
    private void NameUpDate()
    {
        // 文字数が既定値より多い場合は超えた分を削る
        if (name.Length > 4)
        {
            name = name.Substring(0, 4);
        }

        // 文字列が変更されていた場合　文字列の更新
        for (int i = 0; i < name.Length; i++)
        {
            text[i].text = name.Substring(i, 1);
        }
        // 空文字を削除
        for (int i = name.Length; i < text.Length; i++)
        {
            text[i].text = "";
        }
        // 下線を変更
        for (int i = 0; i < underbar.Length; i++)
        {
            underbar[i].SetActive(false);
        }
        if (name.Length < underbar.Length)
        {
            underbar[name.Length].SetActive(true);
        }

        // 名前文字数
        prev_namelength = name.Length;
    }

    private void SetText()
    {
        var sr = new System.IO.StringReader(_text);
        int countup = 0;
        // Recorded so Main can notice the next scroll.
        curindex = nameinputcursor2.GetCurIndexY();
        var text = "";
        string s;
        while ((s = sr.ReadLine()) != null)
        {
            if (curindex <= countup)
            {
                if (curindex + 4 >= countup)
                {
                    text += s + '\n';
                    countup++;
                }
                else
                {
                    break;
                }
            }
            else
            {
                countup++;
            }
        }

        selectnametext.text = text;
    }

    /// <summary>
    /// Set while BackDialog or DecideDialog runs; LateUpdate skips Main until it clears.
    /// </summary>
    bool showDialog = false;

    /// <summary>
    /// Asks whether to return to the title, with both cursors frozen while the dialog is up. Yes
    /// sends LateUpdate to the title branch and restores the name saved in Awake. No restarts both
    /// cursors. Either way the EventSystem selection is cleared afterwards.
    /// </summary>
    IEnumerator BackDialog()
    {
        showDialog = true;
        nameinputcursor.CurStop();
        nameinputcursor2.CurStop();

        yield return FileManager.myDialog.ShowDialogYESNO("タイトル画面に戻ります。\nよろしいですか？", "", MyDialog.POPSIZE.M);

        if (FileManager.myDialog.GetReturnYESNO())
        {
            isBackToTitle = true;
            isMain = false;
            name = name_BAK;
        }
        else
        {
            nameinputcursor.CurStart();
            nameinputcursor2.CurStart();
        }

        showDialog = false;
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
    }

    /// <summary>
    /// Plays a system voice, then asks the player to confirm the name. On yes the name is stored in
    /// ADVManager.playername, a second voice is started and isMain is cleared, so LateUpdate waits
    /// for that voice to stop before fading out. On no both cursors restart.
    /// </summary>
    IEnumerator DecideDialog()
    {
        showDialog = true;
        nameinputcursor.CurStop();
        nameinputcursor2.CurStop();

        yield return audiomanager.PlaySysVoice("system_countdown_11");

        yield return FileManager.myDialog.ShowDialogYESNO("名前は『" + name + "』でよろしいですか？", "", MyDialog.POPSIZE.M);

        if (FileManager.myDialog.GetReturnYESNO())
        {
            ADVManager.playername = name;

            yield return audiomanager.PlaySysVoice("system_countdown_12");
            isMain = false;
        }
        else
        {
            nameinputcursor.CurStart();
            nameinputcursor2.CurStart();
        }

        showDialog = false;
        UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject(null);
    }

}
