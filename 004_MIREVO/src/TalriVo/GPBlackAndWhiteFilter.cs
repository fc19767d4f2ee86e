/*
 * Passes the parts of an XPS job unchanged from the pipeline reader to the writer. Along the way
 * it sorts each fixed page into a grayscale list or a colour list, based on the page Uid. It also
 * offers a toolbar button and a context-menu item that switch the selected pages between grayscale
 * and original appearance. Clicks queue the page selection for one of two background STA threads,
 * which rewrite each page Uid through GPPageDecoderEncoder, update the page and commit the
 * document. The page lists, the three request queues and their ManualResetEvents are shared
 * between threads. All control changes go through the communicator's UIDispatcher.
 * InititalizeFilter must run before StartOperation, and PopulateUIElements must run before any
 * click or escape touches the controls.
 */
using System;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Xps;
using System.Windows.Xps.Packaging;
using System.Windows.Markup;
using System.IO.Packaging;
using System.Windows;
using System.Windows.Threading;
using MIREVO;
using GPUTIL;
using System.Windows.Media.Effects;
using System.Windows.Xps.Serialization;
using System.Windows.Documents.Serialization;

namespace TalriVo
{
    /// <summary>
    /// This class performs carry out all operations on the XPS Package as per the
    /// Product Owner's requirements
    /// </summary>
    internal class GPBlackAndWhiteFilter : IGPPipelineFilter, IGPEscape, IDisposable
    {
        #region COMVisibleMembers

        #region PublicCOMMethods

