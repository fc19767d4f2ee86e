/*
 * Reads values out of the XML nodes of a fixed-page XAML tree and, in `Setmatrix`, writes one
 * back. Each method returns a `GPResult` carrying `ErrorCode` and `ErrorMessage`, and catches
 * every exception into `E_EXCEPTION` rather than throwing. The brush, clip, data and transform
 * readers accept either an attribute or a property element, and they resolve `StaticResource`
 * references by walking up the ancestors of the owning element. At each ancestor they search the
 * shared `m_ltResources` list for a resource collection tied to that node. `GetFillBrush` hands
 * the node it finds to `GetBrushInfo`, which builds a brush wrapper from its element name and
 * initialises it through `InvokeInit`.
 */
namespace MIREVO
{
    using System;
    using System.IO;
    using System.Windows;
    using System.Windows.Xps;
    using System.Windows.Markup;
    using System.Windows.Media;
    using System.Windows.Controls;
    using System.Xml;

    public partial class GPFPXamlParser : GPFPProperties, System.IDisposable
    {
        /// <summary>
        /// Reads the raw font name from a `DeviceFontName` attribute. A null node is reported as
        /// `S_FALSE` rather than as an error, so a caller can pass the result of an attribute
        /// lookup straight in and treat an absent attribute as "not present". A node that is not an
        /// attribute, or an attribute with another name, sets only `ErrorMessage`.
        /// </summary>
        public GPResult ReadDeviceFontName (System.Xml.XmlNode xmlnodeObj, out string  strDeviceFontName)
        {            
            GPResult gpResult = new GPResult();

            // The out value is cleared before the `try`, so every early return and the exception
            // path leave it null rather than unassigned.
            strDeviceFontName = null;

            try
            {
                // This `S_FALSE` is the only outcome here that flags "nothing to read" without
                // attaching an error message.
                if (null == xmlnodeObj)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }

                if (!(xmlnodeObj is XmlAttribute))
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadDeviceFontName ---- The xmlNode object is not an attribute type.";
                    return gpResult;
                }

                XmlAttribute xmlAttributeObj = (XmlAttribute)xmlnodeObj;

                // The match is on `LocalName` with ordinal, case-sensitive string equality. A
                // namespace prefix is therefore ignored, but "devicefontname" is rejected.
                if ("DeviceFontName" != xmlAttributeObj.LocalName)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadDeviceFontName ---- The attribute passed is not the DeviceFontName attribute."; ;
                    return gpResult;
                }

