// Stand-in for the R-GAIT device, as a program: RGaitDevice <http port> [web socket port]. Each line
// typed on standard input goes to the connected app as a key-code message.
using System;
using System.Threading;

namespace RGaitDevice
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int httpPort = args.Length > 0 ? int.Parse(args[0]) : 8081;
            int wsPort = args.Length > 1 ? int.Parse(args[1]) : httpPort + 1;
            using (var device = new Device(httpPort, wsPort))
            {
                device.Start();
                Console.WriteLine($"R-GAIT device stand-in: HTTP on port {httpPort}, web socket on port {wsPort}");
                string line;
                while ((line = Console.ReadLine()) != null)
                {
                    device.TypeLine(line);
                }
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
