/*
 * Three preview color states, valued 0, 1 and 2 by default.
 */
namespace GPPreviewCode
{
    public enum EPreviewColorState { eDefault, eDefaultBlackAndWhite, eNoColorSupport };
}
