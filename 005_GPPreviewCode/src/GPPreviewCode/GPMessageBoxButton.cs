/*
 * Three button choices for a message box, valued 0, 1 and 2.
 */
namespace GPPreviewCode
{
    public enum GPMessageBoxButton
    {
        OK,
        OKCancel,
        YesNo
    }
}
