/*
 * Switches between a pop-up and the UI behind it by setting alpha, interactable and blocksRaycasts
 * on two canvas groups. The close button is wired to ClosePopUp when the component starts.
 */
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.UI;

public class PopUp : MonoBehaviour
{
    public Button CloseButton;
    public CanvasGroup PopUpCanvasGroup;
    public CanvasGroup UICanvasGroup;

    private UIManager uIManager;

    protected virtual void Start()
    {
        CloseButton.onClick.AddListener(() => {ClosePopUp();});
    }
    
    protected virtual void OnApplicationQuit()
    {
        // This removes every listener on the close button, not only the one added in Start.
        CloseButton.onClick.RemoveAllListeners();
    }

    public void ClosePopUp()
    {
        //disable visibility of background
        PopUpCanvasGroup.alpha = 0;
        PopUpCanvasGroup.interactable = false;
        PopUpCanvasGroup.blocksRaycasts = false;

        //enable visibility of UI elements
        UICanvasGroup.alpha = 1;
        UICanvasGroup.interactable = true;
        UICanvasGroup.blocksRaycasts = true;
    }

    /// <summary>
    /// The UI behind the pop-up is dimmed to half opacity rather than hidden, so it stays visible
    /// but takes no input.
    /// </summary>
    public void OpenPopUp()
    {
        //enable visibility of background
        PopUpCanvasGroup.alpha = 1;
        PopUpCanvasGroup.interactable = true;
        PopUpCanvasGroup.blocksRaycasts = true;
        
        //disable visibility of UI elements
        UICanvasGroup.alpha = 0.5f;
        UICanvasGroup.interactable = false;
        UICanvasGroup.blocksRaycasts = false;
    }
}
