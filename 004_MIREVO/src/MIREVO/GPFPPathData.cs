using System;
using System.Xml;
using System.Windows;
using System.Text;
using System.Windows.Media;
using System.Windows.Markup;
using System.Collections.Generic;
using System.IO.Packaging;

namespace MIREVO
{
    /// <summary>
    /// The GPFPPathData class contains path data for the associated path.
    /// </summary>
    public class GPFPPathData
    {
        #region Members
        /// <summary>
        /// Shared cache for GetData, GetPathRect and the rect-list getters; once set, the rect
        /// getters reuse it even when asked to read from source.
        /// </summary>
        private GPFPPathGeometry m_geometry = null;
        private string m_strData = null;

        /// <summary>
        /// Rect.Empty marks "not yet computed"; GetPathRect treats any other value as a valid
        /// cache.
        /// </summary>
        private Rect m_rect = Rect.Empty; 
        /// <summary>
        /// Filled by GetAllPathRects; GetNonOverlappedPathRects keeps its own list in
        /// m_lstNonOverlappedRect.
        /// </summary>
        private List<Rect> m_lstRect = null;
        private List<Rect> m_lstNonOverlappedRect = null;

        /// <summary>
        /// Expected to be the path data attribute; the string setters cast it to XmlAttribute and
        /// throw if it is not one.
        /// </summary>
        private XmlNode m_xmlNode = null;
        
        private GPFPXamlParser m_gpFPXmlParser = null;
        private XmlNode m_xmlTransform = null;
        private XmlNode m_xmlClipNode = null;
        private XmlNode m_xmlStrokeThicknessNode = null;
        private XmlNode m_xmlStroke = null;
        #endregion

        #region Constructor
        /// <summary>
        /// Initializes a new instance of the GPFPPathData class.
        /// </summary>
        /// <param name="node">The XmlNode containing path data.</param>
        /// <param name="ClipNode">The XmlNode containing clip data.</param>
        /// <param name="StrokeThickness">The XmlNode containing stroke thickness data.</param>
        /// <param name="xmlTransform">The XmlNode containing transform data.</param>
        /// <param name="xmlStroke">The XmlNode containing stroke data.</param>
        /// <param name="gpFPXmlParser">The GPFPXamlParser instance that created this instance.</param>
        public GPFPPathData(XmlNode node, XmlNode ClipNode, XmlNode StrokeThickness, XmlNode xmlTransform, XmlNode xmlStroke, GPFPXamlParser gpFPXmlParser)
        {
            m_xmlNode = node;
            m_gpFPXmlParser = gpFPXmlParser;
            m_xmlTransform = xmlTransform;
            m_xmlClipNode = ClipNode;
            m_xmlStrokeThicknessNode = StrokeThickness;
            m_xmlStroke = xmlStroke;
        }
        #endregion