                // The value is returned exactly as stored in the attribute, with no trimming or
                // validation.
                strDeviceFontName = xmlAttributeObj.Value;
                gpResult.ErrorCode = GPResult.S_OK;                
            }
            catch (System.Exception exp)
            {
                // The full exception text, stack included, goes into `ErrorMessage`. The method
                // name is prefixed so the source can be found in a log; every reader in this class
                // follows the same pattern.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPXamlParser_ReadDeviceFontName ---- " + exp.ToString();
            }

            return gpResult;
        }


        public GPResult ReadXKey(System.Xml.XmlNode xmlnodeObj, out string strXKey)
        {            
            GPResult gpResult = new GPResult();

            strXKey = null;

            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage     = "GPFPXamlParser_ReadXKey ---- " + exp.ToString();
            }

            return gpResult;
        }


        public GPResult ReadXmlLang(System.Xml.XmlNode xmlnodeObj, out string strXmlLang)
        {            
            GPResult gpResult = new GPResult();

            strXmlLang = null;

            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage     = "GPFPXamlParser_ReadXmlLang ---- " + exp.ToString();
            }

            return gpResult;
        }

         
        /// <summary>
        /// Reads the value of a `Name` attribute, using the same null, type and name checks as
        /// `ReadDeviceFontName`. Because only `LocalName` is compared, both `Name="p1"` and
        /// `x:Name="p1"` are accepted and yield "p1".
        /// </summary>
        public GPResult ReadName(System.Xml.XmlNode xmlnodeObj, out string strName)
        {            
            GPResult gpResult = new GPResult();

            // Cleared up front so a rejected node never leaves a stale name in the caller's
            // variable.
            strName = null;

            try
            {
                if (null == xmlnodeObj)
                {
                    // A missing attribute is `S_FALSE`, which lets callers tell "no name given"
                    // apart from a malformed node.
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }

                if (!(xmlnodeObj is XmlAttribute))
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadName ---- The xmlNode object is not an attribute type.";
                    return gpResult;
                }

                XmlAttribute xmlAttributeObj = (XmlAttribute)xmlnodeObj;

                // Any other attribute, such as `Width`, is rejected here with only a message set.
                if ("Name" != xmlAttributeObj.LocalName)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadName ---- The attribute passed is not the Name attribute."; ;
                    return gpResult;
                }
                
                // Taken verbatim; an empty attribute gives an empty string with `S_OK`.
                strName = xmlAttributeObj.Value; 
                gpResult.ErrorCode = GPResult.S_OK;

            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                // Any unexpected failure in the checks above ends here as `E_EXCEPTION`.
                gpResult.ErrorMessage     = "GPFPXamlParser_ReadName ---- " + exp.ToString();
            }

            return gpResult;
        }


        public GPResult ReadFixedPageNavigateUri( System.Xml.XmlNode xmlnodeObj, out string strFixedPageNavigateUri)
        {            
            GPResult gpResult = new GPResult();

            strFixedPageNavigateUri = null;

            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage     = "GPFPXamlParser_ReadFixedPageNavigateUri ---- " + exp.ToString();
            }

            return gpResult;
        }


        public GPResult ReadAutomationPropertiesHelpText(System.Xml.XmlNode xmlnodeObj, out string strAutomationPropertiesHelpText)
        {            
            GPResult gpResult = new GPResult();

            strAutomationPropertiesHelpText = null;

            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage     = "GPFPXamlParser_ReadAutomationPropertiesHelpText ---- " + exp.ToString();
            }

            return gpResult;
        }


        public GPResult ReadAutomationPropertiesName(System.Xml.XmlNode xmlnodeObj, out string strAutomationPropertiesName)
        {            
            GPResult gpResult = new GPResult();

            strAutomationPropertiesName = null;

            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage     = "GPFPXamlParser_ReadAutomationPropertiesName ---- " + exp.ToString();
            }

            return gpResult;
        }


        public GPResult ReadSnapsToDevicePixels(System.Xml.XmlNode xmlnodeObj, out string bSnapsToDevicePixels)
        {            
            GPResult gpResult = new GPResult();

            bSnapsToDevicePixels = null;

            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage     = "GPFPXamlParser_ReadSnapsToDevicePixels ---- " + exp.ToString();
            }

            return gpResult;
        }


        public GPResult ReadRenderoption_Edgemode(System.Xml.XmlNode xmlnodeObj, out string strRenderoption_Edgemode)
        {            
            GPResult gpResult = new GPResult();

            strRenderoption_Edgemode = null;

            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage     = "GPFPXamlParser_ReadRenderoption_Edgemode ---- " + exp.ToString();
            }

            return gpResult;
        }


        /// <summary>
        /// Convert the XML node object to Width passed
        /// </summary>
        /// <param name="xmlnodeObj"> XML node object</param>
        /// <param name="dWidth">Width for the fixed page</param>
        /// <returns>GPResult object</returns>
        public GPResult ReadElementWidth (System.Xml.XmlNode xmlnodeObj, out double dWidth)
        {           
            // The result is returned in the shape of a `GPResult`; the parsed number comes back
            // through `dWidth`.
            GPResult gpResult = new GPResult();

            // `NaN` marks "no width" for the null, type and name rejections. After a failed parse,
            // `double.TryParse` has already set `dWidth` to 0, so that path returns 0, not `NaN`.
            dWidth = System.Double.NaN;

            try
            {
                // Unlike the string readers above, a null node here sets an error message instead
                // of returning `S_FALSE`.
                if( null == xmlnodeObj )
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadFixedPageWidth---- The XMLNode object is null.";
                    return gpResult;
                }

                if (!(xmlnodeObj is XmlAttribute))
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadFixedPageWidth---- The xmlNode object is not an attribute type.";
                    return gpResult;
                }

                XmlAttribute xmlAttributeObj = (XmlAttribute)xmlnodeObj;

                // Only an attribute whose `LocalName` is exactly `Width` is parsed; a `Height`
                // attribute passed by mistake is rejected here.
                if ("Width" != xmlAttributeObj.LocalName)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadFixedPageWidth---- The attribute passed is not the"+
                                            "Width attribute.";
                    return gpResult;
                }

                // `NumberStyles.Any` with the invariant culture accepts surrounding whitespace,
                // exponents, a leading sign and `,` as a thousands separator. So "816.5" gives
                // 816.5, "8.165E2" gives 816.5, and "816,5" gives 8165 because the comma is read
                // as grouping.
                if(!double.TryParse( xmlAttributeObj.Value, 
                                  System.Globalization.NumberStyles.Any, 
                                   System.Globalization.CultureInfo.InvariantCulture, out dWidth))
                {
                        // The rejected text is quoted in the message so the bad input is visible
                        // in the log.
                        gpResult.ErrorMessage = "GPFPXamlParser_ReadFixedPageWidth---- The value of Width is not a"+ 
                                                "\"" + 
                                                xmlAttributeObj.Value.ToString(
                                                                    System.Globalization.CultureInfo.InvariantCulture) +
                                                "\" is not a valid double value.";

                    return gpResult;
                }

                // `S_OK` is reached only after a successful parse; any finite or infinite double
                // the parser accepts is returned unchanged, without range checks.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage     = "GPFPXamlParser_ReadFixedPageWidth ---- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Converts the XML node object to Height passed
        /// </summary>
        /// <param name="xmlnodeObj">XML node object</param>
        /// <param name="dHeight">Height for the fixed page</param>
        /// <returns>GPResult object</returns>
        public GPResult ReadElementHeight( System.Xml.XmlNode xmlnodeObj, out double dHeight)
        {            
            // Mirrors `ReadElementWidth` for the `Height` attribute, with the same parsing rules
            // and the same `NaN`/0 output on failure.
            GPResult gpResult = new GPResult();

            // `NaN` signals no height for the early rejections; a failed `TryParse` overwrites it
            // with 0.
            dHeight = System.Double.NaN;

            try
            {
                if( null == xmlnodeObj )
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadElementHeight---- The XMLNode object is null.";
                    return gpResult;
                }

                if (!(xmlnodeObj is XmlAttribute))
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadElementHeight---- The xmlNode object is not an attribute type.";
                    return gpResult;
                }

                XmlAttribute xmlAttributeObj = (XmlAttribute)xmlnodeObj;

                // An attribute with any other `LocalName`, including `Width`, is refused before
                // parsing.
                if ("Height" != xmlAttributeObj.LocalName)
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadElementHeight---- The attribute passed is not the" +
                                            "Height attribute.";
                    return gpResult;
                }

                // Same invariant parsing as for width: for example "1056" gives 1056 and " 1,056 "
                // gives 1056 as well.
                if (!double.TryParse(  xmlAttributeObj.Value, 
                                      System.Globalization.NumberStyles.Any, 
                                      System.Globalization.CultureInfo.InvariantCulture, out dHeight))
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadElementHeight---- The value of Height is not a" +
                                            "\"" +
                                            xmlAttributeObj.Value.ToString(  
                                                                           System.Globalization.CultureInfo.InvariantCulture) +
                                            "\" is not a valid double value.";

                    return gpResult;
                }

                // Success only after the text has parsed as a double.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage     = "GPFPXamlParser_ReadFixedPageHeight ---- " + exp.ToString();
            }

            return gpResult;
        }

        
        public GPResult ReadBleedBox(System.Xml.XmlNode xmlnodeObj, out Rect rectBleedBox)
        {            
            GPResult gpResult = new GPResult();

            rectBleedBox = System.Windows.Rect.Empty;

            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage     = "GPFPXamlParser_ReadBleedBox ---- " + exp.ToString();
            }

            return gpResult;
        }


        public GPResult ReadContentBox(System.Xml.XmlNode xmlnodeObj, out Rect rectContentBox)
        {            
            GPResult gpResult = new GPResult();

            rectContentBox = System.Windows.Rect.Empty;


            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage     = "GPFPXamlParser_ReadContentBox ---- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Gets the XPS element type of the Xml node passed
        /// </summary>
        /// <param name="gpXmlNode">XML node to get the element type</param>
        /// <param name="gpFPElementType">XPS element type of this XmlNode object</param>
        public GPResult GetNodeType( System.Xml.XmlNode gpXmlNode, out GPFPElementType gpFPElementType)
        {            
            // Classifies a node by its `LocalName` alone, so namespace and prefix play no part in
            // the decision.
            GPResult gpResult = new GPResult();

            // `None` is the answer for every path that does not match one of the four names.
            gpFPElementType = GPFPElementType.None;

            try
            {   
                // A null node is the only case treated as a bad argument.
                if( null == gpXmlNode )
                {
                    gpResult.ErrorCode = GPResult.E_INVALIDARG;
                    gpResult.ErrorMessage = "The XML Node object is null.";
                    return gpResult;
                }

                // Names are compared case-sensitively; "path" would fall through to the `S_FALSE`
                // branch.
                if( "Path" == gpXmlNode.LocalName)
                {
                    gpFPElementType = GPFPElementType.GPFPPath;
                }
                else if( "Glyphs" == gpXmlNode.LocalName)
                {
                    gpFPElementType = GPFPElementType.GPFPGlyph;
                }
                else if( "Canvas" ==  gpXmlNode.LocalName)
                {
                    gpFPElementType = GPFPElementType.GPFPCanvas;  
                }
                else if( "FixedPage" ==  gpXmlNode.LocalName)
                {
                    gpFPElementType = GPFPElementType.GPFPFixedPage;  
                }
                else
                {
                    // An unrecognised element such as `ImageBrush` is not an error: `S_FALSE` with
                    // type `None` lets a caller skip it and keep walking the tree.
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }

                // Reached only for `Path`, `Glyphs`, `Canvas` or `FixedPage`.
                gpResult.ErrorCode = GPResult.S_OK;

            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage     = "GetNodeType(...) :- " + exp.ToString( );
            }

            return gpResult;
        }


        public GPResult CreateXmlNodeFromElement( GPFPElement elmtObj, out System.Xml.XmlNode xmlnodeObj)
        {            
            GPResult gpResult = new GPResult();

            xmlnodeObj = null;

            try
            {
                gpResult.ErrorCode = GPResult.E_FAIL;
            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage     = "GPFPXamlParser_CreateXmlNodeFromElement ---- " + exp.ToString();
            }

            return gpResult;
        }

        //Returns the GP brush object
        /// <summary>
        /// Gets the Fill/Stroke in the Xml node and converts it into XPS brush object
        /// </summary>
        /// <param name="xmlnodeObj">Xml node</param>
        /// <param name="brushObj">XPS brush object</param>
        /// <returns>GPResult object</returns>
        public GPResult GetFillBrush( System.Xml.XmlNode xmlnodeObj, out IGPFPBrush brushObj, out System.Xml.XmlNode xmlBrushNode)
        {            
            // Turns a brush reference into an `IGPFPBrush`. The reference may be an inline
            // attribute value, a `StaticResource` name found in an ancestor's resources, or the
            // first element inside a property element such as `Path.Fill`. `xmlBrushNode` reports
            // which node the brush was actually built from.
            GPResult gpResult = new GPResult();
            xmlBrushNode = null;
            brushObj     = null;


            brushObj = null;

            try
            {
                // A null node sets only a message and returns with both outputs null.
                if( null == xmlnodeObj )
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_GetFillBrush---- The XMLNode object is null.";
                    return gpResult;
                }

                // Two input shapes are handled: an attribute such as `Fill="#FFFF0000"`, or an
                // element whose first element child is the brush.
                if( xmlnodeObj is XmlAttribute )
                {
                    XmlAttribute xmlAttribute = (XmlAttribute)xmlnodeObj;

                    // `OpacityMask` is accepted alongside `Fill` and `Stroke`, since all three
                    // carry a brush.
                    if ("Fill" != xmlAttribute.LocalName && "Stroke" != xmlAttribute.LocalName && "OpacityMask" != xmlAttribute.LocalName)
                    {
                        gpResult.ErrorMessage = "GPFPXamlParser_GetFillBrush---- The attribute passed is not the Fill or Stroke attribute.";
                        return gpResult;
                    }

                    string[] strStringList = null;
                    string   strName       = string.Empty;
                    // A `StaticResource` reference is detected by a substring test anywhere in the
                    // value. For example "{StaticResource Red}" is trimmed and split on spaces
                    // into "{StaticResource" and "Red}".
                    if (xmlAttribute.Value.Contains("StaticResource"))
                    {
                        strStringList = xmlAttribute.Value.Trim().Split(new char[] { ' ' });
                        // Only an exact two-part split yields a name. "{StaticResource  Red}" with
                        // two spaces splits into three parts, leaving `strName` empty, so the
                        // value is then treated as an inline brush.
                        if (null != strStringList && 2 == strStringList.Length)
                        {
                            strName = strStringList[1];
                        }
                        // This strips the closing brace, turning "Red}" into the resource key
                        // "Red".
                        strName = strName.TrimEnd(new char[] { '}' });
                    }

                    // With no resource name, the attribute text itself is the brush, for example a
                    // colour string, and it is always wrapped as a solid colour brush.
                    if (strName.Length == 0)
                    {
                        GPFPSolidColorBrush gpfpBrushObj = new GPFPSolidColorBrush(xmlnodeObj, this);
                        // The wrapper is only usable after `InvokeInit` succeeds; a failed
                        // initialisation is returned as is and no brush is handed out.
                        gpResult = InvokeInit(gpfpBrushObj);
                        if (GPResult.FAILED(gpResult))
                        {
                            return gpResult;
                        }
                        // For inline brushes the attribute node is reported as the brush source.
                        xmlBrushNode = xmlAttribute;
                        brushObj = gpfpBrushObj;
                    }
                    else
                    {
                        // The search for the resource begins at the parent of the element that
                        // owns the attribute, not at that element itself.
                        XmlNode parentNode = xmlAttribute.OwnerElement;
                        XmlNode brushNode = null;
                        parentNode = parentNode.ParentNode;

                        // Each pass checks one ancestor, then moves up one level. The loop stops
                        // when a resource node is found or when the walk climbs past the document
                        // node, whose `ParentNode` is null.
                        do
                        {
                            if (null == parentNode)
                            {
                                gpResult.ErrorMessage = "GPFPXamlParser_GetFillBrush---- The parent is null";
                                break;
                            }

                            // Collections are matched by node identity. At each ancestor the first
                            // collection bound to that node decides: if its entry for the key is
                            // not a `GPFPElementDefault`, the scan of that ancestor stops and the
                            // walk continues upward.
                            foreach (ResourceCollection resourceCollectionItem in m_ltResources)
                            {
                                if (resourceCollectionItem.collectionNode == parentNode)
                                {
                                    if (!(resourceCollectionItem.ResourceHashTable[strName] is GPFPElementDefault))
                                    {
                                        break;
                                    }

                                    GPFPElementDefault gpfpElemObj = resourceCollectionItem.ResourceHashTable[strName] as GPFPElementDefault;
                                    // Only the XML node of the resource is kept; the brush is
                                    // rebuilt from it by `GetBrushInfo` below.
                                    brushNode = gpfpElemObj.XmlNode;
                                    break;
                                }
                            }
                            // Kept separate from the loop condition so the walk advances even
                            // after an ancestor's collection was skipped.
                            if (null != parentNode)
                            {
                                parentNode = parentNode.ParentNode;
                            }
                        }
                        while (null != parentNode && null == brushNode);

                        // If no ancestor holds the key, `brushObj` and `xmlBrushNode` stay null
                        // and the method still reaches `S_OK`, so callers need to test `brushObj`
                        // for null.
                        if (null != brushNode && GPResult.FAILED(gpResult = GetBrushInfo(brushNode, out brushObj, out xmlBrushNode)))
                        {
                            return gpResult;
                        }
                    }
                }
                else
                {
                    // A property element with no children at all has nothing to build a brush
                    // from.
                    if (0 == xmlnodeObj.ChildNodes.Count)
                    {
                        gpResult.ErrorMessage = "GPFPXamlParser_GetFillBrush---- The node passed is not the Fill node.";
                        return gpResult;
                    }

                    //we are expecting to found only one element under the Fill node
                    int iNextElement = 0; 
                    System.Xml.XmlNode subNode = null;
                    // `GetNextElement` starts at index 0 and supplies the first element child, so
                    // any later siblings are ignored.
                    if (GPResult.FAILED(gpResult = GetNextElement(xmlnodeObj.ChildNodes, ref iNextElement, out subNode)))
                    {
                        return gpResult;
                    }

                    // The child's element name decides the brush type; any name `GetBrushInfo`
                    // does not know fails here.
                    if (GPResult.FAILED(gpResult = GetBrushInfo( subNode, out brushObj, out xmlBrushNode)))
                    {
                        return gpResult;
                    }
                }

                // Set for all paths that fell through, including an unresolved resource name.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage     = "GPFPXamlParser_GetFillBrush ---- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Returns the clip geometry as text. The text comes either from a `Clip` attribute, from a
        /// `StaticResource` it names, or from the first element of a property element. The parsing
        /// and ancestor walk are the same as in `GetFillBrush`, so a change to the reference syntax
        /// has to be made in all four copies.
        /// </summary>
        public GPResult GetClip( System.Xml.XmlNode xmlNode, out String strClip )
        {
            GPResult gpResult = new GPResult();
            // Null on every path that does not produce a clip string.
            strClip = null;
            try
            {
                if( null != xmlNode )
                {
                    XmlAttribute xmlAttribute = xmlNode as XmlAttribute;
                    if(  null!= xmlAttribute )
                    {
                        // Only an attribute named exactly `Clip` is accepted.
                        if( "Clip" != xmlAttribute.LocalName )
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_GetData---- The attribute passed is not the Fill or Stroke attribute.";
                            return gpResult;
                        }


                        string[] strStringList = null;
                        string strName = string.Empty;
                        // Same split as in `GetFillBrush`: "{StaticResource ClipA}" gives the key
                        // "ClipA", while any other number of space-separated parts gives no key.
                        if( xmlAttribute.Value.Contains( "StaticResource" ) )
                        {
                            strStringList = xmlAttribute.Value.Trim().Split(new char[] {' '});
                            if( null != strStringList && 2 == strStringList.Length )
                            {
                                strName = strStringList[1]; 
                            }
                            strName = strName.TrimEnd( new char[] {'}'} );
                        }
                    
                        if( 0 == strName.Length )
                        {                        
                            // An inline value such as "M 0,0 L 10,0 10,10 Z" is returned as raw
                            // text, with no geometry parsing here.
                            strClip = xmlAttribute.Value;
                        }
                        else
                        {
                            // The search starts one level above the element that carries the
                            // `Clip` attribute.
                            XmlNode parentNode = xmlAttribute.OwnerElement;
                            XmlNode properTyNode = null;
                            parentNode = parentNode.ParentNode;

                            do
                            {
                                if( null == parentNode )
                                {
                                    gpResult.ErrorMessage = "GPFPXamlParser_GetClip---- The parent is null";
                                    break;
                                }

                                // The first collection bound to the current ancestor decides for
                                // that level; a non-`GPFPElementDefault` entry moves the search
                                // upward.
                                foreach( ResourceCollection resourceCollectionItem in m_ltResources )
                                {
                                    if( resourceCollectionItem.collectionNode == parentNode )
                                    {
                                        if( !( resourceCollectionItem.ResourceHashTable[ strName ] is GPFPElementDefault ) )
                                        {
                                            break;
                                        }

                                        GPFPElementDefault gpfpElemObj = resourceCollectionItem.ResourceHashTable[ strName ] as GPFPElementDefault;
                                        properTyNode = gpfpElemObj.XmlNode;
                                        break;
                                    }
                                }
                                if( null != parentNode )
                                {
                                    parentNode = parentNode.ParentNode;
                                }
                            }
                            while( null != parentNode && null == properTyNode);

                            // A found resource node is turned into text by `GetDataFromNode`. When
                            // nothing is found, `strClip` stays null while the method still
                            // reports `S_OK`.
                            if( null != properTyNode && GPResult.FAILED( gpResult = GetDataFromNode( properTyNode, out strClip)))
                            {
                                return gpResult;
                            }    
                        }
                    }
                    else
                    {
                        // A property element with no child nodes is rejected.
                        if( 0 == xmlNode.ChildNodes.Count )
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_GetClip---- The node passed is not the Fill node.";
                            return gpResult;
                        }

                        //we are expecting to found only one element under the Fill node
                        System.Xml.XmlNode subNode = null;
                        int i = 0;
                        // Only the first element child is read; whitespace or comment nodes before
                        // it are for `GetNextElement` to step over.
                        if (GPResult.FAILED(gpResult = GetNextElement(xmlNode.ChildNodes, ref i, out subNode)))
                        {
                            return gpResult;
                        }

                        // The child element, not the property element, is what `GetDataFromNode`
                        // receives.
                        if (GPResult.FAILED(gpResult = GetDataFromNode( subNode, out strClip)))
                        {
                            return gpResult;
                        } 
                    }
                }
                else
                {
                    // A null node sets only a message, leaving `strClip` null.
                    gpResult.ErrorMessage = "GPFPXamlParser_GetClip---- The XMLNode object is null.";
                    return gpResult;
                }

                
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage     = "GPFPXamlParser_GetClip ---- " + exp.ToString();
            }

            return gpResult;
        }

        //Data could be Geometry ( path data) or clip
        /// <summary>
        /// Gets the Data in the Xml node as a string
        /// </summary>
        /// <param name="xmlnodeObj">Xml node</param>
        /// <param name="strData">Data string</param>
        /// <returns>GPResult object</returns>
        public GPResult GetData( System.Xml.XmlNode xmlnodeObj, out string strData)
        {            
            // Same three-way resolution as `GetClip`, but for a `Data` attribute or property
            // element. The result is returned as a string for the caller to interpret.
            GPResult gpResult = new GPResult();

            // Reset so that no failure path returns leftover text.
            strData = null;

            try
            {
                if( null != xmlnodeObj )
                {
                    XmlAttribute xmlAttribute = xmlnodeObj as XmlAttribute;
                    if(  null!= xmlAttribute )
                    {
                        // Any attribute other than `Data` is refused before its value is examined.
                        if( "Data" != xmlAttribute.LocalName )
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_GetData---- The attribute passed is not the Fill or Stroke attribute.";
                            return gpResult;
                        }


                        string[] strStringList = null;
                        string strName = string.Empty;
                        // "{StaticResource Geo1}" resolves to the key "Geo1". A value with extra
                        // spaces is taken as inline data instead.
                        if( xmlAttribute.Value.Contains( "StaticResource" ) )
                        {
                            strStringList = xmlAttribute.Value.Trim().Split(new char[] {' '});
                            if( null != strStringList && 2 == strStringList.Length )
                            {
                                strName = strStringList[1]; 
                            }
                            strName = strName.TrimEnd( new char[] {'}'} );
                        }
                    
                        if( 0 == strName.Length )
                        {                        
                            // Inline path data is passed back verbatim.
                            strData = xmlAttribute.Value;
                        }
                        else
                        {
                            // Resource lookup starts at the grandparent of the attribute: the
                            // element's parent, then upward.
                            XmlNode parentNode = xmlAttribute.OwnerElement;
                            XmlNode dataNode = null;
                            parentNode = parentNode.ParentNode;

                            do
                            {
                                if( null == parentNode )
                                {
                                    gpResult.ErrorMessage = "GPFPXamlParser_GetData---- The parent is null";
                                    break;
                                }

                                // At each ancestor, the first collection tied to that node is
                                // consulted. An entry that is missing or of another type ends that
                                // level's scan without a result.
                                foreach( ResourceCollection resourceCollectionItem in m_ltResources )
                                {
                                    if( resourceCollectionItem.collectionNode == parentNode )
                                    {
                                        if( !( resourceCollectionItem.ResourceHashTable[ strName ] is GPFPElementDefault ) )
                                        {
                                            break;
                                        }

                                        GPFPElementDefault gpfpElemObj = resourceCollectionItem.ResourceHashTable[ strName ] as GPFPElementDefault;
                                        dataNode = gpfpElemObj.XmlNode;
                                        break;
                                    }
                                }
                                if( null != parentNode )
                                {
                                    parentNode = parentNode.ParentNode;
                                }
                            }
                            while( null != parentNode && null == dataNode);

                            // A matched resource element is converted through `GetDataFromNode`.
                            // If the key is never found, `strData` stays null and the result is
                            // still `S_OK`.
                            if( null != dataNode && GPResult.FAILED( gpResult = GetDataFromNode( dataNode, out strData)))
                            {
                                return gpResult;
                            }    
                        }
                    }
                    else
                    {
                        // A non-attribute node must have children to hold the geometry element.
                        if( 0 == xmlnodeObj.ChildNodes.Count )
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_GetData---- The node passed is not the Fill node.";
                            return gpResult;
                        }

                        //we are expecting to found only one element under the Fill node
                        System.Xml.XmlNode subNode = null;
                        int i = 0;
                        // The index starts at 0, so the first element child is the one converted.
                        if (GPResult.FAILED(gpResult = GetNextElement(xmlnodeObj.ChildNodes, ref i, out subNode)))
                        {
                            return gpResult;
                        }

                        if (GPResult.FAILED(gpResult = GetDataFromNode( subNode, out strData)))
                        {
                            return gpResult;
                        } 
                    }
                }
                else
                {
                    // Null input is reported by message only.
                    gpResult.ErrorMessage = "GPFPXamlParser_GetData---- The XMLNode object is null.";
                    return gpResult;
                }

                
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage     = "GPFPXamlParser_GetData ---- " + exp.ToString();
            }

            return gpResult;
        }


        /// <summary>
        /// Converts the Xml node object to the Brush object passed
        /// </summary>
        /// <param name="xmlnodeObj">Xml node object</param>
        /// <param name="brushObj">Brush object passed</param>
        /// <returns>GPResult object</returns>
        private GPResult GetBrushInfo( System.Xml.XmlNode xmlnodeObj, out IGPFPBrush brushObj, out XmlNode xmlBrushNode)
        {            
            // Builds a brush wrapper whose type is chosen by the element's `LocalName`. Each
            // wrapper is given the node and this parser, and is only returned after `InvokeInit`
            // succeeds. A null node throws on the first line and comes back as `E_EXCEPTION`.
            GPResult gpResult = new GPResult();
            brushObj = null;
            xmlBrushNode = null;

            try
            {
                // The name comparison is case-sensitive and ignores any prefix.
                string strLocalName = xmlnodeObj.LocalName;

                if( "LinearGradientBrush" == strLocalName)
                {
                    // The wrapper reads its own settings from the node during `InvokeInit`; this
                    // method only picks the type.
                    GPFPLinearGradientBrush gpfpBrush = new GPFPLinearGradientBrush( xmlnodeObj, this);

                    gpResult = InvokeInit( gpfpBrush);
                    if( GPResult.FAILED( gpResult))
                    {
                        return gpResult;
                    }
                    brushObj = gpfpBrush;
                }
                else if( "SolidColorBrush" == strLocalName)
                {
                    // Reached for element-form solid colour brushes. The attribute form is built
                    // directly in `GetFillBrush`.
                    GPFPSolidColorBrush gpfpBrush = new GPFPSolidColorBrush( xmlnodeObj, this );
                    gpResult = InvokeInit( gpfpBrush);
                    if( GPResult.FAILED( gpResult))
                    {
                        return gpResult;
                    }
                    
                    brushObj = gpfpBrush;
                }
                else if( "ImageBrush" == strLocalName)
                {
                    // Built and initialised the same way as the other brush types.
                    GPFPImageBrush gpfpBrush = new GPFPImageBrush( xmlnodeObj, this);
                    gpResult = InvokeInit( gpfpBrush);
                    if( GPResult.FAILED( gpResult) )
                    {
                        return gpResult;
                    }
                    brushObj = gpfpBrush;
                }
                else if( "RadialGradientBrush" == strLocalName)
                {
                    // Built and initialised the same way as the other brush types.
                    GPFPRadialGradientBrush gpfpBrush = new GPFPRadialGradientBrush( xmlnodeObj, this);
                    gpResult = InvokeInit( gpfpBrush);
                    if( GPResult.FAILED( gpResult))
                    {
                        return gpResult;
                    }
                    brushObj = gpfpBrush;
                }
                else if( "VisualBrush" == strLocalName)
                {
                    // A visual brush takes its content from the first of three sources found: a
                    // `VisualBrush.Visual` child element, then a `Visual` attribute, then an empty
                    // placeholder element.
                    GPFPVisualBrushVisualElement gpfpVisualBrushVisual = null;
                    bool bVisualElementFound = false;
                    if( xmlnodeObj.HasChildNodes)
                    {
                        XmlNode childNode = null;
                        // The index goes to `GetNextElement` by `ref`, so that helper can move it
                        // forward before the loop's own increment.
                        for( int iChildNode = 0; iChildNode < xmlnodeObj.ChildNodes.Count; iChildNode++)
                        {
                            // On a failed child search the loop stops with `E_FAIL`. The attribute
                            // and placeholder steps that follow then run and assign `gpResult`
                            // again.
                            if( GPResult.FAILED( gpResult = GetNextElement( xmlnodeObj.ChildNodes, ref iChildNode, out childNode)))
                            {                                
                                gpResult.ErrorCode = GPResult.E_FAIL;
                                gpResult.ErrorMessage = "Error in finding visual brush child element.";
                                break;
                            }

                            // The first child element with this exact name wins; later ones are
                            // not examined.
                            if( "VisualBrush.Visual" == childNode.LocalName)
                            {
                                bVisualElementFound = true;
                                gpfpVisualBrushVisual = new GPFPVisualBrushVisualElement( childNode,
                                                                                          this, null);
                                gpResult = InvokeInit( gpfpVisualBrushVisual);
                                // A failed init of the child visual is returned here, so
                                // GetProperties is never called on that object.
                                if( GPResult.FAILED( gpResult) )
                                {                                    
                                    return gpResult;
                                }
                                break;
                            }
                        }
                    }

                    // The attribute fallback runs only when no child element was accepted and the
                    // node actually has a `Visual` attribute.
                    if( ( false ==bVisualElementFound) && null != xmlnodeObj.Attributes 
                        && null != xmlnodeObj.Attributes[ "Visual"])
                    {
                        // The attribute node itself, not its owner element, is what the visual
                        // wrapper receives.
                        gpfpVisualBrushVisual = new GPFPVisualBrushVisualElement( xmlnodeObj.Attributes[ "Visual"],
                                                                                  this , null);
                        gpResult = InvokeInit( gpfpVisualBrushVisual);
                        if( GPResult.FAILED( gpResult) )
                        {                                    
                            return gpResult;
                        }
                        bVisualElementFound = true;
                    }
                    
                    if( false ==bVisualElementFound)
                    {
                        //Create a dummy fixed page node and set as the visual page node
                        XmlNode nodeVisual = xmlnodeObj.OwnerDocument.CreateElement( "Visual", DEF_XMLNS);
                        // `Clone` makes a deep, detached copy of the brush element. Appending the
                        // placeholder to the copy gives it a parent that carries the brush's
                        // attributes while the real tree stays unchanged.
                        XmlNode visualBrushRendernode = xmlnodeObj.Clone();
                        visualBrushRendernode.AppendChild( nodeVisual );

                        gpfpVisualBrushVisual = new GPFPVisualBrushVisualElement( nodeVisual, 
                                                                                  this, null);
                        gpResult = InvokeInit( gpfpVisualBrushVisual);
                        if( GPResult.FAILED( gpResult) )
                        {                                    
                            return gpResult;
                        }
                        
                    }
                    GPFPProperties gpfpVisualBrushInfo = null;
                    // The brush returned is the properties object produced by the visual wrapper,
                    // not the wrapper itself.
                    if( GPResult.FAILED( gpResult= gpfpVisualBrushVisual.GetProperties( out gpfpVisualBrushInfo)))
                    {
                        return gpResult;
                    }
                    // If `GetProperties` yields any other type, this cast throws and the method
                    // returns `E_EXCEPTION`.
                    brushObj = (GPFPVisualBrushProperties)gpfpVisualBrushInfo;                    

                }
                else
                {
                    // Any other element name, for example a brush type not listed above, is
                    // refused with only a message set.
                    gpResult.ErrorMessage = "GPFPXamlParser_GetFillBrush---- The node passed is not the Fill node.";
                    return gpResult;
                }

                // Reached only by a brush that initialised successfully; on every earlier return
                // `xmlBrushNode` stays null.
                xmlBrushNode = xmlnodeObj;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage     = "GPFPXamlParser_GetBrushInfo ---- " + exp.ToString();
            }

            return gpResult;
        }


        /// <summary>
        /// Gets the transforms present in the Xml node object
        /// </summary>
        /// <param name="xmlnodeObj">Xml node object</param>
        /// <param name="gpFptransformObj">Transform object</param>
        /// <returns>GPResult object</returns>
        public GPResult ReadMatrix( System.Xml.XmlNode xmlnodeObj, out System.Windows.Media.Matrix gpFptransformObj)
        {            
            // Reads a transform matrix from a `RenderTransform` or `Transform` attribute, from a
            // `StaticResource` it names, or from a transform element. The returned value is a WPF
            // `Matrix`.
            GPResult gpResult = new GPResult();

            // Identity is the fallback, so an early return or an unresolved resource leaves a
            // transform that changes nothing.
            gpFptransformObj = System.Windows.Media.Matrix.Identity;
            
            try
            {
                if( null == xmlnodeObj )
                {
                    gpResult.ErrorMessage = "GPFPXamlParser_ReadMatrix---- The XMLNode object is null.";
                    return gpResult;
                }

                // `MatrixConverter` parses the six-number form `M11,M12,M21,M22,OffsetX,OffsetY`
                // and the word `Identity`. For example "1,0,0,1,10,20" is a pure shift by 10 in x
                // and 20 in y.
                MatrixConverter matrixCnv = new MatrixConverter();
                
                if( xmlnodeObj is XmlAttribute )
                {
                    XmlAttribute xmlAttribute = (XmlAttribute)xmlnodeObj;

                    // Both attribute names are read the same way; only these two are accepted.
                    if ("RenderTransform" != xmlAttribute.LocalName && "Transform" != xmlAttribute.LocalName)
                    {
                        gpResult.ErrorMessage = "GPFPXamlParser_ReadMatrix---- The attribute passed is not the RenderTransform attribute.";
                        return gpResult;
                    }

                    string[] strStringList = null;
                    string   strName       = string.Empty;
                    // "{StaticResource T1}" yields the key "T1"; any other spacing gives no key
                    // and the text is parsed as a matrix.
                    if (xmlAttribute.Value.Contains("StaticResource"))
                    {
                        strStringList = xmlAttribute.Value.Trim().Split(new char[] { ' ' });
                        if (null != strStringList && 2 == strStringList.Length)
                        {
                            strName = strStringList[1];
                        }
                        strName = strName.TrimEnd(new char[] { '}' });
                    }

                    if (strName.Length == 0)
                    {
                        // Text that is not a valid matrix makes the converter throw, which ends as
                        // `E_EXCEPTION`.
                        gpFptransformObj = (System.Windows.Media.Matrix)matrixCnv.ConvertFromString(xmlAttribute.Value);
                    }
                    else
                    {
                        // The resource walk starts at the parent of the element owning the
                        // attribute and climbs until a matching entry is found.
                        XmlNode parentNode = xmlAttribute.OwnerElement;
                        XmlNode transformNode = null;
                        parentNode = parentNode.ParentNode;

                        do
                        {
                            if (null == parentNode)
                            {
                                gpResult.ErrorMessage = "GPFPXamlParser_GetFillBrush---- The parent is null";
                                break;
                            }

                            // At each ancestor the first collection bound to that node decides; an
                            // entry of another type sends the search one level higher.
                            foreach (ResourceCollection resourceCollectionItem in m_ltResources)
                            {
                                if (resourceCollectionItem.collectionNode == parentNode)
                                {
                                    if (!(resourceCollectionItem.ResourceHashTable[strName] is GPFPElementDefault))
                                    {
                                        break;
                                    }

                                    GPFPElementDefault gpfpElemObj = resourceCollectionItem.ResourceHashTable[strName] as GPFPElementDefault;
                                    transformNode = gpfpElemObj.XmlNode;
                                    break;
                                }
                            }
                            if (null != parentNode)
                            {
                                parentNode = parentNode.ParentNode;
                            }
                        }
                        while (null != parentNode && null == transformNode);

                        if (null != transformNode)
                        {
                            // The resource element is read only if it has at least two attributes
                            // and one of them is `Matrix`. Otherwise the identity matrix is
                            // returned with `S_OK`.
                            if (2 <= transformNode.Attributes.Count)
                            {
                                if (null != transformNode.Attributes["Matrix"])
                                {
                                    // Here the `Matrix` attribute is found by name, so its
                                    // position among the attributes does not matter.
                                    gpFptransformObj = (System.Windows.Media.Matrix)matrixCnv.ConvertFromString(transformNode.Attributes["Matrix"].Value);
                                }
                            }
                        }

                    }


                }
                else
                {
                    // An element with no children is itself treated as the transform and must
                    // carry its matrix in its first attribute.
                    if(0 == xmlnodeObj.ChildNodes.Count)
                    {
                        // An element with neither children nor attributes carries no matrix at
                        // all.
                        if( 0 == xmlnodeObj.Attributes.Count )
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_ReadMatrix---- The attribute passed is not the" +
                                                    "RenderTransform attribute.";
                            return gpResult;
                        }

                        else if( "Matrix" != xmlnodeObj.Attributes[0].LocalName)
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_ReadMatrix---- The attribute passed is not the" +
                                                    "RenderTransform attribute.";
                            return gpResult;
                        }
                        // Parsed the same way as the attribute form; bad text throws into
                        // `E_EXCEPTION`.
                        gpFptransformObj = (System.Windows.Media.Matrix)matrixCnv.ConvertFromString(xmlnodeObj.Attributes[0].Value);
                    }
                    else
                    {
                        //we are expecting to found only one element under the RenderTransform node
                        System.Xml.XmlNode subNode = null;
                        int i = 0;
                        // For a property element, only its first element child is examined.
                        if (GPResult.FAILED(gpResult = GetNextElement(xmlnodeObj.ChildNodes, ref i, out subNode)))
                        {
                            return gpResult;
                        }

                        // The child must be a `MatrixTransform`; any other transform element is
                        // rejected with a message.
                        if( "MatrixTransform" != subNode.LocalName )
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_ReadMatrix---- The attribute passed is not the" +
                                                    "RenderTransform attribute.";
                            return gpResult;
                        }

                        // A `MatrixTransform` without a `Matrix` attribute makes this lookup null,
                        // so `.Value` throws and the method returns `E_EXCEPTION`.
                        gpFptransformObj = (System.Windows.Media.Matrix)matrixCnv.ConvertFromString(
                                                                                       subNode.Attributes["Matrix"].Value);
                    }
                    
                }

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch( System.Exception exp )
            {
                gpResult.ErrorCode        = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage     = "GPFPXamlParser_ReadRenderTransform ---- " + exp.ToString();
            }

            return gpResult;
        }


        /// <summary>
        /// Writes a matrix back into the same node forms that `ReadMatrix` accepts, so the document
        /// text changes in place. A null node returns `E_FAIL`.
        /// </summary>
        public GPResult Setmatrix(  System.Xml.XmlNode matrixTransformNode, System.Windows.Media.Matrix transformValue)
        {            
            GPResult gpResult = new GPResult();

            try
            {
                if( null == matrixTransformNode )
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    return gpResult;
                }

                // The converter produces the same textual form that `ReadMatrix` parses, so a
                // written value reads back unchanged.
                MatrixConverter matrixCnv = new MatrixConverter();
                
                // On the attribute path only `RenderTransform` is accepted; a `Transform`
                // attribute is refused with `E_FAIL`, though `ReadMatrix` reads it.
                if(  matrixTransformNode is XmlAttribute )
                {
                    if("RenderTransform" != matrixTransformNode.LocalName )
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        return gpResult;
                    }

                    // Invariant formatting always writes `.` as the decimal point, whatever the
                    // current culture. An identity matrix is written as the word "Identity", which
                    // `ReadMatrix` parses back.
                    matrixTransformNode.Value = matrixCnv.ConvertToString(null, 
                                                                          System.Globalization.CultureInfo.InvariantCulture, 
                                                                          transformValue);
                    gpResult.ErrorCode = GPResult.S_OK;
                }
                else
                {
                    // A childless element is updated in place through its own `Matrix` attribute.
                    if( 0 == matrixTransformNode.ChildNodes.Count )
                    {
                        // An element with no attributes at all has nowhere to write the matrix.
                        if( 0 == matrixTransformNode.Attributes.Count )
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_ReadMatrix---- The attribute passed is not the" +
                                                    "RenderTransform attribute.";
                            return gpResult;
                        }

                        else if( null == matrixTransformNode.Attributes["Matrix"])
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_ReadMatrix---- The attribute passed is not the" +
                                                    "RenderTransform attribute.";
                            return gpResult;
                        }
                        
                        // After a successful write on this path ErrorCode is set to S_OK.
                        matrixTransformNode.Attributes["Matrix"].Value = matrixCnv.ConvertToString(null, 
                                                                                                   System.Globalization.CultureInfo.InvariantCulture, 
                                                                                                   transformValue);                            
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                    else
                    {
                        //we are expecting to found only one element under the RenderTransform node
                        System.Xml.XmlNode subNode = null;
                        int i = 0;
                        // For a property element, the first element child is the one updated.
                        if (GPResult.FAILED(gpResult = GetNextElement(matrixTransformNode.ChildNodes, ref i, out subNode)))
                        {
                            return gpResult;
                        }

                        // The first element must be a `MatrixTransform`; any other element is left
                        // untouched and only a message is set.
                        if( "MatrixTransform" != subNode.LocalName )
                        {
                            gpResult.ErrorMessage = "GPFPXamlParser_ReadMatrix---- The attribute passed is not the" +
                                                    "RenderTransform attribute.";
                            return gpResult;
                        }

                        // On this path no later assignment follows, so the result returned is the
                        // one `GetNextElement` produced. A missing `Matrix` attribute throws here
                        // and becomes `E_EXCEPTION`.
                        subNode.Attributes["Matrix"].Value = matrixCnv.ConvertToString(null, 
                                                                                  System.Globalization.CultureInfo.InvariantCulture, 
                                                                                  transformValue);
                    }                    
                }
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                // Unlike the readers, this message carries only the exception text, without a
                // method-name prefix.
                gpResult.ErrorMessage = exp.ToString();
            }

            return gpResult;
        }
    }
}
