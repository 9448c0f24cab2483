/*
 * Drives two timer dials through one full session. A drag sets the time on every dial, and the
 * device's first drive flag moves the dial between set, running and paused. Running out the clock
 * finishes both the timer and the therapy session, and a reset then clears every dial. Helpers
 * build the dials and simulate pointer drags one frame at a time.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class TimerTests : SceneTest
{
    /// <summary>
    /// The object stays inactive while the Timer is added and passed through Wire, and is activated
    /// last, so the component's enable-time code runs on the prepared component.
    /// </summary>
    private static Timer Dial(string name, Vector3 position)
    {
        GameObject go = Inactive(name);
        go.transform.localPosition = position;
        Timer timer = Wire(go.AddComponent<Timer>());
        go.SetActive(true);
        return timer;
    }

    /// <summary>
    /// Moves the mouse to an offset from the dial's world position and advances one 60 Hz frame.
    /// Only the first step of a drag registers button 0 as newly pressed.
    /// </summary>
    private static void Drag(Timer timer, Vector3 offset, bool press)
    {
        Input.mousePosition = timer.transform.position + offset;
        if (press)
        {
            Input.mouseButtonsDown.Add(0);
        }
        Host.Frame(1 / 60f);
    }

    [Fact]
    public void DraggingTheDialSetsAllTimersWhichRunWithDriveOneAndFinishTheSession()
    {
        Manager manager = StartCore();
        Timer dial = Dial("Timer", new Vector3(300, 200, 0));
        Timer other = Dial("OtherTimer", Vector3.zero);
        dial.OnTimerStateChanged.AddListener(state => manager.TimerState = state);
        Frames(1);
        var button = (CustomButton)Get(dial, "checkPressedButton");

        button.OnPointerDown(new PointerEventData());
        // Dragging from right of centre to below it is a quarter turn, and it is expected to read
        // 30 minutes on both dials and in the temporary player.
        Drag(dial, new Vector3(100, 0, 0), true);
        Drag(dial, new Vector3(0, -100, 0), false);
        button.OnPointerUp(new PointerEventData());
        Frames(1);

        Assert.Equal(TimerState.Set, dial.State);
        Assert.Equal(30, other.GetRemainingTime().TotalMinutes);
        Assert.Equal(30, manager.TempPlayer.timerTime);
        Assert.Equal("30:00", ((Text)Get(dial, "TimeText")).text);

        // A press in the middle of the dial changes nothing.
        button.OnPointerDown(new PointerEventData());
        Drag(dial, new Vector3(10, 10, 0), true);
        button.OnPointerUp(new PointerEventData());
        Assert.Equal(30, dial.GetRemainingTime().TotalMinutes);

        dial.SetAllTimers(1);
        Frames(1);
        Assert.Equal(TimerState.Set, other.State);
        manager.clientMessage.SetDrv1On(true);
        Frames(1);
        Assert.Equal(TimerState.Set, dial.State);

        manager.ConnectionState = ConnectionState.Connected;
        manager.TherapySessionReady();
        manager.StartMovement();
        Feed(manager, 0);
        Host.Frame(0.5f);
        Assert.Equal(TimerState.Running, dial.State);
        manager.clientMessage.SetDrv1On(false);
        Feed(manager, 0);
        Host.Frame(0.5f);
        Assert.Equal(TimerState.Paused, dial.State);
        // Half a second of running on a one-minute timer leaves 60 - 0.5 = 59.5 seconds, checked
        // to three decimals.
        Assert.Equal(59.5, dial.GetRemainingTime().TotalSeconds, 3);

        manager.StartMovement();
        // At 0.9 s per frame the remaining 59.5 s needs 67 frames, so the 70-frame cap ends the
        // loop only if the timer never finishes.
        for (int i = 0; i < 70 && dial.State != TimerState.Finished; i++)
        {
            Feed(manager, 0);
            Host.Frame(0.9f);
        }
        Assert.Equal(TimerState.Finished, dial.State);
        Assert.False(manager.clientMessage.GetDrv1On());
        Assert.Equal(TherapySessionState.Finished, manager.TherapySessionState);

        dial.ResetAllTimer();
        Assert.Equal(TimerState.NotSet, dial.State);
        Assert.Equal(TimerState.NotSet, other.State);
        Assert.Equal(0, manager.TempPlayer.timerTime);

        // A press in the middle of an unset dial leaves it unset.
        button.OnPointerDown(new PointerEventData());
        Drag(dial, new Vector3(10, 10, 0), true);
        button.OnPointerUp(new PointerEventData());
        Assert.Equal(TimerState.NotSet, dial.State);
    }
}
