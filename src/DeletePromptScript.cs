using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Holds the player or session tab waiting for confirmation, and deletes it when the prompt's
/// button calls DeletePatient or DeleteSession.
/// </summary>
public class DeletePromptScript : MonoBehaviour
{
    //Gameobject to setactive for the prompts. A Panel is running and a popup GO gets tuned on
    public GameObject DeletePromptPlayerGO;
    public Text PatientName;

    public GameObject DeletePromptSessionGO;
    public Text SessionName;

    //reference the to be deleted player / session
    private SelectionTabPlayer playerSelectionTab;
    private SelectionTabSession sessionSelectionTab;
    
    void Start()
    {
        
    }

    /// <summary>
    /// Overwrites any earlier pending player, so only the most recent request is deleted on
    /// confirmation.
    /// </summary>
    public void StartPrompt(SelectionTabPlayer playerSelTab, string playerName)
    {
        //get the player
        playerSelectionTab = playerSelTab;

        //set the text to the prompt
        PatientName.text = playerName + " ?";
        //start the prompt
        StartDeletePlayerPrompt(playerName);
    }

    public void StartPrompt(SelectionTabSession sessionSelTab, string sessionName)
    {
        //get the session
        sessionSelectionTab = sessionSelTab;

        //set the text to the prompt
        SessionName.text = sessionName + " ?";
        //start the prompt
        StartDeleteSessionPrompt(sessionName);
    }
    private void StartDeletePlayerPrompt(string playerName)
    {        
        DeletePromptPlayerGO.gameObject.SetActive(true);        
    }

    //This method uses the selectionTab from the StartPrompt Method and calls DeletePlayer()
    public void DeletePatient()
    {
        playerSelectionTab.DeletePlayer();
    }
    private void StartDeleteSessionPrompt(string sessionName)
    {
        DeletePromptSessionGO.gameObject.SetActive(true);
    }

    //This method uses the sessionTab from the StartPrompt Method and calls DeleteSession()
    public void DeleteSession()
    {
        sessionSelectionTab.DeleteSession();
    }
}
