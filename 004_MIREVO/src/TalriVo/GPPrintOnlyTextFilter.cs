/*
 * Filters a stream of XPS parts so that, when the print-only-text setting is on, each page's
 * non-text path elements are faded instead of printed at full strength. StartOperation pulls fixed
 * document sequences, documents and pages from the queue reader and passes each to its Process
 * method, which forwards it to the queue writer. ProcessFDS reads the devmode from the
 * communicator's property bag and turns the filter on. Pages that arrive afterwards go through
 * RemoveNonText first. RemoveNonText walks the page and any nested canvases, and for each eligible
 * path it rewrites the element Uid to mark it removed and sets its opacity to 0.1. It then stores
 * the image and graphics counts in the page Uid.
 */
using System;
using System.Collections.Generic;

using MIREVO;
using GPUTIL;

namespace TalriVo
{
    /// <summary>
    /// InititalizeFilter must run before StartOperation, because it stores the communicator, reader
    /// and writer that every Process method uses. StartOperation then runs until the reader has no
    /// more parts, a step fails, or ShutdownFilter sets the stop flag.
    /// </summary>
    class GPPrintOnlyTextFilter : IGPPipelineFilter, IGPEscape
    {
        /// <summary>
        /// Set only by ShutdownFilter and checked at the top of each StartOperation iteration, so a
        /// part that is already being processed still finishes before the loop stops.
        /// </summary>
        bool _bShutdownFilter = false;
        /// <summary>
        /// Source of incoming XPS parts, obtained from the communicator in InititalizeFilter;
        /// StartOperation reads from it.
        /// </summary>
        IGPQueueReader _igpQueueReader;
        /// <summary>
        /// Destination for every part this filter passes on, obtained right after the reader in
        /// InititalizeFilter.
        /// </summary>
        IGPQueueWriter _igpQueueWriter;
        /// <summary>
        /// Kept after initialisation so ProcessFDS can read the devmode from its PropertyBag.
        /// </summary>
        IGPPipelineCommunicator _igpFilterCommunicator;

        /// <summary>
        /// Only ProcessFDS sets this, and only to true; nothing in the class clears it, so once a
        /// sequence turns it on it stays on for every later page this instance handles.
        /// </summary>
        bool _bIsFilterEnabled = false;

        #region Processing

        /// <summary>
        /// Handles a fixed document sequence by deciding from the devmode whether page filtering
        /// applies, then forwarding the sequence unchanged. Because the flag is set here, the
        /// sequence must arrive before its pages for the pages to be filtered.
        /// </summary>
        private GPResult ProcessFDS(IGPFixedDocumentSequence igpFDS)
        {
            GPResult gpRes = new GPResult();

            try
            {
                // The bag is cast to a string-keyed dictionary and indexed directly. A missing key
                // or a value of another type throws, the catch turns that into E_EXCEPTION, the
                // sequence is not forwarded, and StartOperation stops on the failure.
                GPDevmode gpDevmode = (GPDevmode)(((Dictionary<string, object>)_igpFilterCommunicator.PropertyBag)["GP DEVMODE PROPERTY"]);

                // Only the exact value 1 enables filtering; 0 or any other value leaves the flag
                // as it was.
                if (1 == gpDevmode.Devmode.RulesProfile.RulesDev.bPrintOnlyText)
                {
                    _bIsFilterEnabled = true;
                }

                // The sequence is forwarded whether or not filtering was enabled; its result
                // becomes the method's result.
                gpRes = _igpQueueWriter.SendFDS(igpFDS);
            }
            catch (Exception eX)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "ProcessFDS(...) :- " + eX.ToString();
            }

            return gpRes;
        }

