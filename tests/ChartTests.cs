/*
 * Tests the bar charts of a patient's sessions and the label that names the chosen chart option.
 * Chart builds an inactive chart with a scroll view, a 400 by 300 bar parent and an axis parent,
 * lets the test set the chart's fields, then activates it and runs four frames so it draws.
 * WithSessions saves a patient and three sessions for the charts to read. Texts collects the shown
 * bar and axis texts, so bars whose objects are inactive drop out.
 */
using System;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChartTests : SceneTest
{
    private static GameObject YPrefab()
    {
        GameObject prefab = Prefab("AxisLabel");
        prefab.AddComponent<YChartValues>().YValue = Add<Text>("YValue", prefab.transform);
        return prefab;
    }

    private static GameObject OneSessionBarPrefab()
    {
        GameObject prefab = Prefab("TickBar");
        prefab.AddComponent<CustomButton>();
        var bar = prefab.AddComponent<XChartBarOneSession>();
        bar.CorrectAmount = Add<Text>("CorrectAmount", prefab.transform);
        bar.XValue = Add<Text>("XValue", prefab.transform);
        return prefab;
    }

    /// <summary>
    /// The chart types share field names but no common type, so one helper sets them through
    /// dynamic. The 300 height given to the bar parent is the height the tallest bar reaches below.
    /// </summary>
    private static GameObject Chart<T>(GameObject bar, Action<T> setUp) where T : MonoBehaviour
    {
        GameObject go = Inactive("Chart");
        Add<ScrollRect>("Scroll", go.transform);
        T chart = go.AddComponent<T>();
        dynamic fields = chart;
        fields.XPrefabParentObject = new GameObject("Bars");
        fields.XPrefabParentObject.transform.SetParent(go.transform);
        fields.XPrefabParentObject.GetComponent<RectTransform>().sizeDelta = new Vector2(400, 300);
        fields.YPrefabParentObject = new GameObject("Axis");
        fields.YPrefabParentObject.transform.SetParent(go.transform);
        fields.XPrefabToPopulate = bar;
        fields.YPrefabToPopulate = YPrefab();
        setUp(chart);
        go.SetActive(true);
        Frames(4);
        return go;
    }

    /// <summary>
    /// Inactive texts are read too. A text is kept only if its name matches, its own parent object
    /// is set active, and its grandparent is the container named parent, Bars or Axis.
    /// </summary>
    private static string[] Texts(GameObject chart, string parent, string name) =>
        chart.transform.GetComponentsInChildren<Text>(true).Where(t => t.name == name && t.transform.parent.gameObject.activeSelf && t.transform.parent.parent.name == parent).Select(t => t.text).ToArray();

    private Manager WithSessions()
    {
        Manager manager = StartCore();
        Frames(2);
        PatientTests.KeyCodeMap(PatientTests.PlayerTabPrefab(), PatientTests.SessionTabPrefab(), PatientTests.ChartBarPrefab());
        SaveLoadManager.Instance.CreateNewPlayer();
        manager.TempPlayer.name = "Anna";
        SaveLoadManager.Instance.SavePlayer();
        Frames(2);
        // Three sessions are saved out of date order. The charts show them oldest first as 30
        // November, 1 December and 3 December, with durations 30:30, 01:30 and 10:30 and distances
        // 3, 1.5 and 0.5.
        SaveSessions(manager, (new DateTime(2026, 12, 1, 10, 30, 0), 1, 1.5f), (new DateTime(2026, 11, 30, 14, 45, 0), 30, 3f), (new DateTime(2026, 12, 3, 8, 5, 0), 10, 0.5f));
        return manager;
    }

    /// <summary>
    /// ConnectData binds the TMP dropdown to the patient's compareAllSessionsOpt, and
    /// GetTextFromDropDownOnChange reads that dropdown. The Text returned is the one on the label
    /// object.
    /// </summary>
    private static (TMP_Dropdown, Text) OptionDropdownAndLabel()
    {
        GameObject labelObject = Inactive("OptionLabel");
        var label = labelObject.AddComponent<GetTextFromDropDownOnChange>();
        label.DropDown = Inactive("Option").AddComponent<TMP_Dropdown>();
        label.IsCompareAllSessionOptions = true;
        ConnectData option = label.DropDown.gameObject.AddComponent<ConnectData>();
        option.PatientSettings.editable = option.PatientSettings.turnedOn = true;
        option.PatientSettings.option = nameof(Player.compareAllSessionsOpt);
        label.DropDown.gameObject.SetActive(true);
        labelObject.SetActive(true);
        return (label.DropDown, labelObject.GetComponent<Text>());
    }

    [Fact]
    public void OptionLabelShowsEachChosenOptionAndTheLoadedPatientsWithoutCharts()
    {
        Manager manager = StartCore();
        (TMP_Dropdown dropdown, Text label) = OptionDropdownAndLabel();

        dropdown.value = (int)CompareAllSessionsOptions.AvgSpeedSteps;
        Assert.Equal("AvgSpeedSteps", label.text);

        // The dropdown is hidden and no chart exists, yet reloading the patient still sets the
        // label, back to Duration.
        dropdown.gameObject.SetActive(false);
        SaveLoadManager.Instance.DiscardPlayerChanges();
        Assert.Equal("Duration", label.text);
    }

    [Fact]
    public void CompareAllSessionsChartsTheChosenValueAndRedrawsOnAnotherOption()
    {
        Manager manager = WithSessions();
        GameObject chart = Chart<PopulateCharts>(PatientTests.ChartBarPrefab(), c => c.TabType = PopulateCharts.tabType.CompareAllSessions);
        (TMP_Dropdown dropdown, Text label) = OptionDropdownAndLabel();

        // Heights scale to the longest session. 30:30 is 1830 seconds and fills the 300 height,
        // and 01:30 is 90 seconds and gets 300 * 90 / 1830, about 14.75. The axis splits the top
        // value into five steps of 366 seconds (06:06), so it reads 30:30 down to 06:06.
        Assert.Equal(new[] { "30.11-14:45", "01.12-10:30", "03.12-08:05" }, Texts(chart, "Bars", "XValue"));
        Assert.Equal(new[] { "30:30", "01:30", "10:30" }, Texts(chart, "Bars", "CorrectAmount"));
        float[] heights = chart.GetComponentsInChildren<XChartBarAllSessions>().Select(b => b.GetComponent<RectTransform>().sizeDelta.y).ToArray();
        Assert.Equal(300f, heights[0], 3);
        Assert.Equal(300f * 90 / 1830, heights[1], 3);
        Assert.Equal(new[] { "30:30 min", "24:24 min", "18:18 min", "12:12 min", "06:06 min" }, Texts(chart, "Axis", "YValue"));
        Assert.Equal(1, chart.GetComponentInChildren<ScrollRect>().horizontalNormalizedPosition);
        Assert.Equal(Enum.GetNames(typeof(CompareAllSessionsOptions)), dropdown.options.Select(o => o.text));

        // The chosen option is saved on the current player, and after some frames the bars redraw
        // as distances with the axis in metres.
        dropdown.value = (int)CompareAllSessionsOptions.DistanceWalkedM;
        Frames(4);

        Assert.Equal(CompareAllSessionsOptions.DistanceWalkedM, manager.CurrentPlayer.compareAllSessionsOpt);
        Assert.Equal("DistanceWalkedM", label.text);
        Assert.Equal(new[] { "3.0", "1.5", "0.5" }, Texts(chart, "Bars", "CorrectAmount"));
        Assert.Equal("3 m", Texts(chart, "Axis", "YValue")[0]);

        chart.GetComponentsInChildren<XChartBarAllSessions>()[2].LoadSession();
        Assert.True(RunUntil(() => manager.CurrentSession.sessionTime == new DateTime(2026, 12, 3, 8, 5, 0)));
    }

    [Fact]
    public void LastSessionsChartShowsTheNewestSessionsFirst()
    {
        WithSessions();

        GameObject chart = Chart<PopulateAllSessionsChart>(PatientTests.ChartBarPrefab(), c => c.nmbrOfLastSessions = 2);

        // With two bars only the two newest sessions are charted, newest first. The axis top
        // follows the largest shown value, 10:30, not the 30:30 of the session left out.
        Assert.Equal(new[] { "03.12-08:05", "01.12-10:30" }, Texts(chart, "Bars", "XValue"));
        Assert.Equal(new[] { "10:30", "01:30" }, Texts(chart, "Bars", "CorrectAmount"));
        Assert.Equal("10:30 min", Texts(chart, "Axis", "YValue")[0]);

        // A chart hidden while it redraws draws again when shown.
        chart.GetComponent<PopulateAllSessionsChart>().nmbrOfLastSessions = 3;
        chart.GetComponent<PopulateAllSessionsChart>().UpdateValues();
        chart.SetActive(false);
        Frames(1);
        chart.SetActive(true);
        Frames(4);
        Assert.Equal(3, Texts(chart, "Bars", "XValue").Length);
    }

    [Fact]
    public void OneSessionChartHalvesTheTicksKeepingTheirTotalsAndLeavesTheLiveTicksAlone()
    {
        Manager manager = StartCore();
        Frames(2);
        var start = new DateTime(2026, 12, 1, 10, 0, 0);
        // Five ticks 20 seconds apart, with distances 1 to 5 and weight support 0, 10, 20, 30 and
        // 40.
        for (int i = 0; i < 5; i++)
            manager.TempSession.SessionTickDataList.Add(new Session.SessionTickData { TimeOfRecord = start.AddSeconds(20 * i), TrackDistance = i + 1, WeightSupport = 10 * i });
        manager.CurrentSession = new Session(manager.TempSession) { sessionTime = start };
        GameObject chart = Chart<PopulateCharts>(OneSessionBarPrefab(), c =>
        {
            c.TabType = PopulateCharts.tabType.CompareOneSession;
            c.maxNumberOfBars = 2;
        });

        chart.GetComponent<PopulateCharts>().UpdateValues();
        Assert.True(RunUntil(() => Texts(chart, "Bars", "CorrectAmount").Length == 2));

        // With at most two bars the five ticks end as two bars reading 2.0 and 4.0. Heights scale
        // to the larger value, so 4.0 gets the full 300 and 2.0 gets half, 150.
        Assert.Equal(new[] { "2.0", "4.0" }, Texts(chart, "Bars", "CorrectAmount"));
        float[] heights = chart.GetComponentsInChildren<XChartBarOneSession>().Select(b => b.GetComponent<RectTransform>().sizeDelta.y).ToArray();
        Assert.Equal(new[] { 150f, 300f }, heights);
        XChartBarOneSession bar = chart.GetComponentsInChildren<XChartBarOneSession>()[0];
        // A bar's value text is hidden one frame after drawing and shown one frame after a pointer
        // down on the bar's button.
        Frames(1);
        Assert.False(bar.CorrectAmount.gameObject.activeSelf);
        bar.GetComponent<CustomButton>().OnPointerDown(new UnityEngine.EventSystems.PointerEventData());
        Frames(1);
        Assert.True(bar.CorrectAmount.gameObject.activeSelf);

        // The first two ticks become one, with the first's time, a distance of 2 (the second
        // tick's value) and weight support 5, the mean of 0 and 10.
        var halved = UtilityScripts.ResizeToHalf(manager.TempSession.SessionTickDataList);
        Assert.Equal((2f, 5f, start), (halved[0].TrackDistance, halved[0].WeightSupport, halved[0].TimeOfRecord));

        // A chart of no more bars than ticks reads the session's own tick list; a data load must not
        // empty it.
        var wide = Chart<PopulateCharts>(OneSessionBarPrefab(), c => c.TabType = PopulateCharts.tabType.CompareOneSession);
        wide.GetComponent<PopulateCharts>().UpdateValues();
        Assert.True(RunUntil(() => wide.GetComponentsInChildren<XChartBarOneSession>().Length == 5));
        SaveLoadManager.Instance.LoadNetworkSettings();
        // The condition never holds, so this only runs the scene until the 0.2 limit, giving the
        // network settings load time to finish.
        RunUntil(() => false, 0.2);
        Assert.Equal(5, manager.TempSession.SessionTickDataList.Count);
        Assert.Equal(5, wide.GetComponentsInChildren<XChartBarOneSession>().Length);

        // A measure that is 0 in every tick gives bars of height 0.
        manager.TempPlayer.SessionDetailsOpt = SessionDetailOptions.NumberOfSteps;
        wide.GetComponent<PopulateCharts>().UpdateValues();
        Assert.True(RunUntil(() => wide.GetComponentsInChildren<XChartBarOneSession>().Count(b => b.GetComponent<RectTransform>().sizeDelta.y == 0) == 5));

        // A session saved after the one charted, with more ticks, is charted in turn, one time label
        // a minute.
        Frames(3);
        // Eight ticks 20 seconds apart get a time label only on whole minutes: at ticks 0, 3 and 6
        // (0, 60 and 120 seconds), with the rest left empty.
        manager.CurrentSession = new Session { sessionTime = start.AddMinutes(5), SessionTickDataList = Enumerable.Range(0, 8).Select(i => new Session.SessionTickData { TimeOfRecord = start.AddSeconds(20 * i) }).ToList() };
        wide.GetComponent<PopulateCharts>().UpdateValues();
        Assert.True(RunUntil(() => wide.GetComponentsInChildren<XChartBarOneSession>().Length == 8));
        Assert.Equal(new[] { "00:00", "", "", "01:00", "", "", "02:00", "" }, Texts(wide, "Bars", "XValue"));
    }
}
