using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class TherapyTests : SceneTest
{
    /// <summary>
    /// The flag is set before activation so the summary starts out listening for temp session
    /// updates.
    /// </summary>
    private static TherapySummaryScript Summary()
    {
        GameObject go = Inactive("TherapySummary");
        var summary = Wire(go.AddComponent<TherapySummaryScript>());
        summary.UpdateOnTempSessionUpdate = true;
        go.SetActive(true);
        return summary;
    }

    [Fact]
    public void SessionRunsPausesAndFinishesWithOneTickPerGaitCycle()
    {
        Manager manager = StartCore();
        TherapySummaryScript summary = Summary();
        manager.ConnectionState = ConnectionState.Connected;
        manager.CurrentPlayer.TherapyGameType = GameTypes.Game1;
        // Without TherapySessionReady, StartMovement leaves the state at NoSession (see the next
        // test).
        manager.TherapySessionReady();
        manager.TimerState = TimerState.Running;

        manager.StartMovement();
        Assert.Equal(TherapySessionState.Ongoing, manager.TherapySessionState);
        Assert.True(manager.clientMessage.GetDrv1On());
        // Two drops in cycle value, 300 to 10 and 200 to 5, close two cycles. The second tick
        // stores 3 steps, the value fed on the frame before its drop.
        int[] cycles = { 100, 300, 10, 200, 5, 180 };
        for (int i = 0; i < cycles.Length; i++)
        {
            Feed(manager, cycles[i], steps: i, distance: i * 0.45f);
            Frames(1);
        }
        Assert.Equal(2, manager.TempSession.SessionTickDataList.Count);
        // Each tick holds the running totals when its cycle ended.
        Assert.Equal(3, manager.TempSession.SessionTickDataList[1].NumberOfSteps);

        manager.StopMovement();
        Assert.Equal(TherapySessionState.Paused, manager.TherapySessionState);
        Assert.Equal((int)TherapySessionState.Paused, manager.clientMessage.Lnk.Thst);
        Assert.Equal((int)GameTypes.Game1, manager.clientMessage.Lnk.Lvl);
        // Totals come from the last frame fed: 5 steps and 5 × 0.45 = 2.25 m, shown in the summary
        // as 2.3 m.
        Assert.Equal(5, manager.clientMessage.Lnk.Ts[1]);
        Assert.Equal(2.25f, manager.clientMessage.Lnk.Ts[0], 3);
        Assert.Equal("00:00", manager.clientMessage.Lnk.Tt);
        Assert.False(summary.NoDataPanel.activeSelf);
        Assert.Equal("2.3 m \n5 Steps", summary.Distance.text);
        Assert.Equal("67 %", summary.AvgWeightSupport.text);

        manager.StartMovement();
        Assert.Equal(TherapySessionState.Ongoing, manager.TherapySessionState);
        // A finished timer ends the session and turns drive 1 off.
        manager.TimerState = TimerState.Finished;
        Assert.False(manager.clientMessage.GetDrv1On());
        Assert.Equal(TherapySessionState.Finished, manager.TherapySessionState);
        Assert.Equal((int)TherapySessionState.Finished, manager.clientMessage.Lnk.Thst);
    }

    [Fact]
    public void SessionWithoutTicksShowsTheNoDataPanelAndNoSessionIgnoresMovement()
    {
        Manager manager = StartCore();
        TherapySummaryScript summary = Summary();
        manager.TimerState = TimerState.Running;

        manager.StartMovement();
        Assert.Equal(TherapySessionState.NoSession, manager.TherapySessionState);

        manager.TherapySessionReady();
        manager.StartMovement();
        manager.StopMovement();
        Assert.Equal(TherapySessionState.Paused, manager.TherapySessionState);
        // A pause with no ticks recorded shows the no-data panel.
        Assert.True(summary.NoDataPanel.activeSelf);

        // A hidden summary takes no session until it is shown again.
        summary.NoDataPanel.SetActive(false);
        summary.gameObject.SetActive(false);
        manager.TempSessionCalculated.Invoke(null);
        Assert.False(summary.NoDataPanel.activeSelf);
        summary.gameObject.SetActive(true);
        manager.TempSessionCalculated.Invoke(null);
        Assert.True(summary.NoDataPanel.activeSelf);
    }

    [Fact]
    public void DeviceStoppingDriveOneStopsTheMovement()
    {
        Manager manager = StartCore();
        manager.TherapySessionReady();
        manager.TimerState = TimerState.Running;
        manager.StartMovement();

        // A frame reporting drive 1 off while the app holds it on stops the movement and pauses
        // the session.
        Feed(manager, 10, drive1: true);
        Feed(manager, 20, drive1: false);
        Frames(1);

        Assert.False(manager.clientMessage.GetDrv1On());
        Assert.Equal(TherapySessionState.Paused, manager.TherapySessionState);
    }

    [Fact]
    public void TrackingCountsOnlyWhileConnectedWithDriveOnAndSurvivesACounterReset()
    {
        Manager manager = StartCore();
        // Before the connection exists and drive 1 is on, nothing is counted.
        Feed(manager, 0, steps: 10, distance: 5);
        Frames(2);
        TrackingParameters tracking = manager.TrackingParameters;
        Assert.Equal(0, tracking.TherapySteps);

        manager.ConnectionState = ConnectionState.Connected;
        manager.clientMessage.SetDrv1On(true);
        Frames(1);
        Feed(manager, 0, steps: 14, distance: 7);
        Frames(1);
        // Distance that grows between two steps counts too.
        Feed(manager, 0, steps: 14, distance: 7.5f);
        Frames(1);
        // The device counter restarted: its new value counts as walked since.
        Feed(manager, 0, steps: 2, distance: 1);
        Frames(1);
        // Steps: 10 to 14 adds 4, then the restart to 2 adds 2, giving 6. Distance: 2 + 0.5 + 1 =
        // 3.5. Duration counts the four frames since the drive was switched on.
        Assert.Equal(6, tracking.TherapySteps);
        Assert.Equal(3.5f, tracking.TherapyDistance, 3);
        Assert.Equal(4 / 60f, (float)tracking.TherapyDuration.TotalSeconds, 3);
        // Tr sends the step count as a string.
        Assert.Equal("6", manager.clientMessage.Lnk.Tr[1]);

        // The reset zeroes the counters but keeps drive 1 on. Once the reset period has run, the
        // message carries Tr as [0].
        manager.ResetTrackingForOneSecond();
        Frames(1);
        Assert.Equal(0, tracking.TherapySteps);
        Assert.True(manager.clientMessage.GetDrv1On());
        Frames(70);
        Assert.Contains("\"Tr\":[0]", manager.ClientMessageString);
    }

    [Fact]
    public void InteractiveSpeedIsSliderTimesScaledRatingWithinLimits()
    {
        Manager manager = StartCore();

        manager.SetDrv1Mode((int)Drv1MoveMode.Interactive);
        manager.SetDrive1Speed(50f);
        // Manual speed passes the slider value through. In interactive mode it is scaled by the
        // rating and clamped.
        Assert.Equal(20, manager.clientMessage.GetDrv1Speed());
        // A third of 75 kg lifted, the left foot bearing it all: scaled rating 5/6.
        Feed(manager, 10);
        Frames(1);
        // 50 × 5/6 = 41.7, sent as 41.
        Assert.Equal(41, manager.clientMessage.GetDrv1Speed());
        manager.SetDrive1Speed(100f);
        Feed(manager, 20);
        Frames(1);
        // 100 × 5/6 = 83.3 is capped at 80.
        Assert.Equal(80, manager.clientMessage.GetDrv1Speed());
        manager.SetDrive1Speed(2f);
        Feed(manager, 30);
        Frames(1);
        // 2 × 5/6 = 1.7 is raised to the floor of 3.
        Assert.Equal(3, manager.clientMessage.GetDrv1Speed());

        manager.SetDrv1Mode((int)Drv1MoveMode.Manual);
        manager.SetDrive1Speed(60f);
        Feed(manager, 40);
        Frames(1);
        Assert.Equal(60, manager.clientMessage.GetDrv1Speed());
        Assert.Equal(60, manager.TempPlayer.drv1Speed);
    }

    [Fact]
    public void ScreensaverComesAfterItsIdleMinutesUnlessAnErrorIsShown()
    {
        Manager manager = StartCore();
        GameObject go = Inactive("Screensaver");
        var screensaver = Wire(go.AddComponent<ScreensaverLogic>());
        screensaver.ScreensaverCanvas.SetActive(false);
        Set(screensaver, "MinutesTillScreensaver", 1f);
        GameObject errorGo = Inactive("ErrorPopUp");
        var error = Wire(errorGo.AddComponent<ErrorPopUp>());
        go.SetActive(true);
        errorGo.SetActive(true);

        // With one idle minute set, 59 s are not enough but 62 s are.
        Frames(59, 1f);
        Assert.False(screensaver.ScreensaverCanvas.activeSelf);
        Frames(3, 1f);
        Assert.True(screensaver.ScreensaverCanvas.activeSelf);

        // A frame with error code 7 hides the screensaver and keeps it off for the next 90 s.
        Feed(manager, 0, drive1: false, errorCode: 7);
        Frames(1);
        Assert.False(screensaver.ScreensaverCanvas.activeSelf);
        Frames(90, 1f);
        Assert.False(screensaver.ScreensaverCanvas.activeSelf);

        error.SetUIElements(7, "Title", "Message", "Help");
        Assert.Equal("7", ((Text)Get(error, "CodeText")).text);
        Assert.True(error.CloseButton.interactable);
        // The close button works only while disconnected and locks once a connection is made.
        WaitForConnectAttempts();
        manager.ConnectionState = ConnectionState.Connected;
        Frames(1);
        Assert.False(error.CloseButton.interactable);
    }
}
