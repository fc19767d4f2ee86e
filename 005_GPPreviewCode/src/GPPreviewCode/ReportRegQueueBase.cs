/*
 * Sets up the per-user resources of a report queue kept in the registry. A named, manual-reset
 * event is created or opened for signaling. A registry key called XRQ is opened under the user's
 * SID, where derived classes write entries. Init must succeed before subclasses use the protected
 * handles, and _bInitFlag becomes true only once both the event and the key exist. Dispose, also
 * called from the finalizer, closes both handles and nulls them, so a second call does nothing.
 */
using MIREVO;
using SolviTec;
using Microsoft.Win32;
using System;
using System.Runtime.ConstrainedExecution;
using System.Security.AccessControl;
using System.Threading;

namespace GPPreviewCode
{
    /// <summary>
    /// Class to handle the Report Registry Queue.
    /// </summary>
    internal class ReportRegQueueBase : IDisposable
    {
        /// <summary>
        /// Report event name.
        /// 0 - User SID
        /// </summary>
        private const string _strRFQEventFormat = @"Global\GP_RFQ_{0}_E";

        /// <summary>
        /// Report event
        /// </summary>
        protected EventWaitHandle _ReportRegQueueEvent;

        /// <summary>
        /// Report Registry Queue Key
        /// </summary>
        protected RegistryKey _RRQRegKey = null;

        /// <summary>
        /// Initialized flag.
        /// </summary>
        protected bool _bInitFlag = false;


        #region Constructor/Destructor

        /// <summary>
        /// Destructor
        /// </summary>
        ~ReportRegQueueBase()
        {
            // The finalizer delegates to Dispose, which swallows any exception, so a failure
            // during release cannot escape on the finalizer thread.
            Dispose();
        }

        #endregion

        /// <summary>
        /// Initializes the Report Queue.
        /// </summary>
        /// <param name="strUserSID">Current user SID</param>
        /// <returns>GPResult object with result details.</returns>
        public virtual GPResult Init(string strUserSID)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // The SID is part of both the event name and the registry path, so an empty SID is
                // rejected before either is built.
                if (String.IsNullOrEmpty(strUserSID))
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Parameter - strUserSID.";
                    return gpResult;
                }

                // Define SD - Event set permission to WD(World; Everyone).
                string strEventSDString = "D:(A;OICI;GA;;;WD)";
                EventWaitHandleSecurity eventSecurityObj = new EventWaitHandleSecurity();
                // Applies the DACL above, which grants generic access to Everyone. This lets
                // processes running under other accounts open the Global event.
                eventSecurityObj.SetSecurityDescriptorSddlForm(strEventSDString, AccessControlSections.Access);
                // Protects the DACL from inheritance and keeps no inherited rules, so only the
                // rule above applies.
                eventSecurityObj.SetAccessRuleProtection(true, false);

                #region Create/Open Event

                // Open the Report Reg Queue Event
                string strRRQEventName = String.Empty;

                // For example, a SID of S-1-5-21-1 gives the event name
                // Global\GP_RFQ_S-1-5-21-1_E.
                strRRQEventName = String.Format(_strRFQEventFormat, strUserSID);
                bool bCreatedEventBool = false;
                // Opens the event if it already exists, otherwise creates it unsignaled. Manual
                // reset means it stays set until someone resets it.
                _ReportRegQueueEvent = new EventWaitHandle(false, EventResetMode.ManualReset, strRRQEventName, out bCreatedEventBool, eventSecurityObj);
                #endregion

                // The parent key is only needed long enough to open the subkey. The using block
                // closes it, while the subkey stays open in _RRQRegKey.
                using (RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"Software\ZalviDor\Azara\Users\" + strUserSID, RegistryKeyPermissionCheck.ReadWriteSubTree,
                           RegistryRights.WriteKey))
                {
                    // If the user key is missing, the event handle created above stays assigned,
                    // and Dispose releases it.
                    if (null == regKey)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Active User SID Users Key not found - " + strUserSID;
                        return gpResult;
                    }

                    // CreateSubKey opens XRQ if it already exists, so repeated Init calls reuse
                    // the same queue key.
                    _RRQRegKey = regKey.CreateSubKey("XRQ");

                    if (null == _RRQRegKey)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Failed to create or open RQ Key for " + strUserSID;
                        return gpResult;
                    }

                    // Set only after both the event and the key are in place. Subclasses check it
                    // before touching either handle.
                    _bInitFlag = true;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init(...) :- " + ex.ToString();
            }

            return gpResult;
        }


        #region IDisposable Members

        /// <summary>
        /// Release the unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            try
            {
                // Each handle is nulled after closing, so Dispose is idempotent and the
                // finalizer's call after an explicit Dispose does nothing.
                if (_RRQRegKey != null)
                {
                    _RRQRegKey.Close();
                    _RRQRegKey = null;
                }

                if (_ReportRegQueueEvent != null)
                {
                    _ReportRegQueueEvent.Close();
                    _ReportRegQueueEvent = null;
                }
            }
            catch (Exception )
            {
            }
        }

        #endregion
    }
}
