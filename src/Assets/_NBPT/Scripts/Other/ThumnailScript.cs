/*
 * Item thumbnail cell. It loads a banner sprite from the asset bundle by file name, keeping the
 * old sprite when none is found, and can reveal a clear icon.
 */
using UnityEngine;
using UnityEngine.UI;

public class ThumnailScript : MonoBehaviour
{
    public Image thumnail;
    public Image clearIcon;


    public void SetThumnailImage(string filename)
    {
        Sprite sprite = MyAssetBundleManager.GetAssetBundleBANNER(filename);

        if (sprite != null)
        {
            thumnail.sprite = sprite;
            thumnail.preserveAspect = true;
        }
    }

    public void SetClearIcon()
    {
        clearIcon.gameObject.SetActive(true);
    }
}
