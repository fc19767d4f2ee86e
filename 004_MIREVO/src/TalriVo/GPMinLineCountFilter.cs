/*
 * Screens the fixed pages of an XPS job taken from a pipeline queue and flags pages with too
 * little content, using a minimum line count read from the job's devmode. Every fixed document
 * sequence, document and page read from the queue is passed on to the writer. For a page,
 * MarkMinLineCountPages groups glyph runs into text lines by their vertical bands. If fewer lines
 * than the configured count are found, GetPercentage measures how much of the page area paths and
 * glyphs cover. At or below the limit, the page's Uid is re-encoded with the removed state and a
 * description is attached. InititalizeFilter must run before StartOperation, and the line count is
 * only set once a sequence part has been processed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using MIREVO;
using System.Windows.Xps.Packaging;
using System.Windows.Xps;
using System.Windows;
using TalriVo.Properties;
using System.Globalization;
using System.Windows.Markup;
using GPUTIL;
using System.Windows.Media;

namespace TalriVo
{
    /// <summary>
    /// One instance keeps per-job state across parts: the line count set while processing the
    /// sequence is applied to every page that follows.
    /// </summary>
    internal class GPMinLineCountFilter : IGPPipelineFilter, IGPEscape
    {
        /// <summary>
        /// Coverage limit in percent of page area. Pages covering more than this are kept even when
        /// they have few text lines.
        /// </summary>
        private double _dPercentageLimit = 6;

        /// <summary>
        /// Set by ShutdownFilter and checked by StartOperation before each read from the queue.
        /// </summary>
        private bool _bShutdownFilter;
        private IGPQueueReader _igpQueueReader;
        private IGPQueueWriter _igpQueueWriter;
        private IGPPipelineCommunicator _igpFilterCommunicator;
        /// <summary>
        /// Minimum number of text lines a page needs. It stays 0, and page screening stays off,
        /// unless the devmode enables the lines-per-page rule.
        /// </summary>
        private int _nLinesofText;
        /// <summary>
        /// Area of glyph runs reported as geometry, summed by MarkMinLineCountPages and then added
        /// and cleared by GetPercentage for the same page.
        /// </summary>
        private double dGlyphArea;

        public GPMinLineCountFilter()
        {
        }

        /// <summary>
        /// Reads the lines-per-page setting from the communicator's property bag, then forwards the
        /// sequence unchanged; the result returned is the writer's.
        /// </summary>
        private GPResult ProcessFDS(IGPFixedDocumentSequence igpFDS)
        {
            GPResult gpFilterResult = new GPResult();
            try
            {
                Dictionary<string, object> propertyBag = (Dictionary<string, object>)_igpFilterCommunicator.PropertyBag;
                // A missing key or an object of another type throws. The catch below turns this
                // into E_EXCEPTION, which stops StartOperation's loop.
                GPDevmode pDevmode = (GPDevmode)propertyBag["GP DEVMODE PROPERTY"];
                // Only a flag value of exactly 1 enables the rule; any other value leaves
                // _nLinesofText as it was.
                if (1 == pDevmode.Devmode.RulesProfile.RulesDev.bLinesPerPage)
                {
                    _nLinesofText = pDevmode.Devmode.RulesProfile.RulesDev.usLinesPerPage;
                }
                gpFilterResult = _igpQueueWriter.SendFDS(igpFDS);
            }
            catch (Exception ex)
            {
                gpFilterResult.ErrorCode = GPResult.E_EXCEPTION;
                gpFilterResult.ErrorMessage = "ProcessFDS(...) :- " + ex.ToString();
            }
            return gpFilterResult;
        }


        /// <summary>
        /// Document parts need no screening and are handed straight to the writer.
        /// </summary>
        private GPResult ProcessFD(IGPFixedDocument igpFD)
        {
            GPResult gpFilterResult = new GPResult();

            try
            {
                gpFilterResult = _igpQueueWriter.SendFD(igpFD);
            }
            catch (System.Exception ex)
            {
                gpFilterResult.ErrorCode = GPResult.E_EXCEPTION;
                gpFilterResult.ErrorMessage = "ProcessFD(...) :- " + ex.ToString();
            }
            return gpFilterResult;
        }
        /// <summary>
        /// Screens one page when the line rule is on, writes the possibly re-marked page object
        /// back, then sends the page on. Any failing step returns at once, and that page is not
        /// sent.
        /// </summary>
        private GPResult ProcessFP(IGPFixedPage igpFP)
        {
            GPResult gpFilterResult = new GPResult();

            try
            {
                // With the rule off (0 or negative), the page goes straight to SendFP.
                if (0 < _nLinesofText)
                {
                    GPFPFixedPage fixedPageObject;
                    // Only pages exposing the extended interface can be inspected; any other page
                    // fails with E_FAIL rather than passing through.
                    IGPFixedPageExt igpFixedPageExt = igpFP as IGPFixedPageExt;
                    if (igpFixedPageExt == null)
                    {
                        gpFilterResult.ErrorCode = GPResult.E_FAIL;
                        gpFilterResult.ErrorMessage = "GPPrintOnlyText: ProcessFP :- igfp is not of type IGPFPExt";
                        return gpFilterResult;
                    }
                    if (GPResult.FAILED(gpFilterResult = igpFixedPageExt.GetGPFPFixedPage(out fixedPageObject)))
                    {
                        return gpFilterResult;
                    }

                    // Pages whose Uid already starts with "GPRM_" (any case) are not analysed
                    // again, but are still written back and sent.
                    if (!fixedPageObject.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                    {
                        double percentage = 0;
                        Boolean isPageRemoved = false;
                        List<GPFPGlyphElement> lstGlyphs = new List<GPFPGlyphElement>();
                        // The empty list is replaced by the glyph list MarkMinLineCountPages
                        // fetches, and GetPercentage reuses that same list.
                        if (GPResult.FAILED(gpFilterResult = MarkMinLineCountPages(fixedPageObject, ref lstGlyphs, ref isPageRemoved)))
                        {
                            return gpFilterResult;
                        }
                        else if (isPageRemoved)
                        {
                            //  get the required percentage
                            if (GPResult.FAILED(gpFilterResult = GetPercentage(fixedPageObject, lstGlyphs, ref percentage)))
                            {
                                return gpFilterResult;
                            }

                            // Enough coverage keeps the page: it is sent as received and returns
                            // before the page object is written back.
                            if (percentage > _dPercentageLimit)
                            {
                                gpFilterResult.ErrorCode = GPResult.S_OK;
                                gpFilterResult = _igpQueueWriter.SendFP(igpFP);
                                return gpFilterResult;
                            }
                            // The Uid is decoded into its fields, its state is changed to removed
                            // and it is encoded again. Either codec failure returns before the Uid
                            // or the description change.
                            GPPageUIDStruct pageUidStruct;
                            if (GPResult.FAILED(gpFilterResult = GPPageDecoderEncoder.DecodePageUid(fixedPageObject.Uid, out pageUidStruct)))
                            {
                                return gpFilterResult;
                            }
                            pageUidStruct.PageState = EPageState.eGPRemovedPage;
                            string generatedUid;
                            if (GPResult.FAILED(gpFilterResult = GPPageDecoderEncoder.EncodePageUid(pageUidStruct, out generatedUid)))
                            {
                                return gpFilterResult;
                            }
                            fixedPageObject.Uid = generatedUid;
                            // The localized format string receives the configured line count as
                            // its argument.
                            igpFP.PageRemovedDescription = string.Format(CultureInfo.CurrentUICulture, Resources.IDS_MINLINECOUNT_REMOVED_DESCRIPTION, _nLinesofText);
                        }
                    }
                    // Make sure the modified FP is sent
                    if (GPResult.FAILED(gpFilterResult = igpFixedPageExt.SetGPFPFixedPage(fixedPageObject)))
                    {
                        return gpFilterResult;
                    }
                }

                // Reached for unscreened pages and after a successful write-back; the writer's
                // result becomes the page result.
                gpFilterResult = _igpQueueWriter.SendFP(igpFP);


            }
            catch (Exception ex)
            {
                gpFilterResult.ErrorCode = GPResult.E_EXCEPTION;
                gpFilterResult.ErrorMessage = "ProcessFP(...) :- " + ex.ToString();
            }
            return gpFilterResult;
        }

        /// <summary>
        /// Returns S_OK whatever result it is passed; only an exception from the check turns it
        /// into E_EXCEPTION.
        /// </summary>
        private static GPResult FilterFinished(GPResult gpFilterResult)
        {
            GPResult returnVal = new GPResult();

            try
            {
                GPResult.SUCCEEDED(gpFilterResult);
                returnVal.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                returnVal.ErrorCode = GPResult.E_EXCEPTION;
                returnVal.ErrorMessage = "FilterFinished(...) :- " + ex.ToString();
            }
            return returnVal;
        }

        #region IGPFilter Members

        /// <summary>
        /// Stores the communicator, which ProcessFDS later reads for the devmode, and obtains the
        /// queue reader and writer that StartOperation and every Process method depend on. A null
        /// communicator gives E_INVALIDARG and nothing is stored.
        /// </summary>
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
                    _igpFilterCommunicator = iFilterCommunicator;

                    // The writer is requested only when the reader request succeeded. Otherwise
                    // the reader's failure is returned and _igpQueueWriter stays null.
                    if (!GPResult.FAILED(gpResult = iFilterCommunicator.RequestReader(out _igpQueueReader)))
                    {
                        gpResult = iFilterCommunicator.RequestWriter(out _igpQueueWriter);
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "InitializeFilter(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// This filter adds no UI: the list is null and the result is E_NOTIMPL.
        /// </summary>
        public GPResult PopulateUIElements(out List<GPUIElement> uiElementsList)
        {
            GPResult gpFilterResult = new GPResult();

            uiElementsList = null;
            gpFilterResult.ErrorCode = GPResult.E_NOTIMPL;

            return gpFilterResult;
        }

        /// <summary>
        /// Only raises the flag. A StartOperation loop already running notices it before its next
        /// read, not while waiting inside GetParts.
        /// </summary>
        public GPResult ShutdownFilter()
        {
            GPResult returnVal = new GPResult();
            try
            {
                _bShutdownFilter = true;
                returnVal.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                returnVal.ErrorCode = GPResult.E_EXCEPTION;
                returnVal.ErrorMessage = "ShutdownFilter(...) :- " + ex.ToString();
            }

            return returnVal;
        }

        /// <summary>
        /// Pumps parts from the reader to the matching Process method until shutdown, a failed or
        /// empty read, a failed step or an unknown part type. It returns the last result, so a
        /// normal end reports the final successful read or send.
        /// </summary>
        public GPResult StartOperation()
        {
            GPResult gpFilterResult = new GPResult();

            try
            {
                IGPXPSData igpXPSParts = null;

                // The flag is read before each read, so a shutdown requested between parts ends
                // the loop without reading another part.
                while (!_bShutdownFilter)
                {
                    // A successful read that yields no part also ends the loop, without changing
                    // the successful result.
                    if (GPResult.FAILED(gpFilterResult = _igpQueueReader.GetParts(out igpXPSParts))
                        || igpXPSParts == null)
                    {
                        break;
                    }

                    if (GPXPSPartType.eFDS == igpXPSParts.PartType)
                    {
                        // The part is cast with "as", so a part whose object does not match its
                        // declared type reaches ProcessFDS as null.
                        IGPFixedDocumentSequence igpFDS = igpXPSParts.XPSPart as IGPFixedDocumentSequence;
                        if (GPResult.FAILED(gpFilterResult = ProcessFDS(igpFDS)))
                            break;
                    }
                    else if (GPXPSPartType.eFD == igpXPSParts.PartType)
                    {
                        IGPFixedDocument igpFD = igpXPSParts.XPSPart as IGPFixedDocument;
                        if (GPResult.FAILED(gpFilterResult = ProcessFD(igpFD)))
                            break;
                    }
                    else if (GPXPSPartType.eFP == igpXPSParts.PartType)
                    {
                        IGPFixedPage igpFP = igpXPSParts.XPSPart as IGPFixedPage;
                        if (GPResult.FAILED(gpFilterResult = ProcessFP(igpFP)))
                            break;
                    }
                    else
                    {
                        // Any part type other than sequence, document or page stops the whole
                        // operation with E_FAIL.
                        gpFilterResult.ErrorCode = GPResult.E_FAIL;
                        gpFilterResult.ErrorMessage = "Invalid GP XPS Part Type";
                        break;
                    }

                    // Cleared so each pass works only with the part fetched in that pass.
                    igpXPSParts = null;
                }


                // The outcome of FilterFinished does not change gpFilterResult; the loop's own
                // result is what is returned.
                GPResult.FAILED(FilterFinished(gpFilterResult));
            }
            catch (Exception ex)
            {
                gpFilterResult.ErrorCode = GPResult.E_EXCEPTION;
                gpFilterResult.ErrorMessage = "StartOperation(...) :- " + ex.ToString();
            }

            return gpFilterResult;
        }


        /// <summary>
        /// Page selection updates from the UI are not supported by this filter.
        /// </summary>
        public GPResult UpdatePagesUI(List<UInt32> selectedPagesList, EGPUpdateLocation eLocation)
        {
            GPResult gpResult = new GPResult();

            gpResult.ErrorCode = GPResult.E_NOTIMPL;

            return gpResult;
        }

        /// <summary>
        /// Element selection updates are likewise not supported.
        /// </summary>
        public GPResult UpdateElementsUI(GPPageSelectedElements gpSelectedElements)
        {
            GPResult gpResult = new GPResult();

            gpResult.ErrorCode = GPResult.E_NOTIMPL;

            return gpResult;
        }

        #endregion

        #region IGPEscape Members

        /// <summary>
        /// No escape IDs are handled; every call gets E_NOTIMPL.
        /// </summary>
        public GPResult Escape(int nEscapeID, object[] objParameters)
        {
            GPResult gpResult = new GPResult();

            gpResult.ErrorCode = GPResult.E_NOTIMPL;

            return gpResult;
        }

        #endregion


        /// <summary>
        /// Returns the percentage of area occupied by elements
        /// </summary>
        /// <param name="FixedPageObject"></param>
        /// <param name="PercentageValue"></param>
        /// <returns></returns>
        private GPResult GetPercentage(GPFPFixedPage FixedPageObject, List<GPFPGlyphElement> lstGlyphs, ref double PercentageValue)
        {
            GPResult gpResult = new GPResult();
            try
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
                double objectsArea = 0.0;
                List<GPFPPathElement> nonWhitePathElementsList = null;
                // Sums the area of non-white paths, adds glyph area, and turns the total into a
                // percentage of the page. It stops adding as soon as the limit is exceeded. A
                // failure listing the paths skips all of this and returns that failure with
                // PercentageValue unchanged.
                if (!GPResult.FAILED(gpResult = UIElementManager.GetNonWhitePathElements(
                    FixedPageObject, out nonWhitePathElementsList)))
                {
                    // Example: an 816 by 1056 page has area 861,696, so the 6 percent limit is
                    // crossed above about 51,702 units of covered area.
                    double pageArea = FixedPageObject.FixedPageHeight * FixedPageObject.FixedPageWidth;

                    for (int i = 0; i < nonWhitePathElementsList.Count; i++)
                    {
                        GPFPPathElement gpPathElement = nonWhitePathElementsList[i];
                        // Paths already marked with the "GPRM_" prefix do not count toward
                        // coverage.
                        if (gpPathElement.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                        {
                            continue;
                        }
                        List<Rect> boundRectsList = new List<Rect>();
                        // A failure reading a path's bounds stops the loop, and the failed result
                        // skips all later summing.
                        if (GPResult.FAILED(gpResult = UIElementManager.GetGPFPPathRects(gpPathElement, out boundRectsList)))
                        {
                            break;
                        }
                        Rect pageRect = new Rect(0, 0, FixedPageObject.FixedPageWidth, FixedPageObject.FixedPageHeight);
                        GPFPProperties gpPathProperties = null;
                        nonWhitePathElementsList[i].GetProperties(out gpPathProperties);
                        GPFPPathProperties gpPathPropertyObj = gpPathProperties as GPFPPathProperties;
                        GPFPStroke gpStroke = null;
                        gpPathPropertyObj.GetStroke(out gpStroke);
                        // Stroked paths are measured by the area of their parsed geometry; paths
                        // without a stroke are measured by their bounding rectangles below.
                        if (gpStroke != null)
                        {
                            GPFPPathData pathData = null;
                            gpPathPropertyObj.GetPathData(out pathData);
                            string sData = null;
                            pathData.GetDataString(false, out sData);
                            // A path with no data string adds nothing, and the percentage update
                            // for it is skipped too.
                            if (sData == null)
                            {
                                continue;
                            }

                            // Convert it to Geometry Object and get its area
                            GeometryConverter converter = new GeometryConverter();
                            // GeometryConverter parses the path markup syntax into a Geometry,
                            // whose GetArea gives the enclosed area rather than the bounding box.
                            Geometry geo = (Geometry)converter.ConvertFromString(sData);
                            double obj1Area = geo.GetArea();

                            objectsArea += obj1Area;
                        }
                        else
                        {
                            // Each bounding rectangle is trimmed to the page edges before its area
                            // is added, so parts lying off the page do not count.
                            for (int j = 0; j < boundRectsList.Count; j++)
                            {
                                Rect boundRect = boundRectsList[j];
                                double width = boundRect.Width;
                                double height = boundRect.Height;
                                // Example: a rectangle at Left -10 with width 100 on an 816-wide
                                // page is trimmed by 10 to width 90. One at Left 780 with width
                                // 100 ends at 880 and is trimmed by 64 to width 36.
                                if (boundRect.Left < pageRect.Left)
                                {
                                    width -= (pageRect.Left - boundRect.Left);
                                }
                                if (boundRect.Right > pageRect.Right)
                                {
                                    width -= (boundRect.Right - pageRect.Right);
                                }
                                if (boundRect.Top < pageRect.Top)
                                {
                                    height -= (pageRect.Top - boundRect.Top);
                                }
                                if (boundRect.Bottom > pageRect.Bottom)
                                {
                                    height -= (boundRect.Bottom - pageRect.Bottom);
                                }
                                objectsArea += (width * height);
                            }
                        }
                        // Updated after each path so the loop can stop early once the limit is
                        // passed; the remaining paths are not measured.
                        PercentageValue = (objectsArea / pageArea) * 100;
                        if (_dPercentageLimit < PercentageValue)
                        {
                            break;
                        }
                    }
                    if (!GPResult.FAILED(gpResult))
                    {
                        // Glyph area gathered as geometry by MarkMinLineCountPages is added here
                        // and then cleared, so it is counted for this page only.
                        objectsArea += dGlyphArea;
                        PercentageValue = (objectsArea / pageArea) * 100;
                        dGlyphArea = 0;
                        // Over the limit: the page is kept without measuring the glyph rectangles.
                        if (PercentageValue > _dPercentageLimit)
                        {
                            gpResult.ErrorCode = GPResult.S_OK;
                        }
                        else
                        {
                            // Still at or under the limit: the bounding rectangle area of every
                            // glyph element in lstGlyphs is added. A failure on one rectangle ends
                            // the sum early.
                            double GlyphsArea = 0;
                            int nGylphsIndex;
                            Rect glyphRect;
                            for (nGylphsIndex = 0; nGylphsIndex < lstGlyphs.Count; nGylphsIndex++)
                            {
                                glyphRect = Rect.Empty;
                                if (GPResult.FAILED(gpResult = UIElementManager.GetGPFPGlyphRect(lstGlyphs[nGylphsIndex], out glyphRect)))
                                {
                                    break;
                                }
                                GlyphsArea = GlyphsArea + (glyphRect.Width * glyphRect.Height);
                            }
                            // Example: 30,000 of path area plus 10,000 of glyph area on an 861,696
                            // page gives about 4.64 percent, under the limit.
                            double TotalArea = objectsArea + GlyphsArea;
                            PercentageValue = (TotalArea / pageArea) * 100;
                            // This success code replaces any failure returned by a glyph rectangle
                            // lookup above.
                            gpResult.ErrorCode = GPResult.S_OK;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPMinLineCountFilter_GetPercentage--" + ex.ToString();
            }
            return gpResult;
        }
        /// <summary>
        /// Counts distinct text lines on the page by merging glyph runs whose vertical bands
        /// overlap enough. It stops once the configured count is reached. It sets bIsMarked only
        /// when fewer lines than _nLinesofText were found and no lookup failed.
        /// </summary>
        private GPResult MarkMinLineCountPages(GPFPFixedPage fixedPage, ref List<GPFPGlyphElement> lstGlyphs, ref bool bIsMarked)
        {
            GPResult gpResult = new GPResult();
            try
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
                int nTotalGlyphs = 0;
                bIsMarked = false;
                // Reset on every call so glyph area left over from an earlier page, for example
                // one that stopped early, is not carried forward.
                dGlyphArea = 0;
                // lstGlyphs is replaced by the page's glyph list, which the caller later passes to
                // GetPercentage.
                if (!GPResult.FAILED(gpResult = UIElementManager.GetGlyphsElements(fixedPage, out lstGlyphs)))
                {
                    // A page without glyphs is never marked, whatever its line count.
                    if (lstGlyphs.Count != 0)
                    {
                        List<GPFPGlyphElement> lstGlyhElements = lstGlyphs;
                        List<GPFPGLyphElementStruct> dGlyphLines = new List<GPFPGLyphElementStruct>();
                        nTotalGlyphs = 0;
                        double dGlyphBottom = 0;
                        double dGlyphTop = 0;

                        // If the number of of glyphs lines are greater than
                        // user given number then return
                        while (nTotalGlyphs < lstGlyhElements.Count)
                        {
                            GPFPGlyphElement gpGylphElement = lstGlyhElements[nTotalGlyphs];
                            Rect glyphRect = Rect.Empty;
                            bool bGeometry;
                            if (GPResult.FAILED(gpResult = UIElementManager.GetGPFPGlyphRectGeometry(gpGylphElement, out glyphRect, out bGeometry)))
                            {
                                break;
                            }

                            // Glyph runs reported as geometry add their area and are skipped for
                            // line counting, so they never create or extend a line.
                            if (bGeometry)
                            {
                                dGlyphArea = dGlyphArea + (glyphRect.Width * glyphRect.Height);
                                nTotalGlyphs = nTotalGlyphs + 1;
                                continue;
                            }

                            // Only the vertical extent matters: a line is a band from top to
                            // bottom, no matter where glyphs sit horizontally.
                            dGlyphTop = glyphRect.Top;
                            dGlyphBottom = glyphRect.Top + glyphRect.Height;
                            // The first glyph always opens a line. If earlier glyphs were
                            // geometry, the first text glyph still opens one through the no-match
                            // path below.
                            if (nTotalGlyphs == 0)
                            {
                                GPFPGLyphElementStruct glyphElement = new GPFPGLyphElementStruct();
                                glyphElement.dGlyphTop = dGlyphTop;
                                glyphElement.dGlyphBottom = dGlyphBottom;
                                glyphElement.dGlyphHeight = glyphRect.Height;
                                dGlyphLines.Add(glyphElement);
                            }
                            else
                            {
                                bool isLineFOund = false;
                                for (int nCount = 0; nCount < dGlyphLines.Count; nCount++)
                                {
                                    GPFPGLyphElementStruct glyphElement = dGlyphLines[nCount];

                                    // if the new rect overlaps an existing line enough, merge it
                                    // into that line
                                    if (glyphElement.dGlyphTop < dGlyphBottom
                                        && glyphElement.dGlyphBottom > dGlyphTop
                                        && Math.Abs(dGlyphBottom - glyphElement.dGlyphTop) < (glyphElement.dGlyphHeight + glyphRect.Height))
                                    {
                                        // Example: a line spans 100 to 112 (height 12) and a new
                                        // glyph spans 105 to 117 (height 12); 17 is under 24, so
                                        // this gives 12 + 12 - 17 = 7. A glyph spanning 110 to 122
                                        // gives 12 + 12 - 22 = 2.
                                        double dActualOverlappedHeight = glyphElement.dGlyphHeight + glyphRect.Height - Math.Abs(dGlyphBottom - glyphElement.dGlyphTop);
                                        bool bIsNewLine = true;
                                        // The required overlap is 20 percent of the line's current
                                        // height, for example 2.4 for height 12. So the 7 above
                                        // merges, while the 2 does not and its glyph starts a new
                                        // line.
                                        double threshold = Math.Abs(0.2 * glyphElement.dGlyphHeight);
                                        if (dActualOverlappedHeight < threshold)
                                        {
                                            bIsNewLine = false;
                                        }
                                        // Despite its name, a true flag means the glyph merges
                                        // into this line: the band widens to cover both, and the
                                        // height keeps the taller of the two.
                                        if (bIsNewLine)
                                        {
                                            glyphElement.dGlyphTop = Math.Min(glyphElement.dGlyphTop, dGlyphTop);
                                            glyphElement.dGlyphBottom = Math.Max(glyphElement.dGlyphBottom, dGlyphBottom);
                                            glyphElement.dGlyphHeight = Math.Max(glyphRect.Height, glyphElement.dGlyphHeight);
                                            dGlyphLines[nCount] = glyphElement;
                                            isLineFOund = true;
                                            break;
                                        }
                                    }
                                }
                                // A glyph that fits no existing line starts its own line.
                                if (!isLineFOund)
                                {
                                    GPFPGLyphElementStruct glyphElement = new GPFPGLyphElementStruct();
                                    glyphElement.dGlyphTop = dGlyphTop;
                                    glyphElement.dGlyphBottom = dGlyphBottom;
                                    glyphElement.dGlyphHeight = glyphRect.Height;
                                    dGlyphLines.Add(glyphElement);
                                }
                            }
                            // Stops as soon as the line count reaches _nLinesofText. For example,
                            // with 3 configured, it stops when the third line appears, leaving
                            // later glyphs and their geometry area unread.
                            if (dGlyphLines.Count > (_nLinesofText - 1))
                            {
                                // break, dont process remaining glyphs..
                                break;
                            }
                            nTotalGlyphs = nTotalGlyphs + 1;
                        }
                        // A page reaching the count, or any failed lookup, stays unmarked. Only a
                        // marked page gets S_OK set here.
                        if (!GPResult.FAILED(gpResult) && dGlyphLines.Count < _nLinesofText)
                        {
                            bIsMarked = true;
                            gpResult.ErrorCode = GPResult.S_OK;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPMinLineCountFilter_MarkMinLineCountPages--" + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// One text line's vertical band: its top and bottom edges and the tallest glyph height
        /// merged into it so far.
        /// </summary>
        private struct GPFPGLyphElementStruct
        {
            public double dGlyphTop;
            public double dGlyphBottom;
            public double dGlyphHeight;
        }
    }
}
