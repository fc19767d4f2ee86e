/*
 * Marks printed pages as removed when too much of their content area is blank, and passes every
 * part of the document along. StartOperation pulls document sequence, document and page parts from
 * the queue reader and hands each to the writer. InititalizeFilter must run first, because it
 * supplies both queues and the communicator whose property bag ProcessFDS reads. ProcessFDS turns
 * the rule on and sets the threshold percentage before any page arrives. For each page, ProcessFP
 * resets the content-box extents and calls CalculatePercentage, which calls GetPercentage; both
 * add to a shared list of path rectangles that CalculatePercentage clears once the page is done.
 */
using System;
using System.Collections.Generic;
using MIREVO;
using System.Windows;
namespace TalriVo
{
    /// <summary>
    /// Implements the pipeline filter and escape interfaces; only reading, processing and writing
    /// XPS parts do real work, and the UI and escape members return E_NOTIMPL.
    /// </summary>
    internal class GPPercentageFilter : IGPPipelineFilter, IGPEscape
    {
        /// <summary>
        /// Inset from each page edge that ProcessFP uses for the starting content box; glyph
        /// extents can only widen the box past this inset, never shrink it.
        /// </summary>
        const double DEFAULT_MINIMUM_MARGIN = 96;
        /// <summary>
        /// Smallest glyph left seen on the current page; ProcessFP resets it, and the field
        /// initializer only matters before the first page.
        /// </summary>
        double dLeftMostValue = DEFAULT_MINIMUM_MARGIN;
        /// <summary>
        /// Smallest glyph top seen on the current page, reset by ProcessFP just as the left extent
        /// is.
        /// </summary>
        double dTopMostValue = DEFAULT_MINIMUM_MARGIN;
        /// <summary>
        /// Blank-area threshold in percent, taken from the devmode in ProcessFDS; it stays 0 until
        /// the rule is turned on.
        /// </summary>
        int nUserEnteredPercentage = 0;
        /// <summary>
        /// Set by CalculatePercentage when it rewrites the page Uid; ProcessFP clears it before the
        /// call and reads it afterwards to decide whether to set the removed-page description.
        /// </summary>
        private bool _bisFixedPageChanged = false;
        /// <summary>
        /// Area of the content box, which is the width times the height of the glyph extents.
        /// </summary>
        double dPageArea = 0;
        /// <summary>
        /// Running total of covered area for the current page; paths add to it in GetPercentage and
        /// glyph bands add to it here, and it is reset to 0 after each page.
        /// </summary>
        double dElmtsArea = 0;
        /// <summary>
        /// Covered area above which the page can no longer be marked, so both summing loops stop
        /// early once the total passes it.
        /// </summary>
        double dMinElementsArea = 0;
        double dPercentWastearea = 0;
        /// <summary>
        /// Largest glyph right edge seen; ProcessFP starts it at the page width minus the margin.
        /// </summary>
        double dRightMostValue = 0;
        /// <summary>
        /// Largest glyph bottom edge seen; ProcessFP starts it at the page height minus the margin.
        /// </summary>
        double dBottomMostValue = 0;

        /// <summary>
        /// Whole page from the origin, used to clip overlap rectangles so that only the part on the
        /// page is subtracted.
        /// </summary>
        Rect rectFixedPage = Rect.Empty;
        /// <summary>
        /// Path rectangles collected by GetPercentage, against which glyph bands and later paths
        /// subtract their overlap; it is cleared at the end of CalculatePercentage.
        /// </summary>
        List<Rect> lstRects = new List<Rect>();

        /// <summary>
        /// One horizontal band of text: the vertical span merged from overlapping glyphs, the
        /// tallest glyph height in it, and the rect of the glyph that started it.
        /// </summary>
        struct GPFPGLyphElementStruct
        {
            public double dGlyphTop;
            public double dGlyphBottom;
            public double dGlyphHeight;
            public Rect rectGlyph;
        } ;

