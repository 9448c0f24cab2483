/*
 * Keeps the therapy session screen in step with the manager and the loaded patient. It shows one
 * of three panels for the current session state and loads the patient's game type and display
 * toggles whenever a player file loads. All weight support toggles are kept on one value.
 * SaveTherapySessionSettings writes the chosen settings to the client message and the temporary
 * player.
 */
using UnityEngine;
using UnityEngine.UI;

public class TherapySessionsUI : MonoBehaviour
{
    [SerializeField]
    private CanvasGroup CreateNewSessionPanel;

    [SerializeField]
    private CanvasGroup SessionPausedPanel;

    [SerializeField]
    private CanvasGroup SessionFinishedPanel;

    [SerializeField]
    private CustomToggleGroup gameTypeToggleGroup;

    [SerializeField]
    private ToggleSlider showGaitSymmetryToggle;

    [SerializeField]
    private ToggleSlider showFeetLoadToggle;

    [SerializeField]
    private ToggleSlider[] showWeightSupportToggles;

    void Start()
    {
        Manager.Instance.OnTherapySessionStateChanged.AddListener(TherapySessionStateChangedHandler);
        SaveLoadManager.Instance.OnPlayerLoad += SetStateFromPlayerSaveFile;

        // The current state is applied once here, because the listener only reacts to later
        // changes.
        TherapySessionStateChangedHandler(Manager.Instance.TherapySessionState);

        foreach (var toggle in showWeightSupportToggles)
        {
            Debug.Log(toggle.ToString());

            toggle.OnToggle.AddListener(OnWeightSupportToggled);
        }
    }

    // The listeners are added once in Start, so they are removed when the screen is destroyed.
    void OnDestroy()
    {
        foreach (var toggle in showWeightSupportToggles)
        {
            toggle.OnToggle.RemoveListener(OnWeightSupportToggled);
        }
    }

    void OnApplicationQuit()
    {
        SaveLoadManager.Instance.OnPlayerLoad -= SetStateFromPlayerSaveFile;
    }

    /// <summary>
    /// Runs on each player load: the session is switched off first, then each assigned control
    /// takes its value from the temporary player. Both the stored state and the graphics are set,
    /// so the visuals match the loaded value.
    /// </summary>
    private void SetStateFromPlayerSaveFile()
    {
        // lets set the Therapy Session to off when switching patients
        Manager.Instance.TherapySessionOff();

        var player = Manager.Instance.TempPlayer;

        // if the UI includes the property, set it.
        if (gameTypeToggleGroup != null) gameTypeToggleGroup.Value = (int) player.TherapyGameType;
        if (showGaitSymmetryToggle != null) {
            showGaitSymmetryToggle.state = player.ShowGaitSymmetry;
            showGaitSymmetryToggle.ForceGraphics(player.ShowGaitSymmetry);
        }
        if (showFeetLoadToggle != null)
        {
            showFeetLoadToggle.state = player.ShowFeetLoad;
            showFeetLoadToggle.ForceGraphics(player.ShowFeetLoad);
        }

        foreach (var toggle in showWeightSupportToggles)
        {
            toggle.state = player.ShowWeightSupport;
            toggle.ForceGraphics(player.ShowWeightSupport);
        }
    }

    /// <summary>
    /// Ongoing and Paused share the paused panel, and Ready and NoSession share the create panel;
    /// any other state leaves all three panels as they are.
    /// </summary>
    private void TherapySessionStateChangedHandler(TherapySessionState state)
    {
        switch (state)
        {
            case TherapySessionState.Finished:
                toggleCanvasGroup(SessionFinishedPanel, true);
                toggleCanvasGroup(SessionPausedPanel, false);
                toggleCanvasGroup(CreateNewSessionPanel, false);
                break;
            case TherapySessionState.Ongoing:
            case TherapySessionState.Paused:
                toggleCanvasGroup(SessionFinishedPanel, false);
                toggleCanvasGroup(SessionPausedPanel, true);
                toggleCanvasGroup(CreateNewSessionPanel, false);
                break;
            case TherapySessionState.Ready:
            case TherapySessionState.NoSession:
                toggleCanvasGroup(SessionFinishedPanel, false);
                toggleCanvasGroup(SessionPausedPanel, false);
                toggleCanvasGroup(CreateNewSessionPanel, true);
                break;
        }
    }

    /// <summary>
    /// A disabled group is fully transparent and takes neither raycasts nor interaction.
    /// </summary>
    private void toggleCanvasGroup(CanvasGroup canvasGroup, bool enabled)
    {
        canvasGroup.alpha = enabled ? 1 : 0;
        canvasGroup.blocksRaycasts = enabled;
        canvasGroup.interactable = enabled;
    }

    /// <summary>
    /// When any weight support toggle changes, every toggle in the array is brought to the same
    /// value; toggles that already match are left untouched.
    /// </summary>
    private void OnWeightSupportToggled(bool val)
    {
        foreach (var toggle in showWeightSupportToggles)
        {
            if (toggle.state != val) toggle.state = val;
        }
    }

    /// <summary>
    /// The game type goes to Lvl, and Gts slots 0 to 2 get 1 or 0 for gait symmetry, feet load and
    /// weight support. For example, with only feet load on, Gts becomes 0, 1, 0. Unlike the load
    /// path, nothing here is null-checked, so every toggle and at least one weight support toggle
    /// must be assigned.
    /// </summary>
    public void SaveTherapySessionSettings()
    {
        // lets store those values in our patient file
        Manager.Instance.clientMessage.Lnk.Lvl = gameTypeToggleGroup.Value;
        Manager.Instance.clientMessage.Lnk.Gts[0] = showGaitSymmetryToggle.state ? 1 : 0;
        Manager.Instance.clientMessage.Lnk.Gts[1] = showFeetLoadToggle.state ? 1 : 0;
        Manager.Instance.clientMessage.Lnk.Gts[2] =
            showWeightSupportToggles[0].state ? 1 : 0; // only with one of them, since all toggled synchroneously
        Manager.Instance.TempPlayer.UpdatePlayerSettingsByTherapySessionCanvas((GameTypes)gameTypeToggleGroup.Value, showGaitSymmetryToggle.state, showFeetLoadToggle.state, showWeightSupportToggles[0].state);
    }
}
