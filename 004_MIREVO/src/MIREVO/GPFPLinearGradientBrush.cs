/*
 * Wraps one linear gradient brush element from the parsed markup and serves its properties to
 * callers. Init walks the element's attributes and property child elements and keeps a reference
 * to the node for each property. It also rewrites any gradient stop Color that contains
 * ContextColor into its resolved value. Each Get method then returns either a value stored in
 * memory by the matching Set method or one read from the kept node through the parser. Only
 * SetGradientStop writes back into the markup; the other setters change memory only. The node
 * fields are assigned only in Init, so reads from source before Init see null nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;

namespace MIREVO
{
    /// <summary>
    /// Linear gradient brush. GetBrushType reports it as GPFPLinearGradient, which tells it apart
    /// from other IGPFPBrush types.
    /// </summary>
    public class GPFPLinearGradientBrush : GPFPProperties, IGPFPBrush
    {
        /// <summary>
        /// NaN marks that no opacity has been set in memory. Calling SetOpacity(double.NaN) puts
        /// the field back into that state, so GetOpacity falls back to the markup.
        /// </summary>
        private double m_dOpacity = double.NaN;
        /// <summary>
        /// Each m_xml field holds the attribute or property element that Init found for one
        /// property. It stays null when the markup does not carry that property.
        /// </summary>
        private XmlNode m_xmlOpacity = null;

        /// <summary>
        /// Each m_str field is null until its setter runs. While it is null, the matching getter
        /// reads from the markup node instead.
        /// </summary>
        private string m_strXKey = null;
        private XmlNode m_xmlXKey = null;

        /// <summary>
        /// Filled only by SetColorInterPolationMode. The markup attribute it shadows is named
        /// ColorInterpolationMode.
        /// </summary>
        private string m_strColorInterPolationMode = null;
        private XmlNode m_xmlColorInterPolationMode = null;

        private string m_strMappingMode = null;
        private XmlNode m_xmlMappingMode = null;

        private string m_strSpreadMethod = null;
        private XmlNode m_xmlSpreadMethod = null;

        private string m_strStartPoint = null;
        private XmlNode m_xmlStartPoint = null;

        private string m_strEndPoint = null;
        private XmlNode m_xmlEndPoint = null;

        /// <summary>
        /// Built on the first GetTransform call, or replaced through SetTransform. After that the
        /// same instance is returned on every call.
        /// </summary>
        private GPFPMatrixTransform m_gpFPRenderTransform = null;
        /// <summary>
        /// May point to a Transform attribute or to a LinearGradientBrush.Transform child element.
        /// The child element wins when both exist.
        /// </summary>
        private XmlNode m_xmlRenderTransform = null;

        /// <summary>
        /// The LinearGradientBrush.GradientStops element, whose children are the stop elements.
        /// Both GetGradientStop and SetGradientStop work through this node.
        /// </summary>
        private XmlNode m_xmlGradientStops = null;
        /// <summary>
        /// Assigned only by SetGradientStop. Init never fills it from the markup.
        /// </summary>
        private List<GPFPGradientStop> m_ltGradientStop = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="node"></param>
        /// <param name="gpFPXmlParser"></param>
        public GPFPLinearGradientBrush(XmlNode node, GPFPXamlParser gpFPXmlParser)
            : base(node, gpFPXmlParser)
        {
        }

        /// <summary>
        /// Initializes the object
        /// </summary>
        /// <returns></returns>
        protected override GPResult Init()
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Attributes are matched by LocalName, so a prefixed attribute such as x:Key is
                // caught by the "Key" case. Attributes with other names are ignored.
                int attributeCount = GPXmlNode.Attributes.Count;

                for (int index = 0; index < attributeCount; index++)
                {
                    switch (GPXmlNode.Attributes[index].LocalName)
                    {
                        case "Opacity":
                            {
                                m_xmlOpacity = GPXmlNode.Attributes[index];
                                break;
                            }

                        case "Key":
                            {
                                m_xmlXKey = GPXmlNode.Attributes[index];
                                break;
                            }

                        case "ColorInterpolationMode":
                            {
                                m_xmlColorInterPolationMode = GPXmlNode.Attributes[index];
                                break;
                            }

                        case "MappingMode":
                            {
                                m_xmlMappingMode = GPXmlNode.Attributes[index];
                                break;
                            }

                        case "SpreadMethod":
                            {
                                m_xmlSpreadMethod = GPXmlNode.Attributes[index];
                                break;
                            }

                        case "StartPoint":
                            {
                                m_xmlStartPoint = GPXmlNode.Attributes[index];
                                break;
                            }

                        case "EndPoint":
                            {
                                m_xmlEndPoint = GPXmlNode.Attributes[index];
                                break;
                            }

                        // Kept here first. A property element found in the child loop below
                        // overwrites it.
                        case "Transform":
                            {
                                m_xmlRenderTransform = GPXmlNode.Attributes[index];
                                break;
                            }
                    }
                }

                //read the linearGradientBrushChildNodes
                int meshGeometryChildNodeCount = GPXmlNode.ChildNodes.Count;
                // Child elements are scanned after all attributes. For example, an element with
                // both Transform="..." and a LinearGradientBrush.Transform child ends with
                // m_xmlRenderTransform pointing at the child element.
                for (int index = 0; index < meshGeometryChildNodeCount; index++)
                {
                    switch (GPXmlNode.ChildNodes[index].LocalName)
                    {
                        case "LinearGradientBrush.Transform":
                            m_xmlRenderTransform = GPXmlNode.ChildNodes[index];
                            break;

                        case "LinearGradientBrush.GradientStops":
                            {
                                //Get the node
                                m_xmlGradientStops = GPXmlNode.ChildNodes[index];
                                // Stop elements are not parsed into objects here. Only their Color
                                // values are normalised, and ReadGradientStops reads them later.
                                int subNodeCount = m_xmlGradientStops.ChildNodes.Count;
                                System.Xml.XmlNode xmlNode = null;

                                for (int subNodeIndex = 0; subNodeIndex < subNodeCount; subNodeIndex++)
                                {
                                    // GetNextElement receives subNodeIndex by reference, so the
                                    // loop continues from wherever that call leaves the index.
                                    // When the call fails, that entry is skipped.
                                    xmlNode = null;

                                    //Get the GradientStop node
                                    if (GPResult.FAILED(gpResult = GPXamlParser.GetNextElement(m_xmlGradientStops.ChildNodes, ref subNodeIndex, out xmlNode)))
                                    {
                                        continue;
                                    }

                                    // An indexer lookup for a stop without a Color attribute
                                    // returns null. The .Value access then throws, and Init
                                    // returns E_EXCEPTION. An empty Color value is left as it is.
                                    if (xmlNode.Attributes["Color"].Value.Length > 0)
                                    {
                                        System.Text.StringBuilder originalValue = new StringBuilder(xmlNode.Attributes["Color"].Value.TrimStart());
                                        // The trimmed copy is used only for the check and for the
                                        // resolver. A value without ContextColor keeps its
                                        // original text, including any leading spaces.
                                        if (originalValue.ToString().Contains("ContextColor"))
                                        {
                                            System.Text.StringBuilder stringOut;

                                            GPXamlParser.ProcessContextColor(originalValue, out stringOut);

                                            // The resolved text replaces the attribute value in
                                            // the markup. A later ReadGradientStops on
                                            // m_xmlGradientStops therefore sees the resolved color
                                            // and not the ContextColor form.
                                            xmlNode.Attributes["Color"].Value = stringOut.ToString();
                                        }
                                    }
                                }
                                break;
                            }
                    }
                }

                // Set regardless of what the last GetNextElement call returned. Skipped stop
                // entries do not make Init fail.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception exp)
            {
                // Any exception here also leaves the nodes found so far assigned.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Gets the opacity
        /// </summary>
        /// <param name="readFromSource"></param>
        /// <param name="opacity"></param>
        /// <returns></returns>
        public GPResult GetOpacity(bool readFromSource, out double opacity)
        {
            GPResult gpResult = new GPResult();

            // Opacity defaults to 1 and the code is S_FALSE when the element has no Opacity
            // attribute and no value set through SetOpacity is used.
            opacity = 1;

            try
            {
                // Worked cases: no attribute with readFromSource true gives 1 and S_FALSE, even
                // after SetOpacity. No attribute with a stored 0.5 and readFromSource false gives
                // 0.5 and S_OK.
                if (null == m_xmlOpacity && (readFromSource || double.IsNaN(m_dOpacity)))
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    // The stored value wins only when the caller does not ask for the source. A
                    // value read from the markup is not cached in m_dOpacity.
                    if (!readFromSource && !double.IsNaN(m_dOpacity))
                    {
                        opacity = m_dOpacity;
                    }
                    else
                    {
                        // On failure the result keeps the code it was created with. The opacity
                        // out value is whatever ReadOpacity wrote.
                        if (GPResult.FAILED(GPXamlParser.ReadOpacity(m_xmlOpacity, out opacity)))
                        {
                            goto END;
                        }
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }
            END:
                ;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetOpacity(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the Opacity
        /// </summary>
        /// <param name="opacity"></param>
        /// <returns></returns>
        public GPResult SetOpacity(double opacity)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Stored in memory only. The Opacity attribute in the markup is not changed, and
                // GetOpacity(true) ignores this value.
                m_dOpacity = opacity;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetOpacity(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Gets the x:Key
        /// </summary>
        /// <param name="readFromSource"></param>
        /// <param name="key"></param>
        /// <returns></returns>
        public GPResult GetXKey(bool readFromSource, out string key)
        {
            GPResult gpResult = new GPResult();

            key = string.Empty;

            try
            {
                // With readFromSource true, or when SetXKey has not run, the key comes from
                // m_xmlXKey. That node is null when the element has no Key attribute, and what
                // comes back then is up to ReadXKey.
                if (!readFromSource && null != m_strXKey)
                {
                    key = m_strXKey;
                }
                else
                {
                    // A failed read returns the result's initial code and whatever key the parser
                    // wrote.
                    if (GPResult.FAILED(GPXamlParser.ReadXKey(m_xmlXKey, out key)))
                    {
                        goto END;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;

            END:
                ;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetXKey(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the x:Key
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public GPResult SetXKey(string key)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Memory only. The Key attribute in the markup is untouched. Passing null makes
                // GetXKey(false) read from the markup again.
                m_strXKey = key;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetXKey(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Gets the ColorInterpolationMode
        /// </summary>
        /// <param name="readFromSource"></param>
        /// <param name="ColorInterPolationModeValue"></param>
        /// <returns></returns>
        public GPResult GetColorInterPolationMode(bool readFromSource, out string ColorInterPolationModeValue)
        {
            GPResult gpResult = new GPResult();

            ColorInterPolationModeValue = string.Empty;

            try
            {
                // Same pattern as GetXKey. The stored string wins only when readFromSource is
                // false and a value has been set.
                if (!readFromSource && null != m_strColorInterPolationMode)
                {
                    ColorInterPolationModeValue = m_strColorInterPolationMode;
                }
                else
                {
                    // Reads the ColorInterpolationMode attribute node. This node is null when Init
                    // found no such attribute.
                    if (GPResult.FAILED(GPXamlParser.ReadColorInterpolationMode(m_xmlColorInterPolationMode, out ColorInterPolationModeValue)))
                    {
                        goto END;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;

            END:
                ;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetColorInterPolationMode(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the ColorInterPolationMode
        /// </summary>
        /// <param name="ColorInterPolationModeValue"></param>
        /// <returns></returns>
        public GPResult SetColorInterPolationMode(string ColorInterPolationModeValue)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Memory only. The markup attribute is not updated.
                m_strColorInterPolationMode = ColorInterPolationModeValue;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetColorInterPolationMode(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Gets the EndPoint
        /// </summary>
        /// <param name="readFromSource"></param>
        /// <param name="endPointValue"></param>
        /// <returns></returns>
        public GPResult GetEndPoint(bool readFromSource, out string endPointValue)
        {
            GPResult gpResult = new GPResult();

            endPointValue = string.Empty;

            try
            {
                // Same pattern as the other string getters. An empty out value is the starting
                // point before either branch runs.
                if (!readFromSource && null != m_strEndPoint)
                {
                    endPointValue = m_strEndPoint;
                }
                else
                {
                    // Reads the EndPoint attribute found by Init. The string is returned as the
                    // parser gives it, without converting it to a point here.
                    if (GPResult.FAILED(GPXamlParser.ReadLineargradientEndPt(m_xmlEndPoint, out endPointValue)))
                    {
                        goto END;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;

            END:
                ;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetEndPoint(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the endPointValue
        /// </summary>
        /// <param name="endPointValue"></param>
        /// <returns></returns>
        public GPResult SetEndPoint(string endPointValue)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Memory only. A null value sends GetEndPoint(false) back to the markup.
                m_strEndPoint = endPointValue;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetEndPoint(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Gets the StartPoint
        /// </summary>
        /// <param name="readFromSource"></param>
        /// <param name="startPointValue"></param>
        /// <returns></returns>
        public GPResult GetStartPoint(bool readFromSource, out string startPointValue)
        {
            GPResult gpResult = new GPResult();

            startPointValue = string.Empty;

            try
            {
                // The stored start point wins only when readFromSource is false and SetStartPoint
                // has stored a non-null value.
                if (!readFromSource && null != m_strStartPoint)
                {
                    startPointValue = m_strStartPoint;
                }
                else
                {
                    // Reads the StartPoint attribute found by Init.
                    if (GPResult.FAILED(GPXamlParser.ReadLineargradientStartPt(m_xmlStartPoint, out startPointValue)))
                    {
                        goto END;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;

            END:
                ;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetStartPoint(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the startPointValue
        /// </summary>
        /// <param name="startPointValue"></param>
        /// <returns></returns>
        public GPResult SetStartPoint(string startPointValue)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Memory only. The StartPoint attribute in the markup keeps its old text.
                m_strStartPoint = startPointValue;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetStartPoint(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Gets the SpreadMethod
        /// </summary>
        /// <param name="readFromSource"></param>
        /// <param name="spreadMethodValue"></param>
        /// <returns></returns>
        public GPResult GetSpreadMethod(bool readFromSource, out string spreadMethodValue)
        {
            GPResult gpResult = new GPResult();

            spreadMethodValue = string.Empty;

            try
            {
                // The stored spread method wins only when readFromSource is false and a non-null
                // value was set.
                if (!readFromSource && null != m_strSpreadMethod)
                {
                    spreadMethodValue = m_strSpreadMethod;
                }
                else
                {
                    // Reads the SpreadMethod attribute found by Init.
                    if (GPResult.FAILED(GPXamlParser.ReadSpreadMethod(m_xmlSpreadMethod, out spreadMethodValue)))
                    {
                        goto END;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;

            END:
                ;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetSpreadMethod(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the spreadMethodValue
        /// </summary>
        /// <param name="spreadMethodValue"></param>
        /// <returns></returns>
        public GPResult SetSpreadMethod(string spreadMethodValue)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Memory only. The markup is not rewritten.
                m_strSpreadMethod = spreadMethodValue;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetSpreadMethod(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Gets the MappingMode
        /// </summary>
        /// <param name="readFromSource"></param>
        /// <param name="mappingModeValue"></param>
        /// <returns></returns>
        public GPResult GetMappingMode(bool readFromSource, out string mappingModeValue)
        {
            GPResult gpResult = new GPResult();

            mappingModeValue = string.Empty;

            try
            {
                // The stored mapping mode wins only when readFromSource is false and a non-null
                // value was set.
                if (!readFromSource && null != m_strMappingMode)
                {
                    mappingModeValue = m_strMappingMode;
                }
                else
                {
                    // Reads the MappingMode attribute found by Init.
                    if (GPResult.FAILED(GPXamlParser.ReadMappingMode(m_xmlMappingMode, out mappingModeValue)))
                    {
                        goto END;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;

            END:
                ;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetMappingMode(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the MappingMode
        /// </summary>
        /// <param name="mappingModeValue"></param>
        /// <returns></returns>
        public GPResult SetMappingMode(string mappingModeValue)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Memory only. The MappingMode attribute in the markup is untouched.
                m_strMappingMode = mappingModeValue;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetMappingMode(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Gets the Transform
        /// </summary>
        /// <param name="gPFPMatrixTransform"></param>
        /// <returns></returns>
        public GPResult GetTransform(out GPFPMatrixTransform gPFPMatrixTransform)
        {
            GPResult gpResult = new GPResult();

            gPFPMatrixTransform = null;

            try
            {
                // Built lazily from m_xmlRenderTransform, even when that node is null because the
                // markup has no transform. The object is made at most once until SetTransform
                // replaces or clears it.
                if (null == m_gpFPRenderTransform)
                {
                    m_gpFPRenderTransform = new GPFPMatrixTransform(m_xmlRenderTransform, this.GPXamlParser);
                }

                // The cached instance itself is handed out, so changes a caller makes to it are
                // seen by every later caller of GetTransform.
                gPFPMatrixTransform = m_gpFPRenderTransform;
                if (null != gPFPMatrixTransform)
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetTransform(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the Transform
        /// </summary>
        /// <param name="gPFPMatrixTransform"></param>
        /// <returns></returns>
        public GPResult SetTransform(GPFPMatrixTransform gPFPMatrixTransform)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Replaces the cached object without touching the markup. Passing null makes the
                // next GetTransform build a fresh object from m_xmlRenderTransform.
                m_gpFPRenderTransform = gPFPMatrixTransform;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetTransform(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Gets the GradientStop
        /// </summary>
        /// <param name="readFromSource"></param>
        /// <param name="gradientStopList"></param>
        /// <returns></returns>
        public GPResult GetGradientStop(bool readFromSource, out List<GPFPGradientStop> gradientStopList)
        {
            GPResult gpResult = new GPResult();
            gradientStopList = null;

            try
            {
                // With readFromSource false and a list stored by SetGradientStop, that same list
                // reference is returned. Otherwise the stops are read from m_xmlGradientStops on
                // every call, and that result is not cached.
                if (!readFromSource && null != m_ltGradientStop)
                {
                    gradientStopList = m_ltGradientStop;
                }
                else
                {
                    // m_xmlGradientStops is null when Init found no
                    // LinearGradientBrush.GradientStops element. The outcome then depends on
                    // ReadGradientStops.
                    if (GPResult.FAILED(GPXamlParser.ReadGradientStops(m_xmlGradientStops, out gradientStopList)))
                    {
                        goto END;
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;

            END:
                ;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetGradientStop(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the gradientStopList
        /// </summary>
        /// <param name="gradientStopList"></param>
        /// <returns></returns>
        public GPResult SetGradientStop(List<GPFPGradientStop> gradientStopList)
        {
            GPResult gpResult = new GPResult();
            try
            {

                // A null list leaves the default error code. Stops are written to the markup first
                // and cached only if that write succeeds. With no GradientStops element the list
                // is kept in memory only.
                if (null != gradientStopList)
                {
                    if (null != m_xmlGradientStops)
                    {
                        if (GPResult.FAILED(GPXamlParser.SetGradientStops(m_xmlGradientStops, gradientStopList)))
                        {
                            goto END;
                        }
                    }

                    // The caller's list reference is kept and not copied. Later changes the caller
                    // makes to that list show up in GetGradientStop(false).
                    m_ltGradientStop = gradientStopList;
                    gpResult.ErrorCode = GPResult.S_OK;
                }

            END:
                ;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetGradientStop(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Refers to the type of brush
        /// </summary>
        /// <returns></returns>
        public GPFPBrushType GetBrushType()
        {
            // Constant answer, independent of the markup content.
            return GPFPBrushType.GPFPLinearGradient;
        }
    }
}
