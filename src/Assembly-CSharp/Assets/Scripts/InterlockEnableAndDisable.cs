/*
 * Activates every object in obj when this component is enabled and deactivates each of them when
 * it is disabled.
 */
using UnityEngine;

public class InterlockEnableAndDisable : MonoBehaviour
{
    public GameObject[] obj;
    void OnEnable()
    {
        foreach(var o in obj){
            o.SetActive(true);
        }
    }
    void OnDisable()
    {
        foreach(var o in obj){
            o.SetActive(false);
        }
    }
}
