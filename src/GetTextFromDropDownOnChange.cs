/*
 * Keeps the Text on this object showing either a TMP dropdown's selected label or the current
 * player's translated compare-all-sessions option. It refreshes when enabled, on dropdown
 * attribute changes and on player loads, and unsubscribes when disabled.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class GetTextFromDropDownOnChange : MonoBehaviour
{
    public TMP_Dropdown DropDown;
    public bool IsCompareAllSessionOptions;

    void OnEnable()
    {
        // Returning here skips subscribing, and the matching check in OnDisable skips
        // unsubscribing, so the two stay balanced.
        if (!DropDown)
        {
            Debug.LogWarning("Dropdown was not attached to this object, please fix", gameObject);
            return;
        }

        ConnectData.OnDropDownMenuAttributeChange += ChangeTextToDropDownValue;
        SaveLoadManager.Instance.OnPlayerLoad += OnPlayerLoad;
        ChangeTextToDropDownValue();
    }

    private void OnPlayerLoad()
    {
        ChangeTextToDropDownValue();
    }

    /// <summary>
    /// Shows either the patient's translated comparison option or the dropdown's selected
    /// label, depending on IsCompareAllSessionOptions.
    /// </summary>
    private void ChangeTextToDropDownValue()
    {
        if (IsCompareAllSessionOptions)
        {
            GetComponent<Text>().text = Manager.Instance.TempPlayer.compareAllSessionsOpt.GetTranslatedDescription();
        }
        else
        {
            // With no options there is nothing to index, so the text keeps its previous value.
            if (DropDown.options.Count > 0)
            {
                GetComponent<Text>().text = DropDown.options[DropDown.value].text;
            }
        }
        
    }

    void OnDisable()
    {
        if (DropDown)
        {
            ConnectData.OnDropDownMenuAttributeChange -= ChangeTextToDropDownValue;
            SaveLoadManager.Instance.OnPlayerLoad -= OnPlayerLoad;
        }
    }
}
