using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using GaugeStandIn;
using WaveConfigurator.Controllers;
using Xunit;
using static WaveRadar.INI;

namespace WaveConfigurator.Tests
{
    /// <summary>
    /// Each test gets its own gauge stand-in on a fresh pseudo-terminal pair, stopped at the end
    /// together with the controller the test connected.
    /// </summary>
    public abstract class GaugeTest : IDisposable
    {
        protected readonly string Link = NewLink();
        protected readonly Gauge Gauge;
        private WaveRadarController controller;

        protected GaugeTest()
        {
            Gauge = new Gauge(Link);
        }

        /// <summary>
        /// Connects as the main window does and waits until the first real-time cycle has
        /// brought the wave, or initialization has failed.
        /// </summary>
        internal WaveRadarController Connect(byte address = 246)
        {
            controller = new WaveRadarController(Link, address, CM_BaudRate.BaudRate_9600, CM_Parity.None, CM_StopBits.One_StopBit);
            WaitUntil(() => controller.Wave.Waves.Count > 0 || controller.InitializationError);
            return controller;
        }

        /// <summary>
        /// A fresh path for a test's end of a pseudo-terminal pair.
        /// </summary>
        internal static string NewLink()
        {
            return Path.Combine(Path.GetTempPath(), "ttyTEST" + Guid.NewGuid().ToString("N"));
        }

        internal static void WaitUntil(Func<bool> condition)
        {
            var watch = Stopwatch.StartNew();
            while (!condition())
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(30), "Timed out waiting");
                Thread.Sleep(20);
            }
        }

        public void Dispose()
        {
            controller?.Disconnect().Wait();
            Gauge.Dispose();
        }
    }
}