        /// <summary>
        /// Initializes the filter with Editing interfaces for accessing the 
        /// XPS document live in editing
        /// </summary>
        /// <param name="iFilterCommunicator">filter communicator</param>
        /// <returns>GPResult</returns>
        public GPResult InititalizeFilter(IGPPipelineCommunicator iFilterCommunicator)
        {
            // The result returned is the first failing step's result, or the writer request's
            // result when both requests succeed.
            GPResult gpResult = new GPResult();

            try
            {
                // The communicator is kept for later calls and adds this instance to its property
                // bag under "GPBANDWFILTEROBJ". The writer is requested only after the reader
                // request succeeds, so a failed reader request leaves _igpQueueWriter unset.
                if (null != iFilterCommunicator)
                {
                    //Store the reference of the filter communicator
                    _igpFilterCommunicator = iFilterCommunicator;

                    //Enable Page Notifications
                    _igpFilterCommunicator.EnablePagesUINotifyEvents = true;

                    //Add the reference of the rendering filter to the filter communicator dictionary
                    _igpFilterCommunicator.PropertyBag.Add("GPBANDWFILTEROBJ", this);

                    // Request for Queue Reader
                    if (!(GPResult.FAILED(gpResult =
                            iFilterCommunicator.RequestReader(out _igpQueueReader))))
                    {
                        // Request for Queue Writer
                        gpResult = iFilterCommunicator.RequestWriter(out _igpQueueWriter);
                    }
                }
                else
                {
                    // A null communicator is reported as an invalid argument, and no reader,
                    // writer or notifications are set up.
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Filter Communicator interface";
                }
            }
            catch (Exception ex)
            {
                // Exceptions never leave this method; they come back as E_EXCEPTION with the full
                // exception text in the message.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "InitializeFilter(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// For populating the Filtes UI Elements
        /// </summary>
        /// <param name="uiElementsList">UI elements List</param>
        /// <returns>GPResult object</returns>
        public GPResult PopulateUIElements(out List<GPUIElement> uiElementsList)
        {
            // Builds the icons, the toolbar button and the context-menu item, and returns them as
            // two GPUIElement entries. The controls are kept in fields because later calls swap
            // their brushes, text and click handlers.
            GPResult gpResult = new GPResult();
            // The out list stays null if an exception is thrown before it is allocated.
            uiElementsList = null;

            try
            {
                // Eight pack URIs into the GPPresentation assembly. The first four are
                // context-menu icons (remove and include, each normal and disabled). The last four
                // are action-button faces (remove and include, each normal and disabled).
                Uri iconRemoveForCMUri = new Uri("Pack://application:,,,/GPPresentation;Component/Images/color-remove.png", UriKind.RelativeOrAbsolute);
                Uri iconIncludeForCMUri = new Uri("Pack://application:,,,/GPPresentation;Component/Images/color-include.png", UriKind.RelativeOrAbsolute);
                Uri iconDisabledRemoveForCMUri = new Uri("Pack://application:,,,/GPPresentation;Component/Images/disabled-color-remove.png", UriKind.RelativeOrAbsolute);
                Uri iconDisabledIncludeForCMUri = new Uri("Pack://application:,,,/GPPresentation;Component/Images/disabled-color-include.png", UriKind.RelativeOrAbsolute);
                Uri iconColorRemoveForAC = new Uri("Pack://application:,,,/GPPresentation;Component/Images/Color-removeActionControl.png", UriKind.RelativeOrAbsolute);
                Uri iconColorIncludeForAC = new Uri("Pack://application:,,,/GPPresentation;Component/Images/Color-includeActionControl.png", UriKind.RelativeOrAbsolute);
                Uri iconColorRemoveDisabledForAC = new Uri("Pack://application:,,,/GPPresentation;Component/Images/color-remove-disabled.png", UriKind.RelativeOrAbsolute);
                Uri iconColorIncludeDisabledForAC = new Uri("Pack://application:,,,/GPPresentation;Component/Images/color-include-disabled.png", UriKind.RelativeOrAbsolute);

                // Create UI elements list
                uiElementsList = new List<GPUIElement>();
                // Create a button
                _btnActionableControlBlackandWhite = new Button();

                /*Create a menuItem*/
                _miPageFilter = new MenuItem();
                // The menu starts with the black-and-white text, which matches the initial
                // ObjectRemovingService state.
                _miPageFilter.Header = Properties.Resources.IDS_BLACKANDWHITEFILTER_BLKANDWHITETOOLTIP_TEXT;

                // Set the background as an image
                BitmapImage imgForCMRed = new BitmapImage();
                // Each bitmap sets its scaling and edge attached properties and its UriSource
                // between BeginInit and EndInit, so the image loads with all settings in place.
                imgForCMRed.BeginInit();
                RenderOptions.SetBitmapScalingMode(imgForCMRed, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetEdgeMode(imgForCMRed, EdgeMode.Aliased);
                imgForCMRed.UriSource = iconRemoveForCMUri;
                imgForCMRed.EndInit(); 
               
                // The same init pattern repeats for each remaining icon. Only the variable and the
                // URI change.
                BitmapImage imgForCMGreen = new BitmapImage();
                imgForCMGreen.BeginInit();
                RenderOptions.SetBitmapScalingMode(imgForCMGreen, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetEdgeMode(imgForCMGreen, EdgeMode.Aliased);
                imgForCMGreen.UriSource = iconIncludeForCMUri;
                imgForCMGreen.EndInit(); 
               
                BitmapImage imgForCMRedDis = new BitmapImage();
                imgForCMRedDis.BeginInit();
                RenderOptions.SetBitmapScalingMode(imgForCMRedDis, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetEdgeMode(imgForCMRedDis, EdgeMode.Aliased);
                imgForCMRedDis.UriSource = iconDisabledRemoveForCMUri;
                imgForCMRedDis.EndInit(); 
               
                BitmapImage imgForCMGreenDis = new BitmapImage();
                imgForCMGreenDis.BeginInit();
                RenderOptions.SetBitmapScalingMode(imgForCMGreenDis, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetEdgeMode(imgForCMGreenDis, EdgeMode.Aliased);
                imgForCMGreenDis.UriSource = iconDisabledIncludeForCMUri;
                imgForCMGreenDis.EndInit(); 
               
                // The "include" action face becomes _brushColorPageAction. It is shown when the
                // selection can be turned back to colour.
                BitmapImage imgColorPageup = new BitmapImage();
                imgColorPageup.BeginInit();
                RenderOptions.SetBitmapScalingMode(imgColorPageup, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetEdgeMode(imgColorPageup, EdgeMode.Aliased);
                imgColorPageup.UriSource = iconColorIncludeForAC;
                imgColorPageup.EndInit(); 
                
                // The "remove" action face becomes _brushBlackandWhitePageAction. This is the
                // button's starting background.
                BitmapImage imgBandWPageup = new BitmapImage();
                imgBandWPageup.BeginInit();
                RenderOptions.SetBitmapScalingMode(imgBandWPageup, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetEdgeMode(imgBandWPageup, EdgeMode.Aliased);
                imgBandWPageup.UriSource = iconColorRemoveForAC;
                imgBandWPageup.EndInit(); 
                
                BitmapImage imgColorPageDis = new BitmapImage();
                imgColorPageDis.BeginInit();
                RenderOptions.SetBitmapScalingMode(imgColorPageDis, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetEdgeMode(imgColorPageDis, EdgeMode.Aliased);
                imgColorPageDis.UriSource = iconColorIncludeDisabledForAC;
                imgColorPageDis.EndInit(); 
                
                BitmapImage imgBandWPageDis = new BitmapImage();
                imgBandWPageDis.BeginInit();
                RenderOptions.SetBitmapScalingMode(imgBandWPageDis, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetEdgeMode(imgBandWPageDis, EdgeMode.Aliased);
                imgBandWPageDis.UriSource = iconColorRemoveDisabledForAC;
                imgBandWPageDis.EndInit();
               
                // The brushes are built once here. UpdateFilterControlState and
                // DisableGrayScaleActionableControlButton only swap which one is shown, so those
                // methods need this method to have run first.
                _brushColorPageDisabled = new ImageBrush(imgColorPageDis);
                _brushBlackandWhitePageDisabled = new ImageBrush(imgBandWPageDis);
                _brushColorIncludeForCM = new ImageBrush(imgForCMGreen);
                _brushColorRemoveForCM = new ImageBrush(imgForCMRed);
                _brushDisabledColorRemoveForCM = new ImageBrush(imgForCMRedDis);
                _brushDisabledColorIncludeForCM = new ImageBrush(imgForCMGreenDis);
                _brushColorPageAction = new ImageBrush(imgColorPageup);
                _brushBlackandWhitePageAction = new ImageBrush(imgBandWPageup);
                // The button starts in the remove state: black-and-white face and black-and-white
                // tooltip.
                _btnActionableControlBlackandWhite.Background = _brushBlackandWhitePageAction;
                _btnActionableControlBlackandWhite.ToolTip = Properties.Resources.IDS_BLACKANDWHITEFILTER_BLKANDWHITETOOLTIP_TEXT;
              
                // The menu item's Tag holds its current icon brush. Every later state change swaps
                // it together with the button background.
                _miPageFilter.Tag = _brushColorRemoveForCM;
                // The button Uid is set to the same resource text as the tooltip, and
                // UpdateFilterControlState keeps the two in step.
                _btnActionableControlBlackandWhite.Uid = Properties.Resources.IDS_BLACKANDWHITEFILTER_BLKANDWHITETOOLTIP_TEXT;

                //Register for Click event
                _btnActionableControlBlackandWhite.Click += OnbuttonBlackandWhitePage_Click;             
               
                // populate UI Element struct 
                GPUIElement uiElement = new GPUIElement();
                // The button goes to the home-view action area at position 0.
                uiElement.eUILocation = EUIElementsLocation.eHomeViewAction;
                // Both elements carry the same signature value and the same string as their
                // drop-down window name.
                uiElement.nSignature = 0x1615; //BlackandWhite
                uiElement.strDropDownWindowName = "0x1615";
                uiElement.nPositionIndex = 0;
                uiElement.uiElement = _btnActionableControlBlackandWhite;

                //MenuItem uiElement
                GPUIElement uiElementMenuItem = new GPUIElement();
                // The menu item goes to the home-view context menu. Its Click handler is not
                // attached here; it is wired only when UpdateFilterControlState first runs with
                // bReqService true.
                uiElementMenuItem.eUILocation = EUIElementsLocation.eHomeViewContextMenu;
                uiElementMenuItem.nPositionIndex = 0;
                uiElementMenuItem.strDropDownWindowName = "0x1615";
                uiElementMenuItem.nSignature = 0x1615;
                uiElementMenuItem.uiElement = _miPageFilter;

                //Add the elements to the list
                uiElementsList.Add(uiElement);
                // The button entry is added before the menu entry.
                uiElementsList.Add(uiElementMenuItem);

                // S_OK is set only after both entries are in the list.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                // On an exception the list may be null or hold fewer than two entries, and some
                // brush fields may still be null.
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "PopulateUIElements(...) :- " + ex.ToString();
            }

            return gpResult;
        }
      
        /// <summary>
        /// For shutting down the filter
        /// </summary>
        /// <returns>GPResult</returns>
        public GPResult ShutdownFilter()
        {
            // Only raises the stop flag. Worker threads and the cache thread are not touched.
            GPResult gpResult = new GPResult();

            try
            {
                // StartOperation reads this flag only at the top of each loop pass, so a part
                // already being handled finishes before the loop ends.
                this._bShutdownFilter = true;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ShutdownFilter(...) :- " + ex.ToString();
            }
            return gpResult;
        }
        #endregion PublicCOMMethods

        #region IGPEscape Members

        /// <summary>
        /// Start the operation
        /// </summary>
        /// <returns>GPResult</returns>
        public GPResult StartOperation()
        {
            // Pulls parts from the reader until shutdown, a null part or the first failure. Each
            // part is dispatched by type, and the completion signal is then sent for the cache
            // thread.
            GPResult gpResult = new GPResult();

            try
            {
                // Each part's interface is held here only for one loop pass.
                IGPXPSData igpXPSData = null;

                // Step 1 : Filter Loop
                while (!this._bShutdownFilter)
                {
                    // Step 2 : Retrieve the XPS Document Part
                    if (GPResult.FAILED(
                        gpResult = _igpQueueReader.GetParts(out igpXPSData))
                        || null == igpXPSData)
                    {
                        // A failed read ends the loop with a failed result. A null part with a
                        // successful read ends it with that success, which later lets
                        // FilterFinished mark the page queue complete.
                        break;
                    }
                    // FDS Part
                    else if (GPXPSPartType.eFDS == igpXPSData.PartType)
                    {
                        // Step 3 : Its a FixedDocumentSequence, hence process it
                        IGPFixedDocumentSequence gpFixedDocumentSequence =
                            igpXPSData.XPSPart as IGPFixedDocumentSequence;

                        // Step 4 : Pass the FDS to the next filter for subsequent processing
                        if (GPResult.FAILED(
                            gpResult = this.ProcessFDS(gpFixedDocumentSequence)))
                        {
                            // Sequences and documents are only forwarded. Any forwarding failure
                            // stops the whole loop.
                            break;
                        }
                    }
                    // FD Part
                    else if (GPXPSPartType.eFD == igpXPSData.PartType)
                    {
                        // The `as` cast yields null for a mismatched part object, and that null is
                        // what ProcessFD forwards.
                        IGPFixedDocument gpFixedDocument =
                            igpXPSData.XPSPart as IGPFixedDocument;

                        if (GPResult.FAILED(
                            gpResult = this.ProcessFD(gpFixedDocument)))
                        {
                            break;
                        }
                    }
                    // FP Part
                    else if (GPXPSPartType.eFP == igpXPSData.PartType)
                    {
                        // Fixed pages go to ProcessFP, which forwards them and also queues them
                        // for the cache thread that builds the page lists.
                        IGPFixedPage igpFixedPage = igpXPSData.XPSPart as IGPFixedPage;

                        if (GPResult.FAILED(
                            gpResult = this.ProcessFP(igpFixedPage)))
                        {
                            break;
                        }
                    }
                    // Invalid Part, Leave it.
                    else
                    {
                        // An unknown part type ends the loop with E_FAIL. Because the result
                        // failed, FilterFinished then skips the completion signal.
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Invalid GP XPS Part Type";
                        break;
                    }

                    // Step 5 : Release the interface as we no longer need it in the filter
                    igpXPSData = null; // as its a COM interface no need to call Release()
                }

                // Runs on every loop exit and receives the final result. Only a successful result
                // marks the page request queue complete.
                FilterFinished(gpResult);
            }
            catch (Exception ex)
            {
                // An exception thrown here skips FilterFinished, so the cache thread is not told
                // the queue is complete.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "StartOperation(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Updates the filter's UI
        /// </summary>
        /// <param name="selectedPagesList">selected pages</param>
        /// <param name="eLocation">location of the update</param>
        /// <returns>GPResult object</returns>
        public GPResult UpdatePagesUI(System.Collections.Generic.List<uint> selectedPagesList, MIREVO.EGPUpdateLocation eLocation)
        {
            // Recomputes whether the button can act on the current selection and which direction
            // it offers. The result is posted to the UI thread as one UpdateFilterControlState
            // call.
            GPResult gpResult = new GPResult();

            try
            {
                // Print-preview updates first apply the last escape-1 request to _RemovedPages,
                // then re-read the selection from the communicator.
                if (EGPUpdateLocation.EGP_UPDATE_PRINT_PREVIEW == eLocation)
                {
                    // GpListCompare succeeds only when the selection equals _UpdatedPages element
                    // by element, in the same order.
                    if (GPResult.SUCCEEDED(gpResult = GpListCompare(selectedPagesList, _UpdatedPages)))
                    {
                        // The removed-page list is changed only right after escape 1. For any
                        // other last escape, the compare result is returned here and the UI is not
                        // refreshed.
                        if (1 != _nEscapeId)
                        {
                            return gpResult;
                        }

                        // A remove request appends the pages, so duplicates can build up. Example:
                        // _UpdatedPages {2,3} with _RemovedPages {2} gives {2,2,3}.
                        if (false == _IsIncludeOperation)
                        {
                            _RemovedPages.AddRange(_UpdatedPages);
                        }
                        else
                        {
                            // An include request removes one occurrence of each page. Example:
                            // {2,2,3} minus {2,3} leaves {2}.
                            for (int i = 0; i < _UpdatedPages.Count; i++)
                                _RemovedPages.Remove(_UpdatedPages[i]);
                        }
                    }

                    // The selection is fetched again whether or not the compare matched, and it
                    // replaces the parameter.
                    if (GPResult.FAILED(
                        gpResult = _igpFilterCommunicator.GetSelectedPages(out selectedPagesList)))
                    {
                        return gpResult;
                    }
                }

                // bDecodeSuccess becomes the bReqService argument of UpdateFilterControlState:
                // true enables the controls, false disables them.
                bool bDissableButton = false;
                bool bDecodeSuccess = true;

                // The controls are disabled when the job is not in colour (grey pages change
                // nothing there) or nothing is selected. The disable is posted to the UI
                // dispatcher like the other control updates.
                if (EColorModeState.eColorModeState_GPColor != _eTPColorModeState || null == selectedPagesList || 0 >= selectedPagesList.Count)
                {
                    // _filterServiceType is sent unchanged, so the disabled icons match the
                    // direction last shown.
                    bDecodeSuccess = false;
                    // The passed list may be null here. Only the enable branch of
                    // UpdateFilterControlState reads it.
                    _igpFilterCommunicator.UIDispatcher.BeginInvoke(
                        new UpdateUIDel(UpdateFilterControlState),
                                _filterServiceType, selectedPagesList, bDecodeSuccess);

                    gpResult.ErrorCode = GPResult.S_OK;
                    return gpResult;
                }
                else
                {
                    // The direction defaults to removing colour. It switches to including colour
                    // if any selected page is in _BlackandWhitePages.
                    _filterServiceType = FilterServiceType.ObjectRemovingService;

                    // Example: selection {1,4}, _BlackandWhitePages {4}, _RemovedPages {1}. This
                    // gives ObjectIncludingService with bDecodeSuccess false, so the colour icon
                    // is shown disabled.
                    for (int i = 0; i < selectedPagesList.Count; i++)
                    {
                        uint unPageNumber = selectedPagesList[i];

                        // After the first removed page is found, later pages skip the removed-page
                        // check but are still checked for grayscale.
                        if (false == bDissableButton)
                        {
                            if (true == _RemovedPages.Contains(unPageNumber))
                            {
                                bDissableButton = true;
                                bDecodeSuccess = false;
                            }
                        }

                        // This read of _BlackandWhitePages is not done under _LockObject, while
                        // the worker threads change it under that lock.
                        if (true == _BlackandWhitePages.Contains(unPageNumber))
                        {
                            _filterServiceType = FilterServiceType.ObjectIncludingService;
                        }
                    }
                }

                // BeginInvoke queues the update and returns at once, so the controls may change
                // after this method has returned.
                _igpFilterCommunicator.UIDispatcher.BeginInvoke(
                        new UpdateUIDel(UpdateFilterControlState),
                            _filterServiceType, selectedPagesList, bDecodeSuccess);

                // Clearing the escape id means a later print-preview update does not apply the
                // same escape-1 pages a second time.
                _nEscapeId = 0;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "UpdatePagesUI(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Updates the Filter UI based on the enabled actionable content on the selected pages.
        /// </summary>
        /// <param name="gpSelectedElements">selected elements</param>
        /// <returns>GPResult object</returns>
        public GPResult UpdateElementsUI(GPPageSelectedElements gpSelectedElements)
        {
            GPResult gpResult = new GPResult();
            // Always returns E_NOTIMPL; element selection does not affect this filter.
            gpResult.ErrorCode = GPResult.E_NOTIMPL;

            return gpResult;
        }

        /// <summary>
        /// Handles the escape requests sent to the filter
        /// </summary>
        /// <param name="nEscapeID">Escape ID</param>
        /// <param name="objParameters">Escape Parameters</param>
        /// <returns>GPResult</returns>
        public GPResult Escape(int nEscapeID, object[] objParameters)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // The id is saved before dispatching so that UpdatePagesUI can tell whether the
                // last escape was 1.
                _nEscapeId = nEscapeID;
                switch (nEscapeID)
                {
                    // Escape 1 expects objParameters[0] as bool (include or remove) and
                    // objParameters[1] as List<uint> (the pages). A wrong type or a short array
                    // throws, and the throw is reported as E_EXCEPTION.
                    case 1:
                        // The list reference is stored as passed, not copied. The next
                        // print-preview UpdatePagesUI compares it against the selection.
                        _UpdatedPages = (List<uint>)objParameters[1];
                        _IsIncludeOperation = (bool)objParameters[0];
                        gpResult.ErrorCode = GPResult.S_OK;
                        break;
                    case 29:
                        // Escape 29 stores the colour mode. UpdatePagesUI enables the controls
                        // only when this is eColorModeState_GPColor.
                        _eTPColorModeState = (EColorModeState)objParameters[0];

                        List<uint> selectedPagesList = null;

                        // The refresh uses the selected-pages location, so UpdatePagesUI skips its
                        // print-preview branch.
                        if (!GPResult.FAILED(
                                gpResult = _igpFilterCommunicator.GetSelectedPages(out selectedPagesList)))
                        {
                            // A null selection means no UI refresh.
                            if (null == selectedPagesList)
                            {
                                gpResult.ErrorCode = GPResult.S_FALSE;
                            }
                            else
                            {
                                // The result of this refresh is later overwritten with S_OK.
                                gpResult = UpdatePagesUI(selectedPagesList, EGPUpdateLocation.EGP_UPDATE_SELECTED_PAGES);
                            }
                        }
                        break;
                    case 4:
                        // Escape 4 disables the controls. It calls directly when already on the
                        // button's thread; otherwise it runs synchronously on the UI dispatcher,
                        // because WPF controls can only be changed on their own thread.
                        if (_btnActionableControlBlackandWhite.CheckAccess())
                        {
                            if (!GPResult.FAILED(gpResult = DisableGrayScaleActionableControlButton()))
                                break;
                        }
                        else
                        {
                            // The dispatched call's GPResult is discarded.
                            _igpFilterCommunicator.UIDispatcher.Invoke(new DisableUIButton(DisableGrayScaleActionableControlButton));
                        }
                        break;
                    default:
                        // We do not support any other escape
                        gpResult.ErrorCode = GPResult.S_FALSE;
                        // Unknown ids change no state apart from _nEscapeId.
                        break;
                }

                // This assignment runs for every case that did not throw, so the caller always
                // sees S_OK, while any ErrorMessage set earlier stays in place.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Escape(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Disables both controls and shows the disabled icon for the current direction. It must
        /// run on the UI thread.
        /// </summary>
        private GPResult DisableGrayScaleActionableControlButton()
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Both controls are disabled before the icons change, so an exception in the
                // switch still leaves them disabled.
                _btnActionableControlBlackandWhite.IsEnabled = false;
                _miPageFilter.IsEnabled = false;
              
                // Only the menu header text changes here. The button's tooltip and Uid keep their
                // last values.
                switch (_filterServiceType)
                {
                    case FilterServiceType.ObjectIncludingService:
                            _btnActionableControlBlackandWhite.Background = _brushColorPageDisabled;
                           // add "_miPageFilter.Tag" to show diabled brush icon
                            _miPageFilter.Tag = _brushDisabledColorIncludeForCM;
                            _miPageFilter.Header = Properties.Resources.IDS_BLACKANDWHITEFILTER_COLORTOOLTIP_TEXT;
                        break;
                    case FilterServiceType.ObjectRemovingService:
                            _btnActionableControlBlackandWhite.Background = _brushBlackandWhitePageDisabled;
                            // add "_miPageFilter.Tag" to show diabled brush icon
                            _miPageFilter.Tag = _brushDisabledColorRemoveForCM;
                            _miPageFilter.Header = Properties.Resources.IDS_BLACKANDWHITEFILTER_BLKANDWHITETOOLTIP_TEXT;
                        break;
                }
                
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "DisableGrayScaleActionableControlButton(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Dispose Events
        /// </summary>
        /// <param name="disposing">true or false</param>
        protected virtual void Dispose(bool disposing)
        {
            // Closes the three ManualResetEvents. The worker and cache threads are not stopped,
            // and the other fields stay as they are.
            if (disposing)
            {
                // If a thread later calls WaitOne, Set or Reset on a closed event, that call
                // throws ObjectDisposedException inside the thread's try block.
                this._lockRemove.Close();
                this._lockInclude.Close();
                this._QueueRWLock.Close();
            }
        }


        /// <summary>
        /// Implements Dispose method
        /// </summary>
        public void Dispose()
        {
            // The finalizer is suppressed even though this class declares no finalizer.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Has the same signature as DisableGrayScaleActionableControlButton, which lets Escape 4
        /// pass it to Dispatcher.Invoke.
        /// </summary>
        private delegate GPResult DisableUIButton();
        #endregion IGPEscape Members


        /// <summary>
        /// Click handler for the "back to colour" direction. It is attached only by
        /// UpdateFilterControlState when the direction is ObjectIncludingService.
        /// </summary>
        private void OnbuttonColorPage_Click(object sender, RoutedEventArgs args)
        {
            GPResult gpResult = new GPResult();

            try
            {
                List<uint> selectedPages = null;

                if (!(GPResult.FAILED(
                            gpResult = _igpFilterCommunicator.GetSelectedPages(out selectedPages))))
                {
                    // A null selection ends the handler. The local result is not reported
                    // anywhere.
                    if (null == selectedPages)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Invalid Selected Pages";
                        return;
                    }
                    // The button stays disabled until the colour worker posts
                    // UpdateFilterControlState with bReqService true.
                    _btnActionableControlBlackandWhite.IsEnabled = false;
                    // The colour worker starts on the first click and then loops. Later clicks
                    // only enqueue their selection.
                    if (null == _threadColor)
                    {
                        _threadColor =
                            new Thread(new ThreadStart(ConvertPageToColorPageOnThread));
                        
                        _threadColor.IsBackground = true;
                        // The thread is set to STA before Start, as the apartment cannot be
                        // changed afterwards.
                        _threadColor.SetApartmentState(ApartmentState.STA);
                        _threadColor.Start();
                    }

                    // Enqueuing into an empty queue sets _lockInclude, which wakes the colour
                    // worker.
                    SyncIncludeRequest(EActionType.eColorPage_AddRequest, ref selectedPages);

                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OnbuttonRemovePage_Click(...) :- " + ex.ToString();
            }
        }

        // Event handler for generating new thread to Include or Remove grayscale object when user selects and clicks "remove" button
        // in the UI
        private void OnbuttonBlackandWhitePage_Click(object sender, RoutedEventArgs args)
        {
            // Click handler for the grayscale direction. PopulateUIElements attaches it to the
            // button, and UpdateFilterControlState re-attaches it for ObjectRemovingService.
            GPResult gpResult = new GPResult();

            try
            {
                List<uint> selectedPages = null;

                //Get the selected Pages
                if (!(GPResult.FAILED(
                            gpResult = _igpFilterCommunicator.GetSelectedPages(out selectedPages))))
                {
                    if (null == selectedPages)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Invalid Selected Pages";
                        return;
                    }
                    // Disabling the button right away blocks repeat clicks until the worker posts
                    // the new state.
                    _btnActionableControlBlackandWhite.IsEnabled = false;

                    // Create a new thread to impose Remove Grayscale filter
                    if (null == _threadBlackandWhite)
                    {
                        // Created only once. The background flag keeps this looping thread from
                        // blocking process exit.
                        _threadBlackandWhite =
                            new Thread(new ThreadStart(ConvertPageToBlackandWhitePageOnThread));
                       
                        _threadBlackandWhite.IsBackground = true;
                        _threadBlackandWhite.SetApartmentState(ApartmentState.STA);
                        _threadBlackandWhite.Start();
                    }

                    // The selection list object itself is queued, and the worker later reads it
                    // from its own thread.
                    SyncRemoveRequest(EActionType.eBlackandWhitePage_AddRequest, ref selectedPages);

                    gpResult.ErrorCode = GPResult.S_OK;
                }

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "OnbuttonBlackandWhitePage_Click(...) :- " + ex.ToString();
            }
        }

        /// <summary>
        /// Worker loop for the grayscale direction. Each pass takes one queued selection, converts
        /// its colour pages, updates and commits the document, and flips the offered direction.
        /// </summary>
        private void ConvertPageToBlackandWhitePageOnThread()
        {
            GPResult gpResult = new GPResult();

            try
            {
                // The loop goes on while the last CommitChanges succeeds. That assignment replaces
                // any failure left by the page loop, so only a failed commit ends the thread.
                do
                {
                    // The event is manual-reset, so it stays signalled while requests remain. The
                    // thread runs one pass per queued selection without blocking in between.
                    _lockRemove.WaitOne();

                    List<uint> selectedPages = null;

                    // Dequeues under _LockObject and resets _lockRemove when this was the last
                    // request.
                    SyncRemoveRequest(EActionType.eBlackandWhitePage_RemoveRequest, ref selectedPages);

                    List<uint> updatedPagesList = new List<uint>();

                    // Only pages currently in _ColorPages are converted. Pages already grayscale,
                    // or not yet seen by the cache thread, are skipped.
                    for (int i = 0; i < selectedPages.Count; i++)
                    {
                        uint unPageNumber = selectedPages[i];
                        bool bIsColorPage = false;

                        // The check and the later list move are two separate locked blocks.
                        lock (_LockObject)
                        {
                            bIsColorPage = _ColorPages.Contains(unPageNumber);
                        }

                        if (true == bIsColorPage)
                        {
                            updatedPagesList.Add(unPageNumber);

                            // Retrieve the page of interest
                            IGPFixedPage gpFixedPage = null;
                            uint unPageIndex = 0;

                            // GetPage is called with the page number; the out page index is not
                            // used.
                            if (GPResult.FAILED(gpResult =
                                _igpFilterCommunicator.XPSDocument.GetPage(unPageNumber, out gpFixedPage, out unPageIndex)))
                            {
                                // These breaks leave only the page loop. The rest of the pass
                                // still flips the direction, posts the UI update and commits.
                                break;
                            }

                            // Convert the Page to a Blackand White page
                            if (GPResult.FAILED(gpResult =
                                    ConvertPageToBlackandWhitePage(gpFixedPage)))
                            {
                                break;
                            }

                            // The page is written back and moved between lists only when the
                            // conversion result is not exactly S_FALSE.
                            if (GPResult.S_FALSE != gpResult.ErrorCode)
                            {
                                // Update the Page in the package
                                if (GPResult.FAILED(gpResult =
                                        _igpFilterCommunicator.XPSDocument.UpdatePage(unPageNumber, gpFixedPage)))
                                {
                                    break;
                                }
                                // The move from colour to grayscale happens under _LockObject, the
                                // same lock the cache thread and UpdatePagesUI's list readers rely
                                // on.
                                lock (_LockObject)
                                {
                                    _BlackandWhitePages.Add(unPageNumber);
                                    _ColorPages.Remove(unPageNumber);
                                }
                            }
                        }
                    }

                    // The direction flips whether or not any page changed. Example:
                    // ObjectRemovingService becomes ObjectIncludingService, so the button next
                    // offers colour.
                    if (FilterServiceType.ObjectIncludingService == _filterServiceType)
                    {
                        _filterServiceType = FilterServiceType.ObjectRemovingService;
                    }
                    else
                    {
                        _filterServiceType = FilterServiceType.ObjectIncludingService;
                    }

                    // Re-enables the controls with the new direction. It passes the dequeued
                    // selection, not updatedPagesList.
                    _igpFilterCommunicator.UIDispatcher.BeginInvoke(
                                        new UpdateUIDel(UpdateFilterControlState),
                                            _filterServiceType, selectedPages, true);

                    // Commit the changes
                    gpResult = _igpFilterCommunicator.XPSDocument.CommitChanges();

                }
                while (!GPResult.FAILED(gpResult));
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ChangeToBlkandWhitePageOnThread(...) :- " + ex.ToString();
            }
        }

        /// <summary>
        /// Mirror of the grayscale worker. It converts pages from _BlackandWhitePages back to
        /// original appearance, moves them to _ColorPages, flips the direction and commits.
        /// </summary>
        private void ConvertPageToColorPageOnThread()
        {
            GPResult gpResult = new GPResult();

            try
            {
                // As in the grayscale worker, the loop ends only when CommitChanges fails.
                do
                {
                    _lockInclude.WaitOne();

                    List<uint> selectedPages = null;

                    // Dequeues under _LockIncludeObject and resets _lockInclude when the colour
                    // queue empties.
                    SyncIncludeRequest(EActionType.eColorPage_RemoveRequest, ref selectedPages);

                    List<uint> updatedPageList = new List<uint>();

                    for (int i = 0; i < selectedPages.Count; i++)
                    {
                        uint unPageNumber = selectedPages[i];
                        bool bIsBlackandWhite = false;
                        lock (_LockObject)
                        {
                            bIsBlackandWhite = _BlackandWhitePages.Contains(unPageNumber);
                        }

                        // Pages not in _BlackandWhitePages are skipped.
                        if (true == bIsBlackandWhite)
                        {
                            updatedPageList.Add(unPageNumber);
                            // Retrieve the page of interest
                            IGPFixedPage gpFixedPage = null;
                            uint unPageIndex = 0;

                            if (GPResult.FAILED(gpResult =
                                _igpFilterCommunicator.XPSDocument.GetPage(unPageNumber, out gpFixedPage, out unPageIndex)))
                            {
                                break;
                            }

                            // Convert the Page to a Color page
                            if (GPResult.FAILED(gpResult =
                                    ConvertPageToColorPage(gpFixedPage)))
                            {
                                break;
                            }

                            // As in the grayscale worker, an exact S_FALSE skips both the page
                            // update and the list move.
                            if (GPResult.S_FALSE != gpResult.ErrorCode)
                            {
                                // Update the Page in the package
                                if (GPResult.FAILED(gpResult =
                                        _igpFilterCommunicator.XPSDocument.UpdatePage(unPageNumber, gpFixedPage)))
                                {
                                    break;
                                }

                                lock (_LockObject)
                                {
                                    _ColorPages.Add(unPageNumber);
                                    _BlackandWhitePages.Remove(unPageNumber);
                                }
                            }
                        }
                    }

                    // The same unconditional direction flip is done here, so the two workers share
                    // and toggle one _filterServiceType.
                    if (FilterServiceType.ObjectIncludingService == _filterServiceType)
                    {
                        _filterServiceType = FilterServiceType.ObjectRemovingService;

                    }
                    else
                    {
                        _filterServiceType = FilterServiceType.ObjectIncludingService;

                    }

                    // The dequeued selection is passed on, so UpdateFilterControlState can read
                    // its Count when enabling.
                    _igpFilterCommunicator.UIDispatcher.BeginInvoke(
                                                        new UpdateUIDel(UpdateFilterControlState),
                                                            _filterServiceType, selectedPages, true);

                    // Commit the changes
                    gpResult = _igpFilterCommunicator.XPSDocument.CommitChanges();

                }
                while (!GPResult.FAILED(gpResult));
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ChangeToColorPageOnThread(...) :- " + ex.ToString();
            }
        }


        // Kinds of requests placed on the page conversion queues
        private enum EActionType
        {
            /// <summary>
            /// Add requests come from the click handlers and Remove requests come from the worker
            /// threads. The black-and-white pair goes through SyncRemoveRequest, the colour pair
            /// through SyncIncludeRequest.
            /// </summary>
            eBlackandWhitePage_RemoveRequest,
            eBlackandWhitePage_AddRequest,
            eColorPage_RemoveRequest,
            eColorPage_AddRequest
        };

        /// <summary>
        /// Set by ShutdownFilter and read only by StartOperation's loop.
        /// </summary>
        bool _bShutdownFilter = false;
        /// <summary>
        /// The reader and writer come from InititalizeFilter. The writer receives every part that
        /// StartOperation forwards.
        /// </summary>
        IGPQueueReader _igpQueueReader = null;
        IGPQueueWriter _igpQueueWriter = null;
        /// <summary>
        /// The communicator supplies the selection, the XPS document, and the UI dispatcher used
        /// for every control update.
        /// </summary>
        IGPPipelineCommunicator _igpFilterCommunicator = null;

        /// <summary>
        /// Starts as black-and-white, so UpdatePagesUI keeps the controls disabled until escape 29
        /// supplies eColorModeState_GPColor.
        /// </summary>
        EColorModeState _eTPColorModeState = EColorModeState.eColorModeState_GPBlackAndWhite;

        /// <summary>
        /// The direction the button currently offers. UpdatePagesUI sets it, and each worker pass
        /// flips it.
        /// </summary>
        FilterServiceType _filterServiceType = FilterServiceType.ObjectRemovingService; // default service type         
        
        // Queues holding the pending page requests
        Queue<List<uint>> _ColorPagesQueue = new Queue<List<uint>>();
        /// <summary>
        /// Each queue entry is one whole selection list from a click.
        /// </summary>
        Queue<List<uint>> _BlackandWhitePagesQueue = new Queue<List<uint>>();
        
        /// <summary>
        /// Guards the colour and grayscale page lists, the grayscale request queue and the pipeline
        /// request queue.
        /// </summary>
        object _LockObject = new object();
        /// <summary>
        /// Guards only the colour request queue.
        /// </summary>
        object _LockIncludeObject = new object();
        /// <summary>
        /// Signalled while the grayscale request queue holds entries.
        /// </summary>
        ManualResetEvent _lockRemove = new ManualResetEvent(false);
        /// <summary>
        /// Signalled while the colour request queue holds entries.
        /// </summary>
        ManualResetEvent _lockInclude = new ManualResetEvent(false);

        // Keep track of the pages on which the grayscale objects were removed by clicking on "Remove" button in the UI
        List<uint> _RemovedPages = new List<uint>();

        // Keeps track of the pages being referred to when the operation was last performed
        List<uint> _UpdatedPages = new List<uint>();

        // Keeps track of pages having color objects
        List<uint> _ColorPages = new List<uint>();

        // Keeps track of pages having grayscale objects
        List<uint> _BlackandWhitePages = new List<uint>();

        /// <summary>
        /// The cache thread is started by ProcessFP for the first page that is forwarded
        /// successfully.
        /// </summary>
        Thread _threadCreateCache = null;

        // "Remove Grayscale Objects" actionable control on the navigation toolbar of the printer driver UI
        Button _btnActionableControlBlackandWhite = null;

        // Icon images in color to inform the user about implementing grayscale and color objects respectively
        ImageBrush _brushColorIncludeForCM = null;
        /// <summary>
        /// Context-menu brush for the remove direction; it is also the menu's starting Tag.
        /// </summary>
        ImageBrush _brushColorRemoveForCM = null;

        // Disabled icon images for the actionable controls
        ImageBrush _brushDisabledColorIncludeForCM = null;
        /// <summary>
        /// Disabled context-menu brushes, chosen by the current direction whenever the controls are
        /// disabled.
        /// </summary>
        ImageBrush _brushDisabledColorRemoveForCM = null;

        /// <summary>
        /// Normal and disabled faces for the action button, in the colour and grayscale directions.
        /// </summary>
        ImageBrush _brushColorPageAction = null;
        ImageBrush _brushBlackandWhitePageAction = null;
        ImageBrush _brushBlackandWhitePageDisabled = null;
        ImageBrush _brushColorPageDisabled = null;

        // "Remove Grayscale Objects" actionable control in the "Actions" column under the task menu item  in the printer driver UI
        MenuItem _miPageFilter = null;

        /// <summary>
        /// The worker threads are created on the first click of each kind and never replaced.
        /// </summary>
        Thread _threadBlackandWhite = null;
        /// <summary>
        /// Stays null until the first click on the colour direction.
        /// </summary>
        Thread _threadColor = null;
        // Tracks of the last page seen by the filter
        uint _unInitialPageIndex = 0;

        // Clients calls Complete when no more pages are expected. So, we munch up queued request and exit the thread. Some thing like sentinel
        bool _bRequestQueueComplete = false;
        /// <summary>
        /// _bRequestQueueComplete records that completion was asked for; _bQueueCompleted is set
        /// once the pipeline queue has also drained, and it tells the cache thread to exit.
        /// </summary>
        bool _bQueueCompleted = false;

        //Queue for collecting request from different threads and temporarily holding them until we process

        Queue<QUEUEDATA> _requestPageQueue = new Queue<QUEUEDATA>();
        /// <summary>
        /// Signalled while the pipeline queue holds pages, and left signalled once completion is
        /// reached so the cache thread can wake and exit.
        /// </summary>
        ManualResetEvent _QueueRWLock = new ManualResetEvent(false);

        // Keeps track of escape ID
        int _nEscapeId = 0;

        // Checks is include operation or remove operation
        bool _IsIncludeOperation = false;

        /// <summary>
        /// Operations on the pipeline request queue, applied by SyncPipelineRequest.
        /// </summary>
        enum ERequestType
        {
            eAdd,
            eRemove,
            eComplete,
        }

        /// <summary>
        /// Pairs a page's running number, starting at 1, with its page object for the cache thread.
        /// </summary>
        struct QUEUEDATA
        {
            /// <summary>
            /// Taken from the pre-incremented _unInitialPageIndex in ProcessFP.
            /// </summary>
            public uint unPageNumber;
            public GPFPFixedPage fp;
        }

        /// <summary>
        /// Forwards a fixed document sequence to the writer unchanged.
        /// </summary>
        GPResult ProcessFDS(IGPFixedDocumentSequence igpFDS)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // The writer's result is returned as is.
                gpResult = _igpQueueWriter.SendFDS(igpFDS);
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFDS(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Forwards a fixed document to the writer unchanged.
        /// </summary>
        GPResult ProcessFD(IGPFixedDocument igpFD)
        {
            GPResult gpResult = new GPResult();

            try
            {
                gpResult = _igpQueueWriter.SendFD(igpFD);
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFD(...) :- " + ex.ToString();
            }

            return gpResult;

        }

        /// <summary>
        /// Cache thread body. It takes each queued page and records it as grayscale or colour, and
        /// records some pages as removed, until completion is signalled.
        /// </summary>
        void CreateFilterCacheList()
        {
            GPResult gpResult = new GPResult();

            try
            {
                // The loop exits on completion, on a null page object, or through an exception.
                while (true)
                {
                    // Blocks only while the pipeline queue is empty and completion has not been
                    // requested.
                    _QueueRWLock.WaitOne();

                    // Completion is checked before dequeuing, so once the last page has been
                    // handled the next wake exits instead of dequeuing from an empty queue.
                    if (true == _bQueueCompleted)
                    {
                        gpResult.ErrorCode = GPResult.S_OK;
                        break; // we are done
                    }

                    QUEUEDATA queueData = new QUEUEDATA();
                    queueData.fp = null;
                    queueData.unPageNumber = 0;

                    // Dequeuing the last page after completion was requested sets
                    // _bQueueCompleted. That page is still handled below, and the thread exits on
                    // the next pass.
                    SyncPipelineRequest(ERequestType.eRemove, ref queueData);

                    // A page object that is null ends the thread with E_FAIL; any pages still
                    // queued are not recorded.
                    if (null == queueData.fp)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Invalid fixedPageObject.";
                        break;
                    }

                    // Uids starting with "GPRM_", matched case-insensitively, are added to
                    // _RemovedPages outside the lock.
                    if (queueData.fp.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                    {
                        _RemovedPages.Add(queueData.unPageNumber);
                    }

                    // The grayscale test is an ordinal, case-sensitive search for "GRP-" anywhere
                    // in the Uid.
                    bool bIsMonochromePage = false;

                    // Every page goes into exactly one of the two lists; a Uid without "GRP-"
                    // counts as colour.
                    if (queueData.fp.Uid.Contains("GRP-"))
                    {
                        bIsMonochromePage = true;
                    }
                    // Taken so the worker threads never see the lists while they change.
                    lock (_LockObject)
                    {
                        if (true == bIsMonochromePage)
                        {
                            // Add this page to the Blackand White page list
                            _BlackandWhitePages.Add(queueData.unPageNumber);
                        }
                        else
                        {
                            // Add this page to the color page list
                            _ColorPages.Add(queueData.unPageNumber);
                        }
                    }

                    // The result is only kept locally and is never reported.
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "CreateFilterCacheList(...) :- " + ex.ToString();
            }
        }

        /// <summary>
        /// All pipeline queue operations run under _LockObject, which keeps the queue count and
        /// _QueueRWLock consistent with each other.
        /// </summary>
        void SyncPipelineRequest(ERequestType eRequest, ref QUEUEDATA inoutQueueData)
        {
            lock (_LockObject)
            {
                switch (eRequest)
                {
                    // The event is set only when the queue goes from empty to one entry; later
                    // adds find it already set.
                    case ERequestType.eAdd:
                        _requestPageQueue.Enqueue(inoutQueueData);

                        // Setting it more often would not change anything, since a manual-reset
                        // event stays set until Reset.
                        if (1 == _requestPageQueue.Count)
                            _QueueRWLock.Set();


                        break;
                    case ERequestType.eRemove:
                        // Dequeue throws on an empty queue. The cache thread calls it only after
                        // waking, and the completion check runs before it.
                        inoutQueueData = _requestPageQueue.Dequeue();

                        // When the queue drains, the event is reset unless completion was already
                        // requested. In that case completion is marked and the event stays set, so
                        // the thread wakes and exits. Example: pages 1 and 2 queued, then
                        // eComplete: removing page 2 sets _bQueueCompleted.
                        if (0 == _requestPageQueue.Count)
                        {
                            if (false == _bRequestQueueComplete)
                            {
                                _QueueRWLock.Reset();
                            }
                            else
                            {
                                _bQueueCompleted = true;
                            }
                        }

                        break;
                    // If the queue is already empty, completion is marked at once and the event
                    // set to wake the waiting thread. Otherwise the last eRemove marks it.
                    case ERequestType.eComplete:
                        _bRequestQueueComplete = true;
                        if (0 == _requestPageQueue.Count)
                        {
                            _bQueueCompleted = true;
                            _QueueRWLock.Set();
                        }
                        break;
                }
            }
        }

        /// <summary>
        /// Forwards a fixed page downstream and, if that succeeds, queues it with its running
        /// number for the cache thread.
        /// </summary>
        GPResult ProcessFP(IGPFixedPage igpFP)
        {
            GPResult gpResult = new GPResult();

            try
            {
                GPFPFixedPage fixedPage;
                // The page must also implement IGPFixedPageExt to expose the object whose Uid the
                // cache thread reads.
                IGPFixedPageExt igpFPExt = igpFP as IGPFixedPageExt;

                if (null == igpFPExt)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "GPBlackAndWhiteFilter: ProcessFP :- igpFP is not of type IGPFPExt";
                    return gpResult;
                }

                // If fetching the page object fails, the page is neither forwarded nor queued.
                if (GPResult.FAILED(gpResult = igpFPExt.GetGPFPFixedPage(out fixedPage)))
                {
                    return gpResult;
                }

                // Create the Queue Data Object used in the Queue
                QUEUEDATA qData;

                qData.fp = fixedPage;
                // Pre-increment numbers the first page 1. The counter advances even when SendFP
                // then fails, so numbers can skip.
                qData.unPageNumber = ++_unInitialPageIndex;

                // The page is sent downstream before it is queued, so a send failure stops
                // StartOperation's loop without caching that page.
                if (!GPResult.FAILED(gpResult =
                                _igpQueueWriter.SendFP(igpFP)))
                {
                    // Only StartOperation's thread calls this, so the null check and start run
                    // once in practice.
                    if (null == _threadCreateCache)
                    {
                        _threadCreateCache =
                            new Thread(new ThreadStart(CreateFilterCacheList));
                        _threadCreateCache.SetApartmentState(ApartmentState.STA);
                        _threadCreateCache.IsBackground = true;
                        _threadCreateCache.Start();
                    }

                    // Queuing wakes the cache thread when the queue was empty.
                    SyncPipelineRequest(ERequestType.eAdd, ref qData);

                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFP(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Signals the cache thread that no more pages will come, but only when the filter loop
        /// ended successfully.
        /// </summary>
        private GPResult FilterFinished(GPResult gpFilterResult)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // After a failed loop the cache thread is never told to finish and stays in
                // WaitOne once the queue drains.
                if (GPResult.SUCCEEDED(gpFilterResult))
                {
                    QUEUEDATA queueData = new QUEUEDATA();
                    queueData.fp = null;
                    queueData.unPageNumber = 0;

                    // For eComplete the queue data is ignored; the blank struct only satisfies the
                    // ref parameter.
                    SyncPipelineRequest(ERequestType.eComplete, ref queueData);
                }

                // Always returns S_OK unless the signal itself throws.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "FilterFinished(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        // This method changes the grayscale content of the XpsPage received, to black and white.
        private static GPResult ConvertPageToBlackandWhitePage(IGPFixedPage igpFP)
        {
            // Marks a page as grayscale by rewriting its Uid's appearance field and storing the
            // page object back. No drawing content is touched.
            GPResult gpResult = new GPResult();

            try
            {
                // This S_FALSE is replaced by GetGPFPFixedPage's result and then by
                // DecodePageUid's. When the decoded appearance is already grayscale, the caller
                // receives the decode result.
                gpResult.ErrorCode = GPResult.S_FALSE;

                GPFPFixedPage fixedPage;
                // Pages that do not expose IGPFixedPageExt come back as E_FAIL, and the worker's
                // page loop then stops.
                IGPFixedPageExt igpFPExt = igpFP as IGPFixedPageExt;

                if (null == igpFPExt)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "GPBlackAndWhiteFilter: \r\n                        ConvertPageToBlackandWhitePage :- \r\n                        igfp is not of type IGPFPExt";

                    return gpResult;
                }

                if (GPResult.FAILED(gpResult =
                    igpFPExt.GetGPFPFixedPage(out fixedPage)))
                {
                    return gpResult;
                }

                GPPageUIDStruct gpPageUIDStruct;

                // The decoder turns the page Uid into a struct whose PageAppearance field drives
                // the rest of this method.
                if (!GPResult.FAILED(gpResult =
                    GPPageDecoderEncoder.DecodePageUid(fixedPage.Uid, out gpPageUIDStruct)))
                {
                    // Only a page that is not already grayscale is re-encoded.
                    if (EPageAppearance.eGPGrayScale != gpPageUIDStruct.PageAppearance)
                    {
                        gpPageUIDStruct.PageAppearance = EPageAppearance.eGPGrayScale;

                        string strUid;
                        // A failed encode returns that failure, and the page object is left
                        // unchanged.
                        if (!GPResult.FAILED(gpResult =
                            GPPageDecoderEncoder.EncodePageUid(gpPageUIDStruct, out strUid)))
                        {
                            // The new Uid is written to the local page object first, then pushed
                            // to the page interface. The caller then writes the page into the
                            // document with UpdatePage.
                            fixedPage.Uid = strUid;

                            // S_OK is set only when SetGPFPFixedPage succeeds; otherwise its
                            // failure is returned.
                            if (!GPResult.FAILED(gpResult =
                                igpFPExt.SetGPFPFixedPage(fixedPage)))
                            {
                                gpResult.ErrorCode = GPResult.S_OK;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPBlackAndWhiteFilter_ConvertPageToBlackandWhitePage(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        // This method changes the Blackand White content of the XpsPage received, to Color.
        private static GPResult ConvertPageToColorPage(IGPFixedPage igpFP)
        {
            // Mirror of the grayscale conversion. It sets PageAppearance to eGPOriginal.
            GPResult gpResult = new GPResult();

            try
            {
                // As in the grayscale conversion, the later calls replace this S_FALSE; a page
                // already marked original returns the decode result.
                gpResult.ErrorCode = GPResult.S_FALSE;

                GPFPFixedPage fixedPage;
                IGPFixedPageExt igpFPExt = igpFP as IGPFixedPageExt;

                if (null == igpFPExt)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "GPFPRemovePage: ConvertPageToColorPage :- igpFP is not of type IGPFPExt";
                    return gpResult;
                }

                if (GPResult.FAILED(gpResult =
                    igpFPExt.GetGPFPFixedPage(out fixedPage)))
                {
                    return gpResult;
                }

                GPPageUIDStruct gpPageUIDStruct;

                if (!GPResult.FAILED(gpResult =
                    GPPageDecoderEncoder.DecodePageUid(fixedPage.Uid, out gpPageUIDStruct)))
                {
                    // Only a page not already marked original is changed.
                    if (EPageAppearance.eGPOriginal != gpPageUIDStruct.PageAppearance)
                    {
                        gpPageUIDStruct.PageAppearance = EPageAppearance.eGPOriginal;

                        string strUid;
                        if (!GPResult.FAILED(gpResult =
                            GPPageDecoderEncoder.EncodePageUid(gpPageUIDStruct, out strUid)))
                        {
                            // The caller commits this change through UpdatePage and CommitChanges.
                            fixedPage.Uid = strUid;

                            if (!GPResult.FAILED(gpResult =
                                igpFPExt.SetGPFPFixedPage(fixedPage)))
                            {
                                gpResult.ErrorCode = GPResult.S_OK;
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPRemovePageFilter_ConvertPageToColorPage(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Producer/consumer access to the colour request queue. Add enqueues a click's selection;
        /// Remove dequeues one into the ref argument.
        /// </summary>
        private void SyncIncludeRequest(EActionType eAction, ref List<uint> inoutSelectedPages)
        {
            // Holding the lock around both the queue change and the event change keeps
            // _lockInclude set exactly while the queue is non-empty.
            lock (_LockIncludeObject)
            {
                switch (eAction)
                {
                    case EActionType.eColorPage_AddRequest:
                        _ColorPagesQueue.Enqueue(inoutSelectedPages);

                        // Only the empty-to-one transition sets the event; the colour worker
                        // drains the rest without waiting.
                        if (1 == _ColorPagesQueue.Count)
                            _lockInclude.Set();

                        break;

                    case EActionType.eColorPage_RemoveRequest:
                        // Only the colour worker calls this, after _lockInclude has woken it, so
                        // the queue is non-empty here.
                        inoutSelectedPages = _ColorPagesQueue.Dequeue();

                        if (0 == _ColorPagesQueue.Count)
                        {
                            _lockInclude.Reset();
                        }

                        break;

                }
            }
        }

        /// <summary>
        /// Same pattern as SyncIncludeRequest, for the grayscale queue and _lockRemove.
        /// </summary>
        private void SyncRemoveRequest(EActionType eAction, ref List<uint> inoutSelectedPages)
        {
                // This queue shares _LockObject with the page lists and the pipeline queue, not a
                // lock of its own.
                lock (_LockObject)
                {
                    switch (eAction)
                    {
                        case EActionType.eBlackandWhitePage_AddRequest:
                            _BlackandWhitePagesQueue.Enqueue(inoutSelectedPages);

                            // Setting the event on the first entry wakes the grayscale worker.
                            if (1 == _BlackandWhitePagesQueue.Count)
                                _lockRemove.Set();

                            break;

                        case EActionType.eBlackandWhitePage_RemoveRequest:
                            // Resetting the event when the queue empties puts the worker back into
                            // WaitOne on its next pass.
                            inoutSelectedPages = _BlackandWhitePagesQueue.Dequeue();

                            if (0 == _BlackandWhitePagesQueue.Count)
                            {
                                _lockRemove.Reset();
                            }

                            break;
                    }
                }       
             
        }

        // Enables or disables the filter UI controls 
        private GPResult UpdateFilterControlState(
            FilterServiceType serviceType,
            System.Collections.Generic.List<uint> selectedPages,
            bool bReqService)
        {
            // Applies one direction and enabled state to both controls. It must run on the UI
            // thread, which is why every caller posts it through UIDispatcher.
            GPResult gpResult = new GPResult();

            try
            {
                // The enable branch reads selectedPages.Count; the disable branch never reads the
                // list, so null is only passed with false.
                if (bReqService == true)
                {
                    //If the filter service is required, enable the actionable control                    
                    _btnActionableControlBlackandWhite.IsEnabled = true;
                    _miPageFilter.IsEnabled = true;

                    switch (serviceType)
                    {
                        case FilterServiceType.ObjectIncludingService:
                            _btnActionableControlBlackandWhite.Background = _brushColorPageAction;
                            _btnActionableControlBlackandWhite.ToolTip = Properties.Resources.IDS_BLACKANDWHITEFILTER_COLORTOOLTIP_TEXT;
                            // add "_miPageFilter.Tag" to show color include brush icon
                            _miPageFilter.Tag = _brushColorIncludeForCM;
                            // Removing both handlers and then adding one leaves exactly one Click
                            // handler attached, whatever was wired before. Removing a handler that
                            // is not attached does nothing.
                            _btnActionableControlBlackandWhite.Click -= OnbuttonBlackandWhitePage_Click;
                            _btnActionableControlBlackandWhite.Click -= OnbuttonColorPage_Click;
                            _btnActionableControlBlackandWhite.Click += OnbuttonColorPage_Click;

                            // The menu item follows the same swap, so its first enable call is
                            // what first attaches any handler to it.
                            _miPageFilter.Click -= OnbuttonBlackandWhitePage_Click;
                            _miPageFilter.Click -= OnbuttonColorPage_Click;
                            _miPageFilter.Click += OnbuttonColorPage_Click;

                            // Both branches set the same texts, so the selection size does not
                            // change what is shown.
                            if (1 < selectedPages.Count)
                            {
                                _btnActionableControlBlackandWhite.ToolTip = Properties.Resources.IDS_BLACKANDWHITEFILTER_COLORTOOLTIP_TEXT;
                                _btnActionableControlBlackandWhite.Uid = Properties.Resources.IDS_BLACKANDWHITEFILTER_COLORTOOLTIP_TEXT;
                                _miPageFilter.Header = Properties.Resources.IDS_BLACKANDWHITEFILTER_COLORTOOLTIP_TEXT;

                            }
                            else
                            {
                                _btnActionableControlBlackandWhite.ToolTip = Properties.Resources.IDS_BLACKANDWHITEFILTER_COLORTOOLTIP_TEXT;
                                _btnActionableControlBlackandWhite.Uid = Properties.Resources.IDS_BLACKANDWHITEFILTER_COLORTOOLTIP_TEXT;
                                _miPageFilter.Header = Properties.Resources.IDS_BLACKANDWHITEFILTER_COLORTOOLTIP_TEXT;
                            }
                            break;
                        case FilterServiceType.ObjectRemovingService:
                            // The remove direction restores the starting faces and routes clicks
                            // back to the grayscale handler.
                            _btnActionableControlBlackandWhite.Background = _brushBlackandWhitePageAction;
                            // add "_miPageFilter.Tag" to show color remove brush icon
                            _miPageFilter.Tag = _brushColorRemoveForCM;
                            // Same detach-then-attach sequence, ending with the grayscale handler
                            // alone.
                            _btnActionableControlBlackandWhite.Click -= OnbuttonBlackandWhitePage_Click;
                            _btnActionableControlBlackandWhite.ToolTip = Properties.Resources.IDS_BLACKANDWHITEFILTER_BLKANDWHITETOOLTIP_TEXT;
                            _btnActionableControlBlackandWhite.Click -= OnbuttonColorPage_Click;
                            _btnActionableControlBlackandWhite.Click += OnbuttonBlackandWhitePage_Click;

                            _miPageFilter.Click -= OnbuttonBlackandWhitePage_Click;
                            _miPageFilter.Click -= OnbuttonColorPage_Click;
                            _miPageFilter.Click += OnbuttonBlackandWhitePage_Click;

                            _btnActionableControlBlackandWhite.ToolTip = Properties.Resources.IDS_BLACKANDWHITEFILTER_BLKANDWHITETOOLTIP_TEXT;
                            _btnActionableControlBlackandWhite.Uid = Properties.Resources.IDS_BLACKANDWHITEFILTER_BLKANDWHITETOOLTIP_TEXT;
                            _miPageFilter.Header = Properties.Resources.IDS_BLACKANDWHITEFILTER_BLKANDWHITETOOLTIP_TEXT;
                            break;

                    }
                }
                else
                {
                    // Disabling changes only the enabled state and the brushes. Click handlers,
                    // tooltip, Uid and menu header keep their last values.
                    _btnActionableControlBlackandWhite.IsEnabled = false;
                    _miPageFilter.IsEnabled = false;
                   
                    // The disabled icon follows the direction passed in, which may differ from the
                    // field if a worker has flipped it since the call was posted.
                    switch (serviceType)
                    {
                        case FilterServiceType.ObjectIncludingService:
                            _btnActionableControlBlackandWhite.Background = _brushColorPageDisabled;
                            // add "_miPageFilter.Tag" to show diabled brush icon
                            _miPageFilter.Tag = _brushDisabledColorIncludeForCM;
                            break;
                        case FilterServiceType.ObjectRemovingService:
                            _btnActionableControlBlackandWhite.Background = _brushBlackandWhitePageDisabled;
                            // add "_miPageFilter.Tag" to show diabled brush icon
                            _miPageFilter.Tag = _brushDisabledColorRemoveForCM;
                            break;
                    }
                   
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "UpdatePagesUI(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        // This method determine if any new pages (data) selected (ctrl plus click) by the user on run time
        private static GPResult GpListCompare(List<uint> rightList, List<uint> leftList)
        {
            // Succeeds only if both lists have the same length and equal values at each index.
            // Example: {2,3} against {3,2} fails, and two empty lists match.
            GPResult gpResult = new GPResult();
            gpResult.ErrorCode = GPResult.S_OK;

            // A null list throws here. In UpdatePagesUI that becomes E_EXCEPTION.
            if (leftList.Count == rightList.Count)
            {
                for (int i = 0; i < rightList.Count; i++)
                {
                    // The first mismatch stops the scan.
                    if (leftList[i] != rightList[i])
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        break;
                    }
                }
            }
            else
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }

            return gpResult;
        }

        #endregion COMVisibleMembers

        /// <summary>
        /// Has the same signature as UpdateFilterControlState. BeginInvoke passes the service type,
        /// list and flag to it by position.
        /// </summary>
        private delegate GPResult UpdateUIDel(
            FilterServiceType serviceType,
            System.Collections.Generic.List<uint> arr,
            bool bReqService);
    }
}
