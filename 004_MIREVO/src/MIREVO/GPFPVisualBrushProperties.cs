/*
 * Holds the settings of a visual brush read from XAML and exposes them through IGPFPBrush getters
 * and setters. Init climbs from the given node to the brush element and records the XML node
 * behind each recognised attribute or child; no values are read at that point. Each Get method
 * either asks GPXamlParser to read the recorded node or returns a value stored by the matching Set
 * method. Which one it uses depends on readFromSource and on whether anything was stored. Set
 * methods change only the stored field, so they affect only later Get calls made with
 * readFromSource false.
 */
using System;
using System.Xml;

namespace MIREVO
{
    public class GPFPVisualBrushProperties : GPFPProperties, IGPFPBrush
    {
        #region Data
        /// <summary>
        /// Nodes recorded by Init so each getter can re-read the XAML on demand. A field stays null
        /// when the element has no matching attribute.
        /// </summary>
        XmlNode m_xmlOpacity = null;
        /// <summary>
        /// This field, the other m_str fields and m_dOpacity hold values given to the Set methods.
        /// Null, or NaN for opacity, means nothing was set, and the getters then fall back to the
        /// recorded XML node.
        /// </summary>
        String m_strXKey = null;
        XmlNode m_xmlXKeyRefNode = null;
        string m_strViewBox = null;
        XmlNode m_xmlViewBox = null;
        string m_strViewPort = null;
        XmlNode m_xmlViewPort = null;
        String m_strViewBoxUnits = null;
        XmlNode m_xmlViewBoxUnits = null;
        String m_strViewPortUnits = null;
        XmlNode m_xmlViewPortUnits = null;
        String m_strTile = null;
        XmlNode m_xmlTile = null;
        Double m_dOpacity = Double.NaN;
        /// <summary>
        /// Built lazily by GetTransform from m_xmlRenderTransform, or replaced through
        /// SetTransform.
        /// </summary>
        GPFPMatrixTransform m_gpFPRenderTransform = null;
        XmlNode m_xmlRenderTransform = null;
        #endregion
        #region Methods
        public GPFPVisualBrushProperties()
        {
        }
        protected override GPResult Init()
        {
            GPResult gpRes = new GPResult();
            try
            {
                // With no node, nothing is recorded and Init still reports S_OK.
                if (GPXmlNode != null)
                {
                    // The given node is an attribute or child of the brush element, so Init climbs
                    // one level to reach that element. Each call climbs again, so a second call
                    // would scan the next level up.
                    if (GPXmlNode is XmlAttribute)
                        GPXmlNode = (GPXmlNode as XmlAttribute).OwnerElement;
                    else
                        GPXmlNode = GPXmlNode.ParentNode;
                    int iCountAttrib = GPXmlNode.Attributes.Count;
                    for (int i = 0; i < iCountAttrib; i++)
                    {
                        // LocalName ignores namespace prefixes, so x:Key is matched as Key.
                        // Unknown attributes are skipped, and if two attributes share a local
                        // name, the later one wins.
                        switch (GPXmlNode.Attributes[i].LocalName)
                        {
                            case "Opacity":
                                m_xmlOpacity = GPXmlNode.Attributes[i];
                                break;
                            case "Key":
                                m_xmlXKeyRefNode = GPXmlNode.Attributes[i];
                                break;
                            case "Viewbox":
                                m_xmlViewBox = GPXmlNode.Attributes[i];
                                break;
                            case "Viewport":
                                m_xmlViewPort = GPXmlNode.Attributes[i];
                                break;
                            case "ViewboxUnits":
                                m_xmlViewBoxUnits = GPXmlNode.Attributes[i];
                                break;
                            case "ViewportUnits":
                                m_xmlViewPortUnits = GPXmlNode.Attributes[i];
                                break;
                            case "TileMode":
                                m_xmlTile = GPXmlNode.Attributes[i];
                                break;
                            case "Transform":
                                m_xmlRenderTransform = GPXmlNode.Attributes[i];
                                break;
                            default:
                                break;
                        }
                    }
                    // This loop runs after the attribute scan, so a VisualBrush.Transform child
                    // element takes precedence over a Transform attribute.
                    int iCountChild = GPXmlNode.ChildNodes.Count;
                    for (int i = 0; i < iCountChild; i++)
                    {
                        if (GPXmlNode.ChildNodes[i].LocalName == "VisualBrush.Transform")
                            m_xmlRenderTransform = GPXmlNode.ChildNodes[i];
                    }
                }
                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "Init(...) :- " + ex.ToString();
            }
            return gpRes;
        }
        #region Interface Methods
        public GPResult GetOpacity(Boolean readFromSource, out Double opacity)
        {
            GPResult gpRes = new GPResult();
            // opacity starts at 1, and that is the value returned with S_FALSE when neither a node
            // nor a stored value is available.
            opacity = 1;
            try
            {
                // Without an Opacity attribute only a value set in code can be read.
                if (null != m_xmlOpacity || (!readFromSource && !Double.IsNaN(m_dOpacity)))
                {
                    // The source is read when asked for or when no value was stored. For example,
                    // readFromSource true with a stored 0.5 and an Opacity node reads the node,
                    // while the same call with no node returns S_FALSE and 1 and ignores the 0.5.
                    if (readFromSource || Double.IsNaN(m_dOpacity))
                    {
                        if (GPResult.FAILED(this.GPXamlParser.ReadOpacity(m_xmlOpacity, out opacity)))
                        {
                            // On a parser failure, gpRes is returned without this method setting
                            // its ErrorCode, so the caller sees GPResult's initial code.
                            return gpRes;
                        }
                    }
                    else
                    {
                        opacity = m_dOpacity;
                    }
                    gpRes.ErrorCode = GPResult.S_OK;
                }
                else
                {
                    gpRes.ErrorCode = GPResult.S_FALSE;
                }
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetOpacity(...) :- " + ex.ToString();
            }
            return gpRes;
        }
        public GPResult SetOpacity(Double opacity)
        {
            GPResult gpRes = new GPResult();
            try
            {
                // Passing Double.NaN clears the stored value, so later reads go back to the XML.
                m_dOpacity = opacity;
                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "SetOpacity(...) :- " + ex.ToString();
            }
            return gpRes;
        }

