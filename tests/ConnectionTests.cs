/*
 * Runs the core against a local device and checks the connection life cycle. It covers connecting
 * by HTTP credentials and then the web socket, frame exchange, dropping the link after silence,
 * and the connect button. It also covers refused and unreachable ports, a non-blocking credentials
 * request, the standalone ConnectionManager, and key codes typed on the device that click buttons
 * or set bound controls. Most checks poll with RunUntil so they wait on background network work. A
 * condition that never holds just lets the frame loop run for the given span.
 */
using Newtonsoft.Json.Linq;
using RGaitDevice;
using UnityEngine;
using UnityEngine.UI;
using WebSocketSharp.Server;
using Xunit;

public class ConnectionTests : SceneTest
{
    /// <summary>
    /// xUnit builds a new instance for every test, so each test gets its own device and HTTP port
    /// from the constructor.
    /// </summary>
    private readonly Device device;
    private readonly int port;

    public ConnectionTests()
    {
        device = StartDevice();
        port = device.HttpPort;
    }

    /// <summary>
    /// Parses the device's last received frame and takes the first element of its Session array.
    /// </summary>
    private int SessionSeenByDevice() => (int)JObject.Parse(device.LastClientMessage)["Session"][0];

    [Fact]
    public void StartConnectsAndExchangesFramesUntilSilenceOrDisconnect()
    {
        Manager manager = StartCore(port);

        // Manager.Start connects after a second: credentials over HTTP, then the web socket.
        Assert.True(RunUntil(() => manager.ConnectionState == ConnectionState.Connected && manager.rgController.SystemPP.statusCode == 448));
        Assert.True(RunUntil(() => device.MessagesReceived > 3));
        // A nonzero session ID after connecting, equal to the one in the device's last frame,
        // shows the ID reaches outgoing frames.
        Assert.NotEqual(0, manager.clientMessage.GetSessionId());
        Assert.Equal(manager.clientMessage.GetSessionId(), SessionSeenByDevice());
        // Nothing lifted: the deload rating of each frame goes back as 100 %.
        Assert.Equal(100f, (float)JObject.Parse(device.LastClientMessage)["Lnk"]["Rt"][0]);

        // A frame loop that saw no status frame for over a second drops the link.
        Host.Frame(1.1f);
        Assert.True(RunUntil(() => manager.ConnectionState == ConnectionState.Disconnected));
        RunUntil(() => false, 0.5);

        GlobalSettingsUI globalSettings = DataPanelTests.Build();
        Text label = ((Button)Get(globalSettings, "connectBtn")).GetComponentInChildren<Text>();
        globalSettings.ConnectBtnHandler();
        // The button toggles. The first press connects and relabels it DISCONNECT, and the second
        // disconnects and relabels it CONNECT.
        Assert.True(RunUntil(() => label.text == "DISCONNECT" && manager.ConnectionState == ConnectionState.Connected));
        globalSettings.ConnectBtnHandler();
        Assert.True(RunUntil(() => label.text == "CONNECT" && manager.ConnectionState == ConnectionState.Disconnected));
        // After disconnecting, the device's count of received messages must not grow over 0.3 s,
        // so no frames keep going out.
        int received = device.MessagesReceived;
        RunUntil(() => false, 0.3);
        Assert.Equal(received, device.MessagesReceived);
    }

    [Fact]
    public void RefusedConnectionEndsDisconnectedAndRetriesStopWhenTheBudgetIsSpent()
    {
        // FreePort gives a port with no listener, so every automatic attempt is refused.
        Manager manager = StartCore(FreePort(), autoConnect: true);

        // Reconnection tries count down to 0. Another second with no change then shows the retries
        // do not start again.
        Assert.True(RunUntil(() => manager.ReconnectionTries == 0 && manager.ConnectionState == ConnectionState.Disconnected, 20, 0.5f));
        RunUntil(() => false, 1, 0.5f);
        Assert.Equal(0, manager.ReconnectionTries);
        Assert.Equal(ConnectionState.Disconnected, manager.ConnectionState);

        // Disconnecting when not connected warns with the state it found and ends Disconnected.
        string warning = null;
        Application.logMessageReceived += (message, stackTrace, type) => warning = message;
        // The state is set to Connecting by hand so that Disconnect runs from a state other than
        // Connected.
        manager.ConnectionState = ConnectionState.Connecting;
        manager.networkManager.Disconnect();
        Assert.EndsWith("State: Connecting", warning);
        Assert.Equal(ConnectionState.Disconnected, manager.ConnectionState);
    }

