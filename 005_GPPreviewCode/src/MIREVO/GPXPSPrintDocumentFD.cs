/*
 * Specializes the XPS data tree for a fixed document over fixed pages; the constructor only
 * forwards to the base.
 */
namespace MIREVO
{
    public class GPXPSPrintDocumentFD : GPXPSDataTree<IGPFixedDocument, IGPFixedPage>
    {
        public GPXPSPrintDocumentFD(IGPFixedDocument igpFD, GPXPSDocumentTreeCommitInfo gpCommitInfo)
            :base(igpFD, gpCommitInfo)
        {
        }        
    }
}
