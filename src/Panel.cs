/*
 * Toggles its GameObject, invoking OnPanelActiveChanged with that object only when hiding, before
 * it is deactivated.
 */
using UnityEngine;
using UnityEngine.Events;

public class Panel : MonoBehaviour
{
    public UnityEvent<GameObject> OnPanelActiveChanged;

    public void SetPanelActive(bool active)
    {
        if (!active)
        {
            OnPanelActiveChanged?.Invoke(gameObject);
        }
        gameObject.SetActive(active);
    }
}
