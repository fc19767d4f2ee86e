/*
 * Wraps a visual-brush element from parsed XAML, keeping references to its attribute nodes and
 * handing each value to the shared parser only when asked for it. The constructor takes the first
 * child of the given node as the brush element, and Init scans its attributes and children once to
 * record which node supplies each property. Each property has a getter and a setter: setters store
 * an in-memory override without touching the XML, and getters return that override unless the
 * caller asks to read from the source. The transform is built lazily into a matrix-transform
 * object and cached, and the methods shown report their outcome through a GPResult.
 */
using System;
using System.Windows.Media;
using System.Xml;


namespace MIREVO
{
    public class GPFPVisualBrush : GPFPProperties, IGPFPBrush
    {
        /// <summary>
        /// Opacity attribute node found by Init; m_dOpacity holds the override, with NaN meaning
        /// none has been set, since a double has no null.
        /// </summary>
        XmlNode m_xmlOpacity = null;
        double m_dOpacity = double.NaN;

        /// <summary>
        /// Each property below pairs an override string set through its setter, where null means no
        /// override, with the XML node Init found for it, which stays null when the brush element
        /// lacks that attribute.
        /// </summary>
        string m_strXKey = null;
        XmlNode m_xmlXKeyRefNode = null;

        string m_strViewBox = null;
        XmlNode m_xmlViewBox = null;

        string m_strViewPort = null;
        XmlNode m_xmlViewPort = null;

        string m_strViewBoxUnits = null;
        XmlNode m_xmlViewBoxUnits = null;

        string m_strViewPortUnits = null;
        XmlNode m_xmlViewPortUnits = null;

        string m_strTile = null;
        XmlNode m_xmlTile = null;

        /// <summary>
        /// Cached transform object: built on the first GetTransform from m_xmlRenderTransform, or
        /// replaced outright by SetTransform.
        /// </summary>
        GPFPMatrixTransform m_gpFPRenderTransform = null;
        XmlNode m_xmlRenderTransform = null;

        /// <summary>
        /// The brush element itself, taken from the constructor's node; it is null with the
        /// parameterless constructor, so Init then records nothing.
        /// </summary>
        XmlNode m_xmlChildBrush = null;
        /// <summary>
        /// Parser that converts the stored nodes into values; every getter path that reads from the
        /// source goes through it.
        /// </summary>
        GPFPXamlParser m_gpFPXmlParser = null;

        /// <summary>
        /// Leaves the brush element and parser null; a getter that then has to read from the source
        /// throws inside its try block and reports E_EXCEPTION.
        /// </summary>
        public GPFPVisualBrush()
        {
        }

        public GPFPVisualBrush(XmlNode node, GPFPXamlParser gpFPXmlParser)
        {
            // XmlNodeList returns null for an index past its end, so a node with no children
            // leaves m_xmlChildBrush null rather than throwing.
            m_xmlChildBrush = node.ChildNodes[0];
            m_gpFPXmlParser = gpFPXmlParser;

            // Init's result is not checked here; if the scan throws partway, the fields it had not
            // reached yet stay null.
            Init();
        }

        /// <summary>
        /// Records which attribute or child node supplies each property, storing node references
        /// only; no values are converted until a getter runs.
        /// </summary>
        public GPResult Init()
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (m_xmlChildBrush != null)
                {
                    // Attributes is null for a non-element node such as text, which would throw
                    // here and end up as an E_EXCEPTION result.
                    int iAttributes = m_xmlChildBrush.Attributes.Count;
                    for (int iIndex = 0; iIndex < iAttributes; iIndex++)
                    {
                        // Matching on LocalName ignores the prefix, so x:Key is stored as the key
                        // node; the match is case-sensitive, and when two attributes share a local
                        // name the later one wins.
                        switch (m_xmlChildBrush.Attributes[iIndex].LocalName)
                        {
                            case "Opacity":
                                m_xmlOpacity = m_xmlChildBrush.Attributes[iIndex];
                                break;

                            case "Key":
                                m_xmlXKeyRefNode = m_xmlChildBrush.Attributes[iIndex];
                                break;

                            case "Viewbox":
                                m_xmlViewBox = m_xmlChildBrush.Attributes[iIndex];
                                break;

                            case "Viewport":
                                m_xmlViewPort = m_xmlChildBrush.Attributes[iIndex];
                                break;

                            case "ViewboxUnits":
                                m_xmlViewBoxUnits = m_xmlChildBrush.Attributes[iIndex];
                                break;

                            case "ViewportUnits":
                                m_xmlViewPortUnits = m_xmlChildBrush.Attributes[iIndex];
                                break;

                            case "TileMode":
                                m_xmlTile = m_xmlChildBrush.Attributes[iIndex];
                                break;

                            case "Transform":
                                m_xmlRenderTransform = m_xmlChildBrush.Attributes[iIndex];
                                break;

                            default:
                                break;
                        }
                    }

                    // Runs after the attribute loop, so a VisualBrush.Transform property element
                    // replaces a Transform attribute whatever their order in the markup.
                    int iChildNodes = m_xmlChildBrush.ChildNodes.Count;
                    for (int iIndex = 0; iIndex < iChildNodes; iIndex++)
                    {
                        if (m_xmlChildBrush.ChildNodes[iIndex].LocalName == "VisualBrush.Transform")
                        {
                            m_xmlRenderTransform = m_xmlChildBrush.ChildNodes[iIndex];
                            // Only the first such child is used.
                            break;
                        }
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Exceptions become an E_EXCEPTION result carrying the message, so callers must
                // check the returned code.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init(...) :- " + ex.Message;
            }
            return gpResult;
        }

