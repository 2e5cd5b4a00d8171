/*
 * Holds the text fields and buttons of one item list row for CreateItemList to fill.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemListObjectScript : MonoBehaviour
{
    public Text text_managementID;
    public Text text_type;
    public Text text_name;
    public Text text_effect;
    public Button button_hensyu;
    public Button button_delete;
}
