/*
 * Relays selection changes from the UI to the controller's filters and gives the UI report, cost
 * and printer data. Init must run with a non-null controller before any Notify method works. Each
 * Notify method stores the new selection, then starts a background thread. That thread runs
 * UpdatePagesNotification or UpdateElementsNotification, which walk _igpController.FiltersList and
 * call each filter whose pipeline communicator has the matching notify flag enabled. Most methods
 * also publish their GPResult to App.GPReportError. The worker threads do the same when they
 * finish.
 */
using MIREVO;
using TalriVo;
using GPReportApp;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;

namespace GPPreviewCode
{
    /// <summary>
    /// UI Communciator 
    /// Helper Class for communication between UI and Controller.
    /// </summary>
    public class GPUICommunicator : IGPUICommunicator
    {
        /// <summary>
        /// Holds the selected page list.
        /// </summary>
        private List<UInt32> _selectedPages;

        /// <summary>
        /// Holds the print selected page list.
        /// </summary>
        private List<UInt32> _printSelectedPages;

        /// <summary>
        /// Holds the selected page's selected elements.
        /// </summary>
        private GPPageSelectedElements _gpSelectedElements;

        /// <summary>
        /// Reference to Controller Interface
        /// </summary>
        private IGPController _igpController;

        /// <summary>
        /// Contains the collection of <Fixed Page Number, Page Description, Print Rotation Applied>.   
        /// </summary>
        private ObservableCollection<IGPCustomListBoxItem> _ltFixedPage;

        /// <summary>
        /// Initialized flag.
        /// </summary>
        private bool _bInitFlag;