        /// <summary>
        /// The out value falls back to 1.0 whenever no opacity is returned.
        /// </summary>
        public GPResult GetOpacity(bool readFromSource, out double opacity)
        {
            GPResult gpResult = new GPResult();
            opacity = 1.0;

            try
            {
                // A missing Opacity attribute gives S_FALSE unless an override set through
                // SetOpacity is read.
                if (m_xmlOpacity == null && (readFromSource || double.IsNaN(m_dOpacity)))
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }
                // Example: after SetOpacity(0.5), GetOpacity(false) yields 0.5 even with no
                // Opacity attribute, while GetOpacity(true) on the same brush yields S_FALSE and
                // 1.0.
                if (readFromSource == false && double.IsNaN(m_dOpacity) == false)
                {
                    opacity = m_dOpacity;
                }
                else
                {
                    // A failed parse returns early without setting S_OK, so the caller sees the
                    // result's initial code rather than success.
                    if (GPResult.FAILED(m_gpFPXmlParser.ReadOpacity(m_xmlOpacity, out opacity)))
                    {
                        return gpResult;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetOpacity(...) :- " + ex.Message;
            }
            return gpResult;
        }

        /// <summary>
        /// Only the in-memory override changes; passing NaN clears it, so later reads fall back to
        /// the attribute.
        /// </summary>
        public GPResult SetOpacity(double opacity)
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_dOpacity = opacity;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetOpacity(...) :- " + ex.Message;
            }
            return gpResult;
        }

        /// <summary>
        /// Same override-or-source pattern as the other string getters: the override wins only when
        /// readFromSource is false and one has been set; otherwise the stored node, possibly null,
        /// goes to the parser.
        /// </summary>
        public GPResult GetXKey(bool readFromSource, out string key)
        {
            GPResult gpResult = new GPResult();
            key = string.Empty;

            try
            {
                if (readFromSource == false && m_strXKey != null)
                {
                    key = m_strXKey;
                }
                else
                {
                    // Unlike opacity, a missing attribute is not checked here; what comes back for
                    // a null node is up to the parser.
                    if (GPResult.FAILED(m_gpFPXmlParser.ReadXKey(m_xmlXKeyRefNode, out key)))
                    {
                        return gpResult;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetXKey(...) :- " + ex.Message;
            }
            return gpResult;
        }

        /// <summary>
        /// Setting null removes the override, so GetXKey reads the attribute again.
        /// </summary>
        public GPResult SetXKey(string key)
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_strXKey = key;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetXKey(...) :- " + ex.Message;
            }
            return gpResult;
        }

        /// <summary>
        /// Returns the viewbox as text; no geometry is parsed in this class.
        /// </summary>
        public GPResult GetViewBox(bool readFromSource, out string viewBox)
        {
            GPResult gpResult = new GPResult();
            viewBox = string.Empty;

            try
            {
                if (readFromSource == false && m_strViewBox != null)
                {
                    viewBox = m_strViewBox;
                }
                else
                {
                    if (GPResult.FAILED(m_gpFPXmlParser.ReadViewBox(m_xmlViewBox, out viewBox)))
                    {
                        return gpResult;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetViewBox(...) :- " + ex.Message;
            }
            return gpResult;
        }

        /// <summary>
        /// Stored as given, without validation.
        /// </summary>
        public GPResult SetViewBox(string viewBox)
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_strViewBox = viewBox;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetViewBox(...) :- " + ex.Message;
            }
            return gpResult;
        }

