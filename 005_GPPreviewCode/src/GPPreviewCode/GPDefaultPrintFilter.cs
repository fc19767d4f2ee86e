/*
 * Carries one print job from a queue reader to a queue writer. It passes sequence, document and
 * page parts on in the order the reader yields them. StartPrinting pulls parts until the reader
 * returns none, routes each by type to ProcessFDS, ProcessFD or ProcessFP, and then calls
 * FilterFinished to send what is still buffered. ProcessFDS sets the shared duplex state, copy
 * count and collation mode that the document and page handlers read, so a sequence part arriving
 * first decides how later pages are handled. When this filter must make the copies itself,
 * ProcessFP and FilterFinished send them page by page from a list that survives between calls.
 */
using System;
using MIREVO;
using System.Printing;
using System.Collections.Generic;
using SolviTec;
using System.Globalization;

namespace GPPreviewCode
{
    /// <summary>
    /// The state is per job. _unDuplexState is only ever switched to disabled, and the page list is
    /// cleared only in the force-uncollated path. Reusing an instance for a second job therefore
    /// carries over the earlier job's duplex choice and any buffered pages.
    /// </summary>
    internal class GPDefaultPrintFilter : IGPPrintFilter
    {
        #region Private Variables

        /// <summary>
        /// Obtained in StartPrinting; every sequence, document and page send goes through it.
        /// </summary>
        private IGPQueueWriter _igpPrintWriter;
        private IGPPrintCommunicator _igpPrintCommunicator;
        /// <summary>
        /// Set from the property bag in ProcessFDS. When true, ProcessFP sends pages that are
        /// marked removed instead of skipping them.
        /// </summary>
        private bool _bIsPrintAll;
        /// <summary>
        /// Buffers pages for the copies this filter makes itself. In force-uncollated mode it is
        /// emptied after each repeated group. In force-collated mode it is kept to the end and
        /// replayed by FilterFinished.
        /// </summary>
        private List<IGPFixedPage> _igpFixedPageList = new List<IGPFixedPage>();
        /// <summary>
        /// Starts enabled and is only switched to disabled in ProcessFDS. ProcessFP uses it as the
        /// size of a page group (buffer count modulo this value) and, when it is enabled, sends
        /// pages in pairs.
        /// </summary>
        uint _unDuplexState = GPDevmode.c_unDUPLEX_STATE_ENABLED;
        /// <summary>
        /// Set in ProcessFDS from the property bag or the sequence ticket. Left at one, ProcessFP
        /// sends each page straight to the writer.
        /// </summary>
        int _nCopies = 1;
        /// <summary>
        /// eCollated and eUnCollated leave copies to the driver. eForceCollated and
        /// eForceUnCollated make this filter send the copies.
        /// </summary>
        MIREVO.GPDevmode.ECollate _eCollate = GPDevmode.ECollate.eCollated;
        /// <summary>
        /// Both totals are filled only when the reader signals the end of the parts, and stay zero
        /// until then.
        /// </summary>
        int _nTotalColorPageCount = 0;
        int _nTotalBWPageCount = 0;

        #endregion Private Variables

        #region Constructor

        public GPDefaultPrintFilter() { }

        #endregion Constructor

        #region IGPPrintFilter Implementation

