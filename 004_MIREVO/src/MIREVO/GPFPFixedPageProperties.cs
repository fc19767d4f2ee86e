using System;
using System.Globalization;
using System.IO.Packaging;
using System.Xml;
using System.Windows;
using System.Windows.Media.Media3D;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Effects;
using System.Windows.Media.Animation;
using System.Windows.Media.TextFormatting;
using MIREVO;

namespace MIREVO
{
    /// <summary>
    /// Contains properties specific to FixedPage root.
    /// </summary>
    public class GPFPFixedPageProperties : GPFPProperties
    {
        #region "private variables"        
        /// <summary>
        /// Null when the page has no Width attribute; GetWidth then reports S_FALSE.
        /// </summary>
        private XmlNode m_xmlWidth = null;
        private XmlNode m_xmlHeight = null;
        /// <summary>
        /// NaN marks the cached width as unread; any real number counts as cached.
        /// </summary>
        double m_dWidth = double.NaN;
        double m_dHeight = double.NaN;
        private GPResourceDictionary m_gpResourceDictionary = null;
        #endregion
        #region " public properties "
        
        /// <summary>
        /// Gets or sets the GPResourceDictionary object.
        /// </summary>
        public GPResourceDictionary ResourceDictionary
        {
            get { return m_gpResourceDictionary; }
            set { m_gpResourceDictionary = value; }
        }        
        #endregion

        #region Methods

        /// <summary>
        /// Retrieves the GPFP FixedPage's height.
        /// </summary>
        /// <param name="readFromSource">When true the data is retrieved from the source.
        /// When false the cached data from the previous read is used.</param>
        /// <param name="HeightValue">Height of the FixedPage object.</param>
        /// <returns>Whether retrieving height is successful.</returns>
        public GPResult GetHeight(bool readFromSource, out double HeightValue)
        {
            GPResult gpResult = new GPResult();
            HeightValue = 0;
            try
            {
                // FixedPage might not have height attribute.
                if (null == this.m_xmlHeight)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    goto Label_End;
                }

                if ((false == readFromSource) &&
                    (double.IsNaN(this.m_dHeight) == false))
                {
                    HeightValue = this.m_dHeight;
                }
                else
                {
                    // read the data from the source
                    if (GPResult.FAILED(GPXamlParser.ReadElementHeight(this.m_xmlHeight, out HeightValue)))
                    {
                        goto Label_End;
                    }
                    this.m_dHeight = HeightValue;
                }
                gpResult.ErrorCode = GPResult.S_OK;

            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetHeight(...) :- " + Ex.ToString();
            }
        Label_End:
            return gpResult;
        }

        /// <summary>
        /// Sets the GPFP FixedPage's height.
        /// </summary>
        /// <param name="HeightValue">Height of the FixedPage object.</param>
        /// <returns>Whether Setting height is successful.</returns>
        public GPResult SetHeight(double HeightValue)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // The cache is set before the markup, so a failure below leaves cache and
                // attribute out of step.
                this.m_dHeight = HeightValue;
                if (null == this.m_xmlHeight)
                {
                    // attribute height does not exsist create 
                    this.m_xmlHeight = GPXmlNode.OwnerDocument.CreateAttribute("Height");
                    GPXmlNode.Attributes.Append(this.m_xmlHeight as XmlAttribute);
                }
                // Invariant culture keeps the decimal point fixed, e.g. 816.5 is written "816.5"
                // and never "816,5".
                this.m_xmlHeight.Value = HeightValue.ToString(CultureInfo.InvariantCulture);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetHeight(...) :- " + Ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Retrieves the GPFP FixedPage's width.
        /// </summary>
        /// <param name="readFromSource">When true the data is retrieved from the source.
        /// When false the cached data from the previous read is used.</param>
        /// <param name="WidthValue">Width of the FixedPage object.</param>
        /// <returns>Whether retrieving width is successful.</returns>
        public GPResult GetWidth(bool readFromSource, out double WidthValue)
        {
            GPResult gpResult = new GPResult();
            WidthValue = 0;
            try
            {
                // FixedPage might not have width attribute.
                if (null == this.m_xmlWidth)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    goto Label_End;
                }

                if ((false == readFromSource) &&
                    (false == double.IsNaN(this.m_dWidth)))
                {
                    WidthValue = this.m_dWidth;
                }
                else
                {
                    // read the data from the source
                    if (GPResult.FAILED(gpResult = GPXamlParser.ReadElementWidth(this.m_xmlWidth, out WidthValue)))
                    {
                        goto Label_End;
                    }

                    this.m_dWidth = WidthValue;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetWidth(...) :- " + Ex.ToString();
            }
        Label_End:
            return gpResult;
        }

