/*
 * Reads XPS parts from a pipeline queue, forwards each one to the next stage, and marks fixed
 * pages that carry no visible content as removed. InititalizeFilter must run first to obtain the
 * queue reader and writer. StartOperation then loops, dispatching each part by its type until a
 * read fails or returns nothing, a step fails, or ShutdownFilter raises the stop flag. The
 * sequence handler reads the devmode from the communicator's property bag and turns on blank
 * detection. The page handler then applies that detection by walking the page's element tree
 * through FindBlankPage and CheckCanvasElements.
 */
using System;
using MIREVO;
using System.Collections.Generic;
using GPUTIL;

namespace TalriVo
{
    class GPBlankpageFilter : IGPPipelineFilter, IGPEscape
    {
        /// <summary>
        /// Set by ShutdownFilter and tested at the top of each StartOperation loop pass, so the
        /// part already in progress is finished before the loop stops.
        /// </summary>
        private bool _bShutdownFilter;
        /// <summary>
        /// Obtained in InititalizeFilter; StartOperation pulls every incoming part from this
        /// reader.
        /// </summary>
        private IGPQueueReader _igpQueueReader;
        /// <summary>
        /// Every part that is processed without error is sent on through this writer.
        /// </summary>
        private IGPQueueWriter _igpQueueWriter;
        /// <summary>
        /// Kept after initialisation so that ProcessFDS can read the devmode from its PropertyBag.
        /// </summary>
        private IGPPipelineCommunicator _igpFilterCommunicator;
        
        /// <summary>
        /// Turned on by ProcessFDS when the devmode asks for it; nothing here sets it back to
        /// false, so once on it applies to every later page this instance handles.
        /// </summary>
        private bool _bIsFilterEnabled;

        #region private member functions

        private GPResult ProcessFDS(IGPFixedDocumentSequence igpFDS)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // The PropertyBag must be a Dictionary<string, object> holding a GPDevmode under
                // this key. A missing key or a different type throws, which the catch below turns
                // into E_EXCEPTION, and the sequence is then not forwarded.
                GPDevmode gpFilterDevmode = (GPDevmode)((Dictionary<string, object>)_igpFilterCommunicator.PropertyBag)["GP DEVMODE PROPERTY"];

                // Only the value 1 enables detection; any other value leaves the flag as it was.
                if (1 == gpFilterDevmode.Devmode.RulesProfile.RulesDev.bCompletelyBlankPages)
                {
                    _bIsFilterEnabled = true;
                }

