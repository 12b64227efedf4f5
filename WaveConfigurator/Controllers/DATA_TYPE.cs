/*
 * Lists two data type tags, DWORD and FLOAT, with fixed codes 0 and 1.
 */
namespace WaveConfigurator.Controllers
{
    public enum DATA_TYPE
    {
        DWORD = 0,
        FLOAT = 1
    }
}
