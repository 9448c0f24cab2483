/*
 * Builds a footplate mover with two plates, each with a front and a heel child, and loads the
 * trajectory CSV from the test data folder. It checks where both plates sit for a fed cycle value
 * and how they move toward the next one. Plate adds the front before the heel, so GetChild(0) is
 * the front and GetChild(1) the heel in the Set calls.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class FootplateTests : SceneTest
{
    private static GameObject Plate(string name, Transform parent)
    {
        var plate = new GameObject(name + "Plate");
        plate.transform.SetParent(parent);
        Inactive(name + "Front", plate.transform).SetActive(true);
        Inactive(name + "Heel", plate.transform).SetActive(true);
        return plate;
    }

    [Fact]
    public void PlatesMoveAlongTheTrajectoryTheRightHalfACycleBehind()
    {
        Manager manager = StartCore();
        GameObject go = Inactive("Footplates");
        var mover = go.AddComponent<FootplateMover>();
        Set(mover, "TrajectoryData", new TextAsset(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Data", "FootplateTrajectory.csv"))));
        GameObject left = Plate("Left", go.transform), right = Plate("Right", go.transform);
        Set(mover, "LeftFootPlateFront", left.transform.GetChild(0).gameObject);
        Set(mover, "LeftFootPlateHeel", left.transform.GetChild(1).gameObject);
        Set(mover, "RightFootPlateFront", right.transform.GetChild(0).gameObject);
        Set(mover, "RightFootPlateHeel", right.transform.GetChild(1).gameObject);
        // The plates are expected at x -100 and +100 below with this multiplier and the 0.2 plate
        // distance.
        Set(mover, "PosMultiplikator", 1000f);
        mover.DistanceBetweenFootPlatesZAxis = 0.2f;
        go.SetActive(true);
        // The connection state is set directly because no device runs in this test.
        manager.ConnectionState = ConnectionState.Connected;
        Frames(1);

        // Cycle 20 with the offset of 100 is row 120 (x -125 mm, 13 degrees); the right plate is at row 300.
        Feed(manager, 20);
        Frames(2);

        Assert.Equal(new Vector3(-100, -125, 0), left.transform.localPosition);
        Assert.Equal(13f, left.transform.GetChild(1).transform.localEulerAngles.z, 3);
        Assert.Equal(13f, left.transform.GetChild(0).transform.localEulerAngles.z, 3);
        Assert.Equal(new Vector3(100, 125, 0), right.transform.localPosition);
        // Euler angles read back in the range 0 to 360, so the right heel's expected angle appears
        // as 347.
        Assert.Equal(347f, right.transform.GetChild(1).transform.localEulerAngles.z, 3);
        Assert.Equal(0f, right.transform.GetChild(0).transform.localEulerAngles.z, 3);

        // The next value (row 180, x -250 mm) is approached over the time since the last one.
        Frames(6, 0.1f);
        // After 0.6 s, feeding cycle 80 sets a new target. Two 0.1 s frames later the left plate
        // lies between the old and new y, and ten more frames reach -250 exactly.
        Feed(manager, 80);
        Frames(2, 0.1f);
        Assert.InRange(left.transform.localPosition.y, -249, -126);
        Frames(10, 0.1f);
        Assert.Equal(new Vector3(-100, -250, 0), left.transform.localPosition);
    }
}
