/*
 * Names the start placements that IFileDlgExt.FileDlgStartLocation can hold.
 */
namespace GPPreviewCode
{
    public enum AddonWindowLocation
    {
        BottomRight,
        Right,
        Bottom
    }
}
