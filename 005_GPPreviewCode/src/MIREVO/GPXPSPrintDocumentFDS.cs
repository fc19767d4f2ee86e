/*
 * Specializes the XPS data tree for a fixed document sequence over GPXPSPrintDocumentFD nodes; the
 * constructor only forwards to the base.
 */
namespace MIREVO
{
    public class GPXPSPrintDocumentFDS : GPXPSDataTree<IGPFixedDocumentSequence, GPXPSPrintDocumentFD>
    {
        public GPXPSPrintDocumentFDS(IGPFixedDocumentSequence igpFDS, GPXPSDocumentTreeCommitInfo gpCommitInfo)
            :base(igpFDS, gpCommitInfo)
        {
        }        
    }
}
