/*
 * Checks the client message owned by a started core. Values inside each range must reach the next
 * serialized frame and the temporary player, and values outside must throw. The first test sets
 * every field and runs one frame. It then parses ClientMessageString and compares each key's
 * array, reads the same values off the temp player, and copies them into a fresh player. The
 * second test calls each setter with a value one step past a bound and checks the range text in
 * the exception. It then checks that the rejected calls left the starting values in place.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

public class ClientMessageTests : SceneTest
{
    [Fact]
    public void ValuesInRangeReachTheNextMessageAndTheTempPlayer()
    {
        Manager manager = StartCore();
        ClientMessage message = manager.clientMessage;

        message.SetSessionId(42);
        message.SetUICoor(new[] { 0.25f, 0.75f });
        message.SetDPad(8);
        message.SetDrv1On(true);
        message.SetDrv1Speed(80);
        message.SetDrv1StopMode(5);
        message.SetDrv1Mode(1);
        message.SetDrv3On(true);
        message.SetDrv3Amplitude(50);
        message.SetDrv3Phase(-90);
        message.SetStepLengthLeft(270);
        message.SetStepLengthRight(620);
        message.SetDrv7On(true);
        message.SetDrv7Amplitude(25);
        message.SetDrv7Phase(90);
        message.SetDeloadON(true);
        message.SetDeloadSetpoint(100);
        message.SetPatientWeight(175);
        message.SetZeroToFootPlates(true);
        message.SetHapticFeedbackLeft(4);
        message.SetHapticFeedbackRight(0);
        message.SetSpasmDetectionOn(true);
        message.SetSpasmDetectionForceLevel(800);
        // The assertions read ClientMessageString after one frame, so the values set above are
        // expected to be serialized by then.
        Frames(1);

        JObject sent = JObject.Parse(manager.ClientMessageString);
        Assert.Equal("[42]", sent["Session"].ToString(Newtonsoft.Json.Formatting.None));
        Assert.Equal("[0.25,0.75]", sent["UI"].ToString(Newtonsoft.Json.Formatting.None));
        // Booleans go out as 1 or 0, and Drv1 is [on, speed, stop mode, mode], so true, 80, 5 and
        // 1 give [1,80,5,1].
        Assert.Equal("[1,80,5,1]", sent["Drv1"].ToString(Newtonsoft.Json.Formatting.None));
        Assert.Equal("[1,50,-90]", sent["Drv3"].ToString(Newtonsoft.Json.Formatting.None));
        Assert.Equal("[1,25,90]", sent["Drv7"].ToString(Newtonsoft.Json.Formatting.None));
        // Keys of a simple shape are joined with | into one comparison. Drv4 and Drv5 hold the
        // left and right step lengths, and Tar comes out as [0,1,0], with the zero-to-footplates
        // flag in the middle slot. Hfb is [left, right] and DPad holds 8.
        Assert.Equal("[270]|[620]|[1,100]|[175]|[0,1,0]|[4,0]|[1,800]|[8]",
            string.Join("|", new[] { "Drv4", "Drv5", "Dld", "Pat", "Tar", "Hfb", "Spsm", "DPad" }.Select(k => sent[k].ToString(Newtonsoft.Json.Formatting.None))));

        Player player = manager.TempPlayer;
        // Stop mode 5 arrives on the player as StopMode.StopMode5, and tuples let one assertion
        // cover seven fields at once.
        Assert.Equal((80, StopMode.StopMode5, 270, 620, true, 50, -90), (player.drv1Speed, player.StopMode, player.StepLengthLeft, player.StepLengthRight, player.Drv3On, player.Drv3Amp, player.Drv3Phase));
        Assert.Equal((true, 25, 90, 4, 0, true, 800), (player.Drv7On, player.Drv7Amp, player.Drv7Phase, player.HapticLeft, player.HapticRight, player.SpasmDetection, player.SpasmDetectionForceLevel));

        // Read back as the patient file does.
        var copy = new Player();
        // A fresh player copies from the message and reports true, while a null message gives
        // false rather than an exception.
        Assert.True(copy.UpdatePlayerSettingsByClientMessage(message));
        Assert.Equal((80, 620, 25), (copy.drv1Speed, copy.StepLengthRight, copy.Drv7Amp));
        Assert.False(copy.UpdatePlayerSettingsByClientMessage(null));
    }

    [Fact]
    public void ValuesOutOfRangeThrowNamingTheRangeThatIsChecked()
    {
        Manager manager = StartCore();
        ClientMessage message = manager.clientMessage;
        (Action set, string range)[] cases =
        {
            (() => message.SetSessionId(10001), "0-10000"),
            (() => message.SetUICoor(new[] { 0.5f }), "length 2"),
            (() => message.SetUICoor(new[] { 0.5f, 1.5f }), "0-1"),
            (() => message.SetDPad(9), "0-8"),
            (() => message.SetDrv1Speed(2), "3-80"),
            (() => message.SetDrv1StopMode(6), "0-5"),
            (() => message.SetDrv1Mode(2), "0-1"),
            (() => message.SetDrv3Amplitude(51), "0-50"),
            (() => message.SetDrv3Phase(91), "-90-90"),
            (() => message.SetStepLengthLeft(269), "270-620"),
            (() => message.SetStepLengthRight(621), "270-620"),
            (() => message.SetDrv7Amplitude(26), "0-25"),
            (() => message.SetDrv7Phase(-91), "-90-90"),
            (() => message.SetDeloadSetpoint(101), "0-100"),
            (() => message.SetPatientWeight(9), "10-175"),
            (() => message.SetHapticFeedbackLeft(5), "0-4"),
            (() => message.SetHapticFeedbackRight(-1), "0-4"),
            (() => message.SetSpasmDetectionForceLevel(801), "0-800"),
        };
        // Each case pairs a call one step past a bound with the text expected at the end of the
        // parameter name. UI coordinates are checked both for length 2 and for each value in 0-1.
        foreach (var (set, range) in cases)
        {
            var exception = Assert.Throws<ArgumentOutOfRangeException>(set);
            Assert.EndsWith(range, exception.ParamName);
        }
        // Every rejected call must leave state untouched, so drv1 speed still reads 20 and the
        // temp player's left step 450, not 2 or 269.
        Assert.Equal(20, message.GetDrv1Speed());
        Assert.Equal(450, manager.TempPlayer.StepLengthLeft);
    }
}