    [Fact]
    public void ConnectionManagerConnectsRequestsStatusAndDisconnects()
    {
        StartCore(port);
        // ConnectionManager is its own component. It reaches the device started above on the port
        // given to StartCore.
        ConnectionManager connection = Add<ConnectionManager>("ConnectionManager");

        connection.Connect();
        Assert.True(RunUntil(() => connection.DeviceConnectionState == ConnectionState.Connected));
        // After connecting, the server message carries a Port key, and after RequestSOMStatus it
        // carries SW.
        Assert.Contains("\"Port\"", connection.ServerMessage);
        Assert.True(RunUntil(() => device.MessagesReceived > 3));

        connection.RequestSOMStatus();
        Assert.True(RunUntil(() => connection.ServerMessage.Contains("\"SW\"")));

        connection.Disconnect();
        Assert.Equal(ConnectionState.Disconnected, connection.DeviceConnectionState);
    }

    [Fact]
    public void UnreachableWebSocketPortEndsDisconnectedOnBothConnectPaths()
    {
        ((WebSocketServer)Get(device, "ws")).Stop();
        // Only the device's web socket server is stopped, so the socket connect fails while the
        // HTTP port still answers.
        Manager manager = StartCore(port);
        var states = new System.Collections.Generic.List<ConnectionState>();
        manager.OnConnectionStateChanged.AddListener(states.Add);
        ConnectionManager connection = Add<ConnectionManager>("ConnectionManager");

        connection.Connect();
        Assert.True(RunUntil(() => connection.DeviceConnectionState != ConnectionState.Connecting));
        Assert.Equal(ConnectionState.Disconnected, connection.DeviceConnectionState);
        Assert.True(RunUntil(() => states.Count == 2));
        RunUntil(() => false, 0.3);
        // The manager's listener must record exactly Connecting then Disconnected, with nothing
        // added over a further 0.3 s.
        Assert.Equal(new[] { ConnectionState.Connecting, ConnectionState.Disconnected }, states);
    }

    [Fact]
    public void CredentialsRequestDoesNotBlockItsCaller()
    {
        // This listener accepts TCP connections but never answers, so the HTTP request has no
        // response to wait for.
        var silent = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        silent.Start();
        StartCore(((System.Net.IPEndPoint)silent.LocalEndpoint).Port);

        System.Threading.Tasks.Task<WebSocketCredentials> credentials = new HttpManager().GetWSCredentialsFromPerpedes();

        // The task must come back unfinished, which shows the call does not wait. Reading Result
        // then blocks until the request gives up, and it yields null.
        Assert.False(credentials.IsCompleted);
        Assert.Null(credentials.Result);
        silent.Stop();
    }

    [Fact]
    public void KeyCodeTypedOnTheDeviceClicksTheEnabledInteractableButtonWithThatID()
    {
        Manager manager = StartCore(port);
        TintedButton start = Add<TintedButton>("Start");
        start.KeyCodeID = "Start";
        int clicks = 0;
        start.onClick.AddListener(() => clicks++);
        start.onClick.AddListener(manager.StartMovement);
        TintedButton stop = Add<TintedButton>("Stop");
        stop.KeyCodeID = "Stop";
        stop.onClick.AddListener(manager.StopMovement);
        // Stop is not interactable, so typing its key code must not click it.
        stop.interactable = false;
        Assert.True(RunUntil(() => manager.ConnectionState == ConnectionState.Connected));
        // With the session marked ready, typing Start clicks the Start button, and StartMovement
        // makes the session Ongoing.
        manager.TherapySessionReady();

        device.TypeLine("Start");
        Assert.True(RunUntil(() => manager.TherapySessionState == TherapySessionState.Ongoing));

        // A deactivated button is skipped too. Neither the typed Stop nor the second Start clicks,
        // so Drv1 stays on and the counter stays at 1.
        start.gameObject.SetActive(false);
        device.TypeLine("Stop");
        device.TypeLine("Start");
        RunUntil(() => false, 0.3);
        Assert.True(manager.clientMessage.GetDrv1On());
        Assert.Equal(1, clicks);
    }

    [Fact]
    public void KeyCodeTypedOnTheDeviceChangesTheBoundControl()
    {
        Manager manager = StartCore(port);
        Slider slider = BindingTests.Bound<Slider>(BindingTests.Group.Patient, nameof(Player.drv1Speed), keyCode: "Speed");
        InputField name = BindingTests.Bound<InputField>(BindingTests.Group.Patient, nameof(Player.name), keyCode: "Name");
        Assert.True(RunUntil(() => manager.ConnectionState == ConnectionState.Connected));

        // A key that only contains the control's key is not the control's.
        device.TypeLine("LastName:Smith");
        // Speed:35 sets the slider bound to drv1Speed and, through that binding, the temp player.
        // The name field keeps its no-patient text because LastName is not the key Name.
        device.TypeLine("Speed:35");

        Assert.True(RunUntil(() => slider.value == 35));
        Assert.Equal(35, manager.TempPlayer.drv1Speed);
        Assert.Equal("<No Patient>", name.text);
    }
}
