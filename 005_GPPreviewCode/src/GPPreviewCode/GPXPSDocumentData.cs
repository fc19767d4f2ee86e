/*
 * Builds an XPS print document from the pipeline's document sequence, documents and pages and
 * mirrors each page into a UI list and a paginator for preview. Callers run Init, then Create,
 * then Add for a sequence, then for each document, then for each of its pages, and finish with
 * Commit. The document tree is shared under one lock. UI list changes are marshalled onto the UI
 * dispatcher. Pages are addressed either by a 1-based global index across all documents or by a
 * 1-based document and page pair, and helpers convert between the two. UpdatePage records updated
 * indices per pipeline communicator until CommitChanges sends them to the filters.
 */
using System;
using System.Collections.Generic;
using MIREVO;
using System.Windows.Threading;
using System.Windows;
using System.Windows.Documents;

namespace GPPreviewCode
{
    class GPXPSDocumentData :   IGPXPSDocumentData
    {
        /// <summary>
        /// Relationship type URI that XPS packages use to link a part to its PrintTicket.
        /// </summary>
        const string PT_REL_TYPE = "http://schemas.microsoft.com/xps/2005/06/printticket";

        /// <summary>
        /// Output document that owns the sequence, documents and pages; Commit(true) or
        /// Commit(false) on it ends the job.
        /// </summary>
        private GPXPSPrintDocument _gpXPSDocument = new GPXPSPrintDocument();
        /// <summary>
        /// Guards every read or change of the document tree (sequence, documents, pages), because
        /// pages can be added, read and updated from different threads.
        /// </summary>
        private object _SyncGPXPSDoc = new object();

        /// <summary>
        /// Pages added since the last sequence was added; Add(FP) uses count + 1 as the new page's
        /// 1-based global index.
        /// </summary>
        private uint _unTotalPageCount;

        private IGPPresentation _igpPresentation;
        private IGPUICommunicator _igpUICommunicator;

        /// <summary>
        /// Document that receives pages in Add(FP); replaced, after committing the previous one,
        /// each time Add(FD) runs.
        /// </summary>
        private GPXPSPrintDocumentFD _gpXPSDocumentFD;
        /// <summary>
        /// Sequence set by Add(FDS); every lookup by document number indexes its children, so
        /// Add(FD), GetPage and the helpers need it set first.
        /// </summary>
        private GPXPSPrintDocumentFDS _gpXPSDocumentFDS;
        private GPDocumentPaginator _gpDocumentPaginator;

        private string _strJobRootFolder = string.Empty;
        /// <summary>
        /// Set only by a successful Init; Create, each Add and Commit refuse to run while it is
        /// false.
        /// </summary>
        private bool _bInitFlag;

        /// <summary>
        /// Dispatcher of the UI thread; the UI page list and the presentation's paginator are only
        /// changed on this thread.
        /// </summary>
        private Dispatcher _uiDispatcher;

        /// <summary>
        /// Per pipeline communicator, the global page indices changed by UpdatePage that
        /// CommitChanges has not yet sent to the filters.
        /// </summary>
        private GPSyncDictionary<IGPPipelineCommunicator, List<uint>> _gpUpdatedList = new GPSyncDictionary<IGPPipelineCommunicator, List<uint>>();

        /// <summary>
        /// Stores the presentation, UI communicator and dispatcher that all later calls rely on,
        /// and marks the object ready.
        /// </summary>
        public MIREVO.GPResult Init(IGPPresentation igpPresentation, IGPUICommunicator igpUICommunicator, Dispatcher uiDispatcher)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                // The check rejects the arguments only when all three are null together.
                if((null == igpPresentation) && (null == igpUICommunicator) && (null == uiDispatcher))
                {
                    gpr.ErrorCode = MIREVO.GPResult.E_INVALIDARG;
                    gpr.ErrorMessage = "Invalid arguments";
                    return gpr;
                }

                _igpPresentation = igpPresentation;
                _igpUICommunicator = igpUICommunicator;
                _uiDispatcher = uiDispatcher;

                _bInitFlag = true;
                gpr.ErrorCode = GPResult.S_OK;
            }
            catch(Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "Init(...) :- " + e.ToString();
            }