        public GPResult StartPrinting(IGPPrintCommunicator igpPrintCommunicator)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // A null communicator returns E_INVALIDARG before any state is touched.
                if(null == igpPrintCommunicator)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Print Communicator interface";
                }
                else
                {
                    // Stored first because ProcessFDS, ProcessFP and FilterFinished reach the
                    // property bag, the target queue and the new-page factory through it.
                    _igpPrintCommunicator = igpPrintCommunicator;

                    IGPQueueReader igpQueueReader = null;
                    // Each request's result replaces gpResult, so the first failure is what the
                    // caller gets back; the empty branches only stop the chain.
                    if (GPResult.FAILED(gpResult = _igpPrintCommunicator.RequestReader(out igpQueueReader)))
                    { }
                    else if (GPResult.FAILED(gpResult = _igpPrintCommunicator.RequestWriter(out _igpPrintWriter)))
                    { }
                    else if (null == igpQueueReader)
                    {
                        gpResult.ErrorCode = GPResult.E_INVALIDARG;
                        gpResult.ErrorMessage = "Invalid Print Queue Reader interface";
                    }
                    else if (null == _igpPrintWriter)
                    {
                        gpResult.ErrorCode = GPResult.E_INVALIDARG;
                        gpResult.ErrorMessage = "Invalid Print Queue Writer interface";
                    }
                    else
                    {
                        IGPXPSData igpXPSData = null;

                        // The loop ends on a failed read, a null part, a failed handler or an
                        // unknown part type, and gpResult then holds the reason.
                        while(true)
                        {
                            if(GPResult.FAILED(gpResult = igpQueueReader.GetParts(out igpXPSData)))
                            { break; }

                            // A null part after a successful read marks the end of input. Totals
                            // are read only if the reader also implements the extension interface;
                            // otherwise they stay zero.
                            if (null == igpXPSData)
                            {
                                // Set Total Color and BW Pages, counting the copies sent by ELMERIA.
                                IGPPrintQueueRWExt igpPrintQueueRWExt = igpQueueReader as IGPPrintQueueRWExt;
                                if (null == igpPrintQueueRWExt)
                                { break; }
                                else if (((GPDevmode.ECollate.eForceUnCollated == _eCollate) || (GPDevmode.ECollate.eForceCollated == _eCollate)))
                                {
                                    // In the forced modes this filter sends each copy itself, so
                                    // the totals are multiplied by the copy count: 3 colour pages
                                    // with 2 copies give 6. The other modes take the reader's
                                    // totals as they are.
                                    _nTotalColorPageCount = igpPrintQueueRWExt.TotalColorPageCount * _nCopies;
                                    _nTotalBWPageCount = igpPrintQueueRWExt.TotalBWPageCount * _nCopies;
                                    break;
                                }
                                else
                                {
                                    _nTotalColorPageCount = igpPrintQueueRWExt.TotalColorPageCount;
                                    _nTotalBWPageCount = igpPrintQueueRWExt.TotalBWPageCount;
                                    break;
                                }
                            }
                            else if (GPXPSPartType.eFDS == igpXPSData.PartType)
                            {
                                // The cast gives null for a part of another type, which ProcessFDS
                                // rejects with E_INVALIDARG. The same holds for the document and
                                // page branches.
                                IGPFixedDocumentSequence igpFDS = igpXPSData.XPSPart as IGPFixedDocumentSequence;

                                if (GPResult.FAILED(gpResult = ProcessFDS(igpFDS)))
                                { break; }
                            }
                            else if (GPXPSPartType.eFD == igpXPSData.PartType)
                            {
                                IGPFixedDocument igpFD = igpXPSData.XPSPart as IGPFixedDocument;

                                if (GPResult.FAILED(gpResult = ProcessFD(igpFD)))
                                { break; }
                            }
                            else if (GPXPSPartType.eFP == igpXPSData.PartType)
                            {
                                IGPFixedPage igpFP = igpXPSData.XPSPart as IGPFixedPage;

                                if (GPResult.FAILED(gpResult = ProcessFP(igpFP)))
                                { break; }
                            }
                            else
                            {
                                gpResult.ErrorCode = GPResult.E_FAIL;
                                gpResult.ErrorMessage = "Invalid ELMERIA XPS Part Type";
                                break;
                            }

                            igpXPSData = null;
                        }

                        // A cancelled job returns S_FALSE and skips FilterFinished, so buffered
                        // pages and remaining copies are not sent. Any other ending runs
                        // FilterFinished, but its result is dropped and gpResult from the loop is
                        // returned.
                        if (GPResult.E_CANCEL == gpResult.ErrorCode)
					    {
						    // To show the user that the cancel was effective
						    gpResult.ErrorCode = GPResult.S_FALSE;
					    }
					    else
					    {
						    // cleanup by ignoring any error
						    GPResult.FAILED(FilterFinished(gpResult));	
					    }
                    }
                }
            }
            catch (Exception e)
            {
                // Exceptions raised outside the handlers' own catch blocks land here as
                // E_EXCEPTION with the exception text, and FilterFinished does not run then.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "StartPrinting(...) :- " + e.ToString();
            }
            return gpResult;
        }

        #endregion IGPPrintFilter Implementation

        #region Send To Driver

        #region ProcessFDS

        /// <summary>
        /// Fixes the job settings from the property bag, the DEVMODE and the printer caps, rewrites
        /// the sequence ticket to match, and then sends the sequence. The first failing step's
        /// result is returned, and nothing is sent when a lookup or the DEVMODE check fails.
        /// </summary>
        private GPResult
        ProcessFDS(IGPFixedDocumentSequence igpFDS)
        {
			GPResult gpResult = new GPResult();

            try
            {
                if (null == igpFDS)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Parameter - igpFDS.";
                }
                else
                {
                    #region PrintAll

                    // Read for every sequence; when the key is absent, the value from an earlier
                    // sequence (false at first) is kept.
                    if (true == _igpPrintCommunicator.PropertyBag.ContainsKey("GPPBPRINTALL"))
                    {
                        _bIsPrintAll = Convert.ToBoolean(_igpPrintCommunicator.PropertyBag["GPPBPRINTALL"],
                                                         CultureInfo.InvariantCulture);
                    }

                    #endregion PrintAll

                    string strUniqueName = string.Empty;
                    // The three printer cap queries below are keyed by a unique name derived from
                    // the target queue's full name.
                    if (GPResult.FAILED(gpResult = SolviTec.GPPrinterCapReader.GetUniqueNameFromPrinterName(
                                                        _igpPrintCommunicator.TargetPrintQueue.FullName,
                                                        out strUniqueName)))
                    { }
                    else
                    {
                        // An entry that is not a GPDevmode gives null and fails the sequence with
                        // E_FAIL before any setting changes.
                        GPDevmode gpDevmode = _igpPrintCommunicator.PropertyBag["GP DEVMODE PROPERTY"] as GPDevmode;
                        if (null == gpDevmode)
                        {
                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Invalid ELMERIA DEVMODE in the Property Bag.";
                        }
                        else
                        {
                            #region Duplex.

                            /* Check the Duplex flag from the PropertyBag, else from
                             * the Devmode and the PrinterCaps learned through the Driver.
                             * In case the printer does not support the two sided printing
                             * or it is not requested, then disable the duplex state.
                             */
                            GPDevmode.EDuplexState eDuplexState;
                            // A bag value other than long edge or short edge disables duplex. With
                            // this key present, the printer's duplex cap is never queried.
                            if (true == _igpPrintCommunicator.PropertyBag.ContainsKey("GPPBDUPLEX"))
                            {
                                EDuplexMode eDuplexMode = (EDuplexMode)Convert.ToInt32(_igpPrintCommunicator.PropertyBag["GPPBDUPLEX"],
                                                                                             CultureInfo.InvariantCulture);

                                if ((EDuplexMode.eDuplexMode_LongEdge != eDuplexMode) &&
                                     (EDuplexMode.eDuplexMode_ShortEdge != eDuplexMode))
                                {
                                    // Considering the Duplex Mode from PropertyBag
                                    _unDuplexState = GPDevmode.c_unDUPLEX_STATE_DISABLED;
                                }
                            }
                            else
                            {
                                // Considering the Duplex Mode from Devmode.
                                eDuplexState = gpDevmode.Devmode.Features.Duplex.eDuplexState;

                                #region Get Printer Duplex Caps

                                bool bIsDuplexSupported = false;
                                // A failed cap query returns at once, so SendFDS is not called.
                                if (GPResult.FAILED(gpResult = SolviTec.GPPrinterCapReader.IsPrinterDuplexSupported(
                                                                strUniqueName, out bIsDuplexSupported)))
                                { return gpResult; }

                                #endregion Get Printer Duplex Caps

                                // Without the bag key, duplex stays enabled only when the printer
                                // supports it and the DEVMODE does not switch it off.
                                if ((false == bIsDuplexSupported) ||
                                    (GPDevmode.EDuplexState.eDuplexOff == eDuplexState))
                                {
                                    _unDuplexState = GPDevmode.c_unDUPLEX_STATE_DISABLED;
                                }
                            }

                            #endregion Duplex

                            #region Collation

                            // The DEVMODE collate mode is the starting point. GPPBCOLLATE replaces
                            // it with eCollated for true and eUnCollated for false.
                            GPDevmode.ECollate eCollateMode = gpDevmode.Devmode.PrintSettings.BasicSettings.eCollate;

                            // The Property bag overrides the collate setting of the Devmode.
                            if (true == _igpPrintCommunicator.PropertyBag.ContainsKey("GPPBCOLLATE"))
                            {
                                bool bSoftCollation = Convert.ToBoolean(_igpPrintCommunicator.PropertyBag["GPPBCOLLATE"], 
                                                                                          CultureInfo.InvariantCulture);
                                if (true == bSoftCollation)
                                {
                                    eCollateMode = GPDevmode.ECollate.eCollated;
                                }
                                else
                                {
                                    eCollateMode = GPDevmode.ECollate.eUnCollated;
                                }
                            }


                            #region Check Collate Cap

                            bool bIsCollationSupported = false;
                            if (GPResult.FAILED(gpResult = SolviTec.GPPrinterCapReader.IsPrinterCollateSupported(
                                                            strUniqueName, out bIsCollationSupported)))
                            { return gpResult; }

                            #endregion Check Collate Cap

                            // When the printer can collate, the driver makes the copies: a forced
                            // mode from the DEVMODE collapses to its plain form, for example
                            // eForceUnCollated becomes eUnCollated.
                            if (true == bIsCollationSupported)
                            {
                                #region Collation Control for Driver

                                if ((GPDevmode.ECollate.eCollated == eCollateMode) ||
                                     (GPDevmode.ECollate.eForceCollated == eCollateMode))
                                {
                                    _eCollate = GPDevmode.ECollate.eCollated;
                                } 
                                else
                                {
                                    _eCollate = GPDevmode.ECollate.eUnCollated;
                                }

                                #endregion Collation Control for Driver

                                // If Collation is supported then the UM Driver must handle N Copies
                                if (true == _igpPrintCommunicator.PropertyBag.ContainsKey("GPPBCOPIES"))
                                {
                                    // A bag copy count overrides the ticket's CopyCount. A
                                    // non-numeric value makes Convert.ToInt32 throw, which the
                                    // catch below reports as E_EXCEPTION.
                                    _nCopies = Convert.ToInt32(_igpPrintCommunicator.PropertyBag["GPPBCOPIES"],
                                                                                        CultureInfo.InvariantCulture);
                            
                                    // Let the Driver control set the Copies..
                                    if (null != igpFDS.PartPrintTicket)
                                    {
                                        igpFDS.PartPrintTicket.CopyCount = _nCopies;
                                    }
                                }
                                else
                                {
                                    // A sequence with no ticket, or a ticket with no copy count,
                                    // keeps the current copy count.
                                    _nCopies = ((null != igpFDS.PartPrintTicket) && igpFDS.PartPrintTicket.CopyCount.HasValue) ?
                                                igpFDS.PartPrintTicket.CopyCount.Value : 
                                                _nCopies;
                                }
                            }
                            else
                            {
                                #region Collation Control for ELMERIA

                                // When the printer cannot collate, the forced modes hand copy
                                // making to this filter; the copy count is then resolved the same
                                // way as in the collating branch.
                                if ((GPDevmode.ECollate.eCollated == eCollateMode) ||
                                     (GPDevmode.ECollate.eForceCollated == eCollateMode))
                                {
                                    _eCollate = GPDevmode.ECollate.eForceCollated;
                                }
                                else
                                {
                                    _eCollate = GPDevmode.ECollate.eForceUnCollated;
                                }

                                #endregion Collation Control for ELMERIA

                                // Collation is not supported, in this case ELMERIA will handle N Copies
                                if (true == _igpPrintCommunicator.PropertyBag.ContainsKey("GPPBCOPIES"))
                                {
                                    _nCopies = Convert.ToInt32(_igpPrintCommunicator.PropertyBag["GPPBCOPIES"],
                                                                                        CultureInfo.InvariantCulture);

                                    if (null != igpFDS.PartPrintTicket)
                                    {
                                        igpFDS.PartPrintTicket.CopyCount = _nCopies;
                                    }
                                }
                                else
                                {
                                    _nCopies = ((null != igpFDS.PartPrintTicket) && igpFDS.PartPrintTicket.CopyCount.HasValue) ? 
                                                igpFDS.PartPrintTicket.CopyCount.Value : 
                                                _nCopies;
                                }


                            }
                            #endregion Collation


                            #region Max Copies Not Supported by Driver.

                            // The default is replaced by the cap reader when the query succeeds.
                            int nPrinterMaxCopies = 1;

                            // A failed max-copies query skips both the ticket rewrite and SendFDS,
                            // and returns that failure.
                            if (GPResult.FAILED(gpResult = SolviTec.GPPrinterCapReader.GetPrinterMaxCopies(
                                                            strUniqueName, out nPrinterMaxCopies)))
                            { }
                            else
                            {
                                #region Max Copies Control for ELMERIA

                                // More copies than the printer allows move a plain mode to its
                                // forced form. For example, 5 copies with a maximum of 3 turn
                                // eCollated into eForceCollated, so this filter sends all five.
                                // Forced modes stay as they are.
                                if (_nCopies > nPrinterMaxCopies)
                                {
                                    if(_eCollate == GPDevmode.ECollate.eCollated)
                                    {
                                        _eCollate = GPDevmode.ECollate.eForceCollated;
                                    }
                                    else if (_eCollate == GPDevmode.ECollate.eUnCollated)
                                    {
                                        _eCollate = GPDevmode.ECollate.eForceUnCollated;
                                    }
                                }

                                #endregion Max Copies Control for ELMERIA

                                if (null != igpFDS.PartPrintTicket)
                                {
                                    // In the forced modes the ticket asks the driver for a single
                                    // uncollated copy, because ProcessFP and FilterFinished
                                    // produce the others. Otherwise only the collation is set, and
                                    // the CopyCount chosen above stays.
                                    if ((GPDevmode.ECollate.eForceCollated == _eCollate) ||
                                         (_eCollate == GPDevmode.ECollate.eForceUnCollated))
                                    {
                                        igpFDS.PartPrintTicket.Collation = Collation.Uncollated;
                                        igpFDS.PartPrintTicket.CopyCount = 1;
                                    }
                                    else if (_eCollate == GPDevmode.ECollate.eCollated)
                                    {
                                        igpFDS.PartPrintTicket.Collation = Collation.Collated;
                                    }
                                    else if (_eCollate == GPDevmode.ECollate.eUnCollated)
                                    {
                                        igpFDS.PartPrintTicket.Collation = Collation.Uncollated;
                                    }
                                }

                                // The writer's result becomes the method's result.
                                gpResult = _igpPrintWriter.SendFDS(igpFDS);
                            }

                            #endregion Max Copies Not Supported by Driver.
                        }
                    }
                }
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFDS(...) :- " + e.ToString();
            }

            return gpResult;
        }

        #endregion ProcessFDS

        #region ProcessFD

        /// <summary>
        /// Sets the document ticket's collation to the mode fixed by the preceding sequence, then
        /// sends the document. A document with no ticket is sent unchanged, and a null document
        /// gives E_INVALIDARG.
        /// </summary>
        private GPResult
        ProcessFD(IGPFixedDocument igpFD)
        {
            GPResult gpResult = new GPResult();

            try
            {
                if (null == igpFD)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Parameter - igpFD.";
                }
                else
                {
                    if (null != igpFD.PartPrintTicket)
                    {
                        // Reset the collation control for ELMERIA or Driver?
                        if ((GPDevmode.ECollate.eForceCollated == _eCollate) ||
                             (_eCollate == GPDevmode.ECollate.eForceUnCollated))
                        {
                            igpFD.PartPrintTicket.Collation = Collation.Uncollated;
                        }
                        else if (_eCollate == GPDevmode.ECollate.eCollated)
                        {
                            igpFD.PartPrintTicket.Collation = Collation.Collated;
                        }
                        else if (_eCollate == GPDevmode.ECollate.eUnCollated)
                        {
                            igpFD.PartPrintTicket.Collation = Collation.Uncollated;
                        }
                    }

                    // Send the FD 
                    gpResult = _igpPrintWriter.SendFD(igpFD);
                }
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFD(...) :- " + e.ToString();
            }

            return gpResult;
        }

		#endregion ProcessFD

        #region ProcessFP

        /// <summary>
        /// Sends a page, or buffers and repeats it, depending on _nCopies, _eCollate and
        /// _unDuplexState. A skipped removed page returns S_FALSE.
        /// </summary>
        private GPResult
        ProcessFP(IGPFixedPage igpFP)
        {
            GPResult gpResult = new GPResult();

            try
            {
                if (null == igpFP)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Parameter - igpFP.";
                }
                else
                {
                    // Refresh runs before the removal check so IsPageRemoved is current; a failed
                    // refresh returns without sending.
                    if (GPResult.FAILED(gpResult = igpFP.Refresh()))
                    { }
                    else if ((true == igpFP.IsPageRemoved) && (false == _bIsPrintAll))
                    {
                        #region Check Page Removal Status

                        gpResult.ErrorCode = GPResult.S_FALSE;

                        #endregion Check Page Removal Status
                    }
                    else if ((1 == _nCopies) ||
                             (false == ((GPDevmode.ECollate.eForceCollated == _eCollate) || (_eCollate == GPDevmode.ECollate.eForceUnCollated))))
                    {
                        #region Send Each Page with .GDI Copies

                        // The flow to handle GDI copies.
                        gpResult = _igpPrintWriter.SendFP(igpFP);

                        #endregion Send Each Page with .GDI Copies
                    }
                    else
                    {
                        #region N Copies

                        // Reached only in a forced mode with a copy count other than one; a count
                        // of zero is rejected here.
                        if(0 == _nCopies)
                        {
                            gpResult.ErrorCode = GPResult.E_FAIL;
                            gpResult.ErrorMessage = "Invalid Copies Count.";
                        }
                        else
                        {
                            // Buffered before any send, so the pairing below and FilterFinished
                            // can copy it later.
                            _igpFixedPageList.Add(igpFP);
                
                            // Pages go out only when the buffer count reaches a multiple of
                            // _unDuplexState, completing a group. An incomplete trailing group is
                            // left for FilterFinished to send.
                            if (0 == ((_igpFixedPageList.Count) % _unDuplexState))
                            {
                                // Add IGPFixedPage
                                if(GPDevmode.c_unDUPLEX_STATE_ENABLED == _unDuplexState)
                                {
                                    // With duplex enabled, the group's earlier page was held back
                                    // when it arrived, so it is sent ahead of the current one to
                                    // keep their order.
                                    IGPFixedPage igpFPTemp = _igpFixedPageList[_igpFixedPageList.Count - 2];
                
                                    if (GPResult.FAILED(gpResult = _igpPrintWriter.SendFP(igpFPTemp)))
                                    { return gpResult; }
                                }

                                if (GPResult.FAILED(gpResult = _igpPrintWriter.SendFP(igpFP)))
                                { return gpResult; }

                                IGPFixedPage igpFPTemp2 = null;

                                // Force-uncollated repeats each group at once. Force-collated
                                // leaves the buffer whole for FilterFinished to replay.
                                if (GPDevmode.ECollate.eForceUnCollated == _eCollate)
                                {
                                    // Start from 1, as one copy is already sent.
                                    for (int i = 1; i < _nCopies; ++i)
                                    {
                                        // Get Last Two in the List and load them into the Device
                                        if (GPDevmode.c_unDUPLEX_STATE_ENABLED == _unDuplexState)
                                        {
                                            // The first copy was sent above, so the loop adds
                                            // copies minus one. With 3 copies and a one-page group
                                            // A, the output is A A A.
                                            igpFPTemp2 = _igpFixedPageList[_igpFixedPageList.Count - 2];

                                            // Each extra copy is a new page from the communicator,
                                            // given the source's ticket and filled by CopyFrom,
                                            // rather than the buffered page object sent again.
                                            IGPFixedPage igpFP2 = _igpPrintCommunicator.GetNewIGPFixedPage();
                                            igpFP2.PartPrintTicket = igpFPTemp2.PartPrintTicket;

                                            if (GPResult.FAILED(gpResult = igpFP2.CopyFrom(igpFPTemp2)))
                                            { break; }

                                            if (GPResult.FAILED(gpResult = _igpPrintWriter.SendFP(igpFP2)))
                                            { break; }
                                        }

                                        igpFPTemp2 = _igpFixedPageList[_igpFixedPageList.Count - 1];

                                        IGPFixedPage igpFP1 = _igpPrintCommunicator.GetNewIGPFixedPage();
                                        igpFP1.PartPrintTicket = igpFPTemp2.PartPrintTicket;

                                        if (GPResult.FAILED(gpResult = igpFP1.CopyFrom(igpFPTemp2)))
                                        { break; }

                                        if (GPResult.FAILED(gpResult = _igpPrintWriter.SendFP(igpFP1)))
                                        { break; }
                                    }

                                    // Emptied after each repeated group, so the next group's
                                    // indexes count from an empty list and FilterFinished has
                                    // nothing left to replay for completed groups.
                                    _igpFixedPageList.Clear();
                                }
                            }

                            gpResult.ErrorCode = GPResult.S_OK;
				        }

                        #endregion N Copies
			        }
				}
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFP(...) :- " + e.ToString();
            }

            return gpResult;
        }
		#endregion ProcessFP

		#region FilterFinished
		/// <summary>
		/// Sends what ProcessFP left buffered after the last part, plus the remaining copies for
		/// the buffered pages. It starts at S_FALSE and returns that unchanged when the run had
		/// already failed; an empty buffer gives S_OK.
		/// </summary>
		private GPResult
		FilterFinished(GPResult gpFilterResult)
		{
			GPResult gpResult = new GPResult(string.Empty, GPResult.S_FALSE);

            try
            {
                if (GPResult.FAILED(gpFilterResult))
                { }
                else if (0 == _igpFixedPageList.Count)
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                }
                else
                {
                    //ugly hack to work around the problem of printer not picking two sided printing.
                    // add a blank page in case of odd page when two sided printing is enabled.
                    if ((0 != (_igpFixedPageList.Count % GPDevmode.c_unDUPLEX_STATE_ENABLED)) &&
                         (GPDevmode.c_unDUPLEX_STATE_ENABLED == _unDuplexState))
                    {
                        // This last page has not been sent yet, because its group was incomplete
                        // in ProcessFP; it goes out before the blank page.
                        IGPFixedPage igpFPTemp = _igpFixedPageList[_igpFixedPageList.Count - 1];

                        // Add IGPFixedPage
                        if (GPResult.FAILED(gpResult = _igpPrintWriter.SendFP(igpFPTemp)))
                        { return gpResult; }

                        // The blank page is built as FixedPage XAML with the same width and height
                        // as the last buffered page.
                        string strFixedPageXAML = string.Format(CultureInfo.InvariantCulture,
                                                                @"<FixedPage Width=""{0}"" Height=""{1}"" xmlns=""http://schemas.microsoft.com/xps/2005/06"" xml:lang=""und""/>",
                                                                igpFPTemp.Width, igpFPTemp.Height);

                        IGPFixedPage igpFixedPage = _igpPrintCommunicator.GetNewIGPFixedPage();

                        igpFixedPage.IsPhysicalPage = false;
                        if (GPResult.FAILED(gpResult = igpFixedPage.SetFixedPageXAML(strFixedPageXAML)) ||
                            GPResult.FAILED(gpResult = _igpPrintWriter.SendFP(igpFixedPage)))
                        { return gpResult; }

                        // Added to the buffer so each replayed copy below also carries the blank
                        // page.
                        _igpFixedPageList.Add(igpFixedPage);
                    }

                    // (nCopies - 1) == first copy is always sent.
                    for (int i = 1; i < _nCopies; ++i)
                    {
                        // Replays the whole buffer in order for each extra copy. Pages A and B
                        // with 3 copies give A B sent in ProcessFP, then A B A B here. In
                        // force-uncollated mode, only the trailing group is still buffered.
                        for (int j = 0; j < _igpFixedPageList.Count; ++j)
                        {
                            IGPFixedPage igpFP = _igpPrintCommunicator.GetNewIGPFixedPage();
                            igpFP.PartPrintTicket = _igpFixedPageList[j].PartPrintTicket;

                            if (GPResult.FAILED(gpResult = igpFP.CopyFrom(_igpFixedPageList[j])))
                            { break; }

                            if (GPResult.FAILED(gpResult = _igpPrintWriter.SendFP(igpFP)))
                            { break; }
                        }
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "FilterFinished(...) :- " + e.ToString();
            }

			return gpResult;
		}

		#endregion FilterFinished

        #region Printing Only.

        /// <summary>
        /// Set only when StartPrinting reaches the end of the parts, and zero before that.
        /// </summary>
        public int TotalColorPageCount
        {
            get { return _nTotalColorPageCount; }
        }

        public int TotalBWPageCount
        {
            get { return _nTotalBWPageCount; }
        }

        #endregion Printing Only.

        #endregion Send To Driver
    }
}
