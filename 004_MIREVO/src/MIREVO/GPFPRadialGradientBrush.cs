using System;
using System.Xml;
using System.Windows;
using System.Collections.Generic;
using System.Text;

namespace MIREVO
{
    /// <summary>
    /// Represents the GPFPRadialGradientBrush class
    /// </summary>
    public class GPFPRadialGradientBrush : GPFPProperties, IGPFPBrush
    {
        #region Class Members
        /// <summary>
        /// XmlNode for opacity.
        /// </summary>
        private XmlNode m_xmlOpacity;

        /// <summary>
        /// XmlNode for symbol name.
        /// </summary>
        private string m_strXKey;

        /// <summary>
        /// XmlNode for symbol name.
        /// </summary>
        private XmlNode m_xmlXKey;

        /// <summary>
        /// XmlNode for gradient color type.
        /// </summary>
        private string m_strColorInterPolationMode;

        /// <summary>
        /// XmlNode for gradient color type.
        /// </summary>
        private XmlNode m_xmlColorInterPolationMode;

        /// <summary>
        /// XmlNode for gradient mapping mode type.
        /// </summary>
        private string m_strMappingMode;

        /// <summary>
        /// XmlNode for gradient mapping mode type.
        /// </summary>
        private XmlNode m_xmlMappingMode;

        /// <summary>
        /// XmlNode for gradient spread.
        /// </summary>
        private string m_strSpreadMethod;

        /// <summary>
        /// XmlNode for gradient spread.
        /// </summary>
        private XmlNode m_xmlSpreadMethod;

        /// <summary>
        /// String or XmlNode for center value.
        /// </summary>
        private string m_strCenter;

        /// <summary>
        /// String or XmlNode for center value.
        /// </summary>
        private XmlNode m_xmlCenter;

        /// <summary>
        /// String or XmlNode for gradient origin value.
        /// </summary>
        private string m_strGradientOrigin;

        /// <summary>
        /// String or XmlNode for gradient origin value.
        /// </summary>
        private XmlNode m_xmlGradientOrigin;

        /// <summary>
        /// Int or XmlNode for radiusX value.
        /// </summary>
        private int m_nRadiusX;

        /// <summary>
        /// Int or XmlNode for radiusX value.
        /// </summary>
        private XmlNode m_xmlRadiusX;

        /// <summary>
        /// Int or XmlNode for radiusY value.
        /// </summary>
        private int m_nRadiusY;

        /// <summary>
        /// Int or XmlNode for radiusY value.
        /// </summary>
        private XmlNode m_xmlRadiusY;

        /// <summary>
        /// GPFPMatrixTransform type and XmlNode for renderTransform value.
        /// </summary>
        private GPFPMatrixTransform m_gpFPRenderTransform;

        /// <summary>
        /// GPFPMatrixTransform type and XmlNode for renderTransform value.
        /// </summary>
        private XmlNode m_xmlRenderTransform;

        /// <summary>
        /// XmlNode for gradient stops
        /// </summary>
        private XmlNode m_xmlGradientStops;

        /// <summary>
        /// Object which contains the gradientStops value
        /// </summary>
        private List<GPFPGradientStop> m_ltGradientStop;

        /// <summary>
        ///  Initialize opacity value
        /// </summary>
        private double m_dOpacity = Double.NaN;

        #endregion