        /// <summary>
        /// Notify the filters of page selection.
        /// </summary>
        /// <param name="updatedPagesList"></param>
        /// <param name="igpUpdateFilterPipelineComm"></param>
        /// <returns></returns>
        private GPResult UpdatePagesNotification(List<UInt32> updatedPagesList,
                                                        IGPPipelineCommunicator igpUpdateFilterPipelineComm,
                                                        EGPUpdateLocation eLocation)
        {
            // Starts at S_FALSE, so if no filter is called (an empty FiltersList or every flag
            // disabled), the result is S_FALSE rather than S_OK.
            GPResult gpResult = new GPResult(String.Empty, GPResult.S_FALSE);

            try
            {
                // Filters are visited in FiltersList order, and gpResult keeps the result of the
                // last filter called. The exception is a hard failure, which ends the loop and is
                // returned instead.
                foreach (var gpFilterData in _igpController.FiltersList)
                {
                    var igpPipelineComm = gpFilterData.igpPipelineCommunicator;
                    var igpPreviewFilter = gpFilterData.igpFilter;

                    if (igpPipelineComm.EnablePagesUINotifyEvents)
                    {
                        // A null source notifies every enabled filter. Otherwise the filter whose
                        // pipeline communicator is the same object as the source is skipped,
                        // because `!=` on interface references compares identity.
                        if ((null == igpUpdateFilterPipelineComm) || igpUpdateFilterPipelineComm != igpPipelineComm)
                        {
                            gpResult = igpPreviewFilter.UpdatePagesUI(updatedPagesList, eLocation);

                            if (GPResult.FAILED(gpResult))
                            {
                                // E_NOTIMPL means the filter does not handle page updates, so it
                                // is downgraded to S_FALSE and the loop goes on. Any other failure
                                // stops the remaining filters from being notified.
                                if (GPResult.E_NOTIMPL != gpResult.ErrorCode) break;
                                gpResult.ErrorCode = GPResult.S_FALSE;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "UpdatePagesNotification(...) :- " + ex.ToString();
            }
            finally
            {
                // Runs on every path, including exceptions, so App.GPReportError always holds this
                // method's final result.
                App.GPReportError = gpResult;
            }

            return gpResult;
        }

        /// <summary>
        /// Notify the filters of elements selection.
        /// </summary>
        /// <param name="gpSelectedElements"></param>
        /// <returns></returns>
        private GPResult UpdateElementsNotification(GPPageSelectedElements gpSelectedElements)
        {
            // Same S_FALSE default and same rule as the pages variant: E_NOTIMPL is downgraded and
            // the loop continues, while any other failure stops it.
            GPResult gpResult = new GPResult(String.Empty, GPResult.S_FALSE);

            try
            {
                foreach (var gpFilterData in _igpController.FiltersList)
                {
                    var igpPipelineComm = gpFilterData.igpPipelineCommunicator;
                    var igpPreviewFilter = gpFilterData.igpFilter;

                    // Unlike UpdatePagesNotification, no source filter is excluded here. Every
                    // filter with EnableElementsUINotifyEvents set is called.
                    if (igpPipelineComm.EnableElementsUINotifyEvents)
                    {
                        gpResult = igpPreviewFilter.UpdateElementsUI(gpSelectedElements);

                        if (GPResult.FAILED(gpResult))
                        {
                            if (GPResult.E_NOTIMPL != gpResult.ErrorCode) break;
                            gpResult.ErrorCode = GPResult.S_FALSE;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "UpdateElementsNotification(...) :- " + ex.ToString();
            }
            finally
            {
                App.GPReportError = gpResult;
            }

            return gpResult;
        }


        #region UI Controlled functions

        /// <summary>
        /// Constructor.
        /// </summary>
        public GPUICommunicator()
        {

        }

        #endregion

        #region IGPUICommunicator Interface functions

        /// <summary>
        /// Initializes the class
        /// </summary>
        /// <param name="igpController">reference to IGPController object</param>
        /// <returns>GPResult object with result details</returns>
        public GPResult Init(IGPController igpController)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // A null controller leaves _bInitFlag false, so every later Notify call returns
                // E_FAIL.
                if (null == igpController)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Controller Interface";
                    return gpResult;
                }

                _igpController = igpController;
                // Each Init call replaces the fixed-page collection with a new empty one, which
                // drops any list the UI had bound before.
                _ltFixedPage = new ObservableCollection<IGPCustomListBoxItem>();
                _bInitFlag = true;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        #region Public Properties - IGPUICommunicator

        /// <summary>
        /// Shared property bag between the UI, Controller and the Filters. 
        /// </summary>
        public Dictionary<string, object> PropertyBag
        {
            get
            {
                Dictionary<string, object> dictProperties = null;

                // Before a successful Init this returns null. After it, the controller's own
                // dictionary is returned, not a copy.
                if (null != _igpController)
                {
                    dictProperties = _igpController.PropertyBag;
                }

                return dictProperties;
            }
        }

        /// <summary>
        /// Contains <Fixed Page Number, Page Description>.
        /// </summary>
        public ObservableCollection<IGPCustomListBoxItem> ListOfFixedPageData
        {
            get { return _ltFixedPage; }
            // The setter accepts any collection, including null, and replaces the one created by
            // Init.
            set { _ltFixedPage = value; }
        }

        /// <summary>
        /// List of selected pages.
        /// </summary>
        public List<UInt32> SelectedPages
        {
            // Holds the same list object last passed to NotifyPagesSelectionToFilters. It stays
            // null until a call gets past the empty-selection check.
            get { return _selectedPages; }
        }

        /// <summary>
        /// List of print selected pages(Fixed page numbers).
        /// </summary>
        public List<UInt32> PrintSelectedPages
        {
            get { return _printSelectedPages; }
            set { _printSelectedPages = value; }
        }

        /// <summary>
        /// Selected page's selected elements.
        /// </summary>
        public GPPageSelectedElements PageSelectedElements
        {
            // Stays null until NotifyElementsSelectionToFilters accepts a positive PageIndex.
            get { return _gpSelectedElements; }
        }

        #endregion

        /// <summary>
        /// Notify selection of page numbers.
        /// </summary>
        /// <param name="ltSelectedPages">Selected pages</param>
        /// <returns>GPResult object with result details.</returns>
        public GPResult NotifyPagesSelectionToFilters(List<UInt32> ltSelectedPages)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Guards against use before Init. Without it, _igpController would be null inside
                // the worker thread.
                if (true != _bInitFlag)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "GPUICommunicator - Class not initialized";
                    return gpResult;
                }

                // Going from an empty selection to an empty one needs no notification. For
                // example, a first call with an empty list while _selectedPages is null returns
                // S_OK and starts no thread. Clearing a non-empty selection still notifies. A null
                // list throws here and is reported as E_EXCEPTION.
                if ((0 >= ltSelectedPages.Count) && (null == _selectedPages || 0 >= _selectedPages.Count))
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                    return gpResult;
                }


                // Stored before the thread starts, so SelectedPages shows the new selection as
                // soon as this method returns.
                _selectedPages = ltSelectedPages;

                // For Asynchronous call
                // Difficult when delegate is outside function

                ThreadStart ts = new ThreadStart(delegate
                {
                    // No source filter is excluded, and the location tells filters the change came
                    // from page selection.
                    gpResult = UpdatePagesNotification(ltSelectedPages, null, EGPUpdateLocation.EGP_UPDATE_SELECTED_PAGES);
                    return;
                });

                Thread thread = new Thread(ts);

                // The worker runs in a single-threaded apartment, and as a background thread it
                // does not keep the process alive at shutdown.
                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();

                // S_OK here only means the thread was started. The filters' results come later,
                // written to App.GPReportError by the worker.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "NotifyPagesSelectionToFilters(...) :- " + ex.ToString();
            }
            finally
            {
                App.GPReportError = gpResult;
            }

            return gpResult;
        }

        /// <summary>
        /// Notify selection of page's elements.
        /// </summary>
        /// <param name="gpSelectedElements">Selected page's elements (Image element index, Text element index name and index)</param>
        /// <returns>GPResult object with result details.</returns>
        public GPResult NotifyElementsSelectionToFilters(GPPageSelectedElements gpSelectedElements)
        {
            GPResult gpResult = new GPResult();

            try
            {
                if (true != _bInitFlag)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "GPUICommunicator - Class not initialized";
                    return gpResult;
                }


                // A PageIndex of 0 or less is rejected before it is stored, so
                // PageSelectedElements keeps its previous value.
                if (0 >= gpSelectedElements.PageIndex)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Page Selected Elements - Page Index.";
                    return gpResult;
                }

                _gpSelectedElements = gpSelectedElements;

                ThreadStart ts = new ThreadStart(delegate
                {
                    // Runs on the worker thread with the same object that was stored in
                    // _gpSelectedElements.
                    gpResult = UpdateElementsNotification(gpSelectedElements);
                    return;
                });

                Thread thread = new Thread(ts);

                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "NotifyElementsSelectionToFilters(...) :- " + ex.ToString();
            }
            finally
            {
                App.GPReportError = gpResult;
            }

            return gpResult;
        }

