/*
 * Remembers a button and selects it each time this object is enabled, or at once if it is already
 * active.
 */
using UnityEngine;
using UnityEngine.UI;

// フォーカスするボタンを覚えておき、有効になった時にそのボタンを選択する
public class SetFocusButton : MonoBehaviour
{
    Button focusButton;

    void OnEnable()
    {
        if (focusButton != null)
        {
            focusButton.Select();
        }
    }

    public void SetfocusValue(Button button)
    {
        focusButton = button;
        if (isActiveAndEnabled && focusButton != null)
        {
            focusButton.Select();
        }
    }
}
