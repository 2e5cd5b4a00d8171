/*
 * Whenever this object becomes enabled, it turns off automatic movie playback on the assigned
 * CommonUI.
 */
using UnityEngine;

public class AutoMovieDisable : MonoBehaviour
{

    public CommonUI commonui;

    void OnEnable()
    {
        if (commonui != null)
        {
            commonui.automovie = false;
        }
    }

}
