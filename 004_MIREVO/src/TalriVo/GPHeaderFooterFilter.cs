/*
 * Runs as one stage of a print pipeline that pulls XPS parts from a queue and forwards
 * document-sequence and document parts unchanged. When the devmode asks for header and footer
 * removal and no listed multi-page N-up layout is chosen, it also checks each fixed page and marks
 * it as removed if its text is only header and footer lines. InititalizeFilter must store the
 * communicator, reader and writer before StartOperation runs the dequeue loop. For each page,
 * glyphs near the top and bottom are grouped into lines, trimmed to consistent runs and counted
 * against all elements. The band limits are fields that carry over and move one way across pages.
 */
using System;
using System.Windows;
using System.Windows.Documents;
using System.Collections;
using System.Collections.Generic;

namespace TalriVo
{
    /// <summary>
    /// Defined GPHeaderFooterFilter class 
    /// </summary>
    internal class GPHeaderFooterFilter : MIREVO.IGPPipelineFilter, MIREVO.IGPEscape
    {
        // Member Variables
        //
        private double _dHeaderRange = 96.0;
        /// <summary>
        /// Footer band depth measured up from the page bottom. GetFooterElements takes glyphs whose
        /// top lies below FixedPageHeight minus this value minus 30. GetFooterGlyphsList overwrites
        /// it with _dCurBottomValue after each analysed page, so the value carries forward to the
        /// next page.
        /// </summary>
        private double _dFooterRange = 96.0;
        /// <summary>
        /// Running limit for where the last header line may end. RemoveNonHeaderElements discards
        /// the header when its last line ends more than 0.5 below this value. SetCurrentTopvalue
        /// only ever lowers it with Math.Min, so it never grows back during a run.
        /// </summary>
        private double _dCurTopValue = 96.0;
        /// <summary>
        /// Running footer threshold compared against line tops. SetCurrentBottomvalue only raises
        /// it with Math.Max. GetFooterGlyphsList keeps only footer lines whose top lies below it,
        /// and RemoveNonFooterElements compares the bottom-most line against FixedPageHeight minus
        /// this value.
        /// </summary>
        private double _dCurBottomValue = 96.0;
        /// <summary>
        /// Encoded removed-text element Uid, built once in StartOperation before any part is
        /// dequeued; SetHeaderFooterUid stamps it onto glyphs.
        /// </summary>
        private string _strRemElementUid = string.Empty;
        // Private interface Variables
        //
        private bool _bShutdownFilter = false;
        /// <summary>
        /// Filled by InititalizeFilter; StartOperation dequeues every part from it, so
        /// InititalizeFilter must succeed before the loop starts.
        /// </summary>
        private MIREVO.IGPQueueReader _igpQueueReader = null;
        /// <summary>
        /// Every part that is processed without error, changed or not, is forwarded through this
        /// writer by one of the Process methods.
        /// </summary>
        private MIREVO.IGPQueueWriter _igpQueueWriter = null;
        /// <summary>
        /// Kept so that ProcessFDS can read the devmode from the property bag when a sequence part
        /// arrives.
        /// </summary>
        private MIREVO.IGPPipelineCommunicator _igpFilterCommunicator = null;
        /// <summary>
        /// Decides whether ProcessFP analyses pages. Only ProcessFDS sets it, and its value then
        /// holds for every page that follows that sequence part.
        /// </summary>
        private bool _bIsFilterEnabled = false;
        /// <summary>
        /// Set by SetHeaderFooterUid once it has stamped at least one line list.
        /// </summary>
        private bool _bIsChanged = false;

        #region Main Filter events

        /// <summary>
        /// This function would be called to process the FDS object.
        /// </summary>
        /// <param name="igpFDS">An instance of IGPFixedDocumentSequence</param>
        /// <returns>S_OK if successful. Else, an Error message would be returned</returns>
        private MIREVO.GPResult ProcessFDS(MIREVO.IGPFixedDocumentSequence igpFDS)
        {
            // The devmode is read with a hard cast from the property bag under the key shown. A
            // missing key or an entry of another type throws, which is reported as E_EXCEPTION,
            // and the sequence part is then not forwarded.
            MIREVO.GPResult gpfilterResult = new MIREVO.GPResult();

            try
            {
                MIREVO.GPDevmode _GPDM = (MIREVO.GPDevmode)((Dictionary<string, object>)_igpFilterCommunicator.PropertyBag)["GP DEVMODE PROPERTY"];
                // Removal is switched on only when the rules profile flag is exactly 1; any other
                // value leaves the flag as it already was.
                if (1 == _GPDM.Devmode.RulesProfile.RulesDev.bRemoveHeaderFooter)
                {
                    this._bIsFilterEnabled = true;
                }

                // Multi-up layouts override the rules profile: for the 2, 4, 6, 9 and 16
                // pages-per-sheet values the filter is turned off even when removal was requested.
                MIREVO.GPDevmode.EPagesPerSheet ePPS = _GPDM.Devmode.Features.NUp.eNUp;
                if (ePPS == MIREVO.GPDevmode.EPagesPerSheet.eTwoUp ||
                   ePPS == MIREVO.GPDevmode.EPagesPerSheet.eFourUp ||
                   ePPS == MIREVO.GPDevmode.EPagesPerSheet.eSixUp ||
                   ePPS == MIREVO.GPDevmode.EPagesPerSheet.eNineUp ||
                   ePPS == MIREVO.GPDevmode.EPagesPerSheet.eSixteenUp)
                {
                    this._bIsFilterEnabled = false;
                }

                // The sequence part itself is never altered. The writer's result becomes this
                // method's result, so a failed send makes StartOperation leave its loop.
                gpfilterResult = this._igpQueueWriter.SendFDS(igpFDS);
            }
            catch (Exception _ge)
            {
                gpfilterResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpfilterResult.ErrorMessage = "ProcessFDS(...) :- " + _ge.ToString();

                return gpfilterResult;
            }

            return gpfilterResult;
        }

        /// <summary>
        /// This function would be called to process the FD object.
        /// </summary>
        /// <param name="igpFD">An instance of IGPFixedDocument</param>
        /// <returns>S_OK if successful. Else, an Error message would be returned</returns>
        private MIREVO.GPResult ProcessFD(MIREVO.IGPFixedDocument igpFD)
        {
            MIREVO.GPResult gpfilterResult = new MIREVO.GPResult();

            try
            {
                // Document parts pass straight through; no field is read or changed here.
                gpfilterResult = this._igpQueueWriter.SendFD(igpFD);
            }
            catch (Exception _ge)
            {
                gpfilterResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpfilterResult.ErrorMessage = "ProcessFD(...) :- " + _ge.ToString();

                return gpfilterResult;
            }

            return gpfilterResult;
        }

