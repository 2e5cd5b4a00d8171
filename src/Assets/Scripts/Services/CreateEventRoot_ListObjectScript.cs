/*
 * Holds references to one registration row's text fields and its edit, delete and scenario
 * buttons.
 */
using UnityEngine;

using UnityEngine.UI;
using LitJson;

public class CreateEventRoot_ListObjectScript : MonoBehaviour {
	
	public Text text_managementID;
    public Text text_type;
    public Text text_name;
    public Text text_price;

	public Button button_hensyu;
	public Button button_delete;
    public Button button_scenario;

}
