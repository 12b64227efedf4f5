/*
 * A 16-bit register value paired with its Modbus register address.
 */
namespace WaveRadar.Modbus
{
    public class Register
    {
        public ushort Value { get; set; }

        public ushort Address { get; set; }
    }
}
