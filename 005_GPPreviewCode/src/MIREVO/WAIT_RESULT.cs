/*
 * Mirrors the Win32 wait return codes; WAIT_FAILED is 0xFFFFFFFF read as signed.
 */
namespace MIREVO
{
    enum WAIT_RESULT : int
    {
        WAIT_OBJECT_0   = 0x0000000,
        WAIT_ABANDONED  = 0x0000080,
        WAIT_TIMEOUT    = 0x0000102,
        WAIT_FAILED     = -1
    };

}
