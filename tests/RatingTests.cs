using Xunit;

public class RatingTests
{
    private int window = 3;

    [Fact]
    public void CycleAverageIsTakenOnAWrapAndTheMovingAverageOverTheWindow()
    {
        var rating = new DeLoadRating(ref window);

        rating.Update(100, 25, 10);
        // A second sample at the same cycle position belongs to the same cycle.
        rating.Update(100, 25, 10);
        rating.Update(100, 50, 20);
        Assert.Equal(0f, rating.CycleValue);
        rating.Update(100, 0, 5);

        Assert.Equal(2 / 3f, rating.CycleValue, 5);
        Assert.Equal(0, rating.RTWeightTakeoverInPercent);
        // The window holds the last three samples: 0.75, 0.5, 1.
        Assert.Equal(0.75f, rating.MovAvgValue, 5);

        rating.Update(0, 10, 6);
        Assert.Equal(0f, rating.RTValue);
    }

    [Fact]
    public void StanceAndSwingRatingsSkipPhasesOutsideTheirRange()
    {
        var stance = new StanceWeightRating(ref window);
        stance.Update(80, 20, 104, 10);
        Assert.Equal(0.25f, stance.RTValue);
        stance.Update(80, 20, 3, 11);
        Assert.True(float.IsNaN(stance.RTValue));
        Assert.Equal(0.25f, stance.MovAvgValue);

        var swing = new SwingRating(ref window);
        swing.Update(80, 20, 2, 10);
        Assert.Equal(0.75f, swing.RTValue);
        swing.Update(80, 20, 101, 10);
        Assert.True(float.IsNaN(swing.RTValue));

        var position = new StancePositionRating(ref window);
        position.Update(new UnityEngine.Vector2(0, 50), new UnityEngine.Vector2(0, 100), 106, 10);
        Assert.Equal(0.5f, position.RTValue);
    }

    [Fact]
    public void FootRatingIsTheAverageOfTheLastTwentyFramesOfTheFootInStance()
    {
        var controller = new RGaitController { FootRatingQueueSize = 2 };
        controller.FootplateData.GaitPhaseLeftFoot = 106;
        controller.RatingSystem.LeftFootRating.stanceWeightRating.RTValue = 0.2f;
        controller.RatingSystem.DeLoadRating.MovAvgValue = 0.6f;
        controller.expectedPatientParticipation = 0.5f;
        var calculate = typeof(RGaitController).GetMethod("CalculateSimpleRatings", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);

        calculate.Invoke(controller, null);
        controller.RatingSystem.LeftFootRating.stanceWeightRating.RTValue = 1f;
        calculate.Invoke(controller, null);
        Assert.Equal(0.6f, controller.FootRating, 5);

        // Neither foot in its range: the last average is queued again.
        controller.FootplateData.GaitPhaseLeftFoot = 3;
        controller.FootplateData.GaitPhaseRightFoot = 101;
        calculate.Invoke(controller, null);
        Assert.Equal(0.8f, controller.FootRating, 5);
        Assert.Equal(0.7f, controller.TotalRating, 5);
        Assert.Equal(1f, controller.ScaledRating);
    }
}
