using System;

namespace TalriVo
{
    /// <summary>
    /// Why the visible pages of a list view changed.
    /// </summary>
    [Flags]
    public enum EViewChangeAction
    {
        None = 0,
        eScrollChange = 1,
        eDPIChange = 2
    }

    /// <summary>
    /// A run of page indexes, both ends included; 0..0 when there is none.
    /// </summary>
    public class Range
    {
        public int StartingIndex { get; set; }
        public int EndingIndex { get; set; }
    }

    /// <summary>
    /// The pages that came into view (ViewChanged).
    /// </summary>
    public class ViewChangedEventArgs : EventArgs
    {
        public Range Range { get; set; }
        public bool IsThreadStop { get; set; }
    }

    /// <summary>
    /// The pages that went out of view (ViewItemsUnloaded).
    /// </summary>
    public class ViewItemsUnloadedEventArgs : EventArgs
    {
        private readonly UnloadParam m_UnloadParameters = new UnloadParam(new Range(), false);

        public UnloadParam UnloadParameters
        {
            get { return m_UnloadParameters; }
        }
    }
}
