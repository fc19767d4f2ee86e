/*
 * Reads and writes the XAML markup of fixed-page content through System.Xml. It turns PathGeometry
 * elements and their PathFigure children either into GPFPPathGeometry objects or into path markup
 * text, and it creates or edits Path, Glyphs and Canvas elements and their x:Uid, Height, Width
 * and RenderTransform items. Geometry flows from GetPathgeometryFromNode to GetGeometryFromData
 * (for a Figures attribute) or GetGeometryFromPathFigList, then ResolvePathFig per figure, then
 * ResolvePolyLineSeg and the other segment resolvers. The text route mirrors it (GetDataFromNode,
 * GetDataFromPathFigList, ResolveDataFromPathFig) and appends into one shared StringBuilder. Every
 * method reports through a GPResult instead of throwing, and turns any caught exception into
 * E_EXCEPTION.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Text;
using System.Xml;
using System.Windows.Xps.Packaging;
using System.Windows.Resources;
using System.Windows.Markup;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Globalization;

namespace MIREVO
{
    public partial class GPFPXamlParser : GPFPProperties, IDisposable
    {
            #region Public Funcitons
        /// <summary>
        /// Gets path geometry for the rectangle with the given dimensions and position.
        /// </summary>
        /// <param name="rectObj"> Rectangle object which describes position,orientation and dimensions of the object.</param> 
        /// <param name="pathGeometry"> Returned path geometry containing complete information of given rectangle.</param> 
        /// <returns>
        /// GPResult        contains an object and a possible error message generated when executing
        /// this method.
        /// </returns>
        /// 
        public GPResult GetGeometryFromRect(Rect rectObj, out GPFPPathGeometry pathGeometry)
        {
            // The rectangle travels as text. GetDataFromRect first writes path data for it, and
            // that text is parsed back into a geometry with no extra path size.
            GPResult gpResult = new GPResult();
            pathGeometry = null;

            try
            {
                StringBuilder strBuilder = null;
                gpResult = GetDataFromRect(rectObj, out strBuilder);
                if (false == GPResult.FAILED(gpResult))
                {
                    // In this branch the result from GetDataFromRect is kept and only the message
                    // is replaced, so pathGeometry stays null.
                    if (null == strBuilder)
                    {
                        gpResult.ErrorMessage = ("GPFPXmlParser_GetData ------data is null");
                    }
                    else
                    {
                        // The extra size of 0 leaves every parsed point where the data puts it.
                        gpResult = GetGeometryFromData(strBuilder.ToString(), 0, out pathGeometry);
                        if (false == GPResult.FAILED(gpResult))
                        {
                            gpResult.ErrorCode = GPResult.S_OK;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception from either step ends up here. pathGeometry then holds whatever
                // was assigned before the throw, which may be null.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXmlParser_GetGeometryFromRect ------" + ex.ToString();
            }

            return gpResult;
        }

            #endregion Public Functions

            #region Functions which may be called by any one
        /// <summary>
        /// Not longer the function. Used to create a windows.media.brush object. Creates node for the given brush object.
        /// </summary>
        /// <param name="igpfpbrushObj"> IGPFPBrush typed object. it describes the type of object as -
        ///  0->GPFP_BRUSH_TYPE_SOLID_COLOR // 1->GPFP_BRUSH_TYPE_LINEAR_GRADIENT 
        ///  // 2->GPFP_BRUSH_TYPE_RADIAL_GRADIENT // 3->GPFP_BRUSH_TYPE_IMAGE_BRUSH</param> 
        /// <param name="xmlnodeBrush"> Returned output of xmlnode for the object.</param> 
        /// <returns>
        /// gpResult        contains an object and a possible error message generated when executing
        /// this method.
        /// </returns>
        /// 
        public GPResult CreateXmlNodeForBrush(IGPFPBrush igpfpbrushObj, out  XmlNode xmlnodeBrush)
        {
            // xmlnodeBrush stays null for every brush type except a solid colour. Those other
            // types still fall through to S_OK.
            GPResult gpResult = new GPResult();
            xmlnodeBrush = null;
            try
            {
                if (null == igpfpbrushObj)
                {
                    gpResult.ErrorMessage  = "GPFPXamlParser_CreateXmlNodeForBrush ----brush object is null";
                }
                // The element is built in a new, private XmlDocument. To insert it into another
                // document, a caller must first import it with ImportNode, because System.Xml
                // rejects nodes owned by a different document.
                XmlDocument xmldocumentObj = new XmlDocument();
                // Both enum values are compared as ints. Only the solid colour case is handled,
                // and the cast to GPFPSolidColorBrush depends on GetBrushType matching the real
                // type.
                if ((int)igpfpbrushObj.GetBrushType() == (int)GPFPBrushType.GPFPSolidColor)
                {
                    GPFPSolidColorBrush gpfpScbObj = (GPFPSolidColorBrush)igpfpbrushObj;
                    xmldocumentObj.AppendChild(xmldocumentObj.CreateElement("SolidColorBrush",DEF_XMLNS));
                    if (xmldocumentObj.ChildNodes.Count == 0)
                    {
                        gpResult.ErrorMessage = ("GPFPXamlParser_CreateXmlNodeForBrush ---- no child node created ");
                        return gpResult;
                    }
                    else
                    {
                        XmlNode xmlnodeColorBrush =null;
                        int nCount =0;
                        // GetNextElement starts at index 0 of the document's children to fetch the
                        // SolidColorBrush element just appended. A failed lookup is returned as
                        // is.
                        if (GPResult.FAILED(gpResult = GetNextElement(xmldocumentObj.ChildNodes, ref nCount, out xmlnodeColorBrush))) 
                            return gpResult;

                        XmlElement xmlelmntColorBrush = (XmlElement)xmlnodeColorBrush;
                        string strColor;
                        // The colour text from GetColor is written unchanged as the XAML Color
                        // attribute, for example Color="#FF0000FF" if that is what GetColor
                        // produces.
                        gpfpScbObj.GetColor(true, out strColor);
                        xmlelmntColorBrush.SetAttribute("Color", strColor);
                        xmlnodeBrush = xmlnodeColorBrush;
                    }
                }
                // The solid colour case and the unhandled brush types both reach S_OK here.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_CreateXmlNodeForBrush ---- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Gets the collection of all 'Canvas' Nodes from the given node object.
        /// </summary>
        /// <param name="xmldocObj"> XmlDocument object containing the Xaml document.</param> 
        /// <param name="PathNodeList"> Returned nodelist containing "Canvas" nodes.</param> 
        /// <returns>
        //  gpResult        contains an object and a possible error message generated when executing
        /// this method.
        /// </returns>        
        /// 

        public GPResult GetPathElements(XmlDocument xmldocObj, out XmlNodeList PathNodeList)
        {
            GPResult gpResult = new GPResult();
            PathNodeList = null;
            try
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
                // GetElementsByTagName matches the qualified name, so only unprefixed Canvas
                // elements are found, in document order. The list is live: adding or removing
                // Canvas elements while walking it changes its contents.
                PathNodeList = xmldocObj.GetElementsByTagName("Canvas");
                if (!GPResult.FAILED(gpResult))
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("UIElementManager_GetPathElements :-" + ex.ToString());
            }
            return gpResult;
        }

        #endregion
        #region Public Xaml Parser Functions
        /// <summary>
        /// Creates a new "Path" node corrosponding to a "UIElement node" i.e., to any xml element which gets resolved to a uielement once xaml processing is completed.
        /// </summary>
        /// <param name="ParentNode">The parent xml node</param>
        /// <param name="NewPathNode">The newly created node.</param>
        /// <returns>GPResult object. Defines the success of an operation.</returns>
        internal GPResult CreateNewPathNode(XmlNode ParentNode, out XmlNode NewPathNode)
        {
            // Path, Glyphs and Canvas creation share one pattern. The new element is created in
            // the parent's owner document under DEF_XMLNS but is not appended, so the caller must
            // insert it.
            GPResult gpResult = new GPResult();
            NewPathNode = null;
            try
            {
                // Only element parents are accepted. A document node or text node gives E_FAIL,
                // and a null parent throws and becomes E_EXCEPTION.
                if (ParentNode.NodeType != XmlNodeType.Element)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = ( "GPFPXamlParser.CreateNewPathNode --- \r\n                        The parent is not an XMLNode");
                }
                else
                {
                    NewPathNode = ParentNode.OwnerDocument.CreateElement("Path", DEF_XMLNS);
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Builds an unattached Glyphs element in the parent's document, following the same rules
        /// as the Path variant above.
        /// </summary>
        internal GPResult CreateNewGlyphNode(XmlNode ParentNode, out XmlNode NewGlyphNode)
        {
            GPResult gpResult = new GPResult();
            NewGlyphNode = null;
            try
            {
                if (ParentNode.NodeType != XmlNodeType.Element)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = ("GPFPXamlParser.CreateNewPathNode --- \r\n                        The parent is not an XMLNode");
                }
                else
                {
                    // Like Path, Glyphs uses the default XAML namespace held in DEF_XMLNS, so it
                    // serialises without a prefix.
                    NewGlyphNode = ParentNode.OwnerDocument.CreateElement("Glyphs", DEF_XMLNS);
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Builds an unattached Canvas element in the parent's document. GetPathElements can find
        /// such elements once they are inserted without a prefix.
        /// </summary>
        internal GPResult CreateNewCanvasNode(XmlNode ParentNode, out XmlNode NewCanvasNode)
        {
            GPResult gpResult = new GPResult();
            NewCanvasNode = null;
            try
            {
                if (ParentNode.NodeType != XmlNodeType.Element)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = ("GPFPXamlParser.CreateNewPathNode --- \r\n                        The parent is not an XMLNode");
                }
                else
                {
                    NewCanvasNode = ParentNode.OwnerDocument.CreateElement("Canvas", DEF_XMLNS);
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Deletes the x:Uid attribute, matched by local name and XAML namespace URI whatever its
        /// prefix. A node without one still returns S_OK.
        /// </summary>
        internal GPResult RemoveUid(XmlNode ElementNode)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Attributes is null for nodes that are not elements, so such a node throws here
                // and the result is E_EXCEPTION.
                XmlAttribute xaUid = ElementNode.Attributes["Uid", "http://schemas.microsoft.com/winfx/2006/xaml"];
                if (null != xaUid)
                {
                    ElementNode.Attributes.Remove(xaUid);
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "RemoveUid(...) failed." + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Writes UidString into x:Uid. The attribute is created first when missing, and an
        /// existing value is overwritten.
        /// </summary>
        internal GPResult SetUid(XmlNode ElementNode, string UidString)
        {
            GPResult gpResult = new GPResult();
            try
            {
                XmlAttribute xaUid = ElementNode.Attributes["Uid", "http://schemas.microsoft.com/winfx/2006/xaml"];
                if (null == xaUid)
                {
                    // A new attribute always gets the prefix x. An existing Uid attribute under a
                    // different prefix is found by namespace and reused, with its prefix kept.
                    xaUid = ElementNode.OwnerDocument.CreateAttribute("x", "Uid", "http://schemas.microsoft.com/winfx/2006/xaml");
                    ElementNode.Attributes.Append(xaUid);
                }
                xaUid.Value = UidString;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Reads x:Uid. A missing attribute and an empty value both give String.Empty with S_OK, so
        /// callers cannot tell the two apart.
        /// </summary>
        internal GPResult GetUid(XmlNode ElementNode, out string UidString)
        {
            GPResult gpResult = new GPResult();
            UidString = String.Empty;
            try
            {
                XmlAttribute xaUid = ElementNode.Attributes["Uid", "http://schemas.microsoft.com/winfx/2006/xaml"];
                if (null != xaUid)
                {
                    UidString = xaUid.Value;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Sets an unqualified Height attribute on any element, not only a FixedPage. A null node
        /// gives S_FALSE and changes nothing.
        /// </summary>
        internal GPResult SetElementHeight(XmlNode FixedPageNode, double FixedPageHeight)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == FixedPageNode)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    XmlAttribute xmlAttribute = FixedPageNode.Attributes["Height"];
                    if (null == xmlAttribute)
                    {
                        xmlAttribute = FixedPageNode.OwnerDocument.CreateAttribute("Height");
                        FixedPageNode.Attributes.Append(xmlAttribute);
                    }
                    // InvariantCulture keeps a dot as the decimal mark: 1056.5 is written as
                    // "1056.5" even on a machine whose locale uses a comma.
                    xmlAttribute.Value = FixedPageHeight.ToString(CultureInfo.InvariantCulture);
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Sets an unqualified Width attribute in the same way as SetElementHeight: created when
        /// missing, overwritten otherwise, S_FALSE for a null node.
        /// </summary>
        internal GPResult SetElementWidth(XmlNode FixedPageNode, double FixedPageWidth)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == FixedPageNode)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    XmlAttribute xmlAttribute = FixedPageNode.Attributes["Width"];
                    if (null == xmlAttribute)
                    {
                        xmlAttribute = FixedPageNode.OwnerDocument.CreateAttribute("Width");
                        FixedPageNode.Attributes.Append(xmlAttribute);
                    }
                    // Formatted with InvariantCulture, so 816.25 always becomes "816.25".
                    xmlAttribute.Value = FixedPageWidth.ToString(CultureInfo.InvariantCulture);
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Despite the out parameter's name, the returned XmlNode is an attribute, not an element.
        /// ParentNode only supplies the owner document, and nothing is attached to it.
        /// </summary>
        internal GPResult CreateNewMatrixTransformNode(XmlNode ParentNode, out XmlNode NewMatrixTransformNode)
        {
            GPResult gpResult = new GPResult();
            NewMatrixTransformNode = null;
            try
            {
                // The attribute is named RenderTransform and sits in the DEF_XMLNS namespace. Its
                // value is empty until the caller sets it.
                XmlAttribute xmlAttribute = ParentNode.OwnerDocument.CreateAttribute("RenderTransform", DEF_XMLNS);
                NewMatrixTransformNode=xmlAttribute;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult;
        }
        #endregion

        #region private functions
         /// <summary>
         /// Returns a PathGeometry's figures as path markup text: the Figures attribute as written,
         /// text rebuilt from PathFigure children, or String.Empty. A null node gives S_FALSE and
         /// leaves strData null.
         /// </summary>
         private GPResult GetDataFromNode(XmlNode xmlnodeObj, out string strData)
        {
            GPResult gpResult = new GPResult();
            strData = null;
            try
            {
                if (null == xmlnodeObj)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    // The name check uses LocalName, so a prefixed PathGeometry still matches. Any
                    // other element yields empty text with S_OK.
                    if ("PathGeometry" == xmlnodeObj.LocalName)
                    {
                        if (null != xmlnodeObj.Attributes["Figures"])
                        {
                            // The attribute wins over child figures. When it is present, children
                            // are never read.
                            strData = (string)xmlnodeObj.Attributes["Figures"].Value;
                        }
                        else
                        {
                            // A failure while rebuilding the children's text is returned at once,
                            // before the S_OK below.
                            if (0 < xmlnodeObj.ChildNodes.Count)
                            {
                                if (false == GPResult.FAILED(gpResult = GetDataFromPathFigList(xmlnodeObj.ChildNodes, out strData)))
                                {
                                    
                                }
                                else
                                {
                                    return gpResult;
                                }
                            }
                            /*Nothing inside Pathgeometry. So returning empty data*/
                            else
                            {
                                strData = string.Empty;
                            }
                        }
                    }
                    else
                    {
                        // Non-PathGeometry nodes are treated as having no figures rather than as
                        // an error.
                        strData = string.Empty;
                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_GetPathgeometryFromNode------" + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Builds a GPFPPathGeometry from a PathGeometry element. dPathExtraSize is passed down to
        /// the parsers of the data text and of polyline segments. A null node gives S_FALSE with a
        /// null geometry, and any other element gives an empty geometry with S_OK.
        /// </summary>
        private GPResult GetPathgeometryFromNode(XmlNode xmlnodeObj, double dPathExtraSize, out GPFPPathGeometry pathgeoObj)
        {
            GPResult gpResult = new GPResult();
            pathgeoObj = null;
            try
            {
                if (null == xmlnodeObj)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    // This placeholder is replaced on every branch that parses figures.
                    pathgeoObj = new GPFPPathGeometry();
                    if ("PathGeometry" == xmlnodeObj.LocalName)
                    {
                        if (null != xmlnodeObj.Attributes["Figures"])
                        {
                            // Figures text takes priority over child PathFigure elements, as in
                            // GetDataFromNode, and a parse failure is returned early.
                            if (false == GPResult.FAILED(gpResult = GetGeometryFromData(xmlnodeObj.Attributes["Figures"].Value, dPathExtraSize, out pathgeoObj)))
                            {

                            }
                            else
                            {
                                return gpResult;
                            }
                        }
                        else
                        {
                            // With no attribute, each child must be a PathFigure.
                            // GetGeometryFromPathFigList rejects the list on the first child with
                            // another name.
                            if (0 < xmlnodeObj.ChildNodes.Count)
                            {
                                if (false == GPResult.FAILED(gpResult = GetGeometryFromPathFigList(xmlnodeObj.ChildNodes, dPathExtraSize, out pathgeoObj)))
                                {

                                }
                                else
                                {
                                    return gpResult;
                                }
                            }
                            /*Nothing inside Pathgeometry. So creating an empty pathgeometry*/
                            else
                            {
                                // An element with neither a Figures attribute nor children still
                                // returns a usable, empty geometry.
                                pathgeoObj = new GPFPPathGeometry();
                            }
                        }
                        // The Transform attribute is applied after the figures from either source.
                        // The attribute node and this parser are handed to GPFPMatrixTransform to
                        // interpret.
                        if (null != (xmlnodeObj.Attributes["Transform"]))
                        {                        
                            GPFPMatrixTransform matrixTrans = new GPFPMatrixTransform((XmlNode) xmlnodeObj.Attributes["Transform"] , this);
                            ((GPFPPathGeometry)pathgeoObj).Transform = matrixTrans;
                        }
                    }
                    else
                    {
                        // Non-PathGeometry nodes give an empty geometry, mirroring the empty text
                        // from GetDataFromNode.
                        pathgeoObj = new GPFPPathGeometry ();
                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_GetPathgeometryFromNode------" + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Collects one GPFPPathFigure per PathFigure child. The geometry is created before the
        /// try, so the caller gets a non-null object, possibly partly filled, even on failure.
        /// </summary>
        private GPResult GetGeometryFromPathFigList(XmlNodeList xmlPathFigLst, double dPathExtraSize, out GPFPPathGeometry PathGoemetry)
        {
            GPResult gpResult = new GPResult();
            PathGoemetry = new GPFPPathGeometry();
            try
            {
                GPFPPathFigure pathFig = null;
                foreach (XmlNode xmlNode in xmlPathFigLst)
                {
                    pathFig = null;
                    // Any child with a different LocalName, which includes an XML comment
                    // ("#comment") or a whitespace node, stops the loop with E_FAIL. Figures added
                    // before it stay in the geometry.
                    if ("PathFigure" != xmlNode.LocalName)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "GetGeometryFromPathFigList() :- Invalid Xaml Document";
                        break;
                    }
                    // ResolvePathFig's result replaces gpResult on each pass, so the last figure's
                    // code decides the outcome unless it is a failure.
                    gpResult = ResolvePathFig(xmlNode, dPathExtraSize, out pathFig);
                    if (true == GPResult.FAILED(gpResult))
                    {
                        break;
                    }
                    // ResolvePathFig leaves the figure null when it lacks attributes, children or
                    // a StartPoint. Such figures are skipped rather than added empty.
                    if(null!=pathFig)
                        PathGoemetry.PathFigureCollection.Add(pathFig);
                }
                if (!GPResult.FAILED(gpResult))
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Text counterpart of GetGeometryFromPathFigList. All figures append into one builder with
        /// no separator, so two figures give text like "M0,0L1,1M2,2L3,3".
        /// </summary>
        private GPResult GetDataFromPathFigList(XmlNodeList xmlPathFigLst,  out string strData)
        {
            GPResult gpResult = new GPResult();
            StringBuilder sbTempData = new StringBuilder();
            strData = string.Empty;
            try
            {
                foreach (XmlNode xmlNode in xmlPathFigLst)
                {
                    if ("PathFigure" != xmlNode.LocalName)
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        gpResult.ErrorMessage = "GetGeometryFromPathFigList() :- Invalid Xaml Document";
                        break;
                    }
                    // The shared builder collects every figure in order. A figure that appends
                    // nothing, such as one without a StartPoint, adds no text.
                    gpResult = ResolveDataFromPathFig(xmlNode,ref sbTempData);
                    // strData is refreshed after each figure, so a failure that stops the loop
                    // still returns the text gathered up to that point.
                    strData = sbTempData.ToString();
                    if (true == GPResult.FAILED(gpResult))
                    {
                        break;
                    }
                }
                if (!GPResult.FAILED(gpResult))
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Turns one PathFigure element into a GPFPPathFigure: the StartPoint, the IsClosed and
        /// IsFilled flags, and its stroked segments. A figure without attributes, without children
        /// or without StartPoint returns S_FALSE with a null figure.
        /// </summary>
        private GPResult ResolvePathFig(XmlNode XmlPathFig, double dPathExtraSize, out GPFPPathFigure PathFigure)
        {
            GPResult gpResult = new GPResult();
            PathFigure = null;
            try
            {
                // A closed figure with no segments is also treated as empty, so a lone StartPoint
                // never becomes a figure.
                if (0 == XmlPathFig.Attributes.Count)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    if (0 == XmlPathFig.ChildNodes.Count)
                    {
                        /*Returning empty path*/
                        gpResult.ErrorCode = GPResult.S_FALSE;
                    }
                    else
                    {
                        // StartPoint is required. Its absence gives the same S_FALSE and null
                        // figure as an empty element.
                        if (null == XmlPathFig.Attributes["StartPoint"])
                        {
                            gpResult.ErrorCode = GPResult.S_FALSE;
                        }
                        else
                        {
                            PathFigure = new GPFPPathFigure();
                            String str = XmlPathFig.Attributes["StartPoint"].Value;
                            str = str.Trim();
                            StringBuilder strBuilderTmp = new StringBuilder();
                            double dX = 0, dY = 0;
                            // Scans "x,y" one character at a time and skips whitespace, so "10,
                            // 20" and "10,20" both become (10,20). The comma ends X and the last
                            // character ends Y. Text with no comma, such as "5", gives (0,5).
                            for(int i=0; i<str.Length; i++)
                            {
                                if(!Char.IsWhiteSpace(str[i]))
                                {
                                    if(',' == str[i])
                                    {
                                        // An unparseable X, for example "a,3", sets the message
                                        // and stops the scan, so StartPoint is never assigned by
                                        // this loop. The figure is still built from the other
                                        // attributes.
                                        if (!double.TryParse(strBuilderTmp.ToString(), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out dX))
                                        {
                                            gpResult.ErrorMessage = ("GPFPXamlParser_ResolvePathFig\"" + strBuilderTmp.ToString() + "\" is not a valid double value.");
                                            break;
                                        }
                                        strBuilderTmp.Remove(0, strBuilderTmp.Length);
                                    }
                                    else
                                    {
                                        strBuilderTmp.Append(str[i]);
                                        // Y is parsed only when the final character is reached,
                                        // and this is the one place where StartPoint is assigned.
                                        if (i == str.Length - 1)
                                        {
                                            if (false == String.IsNullOrEmpty(strBuilderTmp.ToString()))
                                            {
                                                if (!double.TryParse(strBuilderTmp.ToString(), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out dY))
                                                {
                                                    gpResult.ErrorMessage = ("GPFPXamlParser_ResolvePathFig\"" + strBuilderTmp.ToString() + "\" is not a valid double value.");
                                                    break;
                                                }
                                                PathFigure.StartPoint = new Point(dX, dY);
                                                strBuilderTmp.Remove(0, strBuilderTmp.Length);
                                            }
                                        }
                                    }
                                }
                            }
                            // The comparison is exact and case-sensitive, so only "true" closes
                            // the figure. "True" or "1" leave it open.
                            PathFigure.IsClosed = false;
                            if ((null != XmlPathFig.Attributes["IsClosed"]) && (String.Compare(XmlPathFig.Attributes["IsClosed"].Value, "true") == 0))
                            {
                                PathFigure.IsClosed = true;
                            }

                            // Filled is the default, and only the exact text "false" turns it off.
                            PathFigure.IsFilled = true;
                            if ((null != XmlPathFig.Attributes["IsFilled"]) && (String.Compare(XmlPathFig.Attributes["IsFilled"].Value, "false") == 0))
                            {
                                PathFigure.IsFilled = false;
                            }

                            // Segment children are resolved in document order, which keeps the
                            // order of the drawn path. Only polyline segments get dPathExtraSize.
                            foreach (XmlNode node in XmlPathFig.ChildNodes)
                            {
                                switch (node.LocalName)
                                {
                                    case "PolyLineSegment":
                                        {
                                            GPFPLineSegment gpfpLineSeg = null;
                                            // ResolvePolyLineSeg returns a null segment when the
                                            // node has no attributes or no Points attribute. That
                                            // case is skipped here.
                                            gpResult = ResolvePolyLineSeg(node, dPathExtraSize, out gpfpLineSeg);
                                            if (!GPResult.FAILED(gpResult))
                                            {
                                                // Segments whose IsStroked is false are dropped from
                                                // the figure entirely, not kept as invisible moves.
                                                if (null != gpfpLineSeg && gpfpLineSeg.IsStroked == true)
                                                {
                                                    PathFigure.GPFPSegmentCollection.Add(gpfpLineSeg);
                                                }
                                            }
                                            break;
                                        }
                                    case "PolyBezierSegment":
                                        {
                                            GPFPCubicBezierCurve gpfpBezier = null;
                                            gpResult = ResolvePolyBezierCurve(node, out gpfpBezier);
                                            if (false == GPResult.FAILED(gpResult))
                                            {
                                                if (true == gpfpBezier.IsStroked)
                                                {
                                                    PathFigure.GPFPSegmentCollection.Add(gpfpBezier);
                                                }
                                            }
                                            break;
                                        }
                                    case "ArcSegment":
                                        {
                                            GPFPArcSegment gpfpArc = null;
                                            gpResult = ResolveArcSegment(node, out gpfpArc);
                                            if (false == GPResult.FAILED(gpResult))
                                            {
                                                if (true == gpfpArc.IsStroked)
                                                {
                                                    PathFigure.GPFPSegmentCollection.Add(gpfpArc);
                                                }
                                            }
                                            break;
                                        }
                                    case "PolyQuadraticBezierSegment":
                                        {
                                            GPFPQuadraticBezierCurve gpfpQBezier = null;
                                            gpResult = ResolveQuadBrazierCurve(node, out gpfpQBezier);
                                            if (false == GPResult.FAILED(gpResult))
                                            {
                                                if (true == gpfpQBezier.IsStroked)
                                                {
                                                    PathFigure.GPFPSegmentCollection.Add(gpfpQBezier);
                                                }
                                            }
                                            break;
                                        }
                                    // In a switch inside a foreach, continue moves to the next
                                    // child, so unknown elements skip the failure check below and
                                    // are ignored.
                                    default:
                                        {
                                            continue;
                                        }
                                }

                                // The first failing segment stops the loop. Segments already added
                                // stay in the figure that is returned.
                                if (true == GPResult.FAILED(gpResult))
                                {
                                    break;
                                }
                            }
                            if (!GPResult.FAILED(gpResult))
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
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Text counterpart of ResolvePathFig. It appends path markup for one figure to the
        /// caller's builder, copying attribute values verbatim instead of parsing them. It has the
        /// same S_FALSE cases, and in those cases it appends nothing.
        /// </summary>
        private GPResult ResolveDataFromPathFig(XmlNode XmlPathFig, ref StringBuilder sbData)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (0 == XmlPathFig.Attributes.Count)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    if (0 == XmlPathFig.ChildNodes.Count)
                    {
                        /*Returning empty path*/
                        gpResult.ErrorCode = GPResult.S_FALSE;
                    }
                    else
                    {
                        if (null == XmlPathFig.Attributes["StartPoint"])
                        {
                            gpResult.ErrorCode = GPResult.S_FALSE;
                        }
                        else
                        {
                            //Begin parsing   for Data Attribute
                            sbData.Append("M");
                            // The StartPoint text is copied exactly, so "0,0" yields "M0,0".
                            sbData.Append(XmlPathFig.Attributes["StartPoint"].Value);            
                            
                            // Each known segment appends a command letter and its raw values. For
                            // StartPoint "0,0", a PolyLineSegment with Points "10,0 10,10" and
                            // IsClosed "true", the figure becomes "M0,0L10,0 10,10 z".
                            foreach (XmlNode node in XmlPathFig.ChildNodes)
                            {
                                switch (node.LocalName)
                                {
                                    case "PolyLineSegment":
                                        {
                                            if (node.Attributes["Points"] == null)
                                                continue;

                                            // Unlike the object route, IsStroked is not checked
                                            // here, so unstroked segments still appear in the
                                            // text.
                                            sbData.Append("L");
                                            sbData.Append(node.Attributes["Points"].Value);                                                  

                                            break;
                                        }
                                    case "PolyBezierSegment":
                                        {
                                            if (node.Attributes["Points"] == null)
                                                continue;

                                            sbData.Append("C");
                                            sbData.Append(node.Attributes["Points"].Value);

                                            break;
                                        }
                                    case "ArcSegment":
                                        {
                                            // An arc is written as A with size, rotation,
                                            // large-arc flag, sweep flag and end point. Size
                                            // "5,5", RotationAngle "0", IsLargeArc "False",
                                            // SweepDirection "Clockwise" and Point "10,0" give "A
                                            // 5,5 0 0 1 10,0".
                                            if (node.Attributes["Size"] != null)
                                            {
                                                sbData.Append("A ");
                                                sbData.Append(node.Attributes["Size"].Value);
                                            }
                                            if (node.Attributes["RotationAngle"] != null)
                                            {
                                                sbData.Append(" ");
                                                sbData.Append(node.Attributes["RotationAngle"].Value);
                                            }
                                            if (node.Attributes["IsLargeArc"] != null)
                                            {
                                                // bool.Parse accepts "True" or "False" in any case.
                                                // Any other text throws, and the whole figure ends
                                                // as E_EXCEPTION.
                                                if (bool.Parse(node.Attributes["IsLargeArc"].Value))
                                                {
                                                    //If value is true
                                                    sbData.Append(" 1");
                                                }
                                                else
                                                {
                                                    sbData.Append(" 0");
                                                }
                                            }
                                            if (node.Attributes["SweepDirection"] != null)
                                            {
                                                // Only the exact text "Counterclockwise" writes 0.
                                                // Every other value, including other casings, is
                                                // written as clockwise, 1.
                                                if (string.Compare(node.Attributes["SweepDirection"].Value, "Counterclockwise") == 0)
                                                {
                                                    sbData.Append(" 0");
                                                }
                                                else
                                                {   //clockwise
                                                    sbData.Append(" 1");
                                                }
                                            }                                           
                                            // An arc without Point skips only the end point. Any
                                            // parts appended above stay in the builder.
                                            if (node.Attributes["Point"] == null)
                                                continue;

                                            sbData.Append(" ");
                                            sbData.Append(node.Attributes["Point"].Value);
                                            break;
                                        }
                                    case "PolyQuadraticBezierSegment":
                                        {
                                            if (null != node.Attributes["Points"])
                                            {
                                                // The leading space separates Q from the preceding
                                                // numbers, while L and C are appended directly after
                                                // them.
                                                sbData.Append(" Q");
                                                sbData.Append(node.Attributes["Points"].Value);
                                            }
                                            break;
                                        }
                                    default:
                                        {
                                            continue;
                                        }
                                }
                            }

                            // As in ResolvePathFig, only the exact, case-sensitive "true" closes
                            // the figure, here by appending " z".
                            if ((null != XmlPathFig.Attributes["IsClosed"]) && (String.Compare(XmlPathFig.Attributes["IsClosed"].Value, "true") == 0))
                            {
                                sbData.Append(" z");
                            }

                            gpResult.ErrorCode = GPResult.S_OK;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Turns a PolyLineSegment's Points text into a GPFPLineSegment. dPathExtraSize, when
        /// positive, pushes points past their predecessor. A node without attributes gives S_FALSE,
        /// and one without Points gives S_OK with a null segment.
        /// </summary>
        private GPResult ResolvePolyLineSeg(XmlNode XmlPolyLS, double dPathExtraSize, out GPFPLineSegment LineSegment)
        {
            GPResult gpResult = new GPResult();
            LineSegment = null;
            try
            {
                if (null == XmlPolyLS)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    gpResult.ErrorMessage = "GPFPXamlParser.ResolvePolyLineSeg : -\r\n                        null node has been passed";
                }
                else
                {
                    // A node with the wrong name records E_INVALIDARG but is still parsed. The
                    // code is replaced by S_FALSE or S_OK further down.
                    if ("PolyLineSegment" != XmlPolyLS.LocalName)
                    {
                        gpResult.ErrorCode = GPResult.E_INVALIDARG;
                        gpResult.ErrorMessage = "GPFPXamlParser.ResolvePolyLineSeg : -\r\n                        Wrong node has been passed";
                    }
                    if (0 == XmlPolyLS.Attributes.Count)
                    {
                        gpResult.ErrorCode = GPResult.S_FALSE;
                    }
                    else
                    {
                        // A missing Points attribute leaves LineSegment null, and ResolvePathFig
                        // skips null segments.
                        if (null != XmlPolyLS.Attributes["Points"])
                        {
                            LineSegment = new GPFPLineSegment();

                            String strPoints = XmlPolyLS.Attributes["Points"].Value;

                            StringBuilder strBuilderTmp = new StringBuilder();
                            double dX = 0, dY = 0;
                            // A comma ends X. Whitespace, or the last character, ends Y and adds a
                            // point. "0,0 10,0 10,10" gives (0,0), (10,0) and (10,10). A token
                            // without a comma reuses the previous X, so "1,2 3" gives (1,2) then
                            // (1,3).
                            for (int i = 0; i < strPoints.Length; i++)
                            {
                                if (!Char.IsWhiteSpace(strPoints[i]))
                                {
                                    if (',' == strPoints[i])
                                    {
                                        // The TryParse result is ignored, so text that does not
                                        // parse sets dX to 0 instead of stopping the parse.
                                        double.TryParse(strBuilderTmp.ToString(), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out dX);
                                        strBuilderTmp.Length = 0;
                                    }
                                    else
                                    {
                                        strBuilderTmp.Append(strPoints[i]);
                                        if (i == strPoints.Length - 1)
                                        {
                                            if (false == String.IsNullOrEmpty(strBuilderTmp.ToString()))
                                            {
                                                double.TryParse(strBuilderTmp.ToString(), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out dY);                                             

                                                // When an extra size is set and a previous point
                                                // exists, a point left of its predecessor moves to
                                                // previous X plus the extra. Otherwise, a point
                                                // above it moves to previous Y plus the extra.
                                                // Previous (10,0), raw (5,3) and extra 2 give
                                                // (12,3).
                                                if(0 < dPathExtraSize)
                                                {
                                                    if(1 <= LineSegment.LinePoint.Count)
                                                    {
                                                        if(LineSegment.LinePoint[LineSegment.LinePoint.Count-1].X > dX)
                                                        {
                                                            dX = LineSegment.LinePoint[LineSegment.LinePoint.Count-1].X + dPathExtraSize; 
                                                        }
                                                        else if(LineSegment.LinePoint[LineSegment.LinePoint.Count-1].Y > dY)
                                                        {
                                                            dY = LineSegment.LinePoint[LineSegment.LinePoint.Count-1].Y + dPathExtraSize; 
                                                        }
                                                    }
                                                }
                                                LineSegment.LinePoint.Add(new Point(dX, dY));
                                                strBuilderTmp.Length = 0;
                                            }
                                        }
                                    }
                                }

                                // Whitespace after a pending number completes a point, using that
                                // number as Y. The same extra-size adjustment applies. Previous
                                // (10,10), raw (10,4) and extra 2 give (10,12), because X is not
                                // less than 10.
                                if (Char.IsWhiteSpace(strPoints[i]) && (false == String.IsNullOrEmpty(strBuilderTmp.ToString())))
                                {
                                    double.TryParse(strBuilderTmp.ToString(), System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out dY);                                    
                                    if (0 < dPathExtraSize)
                                    {
                                        if (1 <= LineSegment.LinePoint.Count)
                                        {
                                            if (LineSegment.LinePoint[LineSegment.LinePoint.Count - 1].X > dX)
                                            {
                                                dX = LineSegment.LinePoint[LineSegment.LinePoint.Count - 1].X + dPathExtraSize;
                                            }
                                            else if (LineSegment.LinePoint[LineSegment.LinePoint.Count - 1].Y > dY)
                                            {
                                                dY = LineSegment.LinePoint[LineSegment.LinePoint.Count - 1].Y + dPathExtraSize;
                                            }
                                        }
                                    }

                                    LineSegment.LinePoint.Add(new Point(dX, dY));
                                    strBuilderTmp.Length = 0;
                                }
                            }

                            // Segments without an IsStroked attribute count as stroked.
                            bool blnVAl = true;
                            // Only the text "False", in any letter case, turns stroking off. Any
                            // other text leaves the segment stroked, and the figure
                            // resolver then drops segments that are not stroked.
                            if ((null != XmlPolyLS.Attributes["IsStroked"]) && XmlPolyLS.Attributes["IsStroked"].Value.Equals(Boolean.FalseString, StringComparison.OrdinalIgnoreCase))
                            {
                                blnVAl = false;
                            }

                            LineSegment.IsStroked = blnVAl;
                        }
                        // S_OK is reached both when a segment was built and when Points was
                        // missing. The latter is told apart only by LineSegment being null.
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult;
        }
        #endregion
    }
}
