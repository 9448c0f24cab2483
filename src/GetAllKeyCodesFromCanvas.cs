/*
 * Builds, in the editor outside play mode, a per-menu list of key bindings from a canvas.
 * OnValidate, also run through UpdateMap, first checks that the required objects are assigned. It
 * then puts the three dynamic tabs first, followed by the canvas's direct children tagged
 * "GameMenu". For each of these it creates a OneKeyCodeMenu and fills it through AddToKeyCodesDict
 * with ConnectData, TintedButton and AnimatedButton components found anywhere below it.
 * ExportToFile hands the finished map to SaveLoadManager, and Awake keeps a single static
 * Instance.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class GetAllKeyCodesFromCanvas : MonoBehaviour
{
    public GameObject KeyBindCanvas;
    public GameObject DynamicSessionHistoryTab;
    public GameObject DynamicPlayerSelectionTab;
    public GameObject DynamicCompareAllSessionsChartTab;

    public List<OneKeyCodeMenu> KeyCodeMap;

    private int dynamicButtonsCount;
    /// <summary>
    /// Awake sets this when it is unset, and destroys the GameObject of any second instance.
    /// </summary>
    public static GetAllKeyCodesFromCanvas Instance { get; protected set; }

    private void Awake()
    {
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        if (Instance == null)
        {
            Instance = this;
        }
    }
    /// <summary>
    /// Runs whenever inspector values change and when UpdateMap is called; in play mode it does
    /// nothing, so the serialized map stays as it was last built.
    /// </summary>
    private void OnValidate()
    {
        if (Application.isPlaying == false) //only allow to initialize when we are not in playmode
        {
            if (!KeyBindCanvas)
            {
                Debug.LogWarning("You need to Assign Canvas with Menu Windows in Order to draw KeyCodeMap", this);
                // Clearing the map here leaves it empty instead of holding entries from an earlier
                // build.
                KeyCodeMap = null;
                return;
            }
            if (!DynamicSessionHistoryTab || !DynamicPlayerSelectionTab || !DynamicCompareAllSessionsChartTab)
            {
                Debug.LogWarning("You need to assign all 3 dynamic buttons in order to make this Work properly", gameObject);
                KeyCodeMap = null;
                return;
            }
            // These checks only warn; the map is still rebuilt when a tab lacks its expected
            // script.
            if (!DynamicSessionHistoryTab.GetComponent<SelectionTabSession>())
            {
                Debug.LogWarning("GetAllKeyCodesFromCanvas has wrong SelectionTabSession script attached (no script found on GO), please fix", gameObject);
            }
            if (!DynamicPlayerSelectionTab.GetComponent<SelectionTabPlayer>())
            {
                Debug.LogWarning("GetAllKeyCodesFromCanvas has wrong SelectionTabSession script attached (no script found on GO), please fix", gameObject);
            }
            if (!DynamicCompareAllSessionsChartTab.GetComponent<XChartBarAllSessions>())
            {
                Debug.LogWarning("GetAllKeyCodesFromCanvas has wrong SelectionTabSession script attached (no script found on GO), please fix", gameObject);
            }
            KeyCodeMap = new List<OneKeyCodeMenu>();
            List<GameObject> FilteredMenus = new List<GameObject>();

            // The dynamic tabs are added first, so indices 0 to 2 of FilteredMenus and KeyCodeMap
            // are always these tabs, and dynamicButtonsCount (3) marks that boundary.
            FilteredMenus.Add(DynamicSessionHistoryTab);
            FilteredMenus.Add(DynamicPlayerSelectionTab);
            FilteredMenus.Add(DynamicCompareAllSessionsChartTab);
            dynamicButtonsCount = FilteredMenus.Count;

            // Only direct children of KeyBindCanvas are checked; deeper objects tagged GameMenu
            // are not collected.
            for (int j = 0; j < KeyBindCanvas.transform.childCount; j++) //for each menu
            {
                GameObject go = KeyBindCanvas.transform.GetChild(j).gameObject;
                if (go.tag == "GameMenu")
                {
                    FilteredMenus.Add(go);
                }
            }
            for (int j = 0; j < FilteredMenus.Count; j++) //for each menu
            {
                GameObject CurrentMenu = FilteredMenus[j].gameObject;

                //create new menu
                OneKeyCodeMenu NewMenu = new OneKeyCodeMenu();
                NewMenu.GameMenuObj = FilteredMenus[j];
                // KeyCodeMap grows in the same order as FilteredMenus, so index j in
                // AddToKeyCodesDict reaches the matching OneKeyCodeMenu.
                KeyCodeMap.Add(NewMenu);

                // Passing true includes inactive objects, so closed menus still contribute their
                // keys, listed as ConnectData first, then TintedButton, then AnimatedButton.
                UnityEngine.Object[] InputObjects = CurrentMenu.transform.GetComponentsInChildren<ConnectData>(true);
                AddToKeyCodesDict(InputObjects, j);

                InputObjects = CurrentMenu.transform.GetComponentsInChildren<TintedButton>(true);
                AddToKeyCodesDict(InputObjects, j);

                InputObjects = CurrentMenu.transform.GetComponentsInChildren<AnimatedButton>(true);
                AddToKeyCodesDict(InputObjects, j);
            }
        }
    }
    /// <summary>
    /// Adds a KeyCodeID for each qualifying component to KeyCodeMap[index]; the dynamic variable
    /// lets Write, gameObject and KeyCodeID be looked up at run time on each concrete component
    /// type.
    /// </summary>
    private void AddToKeyCodesDict(UnityEngine.Object[] obj, int index)
    {
        if (obj.Length > 0)
        {
            for (int k = 0; k < obj.Length; k++) //for each keycode object
            {
                dynamic CurrentObj = obj[k];

                // Other component types are always mapped, but ConnectData is mapped only when its
                // Write flag is true.
                if ((CurrentObj != null && !(CurrentObj is ConnectData)) || CurrentObj.Write == true)
                {
                    // For example, an object tagged IgnoreMappedKey inside a dynamic tab (index 1)
                    // is still mapped, while the same tag inside a canvas menu (index 3) is
                    // skipped.
                    if (CurrentObj.gameObject.tag != "IgnoreMappedKey" || index < dynamicButtonsCount)
                    {
                        KeyCodeID NewKeyCodeID = new KeyCodeID(); //create new keycode info Id

                        NewKeyCodeID.Input_Object = CurrentObj;
                        NewKeyCodeID.Input_KeyCode = CurrentObj.KeyCodeID;

                        KeyCodeMap[index].KeyCodes.Add(NewKeyCodeID); //add keycode info into typed list
                    }
                }
            }
        }
    }
    /// <summary>
    /// Exports the map as last built; call UpdateMap first if the canvas has changed since then.
    /// </summary>
    public void ExportToFile()
    {
        SaveLoadManager.ExportKeyCodesToFile(KeyCodeMap);
    }
    public void UpdateMap()
    {
        OnValidate();
    }
    private void OnDestroy()
    {
    }
    /// <summary>
    /// Serializable so that the map appears in the inspector and is saved with the scene.
    /// </summary>
    [System.Serializable]
    public class OneKeyCodeMenu
    {
        public GameObject GameMenuObj;
        public List<KeyCodeID> KeyCodes = new List<KeyCodeID>();
    }
    [System.Serializable]
    public class KeyCodeID
    {
        public UnityEngine.Object Input_Object;
        public string Input_KeyCode;
    }
}
