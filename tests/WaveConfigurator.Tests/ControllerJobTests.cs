/*
 * Integration tests that drive a WaveRadarController against Gauge on a pseudo-terminal link that
 * GaugeTest makes for each test. Each test calls the base Connect, which waits for the first
 * real-time wave or an initialization error. The test then compares controller properties with
 * what Gauge reports for the registers behind them, or changes one side and waits for the other to
 * follow. Edits go through a property's SetValue and are checked both in Gauge's registers and in
 * the Value read back. GaugeTest.Dispose disconnects only the controller made by Connect, so a
 * controller built directly must be disconnected by its own test.
 */
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using WaveConfigurator.Controllers;
using Xunit;
using static WaveRadar.INI;

namespace WaveConfigurator.Tests
{
    public class ControllerJobTests : GaugeTest
    {
        /// <summary>
        /// Register behind AirGap; setting it here moves the reading that real-time polling should
        /// pick up.
        /// </summary>
        private const ushort AIR_GAP = 21130;

        [Fact]
        public void Connect_reads_every_setting_and_identity_value()
        {
            var controller = Connect();

            Assert.False(controller.InitializationError);
            // Each assertion pairs a property with its register: 364 for baud rate, 366 for
            // parity, 368 for stop bits and 204 for the Modbus address. Parity is stored as the
            // CM_Parity number and shown by its enum name.
            Assert.Equal(Gauge.Dword(364).ToString(), controller.BaudRate.Value);
            Assert.Equal(((CM_Parity)Gauge.Dword(366)).ToString(), controller.Parity.Value);
            Assert.Equal(Gauge.Dword(368).ToString(), controller.StopBits.Value);
            Assert.Equal(Gauge.Dword(204).ToString(), controller.ModbusAddress.Value);
            Assert.Equal(Gauge.Float(21250) + " m", controller.ReferenceHeight.ValueAndUnits);
            Assert.Equal(Gauge.Float(21252).ToString(), controller.ReferenceOffset.Value);
            Assert.Equal(Gauge.Float(21256).ToString(), controller.HoldOffDistance.Value);
            Assert.Equal(Gauge.Float(21104).ToString(), controller.CalibrationOffset.Value);
            // Register 300 holds the sampling period, so the frequency shown is its reciprocal: a
            // stored 0.125 shows as 8 Hz, as the edit test below sets it.
            Assert.Equal((1 / Gauge.Float(300)) + " Hz", controller.SamplingFrequency.ValueAndUnits);
            Assert.Equal("SYNCHRONIZED", controller.BurstPeriod.Value);
            Assert.Equal(Gauge.Dword(1104).ToString(), controller.SerialNumber.Value);
            Assert.Equal(Gauge.Dword(1114).ToString(), controller.StartCodeLow.Value);
            Assert.Equal(Gauge.Dword(1116).ToString(), controller.StartCodeHigh.Value);
            Assert.Equal(Gauge.Dword(1118).ToString(), controller.ApplicationSoftwareVersion.Value);
            // Boot version, device status and alert summary are shown as 0x plus unpadded
            // uppercase hex; the other identity values are plain decimal.
            Assert.Equal("0x" + Gauge.Dword(1120).ToString("X"), controller.BootSoftwareVersion.Value);
            Assert.Equal("0x" + Gauge.Dword(5000).ToString("X"), controller.DeviceStatus.Value);
            Assert.Equal("0x" + Gauge.Dword(5002).ToString("X"), controller.AlertSummary.Value);
            // Port shows the path the controller was opened with, here the per-test link.
            Assert.Equal(Link, controller.Port.Value);
            Assert.Equal("Connected", controller.Status.Value);
            Assert.Equal(Gauge.Float(AIR_GAP) + " m", controller.AirGap.ValueAndUnits);
            Assert.Equal(Gauge.Float(20216) + " mV", controller.SignalStrength.ValueAndUnits);
        }

        [Fact]
        public void Real_time_data_follows_the_gauge_and_brings_its_wave()
        {
            var controller = Connect();
            controller.RealTimeDataEnabled = true;

            Gauge.Set(AIR_GAP, 7.5f);
            // Waits for both the scalar air gap and a wave whose highest sample sits at the new
            // distance. The wave checked below therefore comes from a cycle after the change, not
            // from the one Connect waited for.
            WaitUntil(() => controller.AirGap.Value == "7.5" && controller.Wave.Waves.OrderBy(w => w.Value).Last().Distance == 7.5f);

            var waves = controller.Wave.Waves;
            // Register 51002 gives the sample count. Sample i takes its value from the float at
            // 51020 + 2i, and its distance is i times the float at 51006 minus the float at 51008.
            // With a step of 0.5 and an offset of 1, sample 4 lies at 1.0.
            Assert.Equal(Gauge.Dword(51002), (uint)waves.Count);
            for (int i = 0; i < waves.Count; i++)
            {
                Assert.Equal(Gauge.Float((ushort)(51020 + 2 * i)), waves[i].Value);
                Assert.Equal(i * Gauge.Float(51006) - Gauge.Float(51008), waves[i].Distance);
            }
        }

