/*
 * Moves the object's local x and y from a start position to endposx/endposy over a duration, by
 * Lerp, SmoothStep or SmoothDamp. A move can run once, reversed, back and forth (reverseloop) or
 * restarting (loop), with optional pauses at loop points. Update calls MovePos while the move is
 * unfinished, then advances framecount, which sets the interpolation ratio, unless a pause is
 * running. AutoMoveDisable is a separate coroutine that slides to a given point, deactivates this
 * object and activates _disableOnObject. Objects linked through InheritanceObject hand position
 * and frame count to each other when one wakes or is enabled.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class AutoMove : MonoBehaviour
{
    public bool endDisable;
    public bool calculationFrameRate;//ゲーム内フレーム数に変えて計算するか
    /// <summary>
    /// When set, Awake and OnEnable leave the move stopped and initpos unset until StartAutoMove
    /// supplies a start.
    /// </summary>
    public bool noStartMove;//最初は開始しないか
    /// <summary>
    /// One-shot flag: the next OnEnable places the object at the end point, jumps the count past
    /// the duration, then clears the flag.
    /// </summary>
    public bool firstPosIsEndPos;
    private bool firstPosIsEndPosInit;
    /// <summary>
    /// Keeps the current position on enable instead of returning to initpos.
    /// </summary>
    public bool noInitPos;


    /// <summary>
    /// True while idle; it starts true so nothing moves before a start.
    /// </summary>
    private bool moveposend = true;
    public int endposx;
    public int endposy;
    /// <summary>
    /// Duration in milliseconds, or in frames with calculationFrameRate; it divides the ratio and
    /// scales the SmoothDamp time.
    /// </summary>
    public int time;//0.001秒単位
    /// <summary>
    /// Initial direction, copied to _reverse on Awake and on each enable; when set, the move runs
    /// from the end point back to initpos.
    /// </summary>
    public bool reverse;
    public bool reverseloop;
    public bool loop;
    public bool smoothStep;//SmoothStep使うかどうか
    public bool smoothDamp;//SmoothDamp使うかどうか
    /// <summary>
    /// Start point of the forward leg and end point of the reverse leg.
    /// </summary>
    private Vector3 initpos;
    private float addposx;
    private float addposy;

    public bool isDelay;//ディレイがあるかどうか
    public int delayFrame;//ディレイの長さ
    private int delayCount;//ディレイのカウント
    /// <summary>
    /// Set by MovePos at loop points whatever isDelay holds; in reverseloop it is set only on
    /// coming back to initpos.
    /// </summary>
    private bool isDelaying;//ディレイ中化どうか

    public bool isLoopDelay;//ループごとにディレイ挿むかどうか
    /// <summary>
    /// Number of finished legs after which a pause of loopDelayFrame is inserted.
    /// </summary>
    public int loopDelayTiming;//ループのどのタイミングでディレイ挿むか
    public int loopDelayFrame;//ループごとにディレイ挿むときのディレイの長さ
    private int loopDelayFrameCount;//ループごとにディレイ挿むときのディレイの長さのカウント
    private int loopDelayCount;//ループごとにディレイ挿むときのディレイの長さのカウント
    private bool isLoopDelaying;//ループごとにディレイを挿んでいるかどうか

    /// <summary>
    /// Velocity state that Mathf.SmoothDamp carries between frames; it is not reset between legs.
    /// </summary>
    private float xVelocity;
    private float yVelocity;

    private int framecount;
    /// <summary>
    /// Current direction; it is flipped at each end in reverseloop.
    /// </summary>
    private bool _reverse;

    public GameObject _disableOnObject;
    /// <summary>
    /// Partner AutoMove. Linking writes this object back into the partner's field, so the hand-off
    /// works in both directions.
    /// </summary>
    public GameObject InheritanceObject;

    // Use this for initialization
    void Awake()
    {
        _reverse = reverse;
        if (!noStartMove)
        {
            moveposend = false;
            // The start position is recorded only here and in StartAutoMove; OnEnable returns to
            // it.
            initpos = transform.localPosition;
            framecount = 0;
            // Per-frame step toward the end point, for example 10 per frame from x 0 to 300 over
            // 500 ms at 60 frames per second; MovePos itself interpolates by ratio.
            if (transform.localPosition.x > endposx)
            {
                addposx = -(transform.localPosition.x - endposx);
            }
            else
            {
                addposx = endposx - transform.localPosition.x;
            }
            if (calculationFrameRate)
            {
                addposx = addposx / time;
            }
            else
            {
                addposx = addposx / (time / 1000.0f * Application.targetFrameRate);
            }
            if (transform.localPosition.y > endposy)
            {
                addposy = -(transform.localPosition.y - endposy);
            }
            else
            {
                addposy = endposy - transform.localPosition.y;
            }
            if (calculationFrameRate)
            {
                addposy = addposy / time;
            }
            else
            {
                addposy = addposy / (time / 1000.0f * Application.targetFrameRate);
            }
        }
        // Takes over the partner's position and frame count so the motion continues from where the
        // partner is, and points the partner back at this object.
        if (InheritanceObject != null)
        {
            transform.localPosition = InheritanceObject.transform.localPosition;
            InheritanceObject.GetComponent<AutoMove>().InheritanceObject = this.gameObject;
            framecount = InheritanceObject.GetComponent<AutoMove>().GetFrameCount();
        }
    }

    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {
        _reverse = reverse;
        if (!noStartMove)
        {
            moveposend = false;
            framecount = 0;
            if (!noInitPos)
            {
                transform.localPosition = initpos;
            }
            if (transform.localPosition.x > endposx)
            {
                addposx = -(transform.localPosition.x - endposx);
            }
            else
            {
                addposx = endposx - transform.localPosition.x;
            }
            if (calculationFrameRate)
            {
                addposx = addposx / time;
            }
            else
            {
                addposx = addposx / (time / 1000.0f * Application.targetFrameRate);
            }
            if (transform.localPosition.y > endposy)
            {
                addposy = -(transform.localPosition.y - endposy);
            }
            else
            {
                addposy = endposy - transform.localPosition.y;
            }
            if (calculationFrameRate)
            {
                addposy = addposy / time;
            }
            else
            {
                addposy = addposy / (time / 1000.0f * Application.targetFrameRate);
            }
        }
        if (InheritanceObject != null)
        {
            transform.localPosition = InheritanceObject.transform.localPosition;
            InheritanceObject.GetComponent<AutoMove>().InheritanceObject = this.gameObject;
            framecount = InheritanceObject.GetComponent<AutoMove>().GetFrameCount();
        }

        // For example, time 500 at 60 frames per second sets framecount to 31, so the next MovePos
        // sees a finished leg and runs the end handling (stop, flip or loop) at once.
        if (firstPosIsEndPos)
        {
            firstPosIsEndPos = false;
            if (calculationFrameRate)
            {
                framecount = time + 1;
            }
            else
            {
                framecount = (int)(time / 1000.0f * Application.targetFrameRate) + 1;
            }

            transform.SetLocalPositionX(endposx);
            transform.SetLocalPositionY(endposy);
        }
    }

    /// <summary>
    /// Cancels a running MoveDisable when the object goes inactive.
    /// </summary>
    void OnDisable()
    {
        StopAllCoroutines();
    }

    // Update is called once per frame
    void Update()
    {
        if (!moveposend)
        {
            MovePos();
        }
        else
        {
            // Once the move has stopped, endDisable turns the component off.
            if (endDisable)
            {
                this.enabled = false;
            }
        }
        // A pause holds framecount, so MovePos keeps drawing the same ratio. For example,
        // delayFrame 3 freezes it for 4 Updates: counts 0, 1 and 2 increment, and 3 clears the
        // pause.
        if (isDelaying)
        {
            if (delayCount >= delayFrame)
            {
                isDelaying = false;
                delayCount = 0;
            }
            else
            {
                delayCount++;
            }
        }
        else
        {
            // After loopDelayTiming finished legs, a loopDelayFrame pause is inserted the same
            // way, and the leg count resets when it ends.
            if (isLoopDelay && loopDelayCount >= loopDelayTiming)
            {
                isLoopDelaying = true;
            }
            if (isLoopDelaying)
            {
                if (loopDelayFrameCount >= loopDelayFrame)
                {
                    isLoopDelaying = false;
                    loopDelayCount = 0;
                    loopDelayFrameCount = 0;
                }
                else
                {
                    loopDelayFrameCount++;
                }
            }
            else
            {
                // The move advances only when no pause is running.
                framecount++;
            }
        }
    }

    /// <summary>
    /// Positions the object for the current framecount and handles the end of a leg. ratio =
    /// framecount / duration, so count 15 of 30 gives 0.5. Lerp and SmoothStep clamp it to 0..1, so
    /// counts past the duration hold the end point.
    /// </summary>
    void MovePos()
    {
        if (!_reverse)
        {
            float ratio;
            if (calculationFrameRate)
            {
                ratio = ((float)framecount / (float)time);
            }
            else
            {
                ratio = (float)(framecount / (time / 1000.0f * Application.targetFrameRate));
            }

            // SmoothStep eases in and out between the same two points. SmoothDamp ignores ratio
            // and chases the end point from the current position with a smooth time of a quarter
            // of the duration, reckoned at 60 frames per second in frame mode; for example, 120
            // frames gives 0.5 s.
            if (smoothStep)
            {
                transform.SetLocalPosition(Mathf.SmoothStep(initpos.x, endposx, ratio), Mathf.SmoothStep(initpos.y, endposy, ratio), transform.localPosition.z);
            }
            else if (smoothDamp)
            {
                if (calculationFrameRate)
                {
                    transform.SetLocalPosition(Mathf.SmoothDamp(transform.localPosition.x, endposx, ref xVelocity, 0.25f * time / 60f), Mathf.SmoothDamp(transform.localPosition.y, endposy, ref yVelocity, 0.25f * time / 60f), transform.localPosition.z);
                }
                else
                {
                    transform.SetLocalPosition(Mathf.SmoothDamp(transform.localPosition.x, endposx, ref xVelocity, 0.25f * time / 1000f), Mathf.SmoothDamp(transform.localPosition.y, endposy, ref yVelocity, 0.25f * time / 1000f), transform.localPosition.z);
                }
            }
            else
            {
                transform.SetLocalPosition(Mathf.Lerp(initpos.x, endposx, ratio), Mathf.Lerp(initpos.y, endposy, ratio), transform.localPosition.z);
            }

            // A leg ends when framecount reaches the duration: the position snaps exactly to the
            // end point, then the loop mode decides what follows.
            if (calculationFrameRate)
            {
                if (framecount >= (time))
                {
                    transform.SetLocalPositionX(endposx);
                    transform.SetLocalPositionY(endposy);

                    // With no loop the move stops for good, and endDisable may then turn the
                    // component off.
                    if (!reverseloop && !loop)
                    {
                        moveposend = true;
                    }
                    else if (reverseloop && !loop)
                    {
                        _reverse = !_reverse;
                        if (!_reverse)
                        {
                            isDelaying = true;
                        }

                        loopDelayCount++;
                        // SmoothStep restarts the count at 1 rather than 0, so its next leg starts
                        // one frame further in.
                        if (smoothStep)
                        {
                            framecount = 1;
                        }
                        else {
                            framecount = 0;
                        }
                    }
                    else if (!reverseloop && loop)
                    {
                        loopDelayCount++;
                        isDelaying = true;
                        if (smoothStep)
                        {
                            framecount = 1;
                        }
                        else {
                            framecount = 0;
                        }
                    }
                }
            }
            else
            {
                // Millisecond mode repeats the same end handling against the converted frame
                // count.
                if (framecount >= (time / 1000.0f * Application.targetFrameRate))
                {
                    transform.SetLocalPositionX(endposx);
                    transform.SetLocalPositionY(endposy);

                    if (!reverseloop && !loop)
                    {
                        moveposend = true;
                    }
                    else if (reverseloop && !loop)
                    {
                        _reverse = !_reverse;
                        if (!_reverse)
                        {
                            isDelaying = true;
                        }

                        loopDelayCount++;
                        if (smoothStep)
                        {
                            framecount = 1;
                        }
                        else {
                            framecount = 0;
                        }
                    }
                    else if (!reverseloop && loop)
                    {
                        isDelaying = true;
                        loopDelayCount++;
                        if (smoothStep)
                        {
                            framecount = 1;
                        }
                        else {
                            framecount = 0;
                        }
                    }
                }
            }
        }
        else
        {
            // Reverse leg: the same interpolation runs from the end point back to initpos, and
            // SmoothDamp chases initpos instead.
            float ratio;
            if (calculationFrameRate)
            {
                ratio = ((float)framecount / (float)time);
            }
            else
            {
                ratio = (float)(framecount / (time / 1000.0f * Application.targetFrameRate));
            }

            if (smoothStep)
            {
                transform.SetLocalPosition(Mathf.SmoothStep(endposx, initpos.x, ratio), Mathf.SmoothStep(endposy, initpos.y, ratio), transform.localPosition.z);
            }
            else if (smoothDamp)
            {
                if (calculationFrameRate)
                {
                    transform.SetLocalPosition(Mathf.SmoothDamp(transform.localPosition.x, initpos.x, ref xVelocity, 0.25f * time / 60f), Mathf.SmoothDamp(transform.localPosition.y, initpos.y, ref yVelocity, 0.25f * time / 60f), transform.localPosition.z);
                }
                else
                {
                    transform.SetLocalPosition(Mathf.SmoothDamp(transform.localPosition.x, initpos.x, ref xVelocity, 0.25f * time / 1000f), Mathf.SmoothDamp(transform.localPosition.y, initpos.y, ref yVelocity, 0.25f * time / 1000f), transform.localPosition.z);
                }
            }
            else
            {
                transform.SetLocalPosition(Mathf.Lerp(endposx, initpos.x, ratio), Mathf.Lerp(endposy, initpos.y, ratio), transform.localPosition.z);
            }

            // At initpos, reverseloop flips back to forward and sets the pause, so a
            // back-and-forth loop pauses only at the start point.
            if (calculationFrameRate)
            {
                if (framecount >= (time))
                {
                    transform.SetLocalPositionX(initpos.x);
                    transform.SetLocalPositionY(initpos.y);

                    if (!reverseloop && !loop)
                    {
                        moveposend = true;
                    }
                    else if (reverseloop && !loop)
                    {
                        loopDelayCount++;
                        _reverse = !_reverse;
                        if (!_reverse)
                        {
                            isDelaying = true;
                        }

                        if (smoothStep)
                        {
                            framecount = 1;
                        }
                        else {
                            framecount = 0;
                        }
                    }
                    else if (!reverseloop && loop)
                    {
                        loopDelayCount++;
                        isDelaying = true;
                        if (smoothStep)
                        {
                            framecount = 1;
                        }
                        else {
                            framecount = 0;
                        }
                    }
                }
            }
            else
            {
                if (framecount >= (time / 1000.0f * Application.targetFrameRate))
                {
                    transform.SetLocalPositionX(initpos.x);
                    transform.SetLocalPositionY(initpos.y);

                    if (!reverseloop && !loop)
                    {
                        moveposend = true;
                    }
                    else if (reverseloop && !loop)
                    {
                        loopDelayCount++;
                        _reverse = !_reverse;
                        if (!_reverse)
                        {
                            isDelaying = true;
                        }

                        if (smoothStep)
                        {
                            framecount = 1;
                        }
                        else {
                            framecount = 0;
                        }
                    }
                    else if (!reverseloop && loop)
                    {
                        loopDelayCount++;
                        isDelaying = true;
                        if (smoothStep)
                        {
                            framecount = 1;
                        }
                        else {
                            framecount = 0;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Slides from the current position to (_endposx, _endposy) over _time by fixed per-frame
    /// steps, separate from the Update move. For example, 300 units over 500 ms at 60 frames per
    /// second adds 10 per frame for 30 frames.
    /// </summary>
    public void AutoMoveDisable(int _endposx, int _endposy, int _time)
    {
        float _addposx;
        float _addposy;

        if (transform.localPosition.x > _endposx)
        {
            _addposx = -(transform.localPosition.x - _endposx);
        }
        else
        {
            _addposx = _endposx - transform.localPosition.x;
        }
        if (calculationFrameRate)
        {
            _addposx /= _time;
        }
        else
        {
            _addposx /= (_time / 1000.0f * Application.targetFrameRate);
        }
        if (transform.localPosition.y > _endposy)
        {
            _addposy = -(transform.localPosition.y - _endposy);
        }
        else
        {
            _addposy = _endposy - transform.localPosition.y;
        }
        if (calculationFrameRate)
        {
            _addposy /= _time;
        }
        else
        {
            _addposy /= (_time / 1000.0f * Application.targetFrameRate);
        }
        StartCoroutine(MoveDisable(_endposx, _endposy, _addposx, _addposy, _time));
    }

    /// <summary>
    /// Adds one step per frame until the count reaches the duration; a fractional frame count
    /// rounds up, so 29.4 runs 30 frames. It then snaps to the target, deactivates this object and
    /// activates _disableOnObject.
    /// </summary>
    IEnumerator MoveDisable(int _endposx, int _endposy, float _addposx, float _addposy, int _time)
    {
        var _framecount = 0;
        //インゲーム
        if (calculationFrameRate)
        {
            while (_framecount < _time)
            {
                transform.AddLocalPosition(_addposx, _addposy, 0.0f);
                _framecount++;
                yield return null;
            }
            if (_framecount >= _time)
            {
                transform.SetLocalPositionX(_endposx);
                transform.SetLocalPositionY(_endposy);

                this.gameObject.SetActive(false);
                _disableOnObject.SetActive(true);
            }
        }
        else
        {
            while (_framecount < (_time / 1000.0f * Application.targetFrameRate))
            {
                transform.AddLocalPosition(_addposx, _addposy, 0.0f);
                _framecount++;
                yield return null;
            }
            if (_framecount >= (_time / 1000.0f * Application.targetFrameRate))
            {
                transform.SetLocalPositionX(_endposx);
                transform.SetLocalPositionY(_endposy);

                this.gameObject.SetActive(false);
                _disableOnObject.SetActive(true);
            }
        }
    }


    public void AutoMoveStopAllCoroutines()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Restarts the move from vec, which also becomes initpos; _reverse and any pause state are
    /// left as they are.
    /// </summary>
    public void StartAutoMove(Vector3 vec)
    {
        moveposend = false;
        framecount = 0;
        transform.localPosition = vec;
        initpos = vec;
        if (transform.localPosition.x > endposx)
        {
            addposx = -(transform.localPosition.x - endposx);
        }
        else
        {
            addposx = endposx - transform.localPosition.x;
        }
        if (calculationFrameRate)
        {
            addposx = addposx / time;
        }
        else
        {
            addposx = addposx / (time / 1000.0f * Application.targetFrameRate);
        }
        if (transform.localPosition.y > endposy)
        {
            addposy = -(transform.localPosition.y - endposy);
        }
        else
        {
            addposy = endposy - transform.localPosition.y;
        }
        if (calculationFrameRate)
        {
            addposy = addposy / time;
        }
        else
        {
            addposy = addposy / (time / 1000.0f * Application.targetFrameRate);
        }
    }

    public bool GetMovePosEnd()
    {
        return moveposend;
    }

    /// <summary>
    /// Read by a partner AutoMove that inherits this one's progress.
    /// </summary>
    public int GetFrameCount()
    {
        return framecount;
    }

}
