using System;
using MIREVO;
using System.Threading;

namespace GartaTec.GPData
{
    public class ConfigDataRW : IConfigDataRW
    {
        private const string WEBSERVERURL = "https://anonstats.example/v2_anonstats/";

        private GPConfigData m_ConfigData = null;
        private PrinterInfoRW m_PrinterInfoRW = null;
        private GPInfoReader m_GPInfoRW = null;

        private Mutex m_DataMutex = null;

        /// <summary>
        /// Called on product install. Validates the config files of all users.
        /// </summary>
        /// <returns></returns>
        public GPResult OnInstall()
        {
            GPResult _ErrorCode = new GPResult();
            try
            {
                ValidateXGPConfigXMLForAllUsers();
                _ErrorCode.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                _ErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = ex.ToString();
            }
            return _ErrorCode;
        }

        /// <summary>
        /// Called on product repair. Validates the config files of all users.
        /// </summary>
        /// <returns></returns>
        public GPResult OnRepair()
        {
            GPResult _ErrorCode = new GPResult();
            try
            {
                ValidateXGPConfigXMLForAllUsers();
                _ErrorCode.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                _ErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = ex.ToString();
            }
            return _ErrorCode;
        }

        /// <summary>
        /// Called on product upgrade. Validates the config files of all users.
        /// </summary>
        /// <returns></returns>
        public GPResult OnUpgrade()
        {
            GPResult _ErrorCode = new GPResult();
            try
            {
                ValidateXGPConfigXMLForAllUsers();
                _ErrorCode.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                _ErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = ex.ToString();
            }
            return _ErrorCode;
        }

        private GPResult ValidateXGPConfigXMLForAllUsers()
        {
            GPResult _ErrorCode = new GPResult();
            try
            {
                // Any exception from the all-user validation is caught here and returned as a
                // GPResult, so OnInstall, OnRepair and OnUpgrade never reach their own catch
                // blocks for it. Those three ignore the returned value and always report S_OK
                // unless something else throws.
                ConfigXMLRW.Instance.ValidateXGPConfigXMLForAllUsers();
                _ErrorCode.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                _ErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = "ValidateXGPConfigXMLForAllUsers(...): " + ex.ToString();
            }
            return _ErrorCode;
        }

