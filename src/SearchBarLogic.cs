using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

[RequireComponent(typeof(TMP_InputField))]
public class SearchBarLogic : MonoBehaviour
{

    //The content GameObject, where all other Gameobjects the player can search for are stored 
    public GameObject contentGO;

    // Rows this search has hidden; only these are shown again, so rows hidden elsewhere (a deleted
    // patient or session, a surplus tab) stay hidden.
    private List<GameObject> hiddenBySearch = new List<GameObject>();

    private void OnEnable()
    {
        // Without contentGO no listener is added, so typing does nothing.
        if (!contentGO)
        {
            Debug.LogError("Search Bar has no content GameObject Attached, please fix", gameObject);
            return;
        }
        //add a listener to the Search bar, each time the value changes, the event is executed
        GetComponent<TMP_InputField>().onValueChanged.AddListener(delegate { DoSearch(GetComponent<TMP_InputField>().text); });
    }
    // Filtering method for all gameobjects in the content go
    private void DoSearch(string value)
    {
        //set the current content go position to zero, so everytime the player searches, he does from the start (if he is in the middle of the list)
        Vector3 anchoredPos = contentGO.GetComponent<RectTransform>().anchoredPosition;
        // Resets the vertical scroll so results are seen from the top after each keystroke.
        contentGO.GetComponent<RectTransform>().anchoredPosition = new Vector3(anchoredPos.x, 0, anchoredPos.z);

        //all child elements in the content go
        for (int i = 0; i < contentGO.transform.childCount; i++)
        {
            GameObject searchedGObject = contentGO.transform.GetChild(i).gameObject;

            //if the value is empty, clear the search filter, so show all gameobjects the search has hidden
            if (value == "")
            {
                if (!hiddenBySearch.Remove(searchedGObject))
                {
                    continue;
                }
                searchedGObject.SetActive(true);
            }
            //if the searched element contains the value, show it in the content group, if it does not contain the value, close it (why show something that is not searched)
            if (searchedGObject.name.Contains(value, StringComparison.OrdinalIgnoreCase))
            {
                if (hiddenBySearch.Remove(searchedGObject))
                {
                    searchedGObject.SetActive(true);
                }
            }

            else if (searchedGObject.activeSelf)
            {
                searchedGObject.SetActive(false);
                hiddenBySearch.Add(searchedGObject);
            }
        }
    }
    private void OnDisable()
    {
        // Removes every listener on the input field, including ones added by other components.
        GetComponent<TMP_InputField>().onValueChanged.RemoveAllListeners();
    }
}
