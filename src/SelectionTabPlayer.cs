/*
 * One row in the patient list. SetAllDataOnTab fills it from a save file name split on '_' into an
 * ID, a session count and a name. The ID feeds the row's key code IDs and the load and delete
 * calls on SaveLoadManager. Deletion goes through StartDeletePlayerPrompt, which hands this row to
 * DeletePromptScript, and the prompt later calls DeletePlayer back on it.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectionTabPlayer : MonoBehaviour
{
    [HideInInspector] //id of the player
    private string ID;
    public CustomButton LoadPlayerButton;
    public CustomButton DeletePlayerButton;

    private void OnEnable()
    {
        // no button for load player is attached
        if (!LoadPlayerButton)
        {
            Debug.LogWarning("SelectionTabPlayer has no LoadPlayerButton attached, please fix", gameObject);
        }
        // no button for delete player is attached
        if (!DeletePlayerButton)
        {
            Debug.LogWarning("SelectionTabPlayer has no DeletePlayerButton attached, please fix", gameObject);
        }
    }
    private void SetButtonIDs()
    {
        // Each row's ID is the template row's ID plus "_" and this ID, so row 0007 gets the
        // template's load ID followed by "_0007".
        LoadPlayerButton.KeyCodeID = GetAllKeyCodesFromCanvas.Instance.DynamicPlayerSelectionTab.GetComponent<SelectionTabPlayer>().LoadPlayerButton.KeyCodeID + "_" + ID;
        DeletePlayerButton.KeyCodeID = GetAllKeyCodesFromCanvas.Instance.DynamicPlayerSelectionTab.GetComponent<SelectionTabPlayer>().DeletePlayerButton.KeyCodeID + "_" + ID;
    }
    public void SetAllDataOnTab(string fileName, PopulatePlayersOrSessions.tabType tabType)
    {
        // A name such as "0007_3_SomeName" plus the save extension yields ID "0007", count "3" and
        // the name. With fewer than three parts, PlayerDataTab throws when it indexes.
        string[] splittedString = fileName.Split('_');
        if (tabType == PopulatePlayersOrSessions.tabType.Players)
        {
            PlayerDataTab(splittedString);
            return;
        }
        Debug.LogWarning("SelectionTabSession can only be used with PopulateWithTabs enum chosen to Session, Aborting adjusting Tab");
    }
    private void PlayerDataTab(string[] playerValues)
    {
        ID = playerValues[0];
        //if the no patient save file is chosen, the delete button gets deactivated
        if (ID == "0000")
        {
            // ID 0000 marks the no-patient entry, which gets no delete button and the label "<No
            // Patient>" in place of its file name.
            DeletePlayerButton.gameObject.SetActive(false);
        }
        SetButtonIDs();

        //Format the Name of the player
        var name = UtilityScripts.SplitCamelCase(playerValues[2].Replace(SaveLoadManager.SaveDataFileExtension, ""));
        if (ID == "0000")
        {
            name = "<No Patient>";
        }
        gameObject.name = name;
        //set the values for the scripts
        foreach (Text text in GetComponentsInChildren<Text>())
        {
            if (text.gameObject.name == "PlayerName")
            {
                text.text = name;
            }
            else if (text.gameObject.name == "SessionAmount")
            {
                // int.Parse throws on a non-numeric second part, so the count segment must be
                // digits.
                int amount = int.Parse(playerValues[1]);
                if (amount == 1)
                {
                    text.text = amount.ToString();
                }
                else
                {
                    text.text = amount.ToString();
                }

            }

        }
    }
    public void SavePlayer()
    {
        Debug.Log("Save Player");
        SaveLoadManager.Instance.SavePlayer();
    }
    public void DeletePlayer()
    {
        Debug.Log("Deleting Player");
        SaveLoadManager.Instance.DeletePlayer(ID, true);
        // The row is hidden and moved to the end of its parent, so it sits after the rows still
        // shown; PopulatePlayersOrSessions reuses children by index.
        gameObject.SetActive(false);
        gameObject.transform.SetAsLastSibling();
    }

    public void StartDeletePlayerPrompt()
    {        
        // gameObject.name holds the formatted name set in PlayerDataTab, so the prompt shows that
        // name.
        FindObjectOfType<DeletePromptScript>().StartPrompt(this, gameObject.name);
    }
    
    public void LoadPlayer()
    {
        SaveLoadManager.Instance.LoadPlayer(ID);
    }

    //method to close the parentpopupmenu of the selected tab
    public void CloseMainPopupMenu()
    {
        //calling this script that checks which popupmenu needs to be disabled
        UtilityScripts.FindAndCloseParentPopupMenuFromChildObject(gameObject);
    }
    //method to show the edit patient popup
    public void OpenEditPatientTab()
    {
        // GameObject.Find returns only active objects. The popup is shown by raising its
        // CanvasGroup alpha, interactable and raycast blocking, which leaves its active state
        // unchanged.
        var popUp = GameObject.Find("EditPatientPopUp");
        var canvasGroup = popUp != null ? popUp.GetComponent<CanvasGroup>() : null;
        if (canvasGroup == null)
        {
            Debug.LogWarning("Did not find PatientSettingsCanvasTopPanel, please make sure the Gameobject is in the Scene", gameObject);
            return;
        }
        canvasGroup.alpha = 1;
        canvasGroup.interactable = true;
        canvasGroup.blocksRaycasts = true;
    }
    public void SetParentPanelActive(bool active)
    {
        UtilityScripts.FindAndSetActiveParentPanelFromChildObject(gameObject, active);
    }
}
