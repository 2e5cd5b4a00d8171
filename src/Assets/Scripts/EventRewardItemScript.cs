using UnityEngine;
using UnityEngine.UI;

public class EventRewardItemScript : MonoBehaviour
{
    public Text titleText;
    public Text DescriptionText;
    public Image itemIcon;
    // Start is called before the first frame update
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    public void SetItemIcon(string filename)
    {
        // Without a loaded atlas the icon keeps its current sprite.
        if(SpriteAtlasManager.spriteAtlas != null)itemIcon.sprite = SpriteAtlasManager.spriteAtlas.GetSprite(filename);
    }
}
