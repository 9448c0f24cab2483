/*
 * Moves values between UI fields and settings or patient objects held by the Manager singleton.
 * ProcessInputs fills the UI when Read is set, and OnChangedListener stores a changed value back
 * when Write is set. Both first call GetSettingsAndVariable to get the selector and its target
 * object. They then cast that pair to dynamic, so the WriteToUI or WriteToAttributes overload is
 * chosen from the runtime types.
 */
using System;
using UnityEngine;
using System.Runtime.CompilerServices;

/// <summary>
/// Retrieves Input from a InputField and writes it into an object
/// 
/// it can retrieve Values from: 
/// //------------------
/// NetworkSettings (Data/NetworkSettings)
/// ApplicationsSettings (Data/ApplicationSettings)
/// Patient_Data (Data/Patient/PatientData)
/// 
/// it can saves the information in:
/// //--------------
/// the same categories as listed above
/// 
/// </summary>
public partial class ConnectData : MonoBehaviour
{
    private void ProcessInputs()
    {
        if (!Read) { 
            return; 
        }

        var settingsAndVariable = GetSettingsAndVariable(false);

        if (settingsAndVariable == null) {
            return;
        }

        WriteToUI((dynamic)settingsAndVariable.Item1, (dynamic)settingsAndVariable.Item2);
    }

    /// <summary>
    /// Later checks overwrite earlier ones, so if several selectors are editable,
    /// ApplicationSettings wins over NetworkSettings, which wins over PatientSettings.
    /// </summary>
    private Tuple<dynamic,dynamic> GetSettingsAndVariable(bool deriveFromCurrent)
    {
        dynamic settings = null;
        dynamic variable = null;

        if (PatientSettings.editable)
        {
            settings = PatientSettings;

            // Both callers pass false, so patient data is read from and written to TempPlayer.
            if (deriveFromCurrent) {
                variable = Manager.Instance.CurrentPlayer;
            }
            else {
                variable = Manager.Instance.TempPlayer;
            }
        }

        if (this.NetworkSettings.editable)
        {
            settings = this.NetworkSettings;
            variable = Manager.Instance.NetworkSettings;
        }

        if (this.ApplicationSettings.editable)
        {
            settings = this.ApplicationSettings;
            variable = Manager.Instance.ApplicationSettings;
        }

        // A null return tells both callers to skip the transfer.
        if(settings.option == "")
        {
            Debug.LogErrorFormat(gameObject, "Object {0} has no assigned parameter to read from, please either delete the {1} Script from the object, or choose proper Attribute", gameObject.name, "ReadDataFrom");
            return null;
        }

        return Tuple.Create<object, object>(settings, variable);
    }
    private void OnChangedListener(object value)
    {
        if(!Write) {
            return;
        }

        var settingsAndVariable = GetSettingsAndVariable(false);

        if (settingsAndVariable == null) {
            return;
        }

        WriteToAttributes((dynamic)settingsAndVariable.Item1, (dynamic)settingsAndVariable.Item2);
    }
}
