using System;
using System.Globalization;
using System.Text;
using System.Xml;

namespace MIREVO
{
    /// <summary>
    /// GPFPCanvasProperties class contains the properties of the Canvas.
    /// </summary>
    public class GPFPCanvasProperties : GPFPProperties
    {
        /// <summary>
        /// XmlNode containing Opacity property of Canvas.
        /// </summary>
        XmlNode m_xmlOpacity = null;


        /// <summary>
        /// The cached x:Key value stays null until GetXKey first reads it from the markup.
        /// </summary>
        string m_strXKey = null;
        /// <summary>
        /// XmlNode containing the x:Key property of Canvas.
        /// </summary>
        XmlNode m_xmlxKey = null;

        /// <summary>
        /// GPFPMatrixTransform object.
        /// </summary>
        GPFPMatrixTransform m_gpFPRenderTransform = null;
        /// <summary>
        /// XmlNode containing RenderTransform property of Canvas.
        /// </summary>
        XmlNode m_xmlRenderTransform = null;

        /// <summary>
        /// GPFPOpacityMask object.
        /// </summary>
        GPFPOpacityMask m_gpFPOpacityMask = null;

        /// <summary>
        /// XmlNode containing Opacity mask property of Canvas.
        /// </summary>
        XmlNode m_xmlOpacityMask = null;

        /// <summary>
        /// GPFPClip object.
        /// </summary>
        GPFPClip m_gpFPClip = null;

        /// <summary>
        /// XmlNode containing Clip property of Canvas.
        /// </summary>
        XmlNode m_xmlClip = null;
        /// <summary>
        /// Resource dictionary of Canvas.
        /// </summary>
        GPResourceDictionary m_gpResourceDictionary = null;
        #region Properties

        /// <summary>
        /// Gets or sets the resource dictionary of Canvas.
        /// </summary>
        public GPResourceDictionary ResourceDictionary
        {
            get { return m_gpResourceDictionary; }
            set { m_gpResourceDictionary = value; }
        }
        
        #endregion

        /// <summary>
        ///		<para>
        ///		Initializes a new instance of the <see cref="MIREVO.GPFPCanvasProperties"/> class.
        ///		</para>
        /// </summary>
        public GPFPCanvasProperties()
        {
        }

        /// <summary>
        ///		<para>
        ///		Initializes a new instance of the <see cref="MIREVO.GPFPCanvasProperties"/> class.
        ///		</para>
        /// </summary>
        /// <param name="gpXmlNode">
        /// Canvas xml node.
        /// </param>
        /// <param name="gpFPXamlParser">
        /// GPFPXamlParser object.
        /// </param>
        public GPFPCanvasProperties(XmlNode gpXmlNode, GPFPXamlParser gpFPXamlParser)
            : base(gpXmlNode, gpFPXamlParser)
        {
        }

