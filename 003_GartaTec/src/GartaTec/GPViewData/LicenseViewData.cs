/*
 * Holds an editable copy of the application's license record for a view, backed by the shared
 * configuration store reached through ConfigDataRW. Init and ReLoad take a clone of the stored
 * license data. The bound properties read and write that clone and raise PropertyChanged, and OnOk
 * copies the edited fields back into the store. Refresh pulls current store values into the clone
 * through those properties so a bound view updates, while ValidateLicense and RemoveLicense hand
 * their work to the store. Init has to run first, because most members use the store reference or
 * the clone it sets.
 */
using System;
using SolviTec;
using MIREVO;
using System.ComponentModel;
using GartaTec.GPData;

namespace GartaTec.GPViewData
{
    public class LicenseViewData : ViewData, INotifyPropertyChanged
    {
        /// <summary>
        /// Single shared instance created lazily by GetInstance; ReleaseInstance only clears this
        /// reference, so the next GetInstance builds a fresh object that needs Init again.
        /// </summary>
        private static LicenseViewData licenseViewData = null;
        /// <summary>
        /// Set once Init finishes; any later Init call returns S_OK at once without re-reading the
        /// store or replacing the clone, so reloading goes through ReLoad instead.
        /// </summary>
        private bool m_bIsInitialized;
        #region "---- External Instances  ----"
        private ConfigDataRW m_ConfigDataRW;
        #endregion
        /// <summary>
        /// Working copy of the license record; edits made through the properties stay here until
        /// OnOk writes them to the store. Flush sets it to null, and every property accessor
        /// dereferences it.
        /// </summary>
        private LICENSEDATA m_LicenseData;
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        public static LicenseViewData GetInstance
        {
            get
            {
                if (licenseViewData == null)
                {
                    licenseViewData = new LicenseViewData();
                }
                return licenseViewData;
            }
        }
        public static void ReleaseInstance()
        {
            licenseViewData = null;
        }
        #region "---- Ctor and other Core Methods ----"
        // Constructor
        private LicenseViewData()
        {
        }
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Copying the delegate to a local first means a handler removed between the null check
            // and the call cannot leave a null delegate to invoke.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                handler(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        public override GPResult Init(ConfigDataRW ConfigDataRW)
        {
            
            GPResult res = new GPResult();
            try
            {
                if (m_bIsInitialized)
                {
                    res.ErrorCode = GPResult.S_OK;
                    return res;
                }
                m_ConfigDataRW = ConfigDataRW;
                GPConfigData pData = null;
                // A clone is kept rather than the store's own object, so property edits do not
                // reach the store until OnOk copies them over.
                if (GPResult.SUCCEEDED(res = m_ConfigDataRW.Get(ref pData)))
                {
                    m_LicenseData = (LICENSEDATA)pData.GPLicenseInfo.Clone();
                }
                m_bIsInitialized = true;
                res.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                res.ErrorCode = GPResult.E_EXCEPTION;
                res.ErrorMessage = "Init():-" + ex.ToString();
            }
            return res;
        }
        public override int GetID()
        {
            return 103;
        }
        /// <summary>
        /// Writes seven edited fields from the working copy into the stored license record.
        /// LicenseState and RemainingDays are not copied back; they only flow from the store into
        /// the copy, in Refresh.
        /// </summary>
        public override GPResult OnOk()
        {
            GPResult res = new GPResult();
            try
            {
                GPConfigData pData = null;
                if (GPResult.SUCCEEDED(res = m_ConfigDataRW.Get(ref pData)))
                {
                    pData.GPLicenseInfo.LicenseExist = m_LicenseData.LicenseExist;
                    pData.GPLicenseInfo.strLicenseType = m_LicenseData.strLicenseType;
                    pData.GPLicenseInfo.strCompanyName = m_LicenseData.strCompanyName;
                    pData.GPLicenseInfo.Expiry = m_LicenseData.Expiry;
                    pData.GPLicenseInfo.strUserName = m_LicenseData.strUserName;
                    pData.GPLicenseInfo.LicenseKey = m_LicenseData.LicenseKey;
                    pData.GPLicenseInfo.bLicenseDirtyFlag = m_LicenseData.bLicenseDirtyFlag;
                    res.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exc)
            {
                res.ErrorCode = GPResult.E_EXCEPTION;
                res.ErrorMessage = "UpdateLicenseDataStore() :- " + exc.ToString();
            }
            return res;
        }
        /// <param name="bRefreshFromCore"> just fr interface compatability with other viewdata objects.</param>
        public override GPResult Refresh(bool bRefreshFromCore)
        {
            GPResult res = new GPResult();
            try
            {
                GPConfigData pData = null;
                // On a failed read the result keeps the store's error code, gains a message, and
                // nothing in the copy changes.
                if (GPResult.FAILED(res = m_ConfigDataRW.Get(ref pData)))
                {
                    res.ErrorMessage = "CConfigDataRW:;Get(...) failed.";
                    return res;
                }
                // Assigning through the properties rather than the fields raises PropertyChanged
                // for each value, so a bound view redraws. Trim drops surrounding blanks, so a
                // stored "  ABC  " shows as "ABC"; a null stored string makes Trim throw, which
                // ends in E_EXCEPTION.
                LicenseExist = pData.GPLicenseInfo.LicenseExist;
                LicenseType = pData.GPLicenseInfo.strLicenseType.Trim();
                LicenseKey = pData.GPLicenseInfo.LicenseKey.Trim();

                // The LicenseExist setter above has already written the store's flag into
                // m_LicenseData, so these tests see the fresh value; with no license, the user and
                // company names keep their previous values.
                if (m_LicenseData.LicenseExist)
                    UserName = pData.GPLicenseInfo.strUserName.Trim();
                if (m_LicenseData.LicenseExist)
                    CompanyName = pData.GPLicenseInfo.strCompanyName.Trim();

                Expires = pData.GPLicenseInfo.Expiry.Trim();
                // State and remaining days go straight into the copy without notification, since
                // their properties are read-only.
                m_LicenseData.LicenseState = pData.GPLicenseInfo.LicenseState;
                m_LicenseData.RemainingDays = pData.GPLicenseInfo.RemainingDays;
                res.ErrorCode = GPResult.S_OK;
                
            }
            catch (Exception ex)
            {
                res.ErrorCode = GPResult.E_EXCEPTION;
                res.ErrorMessage = "Refresh() :- " + ex.ToString();
            }
            return res;
        }
        public override GPResult Flush()
        {
            GPResult oResult = new GPResult();
            try
            {
                // Only drops the working copy. Init will not rebuild it once initialized, so
                // ReLoad is the way to get a new clone.
                m_LicenseData = null;
                oResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exc)
            {
                oResult.ErrorCode = GPResult.E_EXCEPTION;
                oResult.ErrorMessage = "LicenseViewData_Flush(...):- " + exc.ToString();
            }
            return oResult;
        }
        public  override GPResult ReLoad()
        {
            GPResult res = new GPResult();
            try
            {
                GPConfigData pData = null;
                // Replaces the working copy with a fresh clone, discarding unsaved edits; if the
                // read fails, the old copy stays and the failure is returned.
                if (GPResult.SUCCEEDED(res = m_ConfigDataRW.Get(ref pData)))
                {
                    m_LicenseData = (LICENSEDATA)pData.GPLicenseInfo.Clone();
                    res.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exc)
            {
                res.ErrorCode = GPResult.E_EXCEPTION;
                res.ErrorMessage = "LicenseViewData_ReLoad(...):- " + exc.ToString();
            }
            return res;
        }
        #endregion
        /// <summary>
        /// Setting this swaps the whole working copy without raising PropertyChanged, so bound
        /// views do not update until the individual properties change.
        /// </summary>
        public LICENSEDATA LicenseData { get { return m_LicenseData; } set { m_LicenseData = value; } }
        public string UserName
        {
            get { return m_LicenseData.strUserName; }
            set { m_LicenseData.strUserName = value; OnPropertyChanged("UserName");}
        }

        public string CompanyName 
        {
            get { return m_LicenseData.strCompanyName; } 
            set { m_LicenseData.strCompanyName = value; OnPropertyChanged("CompanyName");} 
        }
        public string Expires
        {
            get { return m_LicenseData.Expiry; } 
            set { m_LicenseData.Expiry = value ; OnPropertyChanged("Expired");} 
        }
        public string LicenseKey
        {
            get { return m_LicenseData.LicenseKey; } 
            set { m_LicenseData.LicenseKey = value; OnPropertyChanged("LicenseKey");} 
        }
        public string LicenseType
        {
            get { return m_LicenseData.strLicenseType; }
            set { m_LicenseData.strLicenseType = value; OnPropertyChanged("LicenseType");} 
        }
        public bool LicenseExist
        {
            get { return m_LicenseData.LicenseExist; } 
            set { m_LicenseData.LicenseExist = value; OnPropertyChanged("LicenseExist");}
        }
        /// <summary>
        /// No setter; the value changes only when Refresh copies it from the store or when a new
        /// clone is taken.
        /// </summary>
        public uint RemainingDays 
        { 
            get { return m_LicenseData.RemainingDays; } 
        }
        public ELicenseState LicenseState 
        { 
            get { return m_LicenseData.LicenseState; } 
        }
        public GPResult ValidateLicense(
              string strLicense
            , out bool bIsLicenseValid
            , out string licenseType
            , out string licenseExp
            , out bool bIsLicenseAcceptance)
        {
            // The outputs start as empty or false because C# requires out parameters to be
            // assigned on every path. That includes the catch path when the store call throws; on
            // success the store call overwrites all four.
            GPResult res = new GPResult();
            licenseType = string.Empty;
            licenseExp = string.Empty;
            bIsLicenseAcceptance = false;
            bIsLicenseValid = false;
            try
            {
                res = m_ConfigDataRW.ValidateLicense(strLicense, out bIsLicenseValid, out licenseType, out licenseExp, out bIsLicenseAcceptance);
            }
            catch (Exception exc)
            {
                res.ErrorCode = GPResult.E_EXCEPTION;
                res.ErrorMessage = " Validate():- " + exc.ToString();
            }
            return res;
        }
        public GPResult RemoveLicense()
        {
            GPResult res = new GPResult();
            try
            {
                // After removal, Refresh(true) reloads the properties so the copy and any bound
                // view reflect the store. On success the returned result is the one from Refresh.
                if (GPResult.FAILED(res = m_ConfigDataRW.RemoveLicense()))
                {
                    res.ErrorMessage = "ConfigDataRW_RemoveLicense() failed.";
                    return res;
                }
                if (GPResult.FAILED(res = Refresh(true)))
                {
                    res.ErrorMessage = "LicenseViewData_Refresh() failed.";
                    return res;
                }
            }
            catch (Exception exc)
            {
                res.ErrorCode = GPResult.E_EXCEPTION;
                res.ErrorMessage = " RemoveLicense():- " + exc.ToString();
            }
            return res;
        }
    }
}
