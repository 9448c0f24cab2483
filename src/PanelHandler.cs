/*
 * Forwards a show or hide request to the assigned Panel, or logs a warning with this object as
 * context when none is set.
 */
using UnityEngine;

public class PanelHandler : MonoBehaviour
{
    public Panel PanelToHandle;
    public void SetPanelActive(bool active)
    {
        if (PanelToHandle != null)
        {
            PanelToHandle.SetPanelActive(active);
        }
        else
        {
            Debug.LogWarning("This Panel opener has no panel Attached, can not open anything, please fix", gameObject);
        }
    }
}
