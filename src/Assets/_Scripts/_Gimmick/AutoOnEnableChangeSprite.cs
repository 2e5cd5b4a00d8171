/*
 * Each time the object is enabled, shows a randomly chosen sprite from sprites at its native size.
 * The int form of Random.Range excludes its maximum, so any index can come up. A null entry hides
 * the Image, and an empty array leaves no valid index.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;


public class AutoOnEnableChangeSprite : MonoBehaviour
{
    private Image image;
    public Sprite[] sprites;

    // Use this for initialization
    void Awake()
    {
        image = GetComponent<Image>();
    }


    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnEnable()
    {
        ChangeRandom();
    }

    public void ChangeRandom()
    {
        var _spritenum = UnityEngine.Random.Range(0, sprites.Length);
        image.sprite = sprites[_spritenum];
        image.SetNativeSize();
        if (image.sprite == null)
        {
            image.enabled = false;
        }
        else
        {
            image.enabled = true;
        }
    }
}
