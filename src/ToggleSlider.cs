using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// On/off switch: a click flips the state, updates the graphics and raises OnToggle. The Image on
/// this object shows toggledColor while on and normalColor while off.
/// </summary>
public class ToggleSlider : MonoBehaviour, IPointerClickHandler
{
    public bool state;
    public UnityEvent<bool> OnToggle;
    public Color toggledColor;
    public Color normalColor;

    public void OnPointerClick(PointerEventData eventData)
    {
        state = !state;
        UpdateGraphics(state);
        OnToggle.Invoke(state);
    }

    public void UpdateGraphics(bool isOn)
    {
        GetComponent<Image>().color = isOn ? toggledColor : normalColor;
    }

    /// <summary>
    /// Sets the graphics at once, without waiting for a click.
    /// </summary>
    public void ForceGraphics(bool isOn)
    {
        UpdateGraphics(isOn);
    }
}
