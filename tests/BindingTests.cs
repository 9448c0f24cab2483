/*
 * Tests that ConnectData ties UI controls to fields of the patient, network and application
 * settings, and that key codes of controls under tagged menus are gathered and exported. Bound
 * builds one control per setting. The first test reads each control's shown value, edits the
 * controls and checks the manager's fields, then reloads data to see the controls refresh. The
 * second builds a canvas with one tagged menu and one untagged object, builds the map from it and
 * the tab prefabs, and reads the exported file.
 */
using System;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Settings;
using UnityEngine.UI;
using Xunit;

public class BindingTests : SceneTest
{
    internal enum Group { Patient, Network, Application }

    /// <summary>
    /// All fields are set before go.SetActive(true); in this scene AddComponent on an object not
    /// active in the hierarchy runs no lifecycle calls, so ConnectData first acts with its group
    /// and option complete. Only the chosen group is marked editable and turned on, and option must
    /// name a field of that group, as the nameof arguments below do. The object is named after
    /// option too.
    /// </summary>
    internal static T Bound<T>(Group group, string option, bool write = true, Transform parent = null, string keyCode = "") where T : Component
    {
        GameObject go = Inactive(option, parent);
        T control = go.AddComponent<T>();
        ConnectData data = go.AddComponent<ConnectData>();
        data.Write = write;
        data.KeyCodeID = keyCode;
        if (group == Group.Patient)
        {
            data.PatientSettings.editable = data.PatientSettings.turnedOn = true;
            data.PatientSettings.option = option;
        }
        else if (group == Group.Network)
        {
            data.NetworkSettings.editable = data.NetworkSettings.turnedOn = true;
            data.NetworkSettings.option = option;
        }
        else
        {
            data.ApplicationSettings.editable = data.ApplicationSettings.turnedOn = true;
            data.ApplicationSettings.option = option;
        }
        go.SetActive(true);
        return control;
    }

    [Fact]
    public void ControlsShowTheBoundFieldAndWriteEditsBack()
    {
        Manager manager = StartCore();
        Frames(2);

        Text url = Bound<Text>(Group.Network, nameof(NetworkSettings.Url));
        InputField weight = Bound<InputField>(Group.Patient, nameof(Player.weight));
        TMP_InputField port = Bound<TMP_InputField>(Group.Network, nameof(NetworkSettings.HttpPort));
        Slider speed = Bound<Slider>(Group.Patient, nameof(Player.drv1Speed));
        Toggle fps = Bound<Toggle>(Group.Application, nameof(ApplicationSettings.ShowFPS));
        Dropdown side = Bound<Dropdown>(Group.Patient, nameof(Player.affectedSide));
        TMP_Dropdown display = Bound<TMP_Dropdown>(Group.Application, nameof(ApplicationSettings.WeightSupportDisplay));
        Dropdown portMenu = Bound<Dropdown>(Group.Network, nameof(NetworkSettings.HttpPort));

        // Before any edit each control shows the manager's current value. A dropdown bound to an
        // enum lists the enum's names and uses the value as the index, so Both gives index 2.
        Assert.Equal("127.0.0.1", url.text);
        Assert.Equal("0", weight.text);
        Assert.Equal("1", port.text);
        Assert.Equal(30, speed.value);
        Assert.False(fps.isOn);
        Assert.Equal(new[] { "Left", "Right", "Both" }, side.options.Select(o => o.text));
        Assert.Equal((int)AffectedSide.Both, side.value);
        Assert.Equal(new[] { "Kilogram", "Percent" }, display.options.Select(o => o.text));
        // A setting that is no enum is listed as its value.
        Assert.Equal("1", portMenu.options.Single().text);

        // Each edit reaches the manager at once, with no frame run, and text is parsed into the
        // field's type, as "8081" becomes the int 8081.
        weight.text = "72";
        port.text = "8081";
        speed.value = 45;
        fps.isOn = true;
        side.value = (int)AffectedSide.Left;
        display.value = (int)WeightSupportDisplay.Percent;

        Assert.Equal(72, manager.TempPlayer.weight);
        Assert.Equal(8081, manager.NetworkSettings.HttpPort);
        Assert.Equal(45, manager.TempPlayer.drv1Speed);
        Assert.True(manager.ApplicationSettings.ShowFPS);
        Assert.Equal(AffectedSide.Left, manager.TempPlayer.affectedSide);
        Assert.Equal(WeightSupportDisplay.Percent, manager.ApplicationSettings.WeightSupportDisplay);

        // DiscardPlayerChanges refreshes the bound text at once, back to the saved weight 0. After
        // LoadApplicationSettings one frame passes before the text shows the 80 set on TempPlayer.
        manager.TempPlayer.weight = 80;
        SaveLoadManager.Instance.DiscardPlayerChanges();
        Assert.Equal("0", weight.text);
        manager.TempPlayer.weight = 80;
        SaveLoadManager.Instance.LoadApplicationSettings();
        Frames(1);
        Assert.Equal("80", weight.text);

        // A locale change must not add to the enum options, so the list stays at three.
        LocalizationSettings.SelectedLocale = new Locale();
        Assert.Equal(3, side.options.Count);
    }

