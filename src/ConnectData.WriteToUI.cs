/*
 * Part of the ConnectData component. It copies a setting value into whichever UI control the
 * component holds, keeps the turnedOn and editable flags of three settings groups acting like
 * radio buttons when the component is validated in the editor, and removes its event handlers when
 * disabled. WriteToUI chooses one branch by the control's runtime type. OnValidate applies the
 * radio logic and then clears Write on objects that carry a Text.
 */
using Logger;
using Newtonsoft.Json.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using UnityEngine.Localization.Settings;

public partial class ConnectData : MonoBehaviour {

    public bool Read = true;

    public bool Write = true;

    public string KeyCodeID = "";

    private void WriteToUI(dynamic settings, dynamic variable, dynamic value = null) {

        if (value == null) {
            // When no value is passed, it is fetched by reflection, with settings.option as the
            // field name and variable as the instance.
            value = settings.type.GetType().GetField(settings.option).GetValue(variable);
        }

        // Each branch returns after writing, so only the first matching control type is updated.
        if (this.UIElement is InputField || this.UIElement is Text || this.UIElement is TMP_InputField) {// Check if an Input object was found
            this.UIElement.text = value.ToString();
            return;
        }

        if (this.UIElement is UnityEngine.UI.Slider) {// Check if an Slider object was found
            // The assignment is dynamic, so value must convert to the slider's numeric type at
            // runtime, or the binder throws.
            this.UIElement.value = value;
            return;
        }

        if (this.UIElement is UnityEngine.UI.Toggle) {// Check if a Toggle object was found
            // value must be a bool here for the same reason.
            this.UIElement.isOn = value;
            return;
        }

        if (this.UIElement is Dropdown || this.UIElement is TMP_Dropdown) {// Check if a Dropdown object was found
            
            dynamic elementType = value.GetType();

            // Enum values become the dropdown index, their place in Enum.GetValues order; any other
            // type falls back to the first option.
            if (elementType.IsEnum) {

                // For example, an enum with members A, B and C and a value of B gives index 1.
                this.UIElement.value = System.Array.IndexOf(System.Enum.GetValues(elementType), value);

            } else {
                this.UIElement.value = 0;
            }

        }

    }

    void OnValidate() {
        ApplyRadioButtonLogicOnCheckboxes();

        if (GetComponent<Text>() != null) {
            // A GameObject with a plain Text is made read-only on every validation.
            Write = false;
        }
    }

    private void ApplyRadioButtonLogicOnCheckboxes() {
        // If no group is on, the patient group becomes the default.
        if (PatientSettings.turnedOn == false && NetworkSettings.turnedOn == false && ApplicationSettings.turnedOn == false) {

            //Activate the default settings group
            PatientSettings.turnedOn = true;
            PatientSettings.editable = true;

        }

        if (PatientSettings.editable == true && PatientSettings.turnedOn == false) {

            // The first group that is editable but not on wins. For example, Network editable and
            // off gives (false, true, false).
            ChangeEditableBoolStatus(true, false, false);

        } else if (NetworkSettings.editable == true && NetworkSettings.turnedOn == false) {

            ChangeEditableBoolStatus(false, true, false);

        } else if (ApplicationSettings.editable == true && ApplicationSettings.turnedOn == false) {

            ChangeEditableBoolStatus(false, false, true);

        } else if (PatientSettings.editable == false && NetworkSettings.editable == false && ApplicationSettings.editable == false) {

            // When no group is editable, each group's editable flag copies its turnedOn flag.
            PatientSettings.editable = PatientSettings.turnedOn;
            NetworkSettings.editable = NetworkSettings.turnedOn;
            ApplicationSettings.editable = ApplicationSettings.turnedOn;

        }
    }

    /// <summary>
    /// Sets editable and turnedOn to the same bool for each group.
    /// </summary>
    private void ChangeEditableBoolStatus(bool patientVarsBool, bool networkSettingsBool, bool applicationSettingsBool) {

        PatientSettings.editable = patientVarsBool;
        PatientSettings.turnedOn = patientVarsBool;
        NetworkSettings.editable = networkSettingsBool;
        NetworkSettings.turnedOn = networkSettingsBool;
        ApplicationSettings.editable = applicationSettingsBool;
        ApplicationSettings.turnedOn = applicationSettingsBool;

    }

    void OnDisable() {
        // Unsubscription from the singleton instances happens only in play mode.
        if (Application.isPlaying) {
            SaveLoadManager.Instance.OnDataLoad -= ProcessInputs;
            SaveLoadManager.Instance.OnDataSave -= ProcessInputs;
            ServerMessageHandler.Instance.OnKeyCodeMessageReceive -= HandleServerMessage;
            ServerMessageHandler.Instance.OnGameControllerUpdateMainThread -= OnGameControllerUpdate;
            LocalizationSettings.SelectedLocaleChanged -= OnLocaleChanged;
        }
    }
}
