/*
 * Checks the shared helper methods with fixed inputs and exact expected results. The helpers cover
 * number remapping, resolution and camel-case text, time-span and property-name parsing, and enum
 * descriptions. They also cover chart maxima and tick bucketing, GameObject parenting and
 * stretching, and saving and loading files. The last test covers mesh boundary extraction and
 * rotating a point around a pivot.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using UnityEngine;
using Xunit;

public class UtilityTests : SceneTest
{
    /// <summary>
    /// Cadence carries a Description attribute and Plain has none, so both branches of the
    /// description lookups are reached.
    /// </summary>
    private enum Described
    {
        [Description("STEPS/MIN")] Cadence,
        Plain
    }

    [Fact]
    public void TextAndNumberHelpersGiveTheirDocumentedResults()
    {
        StartCore();
        // 5 in 0..10 maps to 50 in 0..100. 15 lies outside the input range and is expected to give
        // 100, the top of the output range.
        Assert.Equal(50f, 5f.Remap(0, 10, 0, 100));
        Assert.Equal(100f, 15f.Remap(0, 10, 0, 100));
        Assert.Equal("1776 x 1000", UtilityScripts.ResolutionToString(1776, 1000));
        Assert.Equal(new[] { "1776", "1000" }, UtilityScripts.ResolutionFromString("1776 x 1000"));
        // A run of capitals stays together as one word, so HTMLText becomes HTML Text.
        Assert.Equal(("HTML Text", "step Count"), ("HTMLText".SplitCamelCase(), "stepCount".SplitCamelCase()));
        Assert.Equal(TimeSpan.FromMinutes(90), UtilityScripts.ParseTimeSpan("01:30:00"));
        // Text that is not a time span gives TimeSpan.Zero.
        Assert.Equal(TimeSpan.Zero, UtilityScripts.ParseTimeSpan("later"));
        var session = new Session();
        Assert.Equal("SessionTickDataList", UtilityScripts.GetPropertyName(() => session.SessionTickDataList));
        Assert.Equal("Duration", UtilityScripts.GetPropertyName(() => session.Duration));

        Assert.Equal("STEPS/MIN", Described.Cadence.GetDescription());
        // Without a Description attribute the member's name is returned.
        Assert.Equal("Plain", Described.Plain.GetTranslatedDescription());
        Assert.True(ExtensionMethods.Contains("Anna Berg", "BERG", StringComparison.OrdinalIgnoreCase));
        Assert.False(ExtensionMethods.Contains(null, "a", StringComparison.Ordinal));
    }

    [Fact]
    public void ChartMaximaUseMillisecondsAndTheFixedLimits()
    {
        var sessions = new List<Session> { new Session { Duration = TimeSpan.FromMinutes(2), DistanceWalkedM = 7 }, new Session { DistanceWalkedM = 9 } };
        // Duration is measured in milliseconds, so two minutes gives 120000. AvgWeightSupport and
        // AvgSpeedSteps give fixed limits of 100 and 80 whatever the sessions hold, and an empty
        // name gives 0.
        Assert.Equal(120000f, UtilityScripts.GetMaxValueFromPropertyNameAndCollection(nameof(Session.Duration), sessions));
        Assert.Equal(9f, UtilityScripts.GetMaxValueFromPropertyNameAndCollection(nameof(Session.DistanceWalkedM), sessions));
        Assert.Equal(100f, UtilityScripts.GetMaxValueFromPropertyNameAndCollection(nameof(Session.AvgWeightSupport), sessions));
        Assert.Equal(80f, UtilityScripts.GetMaxValueFromPropertyNameAndCollection(nameof(Session.AvgSpeedSteps), sessions));
        Assert.Equal(0f, UtilityScripts.GetMaxValueFromPropertyNameAndCollection("", sessions));
        // An enum value outside the defined options gives three empty strings.
        Assert.Equal(("", "", ""), CompareEnumsMatcher.GetMatchedValuesToCompareAllSessionsOpt((CompareAllSessionsOptions)99).ToValueTuple());

        var ticks = new Session();
        ticks.SessionTickDataList.AddRange(Enumerable.Range(0, 300).Select(i => new Session.SessionTickData { NumberOfSteps = i, SpeedSteps = i % 2 }));
        // Squeezing 300 ticks into at most 100 bars gives 75 bars of 4 ticks each. The first bar
        // covers ticks 0 to 3, whose speeds 0, 1, 0, 1 average 0.5, and its step count is 3.
        List<Session.SessionTickData> bars = UtilityScripts.GetSessionTickDataForOneSessionChartFormat(ticks, 100);
        Assert.Equal(75, bars.Count);
        Assert.Equal((3f, 0.5f), (bars[0].NumberOfSteps, bars[0].SpeedSteps));
        // When the limit is not below the tick count, the original list itself comes back.
        Assert.Same(ticks.SessionTickDataList, UtilityScripts.GetSessionTickDataForOneSessionChartFormat(ticks, 300));
    }

    [Fact]
    public void ObjectHelpersParentStretchSaveAndLoad()
    {
        StartCore();
        var parent = new GameObject("Parent");
        parent.GetComponent<RectTransform>().sizeDelta = new Vector2(800, 600);
        GameObject prefab = Prefab("Row");
        prefab.transform.localPosition = new Vector3(1, 2, 3);
        prefab.transform.localScale = new Vector3(2, 2, 2);

        GameObject first = UtilityScripts.InstantiateAndParentNewGO(parent, prefab);
        GameObject second = UtilityScripts.InstantiateAndParentNewGO(parent, prefab);
        Assert.Same(parent.transform, first.transform.parent);
        // The copy keeps the prefab's local x and y, but its z is set to 0 and its scale to one.
        Assert.Equal((new Vector3(1, 2, 0), Vector3.one), (first.transform.localPosition, first.transform.localScale));
        // The first instance is expected at child index 1, so disabling index 1 hides it.
        UtilityScripts.DisableGOChildInHierarchyAtIndex(parent, 1);
        Assert.False(first.activeSelf);
        Assert.Same(first.transform, parent.transform.GetChild(1));

        RectTransform rect = GenericUtilities.GetRectTransFromGObject(new GameObject("Canvas"));
        GenericUtilities.SetAndStretchToParentSize(rect, parent.GetComponent<RectTransform>());
        Assert.Equal(new Vector2(800, 600), rect.rect.size);

        // Save writes under the SaveData folder of the data path, which must exist first. Loading
        // a name never saved gives null.
        System.IO.Directory.CreateDirectory(System.IO.Path.Combine(DataPath, "SaveData"));
        Assert.True(GenericUtilities.Save("Probe", new NetworkSettings { HttpPort = 9000 }));
        Assert.Equal(9000, GenericUtilities.Load<NetworkSettings>("Probe").HttpPort);
        Assert.Null(GenericUtilities.Load<NetworkSettings>("Missing"));
    }

    [Fact]
    public void MeshBoundaryIsFoundAndChainedAndPointsRotateAroundAPivot()
    {
        // The point lies 1 unit right of the pivot. Turning 90 degrees about z puts it 1 unit
        // above the pivot, at (1, 2, 0).
        Vector3 rotated = UtilityScripts.RotatePointAroundPivot(new Vector3(2, 1, 0), new Vector3(1, 1, 0), new Vector3(0, 0, 90));
        Assert.Equal(new Vector3(1, 2, 0), rotated);

        // A square of two triangles: the shared diagonal is not on the boundary.
        var mesh = new Mesh { vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0) }, triangles = new[] { 0, 1, 2, 0, 2, 3 } };
        List<UtilityScripts.MeshEdge> edges = UtilityScripts.GetMeshEdges(mesh);
        // Each triangle yields three edges. triangleIndex holds the triangle's offset into the
        // triangles array, which is 3 for the second triangle.
        Assert.Equal(6, edges.Count);
        Assert.Equal(3, edges[3].triangleIndex);
        List<UtilityScripts.MeshEdge> boundary = edges.FindMeshBoundary();
        Assert.Equal(4, boundary.Count);
        // The boundary is reversed before sorting, so the chaining must not depend on input order.
        // Each sorted edge ends where the next one begins.
        List<UtilityScripts.MeshEdge> chain = boundary.AsEnumerable().Reverse().ToList().SortMeshEdges();
        for (int i = 0; i < chain.Count - 1; i++)
            Assert.Equal(chain[i].v2, chain[i + 1].v1);
    }
}
