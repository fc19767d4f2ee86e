/*
 * Holds the version strings the About view shows, taken from the config data that ConfigDataRW.Get
 * returns. GetInstance creates one shared object on first use. Init must run before Refresh or
 * ReLoad, since both read through the stored ConfigDataRW. OnOk and Flush write nothing and always
 * report success.
 */
using System;
using GartaTec.GPData;
using MIREVO;

namespace GartaTec.GPViewData
{
    /// <summary>
    /// The versions the About view shows, taken from ConfigDataRW's ABOUTDATA. Read only.
    /// </summary>
    public class AboutViewData : ViewData
    {
        private static AboutViewData aboutViewData = null;
        private ConfigDataRW m_ConfigDataRW;
        /// <summary>
        /// Starts empty, so the version properties return null until a Refresh succeeds.
        /// </summary>
        private ABOUTDATA m_AboutData = new ABOUTDATA();

        public static AboutViewData GetInstance
        {
            get
            {
                if (aboutViewData == null)
                {
                    aboutViewData = new AboutViewData();
                }
                return aboutViewData;
            }
        }

        private AboutViewData()
        {
        }

        public string DriverVersion { get { return m_AboutData.DriverVersion; } }
        public string PreviewVersion { get { return m_AboutData.PreviewVersion; } }
        public string XPSDRVVersion { get { return m_AboutData.XPSDRVVersion; } }

        public override GPResult Init(ConfigDataRW ConfigDataRW)
        {
            m_ConfigDataRW = ConfigDataRW;
            return Refresh(true);
        }

        public override GPResult OnOk()
        {
            return new GPResult(string.Empty, GPResult.S_OK);
        }

        public override int GetID()
        {
            return 101;
        }

        public override GPResult Refresh(bool bRefreshFromCore)
        {
            GPResult gpResult = new GPResult();
            try
            {
                GPConfigData gpConfigData = null;
                // If Get fails, its result is returned and the earlier versions stay.
                if (!GPResult.FAILED(gpResult = m_ConfigDataRW.Get(ref gpConfigData)))
                {
                    // This points at the config data's own AboutData object, so later changes to
                    // that object show up through these properties.
                    m_AboutData = gpConfigData.AboutData;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                // A call before Init has no ConfigDataRW, so it fails here with E_EXCEPTION.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Refresh(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        public override GPResult Flush()
        {
            return new GPResult(string.Empty, GPResult.S_OK);
        }

        public override GPResult ReLoad()
        {
            return Refresh(true);
        }
    }
}
