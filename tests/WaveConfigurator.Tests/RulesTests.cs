/*
 * Tests validation rules, the Modbus RTU client and register writes below the controller, each on
 * a fresh link. Two tests play the gauge by hand through a PseudoTerminal. They read the exact
 * request bytes with Receive and answer with frames built by Frame, which lets them set up timing,
 * split replies, bad CRCs and exception codes precisely. The register-write test uses Gauge
 * instead.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using GaugeStandIn;
using WaveConfigurator.Controllers.Properties;
using WaveRadar.Modbus;
using Xunit;
using static WaveRadar.INI;

namespace WaveConfigurator.Tests
{
    public class RulesTests
    {
        /// <summary>
        /// Each instance, and so each test, gets its own link path; the validation test creates no
        /// PseudoTerminal on it.
        /// </summary>
        private readonly string link = GaugeTest.NewLink();

        /// <summary>
        /// Address 246, 9600 baud, no parity and one stop bit, the same settings the client in the
        /// RTU test uses.
        /// </summary>
        private static WaveRadar.WaveRadar Radar(string port)
        {
            return new WaveRadar.WaveRadar(port, 246, CM_BaudRate.BaudRate_9600, CM_Parity.None, CM_StopBits.One_StopBit);
        }

        /// <summary>
        /// An RTU frame with its CRC, as the test's end of the line sends it.
        /// </summary>
        private static byte[] Frame(params byte[] body)
        {
            // The CRC is appended low byte first, as Modbus RTU sends it.
            ushort crc = ModbusRtuFrame.CalculateCrc(body, 0, body.Length);
            return body.Concat(new[] { (byte)crc, (byte)(crc >> 8) }).ToArray();
        }

        /// <summary>
        /// Gathers bytes from the peer in 100 ms polls until at least count have arrived, and fails
        /// after 10 seconds. It returns everything read, which can be more than count if more came
        /// in one read.
        /// </summary>
        private static byte[] Receive(PseudoTerminal peer, int count)
        {
            var received = new List<byte>();
            var buffer = new byte[256];
            var watch = Stopwatch.StartNew();
            while (received.Count < count)
            {
                Assert.True(watch.Elapsed < TimeSpan.FromSeconds(10), "No request");
                received.AddRange(buffer.Take(peer.Read(buffer, 100)));
            }
            return received.ToArray();
        }

        [Fact]
        public void IsValid_keeps_each_setting_in_its_range()
        {
            var radar = Radar(link);
            var address = new ModbusAddressProperty(radar);
            // Addresses 1 to 243 are accepted, and so is 246, the default the other tests use; 0
            // and 244 are refused.
            Assert.False(address.IsValid("0"));
            Assert.True(address.IsValid("1"));
            Assert.True(address.IsValid("243"));
            Assert.False(address.IsValid("244"));
            Assert.True(address.IsValid("246"));

            var frequency = new SamplingFrequencyProperty(radar);
            Assert.False(frequency.IsValid("0"));
            Assert.True(frequency.IsValid("10"));
            Assert.False(frequency.IsValid("10.5"));

            var height = new ReferenceHeightProperty(radar);
            Assert.True(height.IsValid("0.2"));
            Assert.True(height.IsValid("200"));
            // Reference height accepts 0.2 to 200 with both ends included. Values just outside
            // that range, and text that is not a number, are refused.
            Assert.False(height.IsValid("0.1"));
            Assert.False(height.IsValid("200.5"));
            Assert.False(height.IsValid("high"));
        }

        [Fact]
        public async Task Rtu_transport_frames_replies_and_surfaces_errors()
        {
            using (var peer = new PseudoTerminal(link))
            {
                // A one-second timeout bounds each request, which the bad-CRC case below relies
                // on.
                var client = new ModbusClient(246, link, TimeSpan.FromSeconds(1)) { BaudRate = 9600, Parity = Parity.None, StopBits = StopBits.One, DataBits = 8 };
                await client.Connect();

                // A reply split across two writes is taken.
                var read = client.ReadHoldingRegisters(246, 300, 2);
                // The 8-byte request is address 246, function 3, start 0x012C (300), count 2, then
                // the CRC.
                Assert.Equal(Frame(246, 0x03, 0x01, 0x2C, 0x00, 0x02), Receive(peer, 8));
                byte[] reply = Frame(246, 0x03, 4, 0x12, 0x34, 0x56, 0x78);
                // The 9-byte reply is sent as 4 bytes and then 5 after a 200 ms pause, so the
                // client must assemble one frame from more than one read.
                peer.Write(reply.Take(4).ToArray());
                Thread.Sleep(200);
                peer.Write(reply.Skip(4).ToArray());
                Assert.Equal(new ushort[] { 0x1234, 0x5678 }, (await read).Select(r => r.Value));

                // A reply with a bad CRC is ignored until the request times out.
                read = client.ReadHoldingRegisters(246, 300, 2);
                Receive(peer, 8);
                // Flipping the last byte spoils the CRC; the client drops the frame, and the
                // request fails with a timeout after one second.
                reply[reply.Length - 1] ^= 0xFF;
                peer.Write(reply);
                await Assert.ThrowsAsync<ModbusTimeoutException>(() => read);

                // An exception reply to a write or a read surfaces as its message.
                var write = client.WriteRegisters(246, new List<Register> { new Register { Address = 7, Value = 1 } });
                // Writing one register takes 11 bytes: address, function 16, start, count, byte
                // count 2, the value and the CRC.
                Receive(peer, 11);
                // 0x90 is function 16 with the exception bit set, and code 2 is illegal data
                // address; 0x83 below is the same for function 3.
                peer.Write(Frame(246, 0x90, 2));
                Assert.Equal("Illegal Data Address", (await Assert.ThrowsAsync<ModbusException>(() => write)).Message);
                read = client.ReadHoldingRegisters(246, 30000, 2);
                Receive(peer, 8);
                peer.Write(Frame(246, 0x83, 2));
                Assert.Equal("Illegal Data Address", (await Assert.ThrowsAsync<ModbusException>(() => read)).Message);

                // An input read of 6 registers asks for 7 and returns 6.
                var input = client.ReadInputRegisters(246, 51020, 6);
                // Byte 5 of the request is the low byte of the requested register count.
                Assert.Equal(7, Receive(peer, 8)[5]);
                // The reply carries 14 bytes, or seven registers, and the client keeps only the
                // first six.
                peer.Write(Frame(246, 0x04, 14, 0, 1, 0, 2, 0, 3, 0, 4, 0, 5, 0, 6, 0, 7));
                Assert.Equal(new ushort[] { 1, 2, 3, 4, 5, 6 }, (await input).Select(r => r.Value));

                // A Disconnect while the writer waits to send a request leaves it a port to send to.
                await client.Disconnect();
                // Reconnects at 300 baud, issues the request and disconnects straight away; the
                // peer must still receive the whole frame.
                client.BaudRate = 300;
                await client.Connect();
                read = client.ReadHoldingRegisters(246, 300, 2);
                await client.Disconnect();
                Assert.Equal(Frame(246, 0x03, 0x01, 0x2C, 0x00, 0x02), Receive(peer, 8));
            }
        }

        [Fact]
        public async Task SetValue_waits_and_retries_on_Acknowledge()
        {
            using (var peer = new PseudoTerminal(link))
            {
                var radar = Radar(link);
                var height = new ReferenceHeightProperty(radar);
                var set = height.SetValue("12.5");

                // The float write is 13 bytes: two registers, so four data bytes.
                Receive(peer, 13);
                // Exception code 5 is Acknowledge; SetValue waits and sends the same write again
                // instead of failing.
                peer.Write(Frame(246, 0x90, 5));
                byte[] again = Receive(peer, 13);
                // The reply to the write echoes the start address from the retried request and a
                // count of 2.
                peer.Write(Frame(246, 0x10, again[2], again[3], 0, 2));
                // After the write, SetValue reads the register back, and Value shows what that
                // read returns.
                Receive(peer, 8);
                // 12.5f is 0x41480000, low word first.
                peer.Write(Frame(246, 0x03, 4, 0x00, 0x00, 0x41, 0x48));
                await set;

                Assert.Equal("12.5", height.Value);
                await radar.Disconnect();
            }
        }

        [Fact]
        public async Task Register_writes_keep_their_sequence_and_float_bits()
        {
            using (var gauge = new Gauge(link))
            {
                var radar = Radar(link);
                // Write65kCommand puts the integer at 65000 and the two floats at 65002 and 65004.
                // Each float takes two registers and keeps its bits intact.
                Assert.True(await radar.Write65kCommand(7, 1.5f, -2f));
                Assert.Equal(7u, gauge.Dword(65000));
                Assert.Equal(1.5f, gauge.Float(65002));
                Assert.Equal(-2f, gauge.Float(65004));
                await radar.Disconnect();

                var client = new ModbusClient(246, link) { BaudRate = 9600, Parity = Parity.None, StopBits = StopBits.One, DataBits = 8 };
                await client.Connect();
                // Addresses 100 and then 102 leave a gap at 101, so the client refuses them with
                // this message.
                var outOfSequence = new List<Register> { new Register { Address = 100 }, new Register { Address = 102 } };
                Assert.Equal("Registers are not in sequence", (await Assert.ThrowsAsync<ModbusException>(() => client.WriteRegisters(246, outOfSequence))).Message);
                await client.Disconnect();
            }
        }
    }
}