        /// <summary>
        /// Notify filter update.
        /// </summary>
        /// <param name="updatedPagesList">list of updated selected pages</param>
        ///<param name="igpUpdateFilterPipelineComm">Source filter not to be updated.</param>
        /// <returns>GPResult object with result details.</returns>
        public GPResult NotifyUpdateToFilters(List<UInt32> updatedPagesList, IGPPipelineCommunicator igpUpdateFilterPipelineComm)
        {
            GPResult gpResult = new GPResult();

            // For Asynchronous call
            // Difficult when delegate is outside function

            try
            {
                // Unlike NotifyPagesSelectionToFilters, this method has no empty-list check and
                // does not change _selectedPages.
                if (true != _bInitFlag)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "GPUICommunicator - Class not initialized";
                    return gpResult;
                }

                ThreadStart ts = new ThreadStart(delegate
                {
                    // The given source filter is skipped, so the filter that reported the change
                    // is not called back. The location is marked as a print-preview update.
                    gpResult = UpdatePagesNotification(updatedPagesList, igpUpdateFilterPipelineComm, EGPUpdateLocation.EGP_UPDATE_PRINT_PREVIEW);
                    return;
                });

                Thread thread = new Thread(ts);

                thread.SetApartmentState(ApartmentState.STA);
                thread.IsBackground = true;
                thread.Start();

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "NotifyUpdateToFilters(...) :- " + ex.ToString();

            }
            finally
            {
                App.GPReportError = gpResult;
            }

