/*
 * Fills the bound dropdown's option list from a settings field read by reflection: an enum field
 * gives one translated label per enum value, anything else gives one entry holding its current
 * value.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Reflection;
using Newtonsoft.Json;
using UnityEngine.Localization.Components;

public partial class ConnectData : MonoBehaviour
{
    /// <summary>
    /// Populates the dropdown menus with the available entries
    /// </summary>
    private void PopulateDropdownMenu()
    {
        // When Read is false, the existing options are left untouched.
        if(!Read)
            return;

        var settingsAndVariable = GetSettingsAndVariable(true);
        if (settingsAndVariable == null)
            return;
        (dynamic Data, dynamic Key) = settingsAndVariable;
        var VariableAccess = Data.type.GetType().GetField(Data.option).GetValue(Key);

        // Clearing first keeps repeated calls from piling up duplicate entries.
        UIElement.options.Clear();
        if(VariableAccess.GetType().IsEnum)
        {
            Type FieldType = Data.type.GetType().GetField(Data.option).FieldType;
            // Options follow Enum.GetValues order, so an enum with three values yields option
            // indices 0 to 2 in that order.
            for(int i=0; i < Enum.GetValues(FieldType).Length; i++)
            {
                string Name = (string)typeof(ExtensionMethods).GetMethod("GetTranslatedDescription").Invoke(null, new object[] {Enum.GetValues(FieldType).GetValue(i) });
                // If UIElement is neither dropdown type, the list stays empty after clearing.
                if(UIElement is Dropdown)
                    UIElement.options.Add(new UnityEngine.UI.Dropdown.OptionData(Name));
                else if(UIElement is TMPro.TMP_Dropdown)
                    UIElement.options.Add(new TMPro.TMP_Dropdown.OptionData(Name));
            }
        }
        else
        {
            // A non-enum setting yields one entry, its current value as text.
            if(UIElement is Dropdown)
                UIElement.options.Add(new UnityEngine.UI.Dropdown.OptionData(VariableAccess.ToString()));
            else if(UIElement is TMPro.TMP_Dropdown)
                UIElement.options.Add(new TMPro.TMP_Dropdown.OptionData(VariableAccess.ToString()));
        }
    }
}
