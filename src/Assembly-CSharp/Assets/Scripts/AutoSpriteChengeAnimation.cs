/*
 * Cycles the Image's sprite through anim, holding each entry for animTimeFrame[animIndex] frames.
 * It wraps to index 0 after the last entry and resizes the Image to each sprite's native size.
 */
using UnityEngine;
using UnityEngine.UI;

public class AutoSpriteChengeAnimation : MonoBehaviour {
    [SerializeField] Sprite[] anim;
    /// <summary>
    /// Indexed by animIndex just like anim, so it needs at least as many entries.
    /// </summary>
    [SerializeField] int[] animTimeFrame;
    Image image;
    int framecount;
    int animIndex = 0;

    // Use this for initialization
    void Start () {
        image = GetComponent<Image>();
        framecount = 0;
    }

    // Update is called once per frame
    void Update () {
		if(animTimeFrame[animIndex] <= framecount){
            animIndex++;
            if (animIndex > anim.Length-1){
                animIndex = 0;
            }
            image.sprite = anim[animIndex];
            image.SetNativeSize();
            framecount = 0;
        }
        framecount ++;
    }
}