        #region Methods
        /// <summary>
        /// Retrieves the data in the path.
        /// </summary>
        /// <param name="readFromSource">When true the data is retrieved from the source.
        /// When false the cached data from the previous read is used.</param>
        /// <param name="pathData">Path data, including transform data, if any.</param>
        /// <returns>Whether retrieving path data is successful.</returns>
        public GPResult GetData(bool readFromSource, out GPFPPathGeometry pathData)
        {
            GPResult gpResult = new GPResult();
            pathData = new GPFPPathGeometry();
            try
            {
                // A cached geometry is used only when the caller allows it and a previous read or
                // SetData stored one.
                if ((false == readFromSource) &&
                    (null != m_geometry))
                {
                    pathData = m_geometry;
                }
                else
                {
                    // Reads with no extra size, so the cached geometry differs from one built by
                    // GetPathRect with a nonzero dPathExtraSize.
                    if (GPResult.FAILED(m_gpFPXmlParser.GetPathgeometry(m_xmlNode, 0, out m_geometry)))
                    {
                        // The jump skips setting S_OK and leaves pathData as the fresh empty
                        // geometry from above.
                        goto Label_End;
                    }

                    pathData = m_geometry;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetData(...) :- " + Ex.ToString();
            }
        Label_End:
            return gpResult;
        }

        /// <summary>
        /// Retrieves the data in the path.
        /// </summary>
        /// <param name="readFromSource">When true the data is retrieved from the source.
        /// When false the cached data from the previous read is used.</param>
        /// <param name="pathData">String containing the path data in compact form.</param>
        /// <returns>Whether retrieving path data is successful.</returns>
        public GPResult GetDataString(bool readFromSource, out string pathData)
        {
            GPResult gpResult = new GPResult();
            pathData = null;
            try
            {
                if ((false == readFromSource) &&
                    (null != m_strData))
                {
                    pathData = m_strData;
                }
                else
                {
                    // The parser's result is kept so its error details reach the caller on
                    // failure.
                    gpResult = m_gpFPXmlParser.GetData(m_xmlNode,out m_strData);
                    if (GPResult.FAILED(gpResult))
                    {
                        goto Label_End;
                    }

                    pathData = m_strData;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetData(...) :- " + Ex.ToString();
            }
        Label_End:
            return gpResult;
        }

        /// <summary>
        /// Set the data in the path.
        /// </summary>
        /// <param name="pathData">Path data, including transform data, if any.</param>
        /// <returns>Whether setting path data is successful.</returns>
        public GPResult SetData(GPFPPathGeometry pathData)
        {
            GPResult gpResult = new GPResult();
            
            try
            {
                // Only the cache changes; the markup is untouched, so a later read from source
                // drops this geometry.
                this.m_geometry = pathData;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetData(...) :- " + Ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Sets the data in the path.
        /// </summary>
        /// <param name="pathData">String containing the path data in compact form.</param>
        /// <returns>Whether setting path data is successful.</returns>
        public GPResult SetData(string pathData)
        {
            GPResult gpResult = new GPResult();
            
            try
            {
                // Cache and attribute are updated together so cached and source reads agree;
                // the geometry and rect caches are cleared so they are rebuilt from the new data.
                this.m_strData = pathData;
                (this.m_xmlNode as XmlAttribute).Value = pathData;
                this.m_geometry = null;
                this.m_rect = Rect.Empty;
                this.m_lstRect = null;
                this.m_lstNonOverlappedRect = null;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetData(...) :- " + Ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Retrieves the smallest enclosing rectangle for this path, including
        /// any additional geometry expansions such as dPathExtraSize offset and
        /// stroke and outline offsets.
        /// </summary>
        /// <param name="readFromSource">When true the data is retrieved from the source.
        /// When false the cached data from the previous read is used.</param>
        /// <param name="dPathExtraSize">An additional offset amount to compute the bounding rectangle.
        /// This offset amount is needed when the thickness and dash spacing is zero.</param>
        /// <param name="pathRect">Enclosing rectangle.</param>
        /// <returns>Whether retrieving enclosing rectangle is successful.</returns>
        public GPResult GetPathRect(bool readFromSource, double dPathExtraSize, out Rect pathRect)
        {
            GPResult gpResult = new GPResult();
            pathRect = Rect.Empty;
            try
            {
                // Any nonempty cached rect is returned, regardless of the dPathExtraSize it was
                // computed with.
                if ((false == readFromSource) &&
                    (Rect.Empty != m_rect))
                {
                    pathRect = m_rect;
                }
                else
                {
                    // The geometry is rebuilt with dPathExtraSize when reading from source or when
                    // none is cached.
                    if ((readFromSource || (null == m_geometry)) &&
                        GPResult.FAILED(m_gpFPXmlParser.GetPathgeometry(m_xmlNode, dPathExtraSize, out m_geometry)))
                    {
                        goto Label_End;
                    }
                    
                    // Stroke thickness and stroke nodes are passed so the bounds take the stroke
                    // width into account.
                    if (GPResult.FAILED(m_gpFPXmlParser.GetBoundingRect(m_xmlStrokeThicknessNode,
                        m_geometry, m_xmlStroke, out m_rect)))
                    {
                        goto Label_End;
                    }
                    
                    pathRect = m_rect;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetPathRect(...) :- " + Ex.ToString();
            }
        Label_End:
            return gpResult;
        }

        /// <summary>
        /// Retrieves the all rectangle for this path, including
        /// any additional geometry expansions such as
        /// stroke and outline offsets for each line crossing this path.
        /// </summary>
        /// <param name="readFromSource">When true the data is retrieved from the source.
        /// When false the cached data from the previous read is used.</param>
        /// <param name="pathRectArray">Array containings rectangles that form this path.</param>
        /// <returns>Whether retrieving enclosing rectangle is successful.</returns>
        public GPResult GetAllPathRects(bool readFromSource, out List<Rect> pathRectArray)
        {
            GPResult gpResult = new GPResult();
            pathRectArray = null;
            try
            {
                if ((false == readFromSource) &&
                    (null != m_lstRect))
                {
                    pathRectArray = m_lstRect;
                }
                else
                {
                    // The geometry is rebuilt when readFromSource is true or none is cached; the
                    // rect list is then recomputed.
                    if ((readFromSource || (null == m_geometry)) &&
                        GPResult.FAILED(m_gpFPXmlParser.GetPathgeometry(m_xmlNode, 0 , out m_geometry)))
                    {
                        goto Label_End;
                    }

                    // Also overwrites m_rect, so a following cached GetPathRect returns the rect
                    // from this call.
                    if ( GPResult.FAILED(m_gpFPXmlParser.GetAllRectList(m_xmlStrokeThicknessNode,m_geometry, m_xmlStroke, out m_lstRect, out m_rect)))
                    {
                        goto Label_End;
                    }

                    pathRectArray = m_lstRect;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetPathRect(...) :- " + Ex.ToString();
            }
        Label_End:
            return gpResult;
        }

        /// <summary>
        /// Retrieves the all non overlapped rectangle for this path, including
        /// any additional geometry expansions such as d_ExtraWidth offset and
        /// stroke and outline offsets for each line crossing this path.
        /// </summary>
        /// <param name="readFromSource">When true the data is retrieved from the source.
        /// When false the cached data from the previous read is used.</param>
        /// <param name="d_ExtraWidth">Width of the geometry to be extracted.</param>
        /// <param name="pathRectArray">Array containings rectangles that form this path.</param>
        /// <returns>Whether retrieving enclosing rectangle is successful.</returns>
        public GPResult GetNonOverlappedPathRects(bool readFromSource, double d_ExtraWidth,out List<Rect> pathRectArray)
        {
            GPResult gpResult = new GPResult();
            pathRectArray = null;
            try
            {
                if ((false == readFromSource) &&
                    (null != m_lstNonOverlappedRect))
                {
                    pathRectArray = m_lstNonOverlappedRect;
                }
                else
                {
                    // d_ExtraWidth is used only if no geometry is cached yet.
                    if ((null == m_geometry) &&
                        GPResult.FAILED(m_gpFPXmlParser.GetPathgeometry(m_xmlNode, d_ExtraWidth, out m_geometry)))
                    {
                        goto Label_End;
                    }

                    // Overwrites the same rect cache as GetAllPathRects.
                    if (GPResult.FAILED(m_gpFPXmlParser.GetNonOverlappedRectList(m_xmlStrokeThicknessNode, m_geometry, m_xmlStroke, out m_lstNonOverlappedRect, out m_rect)))
                    {
                        goto Label_End;
                    }

                    pathRectArray = m_lstNonOverlappedRect;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetPathRect(...) :- " + Ex.ToString();
            }
        Label_End:
            return gpResult;
        }

        /// <summary>
        /// Set the smallest enclosing rectangle for this path, including
        /// any additional geometry expansions such as outline offsets.
        /// </summary>
        /// <param name="pathRect">Enclosing rectangle.</param>
        /// <returns>Whether setting enclosing rectangle is successful.</returns>
        public GPResult SetPathRect(Rect pathRect)
        {
            GPResult gpResult = new GPResult();
            StringBuilder strData = new StringBuilder();
            try
            {
                // The cache is updated before the conversion, so it changes even if the markup
                // write below fails.
                this.m_rect = pathRect;
                // The result of the conversion is kept in gpResult, so a failure returns the
                // parser's error unchanged.
                if (GPResult.SUCCEEDED(gpResult = m_gpFPXmlParser.GetDataFromRect(pathRect, out strData)))
                {
                    (this.m_xmlNode as XmlAttribute).Value = strData.ToString();
                    this.m_strData = strData.ToString();
                    this.m_geometry = null;
                    this.m_lstRect = null;
                    this.m_lstNonOverlappedRect = null;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (System.Exception Ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetPathRect(...) :- " + Ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Locates the element that owns the path data of the fixed page path.
        /// </summary>
        /// <param name="PathGeometryObject">PathGeometry for this path.</param>
        /// <returns>Whether locating the owning element is successful.</returns>
        public GPResult SetPathGeometry(GPFPPathGeometry PathGeometryObject)
        {
            GPResult gpResult = new GPResult();
            try
            {
                XmlElement node;
                // Works for both attribute form and element form of the path data; the owning
                // element is found but not used further.
                if (this.m_xmlNode is XmlAttribute)
                {
                    node = (this.m_xmlNode as XmlAttribute).OwnerElement;
                }
                else
                {
                    node = (this.m_xmlNode as XmlNode).ParentNode as XmlElement;
                }
            }catch(System.Exception Ex){
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = Ex.ToString();
            }
            return gpResult;
        }
         #endregion
    }
}
