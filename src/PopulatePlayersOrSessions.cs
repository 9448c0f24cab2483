using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Builds one tab per saved player or session inside a scroll view, reusing existing child objects
/// and instantiating more only when there are more entries than children.
/// </summary>
public class PopulatePlayersOrSessions : MonoBehaviour
{
    private List<GameObject> allParentChildsArray = new List<GameObject>();

    public enum tabType
    {
        Players,
        Sessions,
    };

    public tabType TabType;

    //GO you want to populate
    public GameObject ScrollViewContentGO;

    //The prefab that will fill the Scrollview
    public GameObject PrefabToPopulate;

    //The Panel to open when the Prefab is clicked, for example, when one session is clicked, the SessionPanel opens
    public GameObject PanelToOpenWhenPrefabClicked;

    //the array size of existing or new players of the current TabOption
    private int arraySize;

    private void OnEnable()
    {
        if (PanelToOpenWhenPrefabClicked == null && TabType == tabType.Sessions)
        {
            Debug.LogWarning("You have not attached any Panel to open when the Prefab is clicked Gameobject: " + gameObject.name + ", if its intentional, ignore this message", gameObject);
        }
        if (PrefabToPopulate == null)
        {
            Debug.LogWarning("You have not attached any Prefab for Player Tab, please do so, aborting populating Players.", gameObject);
            return;
        }
        if (ScrollViewContentGO == null)
        {
            Debug.Log("Parent Object for populating has not been chosen, setting the current gameObject as parent.", gameObject);
            ScrollViewContentGO = gameObject;
        }
        // Subscribed here and removed in OnDisable, so the list refreshes after a player is saved
        // or loaded or data is loaded, but only while this object is enabled.
        SaveLoadManager.Instance.OnPlayerSave += PopulateTabs;
        SaveLoadManager.Instance.OnPlayerLoad += PopulateTabs;
        SaveLoadManager.Instance.OnDataLoad += PopulateTabs;

        //initial populating of the tabs
        PopulateTabs();
    }
    /// <summary>
    /// Child i shows entry i; extra children stay in the hierarchy and are only deactivated, so
    /// later calls can reuse them.
    /// </summary>
    public void PopulateTabs()
    {
        //setting the arraySize like existing players or existing sessions etc
        arraySize = InitializeArraySize();

        //delete all other game object in the list because they will recreated or reactivated
        allParentChildsArray.Clear();

        //getting the current amount of transform Child existing Tabs
        var transfromChildCount = ScrollViewContentGO.transform.childCount;

        //get all childs in GO and add them to the list
        for (int i = 0; i < transfromChildCount; i++)
        {
            allParentChildsArray.Add(ScrollViewContentGO.transform.GetChild(i).gameObject);
        }

        //if there are more save files from player or sessions then tabs exists, an instantiation is made for a new Tab object
        for (int i = 0; i < arraySize; i++)
        {
            // Indexing past the current children throws, and only that exception triggers a new
            // tab being instantiated; any other error is not masked by a retry.
            try
            {
                //try updating the existing tab at this index
                UpdateExistingGOs(i);
            }
            catch (ArgumentOutOfRangeException) when (i >= allParentChildsArray.Count)
            {
                //if theres an exception thrown, one new object needs to be created and parented
                allParentChildsArray.Add(UtilityScripts.InstantiateAndParentNewGO(ScrollViewContentGO, PrefabToPopulate));
                //after its created, rerun the UpdateExistingGOs method
                UpdateExistingGOs(i);
            }

        }
        //if there are more tabs instantiated then there are actual save files from player or sessions
        //these instantiated tabs need to be deactivated
        if (transfromChildCount > arraySize)
        {
            // The index counts back from the last child, so with 5 children and 3 entries this
            // deactivates children 4 and 3 and drops list items 4 and 3.
            for (int i = 0; i < transfromChildCount - arraySize; i++)
            {
                //deactivated the GO tab
                UtilityScripts.DisableGOChildInHierarchyAtIndex(ScrollViewContentGO, i);
                //remove that index from the list
                allParentChildsArray.RemoveAt(allParentChildsArray.Count - 1);
            }
        }
        //for the updated or recreated Game objects, find all buttons and register them for the custom Scrollview (top / bottom option)
        UtilityScripts.FindButtonsInGOAndInitializeTheirScrollRect(ScrollViewContentGO);
    }
    /// <summary>
    /// Refreshes the data in Manager before counting it, so PopulateTabs always works on freshly
    /// read player or session lists; returns 0 for an empty list or an unknown tab type.
    /// </summary>
    private int InitializeArraySize()
    {
        //if the tab to populate is the player tab
        if (TabType == tabType.Players)
        {
            SaveLoadManager.Instance.GetAllPlayers();
            if (Manager.Instance.AllPlayers.Count == 0)
            {
                return 0;
            }
            // Sorts player file names by the text after the last underscore, which ends with the
            // save file extension.
            Manager.Instance.AllPlayers = Manager.Instance.AllPlayers.OrderBy(o => o.Substring(o.LastIndexOf('_') + 1)).ToList();

            // Moves the NoPatient entry to the front, if there is one.
            string noPatient = Manager.Instance.AllPlayers.Find(fileName => fileName.Contains("NoPatient"));
            if (noPatient != null)
            {
                Manager.Instance.AllPlayers.Remove(noPatient);
                Manager.Instance.AllPlayers.Insert(0, noPatient);
            }

            return Manager.Instance.AllPlayers.Count;
        }//if the tab to populate is the session tab
        else if (TabType == tabType.Sessions)
        {
            SaveLoadManager.Instance.GetAllCurrentPlayerSessions();
            if (Manager.Instance.CurrentPlayer.Sessions.Count == 0)
            {
                return 0;
            }
            return Manager.Instance.CurrentPlayer.Sessions.Count;
        }
        return 0;
    }
    private void UpdateExistingGOs(int i)
    {

        if (TabType == tabType.Players)
        {
            allParentChildsArray[i].GetComponent<SelectionTabPlayer>().SetAllDataOnTab(Manager.Instance.AllPlayers[i], TabType);
        }
        else if (TabType == tabType.Sessions)
        {            
            // Sessions are shown newest first by indexing from the end; with 4 sessions, tab 0
            // shows Sessions[3].
            allParentChildsArray[i].GetComponent<SelectionTabSession>().SetAllDataOnTab(Manager.Instance.CurrentPlayer.Sessions[Manager.Instance.CurrentPlayer.Sessions.Count - (i + 1)], TabType);
        }
        // Handled only when a panel is assigned, so a Sessions tab without one just logs a warning
        // in OnEnable.
        if (PanelToOpenWhenPrefabClicked != null)
        {
            allParentChildsArray[i].GetComponent<PanelHandler>().PanelToHandle = PanelToOpenWhenPrefabClicked.GetComponent<Panel>();
        }

        //activate the tab again (so even instantiated and later deactivated Tabs can be activated when the list is regrown again)
        allParentChildsArray[i].gameObject.SetActive(true);
    }
    private void OnDisable()
    {
        //unsubscribe events
        SaveLoadManager.Instance.OnPlayerSave -= PopulateTabs;
        SaveLoadManager.Instance.OnPlayerLoad -= PopulateTabs;
        SaveLoadManager.Instance.OnDataLoad -= PopulateTabs;
    }
}
