namespace WaveRadar.Modbus
{
    /// <summary>
    /// Contract used by the transport: the message to send, response matching, and completion on
    /// reply or timeout.
    /// </summary>
    public interface IModbusRequest
    {
        ModbusMessage RequestMessage { get; }

        /// <summary>
        /// Queries whether the specified modbus message is one that this request should bind to
        /// </summary>
        /// <param name="responseMessage">The modbus response message that was received</param>
        /// <returns>Whether this request is accepting the response</returns>
        bool AcceptsResponse(ModbusMessage responseMessage);

        /// <summary>
        /// Event that is fired once a message has been received and accepted by this request. 
        /// </summary>
        /// <param name="responseMessage">The modbus response message which the request signed up for</param>
        void ResponseReceived(ModbusMessage responseMessage);

        /// <summary>
        /// Handles the request timeout
        /// </summary>
        void Timeout();
    }
}
