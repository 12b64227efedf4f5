/*
 * Holds an immutable 32-bit word and reads single bits from it by index.
 */
namespace WaveRadar
{
    public struct Bitfield
    {
        public readonly uint DWord;
        public const int Length = 32;

        public Bitfield(Bitfield bitfield)
        {
            DWord = bitfield.DWord;
        }

        public Bitfield(uint dword)
        {
            DWord = dword;
        }

        /// <summary>
        /// Returns 0 or 1; for example, DWord 6 with index 1 gives 1.
        /// </summary>
        public int GetBit(int index)
        {
            return (int)(this.DWord >> index) & 1;
        }
    }
}
