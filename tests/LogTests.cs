/*
 * Checks the frame-rate texts, the on-screen console and the two log files. The debug log is
 * written in chunks of 128 lines and flushed when switched off. The message log of server and
 * client frames is written on quit. Frames(n, dt) runs frames of a given step, so the expected
 * rates follow from that step.
 */
using System.IO;
using System.Linq;
using RGaitDevice;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LogTests : SceneTest
{
    [Fact]
    public void FrameRateTextsShowTheRate()
    {
        var fps = Add<FPS>("FPS");
        fps.fpsText = Add<Text>("FpsText");
        var showFps = Add<ShowFPS>("ShowFPS");
        showFps.fpsText = Add<Text>("ShowFpsText");

        // Thirty-one frames of 0.02 s give 1 / 0.02 = 50, printed with two decimals as 50.00.
        Frames(31, 0.02f);
        Assert.Equal("50.00", fps.fpsText.text);
        Frames(100, 0.025f);
        // ShowFPS prints a whole number, and 1 / 0.025 = 40, with 41 allowed for rounding.
        Assert.InRange(int.Parse(showFps.fpsText.text), 40, 41);
    }

    [Fact]
    public void ConsoleShowsLogLinesAndQueuedMessages()
    {
        GameObject go = Inactive("Console", new GameObject("ConsoleCanvas").transform);
        var console = go.AddComponent<OutputConsoleScript>();
        go.SetActive(true);
        Frames(1);
        Text text = go.GetComponent<Text>();

        Debug.Log("first line");
        foreach (string message in new[] { "a", "b", "c" })
            OutputConsoleScript.QueueMessage(message);
        Frames(1);
        // Log lines and queued messages appear in order of arrival, each ending with a newline,
        // after one frame.
        Assert.Equal("first line\na\nb\nc\n", text.text);

        // After a line longer than 300 characters, the next log leaves only that newest line in
        // the text, without waiting for a frame.
        Debug.Log(new string('x', 301));
        Debug.Log("newest");
        Assert.Equal("newest\n", text.text);
    }

    [Fact]
    public void DebugLogIsWrittenEvery128LinesAndTheRestWhenSwitchedOff()
    {
        Manager manager = StartCore();
        Frames(2);
        manager.ApplicationSettings.LogDebugMessages = true;
        for (int i = 0; i < 130; i++)
            Debug.LogWarning("line " + i);
        string folder = Path.Combine(DataPath, "LogFiles", "DebugLog");
        // The 130 warnings pass one chunk of 128, so a single file with at least 128 lines appears
        // while logging is still on.
        Assert.True(RunUntil(() => Directory.GetFiles(folder).Length == 1 && File.ReadAllLines(Directory.GetFiles(folder)[0]).Length >= 128));

        manager.ApplicationSettings.LogDebugMessages = false;
        Debug.Log("not logged");
        string file = Directory.GetFiles(folder)[0];
        Assert.True(RunUntil(() => File.ReadAllText(file).Contains("line 129")));
        Assert.DoesNotContain("not logged", File.ReadAllText(file));
        Assert.Contains("Warning: line 0; StackTrace:", File.ReadAllText(file));

        // Rounds switched on and off in a row each write their own lines.
        for (int round = 0; round < 5; round++)
        {
            manager.ApplicationSettings.LogDebugMessages = true;
            for (int i = 0; i < 3; i++)
                Debug.Log($"round {round}.{i}");
            manager.ApplicationSettings.LogDebugMessages = false;
            Debug.Log("off");
            Debug.Log("off");
        }
        // Each round logs three lines while on, so five rounds give 15 round lines over all files,
        // and the off lines never appear.
        Assert.True(RunUntil(() => Directory.GetFiles(folder).SelectMany(File.ReadAllLines).Count(l => l.Contains(": round ")) == 15, 3));
    }

    [Fact]
    public void MessageLogHoldsServerAndClientMessagesAndIsFlushedOnQuit()
    {
        Device device = StartDevice();
        Manager manager = StartCore(device.HttpPort);
        Assert.True(RunUntil(() => manager.ConnectionState == ConnectionState.Connected));
        manager.ApplicationSettings.LogServerMessages = manager.ApplicationSettings.LogClientMessages = true;
        RunUntil(() => false, 0.5);

        // Quitting flushes the message log. Its first line is a server frame starting with Ti and
        // the second a client frame starting with Session.
        Host.Quit();

        string folder = Path.Combine(DataPath, "LogFiles", "Messages");
        Assert.True(RunUntil(() => Directory.GetFiles(folder).Length == 1));
        string[] lines = null;
        Assert.True(RunUntil(() => (lines = File.ReadAllLines(Directory.GetFiles(folder)[0])).Length > 4));
        Assert.Contains(": Server: {\"Ti\"", lines[0]);
        Assert.Contains(": Client: {\"Session\"", lines[1]);
        manager.ApplicationSettings.LogServerMessages = manager.ApplicationSettings.LogClientMessages = false;
    }
}
