/*
 * Backs the general-settings page with a working copy of the GP settings, so the page can edit
 * them without touching the shared configuration until OnOk. Init is reached through the lazily
 * created single instance. It first initializes the printers view data, then clones GPSettings
 * from ConfigDataRW and fills the welcome-screen option table. Bound controls read and write the
 * clone through the properties, and each setter raises PropertyChanged. Refresh pulls newer values
 * from configuration but skips fields marked dirty, and OnOk copies each value and its dirty flag
 * back. Flush drops the clone and ReLoad clones it again, so property access needs Init or ReLoad
 * to have run since the last Flush.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GartaTec.Properties;
using GartaTec.GPData;
using MIREVO;
using GPPreviewCode;

namespace GartaTec.GPViewData
{
    /// <summary>
    /// Overrides the ViewData lifecycle of Init, OnOk, GetID, Refresh, Flush and ReLoad, and
    /// implements INotifyPropertyChanged so bound controls see every property setter's change.
    /// </summary>
    public class GeneralViewData : ViewData, System.ComponentModel.INotifyPropertyChanged
    {
        /// <summary>
        /// Filled on the first Init from PrintersViewData's single instance, so this page and the
        /// printer page share one printer working copy.
        /// </summary>
        PrintersViewData m_PrinterViewData = null;
        private static GeneralViewData generalViewData = null;
        /// <summary>
        /// Creates the instance on first read and keeps returning that same object until
        /// ReleaseInstance clears the field.
        /// </summary>
        public static GeneralViewData GetInstance
        {
            get
            {
                if (generalViewData == null)
                {
                    generalViewData = new GeneralViewData();
                }
                return generalViewData;
            }
        }
        /// <summary>
        /// Drops the cached instance; the next GetInstance builds a new, uninitialized object, so
        /// Init has to run again before any property is used.
        /// </summary>
        public static void ReleaseInstance()
        {
            generalViewData = null;
        }
        private GeneralViewData()
        {
        }

        #region INotifyPropertyChanged Members

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// Raises PropertyChanged only when at least one handler is attached; the name passed is
        /// what bound controls match, so it has to equal a property name.
        /// </summary>
        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (null != PropertyChanged)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion

        /// <summary>
        /// Configuration source and sink, set by Init and used by every later Get in OnOk, Refresh,
        /// ReLoad and ResetErrorAndWarnings.
        /// </summary>
        GartaTec.GPData.ConfigDataRW m_ConfigDataRW;
        /// <summary>
        /// Makes Init run its body once per instance; it turns true only after every step has
        /// succeeded.
        /// </summary>
        private bool m_bIsInitialized = false;
        /// <summary>
        /// Working copy that the bound properties read and write; null after Flush until ReLoad
        /// clones it again.
        /// </summary>
        private GartaTec.GPData.GPSETTINGSDATA m_GPSettingsData = null;
        /// <summary>
        /// Maps each welcome-screen option to its display string; the key order supplies the
        /// positions used by WelcomeScreenIndex and DisplayWelcomeScreenOptionList.
        /// </summary>
        private Dictionary<EDisplayWelcomeScreenOption, string> m_WelcomeScreenOptionList = new Dictionary<EDisplayWelcomeScreenOption, string>();
        /// <summary>
        /// Backs DefaultBWPrintingState; it is kept apart from m_GPSettingsData, so OnOk never
        /// writes it to configuration.
        /// </summary>
        bool bDefaultBWPrintingState = false;

        public override GPResult Init(GartaTec.GPData.ConfigDataRW ConfigDataRW)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Later calls keep the current working copy, so unsaved page edits survive a
                // repeated Init.
                if (true == m_bIsInitialized)
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                    return gpResult;
                }
                m_ConfigDataRW = ConfigDataRW;

                // The printer page is initialized before the settings are read; if it fails, its
                // result is returned unchanged and this page stays uninitialized.
                if (null == m_PrinterViewData)
                    m_PrinterViewData = PrintersViewData.GetInstance;

                if (GPResult.FAILED(gpResult = m_PrinterViewData.Init(ConfigDataRW)))
                {
                    return gpResult;
                }
                GPConfigData gpConfigData = null;

                if (GPResult.FAILED(gpResult = m_ConfigDataRW.Get(ref gpConfigData)))
                {
                    return gpResult;
                }
                // Keys and Values enumerate in the same order, so the string at position i in
                // DisplayWelcomeScreenOptionList names the key at position i of
                // WelcomeScreenIndex.
                m_WelcomeScreenOptionList.Add(EDisplayWelcomeScreenOption.Never, GPStringResource.IDS_WELCOMESCREENOPTION_NEVER);
                m_WelcomeScreenOptionList.Add(EDisplayWelcomeScreenOption.OnFirstLogIn, GPStringResource.IDS_WELCOMESCREENOPTION_ONFIRSTLOGIN);
                m_WelcomeScreenOptionList.Add(EDisplayWelcomeScreenOption.Always, GPStringResource.IDS_WELCOMESCREENOPTION_ALWAYS);

                // The clone keeps page edits off the configuration object until OnOk copies the
                // chosen fields back.
                m_GPSettingsData = (GPSETTINGSDATA)gpConfigData.GPSettings.Clone();
                // Example: a stored eNoColorSupport gives false, while eDefault or
                // eDefaultBlackAndWhite gives true.
                bDefaultBWPrintingState = (EPreviewColorState.eNoColorSupport != m_GPSettingsData.DefaultBlackWhiteJob);
                m_bIsInitialized = true;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init() :- " + exp.ToString();
            }

            return gpResult;
        }
        /// <summary>
        /// Writes six settings and their dirty flags into the configuration's GPSettings; no other
        /// GPSettings field and no printer data is written here.
        /// </summary>
        public override GPResult OnOk()
        {
            GPResult gpResult = new GPResult();
            try
            {
                GPConfigData gpConfigData = null;
                if (GPResult.FAILED(gpResult = m_ConfigDataRW.Get(ref gpConfigData)))
                {
                    return gpResult;
                }
                gpConfigData.GPSettings.SetZalviDorDefaultOption = m_GPSettingsData.SetZalviDorDefaultOption;
                gpConfigData.GPSettings.GPasDefaultDirtyFlag = m_GPSettingsData.GPasDefaultDirtyFlag;
                gpConfigData.GPSettings.DisplayWCScreenOption = m_GPSettingsData.DisplayWCScreenOption;
                gpConfigData.GPSettings.DisplayWelcomeScreenDirtyFlag = m_GPSettingsData.DisplayWelcomeScreenDirtyFlag;
                gpConfigData.GPSettings.DefaultBlackWhiteJob = m_GPSettingsData.DefaultBlackWhiteJob;
                gpConfigData.GPSettings.DefaultBWPrintingDirtyFlag = m_GPSettingsData.DefaultBWPrintingDirtyFlag;
                gpConfigData.GPSettings.HardwareAcceleration = m_GPSettingsData.HardwareAcceleration;
                gpConfigData.GPSettings.HardwareAccelerationDirtyFlag = m_GPSettingsData.HardwareAccelerationDirtyFlag;
                gpConfigData.GPSettings.WaitOnPrintJob = m_GPSettingsData.WaitOnPrintJob;
                gpConfigData.GPSettings.WaitOnPrintJobDirtyFlag = m_GPSettingsData.WaitOnPrintJobDirtyFlag;
                gpConfigData.GPSettings.OptionalSaving = m_GPSettingsData.OptionalSaving;
                gpConfigData.GPSettings.OptionalSavingDirtyFlag = m_GPSettingsData.OptionalSavingDirtyFlag;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OnOk() :- " + exp.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Identifies this page as the general-settings entry of the ConfigDialog enumeration.
        /// </summary>
        public override int GetID()
        {
            return (int)ConfigDialog.GeneralSettings;
        }

        /// <summary>
        /// When bRefreshFromCore is true, every displayed value is replaced with the
        /// configuration's value; when false, a field is kept whenever its dirty flag is set.
        /// Values are assigned through the properties so each one raises PropertyChanged.
        /// </summary>
        public override GPResult Refresh(bool bRefreshFromCore)
        {
            GPResult gpResult = new GPResult();
            try
            {
                GPConfigData gpConfigData = null;
                if (GPResult.FAILED(gpResult = m_ConfigDataRW.Get(ref gpConfigData)))
                {
                    gpResult.ErrorMessage = "CConfigDataRW::Get(...) failed.";
                    return gpResult;
                }

                if (true == bRefreshFromCore)
                {
                    // The option is copied first, and the bool setter then maps it back. Example:
                    // Always stays Always, while any other stored option becomes OnStartUp,
                    // because false is written as OnStartUp.
                    m_GPSettingsData.SetZalviDorDefaultOption = gpConfigData.GPSettings.SetZalviDorDefaultOption;
                    GPAsDefaultPrinter = ((EGPDefaultOption.Always == m_GPSettingsData.SetZalviDorDefaultOption) ? true : false);
                    DisplayWelcomeScreen = gpConfigData.GPSettings.DisplayWCScreenOption;
                    // Two values are derived from one setting. For example, eDefault gives
                    // DefaultBWPrinting false and state true, eDefaultBlackAndWhite gives true and
                    // true, and eNoColorSupport gives true and false.
                    DefaultBWPrinting = ((EPreviewColorState.eDefault == gpConfigData.GPSettings.DefaultBlackWhiteJob) ? false : true);
                    DefaultBWPrintingState = ((EPreviewColorState.eNoColorSupport == gpConfigData.GPSettings.DefaultBlackWhiteJob) ? false : true);
                    HardwareAcceleration = gpConfigData.GPSettings.HardwareAcceleration;
                    WaitOnPrintJob = gpConfigData.GPSettings.WaitOnPrintJob;
                    OptionalSaving = gpConfigData.GPSettings.OptionalSaving;
                }
                else
                {
                    if (false == m_GPSettingsData.GPasDefaultDirtyFlag)
                    {
                        m_GPSettingsData.SetZalviDorDefaultOption = gpConfigData.GPSettings.SetZalviDorDefaultOption;
                        GPAsDefaultPrinter = ((EGPDefaultOption.Always == m_GPSettingsData.SetZalviDorDefaultOption) ? true : false);
                    }
                    if (false == m_GPSettingsData.DisplayWelcomeScreenDirtyFlag)
                    {
                        DisplayWelcomeScreen = gpConfigData.GPSettings.DisplayWCScreenOption;
                    }
                    // A stored eNoColorSupport is applied even when the page holds an unsaved
                    // black-and-white edit, because the second condition bypasses the dirty flag.
                    if ((false == m_GPSettingsData.DefaultBWPrintingDirtyFlag) || (EPreviewColorState.eNoColorSupport == gpConfigData.GPSettings.DefaultBlackWhiteJob))
                    {
                        DefaultBWPrinting = ((EPreviewColorState.eDefault == gpConfigData.GPSettings.DefaultBlackWhiteJob) ? false : true);
                        DefaultBWPrintingState = ((EPreviewColorState.eNoColorSupport == gpConfigData.GPSettings.DefaultBlackWhiteJob) ? false : true);
                    }
                    if (false == m_GPSettingsData.HardwareAccelerationDirtyFlag)
                    {
                        HardwareAcceleration = gpConfigData.GPSettings.HardwareAcceleration;
                    }
                    if(false == m_GPSettingsData.WaitOnPrintJobDirtyFlag)
                    {
                        WaitOnPrintJob = gpConfigData.GPSettings.WaitOnPrintJob;
                    }
                    if(false == m_GPSettingsData.OptionalSavingDirtyFlag)
                    {
                        OptionalSaving = gpConfigData.GPSettings.OptionalSaving;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Refresh() :- " + exp.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Releases the working copy; until ReLoad runs, any property that reads m_GPSettingsData
        /// has no object to read.
        /// </summary>
        public override GPResult Flush()
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_GPSettingsData = null;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GeneralViewData_Flush(...):- " + exp.ToString();
            }
            return gpResult;
        }


        /// <summary>
        /// Replaces the working copy with a fresh clone of the configuration's settings, which
        /// discards unsaved page edits; m_bIsInitialized and the option table stay as they are.
        /// </summary>
        public override GPResult ReLoad()
        {
            GPResult gpResult = new GPResult();
            try
            {
                GPConfigData gpConfigData = null;

                if (GPResult.FAILED(gpResult = m_ConfigDataRW.Get(ref gpConfigData)))
                {
                    return gpResult;
                }
                m_GPSettingsData = (GPSETTINGSDATA)gpConfigData.GPSettings.Clone();
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GeneralViewData_ReLoad(...):- " + exp.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Passes the call to ConfigDataRW; on failure the callee's error code is kept and only the
        /// message is replaced.
        /// </summary>
        public GPResult ResetErrorAndWarnings()
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (GPResult.FAILED(gpResult = m_ConfigDataRW.ResetErrorAndWarnings()))
                {
                    gpResult.ErrorMessage = "ConfigDataRW::ResetErrorAndWarnings() failed";
                }
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ResetErrorAndWarnings()" + exp.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Exposes the working-copy object itself; changes made through it or by replacing it raise
        /// no PropertyChanged.
        /// </summary>
        public GPSETTINGSDATA GPSettingsData
        {
            get
            {
                return m_GPSettingsData;
            }
            set
            {
                m_GPSettingsData = value;
            }
        }
        /// <summary>
        /// Builds a new array on each read, in the same order that WelcomeScreenIndex counts.
        /// </summary>
        public String[] DisplayWelcomeScreenOptionList
        {
            get { return m_WelcomeScreenOptionList.Values.ToArray(); }
        }
        /// <summary>
        /// The getter scans the keys for the working copy's option and returns its position, or 1
        /// when the option is absent from the table. The setter takes a position in that same
        /// order, and a value outside 0 to Count-1 makes ElementAt throw.
        /// </summary>
        public int WelcomeScreenIndex
        {
            get
            {
                for (int index = 0; index < m_WelcomeScreenOptionList.Count; index++)
                {
                    if (m_GPSettingsData.DisplayWCScreenOption == m_WelcomeScreenOptionList.Keys.ElementAt(index))
                    {
                        return index;
                    }
                }
                return 1;
            }
            set
            {
                m_GPSettingsData.DisplayWCScreenOption = m_WelcomeScreenOptionList.Keys.ElementAt(value);
                OnPropertyChanged("WelcomeScreenIndex");
            }
        }
        /// <summary>
        /// Raises WelcomeScreenIndex rather than its own name, so controls bound to the index
        /// update when Refresh assigns this property.
        /// </summary>
        public EDisplayWelcomeScreenOption DisplayWelcomeScreen
        {
            get
            {
                return m_GPSettingsData.DisplayWCScreenOption;
            }
            set
            {
                m_GPSettingsData.DisplayWCScreenOption = value;
                OnPropertyChanged("WelcomeScreenIndex");
            }
        }
        /// <summary>
        /// Gives a two-state view of a setting that has more values: it reads true only for Always,
        /// and writing false stores OnStartUp.
        /// </summary>
        public bool GPAsDefaultPrinter
        {
            get
            {
                return ((EGPDefaultOption.Always == m_GPSettingsData.SetZalviDorDefaultOption) ? true : false);
            }
            set
            {
                if (true == value)
                {
                    m_GPSettingsData.SetZalviDorDefaultOption = EGPDefaultOption.Always;
                }
                else
                {
                    m_GPSettingsData.SetZalviDorDefaultOption = EGPDefaultOption.OnStartUp;
                }
                OnPropertyChanged("GPAsDefaultPrinter");
            }
        }
        /// <summary>
        /// Writing false stores eDefault and writing true stores eDefaultBlackAndWhite; any other
        /// stored value, such as eNoColorSupport, reads as true.
        /// </summary>
        public bool DefaultBWPrinting
        {
            get
            {
                return ((EPreviewColorState.eDefault == m_GPSettingsData.DefaultBlackWhiteJob) ? false : true);
            }
            set
            {
                if (true == value)
                {
                    m_GPSettingsData.DefaultBlackWhiteJob = EPreviewColorState.eDefaultBlackAndWhite;
                }
                else
                {
                    m_GPSettingsData.DefaultBlackWhiteJob = EPreviewColorState.eDefault;
                }
                OnPropertyChanged("DefaultBWPrinting");
            }
        }
        /// <summary>
        /// The setter changes only the field and sends the notification; this value is never
        /// written to configuration.
        /// </summary>
        public bool DefaultBWPrintingState
        {
            get
            {
                return bDefaultBWPrintingState;
            }
            set
            {
                bDefaultBWPrintingState = value;
                OnPropertyChanged("DefaultBWPrintingState");
            }
        }
        /// <summary>
        /// Passes straight through to the working copy without touching
        /// HardwareAccelerationDirtyFlag, so Refresh(false) overwrites it unless that flag has been
        /// set elsewhere.
        /// </summary>
        public bool HardwareAcceleration
        {
            get
            {
                return m_GPSettingsData.HardwareAcceleration;
            }
            set
            {
                m_GPSettingsData.HardwareAcceleration = value;
                OnPropertyChanged("HardwareAcceleration");
            }
        }
        /// <summary>
        /// Same pass-through pattern, tied to WaitOnPrintJobDirtyFlag in Refresh.
        /// </summary>
        public bool WaitOnPrintJob
        {
            get
            {
                return m_GPSettingsData.WaitOnPrintJob;
            }
            set
            {
                m_GPSettingsData.WaitOnPrintJob = value;
                OnPropertyChanged("WaitOnPrintJob");
            }
        }
        /// <summary>
        /// Same pass-through pattern, tied to OptionalSavingDirtyFlag in Refresh.
        /// </summary>
        public bool OptionalSaving
        {
            get
            {
                return m_GPSettingsData.OptionalSaving;
            }
            set
            {
                m_GPSettingsData.OptionalSaving = value;
                OnPropertyChanged("OptionalSaving");
            }
        }
    }
}
