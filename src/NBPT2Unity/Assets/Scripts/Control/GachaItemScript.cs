/*
 * Fills one item row. SetItemImage looks the sprite up by name in SpriteAtlasManager.spriteAtlas
 * and keeps the current image when the atlas or the sprite is missing. The text setters write
 * straight to their Text fields.
 */
using UnityEngine;
using UnityEngine.UI;

// ガチャ・交換所のアイテム1件分（画像・タイトル・説明・ボタン）
public class GachaItemScript : MonoBehaviour
{
    public Button button;
    public Image itemImage;
    public Text titleText;
    public Text subText;

    public void SetItemImage(string filename)
    {
        if (SpriteAtlasManager.spriteAtlas != null)
        {
            Sprite sprite = SpriteAtlasManager.spriteAtlas.GetSprite(filename);
            if (sprite != null)
            {
                itemImage.sprite = sprite;
                itemImage.preserveAspect = true;
            }
        }
    }

    public void SetTitleText(string text)
    {
        titleText.text = text;
    }

    public void SetSubText(string text)
    {
        subText.text = text;
    }
}
