/*
 * Pairs a register name with its 16-bit Modbus register address; both are fixed at construction.
 */
namespace WaveRadar
{
    public class IniRegister
    {
        public string Name { get; }
        public ushort RegisterAddress { get; }

        public IniRegister(string name, ushort address)
        {
            Name = name;
            RegisterAddress = address;
        }
    }
}