        #region Interface Members
        #region IGPFPBrush Members
        /// <summary>
        /// Gets the opacity value of brush.
        /// </summary>
        /// <param name="readFromSource">
        /// bool as input parameter, returns true 
        /// to read from xml and false to read from memory.
        /// </param>
        /// <param name="opacity">opacity value.</param>
        /// <returns></returns>
        public GPResult GetOpacity(bool readFromSource, out double opacity)
        {
            GPResult gpResult = new GPResult();
            opacity = 1.0;
            try
            {
                // Opacity is reported when the Opacity attribute exists, or from memory when a
                // value was already stored through SetOpacity.
                if (m_xmlOpacity == null && (readFromSource || double.IsNaN(m_dOpacity)))
                    gpResult.ErrorCode = GPResult.S_FALSE;
                else
                {
                    // NaN marks an opacity that has never been set, so a memory read falls back to
                    // the XML until SetOpacity is called.
                    if (readFromSource == false && double.IsNaN(m_dOpacity) == false)
                    {
                        opacity = m_dOpacity;
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                    else if (!GPResult.FAILED(GPXamlParser.ReadOpacity(m_xmlOpacity, out opacity)))
                        gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetOpacity(...) :- " +gpEx.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the opacity value of gradient brush.
        /// </summary>
        /// <param name="opacity">opacity value.</param>
        /// <returns>GPResult</returns>
        public GPResult SetOpacity(double opacity)
        {
            GPResult gpResult = new GPResult();

            try
            {
                m_dOpacity = opacity;
                 gpResult.ErrorCode = GPResult.S_OK; 
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetOpacity(...) :- " +gpEx.ToString();
            }

            return gpResult;
        }
        #endregion
        #region GPFPRadialGradientBrush Members
        /// <summary>
        /// Gets the XKey value of gradient brush.
        /// </summary>
        /// <param name="readFromSource">
        /// bool as input parameter, returns true 
        /// to read from xml and false to read from memory.
        /// </param>
        /// <param name="key"></param>
        /// <returns></returns>
        public GPResult GetXKey(bool readFromSource, out string key)
        {
            GPResult gpResult = new GPResult();
            key = string.Empty;
            try
            {
                // A null string means the key has not been set in memory, so the read goes to the
                // XML node instead. An empty string counts as a value that has been set.
                if (readFromSource == false && m_strXKey != null)
                {
                    key = m_strXKey;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
                else if (!GPResult.FAILED(GPXamlParser.ReadXKey(m_xmlXKey, out key)))
                    gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetXKey(...) :- " + gpEx.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the XKey value of gradient brush.
        /// </summary>
        /// <param name="key"></param>
        /// <returns></returns>
        public GPResult SetXKey(string key)
        {
            GPResult gpResult = new GPResult();

            try
            {
                m_strXKey = key;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetXKey(...) :- " + gpEx.ToString();
            }

            return gpResult;

        }

        /// <summary>
        /// Gets the colorinterpolationmode of gradient brush.
        /// </summary>
        /// <param name="readFromSource">
        /// bool as input parameter, returns true 
        /// to read from xml and false to read from memory.
        /// </param>
        /// <param name="ColorInterPolationModeValue"></param>
        /// <returns></returns>
        public GPResult GetColorInterPolationMode(bool readFromSource, out string ColorInterPolationModeValue)
        {
            GPResult gpResult = new GPResult();
            ColorInterPolationModeValue = string.Empty;
            try
            {
                // This follows the same rule as the other getters: a memory value is used only
                // when readFromSource is false and the field is not null.
                if (readFromSource == false && m_strColorInterPolationMode != null)
                {
                    ColorInterPolationModeValue = m_strColorInterPolationMode;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
                else if (!GPResult.FAILED(GPXamlParser.ReadColorInterpolationMode(m_xmlColorInterPolationMode, out ColorInterPolationModeValue)))
                    gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetColorInterPolationMode(...) :- " + gpEx.ToString();
            }

            return gpResult;
        }


        /// <summary>
        /// Sets the colorinterpolationmode of gradient brush.
        /// </summary>
        /// <param name="ColorInterPolationModeValue"></param>
        /// <returns></returns>
        public GPResult SetColorInterPolationMode(string ColorInterPolationModeValue)
        {
            GPResult gpResult = new GPResult();

            try
            {
                m_strColorInterPolationMode = ColorInterPolationModeValue;
                
                    gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetColorInterPolationMode(...) :- " + gpEx.ToString();
            }

            return gpResult;
        }


        /// <summary>
        /// Gets the SpreadMethod of gradient brush.
        /// </summary>
        /// <param name="readFromSource">
        /// bool as input parameter, returns true 
        /// to read from xml and false to read from memory.
        /// </param>
        /// <param name="spreadMethodValue"></param>
        /// <returns></returns>
        public GPResult GetSpreadMethod(bool readFromSource, out string spreadMethodValue)
        {
            GPResult gpResult = new GPResult();
            spreadMethodValue = string.Empty;
            try
            {
                if (readFromSource == false && m_strSpreadMethod != null)
                {
                    spreadMethodValue = m_strSpreadMethod;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
                else if (!GPResult.FAILED(GPXamlParser.ReadSpreadMethod(m_xmlSpreadMethod, out spreadMethodValue)))
                    gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetSpreadMethod(...) :- " + gpEx.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the SpreadMethod of gradient brush.
        /// </summary>
        /// <param name="spreadMethodValue"></param>
        /// <returns></returns>
        public GPResult SetSpreadMethod(string spreadMethodValue)
        {
            GPResult gpResult = new GPResult();

            try
            {
                m_strSpreadMethod = spreadMethodValue;
                
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetSpreadMethod(...) :- " + gpEx.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Gets the MappingMode of gradient brush.
        /// </summary>
        /// <param name="readFromSource">
        /// bool as input parameter, returns true 
        /// to read from xml and false to read from memory.
        /// </param>
        /// <param name="mappingModeValue"></param>
        /// <returns></returns>
        public GPResult GetMappingMode(bool readFromSource, out string mappingModeValue)
        {
            GPResult gpResult = new GPResult();
            mappingModeValue = string.Empty;
            try
            {
                if (readFromSource == false && m_strMappingMode != null)
                {
                    mappingModeValue = m_strMappingMode;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
                else if (!GPResult.FAILED(GPXamlParser.ReadMappingMode(m_xmlMappingMode, out mappingModeValue)))
                    gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetMappingMode(...) :- " + gpEx.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the MappingMode of gradient brush.
        /// </summary>
        /// <param name="mappingModeValue"></param>
        /// <returns></returns>
        public GPResult SetMappingMode(string mappingModeValue)
        {
            GPResult gpResult = new GPResult();

            try
            {
                m_strMappingMode = mappingModeValue;
                
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "v(...) :- " + gpEx.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Gets the renderTransform of gradient brush.
        /// </summary>
        /// <param name="gPFPMatrixTransform"></param>
        /// <returns></returns>
        public GPResult GetTransform(out GPFPMatrixTransform gPFPMatrixTransform)
        {
            GPResult gpResult = new GPResult();
            gPFPMatrixTransform = null;
            try
            {
                // The transform wrapper is created lazily from the stored node on first access and
                // cached, so later calls return the same instance. This also happens when
                // m_xmlRenderTransform is null.
                if (m_gpFPRenderTransform == null)
                {
                    m_gpFPRenderTransform = new GPFPMatrixTransform(m_xmlRenderTransform, base.GPXamlParser);
                }

                gPFPMatrixTransform = m_gpFPRenderTransform;

                if (gPFPMatrixTransform != null)
                    gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetTransform(...) :- " + gpEx.ToString();
            }  

            return gpResult;
        }

        /// <summary>
        /// Sets the renderTransform of gradient brush.
        /// </summary>
        /// <param name="gPFPMatrixTransform"></param>
        /// <returns></returns>
        public GPResult SetTransform(GPFPMatrixTransform gPFPMatrixTransform)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Only the cached object is replaced. No change is written to the XML node.
                m_gpFPRenderTransform = gPFPMatrixTransform;

                gpResult.ErrorCode = GPResult.S_OK;              
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetTransform(...) :- " + gpEx.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Gets the gradient stop value of gradient brush.
        /// </summary>
        /// <param name="readFromSource">
        /// bool as input parameter, returns true 
        /// to read from xml and false to read from memory.
        /// </param>
        /// <param name="gradientStopList"></param>
        /// <returns></returns>
        public GPResult GetGradientStop(bool readFromSource, out List<GPFPGradientStop> gradientStopList)
        {
            GPResult gpResult = new GPResult();
            gradientStopList = null;
            try
            {
                // A cached list is present only after a successful SetGradientStop, so until then
                // every read parses the XML again.
                if (readFromSource == false && m_ltGradientStop != null)
                {
                    gradientStopList = m_ltGradientStop;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
                else if (!GPResult.FAILED(GPXamlParser.ReadGradientStops(m_xmlGradientStops, out gradientStopList)))
                    gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetGradientStop(...) :- " + gpEx.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the gradient stop value of gradient brush.
        /// </summary>
        /// <param name="gradientStopList"></param>
        /// <returns></returns>
        public GPResult SetGradientStop(List<GPFPGradientStop> gradientStopList)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // A null list leaves the result at its default code. When the brush has no
                // GradientStops node, the list is kept in memory only.
                if (gradientStopList != null)
                {
                    if (m_xmlGradientStops == null)
                    {
                        m_ltGradientStop = gradientStopList;
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                    else if (!GPResult.FAILED(GPXamlParser.SetGradientStops(m_xmlGradientStops, gradientStopList)))
                    {
                        m_ltGradientStop = gradientStopList;

                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetGradientStop(...) :- " + gpEx.ToString();
            }

            return gpResult;
        }


        /// <summary>
        /// Gets the center point value of gradient brush.
        /// </summary>
        /// <param name="readFromSource">
        /// bool as input parameter, returns true 
        /// to read from xml and false to read from memory.
        /// </param>
        /// <param name="center"></param>
        /// <returns></returns>
        public GPResult GetCenter(bool readFromSource, out string center)
        {
            GPResult gpResult = new GPResult();
            center = string.Empty;
            try
            {
                if (readFromSource == false && m_strCenter != null)
                {
                    center = m_strCenter;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
                else if (!GPResult.FAILED(GPXamlParser.ReadRadialbrushCenter(m_xmlCenter, out center)))
                    gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetCenter(...) :- " + gpEx.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the center point of gradient brush.
        /// </summary>
        /// <param name="center"></param>
        /// <returns></returns>
        public GPResult SetCenter(string center)
        {
            GPResult gpResult = new GPResult();

            try
            {
                m_strCenter = center;

                gpResult.ErrorCode = GPResult.S_OK;
  
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetCenter(...) :- " + gpEx.ToString();
            }
            return gpResult;
        }


        /// <summary>
        /// Gets the gradient origin value of gradient brush.
        /// </summary>
        /// <param name="readFromSource">
        /// bool as input parameter, returns true 
        /// to read from xml and false to read from memory.
        /// </param>
        /// <param name="gradientOrigin"></param>
        /// <returns></returns>
        public GPResult GetGradientOrigin(bool readFromSource, out string gradientOrigin)
        {
            GPResult gpResult = new GPResult();
            gradientOrigin = string.Empty;
            try
            {
                if (readFromSource == false && m_strGradientOrigin != null)
                {
                    gradientOrigin = m_strGradientOrigin;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
                else if (!GPResult.FAILED(GPXamlParser.ReadGradientOrigin(m_xmlGradientOrigin, out gradientOrigin)))
                    gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetGradientOrigin(...) :- " + gpEx.ToString();
            }

            return gpResult;
        }
        /// <summary>
        /// Sets the gradient origin value of gradient brush.
        /// </summary>
        /// <param name="gradientOrigin"></param>
        /// <returns></returns>
        public GPResult SetGradientOrigin(string gradientOrigin)
        {
            GPResult gpResult = new GPResult();

            try
            {
                m_strGradientOrigin = gradientOrigin;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetGradientOrigin(...) :- " + gpEx.ToString();
            }
            return gpResult;
        }



        /// <summary>
        /// Gets the Radius X of gradient brush.
        /// </summary>
        /// <param name="readFromSource"></param>
        /// <param name="radiusX"></param>
        /// <returns></returns>
        public GPResult GetRadiusX(bool readFromSource, out int radiusX)
        {
            GPResult gpResult = new GPResult();
            radiusX = 0;
            try
            {
                // The in-memory radius has no "unset" marker, so a memory read returns 0 until
                // SetRadiusX is called, even when the XML holds a value.
                if (readFromSource == false)
                {
                    radiusX = m_nRadiusX;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
                else if (!GPResult.FAILED(GPXamlParser.ReadRadiusX(m_xmlRadiusX, out radiusX)))
                    gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetRadiusY(...) :- " + gpEx.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the Radius X of gradient brush.
        /// </summary>
        /// <param name="radiusX"></param>
        /// <returns></returns>
        public GPResult SetRadiusX(int radiusX)
        {
            GPResult gpResult = new GPResult();

            try
            {
                m_nRadiusX = radiusX;

                gpResult.ErrorCode = GPResult.S_OK;  
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetRadiusX(...) :- " + gpEx.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Gets the Radius Y of gradient brush.
        /// </summary>
        /// <param name="readFromSource"></param>
        /// <param name="radiusY"></param>
        /// <returns></returns>
        public GPResult GetRadiusY(bool readFromSource, out int radiusY)
        {
            GPResult gpResult = new GPResult();
            radiusY = 0;
            try
            {
                // As with RadiusX, a memory read returns the stored int, which is 0 by default,
                // and never falls back to the XML.
                if (readFromSource == false)
                {
                    radiusY = m_nRadiusY;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
                else if (!GPResult.FAILED(GPXamlParser.ReadRadiusY(m_xmlRadiusY, out radiusY)))
                    gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetRadiusY(...) :- " + gpEx.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Sets the Radius Y of gradient brush.
        /// </summary>
        /// <param name="radiusY"></param>
        /// <returns></returns>
        public GPResult SetRadiusY(int radiusY)
        {
            GPResult gpResult = new GPResult();

            try
            {
                m_nRadiusY = radiusY;

                gpResult.ErrorCode = GPResult.S_OK;
 
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetRadiusY(...) :- " + gpEx.ToString();
            }
            return gpResult;
        }
        #endregion
        #endregion

        #region Class Methods
        /// <summary>
        /// Get Type of brush. Type may be RadialGradient, LinearGradient, 
        /// SolidColor.
        /// </summary>
        /// <returns>Returns type of brush.</returns>
        public GPFPBrushType GetBrushType()
        {
            return GPFPBrushType.GPFPRadialGradient;
        }

        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the GPFPRadialGradientBrush class.
        /// </summary>
        public GPFPRadialGradientBrush()
        {
        }

        /// <summary>
        /// Initializes a new instance of the GPFPRadialGradientBrush class.
        /// </summary>
        public GPFPRadialGradientBrush(XmlNode node, GPFPXamlParser gpFPXmlParser)
            : base(node, gpFPXmlParser)
        {
        }
        #endregion

        #region Implementation
        /// <summary>
        /// Initialize the properties xmlnode.
        /// </summary>
        protected override GPResult Init()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Each recognised attribute node is cached so that later getters can read the
                // source value on demand.
                for (int j = 0, nCountZero = GPXmlNode.Attributes.Count; j < nCountZero; ++j)
                {
                    switch (GPXmlNode.Attributes[j].LocalName)
                    {
                        case "Opacity":
                            m_xmlOpacity = GPXmlNode.Attributes[j];
                            break;
                        // LocalName never contains a prefix, so the x:Key attribute is matched by
                        // its local name.
                        case "Key":
                            m_xmlXKey = GPXmlNode.Attributes[j];
                            break;
                        case "ColorInterpolationMode":
                            m_xmlColorInterPolationMode = GPXmlNode.Attributes[j];
                            break;
                        case "MappingMode":
                            m_xmlMappingMode = GPXmlNode.Attributes[j];
                            break;
                        case "SpreadMethod":
                            m_xmlSpreadMethod = GPXmlNode.Attributes[j];
                            break;
                        case "Center":
                            m_xmlCenter = GPXmlNode.Attributes[j];
                            break;
                        case "GradientOrigin":
                            m_xmlGradientOrigin = GPXmlNode.Attributes[j];
                            break;
                        case "RadiusX":
                            m_xmlRadiusX = GPXmlNode.Attributes[j];
                            break;
                        case "RadiusY":
                            m_xmlRadiusY = GPXmlNode.Attributes[j];
                            break;
                        case "Tranform":
                            m_xmlRenderTransform = GPXmlNode.Attributes[j];
                            break;
                        default:
                            break;
                    }
                }

                 for (int i = 0, nCount = GPXmlNode.ChildNodes.Count; i < nCount; ++i)
                 {
                     switch (GPXmlNode.ChildNodes[i].LocalName)
                    {
                        // The property-element form of the transform replaces any attribute match
                        // found earlier.
                        case "RadialGradientBrush.Transform":
                            m_xmlRenderTransform = GPXmlNode.ChildNodes[i];
                         break;

                        case "RadialGradientBrush.GradientStops":
                            {
                                m_xmlGradientStops = GPXmlNode.ChildNodes[i];
                                // Here j advances in two ways: GetNextElement moves it by
                                // reference to the next element, and the ++j at the end of the
                                // loop steps past that element.
                                for (int j = 0, nCountZero = m_xmlGradientStops.ChildNodes.Count; j < nCountZero; )
                                {
                                    XmlNode gpXmlNode;
                                    if (GPResult.FAILED(gpResult = GPXamlParser.GetNextElement(m_xmlGradientStops.ChildNodes, ref j, out gpXmlNode)))
                                        break;

                                    // Here we process 'Color' attributes in GradientStop here
                                    if (gpXmlNode.Attributes["Color"].Value.Length != 0)
                                    {
                                        // Trimming with an empty char array removes leading white
                                        // space.
                                        StringBuilder strBldObject = new StringBuilder(gpXmlNode.Attributes["Color"].Value.TrimStart(new Char[] { }));

                                        // Colour values that refer to ContextColor are resolved
                                        // and written back into the XML before any stop is read,
                                        // so later reads see the resolved colour.
                                        if (strBldObject.ToString().Contains("ContextColor"))
                                        {
                                            StringBuilder strBldNewColor;
                                            GPXamlParser.ProcessContextColor(strBldObject, out strBldNewColor);
                                            gpXmlNode.Attributes["Color"].Value = strBldNewColor.ToString();
                                        }
                                    }
                                    ++j;
                                }
                            }
                            break;
                        default :
                            break;
                    }
                 }
                // Init reports S_OK even when GetNextElement failed and the stop loop ended early,
                // because this line overwrites that result.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init(...) :- " + gpEx.ToString();
            }
            return gpResult;
        }
        #endregion
    }
}
