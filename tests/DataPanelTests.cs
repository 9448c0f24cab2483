/*
 * Builds the global settings panel with its texts, weight-display toggle group and connect button,
 * and checks it against a running device. The panel fills from the device's HTTP replies, and the
 * tare button sends its flag only while held. The weight-display toggles follow the application
 * setting both when clicked and after a settings save. A status request that failed is asked again
 * on a later update once a device answers.
 */
using System.Collections.Generic;
using System.Linq;
using RGaitDevice;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class DataPanelTests : SceneTest
{
    /// <summary>
    /// The global settings panel as the scene has it: its texts, tare buttons, the weight-display
    /// toggle group with one toggle per WeightSupportDisplay, and the connect button with its label.
    /// </summary>
    public static GlobalSettingsUI Build()
    {
        var go = new GameObject("GlobalSettings");
        // The object stays inactive while parts are added, so its components start with every
        // reference already set.
        go.SetActive(false);
        var ui = go.AddComponent<GlobalSettingsUI>();
        // Fifteen footplate load texts are added, and the test below reads the first.
        ui.FootplateLoadTexts = Enumerable.Range(0, 15).Select(i => Add<Text>("FootplateLoad" + i, go.transform)).ToArray();
        Wire(ui);
        var group = (CustomToggleGroup)Get(ui, "liftWeightDisplaySettingsToggleGroup");
        group.Toggles = new List<Toggle> { Add<Toggle>("Kilogram", group.transform), Add<Toggle>("Percent", group.transform) };
        // Each toggle is assigned to the group, so clicking one switches the other off, as the
        // test checks.
        group.Toggles.ForEach(toggle => toggle.group = group);
        // The connect button gets a Text child, which ConnectionTests reads as its label.
        Add<Text>("Label", ((Button)Get(ui, "connectBtn")).transform);
        go.SetActive(true);
        return ui;
    }

    [Fact]
    public void PanelFillsFromTheDeviceAndSendsTheTareButtons()
    {
        Device device = StartDevice();
        Manager manager = StartCore(device.HttpPort, url: "localhost");
        GlobalSettingsUI ui = Build();
        var group = (CustomToggleGroup)Get(ui, "liftWeightDisplaySettingsToggleGroup");
        group.OnValueChanged.AddListener(value => ui.LiftWeightDisplaySettingsToggleGroupHandler());

        // Waits for the revision text and for the first footplate load of 75. The kilogram display
        // then renders that load as 75 Kg.
        Assert.True(RunUntil(() => ui.Revision.text == "Revision: R-GAIT device stand-in" && ui.FootplateLoadTexts[0].text == "75"));
        Assert.Equal("SOM9651 RT App Ver.: 0.0.0-standin (0)", ui.Som9651RealTimeApplicationVersion.text);
        Assert.StartsWith("SOM Status: {", ui.SomStatusFullOutputText.text);
        Assert.Equal("75 Kg", ((Text)Get(ui, "weightOnFootplates")).text);
        Assert.Contains("\"Sync\"", ui.JsonTextField.text);
        Assert.Equal("App Version: 1.0", ui.AppVersionText.text);

        var tare = (CustomButton)Get(ui, "tareLiftBtn");
        // Pressing sets the first Tar flag to 1 and releasing sets it back to 0, both seen in the
        // device's last frame.
        tare.OnPointerDown(new UnityEngine.EventSystems.PointerEventData());
        Assert.True(RunUntil(() => device.LastClientMessage.Contains("\"Tar\":[1,0,0]")));
        tare.OnPointerUp(new UnityEngine.EventSystems.PointerEventData());
        Assert.True(RunUntil(() => device.LastClientMessage.Contains("\"Tar\":[0,0,0]")));

        Assert.True(group.Toggles[0].isOn);
        // Clicking Percent updates the setting. Setting Kilogram and saving turns the first toggle
        // back on, with group value 0.
        group.Toggles[1].OnPointerClick(new UnityEngine.EventSystems.PointerEventData());
        Assert.Equal(WeightSupportDisplay.Percent, manager.ApplicationSettings.WeightSupportDisplay);
        Assert.False(group.Toggles[0].isOn);
        manager.ApplicationSettings.WeightSupportDisplay = WeightSupportDisplay.Kilogram;
        SaveLoadManager.Instance.SaveApplicationSettings();
        Assert.True(group.Toggles[0].isOn);
        Assert.Equal(0, group.Value);
    }

    [Fact]
    public void FailedStatusRequestIsAskedAgainOnTheNextUpdate()
    {
        // No device listens on a free port, so the first status request fails and the status text
        // stays empty.
        Manager manager = StartCore(FreePort(), url: "localhost");
        GlobalSettingsUI ui = Build();
        Frames(2);
        Feed(manager, 0);
        Frames(2);
        Assert.Equal("", ui.SomStatusFullOutputText.text);

        // Pointing the HTTP port at a newly started device makes the next update ask again and
        // fill the revision.
        manager.NetworkSettings.HttpPort = StartDevice().HttpPort;
        Feed(manager, 1);
        Assert.True(RunUntil(() => ui.Revision.text == "Revision: R-GAIT device stand-in"));
    }
}
