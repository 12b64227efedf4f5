using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Threading;

namespace GaugeStandIn
{
    /// <summary>
    /// Stand-in for the wave radar gauge, a device: a Modbus RTU slave on a pseudo-terminal.
    /// One map of 16-bit registers serves holding (0x03) and input (0x04) reads and takes 0x10
    /// writes; 32-bit values are two registers, low word first. It answers only frames for the
    /// address held in register 204, ignores frames with a bad CRC and answers exception 2 for a
    /// register outside its map. Its factory values come from factory.txt. Writing command id 20
    /// to 65000 computes a wave with an echo peak at its own air gap.
    /// </summary>
    public sealed class Gauge : IDisposable
    {
        private const ushort ADDRESS = 204;
        private const ushort AIR_GAP = 21130;
        private const ushort COMMAND_STATUS = 5710;
        private const ushort COMMAND_ID = 65000;
        private const uint GET_WAVE = 20;
        private const ushort SIGNAL_LENGTH = 51002;
        private const ushort LOCKED = 51004;
        private const ushort BIN_TO_DIST = 51006;
        private const ushort ZERO_DIST = 51008;
        private const ushort SAMPLES = 51020;
        private const int WAVE_LENGTH = 150;
        private const float BIN = 0.1f;

        private readonly Dictionary<ushort, ushort> registers = new Dictionary<ushort, ushort>();
        private readonly PseudoTerminal line;
        private readonly Thread thread;
        private volatile bool running = true;

        /// <param name="link">Where the program's end of the line is linked, e.g. /tmp/ttyGAUGE.</param>
        public Gauge(string link)
        {
            // Each line: register, kind (word, dword or float), value, then a comment.
            foreach (string text in File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "factory.txt")))
            {
                string[] field = text.Split('#')[0].Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
                if (field.Length < 3)
                {
                    continue;
                }
                ushort register = ushort.Parse(field[0]);
                if (field[1] == "float")
                {
                    Set(register, float.Parse(field[2], CultureInfo.InvariantCulture));
                }
                else if (field[1] == "dword")
                {
                    Set(register, uint.Parse(field[2]));
                }
                else
                {
                    registers[register] = ushort.Parse(field[2]);
                }
            }
            line = new PseudoTerminal(link);
            thread = new Thread(Serve) { IsBackground = true, Name = "Gauge stand-in" };
            thread.Start();
        }

        public uint Dword(ushort register)
        {
            lock (registers)
            {
                return (uint)(registers[(ushort)(register + 1)] << 16 | registers[register]);
            }
        }

        public float Float(ushort register)
        {
            return BitConverter.ToSingle(BitConverter.GetBytes(Dword(register)), 0);
        }

        public void Set(ushort register, uint value)
        {
            lock (registers)
            {
                registers[register] = (ushort)value;
                registers[(ushort)(register + 1)] = (ushort)(value >> 16);
            }
        }

        public void Set(ushort register, float value)
        {
            Set(register, BitConverter.ToUInt32(BitConverter.GetBytes(value), 0));
        }

        private void Serve()
        {
            var received = new List<byte>();
            var buffer = new byte[512];
            while (running)
            {
                int n = line.Read(buffer, 50);
                if (n == 0)
                {
                    // A silence ends a frame: what is left is no whole request.
                    received.Clear();
                    continue;
                }
                for (int i = 0; i < n; i++)
                {
                    received.Add(buffer[i]);
                }
                int length = received.Count < 7 ? 8 : received[1] == 0x10 ? 9 + received[6] : 8;
                if (received.Count < length)
                {
                    continue;
                }
                byte[] frame = received.GetRange(0, length).ToArray();
                received.Clear();
                if (Crc(frame, length - 2) == (frame[length - 2] | frame[length - 1] << 8) && frame[0] == (byte)Dword(ADDRESS))
                {
                    byte[] reply = Answer(frame);
                    ushort crc = Crc(reply, reply.Length - 2);
                    reply[reply.Length - 2] = (byte)crc;
                    reply[reply.Length - 1] = (byte)(crc >> 8);
                    line.Write(reply);
                }
            }
        }

        /// <summary>
        /// The reply to one request with a good CRC, with room for its CRC at the end.
        /// </summary>
        private byte[] Answer(byte[] frame)
        {
            byte function = frame[1];
            int start = frame[2] << 8 | frame[3];
            int count = frame[4] << 8 | frame[5];
            var reply = new MemoryStream();
            reply.WriteByte(frame[0]);
            lock (registers)
            {
                for (int i = 0; i < count; i++)
                {
                    if (!registers.ContainsKey((ushort)(start + i)))
                    {
                        // Illegal Data Address
                        return new byte[] { frame[0], (byte)(function | 0x80), 2, 0, 0 };
                    }
                }
                reply.WriteByte(function);
                if (function == 0x10)
                {
                    for (int i = 0; i < count; i++)
                    {
                        registers[(ushort)(start + i)] = (ushort)(frame[7 + 2 * i] << 8 | frame[8 + 2 * i]);
                    }
                    if (start <= COMMAND_ID && start + count > COMMAND_ID + 1 && Dword(COMMAND_ID) == GET_WAVE)
                    {
                        ComputeWave();
                    }
                    reply.Write(frame, 2, 4);
                }
                else
                {
                    reply.WriteByte((byte)(2 * count));
                    for (int i = 0; i < count; i++)
                    {
                        ushort value = registers[(ushort)(start + i)];
                        reply.WriteByte((byte)(value >> 8));
                        reply.WriteByte((byte)value);
                    }
                }
            }
            reply.Write(new byte[2], 0, 2);
            return reply.ToArray();
        }

        /// <summary>
        /// The echo: a peak of 1 V at the air gap, over WAVE_LENGTH samples BIN metres apart.
        /// </summary>
        private void ComputeWave()
        {
            float airGap = Float(AIR_GAP);
            for (int i = 0; i < WAVE_LENGTH; i++)
            {
                float distance = i * BIN - airGap;
                Set((ushort)(SAMPLES + 2 * i), (float)Math.Exp(-distance * distance / 0.1));
            }
            Set(SIGNAL_LENGTH, (uint)WAVE_LENGTH);
            Set(LOCKED, 1u);
            Set(BIN_TO_DIST, BIN);
            Set(ZERO_DIST, 0f);
            Set(COMMAND_STATUS, 0u);
        }

        /// <summary>
        /// Modbus CRC-16: reflected polynomial 0xA001 from 0xFFFF, over the first length bytes.
        /// </summary>
        private static ushort Crc(byte[] data, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = 0; i < length; i++)
            {
                crc ^= data[i];
                for (int bit = 0; bit < 8; bit++)
                {
                    crc = (crc & 1) != 0 ? (ushort)((crc >> 1) ^ 0xA001) : (ushort)(crc >> 1);
                }
            }
            return crc;
        }

        public void Dispose()
        {
            running = false;
            thread.Join();
            line.Dispose();
        }
    }
}