            return gpResult;
        }

        /// <summary>
        /// Get the GP Report summary.
        /// </summary>
        /// <param name="nPagesPrinted">Pages Printed</param>
        /// <param name="nPagesSaved">Pages Saved</param>
        /// <param name="dCostSaved">Cost Saved</param>
        /// <param name="dCostSpent">Cost Spent</param>
        /// <returns>GPResult object with result details.</returns>
        public GPResult GetGPReportSummary(ref int nPagesPrinted, ref int nPagesSaved, ref double dCostSaved, ref double dCostSpent)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // update the Report Queue data 
                gpResult = GPReportXmlParser.Instance.GetReportData();

                // The four values are copied from the singleton's ReportSummary after
                // GetReportData has refreshed it.
                nPagesPrinted = GPReportXmlParser.Instance.ReportSummary.PagesPrinted;
                nPagesSaved = GPReportXmlParser.Instance.ReportSummary.PagesSaved;
                dCostSaved = GPReportXmlParser.Instance.ReportSummary.CostSaved;
                dCostSpent = GPReportXmlParser.Instance.ReportSummary.CostSpent;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetGPReportSummary(...) :- " + ex.ToString();
            }
            finally
            {
                App.GPReportError = gpResult;
            }

            return gpResult;
        }

        /// <summary>
        /// Get the Printer Cost info.
        /// </summary>
        /// <param name="strPrinterUniqueName">Printer Name</param>
        /// <param name="strCurrency">Currency Name</param>
        /// <param name="dSheetCost">Sheet Cost</param>
        /// <param name="dColorInkCost">Color Ink Cost</param>
        /// <param name="dBWInkCost">Black and White Ink Cost</param>
        /// <returns>GPResult object with result details.</returns>
        public GPResult GetPrinterCost(string strPrinterUniqueName, ref string strCurrency,
                              out double dSheetCost, out double dColorInkCost, out double dBWInkCost)
        {
            GPResult gpResult = new GPResult();

            // The outputs are zeroed first, so they hold 0 if the call below throws before
            // assigning them.
            dSheetCost = 0;
            dColorInkCost = 0;
            dBWInkCost = 0;

            try
            {
                // Passes straight through to GPCostSettings. Unlike the Notify methods, this
                // result is not published to App.GPReportError.
                gpResult = GPCostSettings.GetPrinterCost(strPrinterUniqueName, ref strCurrency,
                                                     out dSheetCost, out dColorInkCost, out dBWInkCost);
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetPrinterCost(...) :- " + ex.ToString();
            }

            return gpResult;
        }


        /// <summary>
        /// Get the Available Printers list in the System.
        /// </summary>
        /// <param name="printersList">Dictionary of (key-printer name, GPPrinterInfo)</param>
        /// <returns>GPResult object with result details.</returns>
        public GPResult GetPrinters(out Dictionary<string, GPPrinterInfo> printersList)
        {
            GPResult gpResult = new GPResult();
            // printersList stays null unless all three steps below succeed.
            printersList = null;

            try
            {
                SolviTec.GPTPDCReader gpTPDCReaderObj = null;

                // Each step runs only if the one before did not fail: create the reader, refresh
                // it, then read the cached printer list. The first failing result is the one
                // returned.
                if (!GPResult.FAILED(gpResult = SolviTec.GPTPDCReader.CreateInstance(out gpTPDCReaderObj)))
                {
                    if (!GPResult.FAILED(gpResult = gpTPDCReaderObj.Refresh()))
                    {
                        gpResult = GPPipelineSource.GetPrintersWithDuplexInfoCache(out printersList);
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetPrinters(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        #endregion
    }
}
