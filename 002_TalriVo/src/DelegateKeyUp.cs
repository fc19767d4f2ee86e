using System;

namespace TalriVo
{
    /// <summary>
    /// Delegate method wich is used to transport KeyUp events to a IGPSelectable objects.
    /// </summary>
    /// <param name="viewChangeAction">Action which changes views to Thumnbail, Lightbox or PageView.</param>
    public delegate void DelegateKeyUp(EViewChangeAction viewChangeAction);
}
