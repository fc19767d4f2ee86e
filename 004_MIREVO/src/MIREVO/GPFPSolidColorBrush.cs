/*
 * Wraps one solid color brush from the markup, which is either an element with attributes or a
 * bare attribute whose value is the color. Init locates the Color, Opacity and Key nodes and
 * normalises the color text in place: it trims leading spaces from hex values and resolves
 * ContextColor references. GetColor and GetOpacity read these nodes through the parser and cache
 * what they read. SetColor and SetOpacity write to both the cache and the markup, creating a
 * missing attribute when needed. The x:Key is handled in memory only.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.Globalization;

namespace MIREVO
{
    /// <summary>
    /// Solid color brush. GetBrushType reports it as GPFPSolidColor.
    /// </summary>
    public class GPFPSolidColorBrush : GPFPProperties, IGPFPBrush
    {
        /// <summary>
        /// NaN marks that no opacity has been cached yet. GetOpacity fills it after reading from
        /// the markup, and SetOpacity overwrites it.
        /// </summary>
        private double m_dOpacity = double.NaN;
        private XmlNode m_xmlOpacity = null;

        /// <summary>
        /// Cache filled by GetColor and SetColor. Once set, GetColor(false) returns it without
        /// reading the node.
        /// </summary>
        private string m_strColor = null;
        private XmlNode m_xmlColor = null;

        private string m_strXKey = null;
        private XmlNode m_xmlXKey = null;

        /// <summary>
        /// NA
        /// </summary>
        protected GPFPSolidColorBrush()
        {
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="node"></param>
        /// <param name="gpFPXmlParser"></param>
        internal GPFPSolidColorBrush(XmlNode node, GPFPXamlParser gpFPXmlParser)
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
                // An attribute node means the brush was written as a bare value, for example a
                // Color given directly as an attribute. In that case the node itself is the color,
                // and there are no Opacity or Key attributes to find.
                if (!(GPXmlNode is XmlAttribute))
                {
                    int attributeCount = GPXmlNode.Attributes.Count;

                    for (int index = 0; index < attributeCount; index++)
                    {
                        // Matched by LocalName, so a prefixed x:Key lands in m_xmlXKey.
                        if (GPXmlNode.Attributes[index].LocalName == "Opacity")
                        {
                            m_xmlOpacity = this.GPXmlNode.Attributes[index];
                            continue;
                        }
                        else if (GPXmlNode.Attributes[index].LocalName == "Key")
                        {
                            m_xmlXKey = this.GPXmlNode.Attributes[index];
                            continue;
                        }
                        else if (GPXmlNode.Attributes[index].LocalName == "Color")
                        {
                            m_xmlColor = this.GPXmlNode.Attributes[index];

                            StringBuilder StrBuilder = new StringBuilder();
                            StrBuilder.Append(m_xmlColor.Value);
                            // Strips leading spaces. An empty or all-space Color value leaves the
                            // builder empty, and the [0] access throws, so Init returns
                            // E_EXCEPTION.
                            while (StrBuilder[0] == ' ')
                                StrBuilder.Remove(0, 1);

                            // A hex value is stored back without its leading spaces. For example,
                            // "  #AABBCC" becomes "#AABBCC".
                            if (StrBuilder.ToString()[0] != '#')
                            {
                                // A non-hex value without ContextColor, such as a named color, is
                                // left exactly as written, including its leading spaces.
                                if (StrBuilder.ToString().Contains("ContextColor"))
                                {
                                    StringBuilder stringOut = null;

                                    if (GPResult.FAILED(gpResult = GPXamlParser.ProcessContextColor(StrBuilder, out stringOut)))
                                    {
                                        // The parser's result is overwritten with E_FAIL, and the
                                        // color node keeps its unresolved text.
                                        gpResult.ErrorCode = GPResult.E_FAIL;
                                        goto END;
                                    }

                                    m_xmlColor.Value = stringOut.ToString();
                                }
                            }
                            else
                            {
                                m_xmlColor.Value = StrBuilder.ToString();
                            }

                        }
                    }
                }
                else
                {

                    // The same normalisation as the element branch, applied to the attribute's own
                    // value.
                    m_xmlColor = GPXmlNode;

                    StringBuilder StrBuilder = new StringBuilder();
                    StrBuilder.Append(m_xmlColor.Value);
                    while (StrBuilder[0] == ' ')
                        StrBuilder.Remove(0, 1);

                    if (StrBuilder.ToString()[0] != '#')
                    {
                        if (StrBuilder.ToString().Contains("ContextColor"))
                        {
                            StringBuilder stringOut = null;

                            if (GPResult.FAILED(gpResult = GPXamlParser.ProcessContextColor(StrBuilder, out stringOut)))
                            {
                                gpResult.ErrorCode = GPResult.E_FAIL;
                                gpResult.ErrorMessage = "Error in resolving Color.";
                                goto END;
                            }

                            m_xmlColor.Value = stringOut.ToString();
                        }
                    }
                    else
                    {
                        m_xmlColor.Value = StrBuilder.ToString();
                    }
                }
                gpResult.ErrorCode = GPResult.S_OK;

            END:
                ;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Gets the color
        /// </summary>
        /// <param name="readFromSource"></param>
        /// <param name="color"></param>
        /// <returns></returns>
        public GPResult GetColor(bool readFromSource, out string color)
        {
            GPResult gpResult = new GPResult();
            color = null;

            try
            {
                // S_FALSE means no color node exists, which happens for an element without a Color
                // attribute that SetColor has not added. color stays null.
                if (null == m_xmlColor)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    // Reading from source refreshes the cache. On a parse failure, the parser's
                    // result is returned and the cache is left unchanged.
                    if (readFromSource || null == m_strColor)
                    {
                        if (GPResult.FAILED(gpResult = GPXamlParser.ReadSolidBrushcolor(m_xmlColor, out color)))
                        {
                            goto END;
                        }

                        m_strColor = color;
                    }
                    else
                    {
                        color = m_strColor;
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }

            END:
                ;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetColor(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the color
        /// </summary>
        /// <param name="color"></param>
        /// <returns></returns>
        public GPResult SetColor(string color)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // The cache is updated before the markup, so it holds the new value even if the
                // markup write throws.
                m_strColor = color;

                // In the bare-attribute form, the brush node itself carries the color.
                if (GPXmlNode is XmlAttribute)
                {
                    this.GPXmlNode.Value = color;
                }
                else
                {
                    if (null == m_xmlColor)
                    {
                        // Created without a namespace and appended to the element. Later SetColor
                        // calls reuse it through m_xmlColor.
                        m_xmlColor = this.GPXmlNode.OwnerDocument.CreateAttribute("Color");

                        // Add the new attribute.
                        this.GPXmlNode.Attributes.Append(m_xmlColor as XmlAttribute);
                    }

                    m_xmlColor.Value = color;
                }

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetColor(...) :- " + exp.ToString();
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

            opacity = 1;

            try
            {
                // S_FALSE with opacity 1 whenever there is no Opacity node, even after SetOpacity.
                // In the bare-attribute form, SetOpacity never creates one, so GetOpacity stays at
                // 1 with S_FALSE.
                if (null == m_xmlOpacity)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    if (!readFromSource && !double.IsNaN(m_dOpacity))
                    {
                        opacity = m_dOpacity;
                    }
                    else
                    {
                        if (GPResult.FAILED(GPXamlParser.ReadOpacity(m_xmlOpacity, out opacity)))
                        {
                            goto END;
                        }

                        // Caches the parsed value so a later GetOpacity(false) skips the parser.
                        m_dOpacity = opacity;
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
                // Only an element can take an Opacity attribute. For a bare-attribute brush, the
                // value is kept in memory only.
                if (!(this.GPXmlNode is XmlAttribute))
                {
                    if (null == m_xmlOpacity)
                    {
                        m_xmlOpacity = this.GPXmlNode.OwnerDocument.CreateAttribute("Opacity");

                        // Add the new attribute.
                        this.GPXmlNode.Attributes.Append(m_xmlOpacity as XmlAttribute);
                    }

                    // Written with the invariant culture, so 0.5 is always stored as "0.5" and
                    // never with a comma decimal separator.
                    m_xmlOpacity.Value = opacity.ToString(CultureInfo.InvariantCulture);
                }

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
                // Returns the in-memory key when readFromSource is false and SetXKey stored a
                // non-null value. Otherwise it reads the Key attribute found by Init.
                if (!readFromSource && null != m_strXKey)
                {
                    key = m_strXKey;
                }
                else
                {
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
                // Memory only. Unlike SetColor, this never writes a Key attribute into the markup.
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
        /// Refers to the type of brush
        /// </summary>
        /// <returns></returns>
        public GPFPBrushType GetBrushType()
        {
            // Constant answer, independent of the markup content.
            return GPFPBrushType.GPFPSolidColor;
        }
    }
}
