/*
 * Represents a markup element by its XML node alone: the element type comes from the node's local
 * name, and no properties are offered.
 */
using System.Xml;

namespace MIREVO
{
    public class GPFPElementDefault : GPFPElement
    {
        /// <summary>
        /// Arguments are passed to the base in a different order: node, parent, then parser.
        /// </summary>
        public GPFPElementDefault(XmlNode gpXmlNode, GPFPXamlParser gpFPXamlParser, GPFPElement gpFPParentElement) : base(gpXmlNode, gpFPParentElement, gpFPXamlParser) { }

        public override GPFPElementType GetElementType()
        {
            GPFPElementType gpFPElementType = GPFPElementType.None;

            // LocalName ignores any namespace prefix, and the match is case-sensitive; any other
            // name gives None.
            if (this.GPXmlNode.LocalName == "VisualBrush")
            {
                gpFPElementType = GPFPElementType.GPFPVisualBrush;
            }
            else if (this.GPXmlNode.LocalName == "ImageBrush")
            {
                gpFPElementType = GPFPElementType.GPFPImageBrush;
            }
            else if (this.GPXmlNode.LocalName == "SolidColorBrush")
            {
                gpFPElementType = GPFPElementType.GPFPSolidColorBrush;
            }

            return gpFPElementType;
        }

        public override GPResult GetProperties(out GPFPProperties gpFPProperties)
        {
            GPResult gpResult = new GPResult();
            // Always returns S_FALSE with null properties, so callers must check the result first.
            gpFPProperties = null;
            try
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetProperties(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public System.Xml.XmlNode XmlNode
        {
            get
            {
                return this.GPXmlNode;
            }
        } 
    }
}
