#region

using System;
using System.Xml;
using System.Windows.Xps.Packaging;
using System.Windows.Threading;

#endregion

namespace MIREVO
{
    public class GPFPFixedPage : GPFPElementCollection<GPFPFixedPageProperties>, IDisposable
    {
        private double m_fixedPageHeight;
        private double m_fixedPageWidth;

        public GPFPFixedPage(XmlNode gpXmlNode, GPFPXamlParser gpFPXamlParser)
            : base(gpXmlNode, null, gpFPXamlParser)
        {
            // validating the xml node.
            GPResult result = new GPResult();
            // A non-element node, such as a declaration or comment, is replaced by the first
            // element found among the owning document's top-level children, scanning from index 0.
            if (gpXmlNode.NodeType != XmlNodeType.Element)
            {
                int j = 0;
                if (GPResult.FAILED(result = gpFPXamlParser.GetNextElement(gpXmlNode.OwnerDocument.ChildNodes, ref j,
                                                              out gpXmlNode)))
                {
                    result.ErrorCode = GPResult.E_FAIL;
                    result.ErrorMessage = "Fixed page node is null";
                    throw (new Exception(result.ErrorMessage));
                }
            }

            // Reassigned because the base constructor received the node before any replacement, so
            // reads and writes must target the element.
            GPXmlNode = gpXmlNode;

            if (gpXmlNode.Attributes != null)
            {
                if (gpXmlNode.Attributes["Height"] != null)
                {
                    // A missing Height or Width attribute leaves that dimension at 0.
                    gpFPXamlParser.ReadElementHeight(gpXmlNode.Attributes["Height"], out m_fixedPageHeight);
                }

                if (gpXmlNode.Attributes["Width"] != null)
                {
                    gpFPXamlParser.ReadElementWidth(gpXmlNode.Attributes["Width"], out m_fixedPageWidth);
                }
            }

            // Init. it will read properties.
            if (GPResult.FAILED(result = Init()))
            {
                throw (new Exception(result.ErrorMessage));
            }
        }

        protected override GPResult Init()
        {
            GPResult result = new GPResult();

            try
            {
                // Finding properties list

                GPFPProperties GPFPProperties;
                // GetProperties loads the page's properties; the returned object is not kept here,
                // and its failure result is passed back unchanged.
                if (!GPResult.FAILED(result = GetProperties(out GPFPProperties)))
                {
                    result.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                // Exceptions become an E_EXCEPTION result so the constructor can throw with this
                // message.
                result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "Init() :- " + e.ToString();
            }
            return result;
        }

        // Properties
        public double FixedPageHeight
        {
            get
            {
                return m_fixedPageHeight;
            }

            set
            {
                // The cached value and the markup attribute are both updated so the getter matches
                // the document.
                m_fixedPageHeight = value;
                GPXamlParser.SetElementHeight(GPXmlNode, value);
            }
        }

        public double FixedPageWidth
        {
            get
            {
                return m_fixedPageWidth;
            }

            set
            {
                m_fixedPageWidth = value;
                GPXamlParser.SetElementWidth(GPXmlNode, value);
            }
        }

        // Dispose(bool disposing) executes in two distinct scenarios.
        // If disposing equals true, the method has been called directly
        // or indirectly by a user's code. Managed and unmanaged resources
        // can be disposed.
        // If disposing equals false, the method has been called by the
        // runtime from inside the finalizer and you should not reference
        // other objects. Only unmanaged resources can be disposed.
        protected virtual void Dispose(bool disposing)
        {
        }

        // Dispose() calls Dispose(true)
        public void Dispose()
        {
            Dispose(true);
            // Use SupressFinalize in case a subclass
            // of this type implements a finalizer.
            GC.SuppressFinalize(this);
        }

    }
}
