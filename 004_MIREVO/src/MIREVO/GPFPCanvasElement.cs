using System;
using System.Xml;

namespace MIREVO
{
    /// <summary>
    ///		<para>
    ///		Canvas element of fixed page.
    ///		</para>
    /// </summary>
    public class GPFPCanvasElement : GPFPElementCollection<GPFPCanvasProperties>
    {
        /// <summary>
        /// Width of the canvas.
        /// </summary>
        double m_dCanvasWidth = double.NaN;

        /// <summary>
        /// Height of the canvas.
        /// </summary>
        double m_dCanvasHeight = double.NaN;

        /// <summary>
        /// Initializes a new instance of the <see cref="MIREVO.GPFPCanvasElement"/> class.
        /// </summary>
        /// <param name="gpXmlNode">
        /// Element xml node information.
        /// </param>
        /// <param name="gpFPXamlParser">
        /// GPFPXamlParser Element xml node information.
        /// </param>
        /// <param name="gpFPParentElement">
        /// GPFPParentElement Element xml node information.
        /// </param>
        public GPFPCanvasElement(XmlNode gpXmlNode, GPFPXamlParser gpFPXamlParser, GPFPElement gpFPParentElement)
            :
            base(gpXmlNode, gpFPParentElement, gpFPXamlParser)
        {
            // Missing Height or Width attributes leave the value as NaN, meaning it was never set.
            if (null != gpXmlNode.Attributes["Height"])
            {
                gpFPXamlParser.ReadElementHeight(gpXmlNode.Attributes["Height"],
                    out m_dCanvasHeight);
            }
            if (null != gpXmlNode.Attributes["Width"])
            {
                gpFPXamlParser.ReadElementWidth(gpXmlNode.Attributes["Width"],
                    out m_dCanvasWidth);
            }
        }

        /// <summary>
        /// Initializes this instance.
        /// </summary>
        /// <returns>
        /// Returns GPResult object.
        /// </returns>
        protected override GPResult Init()
        {
            GPResult gpResult = new GPResult();
            try
            {
                GPFPProperties gpFPProperties;

                // Getting the properties runs the typed properties' Init, which reads the canvas
                // attributes and property elements.
                if (!GPResult.FAILED(gpResult = GetProperties(out gpFPProperties)))
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("Init() :- " + ex.ToString());
            }

            return gpResult;
        }

        #region Properties

        /// <summary>
        ///		<para>
        ///		Gets or Sets width of Canvas.
        ///		</para>
        /// </summary>
        public double CanvasWidth
        {
            get
            {
                return m_dCanvasWidth;
            }
            set
            {
                m_dCanvasWidth = value;

                // The setter writes through to the markup at once, so the cached value and the XML
                // stay the same.
                GPXamlParser.SetElementWidth(GPXmlNode, value);
            }
        }

        /// <summary>
        ///		<para>
        ///		Gets or sets height of Canvas.
        ///		</para>
        /// </summary>
        public double CanvasHeight
        {
            get
            {
                return m_dCanvasHeight;
            }
            set
            {
                m_dCanvasHeight = value;

                // The height setter writes through to the markup in the same way as the width.
                GPXamlParser.SetElementHeight(GPXmlNode, value);
            }
        }

        #endregion
    }
}
