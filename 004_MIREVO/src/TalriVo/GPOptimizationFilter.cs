/*
 * Runs as one stage of an XPS print pipeline. StartOperation pulls parts from the queue reader
 * obtained in InititalizeFilter, passes sequence and document parts straight to the writer, and
 * rewrites each fixed page before forwarding it. Page rewriting walks the element tree
 * recursively. It drops nearly transparent paths, glyphs and canvases, glyph runs with no visible
 * text, and elements that CheckOpacityInFill flags; it also retags colour-contrast paths and
 * rescales image-brush viewboxes when the DPI is not 96. Long glyph runs are cut into several
 * glyph elements, and the pieces are inserted after the original once the walk of that collection
 * ends. The DPI fields are set when a sequence part arrives, and InititalizeFilter must run before
 * StartOperation.
 */
using System;
using System.Runtime.CompilerServices;
using System.Diagnostics;
using System.Collections.Generic;
using System.Text;
using MIREVO;
using MSAPI;
using System.Runtime.InteropServices;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Globalization;
namespace TalriVo
{
    /// <summary>
    /// Pipeline stage with no user interface: the UI update and escape members report E_NOTIMPL, so
    /// the work is done by StartOperation and the private page-processing methods it calls.
    /// </summary>
    internal class GPOptimizationFilter : IGPPipelineFilter, IGPEscape
    {
        #region Constants

        /// <summary>
        /// XAML escape prefix. When a glyph UnicodeString begins with it, its first two characters
        /// are skipped during splitting, and ModifyGlyphs puts it back in front of any piece that
        /// starts with a brace.
        /// </summary>
        const string ESCAPE_CHARACTERS = "{}";
        /// <summary>
        /// A piece starting with this character would be read as a markup expression, so
        /// ModifyGlyphs prefixes ESCAPE_CHARACTERS to it.
        /// </summary>
        const string EXPRESSION_CHARACTER = "{";
        /// <summary>
        /// Limit used by DidGlyphWidthExceeds: a glyph run is cut once (width/size + 4) times
        /// (height/size + 4) would go past 1250.
        /// </summary>
        const int UNICODESTRING_BREAKTHRESHOLD = 1250;

        #endregion Constants

        #region Member Variables

        /// <summary>
        /// Set by ShutdownFilter and tested at the top of each StartOperation loop, so a part
        /// already being processed is finished before the loop ends.
        /// </summary>
        private bool _bShutdownFilter;
        /// <summary>
        /// Horizontal pixels per logical inch of the screen, read in GetSystemDPI. It stays zero
        /// until a sequence part has been processed and is compared with 96 to decide whether image
        /// viewboxes are rescaled.
        /// </summary>
        private double DpiWidthFactor;
        /// <summary>
        /// Vertical counterpart of DpiWidthFactor, used only to scale viewbox heights.
        /// </summary>
        private double DpiHeightFactor;
        /// <summary>
        /// Source of parts for StartOperation, obtained from the communicator in InititalizeFilter.
        /// </summary>
        private IGPQueueReader _igpQueueReader;
        /// <summary>
        /// Receives each part after this filter has handled it; it is requested only if the reader
        /// request succeeded.
        /// </summary>
        private IGPQueueWriter _igpQueueWriter;
        private IGPPipelineCommunicator _igpFilterCommunicator;
        /// <summary>
        /// Pieces produced by ProcessGlyphs for the glyph now being handled. A new list is created
        /// for each glyph, and that list object is stored in OptimizeCollection's dictionary, so
        /// reassigning the field later does not change earlier entries.
        /// </summary>
        private List<MIREVO.GPFPElement> ltBreakedGlyphs;
        #endregion Member Variables

        #region Private Methods

        /// <summary>
        /// Forwards the sequence part first and then samples the screen DPI, so pages that follow
        /// it are scaled with the current setting. The writer's result is returned; an exception
        /// gives E_EXCEPTION with its text.
        /// </summary>
        private GPResult ProcessFDS(IGPFixedDocumentSequence igpFDS)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Process Other Parts
                gpResult = _igpQueueWriter.SendFDS(igpFDS);
                GetSystemDPI();

            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFDS(...) :- " + exp.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Get the system default DPI for further calculations
        /// </summary>
        private void GetSystemDPI()
        {
            // A zero window handle makes GetDC return the device context of the whole screen, so
            // the values read are the display's logical DPI, such as 96 or 120.
            HandleRef _Hwnd = new HandleRef(null, IntPtr.Zero);
            HandleRef hDC = new HandleRef(null, UnsafeNativeMethods.GetDC(_Hwnd));
            this.DpiWidthFactor = UnsafeNativeMethods.GetDeviceCaps(hDC, UnsafeNativeMethods.LOGPIXELSX);
            this.DpiHeightFactor = UnsafeNativeMethods.GetDeviceCaps(hDC, UnsafeNativeMethods.LOGPIXELSY);

            // The screen context is released with the same null handle it was obtained with, after
            // both values have been read.
            UnsafeNativeMethods.ReleaseDC(_Hwnd, hDC);
        }

