using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sets the text value on the Text UI component to the date and time of the current session.
/// </summary>
[RequireComponent(typeof(Text))]
public class UpdateTextValueToCurrentSession : MonoBehaviour
{
    private Text sessionDateAndTime_txt;

    /// <summary>
    /// The text is set once on enable and again on every session load, so it stays current while
    /// this object is active.
    /// </summary>
    private void OnEnable()
    {
        sessionDateAndTime_txt = GetComponent<Text>();
        SaveLoadManager.Instance.OnSessionLoad += UpdateSessionText;
        UpdateSessionText();
    }

    private void UpdateSessionText()
    {
        DateTime sessionDateTime = Manager.Instance.CurrentSession.sessionTime;
        // Format is "dd.MM. yyyy / HH:mm", for example 05.03. 2024 / 09:07.
        this.sessionDateAndTime_txt.text = sessionDateTime.Day.ToString("00") + "." + sessionDateTime.Month.ToString("00") + ". " + sessionDateTime.Year.ToString("0000") + " / " + sessionDateTime.Hour.ToString("00") + ":" + sessionDateTime.Minute.ToString("00");
    }

    /// <summary>
    /// Unsubscribing here keeps a disabled object from still receiving session-load events.
    /// </summary>
    private void OnDisable()
    {
        SaveLoadManager.Instance.OnSessionLoad -= UpdateSessionText;
    }
}
