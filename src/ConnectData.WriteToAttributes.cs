/*
 * Copies the current value of a bound UI control into a field found by reflection, converting the
 * value to that field's type. The field is named by settings.option and looked up on the runtime
 * type of settings.type, then read and written on variable. Which control property gets read
 * depends on the first type test that matches. After a dropdown write,
 * OnDropDownMenuAttributeChange is raised.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public partial class ConnectData : MonoBehaviour
{


    /// <summary>
    /// The target type comes from the field's current value, not its declaration, so a null field
    /// value throws before anything is written. For example, InputField text "12" into an int field
    /// becomes Convert.ChangeType("12", Int32), which is 12, while "abc" throws FormatException.
    /// </summary>
    void WriteToAttributes(dynamic settings, dynamic variable)
    {
        if (UIElement is InputField)
            settings.type.GetType().GetField(settings.option).SetValue(variable, Convert.ChangeType(UIElement.text, settings.type.GetType().GetField(settings.option).GetValue(variable).GetType()));
        else if (UIElement is TMP_InputField)
            settings.type.GetType().GetField(settings.option).SetValue(variable, Convert.ChangeType(UIElement.text, settings.type.GetType().GetField(settings.option).GetValue(variable).GetType()));
        else if (UIElement is Slider) 
            settings.type.GetType().GetField(settings.option).SetValue(variable, Convert.ChangeType(UIElement.value, settings.type.GetType().GetField(settings.option).GetValue(variable).GetType()));
        else if (UIElement is Toggle)
            settings.type.GetType().GetField(settings.option).SetValue(variable, Convert.ChangeType(UIElement.isOn, settings.type.GetType().GetField(settings.option).GetValue(variable).GetType()));
        else if (UIElement is Dropdown)
        {
            dynamic currentValue = settings.type.GetType().GetField(settings.option).GetValue(variable);
            // Enum fields take the selected index, not the caption: the member at that place in
            // the menu, which lists the members in Enum.GetValues order.
            if (currentValue.GetType().IsEnum)
            {
                Type enumType = settings.type.GetType().GetField(settings.option).GetValue(variable).GetType();
                settings.type.GetType().GetField(settings.option).SetValue(variable, Convert.ChangeType(Enum.GetValues(enumType).GetValue(UIElement.value), settings.type.GetType().GetField(settings.option).GetValue(variable).GetType()));
            }
            else
            {
                // The caption text is parsed, so an option "1920" fills an int field with 1920. A
                // caption that cannot convert throws, and the event below is then skipped.
                settings.type.GetType().GetField(settings.option).SetValue(variable, Convert.ChangeType(UIElement.options[UIElement.value].text, settings.type.GetType().GetField(settings.option).GetValue(variable).GetType()));
            }
            // This runs only after a dropdown write succeeds, so listeners read the new value.
            // Text, slider and toggle writes raise no event.
            OnDropDownMenuAttributeChange?.Invoke();
        }
        else if (UIElement is TMP_Dropdown)
        {
            dynamic currentValue = settings.type.GetType().GetField(settings.option).GetValue(variable);
            // This repeats the Dropdown logic above for the TextMeshPro menu, including the enum
            // index mapping.
            if (currentValue.GetType().IsEnum)
            {
                Type enumType = settings.type.GetType().GetField(settings.option).GetValue(variable).GetType();
                settings.type.GetType().GetField(settings.option).SetValue(variable, Convert.ChangeType(Enum.GetValues(enumType).GetValue(UIElement.value), settings.type.GetType().GetField(settings.option).GetValue(variable).GetType()));
            }
            else
            {
                settings.type.GetType().GetField(settings.option).SetValue(variable, Convert.ChangeType(UIElement.options[UIElement.value].text, settings.type.GetType().GetField(settings.option).GetValue(variable).GetType()));
            }
            OnDropDownMenuAttributeChange?.Invoke();
        }
    }





}
