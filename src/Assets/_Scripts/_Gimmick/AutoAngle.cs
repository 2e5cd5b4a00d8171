/*
 * Turns the object's local Euler angles from their starting values to endanglex/y/z over a set
 * duration, each axis taking the shorter way round the circle. The duration is time frames when
 * calculationFrameRate is set, otherwise time milliseconds turned into frames with
 * Application.targetFrameRate. Awake records the start angle and computes a per-frame step for
 * each axis, and OnEnable puts the object back at that angle and recomputes the steps. Update adds
 * one step per frame until the count passes the duration, then snaps to the end angle. With
 * noStartAngle nothing turns until StartAutoAngle supplies a start angle.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class AutoAngle : MonoBehaviour
{
    public bool calculationFrameRate;//ゲーム内フレーム数に変えて計算するか

    public bool noStartAngle;

    public float endanglex;
    public float endangley;
    public float endanglez;
    /// <summary>
    /// Duration in milliseconds, or in frames when calculationFrameRate is set; every per-frame
    /// step is divided by it.
    /// </summary>
    public int time;//0.001秒単位

    /// <summary>
    /// Starts true so nothing turns until Awake, OnEnable or StartAutoAngle clears it.
    /// </summary>
    private bool changeangleend = true;
    /// <summary>
    /// Start angle captured once in Awake; every OnEnable returns the object to it.
    /// </summary>
    private Vector3 initangle;
    private float addanglex;
    private float addangley;
    private float addanglez;
    private int framecount;
    // Use this for initialization

    void Awake()
    {
        if (!noStartAngle)
        {
            changeangleend = false;
            initangle = transform.localEulerAngles;
            framecount = 0;
            // Picks the signed shorter turn for x. localEulerAngles reads 0 to 360, so a raw
            // difference above 180 is replaced by the turn through 0/360. For example, start 350
            // and end 10 differ by 340, so the turn becomes 10 + 360 - 350 = 20, going up through
            // 360; start 90 and end 30 gives -60.
            if (transform.localEulerAngles.x > endanglex)
            {
                addanglex = initangle.x - endanglex;
                if (addanglex > 180)
                {
                    addanglex = endanglex + 360 - initangle.x;
                }
                else
                {
                    addanglex = -addanglex;
                }
            }
            else
            {
                // Start below end: for example, start 10 and end 350 gives 340, which is over 180,
                // so the turn becomes -(10 + 360 - 350) = -20.
                addanglex = endanglex - initangle.x;
                if (addanglex > 180)
                {
                    addanglex = -(initangle.x + 360 - endanglex);
                }
            }
            // Spreads the turn over the duration; for example, time 500 ms at targetFrameRate 60
            // is 30 frames, so a 20 degree turn adds about 0.67 degrees per frame.
            if (calculationFrameRate)
            {
                addanglex = addanglex / time;
            }
            else
            {
                addanglex = addanglex / (time / 1000.0f * Application.targetFrameRate);
            }

            // The same shorter-turn choice and per-frame division follow for y, then for z.
            if (transform.localEulerAngles.y > endangley)
            {
                addangley = initangle.y - endangley;
                if (addangley > 180)
                {
                    addangley = endangley + 360 - initangle.y;
                }
                else
                {
                    addangley = -addangley;
                }
            }
            else
            {
                addangley = endangley - initangle.y;
                if (addangley > 180)
                {
                    addangley = -(initangle.y + 360 - endangley);
                }
            }
            if (calculationFrameRate)
            {
                addangley = addangley / time;
            }
            else
            {
                addangley = addangley / (time / 1000.0f * Application.targetFrameRate);
            }


            if (transform.localEulerAngles.z > endanglez)
            {
                addanglez = initangle.z - endanglez;
                if (addanglez > 180)
                {
                    addanglez = endanglez + 360 - initangle.z;
                }
                else
                {
                    addanglez = -addanglez;
                }
            }
            else
            {
                addanglez = endanglez - initangle.z;
                if (addanglez > 180)
                {
                    addanglez = -(initangle.z + 360 - endanglez);
                }
            }
            if (calculationFrameRate)
            {
                addanglez = addanglez / time;
            }
            else
            {
                addanglez = addanglez / (time / 1000.0f * Application.targetFrameRate);
            }
        }
    }

    void Start()
    {

    }

    void OnDisable()
    {
        if (!noStartAngle)
        {
            changeangleend = false;
        }
    }

    void OnEnable()
    {
        // Each activation replays the turn from the angle stored in Awake, with steps computed
        // afresh from it and from the current targetFrameRate.
        if (!noStartAngle)
        {
            changeangleend = false;
            transform.localEulerAngles = initangle;
            framecount = 0;
            if (transform.localEulerAngles.x > endanglex)
            {
                addanglex = initangle.x - endanglex;
                if (addanglex > 180)
                {
                    addanglex = endanglex + 360 - initangle.x;
                }
                else
                {
                    addanglex = -addanglex;
                }
            }
            else
            {
                addanglex = endanglex - initangle.x;
                if (addanglex > 180)
                {
                    addanglex = -(initangle.x + 360 - endanglex);
                }
            }
            if (calculationFrameRate)
            {
                addanglex = addanglex / time;
            }
            else
            {
                addanglex = addanglex / (time / 1000.0f * Application.targetFrameRate);
            }

            if (transform.localEulerAngles.y > endangley)
            {
                addangley = initangle.y - endangley;
                if (addangley > 180)
                {
                    addangley = endangley + 360 - initangle.y;
                }
                else
                {
                    addangley = -addangley;
                }
            }
            else
            {
                addangley = endangley - initangle.y;
                if (addangley > 180)
                {
                    addangley = -(initangle.y + 360 - endangley);
                }
            }
            if (calculationFrameRate)
            {
                addangley = addangley / time;
            }
            else
            {
                addangley = addangley / (time / 1000.0f * Application.targetFrameRate);
            }


            if (transform.localEulerAngles.z > endanglez)
            {
                addanglez = initangle.z - endanglez;
                if (addanglez > 180)
                {
                    addanglez = endanglez + 360 - initangle.z;
                }
                else
                {
                    addanglez = -addanglez;
                }
            }
            else
            {
                addanglez = endanglez - initangle.z;
                if (addanglez > 180)
                {
                    addanglez = -(initangle.z + 360 - endanglez);
                }
            }
            if (calculationFrameRate)
            {
                addanglez = addanglez / time;
            }
            else
            {
                addanglez = addanglez / (time / 1000.0f * Application.targetFrameRate);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        // Rotation happens only while the turn is unfinished, but framecount keeps counting
        // regardless.
        if (!changeangleend)
        {
            ChangeAngle();
        }
        framecount++;
    }

    /// <summary>
    /// The first Update after a start or restart has framecount 0 and does nothing; from count 1
    /// one step is added per frame. In frame mode with time 30, steps land on counts 1 to 31, and
    /// on 31 the count exceeds 30. That extra step is overwritten by the snap to the exact end
    /// angle, which also removes accumulated float drift.
    /// </summary>
    void ChangeAngle()
    {
        if (framecount != 0)
        {
            transform.AddEulerAngles(addanglex, addangley, addanglez);
            if (calculationFrameRate)
            {
                if (framecount > (time))
                {
                    transform.SetEulerAngles(endanglex, endangley, endanglez);
                    changeangleend = true;
                }
            }
            else
            {
                // Millisecond mode compares against the same converted frame count used for the
                // steps, for example 30 for 500 ms at 60.
                if (framecount > (time / 1000.0f * Application.targetFrameRate))
                {
                    transform.SetEulerAngles(endanglex, endangley, endanglez);
                    changeangleend = true;
                }
            }
        }
    }

    /// <summary>
    /// Stops any coroutine running on this component; the rotation itself runs from Update and is
    /// not affected.
    /// </summary>
    public void AutoAngleStopAllCoroutines()
    {
        StopAllCoroutines();
    }

    /// <summary>
    /// Restarts the turn from vec even when noStartAngle is set: it places the object there and
    /// recomputes the three steps from that angle. vec is held in a local, so the field that
    /// OnEnable restores still holds the Awake angle.
    /// </summary>
    public void StartAutoAngle(Vector3 vec)
    {
        changeangleend = false;
        transform.localEulerAngles = vec;
        Vector3 initangle = transform.localEulerAngles;
        framecount = 0;
        if (transform.localEulerAngles.x > endanglex)
        {
            addanglex = initangle.x - endanglex;
            if (addanglex > 180)
            {
                addanglex = endanglex + 360 - initangle.x;
            }
            else
            {
                addanglex = -addanglex;
            }
        }
        else
        {
            addanglex = endanglex - initangle.x;
            if (addanglex > 180)
            {
                addanglex = -(initangle.x + 360 - endanglex);
            }
        }
        if (calculationFrameRate)
        {
            addanglex = addanglex / time;
        }
        else
        {
            addanglex = addanglex / (time / 1000.0f * Application.targetFrameRate);
        }

        if (transform.localEulerAngles.y > endangley)
        {
            addangley = initangle.y - endangley;
            if (addangley > 180)
            {
                addangley = endangley + 360 - initangle.y;
            }
            else
            {
                addangley = -addangley;
            }
        }
        else
        {
            addangley = endangley - initangle.y;
            if (addangley > 180)
            {
                addangley = -(initangle.y + 360 - endangley);
            }
        }
        if (calculationFrameRate)
        {
            addangley = addangley / time;
        }
        else
        {
            addangley = addangley / (time / 1000.0f * Application.targetFrameRate);
        }


        if (transform.localEulerAngles.z > endanglez)
        {
            addanglez = initangle.z - endanglez;
            if (addanglez > 180)
            {
                addanglez = endanglez + 360 - initangle.z;
            }
            else
            {
                addanglez = -addanglez;
            }
        }
        else
        {
            addanglez = endanglez - initangle.z;
            if (addanglez > 180)
            {
                addanglez = -(initangle.z + 360 - endanglez);
            }
        }
        if (calculationFrameRate)
        {
            addanglez = addanglez / time;
        }
        else
        {
            addanglez = addanglez / (time / 1000.0f * Application.targetFrameRate);
        }
    }
}
