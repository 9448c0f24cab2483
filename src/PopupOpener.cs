using UnityEngine;

/// <summary>
/// Component that opens popup prefabs when a Unity button is clicked.
/// Used for opening system-level popups (profile selection, etc)
/// </summary>
public class PopupOpener : MonoBehaviour
{
    /// <summary>
    /// The prefab to open when the button is clicked.
    /// </summary>
    public GameObject popupPrefab;

    public virtual void OpenPopup()
    {
        if (!popupPrefab)
        {
            Debug.LogWarning("This Popup opener has no popupPrefab Attached, can not open anything, please fix", gameObject);
            return;
        }

        // The referenced object itself is activated, not instantiated, so every call reopens the
        // same instance.
        popupPrefab.SetActive(true);
        popupPrefab.transform.localScale = Vector3.zero;
        // Scale is zeroed before Open() runs. The object must carry a Popup component.
        popupPrefab.GetComponent<Popup>().Open();
    }
}

/// <summary>
/// A system-level pop-up that PopupOpener activates at zero scale.
/// </summary>
public class Popup : MonoBehaviour
{
    public void Open()
    {
        transform.localScale = Vector3.one;
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
