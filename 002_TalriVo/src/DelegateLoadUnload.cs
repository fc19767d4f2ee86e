using System;
using MIREVO;

namespace TalriVo
{
    /// <summary>
    /// Delegate method wich is used to load/unload actual UserControl..
    /// </summary>
    /// <param name="state">Load or Unload.</param>
    /// Needed to inform MainApp about finishing of command (unload/load).
    public delegate GPResult DelegateLoadUnload(PageState state);
}
