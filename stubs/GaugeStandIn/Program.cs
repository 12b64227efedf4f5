using System;
using System.Threading;

namespace GaugeStandIn
{
    /// <summary>
    /// Runs the gauge stand-in (see Gauge.cs) until it is stopped: GaugeStandIn.exe [link],
    /// by default /tmp/ttyGAUGE.
    /// </summary>
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string link = args.Length > 0 ? args[0] : "/tmp/ttyGAUGE";
            using (new Gauge(link))
            {
                Console.WriteLine("Gauge stand-in serving at " + link);
                Thread.Sleep(Timeout.Infinite);
            }
        }
    }
}
