// Stand-in for the R-GAIT device: a plain simulation on loopback, enough for the app to connect and
// run. HTTP hands out the web socket port and a session number and answers the SOM status; the web
// socket sends a status frame about every 20 ms, computed from the last client message received, and
// passes typed lines on as key-code messages. It is not the device's own software.
using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WebSocketSharp;
using WebSocketSharp.Server;

namespace RGaitDevice
{
    public class Device : IDisposable
    {
        private const double FrameSeconds = 0.02;
        private const float DefaultPatientWeight = 75;

        private readonly int httpPort;
        private readonly int wsPort;
        private readonly HttpListener http = new HttpListener();
        private readonly WebSocketServer ws;
        private readonly Random random = new Random();
        private readonly object stateLock = new object();
        private Thread frameThread;
        private volatile bool running;

        private JObject lastClientMessage = new JObject();
        private double cycle;
        private int steps;
        private double distance;
        private double trackSeconds;

        public int HttpPort => httpPort;
        public int MessagesReceived { get; private set; }
        public string LastClientMessage => lastClientMessage.ToString(Formatting.None);

        public Device(int httpPort, int wsPort)
        {
            this.httpPort = httpPort;
            this.wsPort = wsPort;
            http.Prefixes.Add($"http://127.0.0.1:{httpPort}/");
            http.Prefixes.Add($"http://localhost:{httpPort}/");
            ws = new WebSocketServer(IPAddress.Loopback, wsPort, false);
            ws.AddWebSocketService<ClientSession>("/", session => session.Device = this);
        }

        public void Start()
        {
            running = true;
            http.Start();
            ws.Start();
            new Thread(ServeHttp) { IsBackground = true }.Start();
            frameThread = new Thread(SendFrames) { IsBackground = true };
            frameThread.Start();
        }

        public void Dispose()
        {
            running = false;
            frameThread?.Join();
            http.Close();
            ws.Stop();
        }

        /// <summary>
        /// A line typed on the device goes to every client as a key-code message.
        /// </summary>
        public void TypeLine(string line)
        {
            Broadcast(JsonConvert.SerializeObject(new { Menu = "", MenuItem = "", KeyCodeID = line }));
        }

        private void Broadcast(string message)
        {
            if (ws.WebSocketServices.TryGetServiceHost("/", out WebSocketServiceHost host))
            {
                foreach (string id in host.Sessions.ActiveIDs.ToList())
                {
                    try
                    {
                        host.Sessions.SendTo(message, id);
                    }
                    catch (Exception)
                    {
                        // The client went away between listing and sending.
                    }
                }
            }
        }

