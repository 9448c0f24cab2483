/*
 * Switches a CanvasGroup between fully visible and interactive and fully hidden. When no group is
 * passed, it logs a message instead.
 */
using UnityEngine;

public class ShowOrHideCanvasGroup : MonoBehaviour
{
    public void ShowCanvasGroup(CanvasGroup group)
    {
        if (group != null)
        {
            group.alpha = 1;
            group.interactable = true;
            group.blocksRaycasts = true;
        }
        else
        {
            Debug.Log("No Canvas Group set to Show");
        }
    }

    public void HideCanvasGroup(CanvasGroup group)
    {
        if (group != null)
        {
            group.alpha = 0;
            group.interactable = false;
            // Turning off blocksRaycasts lets clicks pass through the hidden group to whatever
            // lies underneath.
            group.blocksRaycasts = false;
        }
        else
        {
            Debug.Log("No Canvas Group set to Hide");
        }
    }
}
