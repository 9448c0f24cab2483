/*
 * One bar in the chart comparing all sessions. SetAllDataOnTab stores the session's save file
 * name, derives the bar's key code ID from the template bar, writes the two labels and sets the
 * bar's height. LoadSession and the panel methods then act on that stored name.
 */
using UnityEngine;
using UnityEngine.UI;

public class XChartBarAllSessions : MonoBehaviour
{
    [HideInInspector]
    private string sessionFileName;

    public Text CorrectAmount;
    public Text XValue;
    public CustomButton LoadSessionButton;


    private void OnEnable()
    {
        if (!CorrectAmount)
        {
            Debug.LogWarning("XChartBarAllSessions has no CorrectAmount Text attached, please fix", gameObject);
        }
        if (!XValue)
        {
            Debug.LogWarning("XChartBarAllSessions has no XValue Text attached, please fix", gameObject);
        }
        if (!LoadSessionButton)
        {
            Debug.LogWarning("XChartBarAllSessions has no LoadSessionButton Button attached, please fix", gameObject);
        }
    }
    private void SetButtonIDs()
    {
        // The ID is the template bar's ID plus "_" and the file name, so bars get distinct IDs as
        // long as their file names differ.
        LoadSessionButton.KeyCodeID = GetAllKeyCodesFromCanvas.Instance.DynamicCompareAllSessionsChartTab.GetComponent<XChartBarAllSessions>().LoadSessionButton.KeyCodeID + "_" + sessionFileName;
    }
    public void SetAllDataOnTab(Session session, string correctAmount, string xValue, float height)
    {
        this.sessionFileName = SaveLoadManager.Instance.GetSessionSaveFileName(session);
        SetButtonIDs();

        CorrectAmount.text = correctAmount;
        // Only sizeDelta.y changes, so the width is kept. It equals the height only when the bar's
        // vertical anchors coincide; with stretched anchors it is added to the parent's height.
        XValue.text = xValue;        

        //give the gameobject the height to shown in the graph
        GetComponent<RectTransform>().sizeDelta = new Vector2(GetComponent<RectTransform>().sizeDelta.x, height);

        // this recalculates the rect Height as well
        LayoutRebuilder.MarkLayoutForRebuild(GetComponent<RectTransform>());
    }
    public void OpenSessionDetailsPanel()
    {
        //find SessionDetailsPanel GO and open it. This Panel shows all session details of the current chosen session
        var sessionGraphCanvases = GameObject.Find("SessionGraphCanvases");
        if (sessionGraphCanvases != null)
        {
            // GameObject.Find returns only active objects, and the details panel is taken to be
            // the first child of SessionGraphCanvases.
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
    public void LoadSession()
    {
        // Uses the file name from the last SetAllDataOnTab; before that call it is null.
        SaveLoadManager.Instance.LoadSession(sessionFileName);
    }
    public void SetParentPanelActive(bool active)
    {
        UtilityScripts.FindAndSetActiveParentPanelFromChildObject(gameObject, active);
    }
    public void CloseMainPopupMenu()
    {
        //calling this script that checks which popupmenu needs to be disabled
        UtilityScripts.FindAndCloseParentPopupMenuFromChildObject(gameObject);
    }
}
