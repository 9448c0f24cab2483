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
    [SerializeField] private bool _state;
    public UnityEvent<bool> OnToggle;
    public Color toggledColor;
    public Color normalColor;

    /// <summary>
    /// Setting the state shows it at once.
    /// </summary>
    public bool state
    {
        get => _state;
        set
        {
            _state = value;
            UpdateGraphics(value);
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        state = !state;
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