        /// <summary>
        ///		<para>
        ///		Reads the attributes and property elements of the Canvas.
        ///		</para>
        /// </summary>
        /// <returns>
        /// GPResult object.
        /// </returns>
        protected override GPResult Init()
        {
            // The result starts as S_OK, so a canvas with no attributes and no children counts as
            // initialised.
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
            try
            {
                int iAttributeCount = GPXmlNode.Attributes.Count;

                for (int iAttribute = 0; iAttribute < iAttributeCount; iAttribute++)
                {
                    XmlNode xmlAttribute = GPXmlNode.Attributes[iAttribute];

                    switch (xmlAttribute.LocalName)
                    {
                        case "Opacity":
                            {
                                m_xmlOpacity = xmlAttribute;
                                break;
                            }
                        // XmlNode.LocalName never contains a prefix, so an attribute written as
                        // x:Key has the local name "Key" and matches this case.
                        case "Key":
                            {
                                m_xmlxKey = xmlAttribute;
                                break;
                            }
                        // A property given as an attribute is recorded here; a property element
                        // found later among the children replaces it.
                        case "RenderTransform":
                            {
                                m_xmlRenderTransform = xmlAttribute;
                                break;
                            }
                        case "OpacityMask":
                            {
                                m_xmlOpacityMask = xmlAttribute;
                                break;
                            }
                        case "Clip":
                            {
                                m_xmlClip = xmlAttribute;
                                break;
                            }
                    }
                }

                if (GPXmlNode.HasChildNodes)
                {
                    int iChildCount = GPXmlNode.ChildNodes.Count;
                    bool bContentFound = false;

                    for (int iChild = 0; iChild < iChildCount; iChild++)
                    {
                        XmlNode xmlChild = null;

                        // GetNextElement takes iChild by reference and may move it forward past
                        // nodes that are not elements, so the loop's own increment then goes on
                        // from the position it returns.
                        if (GPResult.FAILED(gpResult = GPXamlParser.GetNextElement(GPXmlNode.ChildNodes, ref iChild, out xmlChild)))
                        {
                            break;
                        }

                        // A null child with a successful result means no more elements remain,
                        // which is a normal end and not an error.
                        if (null == xmlChild)
                        {
                            gpResult.ErrorCode = GPResult.S_OK;
                            break;
                        }

                        switch (xmlChild.LocalName)
                        {
                            case "Path":
                            case "Canvas":
                            case "Glyphs":
                                {
                                    // The property elements come before the content in the markup,
                                    // so reading stops at the first Path, Canvas or Glyphs child,
                                    // and any property element after it is not recorded.
                                    bContentFound = true;
                                    break;
                                }
                            case "Canvas.Resources":
                                {
                                    if (xmlChild.HasChildNodes)
                                    {
                                        int iResource = 0;
                                        XmlNode xmlResource = null;

                                        // Only the first element inside Canvas.Resources is looked
                                        // at.
                                        if (!GPResult.FAILED(gpResult = GPXamlParser.GetNextElement(xmlChild.ChildNodes, ref iResource, out xmlResource)))
                                        {
                                            if (null == xmlResource)
                                            {
                                                gpResult.ErrorCode = GPResult.S_OK;
                                            }
                                            else if ("ResourceDictionary" == xmlResource.LocalName)
                                            {
                                                m_gpResourceDictionary = new GPResourceDictionary();

                                                // A dictionary with Source as its single attribute
                                                // refers to external resources; the parser may
                                                // rewrite the source, and the new value is written
                                                // back into the attribute.
                                                if (1 == xmlResource.Attributes.Count && "Source" == xmlResource.Attributes[0].LocalName)
                                                {
                                                    string strSource = xmlResource.Attributes[0].Value;

                                                    if (!GPResult.FAILED(gpResult = GPXamlParser.SetResourceDictionaryNode(GPXmlNode, ref strSource)))
                                                    {
                                                        xmlResource.Attributes[0].Value = strSource;
                                                        m_gpResourceDictionary.ResorceDictionaryNode = xmlResource;
                                                    }
                                                }
                                                else if (!GPResult.FAILED(gpResult = GPXamlParser.SetResourceDictionaryNode(GPXmlNode, GPXamlParser, xmlResource)))
                                                {
                                                    m_gpResourceDictionary.ResorceDictionaryNode = xmlResource;
                                                }
                                            }
                                        }
                                    }
                                    break;
                                }
                            case "Canvas.RenderTransform":
                                {
                                    m_xmlRenderTransform = xmlChild;
                                    break;
                                }
                            case "Canvas.OpacityMask":
                                {
                                    m_xmlOpacityMask = xmlChild;
                                    break;
                                }
                            case "Canvas.Clip":
                                {
                                    m_xmlClip = xmlChild;
                                    break;
                                }
                        }

                        // The break inside the switch only leaves the switch, so this flag is what
                        // ends the child loop.
                        if (bContentFound)
                        {
                            break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("Init(...) :- " + ex.ToString());
            }

            return gpResult;
        }

        /// <summary>
        ///		<para>
        ///		Gets the x:Key atrribute of a Canvas.
        ///		</para>
        /// </summary>
        /// <returns>
        ///		<para>
        ///		result that contains the error information if the method fails.
        ///		</para>
        /// </returns>
        public GPResult GetXKey(bool readFromSource, out StringBuilder sbKeyValue)
        {
            GPResult gpResult = new GPResult();
            sbKeyValue = null;
            try
            {
                sbKeyValue = new StringBuilder();
                // The cached key is used unless a fresh read is asked for or no key has been read
                // yet.
                if (!readFromSource && null != m_strXKey)
                {
                    sbKeyValue.Append(m_strXKey);
                }
                else
                {
                    // A failed read is ignored; the method still returns S_OK with whatever key
                    // was appended, possibly nothing.
                    if (!GPResult.FAILED(GPXamlParser.ReadXKey(m_xmlxKey, out m_strXKey)))
                    {
                        sbKeyValue.Append(m_strXKey);
                    }
                }

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("GetXKey(...) :- " + ex.ToString());
            }

            return gpResult;
        }

        /// <summary>
        ///		<para>
        ///		Gets the Opacity of a Canvas.
        ///		</para>
        /// </summary>
        /// <param name="opacityValue">
        ///		<para>
        ///		Opacity value in double that contains a value between 0.0(fully transparent) to 1.0(fully opaque).
        ///		</para>
        /// </param>
        /// <returns>
        ///		<para>
        ///		result that contains the error information if the method fails.
        ///		</para>
        /// </returns>
        public GPResult GetOpacity(bool readFromSource, out double opacityValue)
        {
            GPResult gpResult = new GPResult();
            // If Opacity is missing, the default is fully opaque, 1.0, and the method returns
            // S_FALSE.
            opacityValue = 1.0;
            
            try
            {
                if (null == m_xmlOpacity)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;                    
                }
                else
                {
                    // NaN marks the cache as empty; it is filled after the first successful read
                    // from the markup.
                    if (!readFromSource && !double.IsNaN(m_dOpacity))
                    {
                        opacityValue = m_dOpacity;
                    }
                    else
                    {
                        gpResult = GPXamlParser.ReadOpacity(m_xmlOpacity, out opacityValue);

                        if(GPResult.FAILED(gpResult))
                        {
                            // This early return leaves m_dOpacity unchanged, so a later cached
                            // read still takes the slow path.
                            return gpResult;
                        }

                        m_dOpacity = opacityValue;
                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }                
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("GetOpacity(...) :- " + ex.ToString());
            }

            return gpResult;
        }

        /// <summary>
        /// Cached opacity value of the Canvas.
        /// </summary>
        double m_dOpacity = double.NaN;

        /// <summary>
        ///		<para>
        ///		Sets the Opacity of a Canvas.
        ///		</para>
        /// </summary>
        /// <param name="opacityValue">
        ///		<para>
        ///		Opacity value in double that contains a value between 0.0(fully transparent) to 1.0(fully opaque).
        ///		</para>
        /// </param>
        /// <returns>
        ///		<para>
        ///		result that contains the error information if the method fails.
        ///		</para>
        /// </returns>
        public GPResult SetOpacity(double opacityValue)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == m_xmlOpacity)
                {
                    // CreateAttribute only makes the attribute, so it is attached to GPXmlNode
                    // here to put a newly created Opacity into the markup.
                    m_xmlOpacity = GPXmlNode.OwnerDocument.CreateAttribute("Opacity");
                    GPXmlNode.Attributes.Append((XmlAttribute)m_xmlOpacity);
                }

                m_dOpacity = opacityValue;
                // The invariant culture always writes a dot as the decimal mark, so 0.5 is written
                // as "0.5" whatever the machine's locale.
                m_xmlOpacity.Value = opacityValue.ToString((CultureInfo.InvariantCulture));
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch(Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("SetOpacity(...) :- " + ex.ToString());
            }
          
            return gpResult;
        }

        /// <summary>
        ///		<para>
        ///		Gets the GPFPMatrix transformation.
        ///		</para>
        /// </summary>
        /// <param name="gPFPMatrixTransform">
        ///		<para>
        ///		Output GPFPMatrixTransform.
        ///		</para>
        /// </param>
        /// <returns>
        ///		<para>
        ///		result that contains the error information if the method fails.
        ///		</para>
        /// </returns>
        public GPResult GetRenderTransform(out GPFPMatrixTransform gPFPMatrixTransform)
        {
            GPResult gpResult = new GPResult();
            gPFPMatrixTransform = null;
            try
            {
                if (null == m_xmlRenderTransform)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    // The transform wrapper is created lazily once and then reused, so edits made
                    // through it are seen on later calls.
                    if (null == m_gpFPRenderTransform)
                    {
                        m_gpFPRenderTransform = new GPFPMatrixTransform(m_xmlRenderTransform, GPXamlParser);
                    }
                    gPFPMatrixTransform = m_gpFPRenderTransform;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("GetRenderTransform(...) :- " + ex.ToString());
            }

            return gpResult;
        }

        public GPResult GetNewRenderTransform(out GPFPMatrixTransform NewGpFpMatrixTransform)
        {
            GPResult gpResult = new GPResult();
            NewGpFpMatrixTransform = null;
            try
            {
                XmlNode renderTransForm = null;
                // The parser's result is not checked, so a failed creation still builds a wrapper
                // around a null node.
                GPXamlParser.CreateNewMatrixTransformNode(GPXmlNode, out renderTransForm);

                NewGpFpMatrixTransform = new GPFPMatrixTransform(renderTransForm, GPXamlParser);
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
        ///		<para>
        ///		Sets the GPFPMatrix transformation.
        ///		</para>
        /// </summary>
        /// <param name="gPFPMatrixTransform">
        ///		<para>
        ///		GPFPMatrixTransform.
        ///		</para>
        /// </param>
        /// <returns>
        ///		<para>
        ///		result that contains the error information if the method fails.
        ///		</para>
        /// </returns>
        public GPResult SetRenderTransform(GPFPMatrixTransform gPFPMatrixTransform)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // The cache is updated before the markup, so if the parser fails the cached
                // transform and the XML no longer agree.
                m_gpFPRenderTransform = gPFPMatrixTransform;

                gpResult = GPXamlParser.SetRenderTransform(GPXmlNode, m_xmlRenderTransform, gPFPMatrixTransform);
                if (!GPResult.FAILED(gpResult))
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetRenderTransform(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        ///		<para>
        ///		Gets the applied GPFPClip.
        ///		</para>
        /// </summary>
        /// <param name="gPFPClip">
        ///		<para>
        ///		Output GPFPClip.
        ///		</para>
        /// </param>
        /// <returns>
        ///		<para>
        ///		result that contains the error information if the method fails.
        ///		</para>
        /// </returns>
        public GPResult GetClip(out GPFPClip gPFPClip)
        {
            GPResult gpResult = new GPResult();
            gPFPClip = null;
            try
            {
                if (null == m_xmlClip)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    if (null == m_gpFPClip)
                    {
                        // The clip also gets the render transform node, so it can take the canvas
                        // transform into account.
                        m_gpFPClip = new GPFPClip(m_xmlClip,m_xmlRenderTransform, GPXamlParser);
                    }
                    gPFPClip = m_gpFPClip;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("GetClip(...) :- " + ex.ToString());
            }

            return gpResult;
        }

        /// <summary>
        ///		<para>
        ///		Sets the GPFPClip.
        ///		</para>
        /// </summary>
        /// <param name="gPFPClip">
        ///		<para>
        ///		GPFPClip.
        ///		</para>
        /// </param>
        /// <returns>
        ///		<para>
        ///		result that contains the error information if the method fails.
        ///		</para>
        /// </returns>
        public GPResult SetClip(GPFPClip gPFPClip)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Only the cached wrapper is replaced; the Clip markup is not changed here.
                m_gpFPClip = gPFPClip;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("SetClip(...) :- " + ex.ToString());
            }
          
            return gpResult;
        }

        /// <summary>
        ///		<para>
        ///		Gets the OpacityMask.
        ///		</para>
        /// </summary>
        /// <param name="gPFPOpacityMask">
        ///		<para>
        ///		Output GPFPOpacityMask.
        ///		</para>
        /// </param>
        /// <returns>
        ///		<para>
        ///		result that contains the error information if the method fails.
        ///		</para>
        /// </returns>
        public GPResult GetOpacityMask(out GPFPOpacityMask gPFPOpacityMask)
        {
            GPResult gpResult = new GPResult();
            gPFPOpacityMask = null;
            try
            {
                if (null == m_xmlOpacityMask)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    if (null == m_gpFPOpacityMask)
                    {
                        // The mask wrapper is built from m_xmlOpacityMask.
                        m_gpFPOpacityMask = new GPFPOpacityMask(m_xmlOpacityMask, GPXamlParser);
                    }
                    gPFPOpacityMask = m_gpFPOpacityMask;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("GetOpacityMask(...) :- " + ex.ToString());
            }

            return gpResult;
        }

        /// <summary>
        ///		<para>
        ///		Sets the OpacityMask.
        ///		</para>
        /// </summary>
        /// <param name="gPFPOpacityMask">
        ///		<para>
        ///		GPFPOpacityMask.
        ///		</para>
        /// </param>
        /// <returns>
        ///		<para>
        ///		result that contains the error information if the method fails.
        ///		</para>
        /// </returns>
        public GPResult SetOpacityMask(GPFPOpacityMask gPFPOpacityMask)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Only the cached wrapper is replaced; the OpacityMask markup is not changed here.
                m_gpFPOpacityMask = gPFPOpacityMask;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("SetOpacityMask(...) :- " + ex.ToString());
            }

            return gpResult;
        }
    }
}
