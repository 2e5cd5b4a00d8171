/*
 * Flips the active state of whatever GameObject is passed in.
 */
using UnityEngine;

public class CommonObjectOnOff : MonoBehaviour {

    public void ObjectOnOff( GameObject obj )
    {
        obj.SetActive(!obj.activeSelf);
    }
}
