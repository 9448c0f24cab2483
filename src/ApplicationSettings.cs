/*
 * Holds serializable application-wide flags for the dark theme, the frame-rate display, setpoint
 * and phase options and three kinds of message logging, plus the weight-support display choice and
 * which side the lift control sits on. The copy constructor copies each of these fields one by one
 * from another instance.
 */
using System;

[Serializable]
public class ApplicationSettings
{
    public bool DarkMode = true;

    public bool ShowFPS = false;

    public bool ShowCurrentSetpoints = false;
    public bool ShowPhaseOptions = false;

    public bool LogDebugMessages = false;
    public bool LogClientMessages = false;
    public bool LogServerMessages = false;

    /// <summary>
    /// Has no initializer, so it starts at its type's default value.
    /// </summary>
    public WeightSupportDisplay WeightSupportDisplay;
    public bool LiftControlOrientationIsLeft = true;

    public ApplicationSettings()
    { }

    /// <summary>
    /// Reads the argument without a null check, so passing null throws a NullReferenceException.
    /// </summary>
    public ApplicationSettings(ApplicationSettings applicationsSettings)
    {
        this.DarkMode = applicationsSettings.DarkMode;
        this.ShowFPS = applicationsSettings.ShowFPS;
        this.ShowCurrentSetpoints = applicationsSettings.ShowCurrentSetpoints;
        this.ShowPhaseOptions = applicationsSettings.ShowPhaseOptions;
        this.LogDebugMessages = applicationsSettings.LogDebugMessages;
        this.LogClientMessages = applicationsSettings.LogClientMessages;
        this.LogServerMessages = applicationsSettings.LogServerMessages;
        this.WeightSupportDisplay = applicationsSettings.WeightSupportDisplay;
        this.LiftControlOrientationIsLeft = applicationsSettings.LiftControlOrientationIsLeft;
    }
}