    [Fact]
    public void KeyCodeMapCollectsTheControlsOfTheMenusAndTheDynamicTabsAndIsExported()
    {
        Application.isPlaying = false;
        Environment.SetEnvironmentVariable("UNITY_DATA_PATH", null);
        // Only controls under the menu tagged GameMenu are mapped, so "Hidden" under the untagged
        // object is left out. The button tagged IgnoreMappedKey and the read-only name text are
        // left out as well, though the text has a key code.
        var canvas = new GameObject("Canvas");
        var menu = new GameObject("Settings") { tag = "GameMenu" };
        menu.transform.SetParent(canvas.transform);
        Bound<Slider>(Group.Patient, nameof(Player.drv1Speed), parent: menu.transform, keyCode: "Speed");
        Bound<Text>(Group.Patient, nameof(Player.name), write: false, parent: menu.transform, keyCode: "Name");
        Add<TintedButton>("Start", menu.transform).KeyCodeID = "Start";
        Add<AnimatedButton>("Ignored", menu.transform).tag = "IgnoreMappedKey";
        var other = new GameObject("NotAMenu");
        other.transform.SetParent(canvas.transform);
        Add<TintedButton>("Hidden", other.transform).KeyCodeID = "Hidden";
        GetAllKeyCodesFromCanvas map = PatientTests.KeyCodeMap(PatientTests.PlayerTabPrefab(), PatientTests.SessionTabPrefab(), PatientTests.ChartBarPrefab());
        map.KeyBindCanvas = canvas;

        map.UpdateMap();
        map.ExportToFile();

        Assert.Equal(new[] { "SessionTab", "PlayerTab", "ChartBar", "Settings" }, map.KeyCodeMap.Select(m => m.GameMenuObj.name));
        Assert.Equal(new[] { "LoadPlayer", "DeletePlayer" }, map.KeyCodeMap[1].KeyCodes.Select(k => k.Input_KeyCode));
        Assert.Equal(new[] { "Speed", "Start" }, map.KeyCodeMap[3].KeyCodes.Select(k => k.Input_KeyCode));
        // The export holds one entry per mapped control, seven here: two for PlayerTab, two for
        // Settings, and three for SessionTab and ChartBar together. Entry 5 is the first Settings
        // control. Its MenuItem is drv1Speed, which is both the slider's option and its object
        // name.
        var exported = JArray.Parse(File.ReadAllText(Path.Combine(DataPath, "Assets", "_Project", "KeyCodeMap", "KeyCodes.txt")));
        Assert.Equal(7, exported.Count);
        Assert.Equal("{\"Menu\":\"Settings\",\"MenuItem\":\"drv1Speed\",\"KeyCodeID\":\"Speed\"}", exported[5].ToString(Newtonsoft.Json.Formatting.None));
    }
}
