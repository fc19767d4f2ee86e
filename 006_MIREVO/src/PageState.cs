namespace MIREVO
{
    #region PageState                                             ---ENUM

    /// <summary>
    /// Enumerates the kinds of loading status for a page.
    /// </summary>
    public enum PageState
    {
        /// <summary>
        /// This  page is not loaded.
        /// </summary>
        eNone,
        /// <summary>
        /// This  page is loaded.
        /// </summary>
        eLoaded,
        /// <summary>
        /// This  page should be reload by forced .
        /// </summary>
        eForceLoad,
        /// <summary>
        /// This  page  has   been unloaded. 
        /// </summary>
        eUnLoaded,
        /// <summary>
        /// This  page  has been updated/changed.
        /// </summary>
        eUpdated,
        /// <summary>
        /// This page is being loaded (for the page list: load the pages in view).
        /// </summary>
        eLoading,
        /// <summary>
        /// This page is being unloaded (for the page list: drop the pages out of view).
        /// </summary>
        eUnloading
    };
    #endregion

}