        // Constructor, Initialize all members.
        public ConfigDataRW()
        {
            GPResult _ErrorCode = new GPResult();
            try
            {
                //create a data mutex for the current user with the current user sid
                string DataMutexName = "GPConfigDataRW-" + GartaTec.ConfigApp.UserSID;
                // The mutex is named with the user's SID, so every ConfigDataRW for the same user
                // shares one lock across processes. Different users never block each other. It is
                // created unowned (false), so it must be taken with WaitOne before each read or
                // write.
                m_DataMutex = new Mutex(false, DataMutexName);

                // A Mutex constructor never returns null; failures throw and reach the catch
                // below. In either case _ErrorCode is local and is discarded, so the caller cannot
                // tell that construction failed. The members may then stay null, and later calls
                // throw inside their own try blocks.
                if (null == m_DataMutex)
                {
                    _ErrorCode.ErrorCode = GPResult.E_FAIL;
                    _ErrorCode.ErrorMessage = "Error while creating Data Mutex.";
                }
                else
                {
                    m_ConfigData = new GPConfigData();
                    m_PrinterInfoRW = new PrinterInfoRW();
                    m_GPInfoRW = new GPInfoReader();

                    _ErrorCode.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                _ErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = "ConfigDataRW() :- " + ex.ToString();
            }
        }

        /// <summary>
        /// This method is called by all UI components to Get the GPConfigData Stru
        /// </summary>
        /// <param name="ConfigData"></param>
        /// <returns></returns>
        public GPResult Get(ref GPConfigData ConfigData)
        {

            GPResult _ErrorCode = new GPResult();
            try
            {
                // The caller gets a reference to the shared m_ConfigData, not a copy. Edits made
                // through it are what Set later saves. No lock is taken here, so a reader can see
                // data while Refresh or OnActivate is still updating it.
                ConfigData = m_ConfigData;
                _ErrorCode.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                _ErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = "Get() :- " + ex.ToString();
            }

            return _ErrorCode;

        }

        /// <summary>
        /// This method is called by all UI components once they have modified any of the configurations they are showing.
        /// This modifies our config file.
        /// </summary>
        /// <returns></returns>
        public GPResult Set()
        {
            GPResult _ErrorCode = new GPResult();
            Boolean DataMutexOwner = false;
            try
            {
                //wait for data mutex      
                if (false == m_DataMutex.WaitOne(30000))
                {
                    _ErrorCode.ErrorCode = GPResult.E_FAIL;
                    _ErrorCode.ErrorMessage = "Unable to get Data Mutex.";
                }
                else
                {
                    DataMutexOwner = true;
                    //Save printer related values
                    _ErrorCode = m_PrinterInfoRW.Set(ref m_ConfigData);
                    // A failure from PrinterInfoRW.Set is reported as E_FAIL with this message;
                    // later steps are skipped, so GPInfoRW.Set and the XML save never run on
                    // partial printer data.
                    if (GPResult.FAILED(_ErrorCode))
                    {
                        _ErrorCode.ErrorCode = GPResult.E_FAIL;
                        _ErrorCode.ErrorMessage = "PrinterInfoRW::Set(...) failed.";
                    }
                    else
                    {
                        //Save ZalviDor and Client related values.
                        _ErrorCode = m_GPInfoRW.Set(ref m_ConfigData);
                        if (GPResult.FAILED(_ErrorCode))
                        {
                            _ErrorCode.ErrorMessage = "GPInfoRW::Set(...) failed.";
                        }
                        else
                        {
                            //Save this anotherway. This will be the default Save for ZalviDor.
                            _ErrorCode = ConfigXMLRW.Instance.Save();
                            if (GPResult.FAILED(_ErrorCode))
                            {
                                _ErrorCode.ErrorMessage = "ConfigXMLRW::Save() failed.";
                            }
                            else
                            {
                                // The licence key entered in the licence view, checked by
                                // GPLicenseManager (nothing is done unless it changed).
                                bool bSetAsAdmin;
                                if (GPResult.FAILED(_ErrorCode = new GPLicenseRW().Set(m_ConfigData, out bSetAsAdmin)))
                                {
                                    _ErrorCode.ErrorMessage = "GPLicenseRW::Set(...) failed.";
                                }
                                //Everything went off well. Release the Mutex.
                                if (DataMutexOwner == true)
                                {
                                    DataMutexOwner = false;
                                    m_DataMutex.ReleaseMutex();
                                }

                            }
                        }
                    }
                }
            }
            catch (AbandonedMutexException ex)
            {
                DataMutexOwner = true;
                _ErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = "ConfigDataRW_Set(.1.) :- " + ex.ToString();
            }
            catch(Exception ex)
            {
                _ErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = "ConfigDataRW_Set(.1.) :- " + ex.ToString();
            }
            finally
            {
                try
                {
                    // This path releases the mutex whenever a step failed or threw after it was
                    // acquired. Without it the named mutex stays held until the thread exits, and
                    // other callers for this user time out in WaitOne.
                    if (DataMutexOwner == true)
                    {
                        m_DataMutex.ReleaseMutex();
                    }
                }
                catch (Exception ex)
                {
                    _ErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                    _ErrorCode.ErrorMessage = "ConfigDataRW_Set(.2.) :-" + ex.ToString();
                }
            }

            return _ErrorCode;
        }
        
        /// <summary>
        /// initialized, only needed for GPUI. 
        /// </summary>
        /// <returns></returns>
        public GPResult Init()
        {

            GPResult _ErrorCode = new GPResult();

            try
            {
                //Set our internal members in accordance with our current values
                _ErrorCode = PopulateData();
                if (GPResult.FAILED(_ErrorCode))
                {
                    _ErrorCode.ErrorMessage = "PopulateData() failed.";
                }
            }
            catch (Exception ex)
            {
                _ErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = "Init() :- " + ex.ToString();
            }
            return _ErrorCode;
        }

        /// <summary>
        /// Only needed for GPWI
        /// </summary>
        /// <returns></returns>
        public GPResult UpdateWelcomeScreenOption()
        {
            GPResult _ErrorCode = new GPResult();

            try
            {
                // Any result from UpdateWelcomeScreenOption, including failure, is returned
                // unchanged. The empty statement after the if does nothing.
                if (GPResult.FAILED(_ErrorCode = m_GPInfoRW.UpdateWelcomeScreenOption())
                    )
                    ;
            }
            catch (Exception ex)
            {
                _ErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = "UpdateWelcomeScreenOption(...):- " + ex.ToString();
            }
            
            return _ErrorCode;
        }

        /// <summary>
        /// Basically reread everything.
        /// Added this for UI. UI was connectng just once, so it was not getting any updates.
        /// This will load the data back into our class so UI does not have to create a new class.
        /// </summary>
        /// <returns></returns>
        public GPResult Refresh()
        {

            GPResult _ErrorCode = new GPResult();

            try
            {
                //Update our old configuration data to latest version if required.
                _ErrorCode = ConfigXMLRW.Instance.Refresh();
                if (GPResult.FAILED(_ErrorCode))
                {
                    _ErrorCode.ErrorMessage = "ConfigXMLRW::Refresh() failed.";
                }
                else
                {
                    //Set our internal members in accordance with our current values
                    _ErrorCode = PopulateData();
                    if (GPResult.FAILED(_ErrorCode))
                    {
                        _ErrorCode.ErrorMessage = "PopulateData() failed.";
                    }
                }
            }
            catch (Exception ex)
            {
                _ErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = "Refresh() :- " + ex.ToString();
            }
            return _ErrorCode;
        }

        /// <summary>
        /// This method will be called by a client code when. This will load the latest changes to all the strucures.
        /// When the config files gets changed, this function should be called.
        /// This checks the modifying marker in the config file and reloads the values from xml file.
        /// GartaTec does not need this since it is only called once by a client.
        /// However, UI will benefit by calls to Refresh() method. 
        /// Called by GPSP
        /// </summary>
        /// <returns></returns>
        public MIREVO.GPResult OnActivate()
        {
            MIREVO.GPResult _ErrorCode = new MIREVO.GPResult();
            Boolean DataMutexOwner = false;
            try
            {
                //get data mutex
                if (false == m_DataMutex.WaitOne(20000))
                {
                    _ErrorCode.ErrorCode = MIREVO.GPResult.E_FAIL;
                    _ErrorCode.ErrorMessage = "Unable to get Data Mutex.";
                }
                else
                {
                    DataMutexOwner = true;
                    ////Check if ZalviDorInfo changed.
                    _ErrorCode = m_GPInfoRW.OnActivate(ref m_ConfigData);
                    // The printer check runs only if the ZalviDor check succeeded. A failure
                    // returns that step's result without any extra message.
                    if (false == GPResult.FAILED(_ErrorCode))
                    {
                        //Check if printer information changed.
                        _ErrorCode = m_PrinterInfoRW.OnActivate(ref m_ConfigData);
                        if (false == GPResult.FAILED(_ErrorCode))
                        {
                            _ErrorCode.ErrorCode = MIREVO.GPResult.S_OK;
                        }
                    }
                }
            }
            catch (AbandonedMutexException ex)
            {
                DataMutexOwner = true;
                _ErrorCode.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = "OnActivate(.0.) :- " + ex.ToString();
            }
            catch (Exception ex)
            {
                _ErrorCode.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = "OnActivate(.0.) :- " + ex.ToString();
            }
            finally
            {
                try
                {
                    if (DataMutexOwner == true)
                    {
                        m_DataMutex.ReleaseMutex();
                    }
                }
                catch (Exception ex)
                {
                    _ErrorCode.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                    _ErrorCode.ErrorMessage = "OnActivate(.1.) :-" + ex.ToString();
                }
            }

            return _ErrorCode;
        }

        /// <summary>
        /// Called by Init() and Refresh().
        /// </summary>
        /// <returns></returns>
        private GPResult PopulateData()
        {

            GPResult _ErrorCode = new GPResult();
            Boolean DataMutexOwner = false;
            try
            {
                //Wait for data mutex.
                if (false == m_DataMutex.WaitOne(20000))
                {
                    _ErrorCode.ErrorCode = MIREVO.GPResult.E_FAIL;
                    _ErrorCode.ErrorMessage = "Unable to get Data Mutex.";
                }
                else
                {
                    DataMutexOwner = true;
                    //Validate Zalvidor and client related information.
                    _ErrorCode = m_GPInfoRW.Validate(ref m_ConfigData);

                    if (GPResult.FAILED(_ErrorCode))
                    {
                        _ErrorCode.ErrorMessage = "GPInfoRW.Validate(...) failed.";
                    }
                    else
                    {
                        //Validate printer related inforamtion
                        _ErrorCode = m_PrinterInfoRW.Validate(ref m_ConfigData);
                        if (GPResult.FAILED(_ErrorCode))
                        {
                            _ErrorCode.ErrorMessage = "PrintersInfoRW.Validate(...) failed.";
                        }
                        else
                        {
                            // The licence state for the licence view; no licence data is S_FALSE.
                            GPLicenseRW.Get(m_ConfigData);
                            _ErrorCode.ErrorCode = GPResult.S_OK;
                        }
                    }
                }
            }
            catch (AbandonedMutexException ex)
            {
                DataMutexOwner = true;
                _ErrorCode.ErrorCode = GPResult.E_FAIL;
                _ErrorCode.ErrorMessage = "PopulateData(.1.) :- " + ex.ToString();
            }
            catch (Exception ex)
            {
                // An exception here is reported as E_FAIL, unlike the other methods, which report
                // E_EXCEPTION.
                _ErrorCode.ErrorCode = GPResult.E_FAIL;
                _ErrorCode.ErrorMessage = "PopulateData(.1.) :- " + ex.ToString();
            }
            finally
            {
                try
                {
                    if (DataMutexOwner == true)
                    {
                        m_DataMutex.ReleaseMutex();
                    }
                }
                catch (Exception ex)
                {
                    // A failed release overwrites any earlier result, including a validation
                    // failure or an exception message from inside the lock.
                    _ErrorCode.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                    _ErrorCode.ErrorMessage = "PopulateData(.2.) :- " + ex.ToString();
                }
            }

            return _ErrorCode;
        }

        /// <summary>
        /// Called by OnUninstall().
        /// </summary>
        /// <returns></returns>
        public GPResult RemoveData()
        {
            GPResult _ErrorCode = new GPResult();

            try
            {
                // Nothing is removed here; the method always returns S_OK.
                _ErrorCode.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                _ErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = "RemoveData() :- " + ex.ToString();
            }

            return _ErrorCode;
        }

        public GPResult ResetErrorAndWarnings()
        {
            GPResult _ErrorCode = new GPResult();

            try
            {
                if (GPResult.FAILED(_ErrorCode = m_GPInfoRW.ResetErrorAndWarnings()))
                {
                    _ErrorCode.ErrorMessage = "ConfigDataRW.ResetErrorAndWarnings() failed";
                }
            }
            catch (Exception ex)
            {
                _ErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = "ResetErrorAndWarnings() :-" + ex.ToString();
            }

            return _ErrorCode;
        }

        /// <summary>
        /// Checks a licence key as the licence view's Validate asks (GPLicenseRW).
        /// </summary>
        public GPResult ValidateLicense(string strLicense, out bool bIsLicenseValid, out string strLicenseType,
                                        out string strLicenseExpiry, out bool bIsLicenseAcceptable)
        {
            return GPLicenseRW.ValidateLicense(strLicense, out bIsLicenseValid, out strLicenseType, out strLicenseExpiry, out bIsLicenseAcceptable);
        }

        public GPResult RemoveLicense()
        {
            return GPLicenseRW.RemoveExistingLicense(m_ConfigData);
        }

        /// <summary>
        /// This should be used for all printer install events fromm system.
        /// </summary>
        /// <returns></returns>
        public GPResult OnAddPrinter( INTEROP_PRINTERINFO PrinterNotifyData)
        {

            GPResult _ErrorCode = new GPResult();
            try
            {
                // Printer add, rename, update and delete events are passed straight to
                // PrinterInfoRW without taking the data mutex. Any locking must happen inside
                // those calls. Their result is returned unchanged, and the trailing empty
                // statement does nothing.
                if (GPResult.FAILED(_ErrorCode = m_PrinterInfoRW.AddPrinter(PrinterNotifyData, m_ConfigData)))
                    ;

            }
            catch (Exception ex)
            {

                _ErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = ex.ToString();
            }
            return _ErrorCode;
        }

        public GPResult RenamePrinter(INTEROP_PRINTERINFO PrinterNotifyData)
        {
            GPResult _ErrorCode = new GPResult();

            try
            {
                if (GPResult.FAILED(_ErrorCode = m_PrinterInfoRW.RenamePrinter(PrinterNotifyData, m_ConfigData)))
                    ;
            }
            catch (Exception ex)
            {
                _ErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = "RenamePrinter(...) :-" + ex.ToString();
            }
            return _ErrorCode;
        }

        public GPResult UpdatePrinter(INTEROP_PRINTERINFO PrinterNotifyData)
        {
            GPResult _ErrorCode = new GPResult();

            try
            {
                if (GPResult.FAILED(_ErrorCode = m_PrinterInfoRW.UpdatePrinter(PrinterNotifyData, m_ConfigData)))
                    ;
            }
            catch (Exception ex)
            {
                _ErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = "UpdatePrinter(...) :-" + ex.ToString();
            }
            return _ErrorCode;
        }
        public GPResult DeletePrinter(INTEROP_PRINTERINFO PrinterNotifyData)
        {

            GPResult _ErrorCode = new GPResult();
            try
            {
                if (GPResult.FAILED(_ErrorCode = m_PrinterInfoRW.DeletePrinter(PrinterNotifyData, m_ConfigData)))
                    ;
            }
            catch (Exception ex)
            {
                _ErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                _ErrorCode.ErrorMessage = "DeletePrinter(...) :-" + ex.ToString();
            }
            return _ErrorCode;
        }

        /// <summary>
        /// Called after Product Uninstall .
        /// Not Called on printer install unless all printers were uninstalled.
        /// </summary>
        /// <returns></returns>
        public GPResult OnUninstall()
        {
            GPResult theErrorCode = new GPResult();

            try
            {
                // OnUninstall succeeds exactly when RemoveData does. A failure keeps RemoveData's
                // error code but replaces its message.
                if (GPResult.FAILED(theErrorCode = RemoveData()))
                {
                    theErrorCode.ErrorMessage = "RemoveData() failed.";
                }
            }
            catch (Exception ex)
            {
                theErrorCode.ErrorCode = GPResult.E_EXCEPTION;
                theErrorCode.ErrorMessage = ex.ToString();
            }
            return theErrorCode;

        }

    }//ConfigDataRW

}//GPData
