/*
 * Names the two duplex binding edges, with long edge as zero.
 */
namespace GPPreviewCode
{
    public enum EDuplexEdge
    {
        eLongEdge = 0,
        eShortEdge
    }
}
