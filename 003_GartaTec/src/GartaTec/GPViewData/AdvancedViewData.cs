/*
 * Lets the advanced tab edit hardware acceleration and waiting on print jobs, working on a private
 * copy of the general settings. ReLoad, run by Init and Refresh, replaces the copy with a fresh
 * clone from ConfigDataRW, which drops unsaved edits. OnOk copies the two values and their dirty
 * flags back into the shared config data. Init must come first, because the copy is null until a
 * load succeeds and the properties would throw.
 */
using GartaTec.GPData;
using MIREVO;

namespace GartaTec.GPViewData
{
    /// <summary>
    /// The advanced tab's data (CAdvancedView): hardware acceleration and waiting on network
    /// printer jobs, edited on a copy of the settings and handed back on OK.
    /// </summary>
    public class AdvancedViewData : ViewData
    {
        private ConfigDataRW m_ConfigDataRW;
        /// <summary>
        /// A member-wise clone is a separate copy here, since every field of GPSETTINGSDATA is a
        /// value type.
        /// </summary>
        public GPSETTINGSDATA m_GPSettingsData;

        public bool HardwareAcceleration
        {
            get { return m_GPSettingsData.HardwareAcceleration; }
            set { m_GPSettingsData.HardwareAcceleration = value; }
        }

        public bool WaitOnPrintJob
        {
            get { return m_GPSettingsData.WaitOnPrintJob; }
            set { m_GPSettingsData.WaitOnPrintJob = value; }
        }

        public override GPResult Init(ConfigDataRW ConfigDataRW)
        {
            m_ConfigDataRW = ConfigDataRW;
            return ReLoad();
        }

        public override GPResult OnOk()
        {
            GPConfigData gpConfigData = null;
            // If Get fails, nothing is copied back and the failure is returned.
            GPResult gpResult = m_ConfigDataRW.Get(ref gpConfigData);
            if (!GPResult.FAILED(gpResult))
            {
                gpConfigData.GPSettings.HardwareAcceleration = m_GPSettingsData.HardwareAcceleration;
                gpConfigData.GPSettings.HardwareAccelerationDirtyFlag = m_GPSettingsData.HardwareAccelerationDirtyFlag;
                gpConfigData.GPSettings.WaitOnPrintJob = m_GPSettingsData.WaitOnPrintJob;
                gpConfigData.GPSettings.WaitOnPrintJobDirtyFlag = m_GPSettingsData.WaitOnPrintJobDirtyFlag;
            }
            return gpResult;
        }

        public override int GetID()
        {
            return 101;
        }

        public override GPResult Refresh(bool bRefreshFromCore)
        {
            return ReLoad();
        }

        public override GPResult Flush()
        {
            return new GPResult(string.Empty, GPResult.S_OK);
        }

        public override GPResult ReLoad()
        {
            GPConfigData gpConfigData = null;
            GPResult gpResult = m_ConfigDataRW.Get(ref gpConfigData);
            if (!GPResult.FAILED(gpResult))
            {
                // A failed Get keeps the previous copy, which is null on the first load.
                m_GPSettingsData = (GPSETTINGSDATA)gpConfigData.GPSettings.Clone();
            }
            return gpResult;
        }
    }
}