        /// <summary>
        /// Document parts need no changes and go to the writer as received.
        /// </summary>
        private GPResult ProcessFD(IGPFixedDocument igpFD)
        {
            GPResult gpResult = new GPResult();

            try
            {
                gpResult = _igpQueueWriter.SendFD(igpFD);
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPOptimizationFilter --- ProcessFD(...) :- " + exp.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Pages are the only parts rewritten: the element tree is taken from the extended
        /// interface and optimised, and the same igpFP that was passed in is then sent to the
        /// writer.
        /// </summary>
        private GPResult ProcessFP(IGPFixedPage igpFP)
        {
            GPResult gpResult = new GPResult();
            try
            {
                GPFPFixedPage gpFPFP = null;
                IGPFixedPageExt igpFPExt = igpFP as IGPFixedPageExt;
                // Pages that do not expose the extended interface are not optimised and not
                // forwarded; the E_FAIL result stops the StartOperation loop.
                if (igpFPExt == null)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "GPOptimize: ProcessFP :-igpFP is not of type IGPFPExt";
                    return gpResult;
                }
                else     //otherwise igpFP is of type IGPFPExt
                {
                    gpResult = igpFPExt.GetGPFPFixedPage(out gpFPFP);
                    if (GPResult.FAILED(gpResult))
                    {
                        return gpResult;
                    }
                    else   //otherwise the method succeeded.
                    {
                        // A failure here also keeps the page from being sent to the next filter.
                        gpResult = OptimizeCollection(gpFPFP);
                        if (GPResult.FAILED(gpResult))
                        {
                            return gpResult;
                        }
                        else   //otherwise the method succeeded.
                        {
                            // now send parts to the next filter in the pipeline
                            gpResult = _igpQueueWriter.SendFP(igpFP);
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFP(...) :- " + exp.ToString();
            }
            return gpResult;
        }

        private static GPResult FilterFinished(GPResult gpFilterResult)
        {
            GPResult gpResult = new GPResult();
            try
            {
                GPResult.SUCCEEDED(gpFilterResult);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPOptimizationFilter --- FilterFinished(...) :- " + exp.ToString();
            }
            return gpResult;
        }


        /// <summary>
        /// Walks one page or canvas child by child and recurses into canvases. It edits the
        /// collection in two deferred steps: split glyph pieces are inserted when the iterator
        /// reports the end with S_FALSE, and queued removals are applied only when the walk ended
        /// without failure. A failing call breaks out of the walk, so nothing is removed from that
        /// collection and the failing result is returned. Only pages and canvases yield an
        /// iterator; any other element type leaves it null, and the first GetNextElement call
        /// throws into the catch, which returns E_EXCEPTION.
        /// </summary>
        private GPResult OptimizeCollection(GPFPElement gpFPCollection)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Elements to drop from this collection. The list is filled during the walk, and
                // the elements are removed only after it.
                List<GPFPElement> ltRemoveElements = new List<GPFPElement>();
                // Maps each original glyph handed to ProcessGlyphs to the new pieces made from it.
                // An entry is added even when no cut was made; its empty list then inserts
                // nothing.
                Dictionary<GPFPElement, List<GPFPElement>> BreakedGlyphDictionary = new Dictionary<GPFPElement, List<GPFPElement>>();
                IGPFPIterator gpIterator = null;
                GPFPElement gpNextElement = null;

                // get the Iterator for the collection.
                if ((GPFPElementType.GPFPFixedPage == gpFPCollection.GetElementType()))
                {
                    gpResult = ((GPFPFixedPage)gpFPCollection).GetIterartor(out gpIterator);
                    if (GPResult.FAILED(gpResult))
                    {
                        return gpResult;
                    }
                }
                else if ((GPFPElementType.GPFPCanvas == gpFPCollection.GetElementType()))
                {
                    gpResult = ((GPFPCanvasElement)gpFPCollection).GetIterartor(out gpIterator);
                    if (GPResult.FAILED(gpResult))
                    {
                        return gpResult;
                    }
                }

                // The loop ends only by break: on a failing call, or when GetNextElement returns
                // S_FALSE. In the S_FALSE case, the element returned with that code is not
                // examined.
                while (true)
                {
                    gpResult = gpIterator.GetNextElement(out gpNextElement);
                    if (GPResult.FAILED(gpResult))
                    {
                        break;
                    }
                    if (GPResult.S_FALSE == gpResult.ErrorCode)
                    {
                        // This is the last of the elements.
                        foreach (KeyValuePair<GPFPElement, List<GPFPElement>> element in BreakedGlyphDictionary)
                        {
                            // Inserts go through the glyph's own parent, whose type chooses
                            // between the canvas and page InsertAfter calls; parents of any other
                            // type insert nothing.
                            GPFPElement foreParent = element.Key.GetParent();
                            if (GPFPElementType.GPFPCanvas == foreParent.GetElementType())
                            {
                                GPFPCanvasElement canvas = (GPFPCanvasElement)foreParent;
                                // For a canvas the pieces are inserted from last to first, each
                                // after the original glyph; for a page, the loop below runs from
                                // first to last.
                                for (int i = element.Value.Count - 1; i >= 0; i--)
                                {
                                    canvas.InsertAfter(element.Key, element.Value[i]);
                                }

                            }
                            else if (GPFPElementType.GPFPFixedPage == foreParent.GetElementType())
                            {
                                GPFPFixedPage fixedPage = (GPFPFixedPage)foreParent;
                                for (int i = 0; i < element.Value.Count; i++)
                                {
                                    fixedPage.InsertAfter(element.Key, element.Value[i]);
                                }
                            }

                        }
                        // The dictionary is local to this call, so clearing it only ends this
                        // collection's pending inserts. S_OK then lets the removal step run.
                        BreakedGlyphDictionary.Clear();
                        gpResult.ErrorCode = GPResult.S_OK;
                        break;
                    }
                    // A null element returned with a success code is skipped, and the walk goes
                    // on.
                    if (gpNextElement != null)
                    {
                        //Get the properties pointer of the node for making further
                        //check for various property of Element.
                        GPFPProperties gpProperties = null;

                        gpResult = (gpNextElement.GetProperties(out gpProperties));
                        if (GPResult.FAILED(gpResult))
                        {
                            break;
                        }

                        // Starts as NaN. The opacity checks below drop an element only when a real
                        // value below 0.01 is read, so a NaN result keeps it.
                        double OpacityValue = double.NaN;
                        if (GPFPElementType.GPFPPath == gpNextElement.GetElementType())
                        {

                            GPFPPathProperties gpPathProperties = null;

                            gpPathProperties = (GPFPPathProperties)gpProperties;

                            gpResult = gpPathProperties.GetOpacity(false, out OpacityValue);
                            if (GPResult.FAILED(gpResult))
                            {
                                break;
                            }

                            // A path with opacity below 0.01, for example 0.005, is queued for
                            // removal and skips every later check, including CheckOpacityInFill.
                            if (!(double.IsNaN(OpacityValue)) && OpacityValue < 0.01)
                            {
                                ltRemoveElements.Add(gpNextElement);
                                gpResult.ErrorCode = GPResult.S_OK;
                                continue;
                            }

                            bool IsColorContrast = false;
                            // When the helper reports colour contrast, the path's Uid is decoded,
                            // its IsNonWhiteElement flag is cleared and the re-encoded Uid is
                            // written back. Such paths skip the DPI viewbox step below.
                            gpResult = GPFPFilterHelperCommon.CheckElementColor(gpNextElement, out IsColorContrast);
                            if (GPResult.FAILED(gpResult))
                            {
                                break;
                            }
                            if (IsColorContrast)
                            {
                                GPUTIL.GPElementUidStruct gpElementUidStruct;
                                gpResult = GPUTIL.GPElementDecoderEncoder.DecodeElementUid(gpNextElement.Uid, out gpElementUidStruct);
                                if (GPResult.FAILED(gpResult))
                                {
                                    break;
                                }
                                gpElementUidStruct.IsNonWhiteElement = false;

                                string strNextElementUid;
                                gpResult = GPUTIL.GPElementDecoderEncoder.EncodeElementUid(gpElementUidStruct, out strNextElementUid);
                                if (GPResult.FAILED(gpResult))
                                {
                                    break;
                                }
                                // Writing the re-encoded string back is what puts the cleared flag
                                // into the element's Uid.
                                gpNextElement.Uid = strNextElementUid;
                            }
                            else if (DpiWidthFactor != 96)
                            {
                                //Scale up the image viewbox if the system DPI is not equal to 96
                                //In 96 DPI environment , no need to perform the scaling operation
                                //also other DPIs than 96 OPTIONS_PPL_IMAGE_DESCALE action fails.
                                GPFPFill gpFill = null;
                                // The fill and brush results are not checked. A missing fill
                                // leaves gpBrush null, so the type test below fails and the path
                                // is left as it is.
                                gpPathProperties.GetFill(out gpFill);

                                IGPFPBrush gpBrush = null;
                                if (gpFill != null)
                                    gpFill.GetBrush(false, out gpBrush);

                                if (gpBrush is GPFPImageBrush)
                                {
                                    GPFPImageBrush gpImageBrush = gpBrush as GPFPImageBrush;
                                    string sViewBoxValue = string.Empty;
                                    // The viewbox is read as a comma-separated string of four
                                    // invariant-culture numbers: x, y, width, height.
                                    gpImageBrush.GetViewBox(true, out sViewBoxValue);

                                    string[] ValuesList = sViewBoxValue.Split(',');
                                    double ViewXValue = Convert.ToDouble(ValuesList[0], CultureInfo.InvariantCulture);
                                    double ViewYValue = Convert.ToDouble(ValuesList[1], CultureInfo.InvariantCulture);
                                    double ViewWidthValue = Convert.ToDouble(ValuesList[2], CultureInfo.InvariantCulture);
                                    double ViewHeightValue = Convert.ToDouble(ValuesList[3], CultureInfo.InvariantCulture);

                                    // sViewBoxValue is reused here to hold the image source URI.
                                    // The bitmap is loaded from it so its pixel size can be
                                    // compared below.
                                    gpImageBrush.GetImageSource(true, out sViewBoxValue);
                                    System.Windows.Media.Imaging.BitmapImage bitmapImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(sViewBoxValue));

                                    // Worked example at 120 DPI: viewbox 0,0,96,48 becomes width
                                    // round(96*120/96)=120 and height round(48*120/96)=60; x and y
                                    // stay as read.
                                    ViewWidthValue = Math.Round(ViewWidthValue * DpiWidthFactor / 96);
                                    ViewHeightValue = Math.Round(ViewHeightValue * DpiHeightFactor / 96);

                                    string sNewViewboxValue = ViewXValue.ToString(CultureInfo.InvariantCulture) + ","
                                        + ViewYValue.ToString(CultureInfo.InvariantCulture) + ","
                                        + ViewWidthValue.ToString(CultureInfo.InvariantCulture) + ","
                                        + ViewHeightValue.ToString(CultureInfo.InvariantCulture);

                                    // The scaled viewbox is written only when it matches the
                                    // bitmap's pixel size exactly, for example a 120x60 image in
                                    // the case above; otherwise the brush keeps its viewbox.
                                    if (ViewWidthValue == bitmapImage.PixelWidth && ViewHeightValue == bitmapImage.PixelHeight)
                                        gpImageBrush.SetViewBox(sNewViewboxValue);

                                }

                            }
                        }
                        else if (GPFPElementType.GPFPGlyph == gpNextElement.GetElementType())
                        {

                            GPFPGlyphsProperties gpGlyphProperties = null;

                            gpGlyphProperties = (GPFPGlyphsProperties)gpProperties;

                            gpResult = gpGlyphProperties.GetOpacity(false, out OpacityValue);
                            if (GPResult.FAILED(gpResult))
                            {
                                break;
                            }

                            // Invisible glyph runs are queued for removal in the same way as
                            // paths.
                            if (!(double.IsNaN(OpacityValue)) && OpacityValue < 0.01)
                            {
                                ltRemoveElements.Add(gpNextElement);
                                gpResult.ErrorCode = GPResult.S_OK;
                                continue;
                            }

                            string strUnicodeValue = string.Empty;
                            gpResult = gpGlyphProperties.GetUnicodeString(false, out strUnicodeValue);
                            if (GPResult.FAILED(gpResult))
                            {
                                break;
                            }
                            string strIndices = string.Empty;
                            gpResult = gpGlyphProperties.GetIndices(false, out strIndices);
                            if (GPResult.FAILED(gpResult))
                            {
                                break;
                            }
                            // Empty text with empty indices is removed. Empty text with indices
                            // present is neither removed nor split and goes on to the fill opacity
                            // check. Text that trims to nothing, such as three spaces, is removed
                            // whatever its indices hold.
                            if (string.IsNullOrEmpty(strUnicodeValue))
                            {
                                if (string.IsNullOrEmpty(strIndices))
                                {
                                    // Remove the element from XPS
                                    ltRemoveElements.Add(gpNextElement);
                                    continue;
                                }
                            } // if condition
                            else if (strUnicodeValue.Trim().Length == 0)
                            {
                                // Remove the element from XPS
                                ltRemoveElements.Add(gpNextElement);
                                continue;
                            } // if condition
                            else
                            {
                                // Each glyph gets a fresh list, so the dictionary entry added
                                // below holds only this glyph's pieces.
                                ltBreakedGlyphs = new List<MIREVO.GPFPElement>();
                                //Process the Glyph Element...
                                gpResult = ProcessGlyphs(gpNextElement, gpGlyphProperties, strIndices, strUnicodeValue, ref ltBreakedGlyphs);
                                if (GPResult.FAILED(gpResult))
                                {
                                    break;
                                }
                                // The original stays in place, rewritten as the first piece if a
                                // cut was made; its other pieces are inserted after it when the
                                // walk ends.
                                BreakedGlyphDictionary.Add(gpNextElement, ltBreakedGlyphs);

                            } // else condition
                        }
                        else if (GPFPElementType.GPFPCanvas == gpNextElement.GetElementType())
                        {

                            GPFPCanvasProperties gpCanvasProperties = null;

                            gpCanvasProperties = (GPFPCanvasProperties)gpProperties;

                            gpResult = gpCanvasProperties.GetOpacity(false, out OpacityValue);
                            if (GPResult.FAILED(gpResult))
                            {
                                break;
                            }

                            // A canvas below 0.01 opacity is removed as a whole, and its children
                            // are not walked.
                            if (!(double.IsNaN(OpacityValue)) && OpacityValue < 0.01)
                            {
                                ltRemoveElements.Add(gpNextElement);
                                gpResult.ErrorCode = GPResult.S_OK;

                                continue;
                            }

                            // The recursion handles the canvas's own children, including their
                            // glyph splits and removals, before the canvas itself goes through the
                            // fill check below.
                            gpResult = OptimizeCollection(gpNextElement);
                            if (GPResult.FAILED(gpResult))
                            {
                                break;
                            }
                        }

                        bool IsOpacityContrast = false;
                        // Runs for each element that was not already queued or failed, of any
                        // type, including types not handled above; a true result queues the
                        // element for removal.
                        gpResult = GPFPFilterHelperCommon.CheckOpacityInFill(gpNextElement, gpProperties, out IsOpacityContrast);
                        if (GPResult.FAILED(gpResult))
                        {
                            break;
                        }

                        if (IsOpacityContrast)
                        {
                            ltRemoveElements.Add(gpNextElement);
                            continue;
                        }
                    }
                }

                //Remove the elements from the child collection - ie., the ones which got removed.
                if (!GPResult.FAILED(gpResult))
                {
                    // Each removal goes through the collection that was walked, chosen again by
                    // its type; null entries are skipped.
                    for (int i = 0; i < ltRemoveElements.Count; ++i)
                    {
                        GPFPElement gpRemoveElement = ltRemoveElements[i];
                        if ((gpRemoveElement != null))
                        {
                            if (GPFPElementType.GPFPFixedPage == gpFPCollection.GetElementType())
                            {
                                ((GPFPFixedPage)gpFPCollection).Remove(gpRemoveElement);
                            }
                            else if (GPFPElementType.GPFPCanvas == gpFPCollection.GetElementType())
                            {
                                ((GPFPCanvasElement)gpFPCollection).Remove(gpRemoveElement);
                            }
                        }
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPOptimizationFilter --- OptimizeCollection(...) :- " + exp.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Creates a new Glyph element out from the original glyph, depending on the breakpoints.
        /// </summary>
        /// <param name="OldGlyph">Original Glyph element</param>
        /// <param name="gpFPGlyphProperties">Properties of the perticular glyph element</param>
        /// <param name="strIndices">Indices string</param>
        /// <param name="strUnicodeString">Unicode string</param>
        /// <returns></returns>
        private GPResult ProcessGlyphs(GPFPElement OldGlyph, GPFPGlyphsProperties gpFPGlyphProperties, string strIndices, string strUnicodeString, ref List<MIREVO.GPFPElement> ltBreakedGlyphs)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Walks the run one glyph at a time, summing widths into CurrentWidth and tracking
                // the tallest glyph in CurrentMaxHeight. When adding the next glyph would pass
                // DidGlyphWidthExceeds, the text and indices gathered so far become one piece, and
                // a new piece starts at that glyph. The first piece (count 0) rewrites the
                // original element; later pieces are new duplicates. A run that never exceeds the
                // limit is left untouched.
                int BreakedGlyphsCount = 0;
                double CurrentWidth = 0.0;
                double CurrentMaxHeight = 0.0;
                StringBuilder CurUCString = new StringBuilder();
                StringBuilder CurIndStringBuilder = new StringBuilder();
                // CurCharStartIndex counts characters after any leading escape. StartCharCount is
                // 2 when the text begins with the escape and 0 otherwise, and substrings add the
                // two.
                int CurCharStartIndex = 0;
                int StartCharCount = 0;

                //Get the Origin X value which we will require to get the Origin Y while creating breaked glyph elements.
                double dGlyphOriginX = 0;
                // The origin results are not checked, so a failed read leaves 0. Only X moves
                // between pieces; all pieces share the same Y.
                gpFPGlyphProperties.GetOriginX(false, out dGlyphOriginX);
                double dGlyphOriginY = 0;
                gpFPGlyphProperties.GetOriginY(false, out dGlyphOriginY);

                string strFontUri = string.Empty;
                gpFPGlyphProperties.GetFontUri(false, out strFontUri);

                double fontRenderingEMSize = 0;
                gpFPGlyphProperties.GetFontRenderingEMSize(false, out fontRenderingEMSize);

                bool bIsSideways = false;
                gpResult = gpFPGlyphProperties.GetIsSideWays(false, out bIsSideways);
                if (GPResult.FAILED(gpResult)) { return gpResult; }

                int nBidiLevel = 0;
                gpResult = gpFPGlyphProperties.GetBidiLevel(false, out nBidiLevel);
                if (GPResult.FAILED(gpResult)) { return gpResult; }

                // The typeface is loaded from the glyph's font URI to measure advance widths and
                // height; a URI that cannot be parsed or loaded throws into the catch.
                Uri fontUri = new Uri(strFontUri);
                GlyphTypeface typeface = new GlyphTypeface(fontUri);
                if (strUnicodeString.StartsWith(ESCAPE_CHARACTERS))
                {
                    StartCharCount = 2;
                }

                string oldGlyphElemntName;
                gpResult = gpFPGlyphProperties.GetName(false, out oldGlyphElemntName);
                if (GPResult.FAILED(gpResult)) { return gpResult; }

                // Height of a plain glyph, typeface height times em size, for example 1.2*10=12;
                // it seeds the running maximum.
                CurrentMaxHeight = GetGlyphHeight(typeface, fontRenderingEMSize);
                // With indices present, each semicolon-separated entry is taken as one glyph and,
                // by position, as one character of the text after the escape.
                if (strIndices.Length > 0)
                {
                    string[] strIndicesArray = strIndices.Split(';');

                    for (int nIndex = 0; nIndex < strIndicesArray.Length; nIndex++)
                    {
                        string strCurrent = strIndicesArray[nIndex];
                        double dCurrentWidth;
                        double dCurrentHeight;
                        gpResult = GetCharacterDimensions(strCurrent, typeface, bIsSideways, fontRenderingEMSize, out dCurrentWidth, out dCurrentHeight);
                        if (GPResult.FAILED(gpResult)) { break; }

                        // The candidate width includes the current entry, and the height is the
                        // taller of the running maximum and this entry, so the test asks whether
                        // this glyph would push the piece over the limit.
                        if (DidGlyphWidthExceeds(CurrentWidth + dCurrentWidth, CurrentMaxHeight > dCurrentHeight ? CurrentMaxHeight : dCurrentHeight, fontRenderingEMSize))
                        {
                            // The piece takes the characters from CurCharStartIndex up to, but not
                            // including, nIndex; for example, start 0 and nIndex 240 give 240
                            // characters. The trailing semicolon is then dropped from the gathered
                            // indices.
                            CurUCString.Append(strUnicodeString.Substring((CurCharStartIndex + StartCharCount), nIndex - CurCharStartIndex));
                            CurIndStringBuilder = CurIndStringBuilder.Remove(CurIndStringBuilder.Length - 1, 1);
                            gpResult = ModifyGlyphs(OldGlyph, gpFPGlyphProperties, BreakedGlyphsCount, CurIndStringBuilder.ToString(), CurUCString.ToString(), dGlyphOriginX, dGlyphOriginY, oldGlyphElemntName, ref ltBreakedGlyphs);
                            if (GPResult.FAILED(gpResult)) { break; }
                            CurCharStartIndex = nIndex;
                            BreakedGlyphsCount++;
                            // An odd bidi level is right-to-left, so the next piece's origin moves
                            // left by the width just emitted; even levels move it right.
                            if (nBidiLevel % 2 != 0)
                                dGlyphOriginX -= CurrentWidth;
                            else
                                dGlyphOriginX += CurrentWidth;

                            // The builders are emptied and the height restarts from this glyph,
                            // which is then added below as the first entry of the new piece.
                            CurrentWidth = 0;
                            CurIndStringBuilder.Length = 0;
                            CurIndStringBuilder.Capacity = 0;
                            CurUCString.Length = 0;
                            CurUCString.Capacity = 0;
                            CurrentMaxHeight = dCurrentHeight;
                        }
                        CurrentWidth += dCurrentWidth;
                        CurrentMaxHeight = CurrentMaxHeight > dCurrentHeight ? CurrentMaxHeight : dCurrentHeight;
                        CurIndStringBuilder.Append(strCurrent + ";"); ;
                    }
                }
                else if (strUnicodeString.Length > 0)
                {
                    // Without indices, each character after the escape is mapped to a glyph index
                    // and measured as a one-field entry; only this character's height enters the
                    // limit test.
                    for (int index = StartCharCount; index < strUnicodeString.Length; index++)
                    {
                        Char ch = strUnicodeString[index];
                        ushort gindex = GPFPXamlParser.GetGlyphFromCharacter(typeface, ch);
                        double dCurrentWidth;
                        double dCurrentHeight;
                        gpResult = GetCharacterDimensions(gindex.ToString(CultureInfo.InvariantCulture), typeface, bIsSideways, fontRenderingEMSize, out dCurrentWidth, out dCurrentHeight);
                        if (GPResult.FAILED(gpResult)) { break; }

                        if (DidGlyphWidthExceeds(CurrentWidth + dCurrentWidth, dCurrentHeight, fontRenderingEMSize))
                        {
                            // Here CurCharStartIndex is relative to the text after the escape, so
                            // the length is index minus StartCharCount minus that start. No
                            // indices are passed for these pieces.
                            CurUCString.Append(strUnicodeString.Substring((CurCharStartIndex + StartCharCount), index - StartCharCount - CurCharStartIndex));
                            gpResult = ModifyGlyphs(OldGlyph, gpFPGlyphProperties, BreakedGlyphsCount, string.Empty, CurUCString.ToString(), dGlyphOriginX, dGlyphOriginY, oldGlyphElemntName, ref ltBreakedGlyphs);
                            if (GPResult.FAILED(gpResult)) { break; }
                            CurCharStartIndex = index - StartCharCount;
                            BreakedGlyphsCount++;
                            if (nBidiLevel % 2 != 0)
                                dGlyphOriginX -= CurrentWidth;
                            else
                                dGlyphOriginX += CurrentWidth;
                            CurrentWidth = 0;
                            CurUCString.Length = 0;
                            CurUCString.Capacity = 0;
                        }
                        CurrentWidth += dCurrentWidth;
                    }
                }
                // The remainder after the last cut becomes the final piece. It is always a new
                // duplicate because its count is at least 1. With no cut, the original glyph keeps
                // its text and indices.
                if (BreakedGlyphsCount > 0)
                {
                    CurUCString.Append(strUnicodeString.Substring((CurCharStartIndex + StartCharCount)));
                    if (CurUCString.Length > 0 || CurIndStringBuilder.Length > 0)
                    {
                        gpResult = ModifyGlyphs(OldGlyph, gpFPGlyphProperties, BreakedGlyphsCount, CurIndStringBuilder.ToString(), CurUCString.ToString(), dGlyphOriginX, dGlyphOriginY, oldGlyphElemntName, ref ltBreakedGlyphs);
                        if (GPResult.FAILED(gpResult)) { return gpResult; }
                    }
                }

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPOptimizationFilter --- ProcessGlyphs(...) :- " + exp.Message;
            }

            return gpResult;
        }
        /// <summary>
        /// Cuts when (w/size+4)*(h/size+4) would exceed 1250, written as a division. Example: size
        /// 10 and height 12 give 1250/(1.2+4)≈240.4, so a piece is cut once its width passes
        /// (240.4-4)*10≈2364.
        /// </summary>
        private Boolean DidGlyphWidthExceeds(double dWidth, double dHeight, double dFontSize)
        {
            if (((UNICODESTRING_BREAKTHRESHOLD / ((dHeight / dFontSize) + 4))) < ((dWidth / dFontSize) + 4))
                return true;
            return false;
        }
        /// <summary>
        /// Parses one indices entry of up to four comma-separated fields: glyph index, advance and
        /// two offsets, each of which may be empty. Height starts at the typeface height; five or
        /// more fields leave the width at 0. Parse errors are returned as E_EXCEPTION.
        /// </summary>
        private GPResult GetCharacterDimensions(string strIndices, GlyphTypeface typeface, bool bIsSideways, double dFontSize, out double dCharacterWidth, out double dCharacterHeight)
        {
            GPResult gpResult = new GPResult();
            dCharacterWidth = 0;
            dCharacterHeight = GetGlyphHeight(typeface, dFontSize);
            try
            {
                string[] values = strIndices.Split(',');
                switch (values.Length)
                {
                    // Index only: the typeface's advance for that glyph, scaled by size/100; for
                    // example, an advance of 50 at size 20 gives 50*0.2=10. An empty index leaves
                    // the width at 0.
                    case 1:
                        if (values[0].Length > 0)
                        {
                            dCharacterWidth = GPFPXamlParser.GetAdvanceWidth(typeface, ushort.Parse(values[0], CultureInfo.InvariantCulture), bIsSideways);
                        }
                        dCharacterWidth = dCharacterWidth * GetFontSizeOffset(dFontSize);
                        break;

                    // An explicit advance replaces the looked-up width: "65,120" at size 20 gives
                    // 120*0.2=24.
                    case 2:
                        if (values[0].Length > 0)
                        {
                            dCharacterWidth = GPFPXamlParser.GetAdvanceWidth(typeface, ushort.Parse(values[0], CultureInfo.InvariantCulture), bIsSideways);
                        }
                        if (values[1].Length > 0)
                        {
                            dCharacterWidth = double.Parse(values[1], CultureInfo.InvariantCulture) * GetFontSizeOffset(dFontSize);
                        }
                        break;

                    // The width is the second field (0 when empty) plus the third, scaled by
                    // size/100; for example, "5,100,20" at size 10 gives (100+20)*0.1=12.
                    case 3:
                        if (values[0].Length > 0)
                        {
                            dCharacterWidth = GPFPXamlParser.GetAdvanceWidth(typeface, ushort.Parse(values[0], CultureInfo.InvariantCulture), bIsSideways);
                        }
                        dCharacterWidth = values[1].Length > 0 ? double.Parse(values[1], CultureInfo.InvariantCulture) : 0;
                        if (values[2].Length > 0)
                        {
                            dCharacterWidth = dCharacterWidth + double.Parse(values[2], CultureInfo.InvariantCulture);
                        }
                        dCharacterWidth = dCharacterWidth * GetFontSizeOffset(dFontSize);

                        break;

                    // The width is computed as for three fields, and a non-empty fourth field,
                    // scaled the same way, is added to the height; for example, 50 at size 10 adds
                    // 5.
                    case 4:
                        if (values[0].Length > 0)
                        {
                            dCharacterWidth = GPFPXamlParser.GetAdvanceWidth(typeface, ushort.Parse(values[0], CultureInfo.InvariantCulture), bIsSideways);
                        }
                        dCharacterWidth = values[1].Length > 0 ? double.Parse(values[1], CultureInfo.InvariantCulture) : 0;
                        if (values[2].Length > 0)
                        {
                            dCharacterWidth = dCharacterWidth + double.Parse(values[2], CultureInfo.InvariantCulture);
                        }
                        dCharacterWidth = dCharacterWidth * GetFontSizeOffset(dFontSize);

                        if (values[3].Length > 0)
                        {
                            dCharacterHeight = dCharacterHeight + (double.Parse(values[3], CultureInfo.InvariantCulture) * GetFontSizeOffset(dFontSize));
                        }
                        break;
                    default:
                        break;
                }
                gpResult.ErrorCode = GPResult.S_OK;

            }
            catch (Exception exception)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPOptimizationFilter --- GetCharacterDimensions(...) :- " + exception.ToString();
            }


            return gpResult;
        }
        /// <summary>
        /// Factor that turns a value in hundredths of the em size into page units; size 12 gives
        /// 0.12.
        /// </summary>
        private double GetFontSizeOffset(double dFontSize)
        {
            return dFontSize / 100;
        }
        /// <summary>
        /// The typeface height is relative to the em size, so multiplying by the rendering size
        /// gives the glyph height; for example, 1.2 at size 10 is 12.
        /// </summary>
        private Double GetGlyphHeight(GlyphTypeface typeface, double dFontSize)
        {
            return (typeface.Height * dFontSize);
        }
        /// <summary>
        /// Applies one piece. The first (count 0) overwrites the original glyph's UnicodeString
        /// and, when present, its Indices. Later pieces become duplicates, named with the
        /// _BreakedGlyph suffix and the count and placed at the given origin, and are added to
        /// ltBreakedGlyphs for insertion later.
        /// </summary>
        private GPResult ModifyGlyphs(GPFPElement OldGlyph, GPFPGlyphsProperties GlyphPrpoperties, int BreakGlyphsCount, string strIndices, string strUnicodeString, double dOriginX, double dOriginY, string strGlyphName, ref List<MIREVO.GPFPElement> ltBreakedGlyphs)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Pieces are cut after the leading escape, so a piece that now starts with a brace
                // needs the escape again to keep its text literal.
                if (strUnicodeString.StartsWith(EXPRESSION_CHARACTER))
                {
                    strUnicodeString = strUnicodeString.Insert(0, ESCAPE_CHARACTERS);
                }
                // Only the final semicolon is removed; EndsWith guarantees that the last one is
                // the final character.
                if (strIndices.EndsWith(";"))
                {
                    strIndices = strIndices.Remove(strIndices.LastIndexOf(';'));
                }
                if (BreakGlyphsCount == 0)
                {
                    gpResult = GlyphPrpoperties.SetUnicodeString(strUnicodeString);
                    if (GPResult.FAILED(gpResult)) { return gpResult; }
                    // Empty indices leave the original's Indices attribute as it was.
                    if (strIndices.Length > 0)
                    {
                        gpResult = GlyphPrpoperties.SetIndices(strIndices);
                        if (GPResult.FAILED(gpResult)) { return gpResult; }
                    }
                }
                else
                {
                    // Create a new element with the breaked up unicode string
                    string strNewGlyphName = (strGlyphName + "_BreakedGlyph" + BreakGlyphsCount);
                    GPFPGlyphElement newGlyphOut = null;
                    // Origins are written as invariant-culture strings, so the decimal separator
                    // does not depend on the machine's locale.
                    gpResult = ((GPFPGlyphElement)OldGlyph).GetDuplicateGlyph(strUnicodeString, strIndices, dOriginX.ToString(CultureInfo.InvariantCulture), dOriginY.ToString(CultureInfo.InvariantCulture), strNewGlyphName, out newGlyphOut);
                    if (GPResult.FAILED(gpResult)) { return gpResult; }
                    ltBreakedGlyphs.Add(newGlyphOut);
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exception)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPOptimizationFilter --- ModifyGlyphs(...) :- " + exception.ToString();
            }
            return gpResult;
        }

