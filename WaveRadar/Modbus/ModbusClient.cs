/*
 * Wraps a Modbus RTU serial transport behind task-returning register reads and writes. Connect
 * builds and starts a ModbusRtuTransport from the stored address, port name and serial settings,
 * and Disconnect or Dispose stops it. Each read or write makes a TaskCompletionSource, wraps it in
 * a private request object and queues that on the transport with a device ID. The transport later
 * calls AcceptsResponse, then ResponseReceived or Timeout, which complete the task with a result
 * or an exception. Connect must come first, since the request methods use the transport field
 * without checking it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;

namespace WaveRadar.Modbus
{
    public class ModbusClient : IDisposable
    {
        /// <summary>
        /// Handed to the transport to filter received frames by their first byte; null lets frames
        /// from any address through.
        /// </summary>
        public byte? Address { get; private set; }

        public string PortName { get; private set; }

        /// <summary>
        /// The serial settings are only read inside Connect, so a change takes effect at the next
        /// Connect.
        /// </summary>
        public int BaudRate { get; set; }

        public Parity Parity { get; set; }

        public StopBits StopBits { get; set; }

        public int DataBits { get; set; }

        /// <summary>
        /// Null leaves the transport's own request timeout in place.
        /// </summary>
        public TimeSpan? RequestTimeout { get; set; }

        public ModbusClient(byte? address, string portName, TimeSpan? requestTimeout = null)
        {
            Address = address;
            PortName = portName;
            RequestTimeout = requestTimeout;
        }

        public async Task Connect()
        {
            try
            {
                // A new transport is built on every Connect, so a running one is stopped first.
                transport?.Stop();
                transport = new ModbusRtuTransport(Address, PortName, BaudRate, DataBits, StopBits, Parity);
                if (RequestTimeout.HasValue)
                {
                    transport.RequestTimeout = RequestTimeout.Value;
                }
                transport.Start();
            }
            catch
            {
                // Clearing the field on failure keeps IsConnected false after a failed open.
                transport = null;
                throw;
            }
        }

        private ModbusRtuTransport transport;

        public async Task Disconnect()
        {
            transport?.Stop();
            transport = null;
        }

        /// <summary>
        /// True once a transport exists; it says nothing about whether a device is answering.
        /// </summary>
        public bool IsConnected => transport != null;

        public Task<List<Register>> ReadInputRegisters(byte deviceId, ushort startAddress, ushort count)
        {
            var tcs = new TaskCompletionSource<List<Register>>();
            // Function 0x04 with a count of exactly 6 asks for one extra register and drops it
            // from the result: 7 go on the wire, a 14-byte count is expected, 6 registers come
            // back.
            transport.SendRequest(deviceId, new ReadRegistersRequest(tcs, 0x04, startAddress, count, count == 6));
            return tcs.Task;
        }

        public Task<List<Register>> ReadHoldingRegisters(byte deviceId, ushort startAddress, ushort count)
        {
            var tcs = new TaskCompletionSource<List<Register>>();
            transport.SendRequest(deviceId, new ReadRegistersRequest(tcs, 0x03, startAddress, count, false));
            return tcs.Task;
        }

        public Task<bool> WriteSingleRegister(byte deviceId, Register register)
        {
            var tcs = new TaskCompletionSource<bool>();
            transport.SendRequest(deviceId, new WriteHoldingRegistersRequest(tcs, new List<Register>() { register }));
            return tcs.Task;
        }

        public Task<bool> WriteRegisters(byte deviceId, List<Register> registers)
        {
            var tcs = new TaskCompletionSource<bool>();
            transport.SendRequest(deviceId, new WriteHoldingRegistersRequest(tcs, registers));
            return tcs.Task;
        }

        #region Dispose Support

        public void Dispose()
        {
            transport?.Stop();
            transport = null;
        }

        #endregion

        #region Mod bus requests

        /// <summary>
        /// Binds a typed TaskCompletionSource to one request. The shared part sorts empty and
        /// exception replies before the subclass parses a normal one.
        /// </summary>
        private abstract class BaseRequest<T> : IModbusRequest
        {
            protected TaskCompletionSource<T> tcs;

            protected byte function;

            public abstract ModbusMessage RequestMessage { get; }

            protected abstract void ValidResponseReceived(ModbusMessage responseMessage);

            public BaseRequest(TaskCompletionSource<T> tcs, byte function)
            {
                this.tcs = tcs;
                this.function = function;
            }

            public virtual bool AcceptsResponse(ModbusMessage responseMessage)
            {
                // Masking the 0x80 bit lets an exception reply match too, e.g. 0x83 & 0x7f gives
                // 0x03.
                return (0x7f & responseMessage.Function) == function;
            }

            public void ResponseReceived(ModbusMessage responseMessage)
            {
                // Checked first because both later branches read Data.
                if (responseMessage.Data.Length == 0)
                {
                    tcs.SetException(new ModbusException("Empty response data"));
                    return;
                }

                if ((0x80 & responseMessage.Function) != 0)
                {
                    // An exception reply carries only the exception code as its first data byte.
                    var exceptionCode = responseMessage.Data[0];
                    tcs.SetException(ModbusException.FromCode(exceptionCode));
                    return;
                }

                ValidResponseReceived(responseMessage);
            }

            /// <summary>
            /// Called by the transport once the request has waited longer than its request timeout.
            /// </summary>
            public void Timeout()
            {
                tcs.SetException(new ModbusTimeoutException());
            }
        }

        private class ReadRegistersRequest : BaseRequest<List<Register>>
        {
            private ushort startAddress;
            private ushort count;
            private bool read1Extra;

            public ReadRegistersRequest(TaskCompletionSource<List<Register>> tcs, byte function, ushort startAddress, ushort count, bool read1Extra)
                : base(tcs, function)
            {
                this.startAddress = startAddress;
                this.count = count;
                this.read1Extra = read1Extra;
            }

            /// <summary>
            /// Built afresh on each get: start address then quantity, big-endian, e.g. start 0x0010
            /// and count 2 give 00 10 00 02.
            /// </summary>
            public override ModbusMessage RequestMessage
            {
                get
                {
                    var ret = new MemoryStream();
                    ret.WriteUint16BigEndian(startAddress);
                    ret.WriteUint16BigEndian((ushort)(count + (this.read1Extra ? 1 : 0)));
                    return new ModbusMessage
                    {
                        Function = this.function,
                        Data = ret.ToArray()
                    };
                }
            }

            public override bool AcceptsResponse(ModbusMessage responseMessage)
            {
                if (!base.AcceptsResponse(responseMessage))
                {
                    return false;
                }

                // Exception replies carry no byte count, so they are bound without the length
                // check.
                if ((0x80 & responseMessage.Function) != 0)
                {
                    return true;
                }

                // Data[0] is the byte count, two per register requested. For example, 10 registers
                // give 20.
                if (responseMessage.Data[0] != 2 * (count + (read1Extra ? 1 : 0)))
                {
                    return false;
                }

                return true;
            }

            /// <summary>
            /// The first data byte is the byte count, followed by two big-endian bytes per
            /// register.
            /// </summary>
            protected override void ValidResponseReceived(ModbusMessage responseMessage)
            {
                var registers = new List<Register>();
                using (var outerStream = new MemoryStream(responseMessage.Data))
                {
                    var byteCount = outerStream.ReadByte();
                    // A reply for 3 registers has 7 data bytes: a count of 6 plus 6 value bytes.
                    if (byteCount != responseMessage.Data.Length - 1)
                    {
                        tcs.SetException(new ModbusException("Read registers response length mismatch"));
                        return;
                    }

                    // Addresses are assigned from startAddress upward. With the extra register,
                    // byteCount 14 yields 6 registers and the last two bytes are left unread.
                    for (var i = 0; i < (byteCount / 2) - (read1Extra ? 1 : 0); i++)
                    {
                        registers.Add(new Register
                        {
                            Address = (ushort)(startAddress + i),
                            Value = outerStream.ReadUint16BigEndian()
                        });
                    }
                }
                tcs.SetResult(registers);
            }
        }

        private class WriteHoldingRegistersRequest : BaseRequest<bool>
        {
            private ushort startAddress;
            private byte[] values;

            /// <summary>
            /// Registers must be non-empty and have consecutive ascending addresses. Addresses 100,
            /// 101, 102 pass, but 100, 102 throws at index 1. The exception leaves
            /// WriteSingleRegister or WriteRegisters directly, before anything is queued.
            /// </summary>
            public WriteHoldingRegistersRequest(TaskCompletionSource<bool> tcs, List<Register> registers)
                : base(tcs, 0x10)
            {
                if (registers.Count == 0)
                {
                    throw new ModbusException("No registers to write");
                }

                var valueOut = new MemoryStream();
                for (var i = 0; i < registers.Count; i++)
                {
                    if (i == 0)
                    {
                        startAddress = registers[i].Address;
                    }
                    if (startAddress + i != registers[i].Address)
                    {
                        throw new ModbusException("Registers are not in sequence");
                    }
                    valueOut.WriteUint16BigEndian(registers[i].Value);
                }
                values = valueOut.ToArray();
            }

            /// <summary>
            /// Start address, register count, byte count, then values. Two registers at 0x0001 give
            /// 00 01 00 02 04 followed by 4 value bytes.
            /// </summary>
            public override ModbusMessage RequestMessage
            {
                get
                {
                    var requestData = new MemoryStream();
                    requestData.WriteUint16BigEndian(startAddress);
                    requestData.WriteUint16BigEndian((ushort)(values.Length / 2));
                    requestData.WriteByte((byte)values.Length);
                    requestData.Write(values, 0, values.Length);
                    return new ModbusMessage
                    {
                        Function = function,
                        Data = requestData.ToArray()
                    };
                }
            }

            public override bool AcceptsResponse(ModbusMessage responseMessage)
            {
                if (!base.AcceptsResponse(responseMessage))
                {
                    return false;
                }

                if ((0x80 & responseMessage.Function) != 0)
                {
                    return true;
                }

                // A reply of another length is still bound here, so ValidResponseReceived faults
                // the task with a length error.
                if (responseMessage.Data.Length != 4)
                {
                    return true;
                }

                // Start address and count must echo this write, so a reply to a write of another
                // range is not bound to this request.
                using (var valueIn = new MemoryStream(responseMessage.Data))
                {
                    if (valueIn.ReadUint16BigEndian() != startAddress)
                    {
                        return false;
                    }

                    if (valueIn.ReadUint16BigEndian() != values.Length / 2)
                    {
                        return false;
                    }
                }

                return true;
            }

            protected override void ValidResponseReceived(ModbusMessage responseMessage)
            {
                if (responseMessage.Data.Length != 4)
                {
                    tcs.SetException(new ModbusException("Write registers response length not valid"));
                    return;
                }

                using (var valueIn = new MemoryStream(responseMessage.Data))
                {
                    if (valueIn.ReadUint16BigEndian() != startAddress)
                    {
                        tcs.SetException(new ModbusException("Write registers start address mismatch"));
                        return;
                    }

                    if (valueIn.ReadUint16BigEndian() != values.Length / 2)
                    {
                        tcs.SetException(new ModbusException("Write registers count mismatch"));
                        return;
                    }
                }

                tcs.SetResult(true);
            }
        }

        #endregion
    }
}
