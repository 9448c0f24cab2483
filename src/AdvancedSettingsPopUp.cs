using UnityEngine;

/// <summary>
/// Greys out and locks the settings group while the enable toggle is off, and keeps a root toggle
/// in step with it.
/// </summary>
public class AdvancedSettingsPopUp : PopUp
{
    public ToggleSlider EnableToggleSlider;
    public ToggleSlider RootEnableToggleSlider;
    public CanvasGroup SettingsCanvasGroup;

    protected override void Start()
    {
        base.Start();
        EnableToggleSlider.OnToggle.AddListener(OnEnableToggled);
        // Runs once with the current state so the group's look matches the toggle before any user
        // change.
        OnEnableToggled(EnableToggleSlider.state);
    }

    protected override void OnApplicationQuit()
    {
        EnableToggleSlider.OnToggle.RemoveAllListeners();
        base.OnApplicationQuit();
    }

    public void OnEnableToggled(bool isOn)
    {
        if (isOn)
        {
            SettingsCanvasGroup.alpha = 1;
            SettingsCanvasGroup.interactable = true;
            SettingsCanvasGroup.blocksRaycasts = true;
        }
        else
        {
            SettingsCanvasGroup.alpha = 0.5f;
            SettingsCanvasGroup.interactable = false;
            SettingsCanvasGroup.blocksRaycasts = false;
        }

        // The root toggle takes the state and fires its event only when the states differ, which
        // keeps the two toggles from re-triggering each other endlessly.
        if (RootEnableToggleSlider.state != isOn)
        {
            RootEnableToggleSlider.state = isOn;
            RootEnableToggleSlider.OnToggle?.Invoke(isOn);
        }
    }
}