        private void ServeHttp()
        {
            while (running)
            {
                HttpListenerContext context;
                try
                {
                    context = http.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                string path = context.Request.Url.AbsolutePath;
                string body = null;
                if (path == "/PPWebService/WebSystem" && context.Request.QueryString["Req"] == "SOMStatus")
                    body = SomStatus();
                else if (path.StartsWith("/PPWebService/") && path.Length > "/PPWebService/".Length)
                    body = JsonConvert.SerializeObject(new { Port = new[] { wsPort }, Session = new[] { random.Next(1, 10001) } });
                context.Response.StatusCode = body == null ? 404 : 200;
                byte[] bytes = System.Text.Encoding.UTF8.GetBytes(body ?? "Not Found");
                context.Response.OutputStream.Write(bytes, 0, bytes.Length);
                context.Response.Close();
            }
        }

        private string SomStatus()
        {
            var status = new JObject
            {
                ["Ti"] = DateTime.Now.ToString("MM/dd/yy HH:mm:ss.fff"),
                ["Sys"] = new JArray(24.0, 0, 0),
                ["Mov"] = 0,
                ["Temp"] = new JArray(35.0, 30.0, 30.0),
                ["SOM"] = new JArray(50, 50, 0, 0),
                ["SW"] = new JArray("0.0.0-standin", "0", "0.0.0-standin"),
                ["0x3F0"] = "0.0.0",
                ["0x404"] = "0.0.0",
                ["0x412"] = "0.0.0",
                ["0x426"] = "0.0.0",
                ["0x43A"] = "0.0.0",
                ["Rev"] = "R-GAIT device stand-in"
            };
            return status.ToString(Formatting.None);
        }

        private void Receive(string message)
        {
            try
            {
                JObject parsed = JObject.Parse(message);
                lock (stateLock)
                {
                    lastClientMessage = parsed;
                    MessagesReceived++;
                }
            }
            catch (JsonException)
            {
                Console.WriteLine("Not a client message: " + message);
            }
        }

        private int Value(string block, int index, int fallback = 0)
        {
            return lastClientMessage[block] is JArray array && array.Count > index ? (int)array[index] : fallback;
        }

        private void SendFrames()
        {
            var clock = Stopwatch.StartNew();
            double next = 0, nextReport = 1;
            while (running)
            {
                next += FrameSeconds;
                string frame;
                lock (stateLock)
                {
                    Advance(FrameSeconds);
                    frame = Frame();
                }
                Broadcast(frame);
                if (clock.Elapsed.TotalSeconds >= nextReport)
                {
                    nextReport += 1;
                    lock (stateLock)
                    {
                        Console.WriteLine($"Received {MessagesReceived} client messages: drive 1 {(Value("Drv1", 0) == 1 ? "on" : "off")}, speed {Value("Drv1", 1)}, session id {Value("Session", 0)}");
                    }
                }
                double wait = next - clock.Elapsed.TotalSeconds;
                if (wait > 0)
                    Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
        }

        /// <summary>
        /// Drive 1 on moves the cycle at 3 degrees a second per speed step; each cycle walks two steps
        /// of the set step lengths. A reset request clears the tracking.
        /// </summary>
        private void Advance(double seconds)
        {
            if (Value("Tr", 0) == 1)
            {
                steps = 0;
                distance = 0;
                trackSeconds = 0;
            }
            if (Value("Drv1", 0) != 1)
                return;
            cycle += 3.0 * Value("Drv1", 1, 20) * seconds;
            trackSeconds += seconds;
            while (cycle >= 360)
            {
                cycle -= 360;
                steps += 2;
                distance += (Value("Drv4", 0, 400) + Value("Drv5", 0, 400)) / 1000.0;
            }
        }

        private string Frame()
        {
            bool drive1 = Value("Drv1", 0) == 1;
            int speed = Value("Drv1", 1, 20);
            int stepLeft = Value("Drv4", 0, 400), stepRight = Value("Drv5", 0, 400);
            int weight = Value("Pat", 0);
            float patientWeight = weight > 0 ? weight : DefaultPatientWeight;
            float support = Value("Dld", 0) == 1 ? Math.Min(Value("Dld", 1), patientWeight) : 0;
            float onPlates = patientWeight - support;

            double rightCycle = (cycle + 180) % 360;
            bool leftStance = cycle < 180;
            float leftLoad = leftStance ? onPlates : 0, rightLoad = onPlates - leftLoad;

            var setPoints = new JArray(stepLeft, stepRight, speed, Value("Drv3", 1), Value("Drv3", 2), Value("Drv7", 1), Value("Drv7", 2), Value("Dld", 1));
            float leftX = (float)(stepLeft / 2.0 * Math.Cos(cycle * Math.PI / 180));
            float rightX = (float)(stepRight / 2.0 * Math.Cos(rightCycle * Math.PI / 180));
            var sensors = new JArray(leftX, rightX, 0f, 0f, stepLeft, stepRight, 0f, 0f, patientWeight, support);
            foreach (float load in new[] { leftLoad, rightLoad })
            {
                sensors.Add(load);
                for (int i = 0; i < 6; i++)
                    sensors.Add(load / 6);
            }

            int movement = drive1 ? 1 << 15 | 1 << 7 : 0;
            if (drive1 && Value("Drv3", 0) == 1)
                movement |= 1 << 5;
            if (drive1 && Value("Drv7", 0) == 1)
                movement |= 1 << 1;

            var frame = new JObject
            {
                ["Ti"] = DateTime.Now.ToString("MM/dd/yy HH:mm:ss.fff"),
                ["Sys"] = new JArray(24.0f, 1 << 6 | 1 << 7 | 1 << 8, 0),
                ["Mov"] = movement,
                ["Sp"] = setPoints,
                ["Sp2"] = setPoints.DeepClone(),
                ["Cd"] = new JArray(drive1 ? speed : 0, speed),
                ["Tr"] = new JArray(TimeSpan.FromSeconds(trackSeconds).ToString("mm\\:ss"), Math.Round(distance, 2), steps),
                ["Sens"] = sensors,
                ["LFP"] = Plate(leftLoad),
                ["RFP"] = Plate(rightLoad),
                ["FP"] = new JArray(0f, leftStance ? 50f : -50f, onPlates, leftX, 100f, leftLoad, Phase(cycle), rightX, -100f, rightLoad, Phase(rightCycle)),
                ["Sync"] = new JArray((float)cycle, drive1 ? 120000f / speed : 0f, (float)cycle)
            };
            return frame.ToString(Formatting.None);
        }

        /// <summary>
        /// Stance phases 101..106 over the first half of a foot's cycle, swing phases 1..6 over the
        /// second.
        /// </summary>
        private static int Phase(double footCycle)
        {
            return footCycle < 180 ? 101 + (int)(footCycle / 30) : 1 + (int)((footCycle - 180) / 30);
        }

        private static JArray Plate(float load)
        {
            var channels = new JArray();
            for (int i = 0; i < 8; i++)
                channels.Add(load / 8);
            channels.Add(0f);
            return channels;
        }

        private class ClientSession : WebSocketBehavior
        {
            public Device Device;

            protected override void OnMessage(MessageEventArgs e)
            {
                Device.Receive(e.Data);
            }
        }
    }
}
