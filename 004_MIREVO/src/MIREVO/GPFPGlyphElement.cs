using System;
using System.Xml;
using System.Windows;
using System.Windows.Controls;
using System.Xml.XPath;

namespace MIREVO
{
    /// <summary>
    /// GPFPGlyphElement class represents a Glyphs element in the XPS document.
    /// </summary>
    public class GPFPGlyphElement : GPFPElementCommon<GPFPGlyphsProperties>
    {
        #region Ctors
        /// <summary>
        /// Initializes a new instance of the GPFPGlyphElement class for the given node.
        /// </summary>
        public GPFPGlyphElement(XmlNode gpXmlNode, GPFPXamlParser gpFPXamlParser,
            GPFPElement gpFPParentElement)
            : base(gpXmlNode, gpFPParentElement, gpFPXamlParser)
        {
        }

        #endregion

        #region Methods
        /// <summary>
        /// Gets the duplicate Glyph element.
        /// </summary>
        /// <param name="strUnicodeString">Unicode string of source Glyph.</param>
        /// <param name="strIndices">Indices of source Glyph.</param>
        /// <param name="strOriginX">Origin X coordinate for Duplicate Glyph.</param>
        /// <param name="strOriginY">Origin Y coordinate for Duplicate Glyph.</param>
        /// <param name="strName">Name of the Duplicate Glyph Title.</param>
        /// <param name="newGlyph">Duplicate Glyph GPFPGlyphElement instance.</param>
        /// <returns>Whether getting new glyph object is successful.</returns>
        public GPResult GetDuplicateGlyph(string strUnicodeString, string strIndices, string strOriginX, 
            String strOriginY, string strName, out GPFPGlyphElement newGlyph)
        {
            GPResult gpResult = new GPResult();
            newGlyph = null;

            try
            {
                // A deep copy, so child elements come along; the clone has no parent and is not
                // inserted into the document here.
                XmlNode newNode = this.GPXmlNode.CloneNode(true);
                // UnicodeString, Indices and Name are replaced only if the source glyph already
                // has them; missing ones are not added.
                if (null != newNode.Attributes["UnicodeString"])
                {
                    newNode.Attributes["UnicodeString"].Value = strUnicodeString;
                }
                if (null != newNode.Attributes["Indices"])
                {
                    newNode.Attributes["Indices"].Value = strIndices;
                }
                if (null != newNode.Attributes["Name"])
                {
                    newNode.Attributes["Name"].Value = strName;
                }
                // OriginX and OriginY are assumed present; if either is missing the null access is
                // caught and E_EXCEPTION returned with newGlyph null.
                newNode.Attributes["OriginX"].Value = strOriginX;
                newNode.Attributes["OriginY"].Value = strOriginY;
                // The duplicate gets the same parent element object, though its node is not yet in
                // the tree.
                newGlyph = new GPFPGlyphElement(newNode, this.GPXamlParser, this.GetParent());
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetDuplicateGlyph() :- " + Ex.ToString();
            }
            return gpResult;
        }
        #endregion 

        #region Overridden methods
        /// <summary>
        /// Inits the element properties.
        /// </summary>
        /// <returns>Whether initing is successful.</returns>
        protected override GPResult Init()
        {
            GPResult gpResult = new GPResult();
            try
            {
                GPFPProperties elementProperties;
                // Loading the properties is the whole initialisation; their result is returned as
                // is on failure.
                if (!GPResult.FAILED(gpResult = GetProperties(out elementProperties)))
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init() :- " + Ex.ToString();
            }
            return gpResult;
        }
        
        #endregion
    }
}