        /// <summary>
        /// This function would be called to process the FP object.
        /// </summary>
        /// <param name="igpFP">An instance of IGPFixedPage</param>
        /// <returns>S_OK if successful. Else, an Error message would be returned</returns>
        private MIREVO.GPResult ProcessFP(MIREVO.IGPFixedPage igpFP)
        {
            MIREVO.GPResult gpfilterResult = new MIREVO.GPResult();

            try
            {
                // S_FALSE is only a starting value; every path that reaches SendFP overwrites it.
                gpfilterResult.ErrorCode = MIREVO.GPResult.S_FALSE;

                if (_bIsFilterEnabled)
                {
                    MIREVO.GPFPFixedPage FixedPageObject = null;
                    // Reading page content needs the extended interface. Without it the page is
                    // reported as E_FAIL and is returned before SendFP, so it is not forwarded.
                    MIREVO.IGPFixedPageExt igpFPExt = igpFP as MIREVO.IGPFixedPageExt;
                    if (null == igpFPExt)
                    {
                        gpfilterResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                        gpfilterResult.ErrorMessage = "GPPrintOnlyText: ProcessFP :- igfp is not of type IGPFPExt";
                        return gpfilterResult;
                    }

                    // Get Fixed page Container Object
                    if (MIREVO.GPResult.FAILED(gpfilterResult = igpFPExt.GetGPFPFixedPage(out FixedPageObject)))
                        return gpfilterResult;
                    // Pages whose Uid already starts with this prefix, compared ignoring case,
                    // skip the analysis but are still stored back and forwarded below.
                    if (!FixedPageObject.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                    {
                        bool bIsOnlyHeadernFooter = false;
                        // The flag starts false and only the analysis sets it true, so any early
                        // return inside the analysis leaves the page unmarked.
                        if (MIREVO.GPResult.FAILED(gpfilterResult = RemoveOnlyHeaderFooterPage(FixedPageObject, ref bIsOnlyHeadernFooter)))
                            return gpfilterResult;

                        if (bIsOnlyHeadernFooter)
                        {
                            GPUTIL.GPPageUIDStruct gppageUidStruct;
                            // The page Uid goes through the decoder and then the encoder so that
                            // only PageState is altered before the new Uid is built.
                            if (MIREVO.GPResult.FAILED(gpfilterResult = GPUTIL.GPPageDecoderEncoder.DecodePageUid(FixedPageObject.Uid, out gppageUidStruct)))
                                return gpfilterResult;
                            gppageUidStruct.PageState = GPUTIL.EPageState.eGPRemovedPage;
                            string strGPPageUID = string.Empty;
                            if (MIREVO.GPResult.FAILED(gpfilterResult = GPUTIL.GPPageDecoderEncoder.EncodePageUid(gppageUidStruct, out strGPPageUID)))
                                return gpfilterResult;
                            FixedPageObject.Uid = strGPPageUID;
                            // The description attached to the removed page is taken from the
                            // resources.
                            igpFP.PageRemovedDescription = Properties.Resources.IDS_HEADERFOOTERFILTER_REMOVED_DESCRIPTION;
                        }
                    }
                    // The page container is stored back whether or not its Uid was changed above.
                    if (MIREVO.GPResult.FAILED(gpfilterResult = igpFPExt.SetGPFPFixedPage(FixedPageObject)))
                        return gpfilterResult;
                }

                // Forwarding happens whether or not the filter is enabled. The code returned by
                // SendFP is then replaced by S_OK, so for pages only an exception or an earlier
                // failure ends the loop in StartOperation.
                gpfilterResult = this._igpQueueWriter.SendFP(igpFP);
                gpfilterResult.ErrorCode = MIREVO.GPResult.S_OK;
            }
            catch (Exception _ge)
            {
                gpfilterResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpfilterResult.ErrorMessage = "ProcessFP(...) :- " + _ge.ToString();
                return gpfilterResult;
            }

            return gpfilterResult;
        }

        /// <summary>
        /// ProcessFP is done.
        /// </summary>
        /// <param name="gpFilterResult">The filter operation's result</param>
        /// <returns>Whether the operation was successful</returns>
        private static MIREVO.GPResult FilterFinished(MIREVO.GPResult gpFilterResult)
        {
            // Returns S_OK without reading gpFilterResult; the try block holds only an assignment.
            MIREVO.GPResult gpResult = new MIREVO.GPResult();
            try
            {
                gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }

            catch (Exception _ge)
            {
                gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "FilterFinished(...) :- " + _ge.ToString();
                return gpResult;
            }

            return gpResult;
        }

        /// <summary>
        /// This function would be called to remove header and footer elements
        /// of the fixed page.
        /// </summary>
        /// <param name="FixedPageObject">The Fixed page object which has a glyph needed to be removed </param>
        /// <param name="bIsOnlyHeadernFooter">The is Only Headern Footer page.</param>
        /// <returns>S_OK; if the glyph is removed successfully; Else, S_FALSE</returns>
        public MIREVO.GPResult RemoveOnlyHeaderFooterPage(MIREVO.GPFPFixedPage FixedPageObject, ref bool bIsOnlyHeadernFooter)
        {
            MIREVO.GPResult _gpResult = new MIREVO.GPResult();

            try
            {
                // S_FALSE is what every early return that is not a failure reports; S_OK is set
                // only after all three count tests have passed.
                _gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;

                //Get all the elements with white path's removed
                List<MIREVO.GPFPElement> gpUIElementList;
                // White paths are left out first so that they do not count as body content in the
                // comparisons below.
                if (MIREVO.GPResult.FAILED(_gpResult = UIElementManager.GetAllElementsWithoutWhitePaths(FixedPageObject,
                                                                                                        out gpUIElementList)))
                    return _gpResult;

                // An empty page is left unmarked: bIsOnlyHeadernFooter keeps whatever value the
                // caller passed in.
                if (0 == gpUIElementList.Count)
                    return _gpResult;

                //Get Header element list
                List<MIREVO.GPFPGlyphElement> gpHeaderElementList = new List<MIREVO.GPFPGlyphElement>();
                // Header candidates are chosen by glyph top alone: a glyph counts if its top lies
                // above _dHeaderRange plus 30.
                if (MIREVO.GPResult.FAILED(_gpResult = GetHeaderElements(gpUIElementList,
                                                                            out gpHeaderElementList)))
                    return _gpResult;

                //Get Footer element list
                List<MIREVO.GPFPGlyphElement> gpFooterElementList = new List<MIREVO.GPFPGlyphElement>();
                // Footer candidates are glyphs whose top lies below FixedPageHeight minus
                // _dFooterRange minus 30. With the starting 96 on a page 1056 high, that means
                // below 930.
                if (MIREVO.GPResult.FAILED(_gpResult = GetFooterElements(gpUIElementList, FixedPageObject.FixedPageHeight,
                                                                           out gpFooterElementList)))
                    return _gpResult;

                //If non-header and non-footer elements found return.
                if (gpFooterElementList.Count + gpHeaderElementList.Count < gpUIElementList.Count)
                {
                    // This first test uses the raw band counts. Elements that are not glyphs never
                    // enter either list, so such an element, or a glyph between the two bands, can
                    // make the sum fall short of the total.
                    bIsOnlyHeadernFooter = false;
                    return _gpResult;
                }

                //Sort the Glyphs y-wise
                if (MIREVO.GPResult.FAILED(_gpResult = UIElementManager.SortGlyphListYOrder(gpHeaderElementList,
                                                                                        out gpHeaderElementList)))
                    return _gpResult;

                //Get the Header lines
                ArrayList gpHeaderLINEList;
                // The header glyphs must be sorted by Y first, since GetHeaderFooterLines only
                // merges a glyph with the glyphs that follow it.
                if (MIREVO.GPResult.FAILED(_gpResult = GetHeaderFooterLines(gpHeaderElementList,
                                                                                out gpHeaderLINEList)))
                    return _gpResult;

                //Get the header Glyphs list in a page
                ArrayList gpHeaderGlyphList;
                // Trims the lines to the consistent run that starts at the top, and updates
                // _dCurTopValue and _dHeaderRange for later pages.
                if (MIREVO.GPResult.FAILED(_gpResult = GetHeaderGlyphsList(gpHeaderLINEList,
                                                                            out gpHeaderGlyphList)))
                    return _gpResult;

                //Get no of header glyph elements.
                int nHeaderElementsCount = 0;
                // Counts the header glyphs that survived trimming, which is the sum of the line
                // list sizes.
                foreach (List<MIREVO.GPFPGlyphElement> _glyph_line in gpHeaderGlyphList)
                {
                    for (int i = 0; i < _glyph_line.Count; i++)
                    {
                        ++nHeaderElementsCount;
                    }
                }

                // Second test: the trimmed header count against the untrimmed footer count. A page
                // fails here when trimming dropped header lines that were not also in the footer
                // band.
                if (gpFooterElementList.Count + nHeaderElementsCount < gpUIElementList.Count)
                {
                    bIsOnlyHeadernFooter = false;
                    return _gpResult;
                }

                //Sort footer elements
                if (MIREVO.GPResult.FAILED(_gpResult = UIElementManager.SortGlyphListYOrder(gpFooterElementList,
                                                                                        out gpFooterElementList)))
                    return _gpResult;

                //Get the Footer lines
                ArrayList gpFooterLINEList = new ArrayList();
                // Same grouping as for the header, applied to the Y-sorted footer glyphs.
                if (MIREVO.GPResult.FAILED(_gpResult = GetHeaderFooterLines(gpFooterElementList,
                                                                                out gpFooterLINEList)))
                    return _gpResult;

                //Reverse List
                ArrayList reverseList = new ArrayList();
                // Lines come out in top-to-bottom order. Reversing them puts the line nearest the
                // page bottom first, which RemoveNonFooterElements and SetCurrentBottomvalue rely
                // on: index 0 is the bottom-most line and the last index is the line nearest the
                // body.
                for (int i = gpFooterLINEList.Count - 1; i > -1; i--)
                {
                    reverseList.Add(gpFooterLINEList[i]);
                }
                gpFooterLINEList = reverseList;

                //Get Footer Glyph list
                ArrayList gpFooterGlyphList = new ArrayList();
                // Trims the footer lines from the bottom upward, raises _dCurBottomValue and
                // _dFooterRange, and keeps only lines below the new threshold.
                if (MIREVO.GPResult.FAILED(_gpResult = GetFooterGlyphsList(gpFooterLINEList, FixedPageObject.FixedPageHeight,
                                                                            out gpFooterGlyphList)))
                    return _gpResult;

                int nFooterElementsCount = 0;
                foreach (List<MIREVO.GPFPGlyphElement> _glyph_line in gpFooterGlyphList)
                {
                    for (int i = 0; i < _glyph_line.Count; i++)
                    {
                        ++nFooterElementsCount;
                    }
                }

                // Final test uses both trimmed counts. Example: a page of 20 elements with 3
                // header glyphs and 17 footer glyphs kept gives 20, which is not below 20, so the
                // page qualifies.
                if (nFooterElementsCount + nHeaderElementsCount < gpUIElementList.Count)
                {
                    bIsOnlyHeadernFooter = false;
                    return _gpResult;
                }
                // The page is marked only when at least one header or footer glyph was kept.
                if (0 < nHeaderElementsCount || 0 < nFooterElementsCount)
                {
                    bIsOnlyHeadernFooter = true;
                }
                _gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }

            catch (Exception _ge)
            {
                _gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                _gpResult.ErrorMessage = "GPHeaderFooterFilter_MarkHeaderFooter" + _ge.ToString();
                return _gpResult;
            }

            return _gpResult;
        }

        /// <summary>
        /// This function would be called to Get list of Glyphs contained in Footer lines
        /// </summary>
        /// <param name="FooterLineList">Lines contained in a Fixed Page</param>
        /// <param name="FixedPageObjectHeight">Height of a Fixed Page</param>
        /// <param name="FooterList">List of ArrayLists containing Footer elements</param>
        /// <returns>S_OK if successfully removes; else, S_FALSE</returns>
        private MIREVO.GPResult GetFooterGlyphsList(ArrayList FooterLineList, double FixedPageObjectHeight, out ArrayList FooterList)
        {
            MIREVO.GPResult _gpResult = new MIREVO.GPResult();
            // FooterList stays null if RemoveNonFooterElements fails or throws.
            FooterList = null;

            try
            {
                _gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;

                double dFooterLineTopValue = 0.0;

                // The trimmed or cleared list replaces FooterLineList for the rest of this method.
                if (MIREVO.GPResult.FAILED(_gpResult = RemoveNonFooterElements(ref FooterLineList, FixedPageObjectHeight)))
                    return _gpResult;

                FooterList = new ArrayList();
                // The threshold is set from the topmost kept line before filtering. Example: with
                // an old threshold of 96 and a top of 1000, it becomes max(96, 995) = 995, and
                // that line passes since 1000 > 995. An empty list returns S_FALSE and leaves the
                // threshold unchanged.
                if (MIREVO.GPResult.FAILED(_gpResult = SetCurrentBottomvalue(FooterLineList)))
                    return _gpResult;

                // The new threshold also becomes the footer band depth that GetFooterElements uses
                // on the next page.
                _dFooterRange = _dCurBottomValue;


                int nTotalPage = FooterLineList.Count;
                for (int j = 0; j < nTotalPage; j++)
                {
                    List<MIREVO.GPFPGlyphElement> gpCurrentFooterGlyphList = (List<MIREVO.GPFPGlyphElement>)FooterLineList[j];
                    // A failed top lookup stops the scan, and the failure is returned with the
                    // lines already added.
                    if (MIREVO.GPResult.FAILED(_gpResult = UIElementManager.GetTop(gpCurrentFooterGlyphList, out dFooterLineTopValue)))
                        break;

                    // Strictly greater: a line whose top equals the threshold is dropped.
                    if (dFooterLineTopValue > _dCurBottomValue)
                        FooterList.Add(gpCurrentFooterGlyphList);
                }

                if (!MIREVO.GPResult.FAILED(_gpResult))
                    _gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }

            catch (Exception _ge)
            {
                _gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                _gpResult.ErrorMessage = "GPHeaderFooterFilter_GetHeaderGlyphsList :- " + _ge.ToString();
                return _gpResult;
            }

            return _gpResult;
        }

        /// <summary>
        /// This function would be called to Get list of Glyphs contained in Header lines
        /// </summary>
        /// <param name="HeaderLineList">Lines contained in a Fixed Page</param>
        /// <param name="HeaderElementList">List of ArrayLists containing Header elements</param>
        /// <returns>S_OK if successfully removes; else, S_FALSE</returns>
        private MIREVO.GPResult GetHeaderGlyphsList(ArrayList HeaderLineList, out ArrayList HeaderElementList)
        {
            MIREVO.GPResult _gpResult = new MIREVO.GPResult();
            HeaderElementList = null;

            try
            {
                _gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;

                // Created before trimming, so a later failure leaves the caller an empty list
                // rather than null.
                HeaderElementList = new ArrayList();

                // Cuts the list after the last line that still matches the line before it in font
                // and spacing, or clears it if its position is out of range.
                if (MIREVO.GPResult.FAILED(_gpResult = RemoveNonHeaderElements(ref HeaderLineList)))
                    return _gpResult;
                // Uses the bottom of the last kept line to lower _dCurTopValue; an empty list
                // leaves it unchanged.
                if (MIREVO.GPResult.FAILED(_gpResult = SetCurrentTopvalue(HeaderLineList)))
                    return _gpResult;

                // The header band used by GetHeaderElements on the next page follows the running
                // top value.
                _dHeaderRange = _dCurTopValue;

                int nTotalPage = HeaderLineList.Count;
                // Copies every kept line; unlike the footer path, no further position test is
                // applied here.
                for (int j = 0; j < nTotalPage; j++)
                {
                    List<MIREVO.GPFPGlyphElement> gpCurrentHeaderGlyphList = (List<MIREVO.GPFPGlyphElement>)HeaderLineList[j];
                    HeaderElementList.Add(gpCurrentHeaderGlyphList);
                }

                if (!MIREVO.GPResult.FAILED(_gpResult))
                    _gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }

            catch (Exception _ge)
            {
                _gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                _gpResult.ErrorMessage = "GPHeaderFooterFilter_GetHeaderGlyphsList :- " + _ge.ToString();
                return _gpResult;
            }

            return _gpResult;
        }

        /// <summary>
        /// This function would be called to set the current Top value
        /// </summary>
        /// <param name="PageList">Page list</param>
        /// <returns>S_OK if successfully removes; else, S_FALSE</returns>
        private MIREVO.GPResult SetCurrentTopvalue(ArrayList PageList)
        {
            MIREVO.GPResult _gpResult = new MIREVO.GPResult();
            try
            {
                _gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;

                // An empty list returns S_FALSE with _dCurTopValue unchanged.
                if (0 == PageList.Count)
                    return _gpResult;

                List<MIREVO.GPFPGlyphElement> gpHeaderGlyphList1 = new List<MIREVO.GPFPGlyphElement>();
                // The last entry is the lowest header line, since the list is in top-to-bottom
                // order.
                gpHeaderGlyphList1 = (List<MIREVO.GPFPGlyphElement>)PageList[PageList.Count - 1];

                double dHeaderLineBottomValue1 = 0.0;

                if (MIREVO.GPResult.FAILED(_gpResult = UIElementManager.GetBottom(gpHeaderGlyphList1, out dHeaderLineBottomValue1)))
                    return _gpResult;

                // A bottom of zero or less is ignored. Example: with a current value of 96, a
                // bottom of 80 gives min(96, 80) = 80, while a bottom of 96.3 leaves 96.
                if (0 < dHeaderLineBottomValue1)
                {
                    double dTemp = Math.Min(_dCurTopValue, dHeaderLineBottomValue1);
                    _dCurTopValue = dTemp;
                }

                _gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }

            catch (Exception _ge)
            {
                _gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                _gpResult.ErrorMessage = "GPHeaderFooterFilter_SetCurrentTopvalue :- " + _ge.ToString();
                return _gpResult;
            }

            return _gpResult;
        }

        /// <summary>
        /// This function would be called to remove non-header elements
        /// </summary>
        /// <returns>S_OK if successfully removes; else, S_FALSE</returns>
        private MIREVO.GPResult RemoveNonHeaderElements(ref ArrayList PageList)
        {
            MIREVO.GPResult _gpResult = new MIREVO.GPResult();

            try
            {
                _gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;

                double dFontSize1 = 0.0;
                double dCurrentBottomvalue = 0.0;
                double dCurrentTopvalue = 0.0;
                double dNextTopvalue = 0.0;
                // dHeight is overwritten with each line's own height before any comparison, so the
                // starting 14 is never used.
                double dHeight = 14.0;
                double dFontSize2 = 0.0;

                // PageList.Count is read again on every pass, so cutting the list to i + 1 lines
                // ends the loop after this pass.
                for (int i = 0; i < PageList.Count; i++)
                {
                    List<MIREVO.GPFPGlyphElement> gpGlyphList1 = null;
                    gpGlyphList1 = (List<MIREVO.GPFPGlyphElement>)PageList[i];
                    if (MIREVO.GPResult.FAILED(_gpResult = UIElementManager.GetBottom(gpGlyphList1, out dCurrentBottomvalue)))
                        break;
                    if (MIREVO.GPResult.FAILED(_gpResult = UIElementManager.GetTop(gpGlyphList1, out dCurrentTopvalue)))
                        break;

                    // This line's height is the largest gap allowed before the next line.
                    dHeight = dCurrentBottomvalue - dCurrentTopvalue;

                    //Get the Font rendering Em size
                    MIREVO.GPFPGlyphElement gpGlyph1 = gpGlyphList1[0];
                    // Font URI and em size come from the first glyph of the line only; the line's
                    // other glyphs are not compared.
                    MIREVO.GPFPProperties gpGlyphProperties1;
                    gpGlyph1.GetProperties(out gpGlyphProperties1);
                    MIREVO.GPFPGlyphsProperties gpTemp1 = gpGlyphProperties1 as MIREVO.GPFPGlyphsProperties;
                    string sFilePath1 = string.Empty;
                    gpTemp1.GetFontUri(false, out sFilePath1);
                    gpTemp1.GetFontRenderingEMSize(false, out dFontSize1);

                    if (i + 1 < PageList.Count)
                    {
                        List<MIREVO.GPFPGlyphElement> gpGlyphList2 = (List<MIREVO.GPFPGlyphElement>)PageList[i + 1];
                        // The next line is sorted by X before its first glyph is read, so the
                        // glyph compared is its leftmost one.
                        if (MIREVO.GPResult.FAILED(_gpResult = UIElementManager.SortXOrder(gpGlyphList2,
                                                                                      out gpGlyphList2)))
                            break;
                        if (MIREVO.GPResult.FAILED(_gpResult = UIElementManager.GetTop(gpGlyphList2, out dNextTopvalue)))
                            break;

                        //Get the Font rendering Em size
                        MIREVO.GPFPGlyphElement gpGlyph2 = gpGlyphList2[0];
                        MIREVO.GPFPProperties gpGlyphProperties2;
                        gpGlyph2.GetProperties(out gpGlyphProperties2);
                        MIREVO.GPFPGlyphsProperties gpTemp2 = gpGlyphProperties2 as MIREVO.GPFPGlyphsProperties;
                        string sFilePath2 = string.Empty;
                        gpTemp2.GetFontUri(false, out sFilePath2);
                        gpTemp2.GetFontRenderingEMSize(false, out dFontSize2);

                        // Both this branch and the next cut the list after line i in the same way.
                        // The header therefore ends at line i when the em sizes differ, when the
                        // font URIs differ, or when the gap from this line's bottom to the next
                        // line's top is larger than this line's height. Example: bottom 40, height
                        // 12 and next top 60 give a gap of 20 > 12, so the later lines are
                        // dropped.
                        if (dFontSize1 != dFontSize2 && (dNextTopvalue - dCurrentBottomvalue) < dHeight)
                        {
                            ArrayList newlist = new ArrayList();
                            for (int k = 0; k < i + 1; k++)
                                newlist.Add(PageList[k]);

                            PageList = newlist;
                        }

                        else if (sFilePath1 != sFilePath2 || dFontSize1 != dFontSize2 || (dNextTopvalue - dCurrentBottomvalue) > dHeight)
                        {
                            ArrayList newlist = new ArrayList();
                            for (int k = 0; k < i + 1; k++)
                                newlist.Add(PageList[k]);

                            PageList = newlist;
                        }
                    }
                }

                if (!MIREVO.GPResult.FAILED(_gpResult))
                {

                    // An empty list skips the position test and still reports S_OK.
                    if (0 < PageList.Count)
                    {
                        List<MIREVO.GPFPGlyphElement> gpGlyphList1 = new List<MIREVO.GPFPGlyphElement>();
                        gpGlyphList1 = (List<MIREVO.GPFPGlyphElement>)PageList[PageList.Count - 1];
                        if (MIREVO.GPResult.FAILED(_gpResult = UIElementManager.GetBottom(gpGlyphList1, out dCurrentBottomvalue)))
                            return _gpResult;
                        if (MIREVO.GPResult.FAILED(_gpResult = UIElementManager.GetTop(gpGlyphList1, out dCurrentTopvalue)))
                            return _gpResult;
                        // The kept header is dropped entirely when its last line ends more than
                        // 0.5 below _dCurTopValue, or starts above the page top. Example: with 96,
                        // a last line ending at 110 clears the list because 96 < 109.5; one ending
                        // at 96.3 is kept.
                        if (_dCurTopValue < dCurrentBottomvalue - 0.5 || 0 > dCurrentTopvalue)
                            PageList.Clear();
                    }
                    _gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }

            catch (Exception _ge)
            {
                _gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                _gpResult.ErrorMessage = "HeaderFooterFilter_RemoveNonHeaderElements " + _ge.ToString();
                return _gpResult;
            }

            return _gpResult;
        }

        /// <summary>
        /// This function would be called to set the current Bottom value
        /// </summary>
        /// <param name="PageList">page list</param>
        /// <returns>S_OK if successfully removes; else, S_FALSE</returns>
        private MIREVO.GPResult SetCurrentBottomvalue(ArrayList PageList)
        {
            MIREVO.GPResult _gpResult = new MIREVO.GPResult();

            try
            {
                _gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;

                double dFooterTopValue = 0.0;
                List<MIREVO.GPFPGlyphElement> gpFooterGlyphList = null;
                // An empty list returns S_FALSE and leaves _dCurBottomValue unchanged.
                if (0 == PageList.Count)
                    return _gpResult;

                // After the reversal in RemoveOnlyHeaderFooterPage, the last entry is the footer
                // line nearest the body.
                gpFooterGlyphList = (List<MIREVO.GPFPGlyphElement>)PageList[PageList.Count - 1];
                if (MIREVO.GPResult.FAILED(_gpResult = UIElementManager.GetTop(gpFooterGlyphList, out dFooterTopValue)))
                    return _gpResult;

                // Puts the threshold 5 above that line's top and never lowers it. Example:
                // threshold 96 and top 1000 give max(96, 995) = 995.
                _dCurBottomValue = Math.Max(_dCurBottomValue, dFooterTopValue - 5);

                _gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }

            catch (Exception _ge)
            {
                _gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                _gpResult.ErrorMessage = "HeaderFooterFilter_SetCurrentBottomvalue(" + _ge.ToString();
                return _gpResult;
            }

            return _gpResult;
        }

        /// <summary>
        /// This function would be called to remove non-footer elements
        /// </summary>
        /// <returns>S_OK if successfully removes; else, S_FALSE</returns>
        private MIREVO.GPResult RemoveNonFooterElements(ref ArrayList FooterElements, double FixedPageObjectHeight)
        {
            MIREVO.GPResult _gpResult = new MIREVO.GPResult();

            try
            {
                _gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;

                double dCurrentFontsize = 0.0;
                double dCurrentTopvalue = 0.0;
                double dNextBottomvalue = 0.0;
                double dNextFontsize = 0.0;
                double dHeight = 14.0; // This is the default Height of any line in a para..Based on the observations from several xps docs

                // Walks from the bottom-most line upward. Count is read again on each pass, so
                // cutting the list to i + 1 lines ends the loop; the starting 14 in dHeight is
                // replaced before it is compared.
                for (int i = 0; i < FooterElements.Count; i++)
                {
                    List<MIREVO.GPFPGlyphElement> gpGlyphList1 = (List<MIREVO.GPFPGlyphElement>)FooterElements[i];
                    if (MIREVO.GPResult.FAILED(_gpResult = UIElementManager.GetTop(gpGlyphList1,
                                                                              out dCurrentTopvalue)))
                        break;
                    if (MIREVO.GPResult.FAILED(_gpResult = UIElementManager.GetBottom(gpGlyphList1,
                                                                             out dNextBottomvalue)))
                        break;

                    // dNextBottomvalue briefly holds this line's own bottom to give its height,
                    // then is reused for the next line's bottom.
                    dHeight = dNextBottomvalue - dCurrentTopvalue;

                    MIREVO.GPFPGlyphElement gpPreviousGlyph = gpGlyphList1[0];
                    MIREVO.GPFPProperties gpPreviousProperties;
                    gpPreviousGlyph.GetProperties(out gpPreviousProperties);
                    MIREVO.GPFPGlyphsProperties gpTemp = gpPreviousProperties as MIREVO.GPFPGlyphsProperties;
                    string sFilePath = string.Empty;
                    gpTemp.GetFontUri(false, out sFilePath);
                    gpTemp.GetFontRenderingEMSize(false, out dCurrentFontsize);

                    if (i + 1 < FooterElements.Count)
                    {
                        List<MIREVO.GPFPGlyphElement> gpGlyphList2 = null;
                        gpGlyphList2 = (List<MIREVO.GPFPGlyphElement>)FooterElements[i + 1];
                        if (MIREVO.GPResult.FAILED(_gpResult = UIElementManager.GetBottom(gpGlyphList2,
                                                                                     out dNextBottomvalue)))
                            break;

                        // Unlike the header path, the next line is not sorted by X, so its first
                        // glyph is the one that came first in Y order.
                        MIREVO.GPFPGlyphElement gpCurrentGlyph = gpGlyphList2[0];
                        MIREVO.GPFPProperties gpCurrentProperties;
                        gpCurrentGlyph.GetProperties(out gpCurrentProperties);
                        MIREVO.GPFPGlyphsProperties gpTemp2 = gpCurrentProperties as MIREVO.GPFPGlyphsProperties;
                        string sFilePath2 = string.Empty;
                        gpTemp2.GetFontUri(false, out sFilePath2);
                        gpTemp2.GetFontRenderingEMSize(false, out dNextFontsize);

                        if (sFilePath != sFilePath2
                                || dCurrentFontsize != dNextFontsize || dCurrentTopvalue - dNextBottomvalue > dHeight)
                        {
                            ArrayList newlist = new ArrayList();
                            for (int k = 0; k < i + 1; k++)
                                newlist.Add(FooterElements[k]);

                            FooterElements = newlist;
                        }
                    }
                }

                if (!MIREVO.GPResult.FAILED(_gpResult))
                {

                    if (0 < FooterElements.Count)
                    {
                        List<MIREVO.GPFPGlyphElement> gpGlyphList1 = (List<MIREVO.GPFPGlyphElement>)FooterElements[0];
                        if (MIREVO.GPResult.FAILED(_gpResult = UIElementManager.GetTop(gpGlyphList1,
                                                                               out dCurrentTopvalue)))
                            return _gpResult;

                        // The bottom-most kept line must start inside the footer zone measured up
                        // from the page bottom, with 0.5 of slack, or the whole list is dropped.
                        // Example: with height 1056 and threshold 96 it is kept only if its top is
                        // at least 960.5.
                        if (dCurrentTopvalue - 0.5 < FixedPageObjectHeight - _dCurBottomValue)
                            FooterElements.Clear();
                    }
                    _gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                }
            }

            catch (Exception _ge)
            {
                _gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                _gpResult.ErrorMessage = "HeaderFooterFilter_RemoveNonFooterElements " + _ge.ToString();
                return _gpResult;
            }

            return _gpResult;
        }

        /// <summary>
        /// This function would be called to filter header
        /// </summary>
        /// <returns>S_OK if successfully removes; else, S_FALSE</returns>
        private MIREVO.GPResult GetHeaderElements(List<MIREVO.GPFPElement> UIEList, out List<MIREVO.GPFPGlyphElement> HeaderList)
        {
            MIREVO.GPResult gpHResult = new MIREVO.GPResult();
            HeaderList = null;

            try
            {
                gpHResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                HeaderList = new List<MIREVO.GPFPGlyphElement>();

                // The loop visits every element; bFirstPass stays false throughout.
                int i = 0;
                bool bFirstPass = false;

                MIREVO.GPFPGlyphElement _gpGlyphElement = null;
                Rect FpGlyphBndRectInBounds = Rect.Empty;
                // Already S_OK before the scan, so the check after the loop only confirms it.
                gpHResult.ErrorCode = MIREVO.GPResult.S_OK;

                while (!bFirstPass && i < UIEList.Count)
                {
                    // Only glyph elements can become header candidates. Other element types are
                    // skipped here and still count toward the page total.
                    if ((MIREVO.GPFPElement)UIEList[i] is MIREVO.GPFPGlyphElement)
                    {
                        _gpGlyphElement = (MIREVO.GPFPGlyphElement)UIEList[i];
                        UIElementManager.GetGPFPGlyphRect(_gpGlyphElement, out FpGlyphBndRectInBounds);
                        // Band test on the glyph top only, with 30 added to the running range.
                        // Example: with 96 the limit is 126, so a glyph starting at Y 120 is taken
                        // even if it reaches further down.
                        if (FpGlyphBndRectInBounds.Y < _dHeaderRange + 30)
                            HeaderList.Add(_gpGlyphElement);
                    }
                    i++;
                }

                if (!MIREVO.GPResult.FAILED(gpHResult))
                    gpHResult.ErrorCode = MIREVO.GPResult.S_OK;
            }

            catch (Exception _ge)
            {
                gpHResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpHResult.ErrorMessage = "HeaderFooterFilter_GetHeaderElements ---" + _ge.ToString();
                return gpHResult;
            }
            return gpHResult;
        }

        /// <summary>
        /// This function would be called to filter footer
        /// </summary>
        /// <returns>S_OK if successfully removes; else, S_FALSE</returns>
        private MIREVO.GPResult GetFooterElements(List<MIREVO.GPFPElement> UIEList, double FixedPageHeight, out List<MIREVO.GPFPGlyphElement> FooterList)
        {
            MIREVO.GPResult _gpResult = new MIREVO.GPResult();
            FooterList = null;
            try
            {
                _gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                FooterList = new List<MIREVO.GPFPGlyphElement>();

                MIREVO.GPFPGlyphElement _gpGlyphElement = null;
                Rect FpGlyphBndRectInBounds = Rect.Empty;
                for (int i = 0; i < UIEList.Count; i++)
                {
                    // As with the header, only glyphs qualify; other elements are skipped here.
                    if ((MIREVO.GPFPElement)UIEList[i] is MIREVO.GPFPGlyphElement)
                    {
                        _gpGlyphElement = (MIREVO.GPFPGlyphElement)UIEList[i];
                        UIElementManager.GetGPFPGlyphRect(_gpGlyphElement, out FpGlyphBndRectInBounds);

                        // Strictly below the band start. Example: height 1056 and range 96 give
                        // 1056 - 96 - 30 = 930; a glyph with top 931 is taken, while one at 930 is
                        // not.
                        if (FpGlyphBndRectInBounds.Y > FixedPageHeight - _dFooterRange - 30)
                            FooterList.Add(_gpGlyphElement);
                    }
                }

                if (!MIREVO.GPResult.FAILED(_gpResult))
                    _gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }

            catch (Exception _ge)
            {
                _gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                _gpResult.ErrorMessage = "HeaderFooterFilter_GetFooterElements(...) :- " + _ge.ToString();
                return _gpResult;
            }
            return _gpResult;
        }

        /// <summary>
        /// This function would be called to filter Header or Footer Lines
        /// </summary>
        /// <returns>S_OK if successfully removes; else, S_FALSE</returns>
        private static MIREVO.GPResult GetHeaderFooterLines(List<MIREVO.GPFPGlyphElement> currentPageList, out ArrayList PageList)
        {
            MIREVO.GPResult gpPageResult = new MIREVO.GPResult();
            PageList = null;
            try
            {
                gpPageResult.ErrorCode = MIREVO.GPResult.S_FALSE;
                PageList = new ArrayList();

                // The input must already be sorted by Y. Each line starts at glyph i and takes in
                // the following glyphs only while they start above the line's running bottom edge.
                for (int i = 0; i < currentPageList.Count; i++)
                {
                    List<MIREVO.GPFPGlyphElement> gpTempList = new List<MIREVO.GPFPGlyphElement>();
                    MIREVO.GPFPGlyphElement Glyph1 = (MIREVO.GPFPGlyphElement)currentPageList[i];
                    Rect Rect1;

                    UIElementManager.GetGPFPGlyphRect(Glyph1, out Rect1);
                    // Despite its name, this holds the bottom edge (Y plus Height) of the line
                    // built so far.
                    double dFirstTopvalue = Rect1.Y + Rect1.Height;
                    gpTempList.Add(Glyph1);

                    for (int j = i + 1; j < currentPageList.Count; j++)
                    {
                        MIREVO.GPFPGlyphElement Glyph2 = (MIREVO.GPFPGlyphElement)currentPageList[j];
                        Rect Rect2;
                        UIElementManager.GetGPFPGlyphRect(Glyph2, out Rect2);
                        // Example: A at Y 10 with height 12 gives an edge of 22; B at Y 15 joins
                        // and moves the edge to 27; C at Y 30 starts a new line, giving [A, B] and
                        // [C].
                        if (Rect2.Y < dFirstTopvalue)
                        {
                            gpTempList.Add(Glyph2);
                            dFirstTopvalue = Math.Max(dFirstTopvalue, Rect2.Y + Rect2.Height);
                            // Moving i forward makes the outer loop resume after the glyphs taken
                            // in, rather than starting a new line from each of them.
                            i = j;
                        }
                        else
                        {
                            // Set one back because the outer loop's i++ then lands on the glyph
                            // that starts the next line.
                            i = j - 1;
                            break;
                        }
                    }
                    if (MIREVO.GPResult.FAILED(gpPageResult))
                        break;

                    PageList.Add(gpTempList);
                    gpPageResult.ErrorCode = MIREVO.GPResult.S_OK;
                }

                if (!MIREVO.GPResult.FAILED(gpPageResult))
                    gpPageResult.ErrorCode = MIREVO.GPResult.S_OK;
            }

            catch (Exception _ge)
            {
                gpPageResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                gpPageResult.ErrorMessage = "HeaderFooterFilter_GetHeaderFooterLines--" + _ge.ToString();

                return gpPageResult;
            }
            return gpPageResult;
        }

        /// <summary>
        /// This function would be called to set uid for headers and Footers
        /// </summary>
        /// <returns>S_OK if successfully removes; else, S_FALSE</returns>
        private MIREVO.GPResult SetHeaderFooterUid(ArrayList HeaderFooterList)
        {
            MIREVO.GPResult _gpResult = new MIREVO.GPResult();

            try
            {
                _gpResult.ErrorCode = MIREVO.GPResult.S_FALSE;

                Glyphs gpGlyph = null;

                for (int i = 0; i < HeaderFooterList.Count; i++)
                {
                    // Items must be lists of WPF Glyphs; any other item type throws on this cast.
                    List<Glyphs> gpGlyphList = (List<Glyphs>)HeaderFooterList[i];
                    for (int j = 0; j < gpGlyphList.Count; j++)
                    {
                        gpGlyph = gpGlyphList[j];
                        // Every glyph in every line gets the same removed-element Uid that was
                        // encoded in StartOperation.
                        gpGlyph.Uid = _strRemElementUid;
                    }
                    // Set for each line, so it stays unchanged only for an empty list.
                    this._bIsChanged = true;
                }
                _gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }

            catch (Exception _ge)
            {
                _gpResult.ErrorCode = MIREVO.GPResult.S_OK;
                _gpResult.ErrorMessage = "GPHeaderFooterFilter_SetHeaderFooterUid" + _ge.ToString();
                return _gpResult;
            }

            return _gpResult;
        }

        #endregion

        #region IGPPipelineFilter Members
        public MIREVO.GPResult InititalizeFilter(MIREVO.IGPPipelineCommunicator iFilterCommunicator)
        {
            MIREVO.GPResult _gpResult = new MIREVO.GPResult();

            try
            {
                // A null communicator is rejected with E_INVALIDARG before any field is set.
                if (null == iFilterCommunicator)
                {
                    _gpResult.ErrorCode = MIREVO.GPResult.E_INVALIDARG;
                    _gpResult.ErrorMessage = "Invalid Filter Communicator interface";
                    return _gpResult;
                }
                // Stored before the reader and writer are requested, so it stays set even if one
                // of those requests fails.
                this._igpFilterCommunicator = iFilterCommunicator;

                // Get the Reader and Writer
                if (MIREVO.GPResult.FAILED(_gpResult = iFilterCommunicator.RequestReader(out this._igpQueueReader)))
                    return _gpResult;

                // The writer is requested only after the reader request succeeded, and the result
                // of the last request is returned.
                if (MIREVO.GPResult.FAILED(_gpResult = iFilterCommunicator.RequestWriter(out this._igpQueueWriter)))
                    return _gpResult;
            }

            catch (Exception _ge)
            {
                _gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                _gpResult.ErrorMessage = "InitializeFilter(...) :- " + _ge.ToString();

                return _gpResult;
            }

            return _gpResult;
        }

        public MIREVO.GPResult PopulateUIElements(out List<MIREVO.GPUIElement> uiElementsList)
        {
            // This filter supplies no UI elements: it returns E_NOTIMPL with a null list.
            MIREVO.GPResult _gpResult = new MIREVO.GPResult();
            uiElementsList = null;

            _gpResult.ErrorCode = MIREVO.GPResult.E_NOTIMPL;
            return _gpResult;
        }

        /// <summary>
        /// Call on User Cancel
        /// </summary>
        /// <returns></returns>
        public MIREVO.GPResult ShutdownFilter()
        {
            MIREVO.GPResult _gpResult = new MIREVO.GPResult();

            try
            {
                // StartOperation tests this flag before each dequeue, so the part in progress
                // finishes and no further part is read.
                this._bShutdownFilter = true;
                _gpResult.ErrorCode = MIREVO.GPResult.S_OK;
            }

            catch (Exception _ge)
            {
                _gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                _gpResult.ErrorMessage = "ShutdownFilter(...) :- " + _ge.ToString();
                return _gpResult;
            }

            return _gpResult;
        }


        public MIREVO.GPResult StartOperation()
        {
            MIREVO.GPResult _gpResult = new MIREVO.GPResult();
            MIREVO.IGPXPSData igpXPSData = null;
            try
            {
                // The removed-element Uid is built once per run: decoded from an empty string,
                // given the removed state, the filter-criteria request type and the text element
                // type, then encoded into _strRemElementUid. If either step fails, the loop never
                // runs and that result is returned.
                GPUTIL.GPElementUidStruct _ElementUid = new GPUTIL.GPElementUidStruct();
                if (MIREVO.GPResult.SUCCEEDED(_gpResult = GPUTIL.GPElementDecoderEncoder.DecodeElementUid(string.Empty,
                                                                                                          out _ElementUid)))
                {
                    _ElementUid.ElementState = GPUTIL.EElementState.eGPRemovedElement;
                    _ElementUid.RequestType = GPUTIL.EElementRequestType.eFilterCriteria;
                    _ElementUid.ElementType = GPUTIL.EElementType.eText;
                    if (MIREVO.GPResult.SUCCEEDED(_gpResult = GPUTIL.GPElementDecoderEncoder.EncodeElementUid(_ElementUid,
                                                                                                             out _strRemElementUid)))
                    {
                        // We are ready to process..
                        while (false == this._bShutdownFilter)
                        {
                            // Dequeue..
                            if (MIREVO.GPResult.FAILED(_gpResult = this._igpQueueReader.GetParts(out igpXPSData)) ||
                                null == igpXPSData)
                                break;

                            // Validate the Part Type
                            if (MIREVO.GPXPSPartType.eFDS == igpXPSData.PartType)
                            {
                                // The as casts give null when XPSPart is not the expected
                                // interface, and that null is passed on to the Process method.
                                MIREVO.IGPFixedDocumentSequence igpFDS = igpXPSData.XPSPart as MIREVO.IGPFixedDocumentSequence;
                                if (MIREVO.GPResult.FAILED(_gpResult = ProcessFDS(igpFDS))) break;
                            }
                            else if (MIREVO.GPXPSPartType.eFD == igpXPSData.PartType)
                            {
                                MIREVO.IGPFixedDocument igpFD = igpXPSData.XPSPart as MIREVO.IGPFixedDocument;
                                if (MIREVO.GPResult.FAILED(_gpResult = ProcessFD(igpFD))) break;
                            }
                            else if (MIREVO.GPXPSPartType.eFP == igpXPSData.PartType)
                            {
                                MIREVO.IGPFixedPage igpFP = igpXPSData.XPSPart as MIREVO.IGPFixedPage;
                                if (MIREVO.GPResult.FAILED(_gpResult = ProcessFP(igpFP))) break;
                            }
                            else
                            {
                                // Unknown data type
                                _gpResult.ErrorCode = MIREVO.GPResult.E_FAIL;
                                _gpResult.ErrorMessage = "Invalid GP XPS Part Type";
                                break;
                            }
                            igpXPSData = null;
                        }// End of while

                        // Called after every normal exit from the loop, including shutdown and
                        // errors. Its return value is discarded, so the last _gpResult from the
                        // loop is what this method returns.
                        FilterFinished(_gpResult);
                    }
                }
            }

            catch (Exception _ge)
            {
                _gpResult.ErrorCode = MIREVO.GPResult.E_EXCEPTION;
                _gpResult.ErrorMessage = "StartOperation(...) :- " + _ge.ToString();
                return _gpResult;
            }

            return _gpResult;
        }

        #endregion

        #region IGPUIChangesHandler Members

        /// <summary>
        /// This filter does not handle UI change notifications; both handlers return E_NOTIMPL
        /// without reading their arguments.
        /// </summary>
        public MIREVO.GPResult UpdatePagesUI(List<UInt32> selectedPagesList, MIREVO.EGPUpdateLocation eLocation)
        {
            MIREVO.GPResult _gpResult = new MIREVO.GPResult();
            _gpResult.ErrorCode = MIREVO.GPResult.E_NOTIMPL;
            return _gpResult;
        }

        public MIREVO.GPResult UpdateElementsUI(MIREVO.GPPageSelectedElements gpSelectedElements)
        {
            MIREVO.GPResult _gpResult = new MIREVO.GPResult();
            _gpResult.ErrorCode = MIREVO.GPResult.E_NOTIMPL;
            return _gpResult;
        }
        #endregion

        #region Implement Interface IGPEscape
        /// <summary>
        /// No escape IDs are supported; every call returns E_NOTIMPL whatever its arguments.
        /// </summary>
        public MIREVO.GPResult Escape(int nEscapeID, object[] objParameters)
        {
            MIREVO.GPResult _gpResult = new MIREVO.GPResult();
            _gpResult.ErrorCode = MIREVO.GPResult.E_NOTIMPL;
            return _gpResult;
        }

        #endregion                
    }
}
