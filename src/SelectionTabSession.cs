/*
 * One row in the current patient's session history. SetAllDataOnTab asks SaveLoadManager for the
 * session's save file name, which then keys the row's buttons and the load and delete calls. It
 * also fills the child Texts from the Session, matching them by their object names. The formatted
 * date doubles as the name the delete prompt shows, and the prompt calls DeleteSession back on
 * this row.
 */
using UnityEngine;
using UnityEngine.UI;

public class SelectionTabSession : MonoBehaviour
{
    [HideInInspector] //id of the session
    private string sessionFileNameID;
    /// <summary>
    /// Set only when a child Text named SessionDate exists. Otherwise it keeps its earlier value,
    /// which is null on a fresh row, and the prompt shows that value.
    /// </summary>
    private string sessionNameFormatted;

    public CustomButton LoadSessionButton;
    public CustomButton DeleteSessionButton;

    private void OnEnable()
    {
        // no button for load session is attached
        if (!LoadSessionButton)
        {
            Debug.LogWarning("SelectionTabPlayer has no LoadSessionButton attached, please fix", gameObject);
        }
        // no button for delete session is attached
        if (!DeleteSessionButton)
        {
            Debug.LogWarning("SelectionTabPlayer has no DeleteSessionButton attached, please fix", gameObject);
        }
    }
    private void SetButtonIDs()
    {
        LoadSessionButton.KeyCodeID = GetAllKeyCodesFromCanvas.Instance.DynamicSessionHistoryTab.GetComponent<SelectionTabSession>().LoadSessionButton.KeyCodeID + "_" + sessionFileNameID;
        DeleteSessionButton.KeyCodeID = GetAllKeyCodesFromCanvas.Instance.DynamicSessionHistoryTab.GetComponent<SelectionTabSession>().DeleteSessionButton.KeyCodeID + "_" + sessionFileNameID;
    }
    //method to set the texts for the tab element when the tab is created (so, adding all data to the tab)
    public void SetAllDataOnTab(Session session, PopulatePlayersOrSessions.tabType tabType)
    {
        // The file name and key IDs are set before the tab type is checked, so they change even
        // when the warning path is taken.
        this.sessionFileNameID = SaveLoadManager.Instance.GetSessionSaveFileName(session);
        SetButtonIDs();

        if(tabType == PopulatePlayersOrSessions.tabType.Sessions)
        {
            SessionDataTab(session);
            return;
        }
        Debug.LogWarning("SelectionTabSession can only be used with PopulateWithTabs enum chosen to Session, Aborting adjusting Tab");
    }
    private void SessionDataTab(Session sessionData)
    {
        // "00.0" pads and rounds, so 3.46 becomes "03.5"; a distance of 7.5 with "00.00" becomes
        // "07.50".
        var avgSpeedStepsString = sessionData.AvgSpeedSteps.ToString("00.0");
        var distanceStepsString = sessionData.DistanceWalkedM.ToString("00.00");

        var sessionStartTime = sessionData.sessionTime;

        //set the values for the scripts
        foreach (Text text in GetComponentsInChildren<Text>())
        {
            if (text.gameObject.name == "SessionDate")
            {
                // Day 3 of month 4 gives "03.04." followed by the four-digit year.
                sessionNameFormatted = sessionStartTime.Day.ToString("00") + "." + sessionStartTime.Month.ToString("00") + "." + sessionStartTime.Year.ToString("0000");
                text.text = sessionNameFormatted;
            }
            else if (text.gameObject.name == "SessionTime")
            {
                text.text = sessionStartTime.Hour.ToString("00") + ":" + sessionStartTime.Minute.ToString("00");
            }
            else if (text.gameObject.name == "SessionDuration")
            {
                // Minutes come from TotalMinutes, so hours are not split out: 1 h 5 min 7 s shows
                // as "65:07 min".
                text.text = ((int)sessionData.Duration.TotalMinutes).ToString("00") + ":" + sessionData.Duration.Seconds.ToString("00") + " min";
            }
            else if (text.gameObject.name == "SessionAvgSpeed")
            {
                text.text = avgSpeedStepsString;
            }
            else if (text.gameObject.name == "SessionWalkedDistance")
            {
                text.text = distanceStepsString + " m";
            }
        }
    }
    public void LoadSession()
    {
        SaveLoadManager.Instance.LoadSession(sessionFileNameID);
    }
    public void DeleteSession()
    {
        Debug.Log(sessionFileNameID);
        SaveLoadManager.Instance.DeleteSession(sessionFileNameID);
        // The save file is removed through SaveLoadManager first. The row is then hidden and moved
        // to the last sibling, so it sits after the rows still shown.
        gameObject.SetActive(false);
        gameObject.transform.SetAsLastSibling();
    }
    public void StartDeleteSessionPrompt()
    {
        FindObjectOfType<DeletePromptScript>().StartPrompt(this, sessionNameFormatted);
    }

    public void OpenSessionDetailsPanel()
    {
        //find SessionDetailsPanel GO and open it. This Panel shows all session details of the current chosen session
        var sessionGraphCanvases = GameObject.Find("SessionGraphCanvases");
        if (sessionGraphCanvases != null)
        {
            // The first child of SessionGraphCanvases is taken as the details panel.
            // GameObject.Find returns only active objects, so the canvases object must be active.
            var sessionDetailsPanel = sessionGraphCanvases.transform.GetChild(0);
            if (sessionDetailsPanel != null)
            {
                sessionDetailsPanel.gameObject.SetActive(true);
            }
            else
            {
                Debug.LogWarning("Did not find the Gameobject SessionDetailsPanel, add this Gameobject", gameObject);
            }
        }
        else
        {
            Debug.LogWarning("Did not find the Gameobject SessionGraphCanvases, add this Gameobject", gameObject);

        }
    }
    //method to close the parentpopupmenu of the selected tab
    public void CloseMainPopupMenu()
    {
        UtilityScripts.FindAndCloseParentPopupMenuFromChildObject(gameObject);
    }
}
