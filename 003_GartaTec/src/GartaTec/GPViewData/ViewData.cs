using GartaTec.GPData;
using MIREVO;

namespace GartaTec.GPViewData
{
    /// <summary>
    /// The data behind one view of the settings window, read from and written to ConfigDataRW.
    /// </summary>
    public abstract class ViewData
    {
        public abstract GPResult Init(ConfigDataRW ConfigDataRW);
        public abstract GPResult OnOk();
        public abstract int GetID();
        public abstract GPResult Refresh(bool bRefreshFromCore);
        public abstract GPResult Flush();
        public abstract GPResult ReLoad();
    }
}
