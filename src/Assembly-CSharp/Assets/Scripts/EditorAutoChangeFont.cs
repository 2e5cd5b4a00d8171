/*
 * In Start, which also runs in edit mode, sets the font of every Text on the objects from
 * GetAllChildren.GetAll(gameObject) to the assigned font.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class EditorAutoChangeFont : MonoBehaviour {
    public Font font;
    void Start () {
        List<GameObject> objs = GetAllChildren.GetAll(gameObject);
        foreach(GameObject obj in objs){
            if(obj.GetComponent<Text>()!=null){
                obj.GetComponent<Text>().font = font;
            }
        }
    }
}
