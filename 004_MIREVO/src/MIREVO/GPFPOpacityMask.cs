using System;
using System.Xml;
using System.Windows;

namespace MIREVO
{
    /// <summary>
    /// Represents the opacity mask in FourPane Xaml file.
    /// </summary>
    public class GPFPOpacityMask
    {
        #region Class Members
        /// <summary>
        /// Image Object Xml node.
        /// </summary>
        private XmlNode m_xmlNode;

        /// <summary>
        /// Xml node for fillbrush type.
        /// </summary>
        private XmlNode m_xmlBrushNode;

        /// <summary>
        /// Brush type. Brush may be a SolidColorBrush, RadialGradientBrush, LinearGradientBrush.
        /// </summary>
        private IGPFPBrush m_igpFPBrush;

        /// <summary>
        /// Intializes xmlparser object.
        /// </summary>
        private GPFPXamlParser m_gpFPXmlParser;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the GPFPOpacityMask class.
        /// </summary>
        public GPFPOpacityMask(XmlNode node, GPFPXamlParser gpFPXmlParser)
        {
            // Assign image object xml node to member xml node.
            m_xmlNode = node;

            m_gpFPXmlParser = gpFPXmlParser;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Gets the brush of opaque mask.
        /// </summary>
        /// <param name="readFromSource">
        /// bool as input parameter, returns true 
        /// to read from xml and false to read from memory.
        /// </param>
        /// <param name="igpFPBrush"></param>
        /// <returns></returns>
        public GPResult GetBrush(bool readFromSource, out IGPFPBrush igpFPBrush)
        {
            GPResult gpResult = new GPResult();
            igpFPBrush = null;
            try
            {
                // A brush from SetBrush takes priority when reading from memory; otherwise the
                // fill brush is parsed from the node.
                if (readFromSource == false && m_igpFPBrush != null)
                {
                    igpFPBrush = m_igpFPBrush;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
                else if (!GPResult.FAILED(m_gpFPXmlParser.GetFillBrush(m_xmlNode, out igpFPBrush, out m_xmlBrushNode)))
                    gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetBrush(...) :- " +gpEx.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the brush opacity mask.
        /// </summary>
        /// <param name="igpFPBrush">Input Value.</param>
        /// <returns></returns>
        public GPResult SetBrush(IGPFPBrush igpFPBrush)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // A null brush is ignored, so an earlier brush stays in place and the call still
                // returns S_OK.
                if (igpFPBrush != null)
                    m_igpFPBrush = igpFPBrush;

                gpResult.ErrorCode = GPResult.S_OK;

            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetBrush(...) :- " +gpEx.ToString();
            }

            return gpResult;
        }
        #endregion
    }
}
