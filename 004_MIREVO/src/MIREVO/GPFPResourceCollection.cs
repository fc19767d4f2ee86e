/*
 * Binds the resource-collection element type to its properties type; both classes only forward
 * their XML node and parser to the base constructors.
 */
using System.Xml;

namespace MIREVO
{
    public class GPFPResourceCollection : GPFPElementCollection<GPFPResourceCollectionProperies>
    {
        /// <summary>
        /// The parent and parser arguments are passed to the base in the opposite order to this
        /// constructor's own.
        /// </summary>
        public GPFPResourceCollection(XmlNode gpXmlNode, GPFPXamlParser gpFPXamlParser, GPFPElement gpFPParentElement)
            : base(gpXmlNode, gpFPParentElement, gpFPXamlParser)
        {
        }
    }
    public class GPFPResourceCollectionProperies : GPFPProperties
    {
        public GPFPResourceCollectionProperies()
        {
        }
        public GPFPResourceCollectionProperies(XmlNode gpXmlNode, GPFPXamlParser gpFPXamlParser)
            : base(gpXmlNode, gpFPXamlParser)
        {
        }
    }
}
