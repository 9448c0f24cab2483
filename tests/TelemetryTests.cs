using Newtonsoft.Json;
using Xunit;

public class TelemetryTests : SceneTest
{
    /// <summary>
    /// One status frame in the device's JSON shape. Sens carries the body weight (75) and the
    /// lifted part (25) that the rating comment below relies on, and the right footplate stays all
    /// zero.
    /// </summary>
    private const string Frame = "{\"Ti\":\"12/13/26 10:00:00.000\",\"Sys\":[24.0,448,0],\"Mov\":32896," +
        "\"Sp\":[450,460,30,25,0,12,0,20],\"Sp2\":[450,460,30,25,0,12,0,20],\"Cd\":[30,30],\"Tr\":[\"00:42\",12.5,30]," +
        "\"Sens\":[225.0,-225.0,0,0,450,460,0,0,75.0,25.0,50,10,10,10,10,5,5,0,0,0,0,0,0,0]," +
        "\"LFP\":[6.25,6.25,6.25,6.25,6.25,6.25,6.25,6.25,0],\"RFP\":[0,0,0,0,0,0,0,0,0]," +
        "\"FP\":[0,50,50,225,100,50,103,-225,-100,0,3],\"Sync\":[90.4,4000,90]}";

    [Fact]
    public void StatusFrameIsDecodedAndRated()
    {
        Manager manager = StartCore();
        RGaitController controller = manager.rgController;

        // The controller gets the parsed frame and the raw string it came from.
        controller.UpdateController(JsonConvert.DeserializeObject<JsonDataPerPedes>(Frame), Frame);

        Assert.Equal(448, controller.SystemPP.statusCode);
        Assert.True(controller.SystemPP.ClientAuthentication && controller.SystemPP.ClientConnected && controller.SystemPP.UserSocketPolling);
        Assert.False(controller.SystemPP.EmergencyStop);
        Assert.True(controller.MoveStatus.MovementActive && controller.MoveStatus.Drv1En);
        Assert.False(controller.MoveStatus.Drv3En);
        Assert.Equal(460, controller.UserSetPoints.StepLengthRight);
        Assert.Equal(30, controller.Cadence.CurrentSpeed);
        Assert.Equal(("00:42", 12.5f, 30), (controller.TrackingData.TrackTime, controller.TrackingData.TrackDistance, controller.TrackingData.NumberOfSteps));
        Assert.Equal(25f, controller.Sensors.WeightSupport);
        Assert.Equal(new[] { 50f, 10, 10, 10, 10, 5, 5 }, controller.Sensors.LeftFootplateLoads);
        Assert.Equal(103, controller.FootplateData.GaitPhaseLeftFoot);
        Assert.Equal(new[] { 50f, 0, 50 }, controller.FootplateData.Loads);
        Assert.Equal(90, controller.Sync.cycleValue);
        Assert.Equal(6.25f, controller.LFP.Loads[0]);

        // 25 kg of 75 kg carried by the lift: two thirds on the plates; the left foot bears all of it.
        Assert.Equal(2 / 3f, controller.RatingSystem.DeLoadRating.RTValue, 4);
        Assert.Equal(1f, controller.RatingSystem.LeftFootRating.stanceWeightRating.RTValue);
        // With no load on the right foot its rating is NaN, not 0. The total of 5/6 is the mean of
        // 2/3 and 1 only, so the NaN side is left out.
        Assert.True(float.IsNaN(controller.RatingSystem.RightFootRating.stanceWeightRating.RTValue));
        Assert.Equal(5 / 6f, controller.TotalRating, 4);
        // Rt carries ratings as percentages: 2/3 becomes 66.667 and 1 becomes 100.
        Assert.Equal(66.667f, manager.clientMessage.Lnk.Rt[0], 2);
        Assert.Equal(100f, manager.clientMessage.Lnk.Rt[1]);
    }
}
