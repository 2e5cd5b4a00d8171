/*
 * Reports whether the decide and cancel inputs, named through the legacy Input Manager, are held
 * or were pressed this frame.
 */
using UnityEngine;

public class InputFunction : MonoBehaviour
{

    /// <summary>
    /// These names must exist as Input Manager entries, or Input.GetButton throws an
    /// ArgumentException.
    /// </summary>
    public string decide = "Circle";
    public string cancel = "Cross";

    public bool GetDecideButton()
    {
        return Input.GetButton(decide);
    }
    public bool GetDecideButtonDown()
    {
        return Input.GetButtonDown(decide);
    }

    public bool GetCancelButton()
    {
        return Input.GetButton(cancel);
    }
    public bool GetCancelButtonDown()
    {
        return Input.GetButtonDown(cancel);
    }

}
