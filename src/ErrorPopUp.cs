/*
 * Shows an error's title, numeric code, message and help text, and keeps the close button disabled
 * for as long as the connection state is Connected.
 */
using UnityEngine;
using UnityEngine.UI;

public class ErrorPopUp : PopUp
{
    [SerializeField] private Text TitleText, CodeText, MessageText, HelpText;

    public void SetUIElements(int errorCode, string title, string message, string help)
    {
        TitleText.text = title;
        CodeText.text = errorCode.ToString();
        MessageText.text = message;
        HelpText.text = help;
    }

    private void Update()
    {
        if (Manager.Instance.ConnectionState == ConnectionState.Connected)
        {
            CloseButton.interactable = false;
        }
        else
        {
            CloseButton.interactable = true; 
        }
    }
}