            return gpr;
        }

        #region IGPXPSDocumentData Members

        public GPXPSPrintDocument XPSDocument
        {
            get
            {
                return (_gpXPSDocument);
            }
        }

        public uint TotalNumberOfPages
        {
            get
            {
                return (_unTotalPageCount);
            }
        }

        /// <summary>
        /// Prepares the job for pages: reads the extracted job folder used later for bitmaps,
        /// creates the paginator bound to this object, and appends the "processing" placeholder
        /// item to the UI list.
        /// </summary>
        public MIREVO.GPResult Create()
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                if (false == _bInitFlag)
                {
                    gpr.ErrorCode = GPResult.E_FAIL;
                    gpr.ErrorMessage = "GPXPSDocumentData - Class not Initialized";
                    return gpr;
                }

                // The cast assumes the property bag holds a string under this key; anything else
                // throws and is reported as E_EXCEPTION.
                _strJobRootFolder = (string)_igpUICommunicator.PropertyBag["GPJOBEXTRACTEDFOLDER"];

                _gpDocumentPaginator = new GPDocumentPaginator();
                if (GPResult.FAILED(gpr = _gpDocumentPaginator.Init(this)))
                {
                    return (gpr);
                }

                // The placeholder stays last in the list while pages are inserted in front of it;
                // Commit removes it.
                if (GPResult.FAILED(gpr = DispatchProcessingPage(true)))
                {
                    return (gpr);
                }

            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "Create(...) :- " + e.ToString();
            }

            return gpr;
        }

        #region Dispatchingof DocPaginator Function
        private delegate void DispatchDocumentPaginatorDelegate();
        /// <summary>
        /// Hands the paginator to the presentation on the UI thread; called from another thread it
        /// posts itself to the dispatcher and returns S_OK before the assignment happens.
        /// </summary>
        private MIREVO.GPResult DispatchDocumentPaginator()
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                if (_uiDispatcher.CheckAccess())
                {
                    _igpPresentation.DocumentPagePaginator = (DocumentPaginator)_gpDocumentPaginator;
                }
                else
                {
                    // Input priority runs the assignment after higher-priority work already
                    // queued, such as the Send-priority page items.
                    _uiDispatcher.BeginInvoke(DispatcherPriority.Input, new DispatchDocumentPaginatorDelegate(DispatchDocumentPagePaginator));
                }

                gpr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "DispatchDocumentPaginator(...) :- " + e.ToString();
            }

            return gpr;
        }

        /// <summary>
        /// Dispatcher callback with no return value: it runs DispatchDocumentPaginator again, now
        /// on the UI thread, and the result stays local.
        /// </summary>
        private void DispatchDocumentPagePaginator()
        {
            MIREVO.GPResult gpr = new GPResult();

            try
            {
                gpr = DispatchDocumentPaginator();
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "DispatchDocumentPagePaginator(...) :- " + e.ToString();
            }
        }

        #endregion

        #region DispatchingofFixedPage Function
        /// <summary>
        /// Snapshot of one page's flags and size, copied out of the page so the UI item can be
        /// built later on another thread without touching the page object.
        /// </summary>
        private struct DispatchFixedPageData
        {
            /// <summary>
            /// 1-based global index; the UI list position is this minus one.
            /// </summary>
            public uint unPageIndex;
            public bool bIsPageRemoved;
            public string strPageRemoveDesc;
            public bool bIsPageGrayScale;
            public bool bIsTextRemoved;
            public bool bIsImagesRemoved;
            public bool bIsGraphicsRemoved;
            public double dWidth;
            public double dHeight;
        }

        /// <summary>
        /// Shared signature for callbacks that take their argument boxed as object, used for page
        /// data and for the processing flag.
        /// </summary>
        private delegate void DispatchFixedPageDelegate(object obj);
        /// <summary>
        /// Creates the UI list item for a new page and tells the paginator a page was added; with
        /// bSpawnThread it starts an STA thread that repeats the call, and off the UI thread it
        /// posts the work to the dispatcher, so in both cases S_OK means only that the work was
        /// queued.
        /// </summary>
        private MIREVO.GPResult DispatchFixedPageAdd(DispatchFixedPageData DispatchFPData, bool bSpawnThread)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                if (true == bSpawnThread)
                {
                   System.Threading.Thread thrd = new System.Threading.Thread(DispatchFixedPageAdd);
                   // STA is set on the spawned thread in the same way WPF requires for its UI
                   // objects.
                   thrd.SetApartmentState(System.Threading.ApartmentState.STA);
                   thrd.Start((Object)DispatchFPData);
                   gpr.ErrorCode = GPResult.S_OK;
                   return (gpr);
                }

                if (_uiDispatcher.CheckAccess())
                {
                    GPCustomListBoxItem gpCustomListBoxItem = new GPCustomListBoxItem();
                    if (GPResult.FAILED(gpr = gpCustomListBoxItem.Init(this, DispatchFPData.bIsPageRemoved, DispatchFPData.strPageRemoveDesc, 
                                        DispatchFPData.bIsPageGrayScale, DispatchFPData.bIsTextRemoved, 
                                        DispatchFPData.bIsImagesRemoved, DispatchFPData.bIsGraphicsRemoved,     
                                        DispatchFPData.dWidth, DispatchFPData.dHeight, DispatchFPData.unPageIndex, false)))
                    {
                        return (gpr);
                    }
                    // Inserting at index - 1 keeps pages in order ahead of the placeholder: with
                    // list [placeholder], page 1 goes to position 0 giving [p1, placeholder], and
                    // page 2 goes to position 1 giving [p1, p2, placeholder].
                    _igpUICommunicator.ListOfFixedPageData.Insert((int)(DispatchFPData.unPageIndex -1), gpCustomListBoxItem);
                    
                    // The paginator is told only after the item is in the list.
                    if (GPResult.FAILED(gpr = _gpDocumentPaginator.AddPage()))
                    {
                        return (gpr);
                    }
                }
                else
                {
                    // Send is the highest dispatcher priority, so the item is added ahead of other
                    // queued UI work; the struct is boxed, so the callback gets its own copy.
                    _uiDispatcher.BeginInvoke(DispatcherPriority.Send, new DispatchFixedPageDelegate(DispatchFixedPageAdd), (Object)DispatchFPData);
                }

                gpr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "DispatchFixedPageAdd(...) :- " + e.ToString();
            }

            return gpr;
        }

        /// <summary>
        /// Entry point for both the spawned thread and the dispatcher: it unboxes the page data and
        /// runs the add again without spawning, so on the UI thread it does the work itself.
        /// </summary>
        private void DispatchFixedPageAdd(object obj)
        {
            MIREVO.GPResult gpr = new GPResult();

            try
            {
                if(null == obj)
                {
                    gpr.ErrorCode = GPResult.E_FAIL;
                    gpr.ErrorMessage = "Invalid Dispatch Object";
                    return;
                }

                DispatchFixedPageData DispatchFPData = (DispatchFixedPageData)obj;
                gpr = DispatchFixedPageAdd(DispatchFPData, false);
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "DispatchFixedPageAdd(...) :- " + e.ToString();
            }
        }

        /// <summary>
        /// Refreshes the existing UI item and paginator page for an updated page, using the same
        /// threading rules as DispatchFixedPageAdd.
        /// </summary>
        private MIREVO.GPResult DispatchFixedPageUpdate(DispatchFixedPageData DispatchFPData, bool bSpawnThread)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                if (true == bSpawnThread)
                {
                    System.Threading.Thread thrd = new System.Threading.Thread(DispatchFixedPageUpdate);
                    thrd.SetApartmentState(System.Threading.ApartmentState.STA);
                    thrd.Start((Object)DispatchFPData);
                    gpr.ErrorCode = GPResult.S_OK;
                    return (gpr);
                }

                if (_uiDispatcher.CheckAccess())
                {
                    // Looks the item up by index - 1; the "as" cast gives null if the entry is not
                    // a GPCustomListBoxItem, and the following call then throws into the catch.
                    GPCustomListBoxItem gpCustomListBoxItem = _igpUICommunicator.ListOfFixedPageData[(int)(DispatchFPData.unPageIndex -1)] as GPCustomListBoxItem;

                    if (GPResult.FAILED(gpr = gpCustomListBoxItem.UpdateItem(DispatchFPData.bIsPageRemoved,
                                                                             DispatchFPData.strPageRemoveDesc,
                                                                             DispatchFPData.bIsPageGrayScale,
                                                                             DispatchFPData.bIsTextRemoved,
                                                                             DispatchFPData.bIsImagesRemoved,
                                                                             DispatchFPData.bIsGraphicsRemoved,
                                                                             DispatchFPData.dWidth,
                                                                             DispatchFPData.dHeight,
                                                                             DispatchFPData.unPageIndex)))
                    {
                        return (gpr);
                    }

                    if (GPResult.FAILED(gpr = _gpDocumentPaginator.UpdatePage(DispatchFPData.unPageIndex)))
                    {
                        return (gpr);
                    }
                }
                else
                {
                    _uiDispatcher.BeginInvoke(DispatcherPriority.Send, new DispatchFixedPageDelegate(DispatchFixedPageUpdate), (Object)DispatchFPData);
                }

                gpr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "DispatchFixedPageUpdate(...) :- " + e.ToString();
            }
            finally
            {
                // The outcome is published to App.GPReportError on every path; when a thread was
                // spawned, or work was posted, this is the S_OK of queuing, not of the update.
                App.GPReportError = gpr;
            }

            return gpr;
        }

        /// <summary>
        /// Unboxes the page data on the spawned thread or dispatcher and runs the update again
        /// without spawning.
        /// </summary>
        private void DispatchFixedPageUpdate(object obj)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                if (null == obj)
                {
                    gpr.ErrorCode = GPResult.E_FAIL;
                    gpr.ErrorMessage = "Invalid Dispatch Object";
                    return;
                }

                DispatchFixedPageData DispatchFPData = (DispatchFixedPageData)obj;

                gpr = DispatchFixedPageUpdate(DispatchFPData, false);
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "DispatchFixedPageUpdate(...) :- " + e.ToString();
            }
        }
        #endregion

        #region Dispatching of Processing of Page fuunction
        /// <summary>
        /// True appends the placeholder item shown while pages are still arriving; false removes
        /// the last list item, which is the placeholder as long as pages were inserted ahead of it.
        /// </summary>
        private MIREVO.GPResult DispatchProcessingPage(bool bProcessing)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                if (_uiDispatcher.CheckAccess())
                {
                    if (bProcessing)
                    {
                        GPCustomListBoxItem gpCustomListBoxItem = new GPCustomListBoxItem();
                        // Placeholder item: no flags, zero size, index 0, and the final argument
                        // true for the processing state.
                        if (GPResult.FAILED(gpr = gpCustomListBoxItem.Init(this, false, string.Empty, false, false,
                                        false, false, 0.0, 0.0,  0, true)))
                        {
                            return (gpr);
                        }
                        _igpUICommunicator.ListOfFixedPageData.Add(gpCustomListBoxItem);
                    }
                    else
                    {
                        // RemoveAt(Count - 1) throws on an empty list; the catch turns that into
                        // E_EXCEPTION.
                        _igpUICommunicator.ListOfFixedPageData.RemoveAt(_igpUICommunicator.ListOfFixedPageData.Count - 1);
                    }
                }
                else
                {
                    // The bool is boxed and goes through the object-taking delegate, unboxed again
                    // in the callback overload.
                    _uiDispatcher.BeginInvoke(DispatcherPriority.Send, new DispatchFixedPageDelegate(DispatchProcessingPage), (Object)bProcessing);
                }

                gpr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "DispatchProcessingPage(...) :- " + e.ToString();
            }

            return gpr;
        }

        private void DispatchProcessingPage(object obj)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                if (null == obj)
                {
                    gpr.ErrorCode = GPResult.E_FAIL;
                    gpr.ErrorMessage = "Invalid Dispatch Object";
                    return;
                }

                bool bProcessing = (bool) obj;

                gpr = DispatchProcessingPage(bProcessing);
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "DispatchProcessingPage(...) :- " + e.ToString();
            }
        }
        #endregion

        /// <summary>
        /// Starts a new document sequence: gets the sequence object from the output document, hands
        /// the paginator to the presentation, and resets the page count so global indices start at
        /// 1 again.
        /// </summary>
        public MIREVO.GPResult Add(MIREVO.IGPFixedDocumentSequence igpFDS)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                if (null == igpFDS)
                {
                    gpr.ErrorCode = GPResult.E_FAIL;
                    gpr.ErrorMessage = "Invalid IGPFixedDocumentSequence interface";
                    return (gpr);
                }

                if (false == _bInitFlag)
                {
                    gpr.ErrorCode = GPResult.E_FAIL;
                    gpr.ErrorMessage = "GPXPSDocumentData - Class not Initialized";
                    return (gpr);
                }

                lock (_SyncGPXPSDoc)
                {
                    // The out argument is written straight into the shared field while the lock is
                    // held, so lookups under the lock see either the old or the new sequence.
                    if (GPResult.FAILED(gpr = _gpXPSDocument.GetFDS(igpFDS, out _gpXPSDocumentFDS)))
                    {
                        return (gpr);
                    }
                }
                
                if (GPResult.FAILED(gpr = DispatchDocumentPaginator()))
                {
                    return (gpr);
                }
                _unTotalPageCount = 0;
                gpr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "Add(FDS)(...) :- " + e.ToString();
            }

            return gpr;
        }

        /// <summary>
        /// Starts a new document inside the current sequence; the previous document is committed
        /// first so only the newest one stays open for pages.
        /// </summary>
        public MIREVO.GPResult Add(MIREVO.IGPFixedDocument igpFD)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                if (null == igpFD)
                {
                    gpr.ErrorCode = GPResult.E_FAIL;
                    gpr.ErrorMessage = "Invalid IGPFixedDocument interface";
                    return (gpr);
                }
                if (false == _bInitFlag)
                {
                    gpr.ErrorCode = GPResult.E_FAIL;
                    gpr.ErrorMessage = "GPXPSDocumentData - Class not Initialized";
                    return (gpr);
                }

                // On the first call there is no previous document and the commit is skipped.
                if ((null != _gpXPSDocumentFD) && (GPResult.FAILED(gpr = _gpXPSDocumentFD.Commit())))
                {
                    return (gpr);
                }


                if (GPResult.FAILED(gpr = _gpXPSDocument.CreateFD(igpFD, out _gpXPSDocumentFD)))
                {
                    return (gpr);
                }

                lock (_SyncGPXPSDoc)
                {
                    // Relies on Add(FDS) having set the sequence; if it has not, the null access
                    // is caught as E_EXCEPTION.
                    if (GPResult.FAILED(gpr = _gpXPSDocumentFDS.Add(_gpXPSDocumentFD)))
                    {
                        return (gpr);
                    }
                }
                gpr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "Add(FD)(...) :- " + e.ToString();
            }

            return gpr;
        }

        /// <summary>
        /// Appends a page to the current document and mirrors it into the UI; the page needs
        /// Add(FD) to have run so there is a current document.
        /// </summary>
        public MIREVO.GPResult Add(MIREVO.IGPFixedPage igpFP)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                if (null == igpFP)
                {
                    gpr.ErrorCode = GPResult.E_FAIL;
                    gpr.ErrorMessage = "Invalid IGPFixedPage interface";
                    return (gpr);
                }

                if (false == _bInitFlag)
                {
                    gpr.ErrorCode = GPResult.E_FAIL;
                    gpr.ErrorMessage = "GPXPSDocumentData - Class not Initialized";
                    return (gpr);
                }

                // Refresh runs only when both sizes are zero or negative; a page with one valid
                // dimension is used as it is.
                if ((igpFP.Width <= 0) && (igpFP.Height <= 0))
                {
                    if (GPResult.FAILED(gpr = igpFP.Refresh()))
                    {
                        return (gpr);
                    }
                }

                lock (_SyncGPXPSDoc)
                {
                    // The page goes into the tree before the UI item is queued, so a UI callback
                    // that reads the page by index finds it.
                    if (GPResult.FAILED(gpr = _gpXPSDocumentFD.Add(igpFP)))
                    {
                        return (gpr);
                    }
                }

                DispatchFixedPageData DispatchFPData = new DispatchFixedPageData();

                DispatchFPData.bIsPageRemoved = igpFP.IsPageRemoved;
                DispatchFPData.strPageRemoveDesc = igpFP.PageRemovedDescription;
                DispatchFPData.bIsPageGrayScale = igpFP.IsPageGrayScale;
                DispatchFPData.bIsTextRemoved = igpFP.IsTextRemoved;
                DispatchFPData.bIsImagesRemoved = igpFP.IsImagesRemoved;
                DispatchFPData.bIsGraphicsRemoved = igpFP.IsGraphicsRemoved;
                DispatchFPData.dWidth = igpFP.Width;
                DispatchFPData.dHeight = igpFP.Height;
                // The next page index is the count plus one, e.g. after 3 pages the new page is 4
                // and lands at list position 3.
                DispatchFPData.unPageIndex = _unTotalPageCount + 1;

                // Not spawned: on the UI thread the item is built now, otherwise it is posted and
                // the count below is raised anyway.
                if (MIREVO.GPResult.FAILED(gpr = DispatchFixedPageAdd(DispatchFPData, false)))
                {
                    return (gpr);
                }

                // Raised only after the page was stored and its UI work was done or queued, so a
                // failure leaves the count matching the stored pages.
                _unTotalPageCount ++;

                gpr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "Add(FP)(...) :- " + e.ToString();
            }

            return gpr;
        }

        /// <summary>
        /// Finishes the job: removes the placeholder, commits the current document, then the
        /// sequence, then the output document with success; any failure along the way triggers
        /// RaiseCommitFailure.
        /// </summary>
        public MIREVO.GPResult Commit()
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                if (false == _bInitFlag)
                {
                    gpr.ErrorCode = GPResult.E_FAIL;
                    gpr.ErrorMessage = "GPXPSDocumentData - Class not Initialized";
                    return (gpr);
                }

                if(GPResult.FAILED(gpr = DispatchProcessingPage(false)))
                {
                    return (gpr);
                }

                // Short-circuit order: if the document commit fails, the sequence is not committed
                // and the failing result is returned.
                if (((null != _gpXPSDocumentFD) && (GPResult.FAILED(gpr = _gpXPSDocumentFD.Commit()))) ||
                    (GPResult.FAILED(gpr = _gpXPSDocumentFDS.Commit())))
                {
                    return (gpr);
                }

                if (GPResult.FAILED(gpr = _gpXPSDocument.Commit(true)))
                {
                    return (gpr);
                }

                // Forces a full collection and waits for finalizers once the output is committed.
                GC.Collect();
                GC.WaitForPendingFinalizers();

                gpr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "Commit(...) :- " + e.ToString();
            }
            finally
            {
                // Runs on every failure, including an uninitialised object and a failed
                // Commit(true), so the output document is always told when the job did not finish.
                if (GPResult.FAILED(gpr))
                {
                    RaiseCommitFailure();
                }
            }

            return gpr;
        }

        /// <summary>
        /// Tells the output document the job ended without success by committing with false.
        /// </summary>
        public MIREVO.GPResult RaiseCommitFailure()
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                gpr = _gpXPSDocument.Commit(false); // Notify GPXPSDocument if Failure in commit without processing the entire file
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "RaiseCommitFailure(...) :- " + e.ToString();
            }

            return gpr;
        }

        /// <summary>
        /// Blocks in the output document until its commit completes and reports whether it
        /// succeeded.
        /// </summary>
        public MIREVO.GPResult WaitForCommit(out bool bIsCommitSuccess)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            // Set before the call so the out value is defined even if WaitForCommit throws.
            bIsCommitSuccess = false;

            try
            {
                gpr = _gpXPSDocument.WaitForCommit(out bIsCommitSuccess);
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "WaitForCommit(...) :- " + e.ToString();
            }
            
            return gpr;
        }


        #endregion

        #region Document Get Set Pages Api
        /// <summary>
        /// Converts a global index to a document and page pair and deletes by that pair.
        /// </summary>
        public MIREVO.GPResult DeletePage(uint unPageIndex)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                uint unDocNo = 0;
                uint unPageNo = 0;

                if (GPResult.FAILED(gpr = GetPageNumber(unPageIndex, out unDocNo, out unPageNo)))
                {
                    return (gpr);
                }

                gpr = DeletePage(unDocNo, unPageNo);
            }
            catch(Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "DeletePage(...) :- " + e.ToString();
            }

            return gpr;
        }

        /// <summary>
        /// Only returns a newly built result.
        /// </summary>
        public MIREVO.GPResult DeletePage(uint unDocNo, uint unPageNo)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            return gpr;
        }

        /// <summary>
        /// Converts a global index to a document and page pair, returning the document number, and
        /// reads the page by that pair.
        /// </summary>
        public MIREVO.GPResult GetPage(uint unPageIndex, out MIREVO.IGPFixedPage igpFP, out uint unDocNo)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            igpFP = null;
            unDocNo = 0;

            try
            {
                uint unPageNo = 0;

                if (GPResult.FAILED(gpr = GetPageNumber(unPageIndex, out unDocNo, out unPageNo)))
                {
                    return (gpr);
                }

                gpr = GetPage(unDocNo, unPageNo, out igpFP);
              
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "GetPage(...) :- " + e.ToString();
            }

            return gpr;
        }

        /// <summary>
        /// Returns a separate copy of the stored page, so the caller can change it without touching
        /// the tree.
        /// </summary>
        public MIREVO.GPResult GetPage(uint unDocNo, uint unPageNo, out MIREVO.IGPFixedPage igpFP)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            igpFP = null;

            try
            {
                if (GPResult.FAILED(gpr = ValidatePageNumber(unDocNo, unPageNo)))
                {
                    return (gpr);
                }

                // The fixed size arguments are the initial size of the new page before CopyFrom
                // fills it from the stored page.
                igpFP = new GPFixedPage(816.0, 1056.0);

                lock (_SyncGPXPSDoc)
                {
                    GPXPSPrintDocumentFD gpXPSDocumentFD = null;
                    // Document and page numbers are 1-based; Get takes 0-based positions.
                    if (GPResult.FAILED(gpr = _gpXPSDocumentFDS.Get((int)unDocNo - 1, out gpXPSDocumentFD)))
                    {
                        return (gpr);
                    }

                    IGPFixedPage igpFPTemp = null;
                    if (GPResult.FAILED(gpr = gpXPSDocumentFD.Get((int)unPageNo - 1, out igpFPTemp)))
                    {
                        return (gpr);
                    }

                    if (GPResult.FAILED(gpr = igpFP.CopyFrom(igpFPTemp)))
                    {
                        return (gpr);
                    }
                }

            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "GetPage(...) :- " + e.ToString();
            }

            return gpr;
        }

        /// <summary>
        /// Renders a stored page to an image and returns it through the out string; the page's
        /// global index is passed to the converter along with the DPI values and the job folder
        /// read in Create.
        /// </summary>
        public MIREVO.GPResult ConvertIGPFP2Bitmap(uint unDocNo, uint unPageNo, int nXDPI, int nYDPI, out string strFPImage)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            strFPImage = string.Empty;

            try
            {
                if (GPResult.FAILED(gpr = ValidatePageNumber(unDocNo, unPageNo)))
                {
                    return (gpr);
                }

                // Initial value only; GetPageIndex sets it to 0 first and then computes the real
                // index.
                uint unPageIndex = 1;

                if (GPResult.FAILED(gpr = GetPageIndex(unDocNo, unPageNo, out unPageIndex)))
                {
                    return (gpr);
                }

                lock (_SyncGPXPSDoc)
                {
                    GPXPSPrintDocumentFD gpXPSDocumentFD = null;
                    if (GPResult.FAILED(gpr = _gpXPSDocumentFDS.Get((int)unDocNo - 1, out gpXPSDocumentFD)))
                    {
                        return (gpr);
                    }

                    IGPFixedPage igpFP = null;
                    if (GPResult.FAILED(gpr = gpXPSDocumentFD.Get((int)unPageNo - 1, out igpFP)))
                    {
                        return (gpr);
                    }

                    // Tries ConvertToBitmapPM first and falls back to ConvertToBitmap only when
                    // that fails; the result of the fallback is the one returned.
                    if (GPResult.FAILED(gpr = GPUtilityHelper.ConvertToBitmapPM(igpFP, unPageIndex, nXDPI, nYDPI, _strJobRootFolder, out strFPImage)))
                    {
                        if (GPResult.FAILED(gpr = GPUtilityHelper.ConvertToBitmap(igpFP, unPageIndex, nXDPI, nYDPI, _strJobRootFolder, out strFPImage)))
                        {
                            return (gpr);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "ConvertIGPFP2Bitmap(...) :- " + e.ToString();
            }
            finally
            {
                // The final outcome, success or failure, is published to App.GPReportError.
                App.GPReportError = gpr;
            }

            return gpr;
        }

        /// <summary>
        /// Global-index form of the conversion: maps the index to a document and page pair, returns
        /// the document number, and converts by that pair.
        /// </summary>
        public MIREVO.GPResult ConvertIGPFP2Bitmap(uint unPageIndex, int nXDPI, int nYDPI, out string strFPImage, out uint unDocNo)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            strFPImage = string.Empty;
            unDocNo = 0;

            try
            {
                uint unPageNo = 0;

                if (GPResult.FAILED(gpr = GetPageNumber(unPageIndex, out unDocNo, out unPageNo)))
                {
                    return (gpr);
                }

                gpr = ConvertIGPFP2Bitmap(unDocNo, unPageNo, nXDPI, nYDPI, out strFPImage);

            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "ConvertIGPFP2Bitmap(...) :- " + e.ToString();
            }

            return gpr;
        }

        /// <summary>
        /// Converts a global index to a document and page pair and inserts by that pair.
        /// </summary>
        public MIREVO.GPResult InsertPage(uint unPageIndex, MIREVO.IGPFixedPage igpFP)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                uint unDocNo = 0;
                uint unPageNo = 0;

                if (GPResult.FAILED(gpr = GetPageNumber(unPageIndex, out unDocNo, out unPageNo)))
                {
                    return (gpr);
                }

                gpr = InsertPage(unDocNo, unPageNo, igpFP);
            }
            catch(Exception e)
            {                
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "InsertPage(...) :- " + e.ToString();
            }

            return gpr;
        }

        /// <summary>
        /// Only returns a newly built result.
        /// </summary>
        public MIREVO.GPResult InsertPage(uint unDocNo, uint unPageNo, MIREVO.IGPFixedPage igpFP)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            return (gpr);
        }

        /// <summary>
        /// Global-index form of UpdatePage: maps the index to a document and page pair and updates
        /// by that pair.
        /// </summary>
        public MIREVO.GPResult UpdatePage(uint unPageIndex, MIREVO.IGPFixedPage igpFP, MIREVO.IGPPipelineCommunicator igpPipelineCommunicator)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                uint unDocNo = 0;
                uint unPageNo = 0;

                if (GPResult.FAILED(gpr = GetPageNumber(unPageIndex, out unDocNo, out unPageNo)))
                {
                    return (gpr);
                }

                gpr = UpdatePage(unDocNo, unPageNo, igpFP, igpPipelineCommunicator);
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "UpdatePage(...) :- " + e.ToString();
            }

            return gpr;
        }

        /// <summary>
        /// Replaces a stored page's content with the given page, refreshes its UI item on another
        /// thread, and records the global index under the pipeline communicator for CommitChanges.
        /// </summary>
        public MIREVO.GPResult UpdatePage(uint unDocNo, uint unPageNo, MIREVO.IGPFixedPage igpFP, MIREVO.IGPPipelineCommunicator igpPipelineCommunicator)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                if (null == igpFP)
                {
                    gpr.ErrorCode = GPResult.E_FAIL;
                    gpr.ErrorMessage = "Invalid IGPFixedPage interface";
                    return (gpr);
                }

                if (GPResult.FAILED(gpr = ValidatePageNumber(unDocNo, unPageNo)))
                {
                    return (gpr);
                }

                // The incoming page is always refreshed first so its flags and size are current
                // before they are copied.
                if (GPResult.FAILED(gpr = igpFP.Refresh()))
                {
                    return (gpr);
                }

                lock (_SyncGPXPSDoc)
                {
                    GPXPSPrintDocumentFD gpXPSDocumentFD = null;
                    if (GPResult.FAILED(gpr = _gpXPSDocumentFDS.Get((int)unDocNo - 1, out gpXPSDocumentFD)))
                    {
                        return (gpr);
                    }

                    IGPFixedPage igpFPTemp = null;
                    if (GPResult.FAILED(gpr = gpXPSDocumentFD.Get((int)unPageNo - 1, out igpFPTemp)))
                    {
                        return (gpr);
                    }

                    // Copies into the stored page object and then writes it back at the same
                    // 0-based position.
                    if (GPResult.FAILED(gpr = igpFPTemp.CopyFrom(igpFP)))
                    {
                        return (gpr);
                    }

                    if (GPResult.FAILED(gpr = gpXPSDocumentFD.Update((int)unPageNo - 1, igpFPTemp)))
                    {
                        return (gpr);
                    }

                    
                }

                uint unPageIndex = 0;

                // The global index is computed again because the UI item and the update list are
                // keyed by it, not by the pair.
                if (GPResult.FAILED(gpr = GetPageIndex(unDocNo, unPageNo, out unPageIndex)))
                {
                    return (gpr);
                }


                DispatchFixedPageData DispatchFPData = new DispatchFixedPageData();

                DispatchFPData.bIsPageRemoved = igpFP.IsPageRemoved;
                DispatchFPData.strPageRemoveDesc = igpFP.PageRemovedDescription;
                DispatchFPData.bIsPageGrayScale = igpFP.IsPageGrayScale;
                DispatchFPData.bIsTextRemoved = igpFP.IsTextRemoved;
                DispatchFPData.bIsImagesRemoved = igpFP.IsImagesRemoved;
                DispatchFPData.bIsGraphicsRemoved = igpFP.IsGraphicsRemoved;
                DispatchFPData.dWidth = igpFP.Width;
                DispatchFPData.dHeight = igpFP.Height;
                DispatchFPData.unPageIndex = unPageIndex;

                // Spawns a thread, so this returns before the UI item is changed.
                if (MIREVO.GPResult.FAILED(gpr = DispatchFixedPageUpdate(DispatchFPData, true)))
                {
                    return (gpr);
                }

                List<uint> lstIndex = null;

                // A result that is not failed but also not S_OK is treated below as "no list for
                // this communicator yet".
                if (GPResult.FAILED(gpr = _gpUpdatedList.Get(igpPipelineCommunicator, out lstIndex)))
                {
                    return (gpr);
                }

                if (GPResult.S_OK != gpr.ErrorCode)
                {
                    lstIndex = new List<uint>();
                    if (GPResult.FAILED(gpr = _gpUpdatedList.Add(igpPipelineCommunicator, lstIndex)))
                    {
                        return (gpr);
                    }
                }

                // Indices are appended as they come, so updating the same page twice lists it
                // twice.
                lstIndex.Add(unPageIndex);

                gpr.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "UpdatePage(...) :- " + e.ToString();
            }

            return gpr;
        }

        /// <summary>
        /// Sends all indices recorded for this communicator to the filters and then drops the
        /// entry, so the next UpdatePage starts a new list.
        /// </summary>
        public MIREVO.GPResult CommitChanges(MIREVO.IGPPipelineCommunicator igpPipelineCommunicator)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                List<uint> lstIndex = null;
                GPResult gprTemp = _gpUpdatedList.Get(igpPipelineCommunicator, out lstIndex);

                gpr = gprTemp;
                if (GPResult.FAILED(gprTemp))
                {
                    return (gpr);
                }

                // No entry for this communicator: the non-S_OK result from Get is returned and the
                // filters are not notified.
                if (GPResult.S_OK != gpr.ErrorCode)
                {
                    return (gpr);
                }

                // Needs the UI communicator to be a GPUICommunicator; any other implementation
                // makes the cast throw into the catch.
                if (GPResult.FAILED(gpr = ((GPUICommunicator)_igpUICommunicator).NotifyUpdateToFilters(lstIndex, igpPipelineCommunicator)))
                {
                    return (gpr);
                }

                // Removed only after notification succeeded, so a failed notification keeps the
                // indices for another try.
                if (GPResult.FAILED(gpr = _gpUpdatedList.Remove(igpPipelineCommunicator)))
                {
                    return (gpr);
                }
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "CommitChanges(...) :- " + e.ToString();
            }

            return gpr;
        }

        #endregion

        #region Helper Functions
        /// <summary>
        /// Maps a 1-based global index to a 1-based document number and a page number inside it by
        /// subtracting each document's page count until the index fits. With documents of 3 and 5
        /// pages, index 6 passes document 1 (6 &gt; 3, leaving 3) and fits document 2, giving (2,
        /// 3).
        /// </summary>
        private MIREVO.GPResult GetPageNumber(uint unPageIndex, out uint unDocNo, out uint unPageNo)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            unDocNo = 0;
            unPageNo = 0;

            try
            {
                lock (_SyncGPXPSDoc)
                {
                    foreach (GPXPSDataTree<IGPFixedDocument, IGPFixedPage> gpXPSDataTree in _gpXPSDocumentFDS.Children)
                    {
                        unDocNo ++;
                        // Index 0 fits the first document and gives page 0, which
                        // ValidatePageNumber then rejects.
                        if (unPageIndex <= gpXPSDataTree.Children.Count)
                        {
                            unPageNo = unPageIndex;
                            // Success is set only when a document holds the index; past the last
                            // document the loop ends with the result as first built.
                            gpr.ErrorCode = GPResult.S_OK;
                            break;
                        }
                        else
                        {
                            unPageIndex -= (uint)gpXPSDataTree.Children.Count;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "GetPageNumber(...) :- " + e.ToString();
            }

            // On failure the document number is cleared, because the loop may have counted every
            // document before giving up.
            if (GPResult.FAILED(gpr))
            {
                unDocNo = 0;
            }

            return (gpr);
        }


        /// <summary>
        /// Inverse of GetPageNumber: adds the page counts of all documents before the given one,
        /// then the page number. With documents of 3 and 5 pages, (2, 3) gives 3 + 3 = 6.
        /// </summary>
        private MIREVO.GPResult GetPageIndex(uint unDocNo, uint unPageNo, out uint unPageIndex)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            unPageIndex = 0;

            try
            {
                uint unDocCnt = 0;
                lock (_SyncGPXPSDoc)
                {
                    foreach (GPXPSDataTree<IGPFixedDocument, IGPFixedPage> gpXPSDataTree in _gpXPSDocumentFDS.Children)
                    {
                        unDocCnt++;
                        // Uses <=, so document number 0 is handled as document 1;
                        // ValidatePageNumber rejects 0 wherever it runs first.
                        if (unDocNo <= unDocCnt)
                        {
                            unPageIndex += unPageNo;
                            gpr.ErrorCode = GPResult.S_OK;
                            break;
                        }

                        unPageIndex += (uint)gpXPSDataTree.Children.Count;                        
                    }
                }
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "GetPageIndex(...) :- " + e.ToString();
            }

            return (gpr);
        }

        /// <summary>
        /// Checks that the document number is between 1 and the sequence's document count and the
        /// page number between 1 and that document's page count, both read under the lock.
        /// </summary>
        private MIREVO.GPResult ValidatePageNumber(uint unDocNo, uint unPageNo)
        {
            MIREVO.GPResult gpr = new MIREVO.GPResult();

            try
            {
                lock (_SyncGPXPSDoc)
                {

                    // For unsigned values 0 >= n holds only when n is 0.
                    if ((0 >= unDocNo) || (unDocNo > _gpXPSDocumentFDS.Children.Count))
                    {
                        gpr.ErrorCode = GPResult.E_FAIL;
                        gpr.ErrorMessage = "Invalid Document Number";
                        return (gpr);
                    }

                    if ((0 >= unPageNo) || (unPageNo > _gpXPSDocumentFDS.Children[(int)unDocNo - 1].Children.Count))
                    {
                        gpr.ErrorCode = GPResult.E_FAIL;
                        gpr.ErrorMessage = "Invalid Page Number";
                        return (gpr);
                    }
                }

                gpr.ErrorCode = GPResult.S_OK;                
            }
            catch (Exception e)
            {
                gpr.ErrorCode = GPResult.E_EXCEPTION;
                gpr.ErrorMessage = "GetPageNumber(...) :- " + e.ToString();
            }

            return (gpr);
        }
        #endregion
    }
}