        [Fact]
        public async Task Edit_writes_the_gauge_and_reads_the_value_back()
        {
            var controller = Connect();

            await controller.ReferenceHeight.SetValue("12.5");
            Assert.Equal(12.5f, Gauge.Float(21250));
            Assert.Equal("12.5", controller.ReferenceHeight.Value);

            await controller.Parity.SetValue("Even");
            Assert.Equal((uint)CM_Parity.Even, Gauge.Dword(366));
            Assert.Equal("Even", controller.Parity.Value);

            // Above 5 Hz the burst period becomes UNSYNCHRONIZED and the period 1/f is stored.
            await controller.SamplingFrequency.SetValue("8");
            Assert.Equal(0.125f, Gauge.Float(300));
            Assert.Equal("8", controller.SamplingFrequency.Value);
            // The burst period is fetched explicitly, so the check does not depend on the
            // frequency edit refreshing it.
            await controller.BurstPeriod.FetchValue();
            Assert.Equal("UNSYNCHRONIZED", controller.BurstPeriod.Value);

            // A value the driver refuses uses up the tries and is reported.
            var refused = await Assert.ThrowsAsync<System.Exception>(() => controller.ModbusAddress.SetValue("244"));
            // 244 is also refused by ModbusAddressProperty.IsValid, as RulesTests shows, and the
            // message carries the refused value.
            Assert.Equal("244 was not accepted", refused.Message);
        }

        [Fact]
        public async Task Reference_offset_is_edited_and_a_changed_Modbus_address_holds()
        {
            var controller = Connect();
            Assert.Equal(Gauge.Float(21252).ToString(), controller.ReferenceOffset.Value);

            await controller.ReferenceOffset.SetValue("-2.5");
            Assert.Equal(-2.5f, Gauge.Float(21252));
            Assert.Equal("-2.5", controller.ReferenceOffset.Value);

            await controller.ModbusAddress.SetValue("5");
            // Register 204 holds the gauge's address, so after this write it answers at 5 and no
            // longer at 246.
            Assert.Equal(5u, Gauge.Dword(204));
            Assert.Equal("5", controller.ModbusAddress.Value);

            // The gauge now answers only at address 5, and polling goes on there.
            controller.RealTimeDataEnabled = true;
            Gauge.Set(AIR_GAP, 3f);
            // A new air gap can only arrive if the controller's polling now addresses 5.
            WaitUntil(() => controller.AirGap.Value == "3");
        }

        [Fact]
        public async Task Support_registers_are_read_written_and_read_back()
        {
            var controller = Connect();
            // Support registers are added by address and type; 21256 here is the same register
            // that HoldOffDistance shows.
            var dword = controller.AddSupportRegister(384, DATA_TYPE.DWORD);
            var single = controller.AddSupportRegister(21256, DATA_TYPE.FLOAT);
            // A type other than DWORD or FLOAT gives null and adds nothing, so SupportHregs keeps
            // only the two, in the order they were added.
            Assert.Null(controller.AddSupportRegister(384, (DATA_TYPE)2));
            Assert.Equal(new[] { dword, single }, controller.SupportHregs);

            await dword.FetchValue(3, false);
            await single.FetchValue(3, false);
            Assert.Equal(Gauge.Dword(384).ToString(), dword.Value);
            Assert.Equal(Gauge.Float(21256).ToString(), single.Value);

            await dword.SetValue("250");
            await single.SetValue("1.25");
            Assert.Equal(250u, Gauge.Dword(384));
            Assert.Equal(1.25f, Gauge.Float(21256));
            Assert.Equal("250", dword.Value);
            Assert.Equal("1.25", single.Value);
        }

        [Fact]
        public async Task Disconnect_stops_polling_and_closes_the_port()
        {
            var controller = Connect();
            controller.RealTimeDataEnabled = true;
            // Disconnect is awaited before the handler is attached, so any change counted
            // afterwards would come from polling that outlived it.
            await controller.Disconnect();

            int changes = 0;
            controller.AirGap.OnValueChanged += (s, e) => Interlocked.Increment(ref changes);
            // One second with no AirGap change is taken as polling having stopped.
            Thread.Sleep(1000);
            Assert.Equal(0, changes);
            await controller.Status.FetchValue();
            Assert.Equal("Disconnected", controller.Status.Value);
        }

        [Fact]
        public async Task A_port_that_wont_open_or_a_silent_gauge_is_an_initialization_error()
        {
            // A path that does not exist fails while the constructor runs, so InitializationError
            // is already set when it returns. This controller is not made by Connect, so the test
            // disconnects it.
            var noPort = new WaveRadarController(Link + "-missing", 246, CM_BaudRate.BaudRate_9600, CM_Parity.None, CM_StopBits.One_StopBit);
            Assert.True(noPort.InitializationError);
            await noPort.Disconnect();

            // Gauge answers at 246, so a controller at address 7 gets no reply and reports the
            // failure later through OnInitializationError.
            var silent = new WaveRadarController(Link, 7, CM_BaudRate.BaudRate_9600, CM_Parity.None, CM_StopBits.One_StopBit);
            bool raised = false;
            silent.OnInitializationError += (s, e) => raised = true;
            WaitUntil(() => raised);
            Assert.True(silent.InitializationError);
            await silent.Disconnect();
        }
    }
}
