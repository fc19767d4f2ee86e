using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;

namespace MIREVO
{
    /// <summary>
    ///		<para>
    ///		Clip that contains the clip information of a fixed page element.
    ///		</para>
    /// </summary>
    public class GPFPClip
    {
        #region Member variables
        /// <summary>
        /// Value of the Clip. will be null in case there is not clip.
        /// </summary>
        string m_strClip = null;

        /// <summary>
        /// Clipping is an XmlNode .
        /// </summary>
        XmlNode m_xmlNode = null;

        /// <summary>
        /// Render transform node of the clip.
        /// </summary>
        XmlNode m_xmlTransform = null;

        /// <summary>
        /// GPFPXmlParser.
        /// </summary>
        GPFPXamlParser m_gpFPXmlParser = null;

        /// <summary>
        /// Cached rectangle object.
        /// </summary>
        Nullable<Rect> m_rect = null;

        #endregion

        /// <summary>
        ///		<para>
        ///		Constructor of Clip.
        ///		</para>
        /// </summary>
        /// <param name="node">
        ///		<para>
        ///		node contains the data of the clip.
        ///		</para>
        /// </param>
        /// <param name="xmlTransform">
        ///		<para>
        ///		node contains the Transform sign of the clip.
        ///		</para>
        /// </param>
        /// <param name="gpFPXmlParser">
        ///		<para>
        ///		gpFPXmlParser a GPFPXamlParser object .
        ///		</para>
        /// </param>
        public GPFPClip(XmlNode node, XmlNode xmlTransform, GPFPXamlParser gpFPXmlParser)
        {
            // The node may be an attribute or a property element; only the attribute form works
            // with SetClip.
            m_xmlNode = node;
            m_xmlTransform = xmlTransform;
            m_gpFPXmlParser = gpFPXmlParser;
        }

        /// <summary>
        ///		<para>
        ///		Gets the clip bounds.
        ///		</para>
        /// </summary>
        /// <param name="readFromSource">
        ///		<para>
        ///		use false to read from cache.
        ///		</para>
        /// </param>
        /// <param name="clipRect">
        ///		<para>
        ///		output clipRect.
        ///		</para>
        /// </param>        
        /// <returns>
        ///		<para>
        ///		result that contains the error information if the method fails.
        ///		</para>
        /// </returns>
        public GPResult GetClipRect(bool readFromSource, out Rect clipRect)
        {
            GPResult gpResult = new GPResult();
            clipRect = Rect.Empty;
            GPFPPathGeometry compoundGeometry = null;
            try
            {
                // A cached rectangle is used only when the caller allows the cache and a value is
                // present; Nullable<Rect> keeps "not read yet" apart from Rect.Empty.
                if (!readFromSource && m_rect.HasValue)
                {
                    clipRect = m_rect.Value;
                }
                else
                {
                    if (GPResult.FAILED(m_gpFPXmlParser.GetPathgeometry(m_xmlNode, 0.0, out compoundGeometry)))
                    {
                        // This returns the default-built result, not the parser's error, and
                        // clipRect stays Rect.Empty.
                        return gpResult;
                    }

                    List<Rect> nonOverlappingRectangleList = new List<Rect>();

                    // Only the overall bounds are kept; the list of rectangles that do not overlap
                    // is thrown away.
                    if (GPResult.FAILED(m_gpFPXmlParser.GetNonOverlappedRectList(null, compoundGeometry,
                                null, out nonOverlappingRectangleList, out clipRect)))
                    {
                        return gpResult;
                    }

                    // Only a successful read fills the cache.
                    m_rect = clipRect;
                }

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("GetClipRect(...) :- " + ex.ToString());
            }

            return gpResult;
        }

        /// <summary>
        ///		<para>
        ///		Gets the clip data.
        ///		</para>
        /// </summary>
        /// <param name="readFromSource">
        ///		<para>
        ///		use false to read from cache.
        ///		</para>
        /// </param>
        /// <param name="strClip">
        ///		<para>
        ///		output clip data.
        ///		</para>
        /// </param>        
        /// <returns>
        ///		<para>
        ///		result that contains the error information if the method fails.
        ///		</para>
        /// </returns>
        public GPResult GetClipString(bool readFromSource, out string strClip)
        {
            GPResult gpResult = new GPResult();
            strClip = null;

            try
            {
                // A cached null string counts as not read yet, so the markup is read again.
                if (!readFromSource && null != m_strClip)
                {
                    strClip = m_strClip;
                }
                else
                {
                    if (GPResult.FAILED(gpResult = m_gpFPXmlParser.GetClip(m_xmlNode, out m_strClip)))
                    {
                        return gpResult;
                    }

                    strClip = m_strClip;
                }

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("GetClipString(...) :- " + ex.ToString());
            }

            return gpResult;
        }

        /// <summary>
        /// Sets the clip data.
        /// </summary>
        /// <param name="clipData">
        ///		<para>
        ///		The clip data.
        ///		</para>
        /// </param>
        /// <returns>
        ///		<para>
        ///		result that contains the error information if the method fails.
        ///		</para>
        /// </returns>
        public GPResult SetClip(string clipData)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // SetClip changes the string but not the cached rectangle, so GetClipRect(false)
                // can return bounds that no longer match; pass true to read them again.
                m_strClip = clipData;

                (m_xmlNode as XmlAttribute).Value = clipData;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("SetData(...) :- " + ex.ToString());
            }
          
            return gpResult;
        }

        /// <summary>
        ///		<para>
        ///		Sets the clip rectangle.
        ///		</para>
        /// </summary>
        /// <param name="clipRect">
        ///		<para>
        ///		The clip rectangle.
        ///		</para>
        /// </param>
        /// <returns>
        ///		<para>
        ///		result that contains the error information if the method fails.
        ///		</para>
        /// </returns>
        public GPResult SetClipRect(Rect clipRect)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // SetClipRect only sets the cache and never writes the rectangle into the markup.
                m_rect = clipRect;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ("SetClipRect(...) :- " + ex.ToString());
            }
          
            return gpResult;
        }
    }
}
