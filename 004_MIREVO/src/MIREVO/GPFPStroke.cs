/*
 * Wraps the XML node of a stroke and lets callers read, create and replace the brush that paints
 * it. Reading goes through the shared parser, which also records the brush's own XML node in
 * m_xmlBrush. GetVisual and SetBrush then work on that recorded node, so a read or set normally
 * comes first. SetBrush keeps a brush object that later GetBrush calls return unless they ask to
 * read from source.
 */
using System;
using System.Windows.Media;
using System.Xml;
using System.Collections.Generic;

namespace MIREVO
{
    /// <summary>
    /// This class represents the stroke of a fixed page element.
    /// </summary>
    public class GPFPStroke : GPFPProperties
    {
        #region Private Members...

        /// <summary>
        /// m_xmlBrush is the brush node currently attached under the stroke. GetBrush sets it on a
        /// source read and SetBrush replaces it; it is null until one of them runs.
        /// </summary>
        private XmlNode m_xmlNode = null;
        private XmlNode m_xmlBrush = null;
        private IGPFPBrush m_igpFPBrush = null;
        private GPFPXamlParser m_gpFPXmlParser;

        #endregion

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="node">Xml node of the stroke.</param>
        /// <param name="gpFPXmlParser">The XamlParser object.</param>
        public GPFPStroke(XmlNode node, GPFPXamlParser gpFPXmlParser)
            : base(node, gpFPXmlParser)
        {
            m_xmlNode = node;
            m_gpFPXmlParser = gpFPXmlParser;
        }

        #region Public Members...

        /// <summary>
        /// Returns the cached brush when readFromSource is false and SetBrush has stored one;
        /// otherwise it asks the parser, which also updates m_xmlBrush. The parsed brush is not
        /// cached, and on a parser failure the method returns early without setting S_OK.
        /// </summary>
        public GPResult GetBrush(bool readFromSource, out IGPFPBrush igpFPBrush)
        {
            GPResult gpResult = new GPResult();
            igpFPBrush = null;
            try
            {
                if (!readFromSource && m_igpFPBrush != null)
                {
                    igpFPBrush = m_igpFPBrush;
                }
                else if (GPResult.FAILED(m_gpFPXmlParser.GetFillBrush(m_xmlNode, out igpFPBrush, out m_xmlBrush)))
                {
                    return gpResult;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetBrush(...) :- " + e.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Gets the visual inside the brush, from the brush node GetBrush recorded.
        /// </summary>
        public GPResult GetVisual(out GPFPVisualBrushVisualElement visualelement)
        {
            GPResult gpResult = new GPResult();
            visualelement = null;
            try
            {
                // m_xmlBrush is null until GetBrush or SetBrush has run, and SetBrush's
                // replacement node is used once it has.
                gpResult = m_gpFPXmlParser.GetBrushElement(m_xmlBrush, out visualelement);
            }
            catch (System.Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetVisual(...) :- " + e.ToString();
            }
            return gpResult;
        }

        public GPResult GetNewSolidColorBrush(out GPFPSolidColorBrush NewSolidBrush)
        {
            GPResult gpResult = new GPResult();
            NewSolidBrush = null;
            try
            {
                // When the stroke node is itself an attribute, the new brush wraps that same
                // attribute. Otherwise a SolidColorBrush element in the XPS namespace is created
                // from the owner document; CreateNode does not insert it into the tree.
                if (null != m_xmlNode as XmlAttribute)
                {
                    NewSolidBrush = new GPFPSolidColorBrush(m_xmlNode, m_gpFPXmlParser);
                }
                else
                {
                    XmlNode NewSolidBrushNode = m_xmlNode.OwnerDocument.CreateNode(XmlNodeType.Element, "SolidColorBrush", "http://schemas.microsoft.com/xps/2005/06");
                    NewSolidBrush = new GPFPSolidColorBrush(NewSolidBrushNode, m_gpFPXmlParser);
                }
                // InvokeInit's result becomes this method's result, so an initialization failure
                // reaches the caller with NewSolidBrush still assigned.
                gpResult = InvokeInit(NewSolidBrush);
                if (!GPResult.FAILED(gpResult))
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = exp.ToString();
            }
            return gpResult;
        }
        
        /// <summary>
        /// Replaces the stroke's brush. The old brush node is detached from GPXmlNode first; then a
        /// node for the new brush is obtained from the GetXmlNode overload that matches its type
        /// and is attached as an attribute or a child. A null brush throws at GetBrushType after
        /// the old node is removed and is reported as E_EXCEPTION.
        /// </summary>
        public GPResult SetBrush(IGPFPBrush igpFPBrush)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (igpFPBrush != null)
                {
                    m_igpFPBrush = igpFPBrush;
                }
                // Removal happens before the new node exists, so if GetXmlNode yields null the
                // stroke is left with no brush node and E_FAIL is returned.
                if (m_xmlBrush != null)
                {
                    if (XmlNodeType.Attribute == m_xmlBrush.NodeType)
                    {
                        GPXmlNode.Attributes.Remove(m_xmlBrush as XmlAttribute);
                    }
                    else
                    {
                        GPXmlNode.RemoveChild(m_xmlBrush);
                    }
                }
                // If the type matches none of these branches, m_xmlBrush still refers to the node
                // just removed, and that node is appended back below.
                if (GPFPBrushType.GPFPImage == igpFPBrush.GetBrushType())
                {
                    m_xmlBrush = GetXmlNode(igpFPBrush as GPFPImageBrush);
                }
                else if (GPFPBrushType.GPFPLinearGradient == igpFPBrush.GetBrushType())
                {
                    m_xmlBrush = GetXmlNode(igpFPBrush as GPFPLinearGradientBrush);
                }
                else if (GPFPBrushType.GPFPRadialGradient == igpFPBrush.GetBrushType())
                {
                    m_xmlBrush = GetXmlNode(igpFPBrush as GPFPRadialGradientBrush);
                }
                else if (GPFPBrushType.GPFPSolidColor == igpFPBrush.GetBrushType())
                {
                    m_xmlBrush = GetXmlNode(igpFPBrush as GPFPSolidColorBrush);
                }
                else if (GPFPBrushType.GPFPVisual == igpFPBrush.GetBrushType())
                {
                    m_xmlBrush = GetXmlNode(igpFPBrush as GPFPVisualBrushProperties);
                }
                if (null == m_xmlBrush)
                {
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    gpResult.ErrorMessage = "Invalid brush node.";
                }
                else
                {
                    if (XmlNodeType.Attribute == m_xmlBrush.NodeType)
                    {
                        GPXmlNode.Attributes.Append(m_xmlBrush as XmlAttribute);
                    }
                    else
                    {
                        GPXmlNode.AppendChild(m_xmlBrush);
                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (System.Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetBrush(...) :- " + e.ToString();
            }
            return gpResult;
        }

        #endregion

    }
}
