/*
 * Tests the scan and connection-test helpers in Utils against Gauge. Where a test needs the gauge
 * at another address, it first sets the gauge's address register, 204.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using WaveRadar;
using Xunit;
using static WaveRadar.INI;

namespace WaveConfigurator.Tests
{
    public class UtilsTests : GaugeTest
    {
        /// <summary>
        /// Records each report on the calling thread, so the list is complete when Scan returns;
        /// System.Progress&lt;T&gt; would post the reports to a synchronization context instead.
        /// </summary>
        private class Progress : IProgress<byte>
        {
            public readonly List<byte> Reported = new List<byte>();

            public void Report(byte value) => Reported.Add(value);
        }

        [Fact]
        public async Task Scan_finds_a_non_default_address_and_gives_null_when_cancelled()
        {
            Gauge.Set(204, 2u);
            var progress = new Progress();
            Assert.Equal((byte?)2, await Utils.Scan(Link, CM_BaudRate.BaudRate_9600, CM_Parity.None, CM_StopBits.One_StopBit, CancellationToken.None, progress));
            // The default 246 is tried first, then addresses upward from 1 until the gauge
            // answers.
            Assert.Equal(new byte[] { 246, 1, 2 }, progress.Reported);

            Gauge.Set(204, 200u);
            var cancel = new CancellationTokenSource(TimeSpan.FromSeconds(2));
            // The token fires after 2 seconds, and the scan is expected to give null rather than
            // reach the gauge at 200.
            Assert.Null(await Utils.Scan(Link, CM_BaudRate.BaudRate_9600, CM_Parity.None, CM_StopBits.One_StopBit, cancel.Token));
        }

        [Fact]
        public async Task TestConnection_answers_only_at_the_gauges_address()
        {
            Assert.True(await Utils.TestConnection(Link, 246, CM_BaudRate.BaudRate_9600, CM_Parity.None, CM_StopBits.One_StopBit));
            Assert.False(await Utils.TestConnection(Link, 245, CM_BaudRate.BaudRate_9600, CM_Parity.None, CM_StopBits.One_StopBit));
        }
    }
}
