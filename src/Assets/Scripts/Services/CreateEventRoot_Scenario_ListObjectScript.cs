/*
 * Holds references to one scenario row's five text fields and its edit and delete buttons.
 */
using UnityEngine;

using UnityEngine.UI;
using LitJson;

public class CreateEventRoot_Scenario_ListObjectScript : MonoBehaviour {
	
	public Text text_managementID;
    public Text text_title;
    public Text text_targetChara;
    public Text text_stage;
    public Text text_storyNo;

	public Button button_hensyu;
	public Button button_delete;

}
