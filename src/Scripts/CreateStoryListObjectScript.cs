/*
 * Holds one scenario row's text labels and its edit and delete buttons, which CreateStoryList
 * fills and wires.
 */
using UnityEngine;
using UnityEngine.UI;

public class CreateStoryListObjectScript : MonoBehaviour {

    //ダブル管理者IDを防ぐ為に追加
    public Text text_managementID;

    public Text text_title;
    public Text text_targetChara;
    public Text text_stage;
    public Text text_storyNo;

    public Button button_hensyu;
    public Button button_delete;
    
}
