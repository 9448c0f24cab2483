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
        go.SetActive(false);
        var ui = go.AddComponent<GlobalSettingsUI>();
        ui.FootplateLoadTexts = Enumerable.Range(0, 15).Select(i => Add<Text>("FootplateLoad" + i, go.transform)).ToArray();
        Wire(ui);
        var group = (CustomToggleGroup)Get(ui, "liftWeightDisplaySettingsToggleGroup");
        group.Toggles = new List<Toggle> { Add<Toggle>("Kilogram", group.transform), Add<Toggle>("Percent", group.transform) };
        Add<Text>("Label", ((Button)Get(ui, "connectBtn")).transform);
        go.SetActive(true);
        return ui;
    }
}
