/*
 * Also runs in edit mode. When the Button uses a ColorTint transition and its interactable flag
 * has changed since the last frame, it recolors child Images. Every Image among
 * GetAllChildren.GetAll(gameObject) gets the button's disabled or normal color.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[ExecuteInEditMode]
public class ButtonInteractableColorTintChildImage : MonoBehaviour
{
    private Button thisButton;

    /// <summary>
    /// Starts true, so nothing is recolored until the button first becomes non-interactable.
    /// </summary>
    private bool prevInteractable = true;

    private void Awake()
    {
        thisButton = GetComponent<Button>();
    }

    private void Update()
    {
        if (thisButton.transition != Selectable.Transition.ColorTint)
        {
            return;
        }

        if (thisButton.interactable != prevInteractable)
        {
            prevInteractable = thisButton.interactable;
            List<GameObject> objs = GetAllChildren.GetAll(gameObject);
            for (int i = 0; i < objs.Count; i++)
            {
                if (objs[i].GetComponent<Image>() != null)
                {
                    if (!thisButton.interactable)
                    {
                        objs[i].GetComponent<Image>().color = thisButton.colors.disabledColor;
                    }
                    else
                    {
                        objs[i].GetComponent<Image>().color = thisButton.colors.normalColor;
                    }
                }
            }
        }
    }
}
