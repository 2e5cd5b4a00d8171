/*
 * Moves the candidate cursor in NameInput's character window over moveposx.Length columns and
 * moveposy.Length visible rows. Pushing past the top or bottom row scrolls the list through
 * curIndexY instead. NameInput sets the scroll limit with SetCurMaxIndexY and reads GetPosX,
 * GetPosY and GetCurIndexY to find the chosen character. It redraws the window when the scroll
 * index changes and starts or stops this cursor with CurStart and CurStop. Frame timing and key
 * repeat work as in the grid cursor.
 */
using UnityEngine;

public class NameInputCursor2 : MonoBehaviour
{
    private AudioManager audiomanager;

    public int[] moveposx;
    public int[] moveposy;

    private int posx = 0;
    private int posy = 0;

    private int curIndexX = 0;
    private int curMaxIndexX = 0;
    /// <summary>
    /// First list line shown, kept between 0 and curMaxIndexY by the scrolling code below.
    /// </summary>
    private int curIndexY = 0;
    private int curMaxIndexY = 0;

    [Tooltip("Input manager horizontal axis to use for UI navigation.")]
    public string m_HorizontalAxis = "Horizontal";
    [Tooltip("Input manager vertical axis to use for UI navigation.")]
    public string m_VerticalAxis = "Vertical";

    Vector2 move;

    private int time;
    private int downtime;
    private int wait;

    /// <summary>
    /// Starts stopped; NameInput starts it when the window opens.
    /// </summary>
    private bool stop = true;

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

    /// <summary>
    /// Each enable resets the cursor to the top-left cell and the scroll to the first line.
    /// </summary>
    private void OnEnable()
    {
        curIndexY = 0;
        curIndexX = 0; 
        posx = 0;
        posy = 0;
        transform.SetLocalPositionX(moveposx[posx]);
        transform.SetLocalPositionY(moveposy[posy]);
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
                // Axes are read only on the frame their button goes down, so only the D-pad
                // buttons keep moving the cursor while held.
                if (Input.GetButtonDown(m_HorizontalAxis))
                {
                    moveVector.x = Input.GetAxisRaw(m_HorizontalAxis);
                    if (moveVector.x < 0)
                        moveVector.x = -1f;
                    if (moveVector.x > 0)
                        moveVector.x = 1f;
                }
                if (Input.GetButtonDown(m_VerticalAxis))
                {
                    moveVector.y = Input.GetAxisRaw(m_VerticalAxis);
                    if (moveVector.y < 0)
                        moveVector.y = -1f;
                    if (moveVector.y > 0)
                        moveVector.y = 1f;
                }
                if (moveVector.x != 0 || moveVector.y != 0)
                {
                    if (moveVector.x < 0)
                    {
                        if (posx == 0)
                        {
                        }
                        else
                        {
                            audiomanager.PlaySysSEStart("sysse_select");
                            posx += (int)moveVector.x;
                        }

                        if (posx == moveposx.Length - 1)
                        {
                            audiomanager.PlaySysSEStart("sysse_select");
                            posx--;
                        }
                    }
                    else if (moveVector.x > 0)
                    {
                        // Right stops at the last column.
                        if (posx == moveposx.Length - 1)
                        {
                        }
                        else
                        {
                            audiomanager.PlaySysSEStart("sysse_select");
                            posx += (int)moveVector.x;
                        }
                    }

                    if (moveVector.y < 0)
                    {
                        // Down on the bottom row scrolls instead of moving. At the limit the index
                        // is put back and no sound plays; for example, with limit 5 and index 5,
                        // down leaves the index at 5.
                        if (posy == moveposy.Length - 1)
                        {
                            curIndexY++;
                            if(curIndexY > curMaxIndexY)
                            {
                                curIndexY = curMaxIndexY;
                            }
                            else
                            {
                                audiomanager.PlaySysSEStart("sysse_select");
                            }
                          }
                        else
                        {
                            audiomanager.PlaySysSEStart("sysse_select");
                            posy += (int)-moveVector.y;
                        }
                    }
                    else if (moveVector.y > 0)
                    {
                        // Up on the top row scrolls back, never below 0, and plays a sound only
                        // when the index actually changed.
                        if (posy == 0)
                        {
                            curIndexY--;
                            if (curIndexY < 0)
                            {
                                curIndexY = 0;
                            }
                            else
                            {
                                audiomanager.PlaySysSEStart("sysse_select");
                            }
                        }
                        else
                        {
                            audiomanager.PlaySysSEStart("sysse_select");
                            posy += (int)-moveVector.y;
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

    // 設定
    public void SetCurMaxIndexY(int max)
    {
        // NameInput passes the line count minus four, clamped at 0. The current index is not
        // changed here, and OnEnable resets it to 0.
        curMaxIndexY = max;
    }

    // 取得
    public int GetCurIndexY()
    {
        // Read by NameInput both to index into _text and to detect scrolling.
        return curIndexY;
    }

}