        public GPResult GetXKey(Boolean readFromSource, out String key)
        {
            GPResult gpRes = new GPResult();
            key = string.Empty;
            try
            {
                // Unlike GetOpacity, this method does not check for a missing node. When Init
                // found no Key attribute, null is passed to ReadXKey, and the outcome then depends
                // on that parser.
                if (readFromSource || null == m_strXKey)
                {
                    if (GPResult.FAILED(this.GPXamlParser.ReadXKey(m_xmlXKeyRefNode, out key)))
                    {
                        // The parser's failure surfaces through an ErrorCode this method never
                        // assigned.
                        return gpRes;
                    }
                }
                else
                {
                    key = m_strXKey;
                }
                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetXKey(...) :- " + ex.ToString();
            }
            return gpRes;
        }
        public GPResult SetXKey(string key)
        {
            GPResult gpRes = new GPResult();
            try
            {
                // A null key clears the stored value, so the next GetXKey reads the source again.
                m_strXKey = key;
                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "SetXKey(...) :- " + ex.ToString();
            }
            return gpRes;
        }
        public GPResult GetViewBox(Boolean readFromSource, out String viewBox)
        {
            GPResult gpRes = new GPResult();
            viewBox = string.Empty;
            try
            {
                // Follows the same cache-or-source rule as GetXKey, using the node recorded for
                // the Viewbox attribute.
                if (readFromSource || null == m_strViewBox)
                {
                    if (GPResult.FAILED(this.GPXamlParser.ReadViewBox(m_xmlViewBox, out viewBox)))
                    {
                        return gpRes;
                    }
                }
                else
                {
                    viewBox = m_strViewBox;
                }
                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetViewBox(...) :- " + ex.ToString();
            }
            return gpRes;
        }
        public GPResult SetViewBox(string viewBox)
        {
            GPResult gpRes = new GPResult();
            try
            {
                // Stored as given, with no parsing or validation.
                m_strViewBox = viewBox;
                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "SetViewBox(...) :- " + ex.ToString();
            }
            return gpRes;
        }
        public GPResult GetViewPort(Boolean readFromSource, out String viewPort)
        {
            GPResult gpRes = new GPResult();
            viewPort = string.Empty;
            try
            {
                // Reads the node recorded for the Viewport attribute unless a stored non-null
                // value is used.
                if (readFromSource || null == m_strViewPort)
                {
                    if (GPResult.FAILED(this.GPXamlParser.ReadViewPort(m_xmlViewPort, out viewPort)))
                    {
                        return gpRes;
                    }
                }
                else
                {
                    viewPort = m_strViewPort;
                }
                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetViewPort(...) :- " + ex.ToString();
            }
            return gpRes;
        }
        public GPResult SetViewPort(string viewPort)
        {
            GPResult gpRes = new GPResult();
            try
            {
                m_strViewPort = viewPort;
                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "SetViewPort(...) :- " + ex.ToString();
            }
            return gpRes;
        }
        public GPResult GetViewBoxUnits(Boolean readFromSource, out String viewBoxUnits)
        {
            GPResult gpRes = new GPResult();
            viewBoxUnits = string.Empty;
            try
            {
                // Uses the ViewboxUnits node when asked for or when nothing was stored.
                if (readFromSource || null == m_strViewBoxUnits)
                {
                    if (GPResult.FAILED(this.GPXamlParser.ReadViewBoxUnits(m_xmlViewBoxUnits, out viewBoxUnits)))
                    {
                        return gpRes;
                    }
                }
                else
                {
                    viewBoxUnits = m_strViewBoxUnits;
                }
                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetViewBoxUnits(...) :- " + ex.ToString();
            }
            return gpRes;
        }
        public GPResult SetViewBoxUnits(string viewBoxUnits)
        {
            GPResult gpRes = new GPResult();
            try
            {
                // Stored unchecked; passing null brings back reading from the ViewboxUnits node.
                m_strViewBoxUnits = viewBoxUnits;
                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "SetViewBoxUnits(...) :- " + ex.ToString();
            }
            return gpRes;
        }
        /// <summary>
        /// The same cache-or-source rule, applied to the node matched as ViewportUnits.
        /// </summary>
        public GPResult GetViewPortUnits(Boolean readFromSource, out String viewPortUnits)
        {
            GPResult gpRes = new GPResult();
            viewPortUnits = string.Empty;
            try
            {
                if (readFromSource || null == m_strViewPortUnits)
                {
                    if (GPResult.FAILED(this.GPXamlParser.ReadViewPortUnits(m_xmlViewPortUnits, out viewPortUnits)))
                    {
                        return gpRes;
                    }
                }
                else
                {
                    viewPortUnits = m_strViewPortUnits;
                }
                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetViewPortUnits(...) :- " + ex.ToString();
            }
            return gpRes;
        }
        /// <summary>
        /// Only the field changes; this method does not write to the recorded ViewportUnits node.
        /// </summary>
        public GPResult SetViewPortUnits(string viewPortUnits)
        {
            GPResult gpRes = new GPResult();
            try
            {
                m_strViewPortUnits = viewPortUnits;
                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "SetViewPortUnits(...) :- " + ex.ToString();
            }
            return gpRes;
        }
        public GPResult GetTile(Boolean readFromSource, out String tile)
        {
            GPResult gpRes = new GPResult();
            tile = string.Empty;
            try
            {
                // Reads the TileMode node when asked for or when no tile value has been stored.
                if (readFromSource || null == m_strTile)
                {
                    if (GPResult.FAILED(this.GPXamlParser.ReadTile(m_xmlTile, out tile)))
                    {
                        return gpRes;
                    }
                }
                else
                {
                    tile = m_strTile;
                }
                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetTile(...) :- " + ex.ToString();
            }
            return gpRes;
        }
        public GPResult SetTile(string tile)
        {
            GPResult gpRes = new GPResult();
            try
            {
                // Any string, including null, is accepted; null sends GetTile back to the TileMode
                // node.
                m_strTile = tile;

                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "SetTile(...) :- " + ex.ToString();
            }
            return gpRes;
        }
        public GPResult GetTransform(out GPFPMatrixTransform gPFPMatrixTransform)
        {
            GPResult gpRes = new GPResult();
            gPFPMatrixTransform = null;
            try
            {
                // Built on first use from the recorded transform node, which is null when the
                // brush has none. Later calls return the same instance, so changes made to it
                // persist between calls.
                if (null == m_gpFPRenderTransform)
                    m_gpFPRenderTransform = new GPFPMatrixTransform(m_xmlRenderTransform, this.GPXamlParser);
                gPFPMatrixTransform = m_gpFPRenderTransform;
                if (null != gPFPMatrixTransform)
                {
                    gpRes.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "GetTransform(...) :- " + ex.ToString();
            }
            return gpRes;
        }
        public GPResult SetTransform(GPFPMatrixTransform gPFPMatrixTransform)
        {
            GPResult gpRes = new GPResult();
            try
            {
                // Passing null makes the next GetTransform build a new transform from the XML
                // node.
                m_gpFPRenderTransform = gPFPMatrixTransform;
                gpRes.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = "SetTransform(...) :- " + ex.ToString();
            }
            return gpRes;
        }
        public GPFPBrushType GetBrushType()
        {
            // A constant: no state is consulted.
            return GPFPBrushType.GPFPVisual;
        }
        #endregion
        #endregion
    }
}