        /// <summary>
        /// Runs in four stages: it grows the content box from the glyph extents and groups glyphs
        /// into bands, sums path area through GetPercentage, adds each band's area minus its
        /// overlap with path rects, and then compares the blank percentage with the threshold to
        /// mark the page.
        /// </summary>
        public GPResult CalculatePercentage(GPFPFixedPage FixedPageObject)
        {
            GPResult theResult = new GPResult();
            double dWidth = 0;
            try
            {
                int nGlyphCount = 0;

                List<GPFPGlyphElement> lstGlyphs = null;
                // If the glyphs can't be read, every area stage is skipped and the failure is
                // returned.
                if (!GPResult.FAILED(theResult = UIElementManager.GetGlyphsElements(FixedPageObject, out lstGlyphs)))
                {
                    List<GPFPGlyphElement> lstElmts = lstGlyphs;
                    List<GPFPGLyphElementStruct> ilstTops;
                    ilstTops = new List<GPFPGLyphElementStruct>();

                    nGlyphCount = 0;
                    double dGlyphBottom = 0;
                    double dGlyphTop = 0;
                    double dGlyphLeft = 0;
                    double dGlyphRight = 0;

                    // A glyph whose rect can't be read stops the loop with a failed result, and
                    // that result skips the area stages below.
                    for (; nGlyphCount < lstElmts.Count; nGlyphCount++)
                    {
                        GPFPGlyphElement elmt = lstElmts[nGlyphCount];
                        Rect rect = Rect.Empty;
                        if (GPResult.FAILED(theResult = UIElementManager.GetGPFPGlyphRect(elmt, out rect)))
                        {
                            break;
                        }
                        dGlyphTop = rect.Top;
                        dGlyphLeft = rect.Left;
                        dGlyphRight = rect.Right;
                        // Equal to rect.Bottom; together with the top it gives the span used to
                        // place the glyph in a band.
                        dGlyphBottom = rect.Top + rect.Height;
                        // The four tests below widen the box outward only, so a page whose glyphs
                        // all lie inside the margins keeps the inset box.
                        if (dGlyphLeft < dLeftMostValue)
                        {
                            dLeftMostValue = dGlyphLeft;
                        }
                        if (dGlyphRight > dRightMostValue)
                        {
                            dRightMostValue = dGlyphRight;
                        }
                        if (dGlyphTop < dTopMostValue)
                        {
                            dTopMostValue = dGlyphTop;
                        }
                        if (dGlyphBottom > dBottomMostValue)
                        {
                            dBottomMostValue = dGlyphBottom;
                        }
                        //Calculate sum of glyphs in the width  using height as glphtop-glyph bottom
                        if (nGlyphCount == 0)
                        {
                            // The first glyph always starts the first band.
                            GPFPGLyphElementStruct gp;
                            gp.dGlyphTop = dGlyphTop;
                            gp.dGlyphBottom = dGlyphBottom;
                            gp.dGlyphHeight = rect.Height;
                            gp.rectGlyph = rect;
                            ilstTops.Add(gp);
                        }
                        else
                        {
                            bool bexists = false;
                            for (int i = 0; i < ilstTops.Count; i++)
                            {
                                GPFPGLyphElementStruct gpcur = ilstTops[i];
                                // Joins the first band that overlaps the glyph vertically.
                                // Example: a band spanning 100 to 112 with height 12 and a glyph
                                // spanning 108 to 120 with height 12 overlap, and |120-100| = 20
                                // is less than 24.
                                if (gpcur.dGlyphTop < dGlyphBottom && gpcur.dGlyphBottom > dGlyphTop && Math.Abs(dGlyphBottom - gpcur.dGlyphTop) < gpcur.dGlyphHeight + rect.Height)
                                {
                                    // Overlap measured as the combined heights minus the distance
                                    // from the glyph bottom to the band top; in the example above
                                    // this is 24 - 20 = 4.
                                    double dEmOverlap = gpcur.dGlyphHeight + rect.Height - Math.Abs(dGlyphBottom - gpcur.dGlyphTop);
                                    bool bAddElement = true;
                                    // A glyph must overlap by at least 20% of the band height to
                                    // join. In the example that is 2.4, so 4 joins; a glyph
                                    // spanning 111 to 123 gives only 1 and does not join.
                                    double dMinOverlap = Math.Abs(0.2 * gpcur.dGlyphHeight);
                                    if (dEmOverlap < dMinOverlap)
                                    {
                                        bAddElement = false;
                                    }
                                    if (bAddElement)
                                    {
                                        // The band grows to cover both spans, here 100 to 120,
                                        // while its height field keeps the tallest single glyph,
                                        // 12, rather than the span.
                                        gpcur.dGlyphTop = Math.Min(gpcur.dGlyphTop, dGlyphTop);
                                        gpcur.dGlyphBottom = Math.Max(gpcur.dGlyphBottom, dGlyphBottom);
                                        gpcur.dGlyphHeight = Math.Max(rect.Height, gpcur.dGlyphHeight);
                                        // The list indexer returns a copy of the struct, so
                                        // without this write-back the widened band would be lost.
                                        ilstTops[i] = gpcur;
                                        bexists = true;
                                        // Only the first matching band absorbs the glyph, even if
                                        // a later band would also match.
                                        break;
                                    }
                                }

                            }
                            if (!bexists)
                            {
                                // No band took the glyph, so it starts a new band of its own.
                                GPFPGLyphElementStruct gp;
                                gp.dGlyphTop = dGlyphTop;
                                gp.dGlyphBottom = dGlyphBottom;
                                gp.dGlyphHeight = rect.Height;
                                gp.rectGlyph = rect;
                                ilstTops.Add(gp);
                            }
                        }

                    }
                    
                    
                    // Area stages run only if every glyph rect was read.
                    if (!GPResult.FAILED(theResult))
                    {
                        double dGlyphWidth = 0;

                        // dElmtsArea is the area sum of all the element
                        // dPageArea is the total page area
                        dWidth = dRightMostValue - dLeftMostValue;
                        double dHeight = dBottomMostValue - dTopMostValue;
                        dPageArea = dWidth * dHeight;

                        // Example: with a threshold of 30 and a box area of 1000, the limit is
                        // 700, and any page covering more than that cannot be over 30% blank.
                        dMinElementsArea = (100 - nUserEnteredPercentage) / 100.0 * dPageArea;

                        // GetPercentage adds path area into dElmtsArea through the ref parameter
                        // and fills lstRects, which the band loop below then uses.
                        if (!GPResult.FAILED(theResult = GetPercentage(FixedPageObject, ref dElmtsArea)))
                        {
                            for (int count = 0; count < ilstTops.Count; count++)
                            {
                                GPFPGLyphElementStruct gp = ilstTops[count];
                                // Band area is the full box width times the band's vertical span,
                                // not the width of its glyphs.
                                dGlyphWidth = dWidth * (gp.dGlyphBottom - gp.dGlyphTop);

                                // Rect is a struct and Intersect changes it in place, so this copy
                                // is used to restore the glyph rect after each overlap test.
                                Rect rectCur = gp.rectGlyph;
                                
                                for (int i = 0; i < lstRects.Count; i++)
                                {
                                   
                                    // A band whose first glyph lies wholly inside a path rect adds
                                    // nothing, because that region is already counted as path
                                    // area.
                                    if (lstRects[i].Contains(gp.rectGlyph))
                                    {                                        
                                        dGlyphWidth = 0;
                                        break;
                                    }
                                    if (gp.rectGlyph.IntersectsWith(lstRects[i]))
                                    {                                    
                                        //Take only the intersection region into account
                                        gp.rectGlyph.Intersect(lstRects[i]);
                                        gp.rectGlyph.Intersect(rectFixedPage);
                                        // When there is no overlap on the page, Intersect leaves
                                        // an empty rect, and its sizes must not enter the sum.
                                        if (Rect.Empty != gp.rectGlyph)
                                        {
                                            dGlyphWidth -= gp.rectGlyph.Width * gp.rectGlyph.Height;                                            
                                        }
                                        // If subtracting would make the band negative, the
                                        // subtraction is undone and no further path rects are
                                        // checked for this band.
                                        if (dGlyphWidth < 0)
                                        {
                                            dGlyphWidth += gp.rectGlyph.Width * gp.rectGlyph.Height;
                                            break;
                                        }
                                        // Restores the untouched glyph rect before the next path
                                        // rect is tested.
                                        gp.rectGlyph = rectCur;
                                    }
                                }
                                dElmtsArea = dElmtsArea + dGlyphWidth;
                                // Stops adding bands once the page is known to be too covered to
                                // qualify.
                                if (dMinElementsArea < dElmtsArea)
                                {
                                    break;
                                }
                            }
                        }
                    }
                }

                // Blank percentage of the box. Example: a box of 1000 with 600 covered gives 40. A
                // zero box area makes this NaN or negative infinity, and the test below then does
                // not mark the page.
                dPercentWastearea = ((dPageArea - dElmtsArea) / dPageArea) * 100.0;
                // Reset so that the next page starts its sum from zero.
                dElmtsArea = 0;

                // The page is marked only when it is strictly above the threshold and below 100,
                // so a box with nothing counted, which is 100% blank, is left alone.
                if (!GPResult.FAILED(theResult) && dPercentWastearea > nUserEnteredPercentage && dPercentWastearea < 100)
                {
                    GPUTIL.GPPageUIDStruct stUid;
                    // The Uid is decoded, its page state is set to removed, and it is re-encoded;
                    // a failure at either step leaves the Uid unchanged and is returned.
                    if (!GPResult.FAILED(theResult = GPUTIL.GPPageDecoderEncoder.DecodePageUid(FixedPageObject.Uid, out stUid)))
                    {
                        stUid.PageState = GPUTIL.EPageState.eGPRemovedPage;
                        string szUid = null;

                        if (!GPResult.FAILED(theResult = GPUTIL.GPPageDecoderEncoder.EncodePageUid(stUid, out szUid)))
                        {
                            FixedPageObject.Uid = szUid;
                            _bisFixedPageChanged = true;
                        }
                    }
                   
                }
                // Clears the path rects whether or not this page was marked, so they don't carry
                // over to the next page.
                lstRects.Clear();
                // An error from the steps above is returned; otherwise this method reports
                // success.
                if (!GPResult.FAILED(theResult))
                {
                    theResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                theResult.ErrorCode = GPResult.E_EXCEPTION;
                theResult.ErrorMessage = "GPPercentageFilter.CalculatePercentage--  " + ex.ToString();
            }
            return theResult;
        }

        /// <summary>
        /// GPPercentageFilter.GetPercentage Function
        /// Get the sum of areas of path
        /// </summary>
        /// <param name="FixedPageObject"></param>
        /// <param name="dPageArea"></param>
        /// <returns>GPResult.</returns>
        private GPResult GetPercentage(GPFPFixedPage FixedPageObject, ref double dPageArea)
        {
            GPResult theResult = new GPResult();
            try
            {               
                List<GPFPPathElement> lstPath = null;
                if (!GPResult.FAILED(theResult = UIElementManager.GetNonWhitePathElements(FixedPageObject, out lstPath)))
                {
                    for (int count = 0; count < lstPath.Count; count++)
                    {
                        GPFPPathElement elmtPath = lstPath[count];
                        // Paths whose Uid has this prefix are skipped, which is the same prefix
                        // ProcessFP uses to skip pages.
                        if (!elmtPath.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                        {
                            Rect rectCur;

                            List<Rect> lstPathRects = new List<Rect>();

                            // Any failure while reading a path ends the whole path loop and leaves
                            // the result failed.
                            if (GPResult.FAILED(theResult = UIElementManager.GetGPFPPathRects(elmtPath, out lstPathRects)))
                            {
                                break;
                            }
                            // Page bounds from the origin, used to clip each filled rect's width
                            // and height.
                            Rect rectPage = new Rect(0, 0, FixedPageObject.FixedPageWidth, FixedPageObject.FixedPageHeight);

                            GPFPProperties idrProp = null;
                            if (GPResult.FAILED(theResult = lstPath[count].GetProperties(out idrProp)))
                            {
                                break;
                            }
                            GPFPPathProperties idrPathProp = idrProp as GPFPPathProperties;

                            GPFPStroke idrStroke = null;
                            if (GPResult.FAILED(theResult = idrPathProp.GetStroke(out idrStroke)))
                            {
                                break;
                            }

                            // Stroked paths: their rects are recorded for overlap with glyph
                            // bands, and their area comes from the path geometry rather than from
                            // the rects.
                            if (null != idrStroke)
                            {
                               for (int i = 0; i < lstPathRects.Count; i++)
                               {                                    
                                    lstRects.Add(lstPathRects[i]); 
                               }
                               GPFPPathData idrPathData = null;
                               if (GPResult.FAILED(theResult = idrPathProp.GetPathData(out idrPathData)))
                                {
                                    break;
                                }
                                
                                double douStrokeThickness = 1;                               
                                if (GPResult.FAILED(theResult = idrPathProp.GetStrokeThickness(false, out douStrokeThickness)))
                                {
                                    break;
                                }                                

                                string szPathElmtData = null;
                                if (GPResult.FAILED(theResult = idrPathData.GetDataString(false, out szPathElmtData)))
                                {
                                    break;
                                }
                                if (null == szPathElmtData)
                                {
                                    continue;
                                }
                                System.Windows.Media.GeometryConverter converter = new System.Windows.Media.GeometryConverter();
                                // Parses the path data string into a geometry; GetArea gives its
                                // filled area.
                                System.Windows.Media.Geometry geometry = (System.Windows.Media.Geometry)converter.ConvertFromString(szPathElmtData);
                                double douGeometryArea = geometry.GetArea();
                                // Above 99999 the area is replaced by the bounds' perimeter times
                                // the thickness, and the thickness is set to 1 so it isn't applied
                                // twice. Example: bounds of 400 by 300 with thickness 2 give 1600
                                // + 1200 = 2800.
                                if (99999 < douGeometryArea)
                                {
                                    douGeometryArea = geometry.Bounds.Width * 2 * douStrokeThickness + geometry.Bounds.Height * 2 * douStrokeThickness;
                                    douStrokeThickness = 1;
                                }
                                // Otherwise area times thickness is added; an area of 50 with
                                // thickness 2 adds 100.
                                dPageArea = dPageArea + douGeometryArea * douStrokeThickness;                               
                                if (dMinElementsArea < dPageArea)
                                {
                                    theResult.ErrorCode = GPResult.S_OK;
                                    break;
                                }                               
                                // Stroked paths skip the filled-rect handling below.
                                continue;
                                
                            }

                            // Filled paths: each rect's area is trimmed to the page and reduced by
                            // its overlap with rects already collected.
                            bool bOK = false;
                            for (int iCount = 0; iCount < lstPathRects.Count; iCount++)
                            {
                                rectCur = lstPathRects[iCount];
                                double dRectWidth = rectCur.Width;
                                double dRectHeight = rectCur.Height;

                                // Only the width and height are trimmed, not the rect itself.
                                // Example: a rect at left -10 with width 100 on a page starting at
                                // 0 counts as width 90.
                                if (rectCur.Left < rectPage.Left)
                                {
                                    dRectWidth = dRectWidth - (rectPage.Left - rectCur.Left);
                                }
                                if (rectCur.Right > rectPage.Right)
                                {
                                    dRectWidth = dRectWidth - (rectCur.Right - rectPage.Right);
                                }
                                if (rectCur.Top < rectPage.Top)
                                {
                                    dRectHeight = dRectHeight - (rectPage.Top - rectCur.Top);
                                }
                                if (rectCur.Bottom > rectPage.Bottom)
                                {
                                    dRectHeight = dRectHeight - (rectCur.Bottom - rectPage.Bottom);
                                }



                                double dTotalArea = dRectWidth * dRectHeight;
                                Rect rectTmp = rectCur;
                                for (int i = 0; i < lstRects.Count; i++)
                                {
                                    // A rect already covered by a collected rect adds no area.
                                    if (lstRects[i].Contains(rectCur))
                                    {
                                        dTotalArea = 0;
                                        break;
                                    }
                                    // A collected rect that lies inside this one is dropped from
                                    // the list, and i is stepped back so the element that shifts
                                    // into its place isn't skipped.
                                    if (rectCur.Contains(lstRects[i]))
                                    {
                                        lstRects.RemoveAt(i);
                                        i--;
                                    }
                                    else if (rectCur.IntersectsWith(lstRects[i]))
                                    {                                        
                                        //Take only the intersection region into account
                                        rectCur.Intersect(lstRects[i]);
                                        rectCur.Intersect(rectFixedPage);
                                        if (Rect.Empty != rectCur)
                                        {
                                            // Subtracts the on-page overlap with the collected
                                            // rect, so shared regions are counted once.
                                            dTotalArea -= rectCur.Width * rectCur.Height;
                                        }
                                        // As in the glyph stage, a subtraction that would go below
                                        // zero is undone and the remaining rects are not checked.
                                        if (dTotalArea < 0)
                                        {
                                            dTotalArea += rectCur.Width * rectCur.Height;
                                            break;
                                        }
                                        // Restores the rect before it is tested against the next
                                        // collected rect.
                                        rectCur = rectTmp;
                                    }

                                }
                                // Recorded so that later paths and the glyph bands subtract their
                                // overlap with it.
                                lstRects.Add(rectCur);
                                dPageArea = dPageArea + dTotalArea;
                                if (dMinElementsArea < dPageArea)
                                {
                                    // bOK carries the early stop out of the rect loop so that the
                                    // path loop stops as well.
                                    bOK = true;
                                    theResult.ErrorCode = GPResult.S_OK;
                                    break;
                                }                               
                            }
                            if (bOK)
                            {
                                break;
                            }

                        }
                    }
                    // No step failed, so success is reported, including when the loops ended
                    // early.
                    if (!GPResult.FAILED(theResult))
                    {
                        theResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                theResult.ErrorCode = GPResult.E_EXCEPTION;
                theResult.ErrorMessage = "GPMinLineCountFilter_GetPercentage--" + ex.ToString();
            }
            return theResult;
        }

        /// <summary>
        /// Reads the devmode from the communicator's property bag; if the blank-area flag equals 1,
        /// it turns the filter on and stores the threshold. The sequence part is forwarded in every
        /// case, and a missing key or wrong type ends in the catch.
        /// </summary>
        GPResult ProcessFDS(IGPFixedDocumentSequence igpFDS)
        {
            GPResult theResult = new GPResult();
            try
            {
                GPDevmode idr = (GPDevmode)((Dictionary<string, object>)_igpFilterCommunicator.PropertyBag)["GP DEVMODE PROPERTY"];
                if (1 == idr.Devmode.RulesProfile.RulesDev.bPercentBlankArea)
                {
                    // Once set, the filter stays on for later sequences handled by this instance.
                    _bIsFilterEnabled = true;
                    nUserEnteredPercentage = idr.Devmode.RulesProfile.RulesDev.usPercentBlankArea;
                }
                theResult = _igpQueueWriter.SendFDS(igpFDS);
            }
            catch (Exception e)
            {
               
                theResult.ErrorCode = GPResult.E_EXCEPTION;
                theResult.ErrorMessage = "ProcessFDS(...) :- " + e.ToString();
            }
            return theResult;
        }

        /// <summary>
        /// Document parts are forwarded unchanged.
        /// </summary>
        GPResult ProcessFD(IGPFixedDocument igpFD)
        {
            GPResult theResult = new GPResult();
            try
            {
               
                theResult = _igpQueueWriter.SendFD(igpFD);
            }
            catch (Exception e)
            {
              
                theResult.ErrorCode = GPResult.E_EXCEPTION;
                theResult.ErrorMessage = "ProcessFD(...) :- " + e.ToString();
            }
            return theResult;
        }

        /// <summary>
        /// When the filter is on, measures and possibly marks the page, writes the page object
        /// back, and then forwards the part; any failure jumps past the send, so that page is not
        /// forwarded.
        /// </summary>
        GPResult ProcessFP(IGPFixedPage igpFP)
        {
            GPResult theResult = new GPResult();
            try
            {
                
                if (_bIsFilterEnabled)
                {                    
                    GPFPFixedPage FixedPageObj;
                    IGPFixedPageExt igfpExt = igpFP as IGPFixedPageExt;
                    // Page parts that don't expose the extension interface fail the page.
                    if (null == igfpExt)
                    {
                        theResult.ErrorCode = GPResult.E_FAIL;
                        theResult.ErrorMessage = "GPPrintOnlyText: ProcessFP :- igfp is not of type IGPFPExt";
                        goto EndThis;
                    }
                    if (GPResult.FAILED(theResult = igfpExt.GetGPFPFixedPage(out FixedPageObj)))
                    {
                        goto EndThis;
                    }
                    // Pages with the prefixed Uid are not measured, but they are still written
                    // back and forwarded below.
                    if (!FixedPageObj.Uid.StartsWith("GPRM_", StringComparison.OrdinalIgnoreCase))
                    {                        
                        // Resets the extents to the inset box before measuring, because they are
                        // fields and CalculatePercentage only widens them.
                        dRightMostValue = FixedPageObj.FixedPageWidth - DEFAULT_MINIMUM_MARGIN;
                        dBottomMostValue = FixedPageObj.FixedPageHeight - DEFAULT_MINIMUM_MARGIN;
                        dLeftMostValue = DEFAULT_MINIMUM_MARGIN;
                        dTopMostValue = DEFAULT_MINIMUM_MARGIN;
                        
                        // A rect built from a size starts at the origin, so it covers the whole
                        // page.
                        rectFixedPage = new Rect(new System.Windows.Size(FixedPageObj.FixedPageWidth, FixedPageObj.FixedPageHeight));
                        _bisFixedPageChanged = false;
                        theResult = CalculatePercentage(FixedPageObj);

                        if (GPResult.FAILED(theResult))
                        {
                            goto EndThis;
                        }
                        if (_bisFixedPageChanged)
                        {
                            // The description is formatted with the threshold percentage in the
                            // current UI culture.
                            igpFP.PageRemovedDescription = String.Format(System.Globalization.CultureInfo.CurrentUICulture, TalriVo.Properties.Resources.IDS_PERCENTAGE_REMOVED_DESCRIPTION,nUserEnteredPercentage);
                        }
                        
                    }                    

                    // The page object is written back even when it was skipped or left unchanged.
                    if (GPResult.FAILED(theResult = igfpExt.SetGPFPFixedPage(FixedPageObj)))
                    {
                        goto EndThis;
                    }
                }

                theResult = _igpQueueWriter.SendFP(igpFP);
            }
            catch (Exception e)
            {            
                theResult.ErrorCode = GPResult.E_EXCEPTION;
                theResult.ErrorMessage = "ProcessFP(...) :- " + e.ToString();
            }
            EndThis:
            return theResult;
        }

        /// <summary>
        /// Reports S_OK whatever result is passed in, unless the check throws.
        /// </summary>
        static GPResult FilterFinished(GPResult gpFilterResult)
        {
            GPResult theResult = new GPResult();
            try
            {
                GPResult.SUCCEEDED(gpFilterResult);
                theResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                theResult.ErrorCode = GPResult.E_EXCEPTION;
                theResult.ErrorMessage = "FilterFinished(...) :- " + e.ToString();
            }
            return theResult;
        }

        /// <summary>
        /// Stores the communicator for ProcessFDS and requests the reader, then the writer; the
        /// writer is requested only if the reader succeeded, and the result of the last call made
        /// is returned.
        /// </summary>
        public GPResult InititalizeFilter(IGPPipelineCommunicator iFilterCommunicator)
        {
            GPResult theResult = new GPResult();
            try
            {
                if (null == iFilterCommunicator)
                {
                    theResult.ErrorCode = GPResult.E_INVALIDARG;
                    theResult.ErrorMessage = "Invalid Filter Communicator interface";
                }
                else
                {
                    _igpFilterCommunicator = iFilterCommunicator;

                    if (!GPResult.FAILED(theResult = iFilterCommunicator.RequestReader(out _igpQueueReader)))
                    {
                        theResult = iFilterCommunicator.RequestWriter(out _igpQueueWriter);
                    }
                }
            }
            catch (Exception e)
            {
              
                theResult.ErrorCode = GPResult.E_EXCEPTION;
                theResult.ErrorMessage = "InitializeFilter(...) :- " + e.ToString();
            }
            return theResult;
        }

        /// <summary>
        /// Offers no UI elements and returns a null list.
        /// </summary>
        public GPResult PopulateUIElements(out List<GPUIElement> uiElementsList)
        {
            GPResult theResult = new GPResult();
            uiElementsList = null;
            theResult.ErrorCode = GPResult.E_NOTIMPL;
            return theResult;
        }

        /// <summary>
        /// Sets the flag that StartOperation checks before each read; a read already in progress is
        /// not interrupted.
        /// </summary>
        public GPResult ShutdownFilter()
        {
            GPResult theResult = new GPResult();
            try
            {
                _bShutdownFilter = true;
                theResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
              
                theResult.ErrorCode = GPResult.E_EXCEPTION;
                theResult.ErrorMessage = "ShutdownFilter(...) :- " + e.ToString();
            }
            return theResult;
        }

        /// <summary>
        /// Reads parts until shutdown, a failed read, a null part, an unknown part type or a failed
        /// part, sending each part to its handler by type. The last result is returned, so a null
        /// part ends with the read's own result.
        /// </summary>
        public GPResult StartOperation()
        {
            GPResult theResult = new GPResult();
            try
            {
                IGPXPSData igpXpsData = null;
                while (!_bShutdownFilter)
                {
                    if (GPResult.FAILED(theResult = _igpQueueReader.GetParts(out igpXpsData)))
                    {
                        break;
                    }
                    if (null == igpXpsData)
                    {
                        break;
                    }

                    if (GPXPSPartType.eFDS == igpXpsData.PartType)
                    {
                        //fds
                        IGPFixedDocumentSequence igpFDS = igpXpsData.XPSPart as IGPFixedDocumentSequence;

                        theResult = ProcessFDS(igpFDS);
                    }
                    else if (GPXPSPartType.eFD == igpXpsData.PartType)
                    {
                        // fd
                        IGPFixedDocument igpFD = igpXpsData.XPSPart as IGPFixedDocument;
                        theResult = ProcessFD(igpFD);
                    }
                    else if (GPXPSPartType.eFP == igpXpsData.PartType)
                    {
                        // fp
                        IGPFixedPage igpFP = igpXpsData.XPSPart as IGPFixedPage;
                        theResult = ProcessFP(igpFP);
                    }
                    else
                    {
                        theResult.ErrorCode = GPResult.E_FAIL;
                        theResult.ErrorMessage = "Invalid GP XPS Part Type";
                        break;
                    }
                    if (GPResult.FAILED(theResult))
                    {
                        break;
                    }
                    igpXpsData = null;
                }
                // The outcome of FilterFinished does not change the returned result.
                GPResult.FAILED(FilterFinished(theResult));
            }
            catch (Exception e)
            {
                theResult.ErrorCode = GPResult.E_EXCEPTION;
                theResult.ErrorMessage = "StartOperation(...) :- " + e.ToString();
            }
            return theResult;
        }

        /// <summary>
        /// Page UI updates are not supported.
        /// </summary>
        public GPResult UpdatePagesUI(List<uint> selectedPagesList, EGPUpdateLocation eLocation)
        {
            GPResult theResult = new GPResult();
            theResult.ErrorCode = GPResult.E_NOTIMPL;
            return theResult;
        }
        /// <summary>
        /// Element UI updates are not supported.
        /// </summary>
        public GPResult UpdateElementsUI(GPPageSelectedElements gpSelectedElements)
        {
            GPResult theResult = new GPResult();
            theResult.ErrorCode = GPResult.E_NOTIMPL;
            return theResult;
        }

        /// <summary>
        /// Checked by StartOperation before each read; set only by ShutdownFilter.
        /// </summary>
        private bool _bShutdownFilter = false;
        /// <summary>
        /// Queue reader and writer assigned by InititalizeFilter; they stay null until that call
        /// succeeds.
        /// </summary>
        private IGPQueueReader _igpQueueReader = null;
        private IGPQueueWriter _igpQueueWriter = null;
        /// <summary>
        /// Source of the property bag that ProcessFDS reads the devmode from.
        /// </summary>
        private IGPPipelineCommunicator _igpFilterCommunicator = null;
        /// <summary>
        /// Turned on by ProcessFDS; while it is off, ProcessFP forwards pages without measuring
        /// them.
        /// </summary>
        private bool _bIsFilterEnabled = false;

        /// <summary>
        /// No escape codes are handled.
        /// </summary>
        public GPResult Escape(int nEscapeID, object[] objParameters)
        {
            GPResult theResult = new GPResult();
            theResult.ErrorCode = GPResult.E_NOTIMPL;
            return theResult;
        }

    }
}