        /// <summary>
        /// Behaves like GetViewBox, using the Viewport attribute node.
        /// </summary>
        public GPResult GetViewPort(bool readFromSource, out string viewPort)
        {
            GPResult gpResult = new GPResult();
            viewPort = string.Empty;

            try
            {
                if (readFromSource == false && m_strViewPort != null)
                {
                    viewPort = m_strViewPort;
                }
                else
                {
                    if (GPResult.FAILED(m_gpFPXmlParser.ReadViewPort(m_xmlViewPort, out viewPort)))
                    {
                        return gpResult;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetViewPort(...) :- " + ex.Message;
            }
            return gpResult;
        }

        public GPResult SetViewPort(string viewPort)
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_strViewPort = viewPort;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetViewPort(...) :- " + ex.Message;
            }
            return gpResult;
        }

        public GPResult GetViewBoxUnits(bool readFromSource, out string viewBoxUnits)
        {
            GPResult gpResult = new GPResult();
            viewBoxUnits = string.Empty;

            try
            {
                // The override is checked against null, not empty, so after
                // SetViewBoxUnits(string.Empty) this returns an empty string instead of the
                // attribute.
                if (readFromSource == false && m_strViewBoxUnits != null)
                {
                    viewBoxUnits = m_strViewBoxUnits;
                }
                else
                {
                    if (GPResult.FAILED(m_gpFPXmlParser.ReadViewBoxUnits(m_xmlViewBoxUnits, out viewBoxUnits)))
                    {
                        return gpResult;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetViewBoxUnits(...) :- " + ex.Message;
            }
            return gpResult;
        }

        public GPResult SetViewBoxUnits(string viewBoxUnits)
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_strViewBoxUnits = viewBoxUnits;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetViewBoxUnits(...) :- " + ex.Message;
            }
            return gpResult;
        }

        /// <summary>
        /// Reads the ViewportUnits node through the parser when no override applies.
        /// </summary>
        public GPResult GetViewPortUnits(bool readFromSource, out string viewPortUnits)
        {
            GPResult gpResult = new GPResult();
            viewPortUnits = string.Empty;

            try
            {
                if (readFromSource == false && m_strViewPortUnits != null)
                {
                    viewPortUnits = m_strViewPortUnits;
                }
                else
                {
                    if (GPResult.FAILED(m_gpFPXmlParser.ReadViewPortUnits(m_xmlViewPortUnits, out viewPortUnits)))
                    {
                        return gpResult;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetViewPortUnits(...) :- " + ex.Message;
            }
            return gpResult;
        }

        public GPResult SetViewPortUnits(string viewPortUnits)
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_strViewPortUnits = viewPortUnits;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetViewPortUnits(...) :- " + ex.Message;
            }
            return gpResult;
        }

        /// <summary>
        /// Returns the TileMode value as text, read from the TileMode attribute unless an override
        /// applies.
        /// </summary>
        public GPResult GetTile(bool readFromSource, out string tile)
        {
            GPResult gpResult = new GPResult();
            tile = string.Empty;

            try
            {
                if (readFromSource == false && m_strTile != null)
                {
                    tile = m_strTile;
                }
                else
                {
                    if (GPResult.FAILED(m_gpFPXmlParser.ReadTile(m_xmlTile, out tile)))
                    {
                        return gpResult;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetTile(...) :- " + ex.Message;
            }
            return gpResult;
        }

        public GPResult SetTile(string tile)
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_strTile = tile;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetTile(...) :- " + ex.Message;
            }
            return gpResult;
        }

        /// <summary>
        /// Builds the transform wrapper from the stored node on the first call and hands back the
        /// same instance afterwards, so changes made to it persist between calls; there is no
        /// readFromSource switch, so a transform set through SetTransform always wins.
        /// </summary>
        public GPResult GetTransform(out GPFPMatrixTransform gPFPMatrixTransform)
        {
            GPResult gpResult = new GPResult();
            gPFPMatrixTransform = null;
            try
            {
                if (m_gpFPRenderTransform == null)
                {
                    // m_xmlRenderTransform may be null when the brush has no transform; the node
                    // is passed as is.
                    m_gpFPRenderTransform = new GPFPMatrixTransform(m_xmlRenderTransform, m_gpFPXmlParser);
                }

                gPFPMatrixTransform = m_gpFPRenderTransform;
                if (gPFPMatrixTransform != null)
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetTransform(...) :- " + ex.Message;
            }
            return gpResult;
        }

        /// <summary>
        /// Replaces the cached transform; passing null makes the next GetTransform rebuild it from
        /// the XML node.
        /// </summary>
        public GPResult SetTransform(GPFPMatrixTransform gPFPMatrixTransform)
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_gpFPRenderTransform = gPFPMatrixTransform;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetTransform(...) :- " + ex.Message;
            }
            return gpResult;
        }

        /// <summary>
        /// Constant, letting callers through IGPFPBrush tell this brush type apart without reading
        /// the XML.
        /// </summary>
        public GPFPBrushType GetBrushType()
        {
            return GPFPBrushType.GPFPVisual;
        }
    }
}