                // The sequence itself is always forwarded unchanged, and the result of the send
                // becomes this method's result.
                gpResult = _igpQueueWriter.SendFDS(igpFDS);
            }
            catch (Exception e)
            {
                // Exceptions become E_EXCEPTION results carrying the full exception text, so
                // callers only ever see GPResult values; every method here with a catch follows
                // the same pattern.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFDS(...) :- " + e.ToString();
            }
            return gpResult;
        }

        private GPResult ProcessFD(IGPFixedDocument igpFD)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Documents need no blank-page work and are forwarded as they are.
                gpResult = _igpQueueWriter.SendFD(igpFD);
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFD(...) :- " + e.ToString();
            }
            return gpResult;
        }

        private GPResult ProcessFP(IGPFixedPage igpFP)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // With detection off the page skips every check and goes straight to the writer
                // below.
                if (_bIsFilterEnabled)
                {
                    GPFPFixedPage gpFPFixedPageObject;
                    // The page's element tree is reached only through IGPFixedPageExt; a page
                    // without it fails with E_FAIL and is not forwarded.
                    IGPFixedPageExt gpFPExtension = igpFP as IGPFixedPageExt;
                    if (gpFPExtension == null)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "GPPrintOnlyText: ProcessFP :- igpFP is not of type IGPFPExt";
                        return gpResult;
                    }

                    gpResult = gpFPExtension.GetGPFPFixedPage(out gpFPFixedPageObject);
                    if (GPResult.FAILED(gpResult))
                    {
                        return gpResult;
                    }
                    if (gpFPFixedPageObject == null)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "GPPrintOnlyText: ProcessFP :- GPFPFixedPageObject is null.";
                        return gpResult;
                    }

                    // Pages whose Uid already starts with GPRM_, in any letter case, are neither
                    // tested nor written back.
                    if (!gpFPFixedPageObject.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                    {
                        // Starting at true means a page with no elements at all counts as blank,
                        // since FindBlankPage can only clear the flag.
                        bool bIsBlank = true;
                        gpResult = FindBlankPage(gpFPFixedPageObject, ref bIsBlank);
                        if (GPResult.FAILED(gpResult))
                        {
                            return gpResult;
                        }

                        if (bIsBlank == true)
                        {
                            //Page is blank.
                            GPPageUIDStruct gpPageUID;
                            // Marking is done by rewriting the page Uid: decode it, set the
                            // removed state, turn the non-white flag off and encode it again. A
                            // failure at any of these steps returns before the page is forwarded.
                            gpResult = GPPageDecoderEncoder.DecodePageUid(gpFPFixedPageObject.Uid, out gpPageUID);
                            if (GPResult.FAILED(gpResult))
                            {
                                return gpResult;
                            }
                            gpPageUID.PageState = EPageState.eGPRemovedPage;
                            gpPageUID.IsNonWhitePage = false;
                            string strPageUid;
                            gpResult = GPPageDecoderEncoder.EncodePageUid(gpPageUID, out strPageUid);
                            if (GPResult.FAILED(gpResult))
                            {
                                return gpResult;
                            }

                            gpFPFixedPageObject.Uid = strPageUid;
                            // Gives the removed page a description taken from the project
                            // resources.
                            igpFP.PageRemovedDescription = TalriVo.Properties.Resources.IDS_BLANKPAGEFILTER_REMOVED_DESCRIPTION;
                        }

                        // The page object is written back whether or not it was marked, so a
                        // changed Uid is stored through the extension.
                        gpResult = gpFPExtension.SetGPFPFixedPage(gpFPFixedPageObject);
                        if (GPResult.FAILED(gpResult))
                        {
                            return gpResult;
                        }
                    }
                }

                // Blank pages are still forwarded, carrying the removed state in their Uid, rather
                // than being dropped from the stream.
                gpResult = _igpQueueWriter.SendFP(igpFP);
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPBlankPageFilter_ProcessFP(...) :- " + e.ToString();
            }
            return gpResult;
        }

        private GPResult FindBlankPage(GPFPFixedPage gpFPFixedPageObject, ref bool bIsBlank)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // A null page returns E_INVALIDARG and leaves bIsBlank untouched.
                if (gpFPFixedPageObject == null)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage =
                        @"GPBlankPageFilter.FindBlankPage -- 
                            Argument is null.";
                }
                else
                {
                    IGPFPIterator gpFPIterator;
                    // The iterator walks only the page's top-level elements; nested content is
                    // reached through CheckCanvasElements.
                    gpResult = gpFPFixedPageObject.GetIterartor(out gpFPIterator);
                    if (GPResult.FAILED(gpResult))
                    {
                        return gpResult;
                    }

                    //Iterate over contexts
                    do
                    {
                        GPFPElement gpFPElement;
                        // The loop runs only while the page still looks blank. It stops at the
                        // first non-blank element, at the end of the elements (S_FALSE), or on the
                        // first failure.
                        gpResult = gpFPIterator.GetNextElement(out gpFPElement);
                        if (GPResult.FAILED(gpResult))
                        {
                            break;
                        }

                        // S_FALSE is reset to S_OK so the end of the list is not passed upward as
                        // its own code.
                        if (gpResult.ErrorCode == GPResult.S_FALSE)
                        {
                            //No More Contexts
                            gpResult.ErrorCode = GPResult.S_OK;
                            break;
                        }

                        // Canvases are searched recursively with the same bIsBlank, and continue
                        // jumps to the while test. For example, a canvas holding a white path and
                        // then a non-white path clears bIsBlank on the second path, both loops
                        // exit, and the result is S_OK with bIsBlank false.
                        if (gpFPElement.GetElementType() == GPFPElementType.GPFPCanvas)
                        {
                            //Iterate over PageCanvas Elements
                            gpResult = CheckCanvasElements((GPFPCanvasElement)gpFPElement, ref bIsBlank);
                            if (GPResult.FAILED(gpResult))
                            {
                                break;
                            }
                            continue;
                        }
                        else if (GPFPElementType.GPFPPath == gpFPElement.GetElementType())
                        {
                            GPElementUidStruct uidValues;
                            // A path carries its whiteness in its element Uid. Only a decoded
                            // IsNonWhiteElement of true clears the flag, so white paths leave the
                            // page blank.
                            gpResult = GPElementDecoderEncoder.DecodeElementUid(gpFPElement.Uid, out uidValues);
                            if (GPResult.FAILED(gpResult))
                            {
                                break;
                            }

                            if (uidValues.IsNonWhiteElement == true)
                            {
                                bIsBlank = false;
                            }

                        }
                        else
                        {
                            // Any element that is neither a canvas nor a path makes the page
                            // non-blank, whatever its content.
                            bIsBlank = false;
                        }


                    } while (bIsBlank == true);

                    // Any remaining success code is normalised to S_OK, while failure codes from
                    // the loop are returned as they are.
                    if (!GPResult.FAILED(gpResult))
                    {
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPBlankPageFilter_FindBlankPage :- " + e.ToString();
            }
            return gpResult;
        }

        private GPResult CheckCanvasElements(GPFPCanvasElement pageCanvas, ref bool bIsBlank)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // A null canvas returns E_INVALIDARG without touching bIsBlank, just as
                // FindBlankPage does for a null page.
                if (pageCanvas == null)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;

                    gpResult.ErrorMessage =
                        @"GPBlankPageFilter.CheckCanvasElements -- 
                        Argument is null.";
                }
                else
                {
                    IGPFPIterator gpFPIterator;
                    // Runs the same walk as FindBlankPage over this canvas's children; the
                    // recursion goes as deep as the canvases are nested.
                    gpResult = pageCanvas.GetIterartor(out gpFPIterator);
                    if (GPResult.FAILED(gpResult))
                    {
                        return gpResult;
                    }

                    //Iterate over contexts
                    do
                    {
                        GPFPElement gpFPElement;
                        gpResult = gpFPIterator.GetNextElement(out gpFPElement);
                        if (GPResult.FAILED(gpResult))
                        {
                            break;
                        }

                        if (GPResult.S_FALSE == gpResult.ErrorCode)
                        {
                            //No More Contexts
                            gpResult.ErrorCode = GPResult.S_OK;
                            break;
                        }

                        if (GPFPElementType.GPFPCanvas == gpFPElement.GetElementType())
                        {
                            //Iterate over PageCanvas Elements
                            gpResult = CheckCanvasElements((GPFPCanvasElement)gpFPElement, ref bIsBlank);
                            if (GPResult.FAILED(gpResult))
                            {
                                break;
                            }
                            continue;
                        }
                        else if (GPFPElementType.GPFPPath == gpFPElement.GetElementType())
                        {
                            GPElementUidStruct uidValues;
                            gpResult = GPElementDecoderEncoder.DecodeElementUid(gpFPElement.Uid, out uidValues);
                            if (GPResult.FAILED(gpResult))
                            {
                                break;
                            }

                            if (uidValues.IsNonWhiteElement == true)
                            {
                                bIsBlank = false;
                            }

                        }
                        else
                        {
                            bIsBlank = false;
                        }

                    } while (bIsBlank == true);

                    // A success such as S_FALSE from the last step becomes S_OK, so the caller's
                    // FAILED check sees plain success.
                    if (!GPResult.FAILED(gpResult))
                    {
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPBlankPageFilter_ CheckCanvasElements :- " + e.ToString();
            }
            return gpResult;
        }

        private static GPResult FilterFinished(GPResult gpFilterResult)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Ignores its argument and reports S_OK unless an exception occurs.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "FilterFinished(...) :- " + e.ToString();
            }
            return gpResult;
        }

        #endregion private member functions

        #region IGPPipelineFilter interface realization functions

        public GPResult InititalizeFilter(IGPPipelineCommunicator iFilterCommunicator)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (iFilterCommunicator == null)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Filter Communicator interface";
                }
                else
                {
                    // The communicator is stored before anything is requested so that ProcessFDS
                    // can use it later. The writer is requested only when the reader request
                    // succeeded.
                    _igpFilterCommunicator = iFilterCommunicator;
                    gpResult = iFilterCommunicator.RequestReader(out _igpQueueReader);
                    if (!GPResult.FAILED(gpResult))
                    {
                        gpResult = iFilterCommunicator.RequestWriter(out _igpQueueWriter);
                    }
                }

            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "InitializeFilter(...) :- " + e.ToString();
            }
            return gpResult;
        }

        public GPResult PopulateUIElements(out List<GPUIElement> uiElementsList)
        {
            GPResult gpResult = new GPResult();
            // The output is null and the result is E_NOTIMPL, because this filter supplies no UI
            // elements.
            uiElementsList = null;
            gpResult.ErrorCode = GPResult.E_NOTIMPL;
            return gpResult;
        }

        public GPResult ShutdownFilter()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // This only raises the flag; StartOperation notices it on its next loop pass.
                _bShutdownFilter = true;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ShutdownFilter(...) :- " + e.ToString();
            }
            return gpResult;
        }

        public GPResult StartOperation()
        {
            GPResult gpResult = new GPResult();
            try
            {
                IGPXPSData igpXpsData = null;
                while (!_bShutdownFilter)
                {
                    // A failed read or a null part ends the loop, and the read's result is
                    // returned.
                    gpResult = _igpQueueReader.GetParts(out igpXpsData);
                    if (GPResult.FAILED(gpResult) || (igpXpsData == null))
                    {
                        break;
                    }

                    if (GPXPSPartType.eFDS == igpXpsData.PartType)
                    {
                        // These as casts give null when the part object does not match its stated
                        // type, and the handler receives it as it is.
                        IGPFixedDocumentSequence igpFDS = igpXpsData.XPSPart as IGPFixedDocumentSequence;
                        gpResult = ProcessFDS(igpFDS);
                        if (GPResult.FAILED(gpResult))
                        {
                            break;
                        }
                    }
                    else if (GPXPSPartType.eFD == igpXpsData.PartType)
                    {
                        IGPFixedDocument igpFD = igpXpsData.XPSPart as IGPFixedDocument;
                        gpResult = ProcessFD(igpFD);
                        if (GPResult.FAILED(gpResult))
                        {
                            break;
                        }
                    }
                    else if (GPXPSPartType.eFP == igpXpsData.PartType)
                    {
                        IGPFixedPage igpFP = igpXpsData.XPSPart as IGPFixedPage;
                        gpResult = ProcessFP(igpFP);
                        if (GPResult.FAILED(gpResult))
                        {
                            break;
                        }
                    }
                    else
                    {
                        // Any part type other than sequence, document or page stops the loop with
                        // E_FAIL.
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Invalid GP XPS Part Type";
                        break;
                    }

                    // Cleared before the next read, so a stale part is never processed twice.
                    igpXpsData = null;
                }

                // The result of FilterFinished is discarded, so StartOperation returns whatever
                // the loop left in gpResult.
                FilterFinished(gpResult);
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "StartOperation(...) :- " + e.ToString();
            }
            return gpResult;
        }

        public GPResult UpdatePagesUI(List<uint> selectedPagesList, EGPUpdateLocation eLocation)
        {
            GPResult gpResult = new GPResult();
            // Page selection updates are not supported by this filter.
            gpResult.ErrorCode = GPResult.E_NOTIMPL;
            return gpResult;
        }

        public GPResult UpdateElementsUI(GPPageSelectedElements gpSelectedElements)
        {
            GPResult gpResult = new GPResult();
            // Element selection updates are not supported by this filter either.
            gpResult.ErrorCode = GPResult.E_NOTIMPL;
            return gpResult;
        }

        #endregion


        #region IGPEscape Interface Realization Functions
        /// <summary>
        /// All filters should be capable of handling Escape command. 
        /// If the filter is not supporting escape command then it 
        /// should implement IGPEscape Interface and return "Function not implemented" 
        /// as error message. 
        /// </summary>
        public GPResult Escape(int nEscapeID, Object[] objParameters)
        {
            GPResult gpResult = new GPResult();
            {
                // Returns E_NOTIMPL for every escape ID and ignores the parameters.
                gpResult.ErrorCode = GPResult.E_NOTIMPL;
            }
            return gpResult;
        }
        #endregion
    }
}
