/*
 * Restores menu focus on return. SetReturnFocus stores a button index in a static field, and the
 * next Start selects that button once and resets the index to -1.
 */
using UnityEngine;
using UnityEngine.UI;

public class EXTRA : MonoBehaviour
{

    static public int returnfocus = -1;

    public Button[] returnFocusButtons;

    void Start()
    {
        if (returnfocus >= 0)
        {
            // The stored index must lie within returnFocusButtons.
            returnFocusButtons[returnfocus].Select();
            returnfocus = -1;
        }
    }

    public void SetReturnFocus(int focus)
    {
        returnfocus = focus;
    }
}
