/*
 * Binds one UI control on this GameObject (label, input field, slider, toggle or dropdown) to a
 * settings field chosen through the three property dropdowns, and keeps the two in step. On enable
 * it picks the control, hooks its value-change listener and pushes current values when the manager
 * singleton exists. In play mode, data load and save, locale changes, server key-code messages and
 * controller updates trigger refreshes. Server messages are parsed to the target field's runtime
 * type, then shown in the UI if Read is set and passed to WriteToAttributes if Write is set.
 */
using System;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;

// Attribute for read/write from the game manager
public partial class ConnectData : MonoBehaviour
{
    // Does not support multiple containters of the class! for them it would not know which to listen to
    [Header("Select a Type. Then choose the variable in the select")]
    public PlayerPropertiesDropdown PatientSettings;
    public NetworkSettingsPropertiesDropdown NetworkSettings;
    public ApplicationSettingsPropertiesDropdown ApplicationSettings;
    /// <summary>
    /// Declared dynamic so a single field can hold any of the supported control types; it stays
    /// null until InitializeProperUIElement first finds a control.
    /// </summary>
    dynamic UIElement;

    private void OnEnable()
    {
        InitializeProperUIElement();
        // Values are pushed only when the manager singleton exists; otherwise the control is set
        // up but left unfilled.
        if (Manager.Instance != null)
        {
            ProcessInputs();
        }
        // Subscriptions are limited to play mode, so enabling in the editor never reaches the
        // runtime singletons.
        if (Application.isPlaying)
        {
            SaveLoadManager.Instance.OnDataLoad += ProcessInputs;
            LocalizationSettings.SelectedLocaleChanged += OnLocaleChanged;
            SaveLoadManager.Instance.OnDataSave += ProcessInputs;
            ServerMessageHandler.Instance.OnKeyCodeMessageReceive += HandleServerMessage;
            ServerMessageHandler.Instance.OnGameControllerUpdateMainThread += OnGameControllerUpdate;
        }
    }
    private void OnLocaleChanged(UnityEngine.Localization.Locale locale)
    {
        // A new locale can change dropdown labels, so the menu is rebuilt before values are
        // refreshed.
        InitializeProperUIElement();
        if (Manager.Instance != null)
        {
            ProcessInputs();
        }
    }
    void OnGameControllerUpdate(RGaitController gameCtr)
    {
        // Only label controls react, and only for the option "deLoad" with Read set; such a label
        // is then rewritten on every controller update.
        if (UIElement is Text)
        {
            var settingsVarTupel = GetSettingsAndVariable(false);
            if (settingsVarTupel.Item1.option == "deLoad" && Read)
            {
                WriteToUI(settingsVarTupel.Item1, settingsVarTupel.Item2);
            }
        }
    }
    void HandleServerMessage(string serverMsg)
    {
        if (KeyCodeID != "" && serverMsg.StartsWith(KeyCodeID + ":"))
        {
            // Only a message starting with "KeyCodeID:" is accepted, and that prefix is stripped,
            // so "Speed:2" yields "2".
            var message = serverMsg.Replace(KeyCodeID + ":", "");
            var settingsVarTupel = GetSettingsAndVariable(false);
            var settingsObj = settingsVarTupel.Item1;
            var variable = settingsVarTupel.Item2;
            // The target type is taken from the field's current value, looked up by the option
            // name on the settings object's type; for an int field, "2" becomes 2.
            Type variableType = settingsObj.type.GetType().GetField(settingsObj.option).GetValue(variable).GetType();
            // Convert it back to the variablestackType and optionalType
            object convertedMessage = null;
            if (variableType.IsEnum)
            {
                try {
                    // An enum message must match a member name; any other text falls back to 0
                    // with a warning instead of dropping the message.
                    convertedMessage = Convert.ChangeType(Enum.Parse(variableType, message), variableType);
                }
                catch(Exception) { 
                    Debug.LogWarning(message + " could not be converted to " + variableType + " Enum, this option probably doesnt exist anymore, changing to default 0 value");
                    convertedMessage = 0;
                }
                
            }
            else
            {
                // A message that does not parse as the field's type is logged and dropped.
                try {
                    convertedMessage = Convert.ChangeType(message, variableType);
                }
                catch(Exception) {
                    Debug.LogWarning(message + " could not be converted to " + variableType);
                    return;
                }
            }
            // Read and Write are checked separately, so one message can update both the UI and the
            // attributes.
            if (Read)
            {
                WriteToUI(settingsObj, variable, convertedMessage);
            }
            if (Write)
            {
                WriteToAttributes(settingsObj, variable);
            }
        }
    }
    void InitializeProperUIElement()
    {
        // The control keeps the listener of the first call; later calls (enable, locale change)
        // only refill the dropdown menu.
        if (UIElement != null)
        {
            if (UIElement is Dropdown || UIElement is TMPro.TMP_Dropdown)
                PopulateDropdownMenu();
            return;
        }
        // The first match wins, checked in this order: Text, InputField, TMP input field, Slider,
        // Toggle, Dropdown, TMP dropdown. Text gets no listener because it cannot be edited.
        if (GetComponent<Text>() != null)
        {
            UIElement = GetComponent<Text>();
            return;
        }
        else if (GetComponent<InputField>() != null)
        {
            UIElement = GetComponent<InputField>();
            GetComponent<InputField>().onValueChanged.AddListener(obj => OnChangedListener(obj));
            return;
        }
        else if (GetComponent<TMPro.TMP_InputField>() != null)
        {
            UIElement = GetComponent<TMPro.TMP_InputField>();
            GetComponent<TMPro.TMP_InputField>().onValueChanged.AddListener(obj => OnChangedListener(obj));
            return;
        }
        else if (GetComponent<Slider>() != null)
        {
            UIElement = GetComponent<Slider>();
            GetComponent<Slider>().onValueChanged.AddListener(obj => OnChangedListener(obj));
            return;
        }
        else if (GetComponent<Toggle>() != null)
        {
            UIElement = GetComponent<Toggle>();
            GetComponent<Toggle>().onValueChanged.AddListener(obj => OnChangedListener(obj));
            return;
        }
        else if (GetComponent<Dropdown>() != null)
        {
            UIElement = GetComponent<Dropdown>();
            // The menu is filled before the listener is attached.
            PopulateDropdownMenu();
            GetComponent<Dropdown>().onValueChanged.AddListener(obj => OnChangedListener(obj));
            return;
        }
        else if (GetComponent<TMPro.TMP_Dropdown>())
        {
            UIElement = GetComponent<TMPro.TMP_Dropdown>();
            PopulateDropdownMenu();
            GetComponent<TMPro.TMP_Dropdown>().onValueChanged.AddListener(obj => OnChangedListener(obj));
            return;
        }
    }
    public delegate void OnDropDownMenuAttributeChangeHandler();
    /// <summary>
    /// Static, so subscribers hear changes from every ConnectData instance rather than from one
    /// component.
    /// </summary>
    public static event OnDropDownMenuAttributeChangeHandler OnDropDownMenuAttributeChange;
}
