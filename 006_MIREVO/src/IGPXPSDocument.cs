/*
 * Declares reading, replacing, deleting and inserting fixed pages, addressed either by document
 * and page number or by a single page index across documents.
 */
namespace MIREVO
{
    #region IGPXPSDocument                                            ---INTERFACE
    public interface IGPXPSDocument
    {
        #region Public Methods
        GPResult GetPage(uint unDocNo, uint unPageNo, out IGPFixedPage igpFP);
        /// <summary>
        /// The single-index lookup also returns the number of the document that holds the page.
        /// </summary>
        GPResult GetPage(uint unPageIndex, out IGPFixedPage igpFP, out uint unDocNo);
        GPResult UpdatePage(uint unPageIndex, IGPFixedPage igpFP);
        GPResult DeletePage(uint unDocNo, uint unPageNo);
        GPResult DeletePage(uint unPageIndex);
        GPResult InsertPage(uint unDocNo, uint unPageNo, IGPFixedPage igpFP);
        GPResult InsertPage(uint unPageIndex, IGPFixedPage igpFP);
        GPResult CommitChanges();
        #endregion
    }
    #endregion
}