        /// <summary>
        /// Sets the FixedPage width
        /// </summary>
        /// <param name="WidthValue">Width of the FixedPage object.</param>
        /// <returns>Whether setting width is successful.</returns>
        public GPResult SetWidth(double WidthValue)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // The cache is updated before the attribute, matching SetHeight.
                this.m_dWidth = WidthValue;
                if (null == this.m_xmlWidth)
                {
                    this.m_xmlWidth = GPXmlNode.OwnerDocument.CreateAttribute("Width");
                    GPXmlNode.Attributes.Append(this.m_xmlWidth as XmlAttribute);
                }
                // Invariant culture keeps the format readable by the parser regardless of the
                // current locale.
                this.m_xmlWidth.Value = WidthValue.ToString(CultureInfo.InvariantCulture);                
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetWidth(...) :- " + Ex.ToString();
            }

            return gpResult;
        }
        
        #endregion

        #region ctor
        
        /// <summary>
        /// Default constructor.
        /// </summary>
        public GPFPFixedPageProperties() : base() { }

        /// <summary>
        /// Constructor with the FixedPage node and its parser.
        /// </summary>
        public GPFPFixedPageProperties(XmlNode gpXmlNode, GPFPXamlParser gpFPXamlParser)
            : base(gpXmlNode, gpFPXamlParser) 
        {
            
        }

        #endregion

        #region overridden methods
        
        /// <summary>
        /// Inits the FixedPage element.
        /// </summary>
        /// <returns>Whether initing is successful.</returns>
        protected override GPResult Init()
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
            
            try
            {
                // Matching is on LocalName, so a prefixed Width or Height is also taken; if
                // repeated, the last one wins.
                int attCount = this.GPXmlNode.Attributes.Count;

                // loop through to find the Width or Height..
                for (int attIndex = 0; attIndex < attCount; attIndex++)
                {
                    switch (GPXmlNode.Attributes[attIndex].LocalName)
                    {
                        case "Width":
                            this.m_xmlWidth = GPXmlNode.Attributes[attIndex];
                            continue;
                        case "Height":
                            this.m_xmlHeight = GPXmlNode.Attributes[attIndex];
                            continue;
                        default:
                            continue;
                    }                
                }
                
                // now see if the current node itself is FixedPage.Resources
                if (GPXmlNode.HasChildNodes)
                {
                    // Unused below.
                    XmlElement currentnode = GPXmlNode as XmlElement;
                    int currentIndex = 0;
                    XmlNode currentChild = null;

                    // loop through FixedPage's child nodes to find FixedPage.ResourceNodes
                    if (!GPResult.FAILED(gpResult = GPXamlParser.GetNextElement(GPXmlNode.ChildNodes, ref currentIndex, out currentChild)))
                    {
                        // currentNode can be null, this means no cildren for this node.
                        if (null == currentChild)
                        {
                            // No element children is a success, not an error.
                            gpResult.ErrorCode = GPResult.S_OK;
                            goto Label_End;
                        }
                        // Found the node with the name FixedPage.Resources
                        if (("FixedPage.Resources" == currentChild.LocalName) && currentChild.HasChildNodes)
                        {
                            int intCount = 0;
                            XmlNode currentChildNode = null;

                            // now check to see if the node is ResourceDictionary.
                            
                            if (!GPResult.FAILED(gpResult = GPXamlParser.GetNextElement(currentChild.ChildNodes, ref intCount, out currentChildNode)))
                            {
                                // currentNode can be null, this means no cildren for this node.
                                 if (null == currentChildNode)
                                 {
                                     gpResult.ErrorCode = GPResult.S_OK;
                                     goto Label_End;
                                 }
                                
                                 // Found the node with the name ResourcesDictionary
                                 if ("ResourceDictionary" == currentChildNode.LocalName)
                                 {
                                    // this is the node we wanted...
                                    m_gpResourceDictionary = new GPResourceDictionary();
                                    
                                     XmlElement elem = null;
                                     elem = currentChildNode as XmlElement;
                                     // case there is a external ResourceDictionary
                                     if (1 == elem.Attributes.Count && "Source".Equals(elem.Attributes[0].LocalName))
                                     {
                                         string strFileName = (elem as XmlElement).Attributes[0].Value;
                                         // The parser may change the file name, and the new name
                                         // is written back to Source.
                                         if (GPResult.FAILED(gpResult = GPXamlParser.SetResourceDictionaryNode(this.GPXmlNode, ref strFileName)))
                                         {
                                             goto Label_End;
                                         }
                                         (elem as XmlElement).Attributes[0].Value = strFileName;
                                     }
                                     else
                                     {
                                        if (GPResult.FAILED(gpResult = GPXamlParser.SetResourceDictionaryNode(this.GPXmlNode, this.GPXamlParser,elem)))
                                        {
                                            goto Label_End;
                                        }
                                     }
                                     
                                     // Stored only after resolving succeeds.
                                     m_gpResourceDictionary.ResorceDictionaryNode = elem;
                                 }
                            }
                        }
                    }
                }
            // The label is inside the try, so jumps return gpResult as set by the last call,
            // including failures.
            Label_End:
                return gpResult;
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init(...) :- " + Ex.ToString();
            }
            return gpResult;        
        }
        #endregion
    }
}
