/*
 * Moves the grid cursor of the name-entry screen over moveposx.Length columns and moveposy.Length
 * rows, placing its transform at the matching local coordinates. Each frame it reads the D-pad
 * buttons and the two input axes, and it repeats moves faster while a direction is held. In the
 * last column it keeps to rows 2 and below. NameInput reads GetPosX and GetPosY to pick a cell,
 * and calls CurStop and CurStart to hand input to and from the candidate cursor.
 */
using UnityEngine;

public class NameInputCursor : MonoBehaviour
{
    private AudioManager audiomanager;

    /// <summary>
    /// Local X and Y positions of each column and row. Their lengths set the grid size and the edge
    /// limits below.
    /// </summary>
    public int[] moveposx;
    public int[] moveposy;

    private int posx = 0;
    private int posy = 0;

    [Tooltip("Input manager horizontal axis to use for UI navigation.")]
    public string m_HorizontalAxis = "Horizontal";
    [Tooltip("Input manager vertical axis to use for UI navigation.")]
    public string m_VerticalAxis = "Vertical";

    Vector2 move;

    /// <summary>
    /// time counts frames since the last move, downtime counts consecutive frames with a direction
    /// held, and wait is the number of frames required between moves.
    /// </summary>
    private int time;
    private int downtime;
    private int wait;

    /// <summary>
    /// Set by CurStop. While it is true, Update ignores input and time does not advance.
    /// </summary>
    private bool stop = false;

    private void Awake()
    {
        audiomanager = AudioManager.Instance;
    }

    // Start is called before the first frame update
    void Start()
    {
        move = new Vector2();
        wait = 10;
    }

    // Update is called once per frame
    void Update()
    {
        if (!stop)
        {
            if (Input.GetKey("up") || Input.GetKey("down") || Input.GetKey("left") || Input.GetKey("right") || Input.GetButton("Dleft") || Input.GetButton("Dup") || Input.GetButton("Dright") || Input.GetButton("Ddown"))
            {
                downtime++;
            }
            else
            {
                downtime = 0;
            }

            // Key repeat: once a direction has been held for more than 20 frames, moves come every
            // 2 frames instead of every 10.
            if (downtime > 20)
            {
                wait = 2;
            }
            else
            {
                wait = 10;
            }

            if (time >= wait)
            {
                Vector2 moveVector = Vector2.zero;
                if (Input.GetButton("Dleft"))
                {
                    moveVector.x = -1f;
                }
                if (Input.GetButton("Dup"))
                {
                    moveVector.y = +1f;
                }
                if (Input.GetButton("Dright"))
                {
                    moveVector.x = +1f;
                }
                if (Input.GetButton("Ddown"))
                {
                    moveVector.y = -1f;
                }
                // A nonzero axis overrides the D-pad button on that axis, and only its sign is
                // used.
                float axisX = Input.GetAxisRaw(m_HorizontalAxis);
                if (axisX != 0)
                    moveVector.x = Mathf.Sign(axisX);
                float axisY = Input.GetAxisRaw(m_VerticalAxis);
                if (axisY != 0)
                    moveVector.y = Mathf.Sign(axisY);
                if (Input.GetButtonDown(m_HorizontalAxis))
                {
                    if (moveVector.x < 0)
                        moveVector.x = -1f;
                    if (moveVector.x > 0)
                        moveVector.x = 1f;
                }
                if (Input.GetButtonDown(m_VerticalAxis))
                {
                    if (moveVector.y < 0)
                        moveVector.y = -1f;
                    if (moveVector.y > 0)
                        moveVector.y = 1f;
                }

                if (moveVector.x != 0 || moveVector.y != 0)
                {
                    if (moveVector.x < 0)
                    {
                        // Left stops at column 0.
                        if (posx == 0)
                        {
                        }
                        else
                        {
                            audiomanager.PlaySysSEStart("sysse_select");
                            posx += (int)moveVector.x;
                        }

                        // 英、数、記　なら
                        if (posx == moveposx.Length - 1)
                        {
                            if (posy < 2)  // 空白
                            {
                                posx--;
                            }
                        }
                    }
                    else if (moveVector.x > 0)
                    {
                        // Rows 2 and below can reach the last column; rows 0 and 1 stop one column
                        // short of it.
                        if (posy >= 2)  // 英数記
                        {
                            if (posx == moveposx.Length - 1)
                            {
                            }
                            else
                            {
                                audiomanager.PlaySysSEStart("sysse_select");
                                posx += (int)moveVector.x;
                            }
                        }
                        else   // ひらがな
                        {
                            if (posx == moveposx.Length - 2)
                            {
                            }
                            else
                            {
                                audiomanager.PlaySysSEStart("sysse_select");
                                posx += (int)moveVector.x;
                            }
                        }
                    }

                    if (moveVector.y < 0)
                    {
                        // Down stops at the last row.
                        if (posy == moveposy.Length - 1)
                        {
                        }
                        else
                        {
                            audiomanager.PlaySysSEStart("sysse_select");
                            posy += (int)-moveVector.y;
                        }
                    }
                    else if (moveVector.y > 0)
                    {
                        if (posy == 0)
                        {
                        }
                        else
                        {
                            // In the last column, up is allowed only when posy > 2, so the cursor
                            // stays on row 2 or below there: from row 3 it moves to row 2, and
                            // from row 2 it stays put.
                            if(posx == moveposx.Length - 1)  // 英数記
                            {
                                if (posy > 2)  // 数記
                                {
                                    audiomanager.PlaySysSEStart("sysse_select");
                                    posy += (int)-moveVector.y;
                                }
                            }
                            else
                            {
                                audiomanager.PlaySysSEStart("sysse_select");
                                posy += (int)-moveVector.y;
                            }
                        }
                    }

                    // Both coordinates are applied after any move, and time resets so the next
                    // move waits a full wait period.
                    transform.SetLocalPositionX(moveposx[posx]);
                    transform.SetLocalPositionY(moveposy[posy]);
                    time = 0;
                }
            }
            time++;
        }

    }

    public void CurStop()
    {
        stop = true;
    }

    public void CurStart()
    {
        stop = false;
    }

    // 取得
    public int GetPosX()
    {
        return posx;
    }
    public int GetPosY()
    {
        return posy;
    }

}
