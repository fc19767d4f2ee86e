using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Media.Media3D;
using System.Windows.Media.TextFormatting;
using System.Xml;
using System.Xml.Xsl;
using MIREVO;
using System.Windows.Annotations;

namespace MIREVO
{
    /// <summary>
    /// Base class for all GPFP properties.
    /// This class involves fill and stroke properties.
    /// </summary>
    public class GPFPFill : GPFPProperties
    {
        #region Members
        /// <summary>
        /// Remembers where the current brush lives in the markup, as an attribute or an element, so
        /// SetBrush can remove it.
        /// </summary>
        private XmlNode m_xmlBrushNode = null;
        private IGPFPBrush m_igpFPBrush = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Parameterized constructor.  Initializes a new instance of the GPFPFill class.
        /// </summary>
        public GPFPFill(XmlNode node, GPFPXamlParser gpFPXmlParser)
            : base(node, gpFPXmlParser)
        {
        }

        /// <summary>
        /// Default constructor.
        /// </summary>
        public GPFPFill()
        {
            
        }
        #endregion

        #region Methods
        /// <summary>
        /// Retrieves the brush associated with the fill properties.
        /// </summary>
        /// <param name="readFromSource">When true the data is retrieved from the source.
        /// When false the cached data from the previous read is used.</param>
        /// <param name="igpFPBrush">Gets the GPFPBrush created based on fill properties.</param>
        /// <returns>Whether retrieving fill brush is successful.</returns>
        public GPResult GetBrush(bool readFromSource, out IGPFPBrush igpFPBrush)
        {
            GPResult gpResult = new GPResult();
            igpFPBrush = null;

            try
            {
                if ((false == readFromSource) &&
                    (null != m_igpFPBrush))
                {
                    // Cached brush is returned without touching m_xmlBrushNode, which keeps
                    // whatever the last read or set stored.
                    igpFPBrush = m_igpFPBrush;
                }
                else
                {
                    // read the data from the source
                    if (GPResult.FAILED(GPXamlParser.GetFillBrush(GPXmlNode, out igpFPBrush, out m_xmlBrushNode)))
                    {
                        goto Label_End;
                    }

                    // Only stored after a successful read, so a failed read keeps the previous
                    // cache.
                    m_igpFPBrush = igpFPBrush;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetBrush(...) :- " + Ex.ToString();
            }
        Label_End:
            return gpResult;
        }
        /// <summary>
        /// Gets the visual inside the brush.
        /// </summary>
        /// <param name="visualelement">Visual inside the brush.</param>
        /// <returns>Whether getting the visual is successful.</returns>
        public GPResult GetVisual(out GPFPVisualBrushVisualElement visualelement)
        {
            GPResult gpResult = new GPResult();
            visualelement = null;

            try
            {
                // Depends on m_xmlBrushNode set by GetBrush, SetBrush or a GetNew call; before
                // that it passes null.
                gpResult = GPXamlParser.GetBrushElement(m_xmlBrushNode, out visualelement);
              }
              catch (System.Exception Ex)
              {
                  gpResult.ErrorCode = GPResult.E_EXCEPTION;
                  gpResult.ErrorMessage = "GetVisual(...) :- " + Ex.ToString();
              }
             return gpResult;
        }

        /// <summary>
        /// Sets the Brush. Set the brush visible on the page concerned.
        /// </summary>
        /// <param name="igpFPBrush">Brush to be applied.</param>
        /// <returns>Whether setting fill brush is successful.</returns>
        public GPResult SetBrush(IGPFPBrush igpFPBrush)
        {
            GPResult gpResult = new GPResult();
            XmlNode tempBrushNode = null;
            
            try
            {
                if (igpFPBrush == null)
                {
                    gpResult.ErrorMessage = "The brush object is empty.";
                    gpResult.ErrorCode = GPResult.E_FAIL;
                    goto Done;
                }
                else
                {
                    // Remove Existing Brush
                    if (this.m_xmlBrushNode is XmlAttribute)
                    {
                        // Removal happens before the new node is created, so a failure below
                        // leaves the element without its old attribute brush.
                        this.GPXmlNode.Attributes.Remove(this.m_xmlBrushNode as XmlAttribute);
                    }
                    else if (this.m_xmlBrushNode != null && this.m_xmlBrushNode.ParentNode != null)
                    {
                        this.m_xmlBrushNode.ParentNode.RemoveChild(this.m_xmlBrushNode);
                    }
                    
                    // The new node is attached to GPXmlNode once it has been created.
                    if (GPResult.FAILED(gpResult = GPXamlParser.CreateXmlNodeForBrush(igpFPBrush, out tempBrushNode)))
                    {
                        goto Done;
                    }

                    // The node is made in a document of its own, so it is imported first.
                    if (tempBrushNode != null)
                    {
                        tempBrushNode = this.GPXmlNode.AppendChild(this.GPXmlNode.OwnerDocument.ImportNode(tempBrushNode, true));
                    }

                    this.m_xmlBrushNode = tempBrushNode;
                    this.m_igpFPBrush = igpFPBrush;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetBrush(...) :- " + Ex.ToString();
            }

        Done:
            return gpResult;
        }
        
        #region GetNewBrush
        /// <summary>
        /// Gets the SolidColorBrush. 
        /// </summary>
        /// <param name="NewSolidBrush">return GPFPSolidColorBrush.</param>
        /// <returns>Whether getting fill brush is successful.</returns>
        public GPResult GetNewSolidColorBrush(out GPFPSolidColorBrush NewSolidBrush)
        {
            GPResult gpResult = new GPResult();
            NewSolidBrush = null;
             
            try
            {
                // A new brush element is added only when the node is an element with no children,
                // so an existing brush is never overwritten.
                if (!(this.GPXmlNode is XmlAttribute) && this.GPXmlNode.ChildNodes.Count == 0)
                {
                    m_xmlBrushNode = GPXmlNode.OwnerDocument.CreateNode(XmlNodeType.Element, "SolidColorBrush", "http://schemas.microsoft.com/xps/2005/06");
                    GPXmlNode.AppendChild(m_xmlBrushNode);
                    NewSolidBrush = new GPFPSolidColorBrush(m_xmlBrushNode, GPXamlParser);
                    // The new brush must be initialised before use; its result becomes this
                    // method's result.
                    gpResult = GPFPProperties.InvokeInit(NewSolidBrush);
                }
                else
                {
                    // S_FALSE means a brush already exists and nothing was created; NewSolidBrush
                    // stays null.
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = Ex.ToString();
            }

            return gpResult;
        } 
         
        /// <summary>
        /// Gets the LinearGradientBrush. 
        /// </summary>
        /// <param name="NewLinearGradientBrush">Returns the LinearGradientBrush.</param>
        /// <returns>Whether getting linear brush is successful.</returns>
        public GPResult GetNewLinGradientBrush(out GPFPLinearGradientBrush NewLinearGradientBrush)
        {
            GPResult gpResult = new GPResult();
            NewLinearGradientBrush = null;

            try
            {
                // Creates the brush node only when there is neither a Fill attribute nor child
                // content.
                if ((GPXmlNode.Attributes["Fill"] == null) && (GPXmlNode.ChildNodes.Count == 0))
                {
                    // The node is created but not appended and no brush object is returned, so the
                    // out value stays null.
                    m_xmlBrushNode = GPXmlNode.OwnerDocument.CreateNode(XmlNodeType.Element, "LinearGradientBrush", "http://schemas.microsoft.com/xps/2005/06");
                }
                else
                {
                    // S_FALSE reports an existing fill, with no change made.
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = Ex.ToString();
            }
            return gpResult;
        }
        /// <summary>
        /// Gets the  RadialGradientBrush. 
        /// </summary>
        /// <param name="NewRadialGradientBrush">Returns the RadialGradientBrush.</param>
        /// <returns>Whether getting radial brush is successful.</returns>
        public GPResult GetNewRadialGradientBrush(out GPFPRadialGradientBrush NewRadialGradientBrush)
        {
            GPResult gpResult = new GPResult();
            NewRadialGradientBrush = null;
            try
            {
                if ((GPXmlNode.Attributes["Fill"] == null)&&(GPXmlNode.ChildNodes.Count == 0))
                {
                    // Same rule as the linear gradient: created only for an empty node without
                    // Fill.
                    m_xmlBrushNode = GPXmlNode.OwnerDocument.CreateNode(XmlNodeType.Element, "RadialGradientBrush", "http://schemas.microsoft.com/xps/2005/06");
                }
                else
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = Ex.ToString();
            }
            return gpResult;
        }
        /// <summary>
        /// Gets the ImageBrush. 
        /// </summary>
        /// <param name="NewImageBrush">Returns the ImageBrush.</param>
        /// <returns>Whether getting image brush is successful.</returns>
        public GPResult GetNewImageBrush(out GPFPImageBrush NewImageBrush)
        {
            GPResult gpResult = new GPResult();
            NewImageBrush = null;
            try
            {
                if ((GPXmlNode.Attributes["Fill"] == null) && (GPXmlNode.ChildNodes.Count == 0 ))
                {
                    // Same rule as the other gradient brushes: created only for an empty node
                    // without Fill.
                    m_xmlBrushNode = GPXmlNode.OwnerDocument.CreateNode(XmlNodeType.Element, "ImageBrush", "http://schemas.microsoft.com/xps/2005/06");
                }
                else
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = Ex.ToString();
            }


            return gpResult;
        }
        /// <summary>
        /// Gets the VisualBrush.
        /// </summary>
        /// <param name="NewVisualBrush">Returns the VisualBrush.</param>
        /// <returns>Whether getting visual brush is successful.</returns>
        public GPResult GetNewVisualBrush(out GPFPVisualBrushProperties NewVisualBrush)
        {
            GPResult gpResult = new GPResult();
            NewVisualBrush = null;
            try
            {
                if ((GPXmlNode.Attributes["Fill"] == null) && (GPXmlNode.ChildNodes.Count == 0))
                {
                    // Same rule as the other brushes: created only for an empty node without Fill.
                    m_xmlBrushNode = GPXmlNode.OwnerDocument.CreateNode(XmlNodeType.Element, "VisualBrush", "http://schemas.microsoft.com/xps/2005/06");
                }
                else
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = Ex.ToString();
            }

            return gpResult;
        }
        #endregion
        #endregion
        
    }
}
