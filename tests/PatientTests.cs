/*
 * Builds the patient and session UI from prefabs made in code and checks patients and their
 * sessions on disk under SaveData/Players. The prefabs are player tabs, session tabs, chart bars,
 * the key-code map and scroll lists, and the checks cover saving, listing, loading, editing,
 * searching and deleting. Player files are named ID_count_name.asset, where the middle part is the
 * number of saved sessions, and each patient's sessions sit in a folder named ID_Sessions. Tabs
 * built at run time take their button key codes from the key-code map's templates with an ID
 * appended. Lists fill their tabs as soon as they are activated, or again through PopulateTabs.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PatientTests : SceneTest
{
    private string Players => Path.Combine(DataPath, "SaveData", "Players");

    /// <summary>
    /// File names are sorted, so the no-patient file with ID 0000 comes first.
    /// </summary>
    private string[] PlayerFiles() => Directory.GetFiles(Players).Select(Path.GetFileName).OrderBy(f => f).ToArray();

    /// <summary>
    /// Adds a button of the given kind with a base key code, which tabs built from the prefab
    /// extend with their own ID.
    /// </summary>
    private static T Button<T>(string name, Transform parent, string keyCode) where T : CustomButton
    {
        T button = Add<T>(name, parent);
        button.KeyCodeID = keyCode;
        return button;
    }

    /// <summary>
    /// A tab prefab (not in the scene's active objects) with its texts and buttons.
    /// </summary>
    public static GameObject PlayerTabPrefab()
    {
        GameObject prefab = Prefab("PlayerTab");
        var tab = prefab.AddComponent<SelectionTabPlayer>();
        prefab.AddComponent<PanelHandler>();
        Add<Text>("PlayerName", prefab.transform);
        Add<Text>("SessionAmount", prefab.transform);
        // Load is a TintedButton and Delete an AnimatedButton, and the first test checks that both
        // get the list's ScrollRect.
        tab.LoadPlayerButton = Button<TintedButton>("Load", prefab.transform, "LoadPlayer");
        tab.DeletePlayerButton = Button<AnimatedButton>("Delete", prefab.transform, "DeletePlayer");
        return prefab;
    }

    public static GameObject SessionTabPrefab()
    {
        GameObject prefab = Prefab("SessionTab");
        var tab = prefab.AddComponent<SelectionTabSession>();
        prefab.AddComponent<PanelHandler>();
        foreach (string text in new[] { "SessionDate", "SessionTime", "SessionDuration", "SessionAvgSpeed", "SessionWalkedDistance" })
            Add<Text>(text, prefab.transform);
        tab.LoadSessionButton = Button<TintedButton>("Load", prefab.transform, "LoadSession");
        tab.DeleteSessionButton = Button<AnimatedButton>("Delete", prefab.transform, "DeleteSession");
        return prefab;
    }

    public static GameObject ChartBarPrefab()
    {
        GameObject prefab = Prefab("ChartBar");
        var bar = prefab.AddComponent<XChartBarAllSessions>();
        bar.CorrectAmount = Add<Text>("CorrectAmount", prefab.transform);
        bar.XValue = Add<Text>("XValue", prefab.transform);
        bar.LoadSessionButton = Button<TintedButton>("Load", prefab.transform, "ChartBar");
        return prefab;
    }

    /// <summary>
    /// The key-code map with its three dynamic tab templates, from which tabs built at run time take
    /// their key codes.
    /// </summary>
    public static GetAllKeyCodesFromCanvas KeyCodeMap(GameObject playerTab, GameObject sessionTab, GameObject chartBar)
    {
        // The map is built inactive so its three templates are set before it starts.
        GameObject go = Inactive("KeyCodeMap");
        var map = go.AddComponent<GetAllKeyCodesFromCanvas>();
        map.DynamicPlayerSelectionTab = playerTab;
        map.DynamicSessionHistoryTab = sessionTab;
        map.DynamicCompareAllSessionsChartTab = chartBar;
        go.SetActive(true);
        return map;
    }

    /// <summary>
    /// The list gets a ScrollRect on its own object, a content object for the cloned tabs and a
    /// panel to open on click. It is wired while inactive and activated last, which fills it at
    /// once.
    /// </summary>
    private static PopulatePlayersOrSessions List(PopulatePlayersOrSessions.tabType type, GameObject prefab)
    {
        GameObject go = Inactive(type + "List");
        go.AddComponent<ScrollRect>();
        var list = go.AddComponent<PopulatePlayersOrSessions>();
        list.TabType = type;
        list.PrefabToPopulate = prefab;
        list.ScrollViewContentGO = new GameObject("Content");
        list.ScrollViewContentGO.transform.SetParent(go.transform);
        list.PanelToOpenWhenPrefabClicked = Add<Panel>("Panel", go.transform).gameObject;
        go.SetActive(true);
        return list;
    }

    /// <summary>
    /// Creates, names and saves one patient, so calls in a row get IDs 0001, 0002 and so on.
    /// </summary>
    private void SavePatient(Manager manager, string name)
    {
        SaveLoadManager.Instance.CreateNewPlayer();
        manager.TempPlayer.name = name;
        SaveLoadManager.Instance.SavePlayer();
        Frames(2);
    }

    [Fact]
    public void NewPatientPopUpRefusesAnEmptyNameThenSavesAndListsThePatient()
    {
        Manager manager = StartCore();
        Frames(2);
        GameObject playerTab = PlayerTabPrefab();
        KeyCodeMap(playerTab, SessionTabPrefab(), ChartBarPrefab());
        GameObject popUpObject = Inactive("NewPatientPopUp");
        popUpObject.AddComponent<CanvasGroup>();
        var popUp = Wire(popUpObject.AddComponent<NewOrEditPatientPopUpHandler>());
        var nameField = (TMP_InputField)Get(popUp, "nameInputField");
        ConnectData nameBinding = nameField.gameObject.AddComponent<ConnectData>();
        nameBinding.PatientSettings.editable = nameBinding.PatientSettings.turnedOn = true;
        nameBinding.PatientSettings.option = nameof(Player.name);
        var tabs = (TabStrip)Get(popUp, "MainPatientSettingsCanvasTabStrip");
        tabs.TabCollection = Enumerable.Range(0, 2).Select(i => new TabPair { TabButton = Add<Button>("Tab" + i, tabs.transform), TabContent = Add<CanvasGroup>("Content" + i, tabs.transform) }).ToArray();
        popUpObject.SetActive(true);
        PopulatePlayersOrSessions list = List(PopulatePlayersOrSessions.tabType.Players, playerTab);
        Frames(1);

        // With the name still empty, the create button shows the attention frame and the prompt
        // text, and the pop-up stays visible at alpha 1.
        popUpObject.GetComponent<SaveLoadFunctions>().CreateNewPlayer();
        popUp.CreateNewPatientButtonHandler();
        Assert.True(((GameObject)Get(popUp, "AttentionFrameAroundInputField")).activeSelf);
        Assert.True(((Text)Get(popUp, "pleaseEnterNameText")).gameObject.activeSelf);
        Assert.Equal(1, popUpObject.GetComponent<CanvasGroup>().alpha);

        // With a name, the pop-up hides at alpha 0, moves the tab strip to its second tab, sets
        // the tracking reset and saves file 0001. The space in the name is left out of the file
        // name.
        nameField.text = "Anna Smith";
        popUp.CreateNewPatientButtonHandler();
        Frames(2);

        Assert.False(((GameObject)Get(popUp, "AttentionFrameAroundInputField")).activeSelf);
        Assert.Equal(0, popUpObject.GetComponent<CanvasGroup>().alpha);
        Assert.Equal(1, tabs.CurrentTabIndex);
        Assert.True(manager.resetTrackingForSeconds);
        Assert.Equal(new[] { "0000_000_NoPatient.asset", "0001_000_AnnaSmith.asset" }, PlayerFiles());
        Transform content = list.ScrollViewContentGO.transform;
        // Tabs are named after their patients, with the no-patient entry first.
        Assert.Equal(new[] { "<No Patient>", "Anna Smith" }, Enumerable.Range(0, content.childCount).Select(i => content.GetChild(i).name));
        var annaTab = content.GetChild(1).GetComponent<SelectionTabPlayer>();
        // The load button's key code is the template's LoadPlayer plus the patient ID, giving
        // LoadPlayer_0001.
        Assert.Equal("LoadPlayer_0001", annaTab.LoadPlayerButton.KeyCodeID);
        Assert.Same(list.GetComponent<ScrollRect>(), ((TintedButton)annaTab.LoadPlayerButton).ScrollRect);
        Assert.Same(list.GetComponent<ScrollRect>(), ((AnimatedButton)annaTab.DeletePlayerButton).ScrollRect);
        // The no-patient tab hides its delete button.
        Assert.False(content.GetChild(0).GetComponent<SelectionTabPlayer>().DeletePlayerButton.gameObject.activeSelf);

        // Editing the name and confirming writes the file anew under the same ID.
        nameField.text = "Anna Berg";
        popUp.ConfirmPatientEditButtonHandler();
        Frames(2);
        // The old file name is gone after the edit, so only two files remain.
        Assert.Equal(new[] { "0000_000_NoPatient.asset", "0001_000_AnnaBerg.asset" }, PlayerFiles());
    }

    [Fact]
    public void NewPatientTakesTheNextFreeIdWhateverTheOrderOfFilesOnDisk()
    {
        // The files are written highest ID first, and the new ID is still the highest plus one,
        // 0003 + 1 = 0004.
        Directory.CreateDirectory(Path.Combine(DataPath, "SaveData", "Players"));
        foreach (string file in new[] { "0003_000_D.asset", "0002_000_C.asset", "0001_000_B.asset", "0000_000_NoPatient.asset" })
            File.WriteAllText(Path.Combine(Players, file), "{}");
        Manager manager = StartCore();
        Frames(2);

        SaveLoadManager.Instance.CreateNewPlayer();

        Assert.Equal("0004", manager.TempPlayer.ID);

        // Without a <No Patient> file the list shows the patients there are.
        File.Delete(Path.Combine(Players, "0000_000_NoPatient.asset"));
        KeyCodeMap(PlayerTabPrefab(), SessionTabPrefab(), ChartBarPrefab());
        PopulatePlayersOrSessions list = List(PopulatePlayersOrSessions.tabType.Players, PlayerTabPrefab());
        // The tabs come in ID order, with no entry for the deleted no-patient file.
        Assert.Equal(new[] { "B", "C", "D" }, list.ScrollViewContentGO.GetComponentsInChildren<SelectionTabPlayer>().Select(t => t.name));
    }

    [Fact]
    public void PatientsLoadDiscardAndDeleteWithTheirSessions()
    {
        Manager manager = StartCore();
        Frames(2);
        SavePatient(manager, "Bea");
        SavePatient(manager, "Carl");
        // The patient saved second has ID 0002. A session file in that ID's folder lets the delete
        // below show sessions are removed with their patient.
        Directory.CreateDirectory(Path.Combine(Players, "0002_Sessions"));
        File.WriteAllText(Path.Combine(Players, "0002_Sessions", "0002_20261201-1030.asset"), "{}");

        // Loading 0001 puts the first saved patient into the temp player with no sessions, and
        // that name into the client message's Lnk.Nm.
        SaveLoadManager.Instance.LoadPlayer("0001");
        Frames(1);
        Assert.Equal("Bea", manager.TempPlayer.name);
        Assert.Empty(manager.TempPlayer.Sessions);
        Assert.Equal("Bea", manager.clientMessage.Lnk.Nm);
        manager.TempPlayer.name = "Changed";
        SaveLoadManager.Instance.DiscardPlayerChanges();
        Assert.Equal("Carl", manager.TempPlayer.name);

        GameObject promptObject = Inactive("DeletePrompt");
        var prompt = Wire(promptObject.AddComponent<DeletePromptScript>());
        // The player prompt starts hidden so the test can see the prompt call show it.
        prompt.DeletePromptPlayerGO.SetActive(false);
        promptObject.SetActive(true);
        PopulatePlayersOrSessions list = List(PopulatePlayersOrSessions.tabType.Players, PlayerTabPrefab());
        KeyCodeMap(list.PrefabToPopulate, SessionTabPrefab(), ChartBarPrefab());
        list.PopulateTabs();
        var carlTab = list.ScrollViewContentGO.GetComponentsInChildren<SelectionTabPlayer>().Single(t => t.name == "Carl");

        // Starting the prompt writes the patient's name followed by " ?" and activates the player
        // prompt.
        carlTab.StartDeletePlayerPrompt();
        Assert.Equal("Carl ?", prompt.PatientName.text);
        Assert.True(prompt.DeletePromptPlayerGO.activeSelf);
        // Deleting removes the player file, empties the session folder, resets the temp player to
        // no patient and refreshes the list.
        prompt.DeletePatient();
        Frames(3);

        Assert.Equal(new[] { "0000_000_NoPatient.asset", "0001_000_Bea.asset" }, PlayerFiles().Where(f => f.EndsWith(".asset")));
        Assert.Empty(Directory.GetFiles(Path.Combine(Players, "0002_Sessions")));
        Assert.Equal("<No Patient>", manager.TempPlayer.name);
        Assert.Equal(new[] { "<No Patient>", "Bea" }, list.ScrollViewContentGO.GetComponentsInChildren<SelectionTabPlayer>().Select(t => t.name));
    }

    [Fact]
    public void SearchHidesTheTabsWhoseNamesDoNotMatchAndNeverShowsADeletedOne()
    {
        Manager manager = StartCore();
        Frames(2);
        SavePatient(manager, "Anna");
        SavePatient(manager, "Bernd");
        PopulatePlayersOrSessions list = List(PopulatePlayersOrSessions.tabType.Players, PlayerTabPrefab());
        KeyCodeMap(list.PrefabToPopulate, SessionTabPrefab(), ChartBarPrefab());
        list.PopulateTabs();
        GameObject searchObject = Inactive("Search");
        searchObject.AddComponent<SearchBarLogic>().contentGO = list.ScrollViewContentGO;
        searchObject.SetActive(true);
        var field = searchObject.GetComponent<TMP_InputField>();

        // The search matches part of a name regardless of case, so "ann" leaves one tab, and the
        // no-patient tab is hidden as well. GetComponentsInChildren skips inactive objects, so
        // hidden tabs are not counted, and an empty query shows all three again.
        field.text = "ann";
        Assert.Equal(new[] { "Anna" }, list.ScrollViewContentGO.GetComponentsInChildren<SelectionTabPlayer>().Select(t => t.name));
        field.text = "";
        Assert.Equal(3, list.ScrollViewContentGO.GetComponentsInChildren<SelectionTabPlayer>().Length);

        // The tab deletes its own patient. Afterwards no query, matching or empty, may bring that
        // tab back.
        list.ScrollViewContentGO.GetComponentsInChildren<SelectionTabPlayer>().Single(t => t.name == "Bernd").DeletePlayer();
        Frames(2);
        field.text = "bern";
        Assert.Empty(list.ScrollViewContentGO.GetComponentsInChildren<SelectionTabPlayer>());
        field.text = "";
        Assert.Equal(new[] { "<No Patient>", "Anna" }, list.ScrollViewContentGO.GetComponentsInChildren<SelectionTabPlayer>().Select(t => t.name));
    }

    [Fact]
    public void SessionsAreSavedListedNewestFirstLoadedAndDeleted()
    {
        Manager manager = StartCore();
        Frames(2);
        SavePatient(manager, "Anna");
        GameObject sessionTab = SessionTabPrefab();
        KeyCodeMap(PlayerTabPrefab(), sessionTab, ChartBarPrefab());
        Session lastLoaded = new Session();
        SaveLoadManager.Instance.OnLastSessionLoad.AddListener(session => lastLoaded = session);
        // With no sessions saved, loading the last session passes null to listeners, replacing the
        // non-null starting value.
        SaveLoadManager.Instance.LoadLastSession();
        Frames(1);
        Assert.Null(lastLoaded);

        // A session save at this point writes no session folder.
        SaveLoadManager.Instance.SaveSession();
        Frames(3);
        Assert.False(Directory.Exists(Path.Combine(Players, "0001_Sessions")));

        // The four sessions are saved out of time order, and the player file's middle part becomes
        // 004.
        SaveSessions(manager, (new DateTime(2026, 12, 2, 9, 5, 0), 2, 2), (new DateTime(2026, 11, 30, 14, 45, 0), 30, 30),
            (new DateTime(2026, 12, 1, 10, 30, 0), 1, 1), (new DateTime(2026, 12, 3, 16, 0, 0), 3, 3));
        Assert.Equal("0001_004_Anna.asset", PlayerFiles()[1]);

        PopulatePlayersOrSessions list = List(PopulatePlayersOrSessions.tabType.Sessions, sessionTab);
        Text[] dates = list.ScrollViewContentGO.GetComponentsInChildren<Text>().Where(t => t.name == "SessionDate").ToArray();
        // The list sorts newest first and shows each date as day.month.year.
        Assert.Equal(new[] { "03.12.2026", "02.12.2026", "01.12.2026", "30.11.2026" }, dates.Select(t => t.text));
        var newest = list.ScrollViewContentGO.GetComponentsInChildren<SelectionTabSession>()[0];
        // The key code is LoadSession plus the session file name. A walked distance of 3 shows as
        // 03.00 m.
        Assert.Equal("LoadSession_0001_20261203-1600.asset", newest.LoadSessionButton.KeyCodeID);
        Assert.Equal("03.00 m", newest.GetComponentsInChildren<Text>().Single(t => t.name == "SessionWalkedDistance").text);

        GameObject dateObject = Inactive("SessionDate");
        Text dateText = dateObject.AddComponent<UpdateTextValueToCurrentSession>().GetComponent<Text>();
        dateObject.SetActive(true);
        // Index 3 is the oldest session. Loading it updates the current-session date text, which
        // shows the date with hour and minute.
        list.ScrollViewContentGO.GetComponentsInChildren<SelectionTabSession>()[3].LoadSession();
        Assert.True(RunUntil(() => dateText.text == "30.11. 2026 / 14:45"));

        SaveLoadManager.Instance.LoadLastSession();
        // LoadLastSession now passes listeners the newest session by time, not the one loaded
        // last.
        Assert.True(RunUntil(() => lastLoaded != null && lastLoaded.sessionTime.Day == 3));

        // Deleting the newest session leaves three session files, and the count in the player file
        // name drops to 003.
        newest.DeleteSession();
        Frames(3);
        Assert.Equal(3, Directory.GetFiles(Path.Combine(Players, "0001_Sessions")).Length);
        Assert.Equal("0001_003_Anna.asset", PlayerFiles()[1]);
    }

    [Fact]
    public void SettingsAreSavedAndLoadedBackWithTheLoggingSwitchesOff()
    {
        Manager manager = StartCore();
        Frames(2);
        var functions = Add<SaveLoadFunctions>("Buttons");
        // The values are saved, then changed, then loaded back, so the asserts show what loading
        // restores.
        manager.NetworkSettings.HttpTimeout = 1234;
        manager.ApplicationSettings.DarkMode = false;
        manager.ApplicationSettings.LogClientMessages = true;
        functions.SaveNetworkSettings();
        functions.SaveApplicationSettings();
        manager.NetworkSettings.HttpTimeout = 1;
        manager.ApplicationSettings.DarkMode = true;

        functions.LoadNetworkSettings();
        functions.LoadApplicationSettings();

        Assert.Equal(1234, manager.NetworkSettings.HttpTimeout);
        Assert.Equal("127.0.0.1", manager.NetworkSettings.Url);
        Assert.False(manager.ApplicationSettings.DarkMode);
        // DarkMode comes back as saved, while LogClientMessages, saved as true, loads as false,
        // and the URL reads 127.0.0.1.
        Assert.False(manager.ApplicationSettings.LogClientMessages);
    }
}
