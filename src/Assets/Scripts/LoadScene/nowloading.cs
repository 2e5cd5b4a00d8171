/*
 * Animates a loading indicator by moving an orange highlight along the images array every 15
 * frames and putting the previous image back to white.
 */
using UnityEngine;
using UnityEngine.UI;

public class nowloading : MonoBehaviour {
    [SerializeField]
    Image[] images;
    [SerializeField]
    Sprite white;
    [SerializeField]
    Sprite orange;

    int framecount;

    int prevImageCur = -1;
    int nowImageCur = -1;

    void Awake () {
    }

    void Update () {
        // Frame 0 lights index 0 with nothing to clear; frame 15 lights 1 and whitens 0; after the
        // last index it wraps to 0. -1 means no image has been lit yet.
        if ( framecount % 15 == 0 )
        {
            prevImageCur = nowImageCur;
            nowImageCur++;
            if (nowImageCur >= images.Length)
            {
                nowImageCur = 0;
            }
            images[nowImageCur].sprite = orange;
            images[nowImageCur].SetNativeSize();
            if (prevImageCur != -1)
            {
                images[prevImageCur].sprite = white;
                images[prevImageCur].SetNativeSize();
            }
        }
        framecount++;
    }
}
