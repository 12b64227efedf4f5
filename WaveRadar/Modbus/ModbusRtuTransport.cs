using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace WaveRadar.Modbus
{
    /// <summary>
    /// Half-duplex RTU transport. A writer thread drains a send queue, and a reader thread rebuilds
    /// frames from raw bytes and matches them to pending requests in FIFO order.
    /// </summary>
    public class ModbusRtuTransport
    {
        // address if used by this driver - used to detect response frames from other devices on the bus
        private byte? address;

        private SerialPort port;

        private volatile bool running;

        /// <summary>
        /// Gets or sets the modbus receive message timeout. This is how long we will wait before
        /// considering a frame has been lost and stop waiting for it.
        /// </summary>
        public TimeSpan ReceiveMessageTimeout { get; set; } = TimeSpan.FromSeconds(5);

        public TimeSpan RequestTimeout { get; set; } = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Gets or sets the serial port read timeout. This specifies how long the porocessor
        /// will wait for bytes after the last byte was received before returning the byte buffer to us.
        /// </summary>
        public TimeSpan ReadTimeout { get; set; } = TimeSpan.FromSeconds(0.05);

        /// <summary>
        /// Queue of requests we are expecting responses for, or are queued to be sent
        /// </summary>
        private LinkedList<QueuedRequest> requestQueue;

        /// <summary>
        /// Thread that reads responses from serial port
        /// </summary>
        private Thread readThread;

        /// <summary>
        /// Thread cancellation token source controlling shut down of writeThread
        /// </summary>
        private CancellationTokenSource writeThreadCts;

        /// <summary>
        /// Thread that send requests into serial port
        /// </summary>
        private Thread writeThread;

        /// <summary>
        /// Queue of requests to be sent
        /// </summary>
        private BlockingCollection<ModbusRtuFrame> requestsToSend;

        /// <summary>
        /// Buffers we are keeping hold of in case a frame straddles two or more serial receive buffers
        /// </summary>
        private LinkedList<TimestampedByteArray> byteQueue;

        /// <summary>
        /// Length of all byte[] in byteQueue, summed
        /// </summary>
        private int byteQueueLength;

        /// <summary>
        /// Event that is fired every time a frame is received that has no matching request
        /// </summary>
        public event EventHandler<ModbusMessage> UnhandledResponse;

        /// <summary>
        /// Constructs a new transport instance
        /// </summary>
        /// <param name="portName">serial port name</param>
        /// <param name="baudRate">baud rate</param>
        /// <param name="dataBits">data bits</param>
        /// <param name="stopBits">stop bits</param>
        /// <param name="parity">parity</param>
        public ModbusRtuTransport(byte? address, string portName, int baudRate, int dataBits, StopBits stopBits, Parity parity)
        {
            this.address = address;
            this.port = new SerialPort(portName, baudRate, parity, dataBits, stopBits);
            // Short read timeout so that the reader loop keeps cycling to expire buffers and
            // requests and to notice Stop.
            this.port.ReadTimeout = (int)ReadTimeout.TotalMilliseconds;
        }

        /// <summary>
        /// Start serial port processing. Spins up a reader thread which handles 
        /// reading bytes from the port and turns them into requests, and a writer 
        /// thread that just handles writing requests to the serial port.
        /// </summary>
        public void Start()
        {
            this.running = true;
            this.requestQueue = new LinkedList<QueuedRequest>();
            this.requestsToSend = new BlockingCollection<ModbusRtuFrame>();

            this.writeThreadCts = new CancellationTokenSource();

            // Port opened before the threads start, because both threads use it straight away.
            this.port.Open();

            this.readThread = new Thread(this.Read);
            this.readThread.IsBackground = true;
            this.readThread.Name = "MODBUS serial port reader";
            this.readThread.Start();

            this.writeThread = new Thread(this.Write);
            this.writeThread.IsBackground = true;
            this.writeThread.Name = "MODBUS serial port writer";
            this.writeThread.Start();
        }

        /// <summary>
        /// Stop serial port transport - shuts down writer and reader threads and closes the port
        /// </summary>
        public void Stop()
        {
            this.running = false;
            // The reader is joined before the port closes so that it is not left blocked in a read
            // on a closed port.
            this.readThread.Join();

            // The writer can only leave Take through cancellation, so Cancel must come before Join
            // or Stop hangs. It is joined before the port closes, so a frame it is about to send
            // still goes to an open port.
            this.writeThreadCts.Cancel();
            this.writeThread.Join();

            this.port.Close();

            this.requestsToSend.Dispose();
            this.requestsToSend = null;
        }

        /// <summary>
        /// Sends a modbus frame to the serial port.
        /// </summary>
        /// <param name="req">The request to send</param>
        public void SendRequest(byte address, IModbusRequest req)
        {
            // Adds to the request list and the send queue under one lock, so send order matches
            // the order used for matching and timeouts. Throws if called after Stop, because the
            // send queue is null then.
            lock (this.requestQueue)
            {
                this.requestQueue.AddLast(new QueuedRequest(req));
                this.requestsToSend.Add(ModbusRtuFrame.Wrap(address, req.RequestMessage));
            }
        }

        /// <summary>
        /// Main read thread body
        /// </summary>
        void Read()
        {
            this.byteQueue = new LinkedList<TimestampedByteArray>();
            this.byteQueueLength = 0;
            var buf = new byte[128];

            while (this.running)
            {
                // try to read some bytes from the serial port
                try
                {
                    // On timeout, the reader still goes on to expire buffers, parse and match in
                    // the same pass.
                    var len = this.port.BaseStream.Read(buf, 0, buf.Length);
                    this.byteQueue.AddLast(new TimestampedByteArray(buf, len));
                    this.byteQueueLength += len;
                }
                catch (TimeoutException)
                {
                }

                // if we have any byte[] in the queue that are older than our
                // timeout window, we evict them (as we assume theyr're not being a valid frame)
                this.TimeoutBuffers();

                // look for any plausible frames and pull their bytes out into
                // new byte[] buffers that we can parse. then we can confirm
                // the addess and crc are correct
                List<ModbusRtuFrame> frames = this.GetFrames();

                LinkedList<QueuedRequest> requestsCopy;
                // The list is copied under the lock so that matching and completion run without
                // holding it while callers enqueue.
                lock (this.requestQueue)
                {
                    // time out any expired requests
                    this.TimeoutExpiredRequests();

                    // create a copy
                    requestsCopy = new LinkedList<QueuedRequest>(this.requestQueue);
                }

                // find matching requests
                var removalList = new HashSet<QueuedRequest>();
                foreach (ModbusRtuFrame frame in frames)
                {
                    var matched = false;

                    // look for a request in our outstanding request list to match the
                    // received frame
                    foreach (QueuedRequest req in requestsCopy)
                    {
                        // The oldest pending request that accepts a frame takes it. removalList
                        // stops one request from taking two frames in the same pass.
                        if (!removalList.Contains(req) && req.Request.AcceptsResponse(frame.Message))
                        {
                            ModbusRtuFrame frame_ = frame;
                            QueuedRequest req_ = req;
                            // Completion runs on the thread pool so that caller continuations
                            // cannot stall the reader thread.
                            Task.Run(() => { req_.Request.ResponseReceived(frame_.Message); });
                            removalList.Add(req);
                            matched = true;
                            break;
                        }
                    }

                    if (!matched)
                    {
                        // Unmatched function 0x04 replies with 13 data bytes are still raised, but
                        // without a warning. 13 bytes is the reply to a 6-register read.
                        if (frame.Message.Function != 0x04 || frame.Message.Data.Length != 13)
                        {
                            Trace.TraceWarning("Unhandled MODBUS frame " + frame);
                        }
                        this.UnhandledResponse?.Invoke(this, frame.Message);
                    }
                }

                // remove matched requests from queue
                lock (this.requestQueue)
                {
                    foreach (QueuedRequest req in removalList)
                    {
                        this.requestQueue.Remove(req);
                    }
                }
            }
        }

        /// <summary>
        /// Evicts any expired byte buffers from the running received buffer collection
        /// </summary>
        void TimeoutBuffers()
        {
            // Buffers older than ReceiveMessageTimeout, default 5 s, are dropped together with any
            // partial frame in them.
            while (this.byteQueue.First != null && DateTimeOffset.UtcNow - this.byteQueue.First.Value.Timestamp > this.ReceiveMessageTimeout)
            {
                this.byteQueueLength -= this.byteQueue.First.Value.Buffer.Length;
                Trace.TraceWarning("Byte buffer timeout");
                this.byteQueue.RemoveFirst();
            }
        }

        /// <summary>
        /// Detects and pulls any plausible modbus frames out of the single continuous running buffer
        /// </summary>
        /// <returns>List of frames pulled from buffer</returns>
        List<ModbusRtuFrame> GetFrames()
        {
            var ret = new List<ModbusRtuFrame>();

            // continuous buffer of all received bytes until read timeout occurs
            var allBytes = this.JoinByteQueue();
            int lastFrameEnd = 0;
            // Scans each offset as a possible frame start. 5 bytes is the shortest frame: address,
            // function, one data byte and CRC.
            for (var i = 0; i <= this.byteQueueLength - 5; i++) // a frame is at least 5 bytes long
            {
                if (this.address == null || allBytes[i] == this.address.Value)
                {
                    var function = allBytes[i + 1];
                    bool isException = false;
                    if ((function & 0x80) != 0)
                    {
                        isException = true;
                        // The exception bit is cleared so that exception replies are sized by the
                        // same function check.
                        function -= 0x80;
                    }
                    if (function == 0x03 || function == 0x04 || function == 0x10)
                    {
                        int minLength, maxLength;
                        if (isException)
                        {
                            minLength = maxLength = 5;
                        }
                        else if (function == 0x03 || function == 0x04)
                        {
                            // Read replies are 5 bytes of overhead plus the byte count. For
                            // example, a byte count of 20 gives a 25-byte frame.
                            minLength = maxLength = 5 + allBytes[i + 2];
                        }
                        else if (function == 0x10)
                        {
                            minLength = maxLength = 8;
                        }
                        else
                        {
                            minLength = 5;
                            maxLength = 255;
                        }
                        for (var len = minLength; len <= maxLength && i + len <= this.byteQueueLength; len++)
                        {
                            // A CRC match is what confirms a frame; an address match alone may be
                            // a data byte that happens to equal it.
                            if (ModbusRtuFrame.GetCrc(allBytes, i + len - 2) == ModbusRtuFrame.CalculateCrc(allBytes, i, len - 2))
                            {
                                ret.Add(ModbusRtuFrame.Read(allBytes, i, len));
                                lastFrameEnd = i + len;
                                // Resumes the scan after the frame, because the loop's i++ moves
                                // it onto lastFrameEnd.
                                i = lastFrameEnd - 1;
                                break;
                            }
                        }
                    }
                }
            }

            // evict any bytes we just turned into a frame
            lastFrameEnd = Math.Max(lastFrameEnd, this.byteQueueLength - 254);
            while (lastFrameEnd != 0 && lastFrameEnd - this.byteQueue.First.Value.Buffer.Length >= 0)
            {
                lastFrameEnd -= this.byteQueue.First.Value.Buffer.Length;
                this.byteQueueLength -= this.byteQueue.First.Value.Buffer.Length;
                this.byteQueue.RemoveFirst();
            }
            // A partial leading buffer is trimmed so that its remaining bytes stay queued for the
            // next parse.
            if (lastFrameEnd != 0)
            {
                var buf = new byte[this.byteQueue.First.Value.Buffer.Length - lastFrameEnd];
                Array.Copy(this.byteQueue.First.Value.Buffer, lastFrameEnd, buf, 0, buf.Length);
                this.byteQueue.First.Value.Buffer = buf;
                this.byteQueueLength -= lastFrameEnd;
                lastFrameEnd = 0;
            }
            return ret;
        }

        /// <summary>
        /// Joins all running byte buffers into a single continuous byte buffer
        /// </summary>
        /// <returns>Byte buffer</returns>
        byte[] JoinByteQueue()
        {
            var ret = new byte[this.byteQueueLength];
            var offset = 0;
            foreach (TimestampedByteArray buf in this.byteQueue)
            {
                Array.Copy(buf.Buffer, 0, ret, offset, buf.Buffer.Length);
                offset += buf.Buffer.Length;
            }
            return ret;
        }

        /// <summary>
        /// Evicts expired requests from the running queue, and calls their timeout exception handler.
        /// </summary>
        void TimeoutExpiredRequests()
        {
            // Requests are queued in timestamp order, so expiry only needs to look at the head of
            // the list.
            while (this.requestQueue.First != null && DateTimeOffset.UtcNow - this.requestQueue.First.Value.Timestamp > this.RequestTimeout)
            {
                var req = this.requestQueue.First.Value.Request;
                Task.Run(() => { req.Timeout(); });
                Trace.TraceWarning("Request timeout: " + this.requestQueue.First.Value?.ToString());
                this.requestQueue.RemoveFirst();
            }
        }

        /// <summary>
        /// Main writer thread body
        /// </summary>
        void Write()
        {
            try
            {
                while (true)
                {
                    // block until next frame to send
                    ModbusRtuFrame frame = this.requestsToSend.Take(this.writeThreadCts.Token);

                    // wait before sending the frame so that the slave devices
                    // have a chance to send a response - the datasheet states that
                    // a device should take about 38.5 bits to respond (ish)
                    Thread.Sleep(TimeSpan.FromMilliseconds(38.5e3 / this.port.BaudRate));

                    // marshal frame into bytes
                    var ms = new MemoryStream();
                    frame.Write(ms);
                    var buf = ms.ToArray();

                    // send to serial port
                    this.port.RtsEnable = true;
                    this.port.DtrEnable = false;
                    this.port.BaseStream.Write(buf, 0, buf.Length);
                    this.port.BaseStream.Flush();
                    this.port.RtsEnable = false;
                    this.port.DtrEnable = true;
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Class representing a queued modbus request
        /// </summary>
        private class QueuedRequest
        {
            /// <summary>
            /// Gets the modbus request object
            /// </summary>
            public IModbusRequest Request { get; private set; }

            /// <summary>
            /// Gets the timestamp of when the request was queued for transmission
            /// </summary>
            public DateTimeOffset Timestamp { get; } = DateTimeOffset.UtcNow;

            /// <summary>
            /// Constructs a new object
            /// </summary>
            /// <param name="request">Modbus request object</param>
            public QueuedRequest(IModbusRequest request)
            {
                this.Request = request;
            }
        }

        /// <summary>
        /// Holds a private copy of the bytes, because the reader reuses its 128-byte buffer.
        /// </summary>
        private class TimestampedByteArray
        {
            /// <summary>
            /// Gets the raw byte buffer
            /// </summary>
            public byte[] Buffer { get; set; }

            /// <summary>
            /// Gets the timestamp of when the buffer was received
            /// </summary>
            public DateTimeOffset Timestamp { get; } = DateTimeOffset.UtcNow;

            /// <summary>
            /// Constructs a new object consuming bytes from an existing buffer
            /// </summary>
            /// <param name="buffer">Source buffer - contents will be copied</param>
            /// <param name="n">Length of source buffer to copy from</param>
            public TimestampedByteArray(byte[] buffer, int n)
            {
                this.Buffer = new byte[n];
                Array.Copy(buffer, 0, this.Buffer, 0, n);
            }
        }
    }
}
