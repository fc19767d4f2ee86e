/*
 * Turns a stream of XPS parts into N-up sheets. StartOperation pulls parts from the queue reader
 * and passes sequence and document parts to the writer. When 2, 4, 6, 9 or 16 pages per sheet are
 * set, it buffers pages until N are held. DoNUp then builds one new fixed page by choosing its
 * orientation, grid size and page order, and ApplyTransform scales each page into its cell as a
 * Canvas and adds separator lines. Print tickets fall back from sequence to document to page, so
 * parts must arrive in that order. InititalizeFilter must run first, and FilterFinished composes
 * leftover pages into a last, partly filled sheet.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using System.Printing;
using System.Xml;
using MIREVO;
using System.Globalization;
using System.Windows.Media;

namespace TalriVo
{
    /// <summary>
    /// State in the fields carries across every part of a run: the page buffer, the ticket fallback
    /// chain, the enable flag and the current grid size.
    /// </summary>
    class GPNupFilter : IGPPipelineFilter, IGPEscape
    {
        #region "Member Variables"
        /// <summary>
        /// Namespace URI given to the separator Path elements that ApplyTransform adds to the
        /// composed page.
        /// </summary>
        public const string DEF_XMLNS="http://schemas.microsoft.com/xps/2005/06";
        /// <summary>
        /// Set by ShutdownFilter. StartOperation checks it only before reading each part, so a part
        /// already being processed is finished first.
        /// </summary>
        bool _bShutdownFilter = false;
        /// <summary>
        /// Pages waiting to be composed onto the current sheet. NUpDirection takes this field by
        /// ref and may replace it with a reordered list that can include blank padding pages. It is
        /// cleared after each sheet is sent.
        /// </summary>
        private List<IGPFixedPage> _lstIgpFixedPages = new List<IGPFixedPage>();
        IGPQueueReader _igpQueueReader = null;
        IGPQueueWriter _igpQueueWriter = null;
        IGPPipelineCommunicator _igpFilterCommunicator = null;
        /// <summary>
        /// Ticket fallback chain: _ptFD copies _ptFDS when a document ticket lacks orientation or
        /// media size, and _ptFP plays the same role for pages.
        /// </summary>
        PrintTicket _ptFDS = null;
        PrintTicket _ptFD = null;
        PrintTicket _ptFP = null;
        /// <summary>
        /// Cleared by ProcessFDS when pages per sheet is not an N-up value. Once it is false,
        /// nothing in this class sets it back to true.
        /// </summary>
        bool _bIsFilterEnabled = true;
        /// <summary>
        /// _nNUp is the integer value of the pages-per-sheet enum. nNoOfRows and nNoOfCols are
        /// written only by CalcNoOfRowsnColumns and read by NUpDirection and ApplyTransform, so
        /// that call must come first for each sheet.
        /// </summary>
        int _nNUp = 1,nNoOfRows,nNoOfCols;
        /// <summary>
        /// Layout order read from the devmode, set only when N-up is enabled; NUpDirection reorders
        /// the buffered pages by it.
        /// </summary>
        private GPDevmode.ENUpDirection eNUpDirection;
        /// <summary>
        /// Stroke colour of the separator lines drawn between cells.
        /// </summary>
        private const string strSeparatorColor="#FFAFA2A2";
       
        #endregion
        #region private methods
        /// <summary>
        /// Reads the job settings from the communicator's property bag, keeps the sequence ticket
        /// as the root of the fallback chain, decides whether N-up is active and forwards the
        /// sequence part unchanged.
        /// </summary>
        private GPResult ProcessFDS(IGPFixedDocumentSequence igpFDS)
        {
            GPResult gpResult = new GPResult();
            try
            {
                GPDevmode gpDevmode = (GPDevmode)_igpFilterCommunicator.PropertyBag["GP DEVMODE PROPERTY"];
                //Copy the PrintTickets
                _ptFDS = igpFDS.PartPrintTicket;
                GPDevmode.EPagesPerSheet ePgPerSheet = gpDevmode.Devmode.Features.NUp.eNUp;
                // Only these five values turn N-up on; any other value, including one page per
                // sheet, leaves the filter disabled.
                if (GPDevmode.EPagesPerSheet.eTwoUp != ePgPerSheet
                    && GPDevmode.EPagesPerSheet.eFourUp != ePgPerSheet
                    && GPDevmode.EPagesPerSheet.eSixUp != ePgPerSheet
                    && GPDevmode.EPagesPerSheet.eNineUp != ePgPerSheet
                    && GPDevmode.EPagesPerSheet.eSixteenUp != ePgPerSheet)
                {
                    _bIsFilterEnabled = false;
                }
                // Stored even when disabled, because ProcessFP forwards pages directly only when
                // this is 1. CalcNoOfRowsnColumns and DoNUp compare it with 2, 4, 6, 9 and 16, so
                // the grid depends on the enum's numeric values.
                _nNUp = (int)ePgPerSheet;
                if (_bIsFilterEnabled)
                {
                    eNUpDirection=gpDevmode.Devmode.Features.NUp.eNUpDirection;
                }

                gpResult = _igpQueueWriter.SendFDS(igpFDS);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFDS(...) :- " + e.ToString();
            }
            return gpResult;
        }
        /// <summary>
        /// Keeps the document's own ticket only when it names both orientation and media size,
        /// otherwise a clone of the sequence ticket. If no sequence part came first, _ptFDS is
        /// null, Clone throws, and the part is reported as E_EXCEPTION.
        /// </summary>
        private GPResult ProcessFD(IGPFixedDocument igpFD)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == igpFD.PartPrintTicket
                    || null == igpFD.PartPrintTicket.PageOrientation
                    || null == igpFD.PartPrintTicket.PageMediaSize)
                {
                    _ptFD = _ptFDS.Clone();
                }
                else
                {
                    _ptFD = igpFD.PartPrintTicket;
                }

                gpResult = _igpQueueWriter.SendFD(igpFD);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ProcessFD(...) :- " + e.ToString();
            }

            return gpResult;
        }
        /// <summary>
        /// With N-up enabled, makes sure each page carries a ticket with orientation and media
        /// size, then buffers it through AddPageToList. DoNUp later takes the sheet's orientation
        /// and media size from the first buffered page's ticket.
        /// </summary>
        private GPResult ProcessFP(IGPFixedPage igpFP)
        {
            GPResult gpResult = new GPResult();
            try
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
                if (_bIsFilterEnabled)
                {
                    if (null == igpFP.PartPrintTicket
                        || null == igpFP.PartPrintTicket.PageOrientation
                        || null == igpFP.PartPrintTicket.PageMediaSize)
                    {
                        // The first page lacking its own settings seeds _ptFP from the document
                        // ticket. After that _ptFP is the latest complete page ticket, so a page
                        // without settings inherits the one before it.
                        if (null == _ptFP)
                        {
                            _ptFP = _ptFD.Clone();
                        }
                        // Each page gets its own clone, so a change made through one page's ticket
                        // does not reach the cached ticket or any other page.
                        igpFP.PartPrintTicket = _ptFP.Clone();
                    }
                    else
                    {
                        _ptFP = igpFP.PartPrintTicket;
                    }
                    gpResult = AddPageToList(igpFP);
                }
                else if (_nNUp == 1)
                {
                    gpResult = _igpQueueWriter.SendFP(igpFP);
                }
                if (GPResult.FAILED(gpResult))
                    return gpResult;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPNupFilter_ProcessFP(...) :- " + e.ToString();
            }
            return gpResult;
        }
        /// <summary>
        /// Buffers a page and, once the buffer holds exactly _nNUp pages, composes them into one
        /// new page and sends it. For example, 4-up sends a sheet after pages 4, 8, 12 and so on.
        /// </summary>
        private GPResult AddPageToList(IGPFixedPage igpFpObj)
        {
            GPResult gpResult = new GPResult();
            try
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
                _lstIgpFixedPages.Add(igpFpObj);
                if (_lstIgpFixedPages.Count == _nNUp)
                {

                    // The first buffered page's ticket, cloned, becomes the sheet's ticket; DoNUp
                    // sets its orientation to match the composed sheet.
                    PrintTicket ptFp = _lstIgpFixedPages[0].PartPrintTicket.Clone();
                    IGPFixedPage igpFp = null;

                    //Commit multiple XPS Page changes.
                    igpFp = _igpFilterCommunicator.GetNewIGPFixedPage();
                    
					gpResult = DoNUp(ref ptFp,ref igpFp); //call nups 
					if (GPResult.FAILED(gpResult))
						return gpResult;
                    igpFp.PartPrintTicket = ptFp;
                    gpResult = _igpQueueWriter.SendFP(igpFp);
					if (GPResult.FAILED(gpResult))
						return gpResult;
                    // Cleared only after a successful send; a failed DoNUp or SendFP returns early
                    // and leaves the pages in the buffer.
                    _lstIgpFixedPages.Clear();

                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPNupFilter_AddPageToList(...) :- " + e.ToString();
            }
            return gpResult;
        }
        /// <summary>
        /// Builds the sheet in one XmlDocument: it takes the new page's root, chooses orientation
        /// and grid, reorders the buffer, converts each buffered page to a Canvas, sizes the root
        /// from the ticket's media size and lets ApplyTransform place the canvases. The result is
        /// written back into igpFp, and ptFp comes back with its orientation changed.
        /// </summary>
        private GPResult DoNUp(ref PrintTicket ptFp, ref IGPFixedPage igpFp)
        {
            GPResult gpResult = new GPResult();
            GPDevmode.EOrientation eOrientation = GPDevmode.EOrientation.ePortrait;
            try
            {
                string strFPXaml = string.Empty;
                if(GPResult.SUCCEEDED(gpResult = igpFp.GetFixedPageXAML(out strFPXaml)))
                {
                    XmlDocument objXMLDoc = new XmlDocument();
                    // With no resolver, loading the XAML does not fetch external resources such as
                    // DTDs.
                    objXMLDoc.XmlResolver = null;
                    objXMLDoc.LoadXml(strFPXaml);
                    // The new page's root is cloned before the document is reused for the source
                    // pages, and is reattached as the sheet root after the loop.
                    XmlNode objFPNode = objXMLDoc.DocumentElement.Clone();
                    // 2-up and 6-up turn the sheet: a portrait ticket gives a landscape sheet, so
                    // two portrait pages sit side by side. Other counts keep a portrait ticket
                    // portrait. A ticket with no orientation falls to the else branches: portrait
                    // for 2 and 6, landscape otherwise.
                    if (2 == _nNUp || 6 == _nNUp)
                    {
                        if (PageOrientation.Portrait == ptFp.PageOrientation && ptFp.PageOrientation.HasValue)
                        {
                            eOrientation = GPDevmode.EOrientation.eLandscape;
                        }
                        else
                        {
                            eOrientation = GPDevmode.EOrientation.ePortrait;
                        }
                    }
                    else
                    {
                        if (PageOrientation.Portrait == ptFp.PageOrientation && ptFp.PageOrientation.HasValue)
                        {
                            eOrientation = GPDevmode.EOrientation.ePortrait;
                        }
                        else
                        {
                            eOrientation = GPDevmode.EOrientation.eLandscape;
                        }
                    }
                    if (GPResult.SUCCEEDED(gpResult = CalcNoOfRowsnColumns(_nNUp, eOrientation)))
                    {
                        // The field itself is passed by ref, so the reordered list, possibly
                        // padded with blank pages, replaces _lstIgpFixedPages before the loop
                        // below reads it.
                        if(GPResult.SUCCEEDED(gpResult=NUpDirection(ref _lstIgpFixedPages)))
                        {
                            List<XmlNode> lstCanvasNode=new List<XmlNode>(_nNUp);
                            for (int i = 0; i < _lstIgpFixedPages.Count; i++)
                            {
                                _lstIgpFixedPages[i].GetFixedPageXAML(out strFPXaml);
                                // Renaming the root to Canvas lets each source page nest as a
                                // child of the sheet's FixedPage. This is a plain text replace, so
                                // a property element such as <FixedPage.Resources> also becomes
                                // <Canvas.Resources>.
                                strFPXaml = strFPXaml.Replace("<FixedPage", "<Canvas");
                                strFPXaml = strFPXaml.Replace("</FixedPage", "</Canvas");
                                objXMLDoc.LoadXml(strFPXaml);
                                if (objXMLDoc.DocumentElement.Name == "Canvas")
                                {
                                    // Keeps only Width and Height, which ApplyTransform reads for
                                    // scaling. The j-- re-examines index j after RemoveAt shifts
                                    // the next attribute into it.
                                    for (int j = 0; j < objXMLDoc.DocumentElement.Attributes.Count; j++)
                                    {
                                        if (objXMLDoc.DocumentElement.Attributes[j].Name != "Width")
                                        {
                                            if (objXMLDoc.DocumentElement.Attributes[j].Name != "Height")
                                            {
                                                objXMLDoc.DocumentElement.Attributes.RemoveAt(j);
                                                j--;
                                            }
                                        }
                                    }
                                    // The clones belong to objXMLDoc, which is why one document is
                                    // reused: after RemoveAll they can be appended back to it
                                    // without ImportNode.
                                    lstCanvasNode.Add(objXMLDoc.DocumentElement.Clone());
                                }
                            }
                            objXMLDoc.RemoveAll();
                            objXMLDoc.AppendChild(objFPNode);
                            // Landscape swaps the media dimensions. Media 816 wide and 1056 high
                            // gives a root Width of 1056 and a Height of 816, and the ticket is
                            // marked to match.
                            if (GPDevmode.EOrientation.eLandscape == eOrientation)
                            {
                                objXMLDoc.DocumentElement.Attributes["Width"].Value = Convert.ToString(ptFp.PageMediaSize.Height, CultureInfo.InvariantCulture);
                                objXMLDoc.DocumentElement.Attributes["Height"].Value = Convert.ToString(ptFp.PageMediaSize.Width, CultureInfo.InvariantCulture);
                                ptFp.PageOrientation = PageOrientation.Landscape;
                            }
                            else
                            {
                                objXMLDoc.DocumentElement.Attributes["Width"].Value = Convert.ToString(ptFp.PageMediaSize.Width, CultureInfo.InvariantCulture);
                                objXMLDoc.DocumentElement.Attributes["Height"].Value = Convert.ToString(ptFp.PageMediaSize.Height, CultureInfo.InvariantCulture);
                                ptFp.PageOrientation = PageOrientation.Portrait;
                            }
                            // ApplyTransform appends canvases and separators to the root; the page
                            // XAML is replaced only if that succeeds.
                            if (GPResult.SUCCEEDED(gpResult=ApplyTransform(lstCanvasNode,ref objXMLDoc)))
                            {
                                igpFp.SetFixedPageXAML(objXMLDoc.OuterXml);
                                gpResult.ErrorCode = GPResult.S_OK;
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPNupFilter_ModifyXaml(...) :- " + e.ToString();
            }
            return gpResult;
        }
        /// <summary>
        /// Places each canvas in a grid cell of the sheet and adds separator paths. Canvases fill
        /// cells row by row in list order, which is why NUpDirection reorders the list first.
        /// </summary>
        private GPResult ApplyTransform(List<XmlNode> lstCanvasNodes, ref XmlDocument xmldoc)
        {
            GPResult gpResult = new GPResult();
            try
            {
                double dblObjWidth = 0.0F, dblObjHeight = 0, dblFPWitdth = 0.0F, dblFPHeight = 0, dblRatio = 0.0F, dblTransCalcVal = 0.0F;
                double dblTransX = 0.0F, dblTransY = 0.0F, dblWdhOffset = 0.0F, dblHgtOffset = 0.0F;
                double dblVerticalline = 0.0F, dblHorizntalline = 0.0F;
                int _objCount = 0; // to maintain a list of parsed list elements
                //We will be applying explicit transforms as the Rendering engines does not support 
                //TransformGroup. This is understandable as all XPS iDocuments do not have HUGE pages for displaying
                //multiple a number of canvases. This limitation can be overcome by 
                //an imaging filter which creates a big canvas for rendering all the pages on one canvas as done by LibreOffice 
                //or OpenOffice. This in turn leads to very large xps page sizes which might not be useful for scaling purposes.
                if (!double.TryParse(xmldoc.DocumentElement.Attributes["Width"].Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out dblFPWitdth))
                    gpResult.ErrorMessage = "GPNupFilter_ApplyTransform---- The value of fixed page Width is not a\"" + xmldoc.DocumentElement.Attributes["Width"].Value.ToString() + "\" is not a valid double value.";
                else if (!double.TryParse(xmldoc.DocumentElement.Attributes["Height"].Value.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out dblFPHeight))
                     gpResult.ErrorMessage = "GPNupFilter_ApplyTransform---- The value of fixed page Height is not a\"" + xmldoc.DocumentElement.Attributes["Height"].Value.ToString() + "\" is not a valid double value.";
                else
                {
                    // dblWdhOffset holds the cell height and dblHgtOffset the cell width. For
                    // example, a 2x2 grid on an 816 by 1056 sheet gives cells 408 wide and 528
                    // high.
                    dblWdhOffset = dblFPHeight/nNoOfRows;
                    dblHgtOffset = dblFPWitdth/nNoOfCols;
                    dblHorizntalline = dblFPWitdth-1;
                    dblVerticalline = dblFPHeight-1;
                    for (int i = 0; i < nNoOfRows; i++)
                    {
                        for (int j = 0; j < nNoOfCols; j++)
                        {
                            // When there are fewer canvases than cells, as on a partial last
                            // sheet, the remaining cells stay empty but the separators are still
                            // drawn.
                            if (_objCount < lstCanvasNodes.Count)
                            {
                                if (!double.TryParse(lstCanvasNodes[_objCount].Attributes["Width"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out dblObjWidth))
                                {
                                    gpResult.ErrorMessage = "GPNupFilter_ApplyTransform---- The value of fixed page width is not a\"" + lstCanvasNodes[_objCount].Attributes["Width"].Value + "\" is not a valid double value.";
                                    break;
                                }
                                else if (!double.TryParse(lstCanvasNodes[_objCount].Attributes["Height"].Value, NumberStyles.Float, CultureInfo.InvariantCulture, out dblObjHeight))
                                {
                                    gpResult.ErrorMessage = "GPNupFilter_ApplyTransform---- The value of fixed page Height is not a\"" + lstCanvasNodes[_objCount].Attributes["Height"].Value + "\" is not a valid double value.";
                                    break;
                                }
                                else
                                {
                                    // Width and Height are removed once parsed, so the nested
                                    // Canvas carries no size of its own and is placed only by the
                                    // RenderTransform added below.
                                    lstCanvasNodes[_objCount].Attributes.Remove(lstCanvasNodes[_objCount].Attributes["Width"]);
                                    lstCanvasNodes[_objCount].Attributes.Remove(lstCanvasNodes[_objCount].Attributes["Height"]);

                                    // Takes the smaller of the width and height scale factors so
                                    // the whole page fits its cell, capped at 1 so pages are never
                                    // enlarged, then centres the leftover space. In a 2-up
                                    // landscape sheet of 1056 by 816, a cell is 528 by 816. An 816
                                    // by 1056 page then scales by 528/816 ≈ 0.647, giving TransX 0
                                    // and TransY (816 − 683.3)/2 ≈ 66.4.
                                    dblTransCalcVal = dblHgtOffset / dblObjWidth;
                                    dblRatio = dblWdhOffset / dblObjHeight;

                                    if (dblTransCalcVal < dblRatio)
                                    {
                                        if (dblTransCalcVal > 1)
                                            dblTransCalcVal = 1;
                                        dblTransX = (dblHgtOffset - (dblObjWidth * dblTransCalcVal)) / 2; 
                                        dblTransY = (dblWdhOffset - (dblObjHeight * dblTransCalcVal)) / 2;
                                    }
                                    else
                                    {
                                        dblTransCalcVal = dblRatio;
                                        if (1 < dblTransCalcVal)
                                            dblTransCalcVal = 1;
                                        
                                        dblTransX = (dblHgtOffset - (dblObjWidth * dblTransCalcVal)) / 2;
                                        dblTransY = (dblWdhOffset - (dblObjHeight * dblTransCalcVal)) / 2;
                                    }
                                    // Shifts the centred position by the cell's origin. In the 2x2
                                    // example, cell (1,1) at scale 0.5 gets offsets 408 and 528.
                                    dblTransX = (double)(dblHgtOffset * j) + dblTransX;//Centre parameter
                                    dblTransY = (double)(dblWdhOffset * i) + dblTransY;//Centre parameter
                                    // A uniform scale with no rotation, followed by the
                                    // translation into the cell.
                                    Matrix objMatrix = new Matrix(dblTransCalcVal, 0, 0, dblTransCalcVal, dblTransX, dblTransY);
                                    string strTransformMat = objMatrix.ToString(CultureInfo.InvariantCulture);
                                    XmlAttribute objMatAttr = xmldoc.CreateAttribute("RenderTransform");
                                    objMatAttr.Value = strTransformMat;
                                    lstCanvasNodes[_objCount].Attributes.Append(objMatAttr);
                                    xmldoc.DocumentElement.AppendChild(lstCanvasNodes[_objCount]);
                                    _objCount++;
                                }
                            }
                            //Padding adjustment
                            if (i == 0 && j < (nNoOfCols - 1))
                            {
                                string strDataVal = "M" + (dblHgtOffset * (j + 1)).ToString(CultureInfo.InvariantCulture)
                                    + ",1" + "L" + (dblHgtOffset * (j + 1)).ToString(CultureInfo.InvariantCulture)
                                    + "," + dblVerticalline.ToString(CultureInfo.InvariantCulture);
                                XmlNode objPath = xmldoc.CreateElement("Path", DEF_XMLNS);
                                XmlAttribute xmlAttrData = xmldoc.CreateAttribute("Data");
                                xmlAttrData.Value = strDataVal;
                                objPath.Attributes.Append(xmlAttrData);
                                XmlAttribute xmlStroke = xmldoc.CreateAttribute("Stroke");
                                xmlStroke.Value = strSeparatorColor;
                                objPath.Attributes.Append(xmlStroke);
                                XmlAttribute xmlStrokeThickness = xmldoc.CreateAttribute("StrokeThickness");
                                xmlStrokeThickness.Value = "1";
                                objPath.Attributes.Append(xmlStrokeThickness);
                                xmldoc.DocumentElement.AppendChild(objPath);
                            }
                        }

                        // Added after every row at y = cell height × (i+1), running from x=1 to
                        // the width minus 1. For the last row this y equals the page height.
                        string dataval = "M1," + (dblWdhOffset * (i + 1)).ToString(CultureInfo.InvariantCulture)
                            + "L" + dblHorizntalline.ToString(CultureInfo.InvariantCulture) + "," 
                            + (dblWdhOffset * (i + 1)).ToString(CultureInfo.InvariantCulture);
                        XmlNode xmlnodepath = xmldoc.CreateElement("Path", DEF_XMLNS);
                        XmlAttribute xmlattrdata = xmldoc.CreateAttribute("Data");
                        xmlattrdata.Value = dataval;
                        xmlnodepath.Attributes.Append(xmlattrdata);
                        XmlAttribute xmlattr = xmldoc.CreateAttribute("Stroke");
                        xmlattr.Value = strSeparatorColor;
                        xmlnodepath.Attributes.Append(xmlattr);
                        XmlAttribute xmlattrthickness = xmldoc.CreateAttribute("StrokeThickness");
                        xmlattrthickness.Value = "1";
                        xmlnodepath.Attributes.Append(xmlattrthickness);
                        xmldoc.DocumentElement.AppendChild(xmlnodepath);
                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPNupFilter_ApplyTransform " + e.ToString();
            }
            return gpResult;

        }
        /// <summary>
        /// Maps the page count and final orientation to the grid stored in nNoOfRows and nNoOfCols.
        /// Landscape 2-up gives 1x2 and portrait gives 2x1, 6-up gives 2x3 against 3x2, 4, 9 and 16
        /// give square grids, and any other count gives 1x1.
        /// </summary>
        private GPResult CalcNoOfRowsnColumns(int nNUp,GPDevmode.EOrientation eFinalOrientation)
        {
            GPResult gpResult = new GPResult();
            try
            {
                switch (nNUp)
                {
                    case 2:
                        {
                            if (GPDevmode.EOrientation.eLandscape == eFinalOrientation)
                            {
                                    nNoOfRows = 1;
                                    nNoOfCols = 2;
                            }
                            else
                            {
                                nNoOfRows = 2;
                                nNoOfCols = 1;
                            }
                        }
                        break;
                    case 4:
                        {
                            nNoOfRows = 2;
                            nNoOfCols = 2;
                        }
                        break;
                    case 6:
                        {
                            if (GPDevmode.EOrientation.eLandscape == eFinalOrientation)
                            {
                                nNoOfRows = 2;
                                nNoOfCols = 3;
                            }
                            else
                            {
                                nNoOfRows = 3;
                                nNoOfCols = 2;
                            }
                      
                        }
                        break;
                    case 9:
                        {
                            nNoOfRows = 3;
                            nNoOfCols = 3;
                        }
                        break;
                    case 16:
                        {
                            nNoOfRows = 4;
                            nNoOfCols = 4;
                        }
                        break;
                    default:
                        {
                            nNoOfRows = 1;
                            nNoOfCols = 1;
                        }
                        break;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPNupFilter_CalcNoOfRowsnColumns " + e.ToString();
            }
            return gpResult;
        }
        //Differes from duplex filter as we have swapped rows and cols. 
        private GPResult NUpDirection(ref List<IGPFixedPage> lstFp)
        {
            GPResult gpResult = new GPResult();
            List<IGPFixedPage> lstOfFixedPages = new List<IGPFixedPage>();
            List<IGPFixedPage> lstOfFixedPagesLR = new List<IGPFixedPage>();
            try
            {

                // Column-first order: with a 2x2 grid and pages A B C D, the output is A C B D, so
                // A and B fill the left column.
                if (GPDevmode.ENUpDirection.eBottomRight == eNUpDirection || GPDevmode.ENUpDirection.eBottomLeft == eNUpDirection)
                {
                    int[] numArray = new int[nNoOfCols];

                    // An empty buffer is returned unchanged.
                    if (lstFp.Count == 0)
                    {
                        gpResult.ErrorCode = GPResult.S_OK;
                        return gpResult;
                    }
                    gpResult.ErrorCode = GPResult.S_FALSE;

                    //We can never have more than a 4X4
                    bool bHaveToAddMorePages = false;
                    for (int i = 0; i < nNoOfRows; i++)
                    {
                        for (int j = 0; j < nNoOfCols; j++)
                        {
                            if (0 == i)
                            {
                                if (0 == j)
                                {
                                    numArray[j] = 1;
                                }
                                else
                                {
                                    // Row 0 seeds each column with its first 1-based page number,
                                    // spaced by the row count; a 3x3 grid gives 1, 4 and 7.
                                    numArray[j] = numArray[j - 1] + nNoOfRows;
                                }
                                if (numArray[j] <= lstFp.Count)
                                {
                                    lstOfFixedPages.Add(lstFp[(int)numArray[j] - 1]);
                                }
                                else if (lstFp.Count > numArray[0])
                                {
                                    IGPFixedPage igpFixedPage = null;
                                    //Commit multiple XPS Page changes.
                                    igpFixedPage = _igpFilterCommunicator.GetNewIGPFixedPage();
                                    Debug.Assert(null != igpFixedPage);
                                    IGPFixedPageExt igpFiexxedPageExt = igpFixedPage as IGPFixedPageExt;
                                    GPFPFixedPage gPFPFixedPage = null;
                                    gpResult = igpFiexxedPageExt.GetGPFPFixedPage(out gPFPFixedPage);
                                    if (GPResult.FAILED(gpResult))
                                    {
                                        break;
                                    }
                                    System.Windows.Documents.FixedPage fxPage = null;
                                    lstFp[numArray[0]].GetFixedPage(out fxPage);
                                    gPFPFixedPage.FixedPageWidth = fxPage.Width;
                                    gPFPFixedPage.FixedPageHeight = fxPage.Height;
                                    igpFiexxedPageExt.SetGPFPFixedPage(gPFPFixedPage);
                                    lstOfFixedPages.Add(igpFixedPage);

                                }
                                else
                                {
                                    bHaveToAddMorePages = true;
                                    break;
                                }
                            }
                            else
                            {
                                // In later rows numArray[j] holds the 1-based number of the
                                // column's last page, which is also the 0-based index of its next
                                // one. For 2x2 with three pages, the second row takes B, then adds
                                // a blank in place of the missing fourth page.
                                int nCurPgPtr = 0;
                                nCurPgPtr = numArray[j];
                                if (nCurPgPtr < lstFp.Count)
                                {
                                    lstOfFixedPages.Add(lstFp[nCurPgPtr]);
                                    numArray[j] = nCurPgPtr + 1;
                                }
                                else
                                {
                                    if (lstFp.Count > numArray[0])
                                    {
                                        IGPFixedPage igpFixedPage = null;
                                        //Commit multiple XPS Page changes.
                                        igpFixedPage = _igpFilterCommunicator.GetNewIGPFixedPage();
                                        Debug.Assert(null != igpFixedPage);
                                        IGPFixedPageExt igpFiexxedPageExt = igpFixedPage as IGPFixedPageExt;
                                        GPFPFixedPage gPFPFixedPage = null;
                                        gpResult = igpFiexxedPageExt.GetGPFPFixedPage(out gPFPFixedPage);
                                        if (GPResult.FAILED(gpResult))
                                        {
                                            break;
                                        }
                                        // Blank pages added after the first row use this fixed
                                        // size rather than a source page's size.
                                        gPFPFixedPage.FixedPageWidth = 816; //LETTER
                                        gPFPFixedPage.FixedPageHeight = 1056; //LETTER
                                        igpFiexxedPageExt.SetGPFPFixedPage(gPFPFixedPage);
                                        lstOfFixedPages.Add(igpFixedPage);
                                    }
                                    else
                                    {
                                        bHaveToAddMorePages = true;
                                        break;
                                    }
                                }
                            }
                        }
                        if (GPResult.FAILED(gpResult) || bHaveToAddMorePages)
                            break;
                    }
                    //array has moved.
                    lstFp = lstOfFixedPages;
                }
                // Row reversal: with two columns and pages A B C D, the output is B A D C. With A
                // B C it is B A, a blank, then C, so C lands in the right cell.
                if (GPDevmode.ENUpDirection.eLeftBottom == eNUpDirection || GPDevmode.ENUpDirection.eBottomLeft == eNUpDirection)
                {
                    if (lstFp.Count == 0)
                    {
                        gpResult.ErrorCode = GPResult.S_OK;
                        return gpResult;
                    }
                    int nCount = 0;
                    // Each pass takes one full row of nNoOfCols pages, last page first, while at
                    // least nCount + nNoOfCols pages exist.
                    while (lstFp.Count > nNoOfCols + nCount - 1 || (lstFp.Count == nNoOfCols && nCount == 0))
                    {
                        nCount = nCount + nNoOfCols;
                        for (int i = 1; i <= nNoOfCols; i++)
                        {
                            lstOfFixedPagesLR.Add(lstFp[nCount - i]);
                        }
                    }
                    nCount = nCount + nNoOfCols;
                    // A partial last row is reversed too, with blank pages filling slots past the
                    // end of the list.
                    if (lstOfFixedPagesLR.Count < lstFp.Count)
                    {
                        for (int i = 1; i <= nNoOfCols; i++)
                        {
                            if ((nCount - i) < lstFp.Count)
                            {
                                lstOfFixedPagesLR.Add(lstFp[nCount - i]);
                            }
                            else
                            {
                                IGPFixedPage igpFixedPage = null;
                                //Commit multiple XPS Page changes.
                                igpFixedPage = _igpFilterCommunicator.GetNewIGPFixedPage();
                                Debug.Assert(null != igpFixedPage);
                                IGPFixedPageExt igpFiexxedPageExt = igpFixedPage as IGPFixedPageExt;
                                GPFPFixedPage gPFPFixedPage = null;
                                gpResult = igpFiexxedPageExt.GetGPFPFixedPage(out gPFPFixedPage);
                                if (GPResult.FAILED(gpResult))
                                {
                                    break;
                                }
                                gPFPFixedPage.FixedPageWidth = 816; //LETTER
                                gPFPFixedPage.FixedPageHeight = 1056; //LETTER
                                igpFiexxedPageExt.SetGPFPFixedPage(gPFPFixedPage);
                                lstOfFixedPagesLR.Add(igpFixedPage);
                            }

                        }
                    }
                    //array has moved.
                    lstFp = lstOfFixedPagesLR;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPNupFilter_NUpDirection " + e.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// After the read loop, and only when it ended with success, composes the pages left in the
        /// buffer into one last sheet the same way AddPageToList does. For example, 4-up with six
        /// pages sends a second sheet holding two pages, with the other cells empty or filled by
        /// NUpDirection's blank pages.
        /// </summary>
        private GPResult FilterFinished(GPResult gpFilterResult)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (GPResult.SUCCEEDED(gpFilterResult))
                {   //Process any remaining pages
                    if (0 < _lstIgpFixedPages.Count)
                    {

                        PrintTicket ptFp = _lstIgpFixedPages[0].PartPrintTicket.Clone();
                        GPFPFixedPage gPFPFixedPage = null;
                        IGPFixedPage igpCommitedFP = null;
                        igpCommitedFP = _igpFilterCommunicator.GetNewIGPFixedPage();
                        gpResult = ((IGPFixedPageExt)igpCommitedFP).GetGPFPFixedPage(out gPFPFixedPage);
                        if (GPResult.FAILED(gpResult))
                            return gpResult;
                        //Create fixed page panther internal representation.
                        IGPFixedPage igpFp = null;

                        //Commit multiple XPS Page changes.
                        igpFp = _igpFilterCommunicator.GetNewIGPFixedPage();
                        gpResult = DoNUp(ref ptFp,ref igpFp);
						if (GPResult.FAILED(gpResult))
							return gpResult;
                        igpFp.PartPrintTicket = ptFp;
                        gpResult = _igpQueueWriter.SendFP(igpFp);
						if (GPResult.FAILED(gpResult))
							return gpResult;
                        _lstIgpFixedPages.Clear();
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "FilterFinished(...) :- " + e.ToString();
            }
            return gpResult;
        }

        #endregion
        #region IGPPipelineFilter Members

        /// <summary>
        /// Keeps the communicator and requests the reader, then the writer only if the reader was
        /// obtained. The returned result is that of the last request made.
        /// </summary>
        public GPResult InititalizeFilter(IGPPipelineCommunicator iFilterCommunicator)
        {
            GPResult gpResult = new GPResult();

            try
            {
                if (null == iFilterCommunicator)
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "Invalid Filter Communicator interface";
                }
                else
                {
                    _igpFilterCommunicator = iFilterCommunicator;

                    if ( GPResult.SUCCEEDED(gpResult = iFilterCommunicator.RequestReader(out _igpQueueReader)) )
                        gpResult = iFilterCommunicator.RequestWriter(out _igpQueueWriter);
                }
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "InitializeFilter(...) :- " + e.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Offers no UI elements: the list is null and the result is E_NOTIMPL.
        /// </summary>
        public GPResult PopulateUIElements(out List<GPUIElement> uiElementsList)
        {
            GPResult gpResult = new GPResult();
            uiElementsList = null;
            gpResult.ErrorCode = GPResult.E_NOTIMPL;
            return gpResult;
        }

        /// <summary>
        /// Only raises the flag that StartOperation checks between parts; it does not interrupt a
        /// part already being processed.
        /// </summary>
        public GPResult ShutdownFilter()
        {
            GPResult gpResult = new GPResult();

            try
            {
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

        /// <summary>
        /// Main loop: reads parts until shutdown or until GetParts fails or yields no data, and
        /// sends each to its handler by part type. Any failure or an unknown part type stops the
        /// loop.
        /// </summary>
        public GPResult StartOperation()
        {
            GPResult gpResult = new GPResult();

            try
            {
                IGPFixedPage igpFp = null;
                IGPXPSData igpXPSData = null;
                while (false == _bShutdownFilter)
                {
                    gpResult = _igpQueueReader.GetParts(out igpXPSData);
                    if (GPResult.FAILED(gpResult) || null == igpXPSData)
                    {
                        break;
                    }
                    //Since this is an ASYNC read, all we need to do is perform the required transformations on the XPS
                    if (GPXPSPartType.eFDS == igpXPSData.PartType)
                    {
                        IGPFixedDocumentSequence igpFDS = igpXPSData.XPSPart as IGPFixedDocumentSequence;
                        gpResult = ProcessFDS(igpFDS);
					    if (GPResult.FAILED(gpResult))
						    break;
                    }
                    else if (igpXPSData.PartType == GPXPSPartType.eFD)
                    {
                        IGPFixedDocument igpFD = igpXPSData.XPSPart as IGPFixedDocument;
                        gpResult = ProcessFD(igpFD);
					    if (GPResult.FAILED(gpResult))
						    break;
                    }
                    else if (GPXPSPartType.eFP == igpXPSData.PartType)
                    {
                        igpFp = igpXPSData.XPSPart as IGPFixedPage;
						gpResult = ProcessFP(igpFp);
						if (GPResult.FAILED(gpResult))
							break;
                    }
                    else
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "Invalid GP XPS Part Type";
                        break;
                    }
                    // Cleared so that the null check at the top of the next pass applies to newly
                    // read data only.
                    igpXPSData = null;
                }
                // The leftover pages are flushed here. Its result is discarded, so the value
                // returned is the read loop's result.
                GPResult.FAILED(FilterFinished(gpResult));
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "StartOperation(...) :- " + e.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Not implemented; always returns E_NOTIMPL.
        /// </summary>
        public GPResult UpdatePagesUI(List<uint> selectedPagesList, EGPUpdateLocation eLocation)
        {
            GPResult gpResult = new GPResult();
            gpResult.ErrorCode = GPResult.E_NOTIMPL;
            return gpResult;
        }

        /// <summary>
        /// Not implemented; always returns E_NOTIMPL.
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
        /// No escape IDs are handled; every call returns E_NOTIMPL.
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
