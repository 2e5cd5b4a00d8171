/*
 * Deactivates its GameObject once a frame counter reaches time milliseconds converted to frames
 * with Application.targetFrameRate, for example 60 frames for 1000 ms at 60. With noStartDisable
 * the count starts on Awake and on each enable; otherwise StartDisable starts it, and calling
 * StartDisable again mid-count does not restart it.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class AutoDisable : MonoBehaviour
{
    public bool noStartDisable;//最初は開始しないか


    public int time;//0.001秒単位
    private int framecount;
    private bool countstart;
    // Use this for initialization

    void Awake()
    {
        if (noStartDisable)
        {
            countstart = true;
            framecount = 0;
        }
    }

    void OnEnable()
    {
        if (noStartDisable)
        {
            countstart = true;
            framecount = 0;
        }
    }
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {
        if (framecount >= (time / 1000.0f * Application.targetFrameRate))
        {
            framecount = 0;
            countstart = false;
            this.gameObject.SetActive(false);
        }
        if (countstart)
        {
            framecount++;
        }
    }

    public void StartDisable()
    {
        if (!countstart)
        {
            framecount = 0;
            countstart = true;
        }
    }
}
