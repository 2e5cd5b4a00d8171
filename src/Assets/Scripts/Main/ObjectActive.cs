/*
 * Makes a list of objects appear one after another. Each enable hides them all and resets a frame
 * counter. Update then shows every hidden object whose delay has been reached. Once the last array
 * element is active, updating stops and, if endDisable is set, the component disables itself.
 */
using UnityEngine;

public class ObjectActive : MonoBehaviour
{

    public bool endDisable;
    private bool canUpdate = true;
    /// <summary>
    /// When true, nothing is shown on the first frame after enable, so zero delays take effect on
    /// frame 1.
    /// </summary>
    public bool zeroFrameNoUpdate;

    [SerializeField]
    private GameObject[] obj;
    [SerializeField]
    private int[] delayframe;

    int frame;

    // Use this for initialization
    void Start()
    {

    }

    void OnEnable()
    {
        canUpdate = true;
        // Resetting here restarts the sequence each time the object is re-enabled.
        frame = 0;
        foreach (GameObject go in obj)
        {
            go.SetActive(false);
        }
    }

    void OnDestroy()
    {
        for (int i = obj.Length - 1; i >= 0; --i)
        {
            obj[i] = null;
        }
    }

    void Update()
    {
        if (canUpdate == true)
        {
            if (zeroFrameNoUpdate)
            {
                if (frame > 0)
                {
                    ObjectShow();
                }
            }
            else
            {
                ObjectShow();
            }
            frame++;
        }
    }

    private void ObjectShow()
    {
        for (int i = 0; i < obj.Length; i++)
        {
            if (obj[i].activeSelf == false)
            {
                // Example: delays {0, 10, 20} show the objects on frames 0, 10 and 20.
                if (delayframe[i] <= frame)
                {
                    obj[i].SetActive(true);
                }
            }
        }

        // Completion is judged by the last element alone, so an earlier element with a larger
        // delay is still hidden when updates stop.
        if (obj[obj.Length - 1].activeSelf == true)
        {
            canUpdate = false;
            if (endDisable)
            {
                enabled = false;
            }
        }
    }
    public bool GetCanUpDate()
    {
        return canUpdate;
    }
}