        #endregion Private Methods

        #region IGPFilter Members

        /// <summary>
        /// Must run before StartOperation. It stores the communicator and requests the reader, then
        /// the writer; if the reader request fails, the writer is never requested and that failure
        /// is returned.
        /// </summary>
        public GPResult InititalizeFilter(IGPPipelineCommunicator iFilterCommunicator)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // A null communicator returns E_INVALIDARG and leaves every field unset.
                if (iFilterCommunicator == null)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Filter Communicator interface";
                }
                else
                {
                    // Get the reader/writer interfaces and the connecting filter info like PRODUCE/CONSUME
                    _igpFilterCommunicator = iFilterCommunicator;

                    gpResult = iFilterCommunicator.RequestReader(out _igpQueueReader);

                    if (GPResult.FAILED(gpResult)) { return gpResult; }

                    gpResult = iFilterCommunicator.RequestWriter(out _igpQueueWriter);
                } // else condition
            } // try
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPOptimizationFilter --- InitializeFilter(...) :- " + exp.ToString();
            }  // catch block

            return gpResult;

        }

        /// <summary>
        /// Returns E_NOTIMPL with a null list, so callers must check the code before using
        /// uiElementsList.
        /// </summary>
        public GPResult PopulateUIElements(out List<GPUIElement> uiElementsList)
        {
            GPResult gpResult = new GPResult();

            uiElementsList = null;

            gpResult.ErrorCode = GPResult.E_NOTIMPL;

            return gpResult;
        }

        /// <summary>
        /// Only raises the flag; the StartOperation loop sees it before fetching its next part.
        /// </summary>
        public GPResult ShutdownFilter()
        {
            GPResult gpResult = new GPResult();
            try
            {
                _bShutdownFilter = true;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPOptimizationFilter --- ShutdownFilter(...) :- " + exp.ToString();
            }  // catch block
            return gpResult;
        }

        /// <summary>
        /// Fetches parts until shutdown, a null part or the first failure, and dispatches each one
        /// by part type. The value returned is the last step's result, so a normal end by null part
        /// reports the GetParts result.
        /// </summary>
        public GPResult StartOperation()
        {
            GPResult gpResult = new GPResult();
            try
            {
                IGPXPSData igpXPSData = null;

                while (!_bShutdownFilter)
                {
                    // get the part from the queue
                    gpResult = _igpQueueReader.GetParts(out igpXPSData);

                    if (GPResult.FAILED(gpResult)) { break; }

                    // A null part returned with a success code marks the end of input.
                    if (igpXPSData == null) { break; }

                    // Parts are cast with as, so a mismatched object arrives as null; for a page,
                    // that gives E_FAIL in ProcessFP.
                    if (igpXPSData.PartType == GPXPSPartType.eFDS)
                    {
                        IGPFixedDocumentSequence igpFDS = igpXPSData.XPSPart as IGPFixedDocumentSequence;
                        gpResult = ProcessFDS(igpFDS);

                        if (GPResult.FAILED(gpResult)) { break; }
                    }
                    else if (igpXPSData.PartType == GPXPSPartType.eFD)
                    {
                        IGPFixedDocument igpFD = igpXPSData.XPSPart as IGPFixedDocument;
                        gpResult = ProcessFD(igpFD);
                        if (GPResult.FAILED(gpResult)) { break; }
                    }
                    else if (igpXPSData.PartType == GPXPSPartType.eFP)
                    {
                        IGPFixedPage igpFP = igpXPSData.XPSPart as IGPFixedPage;
                        gpResult = ProcessFP(igpFP);

                        if (GPResult.FAILED(gpResult)) { break; }
                    }
                    else
                    {
                        // Any other part type ends the loop with E_FAIL.
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Invalid GP XPS Part Type";
                        break;
                    }
                    igpXPSData = null;
                } // while 

                FilterFinished(gpResult);
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPOptimizationFilter --- StartOperation(...) :- " + exp.ToString();
            }  // catch block

            return gpResult;
        }

        /// <summary>
        /// Page UI updates are not supported by this filter and report E_NOTIMPL.
        /// </summary>
        public GPResult UpdatePagesUI(List<uint> selectedPagesList, EGPUpdateLocation eLocation)
        {
            GPResult gpResult = new GPResult();

            gpResult.ErrorCode = GPResult.E_NOTIMPL;

            return gpResult;
        }

        /// <summary>
        /// Element UI updates likewise report E_NOTIMPL.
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
        /// Escape requests of any ID report E_NOTIMPL, and the parameters are ignored.
        /// </summary>
        public GPResult Escape(int nEscapeID, object[] objParameters)
        {
            GPResult gpResult = new GPResult();

            gpResult.ErrorCode = GPResult.E_NOTIMPL;

            return gpResult;
        }

        #endregion


    }
}