        /// <summary>
        /// Fixed documents need no filtering, so they pass straight to the writer; an exception
        /// becomes E_EXCEPTION and stops StartOperation.
        /// </summary>
        private GPResult ProcessFD(IGPFixedDocument igpFD)
        {
            GPResult gpRes = new GPResult();

            try
            {
                gpRes = _igpQueueWriter.SendFD(igpFD);
            }
            catch (Exception eX)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "ProcessFD(...) :- " + eX.ToString();
            }
            return gpRes;
        }

        /// <summary>
        /// Handles one page, modifying it in place before forwarding when the filter is on.
        /// </summary>
        private GPResult ProcessFP(IGPFixedPage igpFP)
        {
            GPResult gpRes = new GPResult();

            try
            {
                // Short-circuit order matters here. When the filter is off, RemoveNonText never
                // runs and the page is sent untouched. When it is on, the page is sent only if
                // RemoveNonText did not fail; S_FALSE from a skipped page still counts as success.
                // On failure the page is dropped and the failing result goes back to
                // StartOperation.
                if (!_bIsFilterEnabled || !GPResult.FAILED(gpRes = RemoveNonText(igpFP)))
                {
                    gpRes = _igpQueueWriter.SendFP(igpFP);
                }
            }
            catch (Exception eX)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "ProcessFP(...) :- " + eX.ToString();
            }

            return gpRes;
        }


        private static GPResult FilterFinished(GPResult gpFilterResult)
        {
            GPResult gpRes = new GPResult();

            try
            {
                GPResult.SUCCEEDED(gpFilterResult);
                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception eX)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "FilterFinished(...) :- " + eX.ToString();
            }
            return gpRes;
        }

        /// <summary>
        /// Page-level pass that marks the non-text paths. It visits top-level elements and recurses
        /// into canvases through the canvas overload, which adds to the same two counters. It then
        /// writes the page back and records the totals in the page Uid. Elements of any type other
        /// than canvas or path are left unchanged.
        /// </summary>
        private GPResult RemoveNonText(IGPFixedPage igpFP)
        {
            GPResult gpRes = new GPResult();

            try
            {
                // Starts as S_FALSE, a non-failing "nothing done" code; it is overwritten by the
                // first call below.
                gpRes.ErrorCode = GPResult.S_FALSE;
                IGPFPIterator igpIter;
                int nRemovedGraphicsImages = 0;
                int nRemovedGraphicsNonImages = 0;

                // A page that does not implement IGPFixedPageExt gives null here, and the next
                // call then throws, which the catch reports as E_EXCEPTION.
                IGPFixedPageExt igpFPE = igpFP as IGPFixedPageExt;
                GPFPFixedPage gpFP;

                if (!GPResult.FAILED(gpRes = igpFPE.GetGPFPFixedPage(out gpFP)))
                {
                    // Pages whose Uid begins with "GPRM_" (case-insensitive) are left alone and
                    // reported as S_FALSE, so ProcessFP still forwards them unchanged.
                    if (gpFP.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                    {
                        gpRes.ErrorCode = GPResult.S_FALSE;

                    }
                    else
                    {
                        // If no iterator can be obtained, the failing result is returned and the
                        // page is not forwarded.
                        if (!GPResult.FAILED(gpRes = gpFP.GetIterartor(out igpIter)))
                        {
                            while (true)
                            {
                                GPFPElement gpFPElement;

                                // A failing result ends the walk, and it also skips the write-back
                                // below because gpRes stays failed.
                                if (GPResult.FAILED(gpRes = igpIter.GetNextElement(out gpFPElement)))
                                {
                                    break;
                                }
                                // S_FALSE from the iterator means no elements are left; it is
                                // turned into S_OK so the write-back below runs.
                                if (GPResult.S_FALSE == gpRes.ErrorCode)
                                {
                                    gpRes.ErrorCode = GPResult.S_OK;
                                    break;
                                }
                                else
                                {
                                    // Canvases are handled by the overload, which shares the
                                    // counters through ref, so nested paths add to this page's
                                    // totals. After a successful canvas, continue skips the path
                                    // check below.
                                    if (GPFPElementType.GPFPCanvas == gpFPElement.GetElementType())
                                    {
                                        if (GPResult.FAILED(gpRes = RemoveNonText(gpFPElement as GPFPCanvasElement, ref nRemovedGraphicsImages, ref nRemovedGraphicsNonImages)))
                                        {
                                            break;
                                        }
                                        else
                                        {
                                            continue;
                                        }
                                    }
                                }

                                // Only path elements can be faded; this also catches a non-canvas
                                // element that fell through the else branch above.
                                if (GPFPElementType.GPFPPath== gpFPElement.GetElementType())
                                {
                                    GPElementUidStruct gpElementUidStruct;

                                    // The decoded Uid decides eligibility; if it cannot be
                                    // decoded, the rest of the page is abandoned as a failure.
                                    if ( GPResult.FAILED(gpRes = GPElementDecoderEncoder.DecodeElementUid(gpFPElement.Uid, out gpElementUidStruct)) )
                                    {
                                        break;
                                    }
                                    
                                    // Only non GP generated elements & filtered elements
                                    if ( (EElementState.eGPRemovedElement != gpElementUidStruct.ElementState))
                                    {
                                        // Only opaque elements
                                        if (gpElementUidStruct.IsNonWhiteElement)
                                        {

                                            // For path remove the fill or stroke
                                            GPFPProperties gpFPProperties;

                                            // Properties are fetched only for eligible paths, that
                                            // is, paths not already marked removed and flagged
                                            // IsNonWhiteElement; any other path is skipped with no
                                            // change.
                                            if (GPResult.FAILED(gpRes = gpFPElement.GetProperties(out gpFPProperties)))
                                            {
                                                break;
                                            }

                                            // The properties are assumed to be path properties; if
                                            // they are not, the cast gives null and the next call
                                            // throws into the catch.
                                            GPFPPathProperties gpFPPathProperties = gpFPProperties as GPFPPathProperties;

                                            GPFPFill gpFill = null;

                                            if (GPResult.FAILED(gpRes = gpFPPathProperties.GetFill(out gpFill)))
                                            {
                                                break;
                                            }

                                            GPFPStroke gpStroke = null; 
                                        
                                            // The stroke is looked up only when there is no fill,
                                            // so a path with both a fill and a stroke is judged by
                                            // its fill brush alone.
                                            if (null == gpFill)
                                            {
                                                if (GPResult.FAILED(gpRes = gpFPPathProperties.GetStroke(out gpStroke)))
                                                {
                                                    break;
                                                }
                                            }

                                            IGPFPBrush igpFPBrush = null;

                                            if (null != gpFill)
                                            {
                                                if (GPResult.FAILED(gpRes = gpFill.GetBrush(false, out igpFPBrush)))
                                                {
                                                    break;
                                                }
                                            }
                                            else if (null != gpStroke)
                                            {
                                                if (GPResult.FAILED(gpRes = gpStroke.GetBrush(false, out igpFPBrush)))
                                                {
                                                    break;
                                                }
                                            }

                                            // Three outcomes share the same Uid rewrite and fade.
                                            // An image brush counts as an image, another brush
                                            // type counts as graphics, and no brush at all also
                                            // counts as graphics.
                                            if (null != igpFPBrush)
                                            {
                                                if (igpFPBrush is GPFPImageBrush)
                                                {
                                                    // The counter goes up before the Uid steps, so if a
                                                    // later step fails, the count already includes this
                                                    // element, although the page result is then a
                                                    // failure.
                                                    ++nRemovedGraphicsImages;

                                                    if (GPResult.FAILED(gpRes = GPElementDecoderEncoder.DecodeElementUid(gpFPElement.Uid, out gpElementUidStruct)))
                                                    {
                                                        break;
                                                    }

                                                    // Marking the element eGPRemovedElement makes the
                                                    // eligibility check skip it on any later pass, so an
                                                    // element is never faded twice.
                                                    gpElementUidStruct.ElementState = EElementState.eGPRemovedElement;
                                                    gpElementUidStruct.RequestType = EElementRequestType.eFilterCriteria;
                                                    gpElementUidStruct.ElementType = EElementType.eImage;
                                                    double dblOpacity;
                                                    if (GPResult.FAILED(gpRes = gpFPPathProperties.GetOpacity(false, out dblOpacity)))
                                                    {
                                                        break;
                                                    }

                                                    // The opacity from before the fade is saved in the
                                                    // Uid. For example, an element at 0.8 carries
                                                    // ElementOpacity 0.8 in its new Uid, while its live
                                                    // opacity becomes 0.1.
                                                    gpElementUidStruct.ElementOpacity = dblOpacity;
                                                    string sUid;
                                                    if (GPResult.FAILED(gpRes = GPElementDecoderEncoder.EncodeElementUid(gpElementUidStruct, out sUid)))
                                                    {
                                                        break;
                                                    }
                                                    gpFPElement.Uid = sUid;
                                                    // After a successful fade, continue goes straight to
                                                    // the next element; a failure breaks out and skips
                                                    // the write-back.
                                                    if (!GPResult.FAILED(gpRes = gpFPPathProperties.SetOpacity(0.1)))
                                                    {
                                                        continue;
                                                    }
                                                    else
                                                    {
                                                        break;
                                                    }
                                                }
                                                else
                                                {
                                                    // Same rewrite as the image branch, but the element
                                                    // is tagged eGraphics and counted as non-image.
                                                    ++nRemovedGraphicsNonImages;

                                                    if (GPResult.FAILED(gpRes = GPElementDecoderEncoder.DecodeElementUid(gpFPElement.Uid, out gpElementUidStruct)))
                                                    {
                                                        break;
                                                    }

                                                    gpElementUidStruct.ElementState = EElementState.eGPRemovedElement;
                                                    gpElementUidStruct.RequestType = EElementRequestType.eFilterCriteria;
                                                    gpElementUidStruct.ElementType = EElementType.eGraphics;

                                                    double dblOpacity;

                                                    if (GPResult.FAILED(gpRes = gpFPPathProperties.GetOpacity(false, out dblOpacity)))
                                                    {
                                                        break;
                                                    }

                                                    gpElementUidStruct.ElementOpacity = dblOpacity;
                                                    string sUid;
                                                    if (GPResult.FAILED(gpRes = GPElementDecoderEncoder.EncodeElementUid(gpElementUidStruct, out sUid)))
                                                    {
                                                        break;
                                                    }
                                                    gpFPElement.Uid = sUid;
                                                    if (!GPResult.FAILED(gpRes = gpFPPathProperties.SetOpacity(0.1)))
                                                    {
                                                        continue;
                                                    }
                                                    else
                                                    {
                                                        break;
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // This path has neither a fill brush nor a stroke
                                                // brush, for example no fill and no stroke. It is
                                                // still counted and faded as graphics.
                                                ++nRemovedGraphicsNonImages;

                                                if ( GPResult.FAILED(gpRes = GPElementDecoderEncoder.DecodeElementUid(gpFPElement.Uid, out gpElementUidStruct) ))
                                                {
                                                    break;
                                                }

                                                gpElementUidStruct.ElementState = EElementState.eGPRemovedElement;
                                                gpElementUidStruct.RequestType = EElementRequestType.eFilterCriteria;
                                                gpElementUidStruct.ElementType = EElementType.eGraphics;

                                                double dblOpacity;

                                                if (GPResult.FAILED(gpRes = gpFPPathProperties.GetOpacity(false, out dblOpacity)))
                                                {
                                                    break;
                                                }

                                                gpElementUidStruct.ElementOpacity = dblOpacity;

                                                string sUid;
                                                if (GPResult.FAILED(gpRes = GPElementDecoderEncoder.EncodeElementUid(gpElementUidStruct, out sUid)))
                                                {
                                                    break;
                                                }
                                                gpFPElement.Uid = sUid;

                                                // This branch has no continue, but the loop body
                                                // ends right after it, so the next element is read
                                                // in the same way.
                                                if (GPResult.FAILED(gpRes = gpFPPathProperties.SetOpacity(0.1)))
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                    }                                    
                                }
                            }

                            // The edited page is written back only if the walk ended cleanly; a
                            // failure part-way leaves earlier element edits in gpFP but never
                            // stores them.
                            if (!GPResult.FAILED(gpRes))
                            {
                                gpRes = igpFPE.SetGPFPFixedPage(gpFP);

                                if ( !GPResult.FAILED(gpRes) )
                                {    
                                    GPPageUIDStruct pageUidStruct;

                                    // If the page Uid cannot be decoded or encoded, the method
                                    // returns the failure at once, and the page is not forwarded.
                                    if (GPResult.FAILED(gpRes = GPPageDecoderEncoder.DecodePageUid(gpFP.Uid, out pageUidStruct)))
                                    {
                                        return gpRes;
                                    }

                                    // A page already marked eGPRemovedPage keeps its Uid as it is;
                                    // any other page is set to enabled and given this pass's
                                    // counts.
                                    if (EPageState.eGPRemovedPage != pageUidStruct.PageState)
                                    {
                                        pageUidStruct.PageState = EPageState.eGPEnabledPage;
                                        // Example: a canvas holding one image-brush path and one
                                        // solid-brush path, plus one top-level path with no brush,
                                        // gives RemovedImages 1 and RemovedGraphics 2.
                                        pageUidStruct.RemovedImages = nRemovedGraphicsImages;
                                        pageUidStruct.RemovedGraphics = nRemovedGraphicsNonImages;

                                        string sUid;
                                        if (GPResult.FAILED(gpRes = GPPageDecoderEncoder.EncodePageUid(pageUidStruct, out sUid)))
                                        {
                                            return gpRes;
                                        }

                                        gpFP.Uid = sUid;
                                    }
                                    // The page result is S_OK whether or not the page Uid was
                                    // rewritten.
                                    gpRes.ErrorCode = GPResult.S_OK;
                                }
                            }
                        }
                    }                    
                }
            }
            catch (Exception eX)
            {
                // Any exception, including the null-cast cases above, becomes E_EXCEPTION so
                // ProcessFP drops the page.
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GPPrintOlyTextFilter_RemoveImage(FP) :- " + eX.ToString();
            }

            return gpRes;
        }

        /// <summary>
        /// Canvas-level version of the page pass. It applies the same eligibility checks, counting
        /// and fading to the canvas's children and recurses into nested canvases. It does not write
        /// anything back; it only edits the elements and adds to the caller's counters.
        /// </summary>
        private GPResult RemoveNonText(GPFPCanvasElement pageCanvas, ref int nRemovedGraphicsImages, ref int nRemovedGraphicsNonImages)
        {
            GPResult gpRes = new GPResult();
            gpRes.ErrorCode = GPResult.S_FALSE;

            try
            {
                gpRes.ErrorCode = GPResult.S_FALSE;

                IGPFPIterator igpIter;

                // If the canvas cannot give an iterator, gpRes stays S_FALSE, which is not a
                // failure, so the caller treats the canvas as done and moves on.
                if (!GPResult.FAILED(pageCanvas.GetIterartor(out igpIter)))
                {
                    while (true)
                    {
                        GPFPElement gpFPElement;

                        // Same end-of-walk rules as the page loop: a failure breaks and
                        // propagates, and S_FALSE means the end and is turned into S_OK.
                        if (GPResult.FAILED(gpRes = igpIter.GetNextElement(out gpFPElement)))
                        {
                            break;
                        }
                        if (GPResult.S_FALSE == gpRes.ErrorCode)
                        {
                            gpRes.ErrorCode = GPResult.S_OK;
                            break;
                        }
                        else
                        {
                            if (GPFPElementType.GPFPCanvas == gpFPElement.GetElementType())
                            {
                                // Deeper canvases recurse with the same ref counters, so totals
                                // from every level reach the page.
                                if (GPResult.FAILED(gpRes = RemoveNonText(gpFPElement as GPFPCanvasElement, ref nRemovedGraphicsImages, ref nRemovedGraphicsNonImages)))
                                {
                                    break;
                                }
                                else
                                {
                                    continue;
                                }
                            }
                        }

                        if (GPFPElementType.GPFPPath == gpFPElement.GetElementType())
                        {
                            GPElementUidStruct gpElementUidStruct;

                            // A Uid that cannot be decoded fails this canvas, and through the
                            // caller the whole page.
                            if (GPResult.FAILED(gpRes = GPElementDecoderEncoder.DecodeElementUid(gpFPElement.Uid, out gpElementUidStruct)))
                            {
                                break;
                            }

                            // Only non GP generated elements & filtered elements
                            if ((EElementState.eGPRemovedElement != gpElementUidStruct.ElementState))
                            {
                                // Only opaque elements
                                if (gpElementUidStruct.IsNonWhiteElement)
                                {

                                    // For path remove the fill or stroke
                                    GPFPProperties gpFPProperties;

                                    if (GPResult.FAILED(gpRes = gpFPElement.GetProperties(out gpFPProperties)))
                                    {
                                        break;
                                    }

                                    GPFPPathProperties gpFPPathProperties = gpFPProperties as GPFPPathProperties;

                                    GPFPFill gpFill = null;

                                    if (GPResult.FAILED(gpRes = gpFPPathProperties.GetFill(out gpFill)))
                                    {
                                        break;
                                    }

                                    GPFPStroke gpStroke = null;

                                    // As on the page, a path's fill wins over its stroke; the
                                    // stroke is read only when the fill is null.
                                    if (null == gpFill)
                                    {
                                        if (GPResult.FAILED(gpRes = gpFPPathProperties.GetStroke(out gpStroke)))
                                        {
                                            break;
                                        }
                                    }

                                    IGPFPBrush igpFPBrush = null;

                                    if (null != gpFill)
                                    {
                                        if (GPResult.FAILED(gpRes = gpFill.GetBrush(false, out igpFPBrush)))
                                        {
                                            break;
                                        }
                                    }
                                    else if (null != gpStroke)
                                    {
                                        if (GPResult.FAILED(gpRes = gpStroke.GetBrush(false, out igpFPBrush)))
                                        {
                                            break;
                                        }
                                    }
                                    GPFPPathData gpFPPathData;

                                    if (GPResult.FAILED(gpRes = gpFPPathProperties.GetPathData(out gpFPPathData)))
                                    {
                                        break;
                                    }

                                    // Same three-way split as the page loop: an image brush gives
                                    // eImage, and another brush or no brush gives eGraphics. Each
                                    // is marked removed, keeps its old opacity in the Uid, and is
                                    // faded to 0.1.
                                    if (null != igpFPBrush)
                                        {
                                            if (igpFPBrush is GPFPImageBrush)
                                            {
                                                ++nRemovedGraphicsImages;

                                                if (GPResult.FAILED(gpRes = GPElementDecoderEncoder.DecodeElementUid(gpFPElement.Uid, out gpElementUidStruct)))
                                                {
                                                    break;
                                                }

                                                gpElementUidStruct.ElementState = EElementState.eGPRemovedElement;
                                                gpElementUidStruct.RequestType = EElementRequestType.eFilterCriteria;
                                                gpElementUidStruct.ElementType = EElementType.eImage;
                                                double dblOpacity;
                                                if (GPResult.FAILED(gpRes = gpFPPathProperties.GetOpacity(false, out dblOpacity)))
                                                {
                                                    break;
                                                }

                                                gpElementUidStruct.ElementOpacity = dblOpacity;
                                                string sUid;
                                                if (GPResult.FAILED(gpRes = GPElementDecoderEncoder.EncodeElementUid(gpElementUidStruct, out sUid)))
                                                {
                                                    break;
                                                }
                                                gpFPElement.Uid = sUid;
                                                if (!GPResult.FAILED(gpRes = gpFPPathProperties.SetOpacity(0.1)))
                                                {
                                                    continue;
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                            else
                                            {
                                                ++nRemovedGraphicsNonImages;

                                                if (GPResult.FAILED(gpRes = GPElementDecoderEncoder.DecodeElementUid(gpFPElement.Uid, out gpElementUidStruct)))
                                                {
                                                    break;
                                                }

                                                gpElementUidStruct.ElementState = EElementState.eGPRemovedElement;
                                                gpElementUidStruct.RequestType = EElementRequestType.eFilterCriteria;
                                                gpElementUidStruct.ElementType = EElementType.eGraphics;

                                                double dblOpacity;

                                                if (GPResult.FAILED(gpRes = gpFPPathProperties.GetOpacity(false, out dblOpacity)))
                                                {
                                                    break;
                                                }

                                                gpElementUidStruct.ElementOpacity = dblOpacity;
                                                string sUid;
                                                if (GPResult.FAILED(gpRes = GPElementDecoderEncoder.EncodeElementUid(gpElementUidStruct, out sUid)))
                                                {
                                                    break;
                                                }
                                                gpFPElement.Uid = sUid;
                                                if (!GPResult.FAILED(gpRes = gpFPPathProperties.SetOpacity(0.1)))
                                                {
                                                    continue;
                                                }
                                                else
                                                {
                                                    break;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            ++nRemovedGraphicsNonImages;

                                            if (GPResult.FAILED(gpRes = GPElementDecoderEncoder.DecodeElementUid(gpFPElement.Uid, out gpElementUidStruct)))
                                            {
                                                break;
                                            }

                                            gpElementUidStruct.ElementState = EElementState.eGPRemovedElement;
                                            gpElementUidStruct.RequestType = EElementRequestType.eFilterCriteria;
                                            gpElementUidStruct.ElementType = EElementType.eGraphics;

                                            double dblOpacity;

                                            if (GPResult.FAILED(gpRes = gpFPPathProperties.GetOpacity(false, out dblOpacity)))
                                            {
                                                break;
                                            }

                                            gpElementUidStruct.ElementOpacity = dblOpacity;

                                            string sUid;
                                            if (GPResult.FAILED(gpRes = GPElementDecoderEncoder.EncodeElementUid(gpElementUidStruct, out sUid)))
                                            {
                                                break;
                                            }
                                            gpFPElement.Uid = sUid;

                                            if (GPResult.FAILED(gpRes = gpFPPathProperties.SetOpacity(0.1)))
                                            {
                                                break;
                                            }
                                        }
                                }
                            }
                        }
                    }
                    // Normal end of the walk leaves S_OK; a break on failure keeps the failing
                    // result for the caller.
                    if (!GPResult.FAILED(gpRes))
                    {
                        gpRes.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception eX)
            {
                // Exceptions from a nested canvas are caught here, at that canvas's level, and
                // returned as E_EXCEPTION, which makes the caller break too.
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GPPrintOlyTextFilter_RemoveNontext(Canvas) :- " + eX.ToString();
            }

            return gpRes;
        }

        #endregion


        #region IGPPipelineFilter Members

        /// <summary>
        /// Must succeed before StartOperation. It stores the communicator first, then asks for the
        /// reader, and asks for the writer only if the reader request succeeded.
        /// </summary>
        public GPResult InititalizeFilter(IGPPipelineCommunicator iFilterCommunicator)
        {
            GPResult gpRes = new GPResult();

            try
            {
                // A null communicator is rejected with E_INVALIDARG, and none of the fields are
                // set.
                if (null == iFilterCommunicator)
                {
                    gpRes.ErrorCode = GPResult.E_INVALIDARG;
                    gpRes.ErrorMessage = "Invalid Filter Communicator interface";
                }
                else
                {
                    _igpFilterCommunicator = iFilterCommunicator;
                    // If the reader request fails, that result is returned and no writer is
                    // requested.
                    if (!GPResult.FAILED(gpRes = iFilterCommunicator.RequestReader(out _igpQueueReader)))
                    {
                        gpRes = iFilterCommunicator.RequestWriter(out _igpQueueWriter);
                    }
                }
            }
            catch (Exception eX)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "InitializeFilter(...) :- " + eX.ToString();
            }

            return gpRes;
        }

        /// <summary>
        /// This filter offers no UI elements; the out list is null and the result is E_NOTIMPL.
        /// </summary>
        public GPResult PopulateUIElements(out List<GPUIElement> uiElementsList)
        {
            GPResult gpRes = new GPResult();
            uiElementsList = null;

            gpRes.ErrorCode = GPResult.E_NOTIMPL;
            return gpRes;
        }

        /// <summary>
        /// Only sets the stop flag; StartOperation notices it at the start of its next iteration.
        /// </summary>
        public GPResult ShutdownFilter()
        {
            GPResult gpRes = new GPResult();
            try
            {
                _bShutdownFilter = true;
                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception eX)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "ShutdownFilter(...) :- " + eX.ToString();
            }

            return gpRes;
        }

        /// <summary>
        /// Main pump. It reads one part at a time, sends it to the matching Process method by part
        /// type, and stops on the first failure, an unknown part type, a null part, a reader
        /// failure or shutdown. The returned result is the last one recorded in the loop, so a
        /// clean end after a null part returns the last successful result.
        /// </summary>
        public GPResult StartOperation()
        {
            GPResult gpRes = new GPResult();

            try
            {
                IGPXPSData igpXPSData = null;
                while (false == _bShutdownFilter)
                {
                    // A reader failure or a null part both end the loop; with a null part and a
                    // successful call, gpRes keeps the reader's success code.
                    if ((GPResult.FAILED(gpRes = _igpQueueReader.GetParts(out igpXPSData))) ||
                        (null == igpXPSData))
                    {
                        break;
                    }

                    if (GPXPSPartType.eFDS == igpXPSData.PartType)
                    {
                        IGPFixedDocumentSequence igpFDS = igpXPSData.XPSPart as IGPFixedDocumentSequence;

                        // The empty success branch just falls through to the next read; a failed
                        // sequence ends the loop with that failure.
                        if (!GPResult.FAILED(gpRes = ProcessFDS(igpFDS)))
                        {
                        }
                        else
                        {
                            break;
                        }
                    }
                    else if (GPXPSPartType.eFD == igpXPSData.PartType)
                    {
                        IGPFixedDocument igpFD = igpXPSData.XPSPart as IGPFixedDocument;

                        if (!GPResult.FAILED(gpRes = ProcessFD(igpFD)))
                        {
                        }
                        else
                        {
                            break;
                        }
                    }
                    else if (GPXPSPartType.eFP == igpXPSData.PartType)
                    {
                        // Page parts are where filtering happens; when ProcessFP fails, the page
                        // is not forwarded and the loop stops.
                        IGPFixedPage igpFP = igpXPSData.XPSPart as IGPFixedPage;

                        if (!GPResult.FAILED(gpRes = ProcessFP(igpFP)))
                        {
                        }
                        else
                        {
                            {
                                break;
                            }
                        }
                    }
                    else
                    {
                        // Any part type other than sequence, document or page is treated as an
                        // error, and the loop stops with E_FAIL.
                        gpRes.ErrorCode = GPResult.E_FAIL;
                        gpRes.ErrorMessage = "Invalid GP XPS Part Type";
                        break;
                    }
                    // The reference is cleared before the next read, so the next GetParts call
                    // fills it again.
                    igpXPSData = null;
                }

                FilterFinished(gpRes);
            }
            catch (Exception eX)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "StartOperation(...) :- " + eX.ToString();
            }

            return gpRes;
        }

        /// <summary>
        /// Page selection updates are not supported by this filter and always return E_NOTIMPL.
        /// </summary>
        public GPResult UpdatePagesUI(List<uint> selectedPagesList, EGPUpdateLocation eLocation)
        {
            GPResult gpRes = new GPResult();
            gpRes.ErrorCode = GPResult.E_NOTIMPL;
            return gpRes;
        }

        /// <summary>
        /// Element selection updates are not supported either; the argument is ignored and
        /// E_NOTIMPL is returned.
        /// </summary>
        public GPResult UpdateElementsUI(GPPageSelectedElements gpSelectedElements)
        {
            GPResult gpRes = new GPResult();
            gpRes.ErrorCode = GPResult.E_NOTIMPL;
            return gpRes;
        }

        #endregion

        #region IGPEscape Members

        /// <summary>
        /// No escape codes are handled; every ID and parameter set gets E_NOTIMPL.
        /// </summary>
        public GPResult Escape(int nEscapeID, object[] objParameters)
        {
            GPResult gpRes = new GPResult();
            gpRes.ErrorCode = GPResult.E_NOTIMPL;
            return gpRes;
        }

        #endregion
    }
}
