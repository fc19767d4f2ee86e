namespace TalriVo
{
    /// <summary>Enumeration identifing the avaialble options in the context menu of HomeView.</summary>
    public enum EHomeViewContextMenuState
    {
        /// <summary>Nothing special.</summary>
        eNone = 0,
        /// <summary>Print selected pages.</summary>
        ePrintSelectedPages = 1,
        /// <summary>Open selected page in a the detail view.</summary>
        eOpenInPageView = 2
    }
}
