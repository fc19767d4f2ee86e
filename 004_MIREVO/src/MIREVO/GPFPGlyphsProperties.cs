/*
 * Holds the properties of one Glyphs XAML element and works out where its text sits on the page.
 * Init scans the element's attributes and its property child elements, keeps a reference to each
 * relevant XmlNode, and rewrites relative font and image paths in place. The scalar getters parse
 * their node through GPXamlParser on first use and cache the value. The matching setters update
 * both the cache and the XML attribute, creating the attribute when it is missing. The
 * GetTransformed methods measure the glyph box with GetRect, trim it by the glyph's clip and apply
 * its render transform, then walk up through the enclosing Canvas elements and apply each one's
 * clip and transform in turn.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using System.Windows;
using System.Windows.Media;
using System.Globalization;

namespace MIREVO
{
    /// <summary>
    /// A null XmlNode field and a null cache field mean different things. The node is null when the
    /// element never carried the property, and the getters then return S_FALSE with a default
    /// output. A cache is null only until the first successful read or the first Set call.
    /// </summary>
    public class GPFPGlyphsProperties : GPFPProperties
    {
        #region "Member Variables"

        /// <summary>
        /// The XmlNode fields are filled by Init or created by the setters. They are live nodes of
        /// the document, so assigning their Value changes the XAML itself.
        /// </summary>
        private XmlNode m_xmlbidiLevel;
        /// <summary>
        /// The nullable caches such as this one stay null until a getter parses the matching node
        /// or a setter stores a value. Once a cache is filled, a call with readFromSource set to
        /// false returns it without parsing.
        /// </summary>
        private int? m_nBidiLevel = null;
        private string m_strFontUri;
        private XmlNode m_xmlFontUri;
        private XmlNode m_xmlOriginX;
        private double? m_dOriginX = null;
        private XmlNode m_xmlOriginY;
        private double? m_dOriginY = null;
        private XmlNode m_xmlbIsSideWays;
        private bool? m_bIsSideWays = null;
        private string m_strIndices;
        private XmlNode m_xmlIndices;
        private string m_strUnicodeString;
        private XmlNode m_xmlUnicodeString;
        private double? m_dOpacity = null;
        private XmlNode m_xmlOpacity;
        private string m_strName;
        private XmlNode m_xmlName;
        private string m_strXmlKey;
        private XmlNode m_xmlXmlKey;
        /// <summary>
        /// Cached FontRenderingEmSize value, held as a double; it is null until the value is read
        /// or set.
        /// </summary>
        private double? m_strFontRenderingSize = null;
        private XmlNode m_xmlFontRenderingSize;
        /// <summary>
        /// Untransformed glyph bounds cached by GetRect; Rect.Empty stands for not yet measured.
        /// </summary>
        private Rect m_rect = Rect.Empty;

        /// <summary>
        /// Built lazily by GetFill from m_xmlFill, or replaced by SetFill.
        /// </summary>
        private GPFPFill m_fpFPFill;
        private XmlNode m_xmlFill;

        /// <summary>
        /// Built lazily by GetRenderTransform or assigned by SetRenderTransform. GetRect receives
        /// this field directly, so it is null there until one of those two methods has run.
        /// </summary>
        private GPFPMatrixTransform m_gpFPRenderTransform;

        private GPFPOpacityMask m_gpFPOpacityMask;
        private XmlNode m_xmlOpacityMask;
        private XmlNode m_xmlRenderTransform;
        /// <summary>
        /// Built by GetClip from the clip node together with the render-transform node.
        /// </summary>
        private GPFPClip m_gpFPclip;
        private XmlNode m_xmlClip;
        private XmlNode m_xmlStyleSimulations;
        /// <summary>
        /// Final transformed bounds cached by GetTransformedRect. Once set, they are returned on
        /// every later call, and neither SetRect nor any setter clears them.
        /// </summary>
        private Rect? m_glyphRect = null;

        #endregion

        public GPFPGlyphsProperties() : base()
        {
        }

        /// <summary>
        /// Passes the glyph node and the parser to the base class; the GPXmlNode and GPXamlParser
        /// members used throughout this class are reached through it.
        /// </summary>
        public GPFPGlyphsProperties(XmlNode gpXmlNode, GPFPXamlParser gpFPXamlParser)
            : base(gpXmlNode, gpFPXamlParser)
        {
        }

        /// <summary>
        /// Walks the attributes first and the property child elements second. A child element such
        /// as Glyphs.Fill or Glyphs.Clip therefore replaces a node taken from an attribute of the
        /// same property. A failure inside a case sets E_FAIL and moves on to the next item, and
        /// any exception is reported as E_EXCEPTION together with the exception text.
        /// </summary>
        protected override GPResult Init()
        {
            // gpResult starts at S_OK, and each resolving call below assigns into it, so the value
            // returned is whatever the last such call or failure branch left there.
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);

            try
            {
                // Attributes are matched by LocalName, so a prefixed attribute whose local part
                // matches is taken as well; only the Key case also checks the full name.
                for (int att = 0, attributecount = GPXmlNode.Attributes.Count; att < attributecount; ++att)
                {
                    switch (GPXmlNode.Attributes[att].LocalName)
                    {
                        case "BidiLevel":
                            m_xmlbidiLevel = GPXmlNode.Attributes[att];
                            break;

                        case "FontUri":
                            // The drive-letter test below reads the second character of the value,
                            // so a value shorter than two characters throws, and that exception
                            // ends Init through the catch block.
                            m_xmlFontUri = GPXmlNode.Attributes[att];
                            // ':' is found at the second position of the uri where there is a drive as in "D:"
                            if (':' != m_xmlFontUri.Value[1])
                            {
                                StringBuilder sbPath = null;

                                StringBuilder sbFont = new StringBuilder();
                                sbFont.Append(m_xmlFontUri.Value.ToString());

                                // A value without a drive letter is handed to ResolvePath with an
                                // empty base, and the result is written back into the attribute.
                                if (GPResult.FAILED(gpResult = GPXamlParser.ResolvePath(sbFont, string.Empty, out sbPath)))
                                {
                                    gpResult.ErrorCode = GPResult.E_FAIL;
                                    gpResult.ErrorMessage = "Error in resolving font.";
                                    // continue skips the write-back, so the attribute keeps its
                                    // original text, and the next attribute is examined while
                                    // gpResult holds E_FAIL.
                                    continue;
                                }

                                // Assigning Value changes the live attribute, so GetFontUri and
                                // GetRect later read the resolved path.
                                m_xmlFontUri.Value = sbPath.ToString();
                            }

                            break;

                        case "OriginX":
                            m_xmlOriginX = GPXmlNode.Attributes[att];
                            break;

                        case "OriginY":
                            m_xmlOriginY = GPXmlNode.Attributes[att];
                            break;

                        case "Clip":
                            m_xmlClip = GPXmlNode.Attributes[att];
                            break;

                        case "IsSideways":
                            m_xmlbIsSideWays = GPXmlNode.Attributes[att];
                            break;

                        case "Indices":
                            m_xmlIndices = GPXmlNode.Attributes[att];
                            break;

                        case "UnicodeString":
                            m_xmlUnicodeString = GPXmlNode.Attributes[att];
                            break;

                        case "Opacity":
                            m_xmlOpacity = GPXmlNode.Attributes[att];
                            break;

                        case "Name":
                            m_xmlName = GPXmlNode.Attributes[att];
                            break;

                        case "Key":
                            // Only an attribute whose qualified name is exactly x:Key is kept; a
                            // Key attribute under any other prefix, or with no prefix, is ignored.
                            if ("x:Key" == GPXmlNode.Attributes[att].Name)
                                m_xmlXmlKey = GPXmlNode.Attributes[att];
                            break;
                        case "Fill":
                            m_xmlFill = GPXmlNode.Attributes[att];

                            XmlNode fillBrushNode = null;
                            IGPFPBrush fillBrushFPObejct = null;

                            // m_xmlFill is already stored before the brush is resolved, so a Fill
                            // value that GetFillBrush cannot resolve still leaves the node for
                            // GetFill, with E_FAIL and a message in gpResult.
                            if (GPResult.FAILED(gpResult = GPXamlParser.GetFillBrush(m_xmlFill, out fillBrushFPObejct, out fillBrushNode)))
                            {
                                gpResult.ErrorCode = GPResult.E_FAIL;
                                gpResult.ErrorMessage = "Error in resolving Fill.";
                                continue;
                            }
                            break;

                        case "RenderTransform":
                            m_xmlRenderTransform = GPXmlNode.Attributes[att];
                            break;

                        case "OpacityMask":
                            m_xmlOpacityMask = GPXmlNode.Attributes[att];

                            XmlNode opacityMaskBrushNode = null;
                            IGPFPBrush opacityMaskBrushObject = null;

                            // As with Fill, m_xmlOpacityMask is stored before the brush is
                            // resolved, so a failed lookup still leaves the node for
                            // GetOpacityMask.
                            if (GPResult.FAILED(gpResult = GPXamlParser.GetFillBrush(m_xmlOpacityMask, out opacityMaskBrushObject, out opacityMaskBrushNode)))
                            {
                                gpResult.ErrorCode = GPResult.E_FAIL;
                                gpResult.ErrorMessage = "Error in resolving Opacity Mask.";
                                continue;
                            }
                            break;

                        case "FontRenderingEmSize":
                            m_xmlFontRenderingSize = GPXmlNode.Attributes[att];
                            break;

                        case "StyleSimulations":
                            m_xmlStyleSimulations = GPXmlNode.Attributes[att];
                            break;

                        default:
                            break;
                    }
                }

                // GetNextElement takes the loop index by reference and returns the next element
                // node, so it may advance node itself. A failure from it ends the child scan and
                // becomes the returned result.
                for (int node = 0, nodecount = GPXmlNode.ChildNodes.Count; node < nodecount; ++node)
                {
                    XmlNode innerNode = null;
                    if (GPResult.FAILED(gpResult = GPXamlParser.GetNextElement(GPXmlNode.ChildNodes, ref node, out innerNode)))
                    {
                        break;
                    }

                    // Property elements are matched by their dotted local names, and any other
                    // child is ignored.
                    switch (innerNode.LocalName)
                    {
                        case "Glyphs.RenderTransform":
                            m_xmlRenderTransform = innerNode;
                            break;

                        case "Glyphs.OpacityMask":
                            {
                                // Element form of OpacityMask. After the brush is resolved, an
                                // image brush with a relative ImageSource has its path resolved
                                // and written back into the brush node.
                                m_xmlOpacityMask = innerNode;
                                XmlNode brushNode = null;
                                IGPFPBrush brushOBject = null;
                                if (GPResult.FAILED(gpResult = GPXamlParser.GetFillBrush(m_xmlOpacityMask, out brushOBject, out brushNode)))
                                {
                                    gpResult.ErrorCode = GPResult.E_FAIL;
                                    // Here a failed brush lookup sets E_FAIL without a message and
                                    // moves on to the next child.
                                    continue;
                                }

                                //ResolvePath
                                if (GPFPBrushType.GPFPImage == brushOBject.GetBrushType() && ':' != brushNode.Attributes["ImageSource"].Value[1])
                                {
                                    StringBuilder sbPath = null;

                                    StringBuilder sbInnerNodeValue = new StringBuilder();
                                    sbInnerNodeValue.Append(brushNode.Attributes["ImageSource"].Value.ToString());

                                    // For example, an ImageSource of D:\a.png has ':' at index 1
                                    // and is left as it is, while images\a.png is passed to
                                    // ResolvePath and replaced by the path it returns.
                                    if (GPResult.FAILED(gpResult = GPXamlParser.ResolvePath(sbInnerNodeValue, string.Empty, out sbPath)))
                                    {
                                        gpResult.ErrorCode = GPResult.E_FAIL;
                                        gpResult.ErrorMessage = "Error in resolving image.";
                                        continue;
                                    }

                                    // Writes the resolved path back into the brush's ImageSource
                                    // attribute in the document.
                                    brushNode.Attributes["ImageSource"].Value = sbPath.ToString();
                                }
                                break;
                            }
                        case "Glyphs.Fill":
                            {
                                // Same steps as Glyphs.OpacityMask, applied to the Fill node,
                                // which replaces any node taken from a Fill attribute.
                                m_xmlFill = innerNode;
                                XmlNode brushNode = null;
                                IGPFPBrush brushOBject = null;

                                if (GPResult.FAILED(gpResult = GPXamlParser.GetFillBrush(m_xmlFill, out brushOBject, out brushNode)))
                                {
                                    gpResult.ErrorCode = GPResult.E_FAIL;
                                    continue;
                                }

                                if (GPFPBrushType.GPFPImage == brushOBject.GetBrushType() && ':' != brushNode.Attributes["ImageSource"].Value[1])
                                {
                                    StringBuilder sbPath = null;

                                    StringBuilder sbFillImage = new StringBuilder(brushNode.Attributes["ImageSource"].Value.ToString());

                                    if (GPResult.FAILED(gpResult = GPXamlParser.ResolvePath(sbFillImage, string.Empty, out sbPath)))
                                    {
                                        gpResult.ErrorCode = GPResult.E_FAIL;
                                        gpResult.ErrorMessage = "Error in resolving image.";
                                        continue;
                                    }

                                    brushNode.Attributes["ImageSource"].Value = sbPath.ToString();
                                }
                            }
                            break;

                        case "Glyphs.Clip":
                            // The element form of Clip replaces a node taken from a Clip
                            // attribute; GetClip later pairs it with the render-transform node.
                            m_xmlClip = innerNode;
                            break;
                    }
                }
            }
            catch (Exception e)
            {
                // An exception ends both scans, and any nodes captured before it stay set.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init(...) :- " + e.ToString();
            }

            return gpResult;
        }


        /// <summary>
        /// Returns S_FALSE and a null clip when the element has no clip. Otherwise it builds the
        /// GPFPClip once, from the clip node and the render-transform node, and hands back the same
        /// instance on later calls.
        /// </summary>
        public GPResult GetClip(out GPFPClip gPFPClip)
        {
            GPResult gpResult = new GPResult();
            gPFPClip = null;
            try
            {
                if (null == m_xmlClip)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    if (null == m_gpFPclip)
                        m_gpFPclip = new GPFPClip(m_xmlClip, m_xmlRenderTransform, GPXamlParser);
                    gPFPClip = m_gpFPclip;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetClip(...) :- " + e.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Returns S_FALSE and 0 when no BidiLevel attribute was seen. Otherwise the cached value
        /// is used unless readFromSource is true or nothing is cached yet, and a fresh parse
        /// refreshes the cache. When ReadBidiLevel fails, the jump to lblExit skips both the cache
        /// update and the S_OK code.
        /// </summary>
        public GPResult GetBidiLevel(bool readFromSource, out int bidiLevelValue)
        {
            GPResult gpResult = new GPResult();
            bidiLevelValue = 0;

            try
            {
                if (null == m_xmlbidiLevel)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    if (false == readFromSource && null != m_nBidiLevel)
                        bidiLevelValue = (int)m_nBidiLevel;
                    else
                    {
                        if (GPResult.FAILED(GPXamlParser.ReadBidiLevel(m_xmlbidiLevel, out bidiLevelValue)))
                            goto lblExit;

                        m_nBidiLevel = bidiLevelValue;
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }

lblExit:;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFPGlyphProperties_GetBidilevel(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Same cached-read rules as GetBidiLevel, applied to the FontUri attribute, which Init may
        /// already have rewritten to a resolved path.
        /// </summary>
        public GPResult GetFontUri(bool readFromSource, out string fontUriValue)
        {
            GPResult gpResult = new GPResult();
            fontUriValue = string.Empty;

            try
            {
                if (null == m_xmlFontUri)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    if (false == readFromSource && null != m_strFontUri)
                        fontUriValue = m_strFontUri;
                    else
                    {
                        if (GPResult.FAILED(GPXamlParser.ReadFontUri(m_xmlFontUri, out fontUriValue)))
                            goto lblExit;

                        m_strFontUri = fontUriValue;
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }

lblExit:;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetFontUri(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// A null argument changes nothing and leaves the result as it was constructed. Otherwise
        /// the cache and the attribute are both updated, and a FontUri attribute is appended to the
        /// glyph node when none exists. GetRect sees the new font the next time it measures.
        /// </summary>
        public GPResult SetFontUri(string fontUriValue)
        {
            GPResult gpResult = new GPResult();


            try
            {
                if (null != fontUriValue)
                {
                    m_strFontUri = fontUriValue;

                    if (null == m_xmlFontUri)
                    {
                        m_xmlFontUri = GPXmlNode.OwnerDocument.CreateAttribute("FontUri");
                        GPXmlNode.Attributes.Append(m_xmlFontUri as XmlAttribute);
                    }

                    m_xmlFontUri.Value = fontUriValue;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetFontUri(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Same rules as GetBidiLevel, with 0.0 as the output when OriginX is absent.
        /// </summary>
        public GPResult GetOriginX(bool readFromSource, out double originXValue)
        {
            GPResult gpResult = new GPResult();
            originXValue = 0.0;

            try
            {
                if (null == m_xmlOriginX)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    if (false == readFromSource && null != m_dOriginX)
                        originXValue = (double)m_dOriginX;
                    else
                    {
                        if (GPResult.FAILED(GPXamlParser.ReadOriginX(m_xmlOriginX, out originXValue)))
                            goto lblExit;

                        m_dOriginX = originXValue;
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }

lblExit:;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetOriginX(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Takes an int, so only whole-number origins can be set. The value is cached as a double
        /// and written as invariant integer text; for example, 12 becomes "12".
        /// </summary>
        public GPResult SetOriginX(int originXValue)
        {
            GPResult gpResult = new GPResult();

            try
            {
                m_dOriginX = (double)originXValue;

                if (null == m_xmlOriginX)
                {
                    m_xmlOriginX = GPXmlNode.OwnerDocument.CreateAttribute("OriginX");
                    GPXmlNode.Attributes.Append(m_xmlOriginX as XmlAttribute);
                }

                m_xmlOriginX.Value = originXValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetOriginX(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Mirror of GetOriginX for the OriginY attribute, with 0.0 as the output when the
        /// attribute is absent.
        /// </summary>
        public GPResult GetOriginY(bool readFromSource, out double originYValue)
        {
            GPResult gpResult = new GPResult();
            originYValue = 0.0;

            try
            {
                if (null == m_xmlOriginY)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    if (false == readFromSource && null != m_dOriginY)
                        originYValue = (double)m_dOriginY;
                    else
                    {
                        if (GPResult.FAILED(GPXamlParser.ReadOriginY(m_xmlOriginY, out originYValue)))
                            goto lblExit;

                        m_dOriginY = originYValue;
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }

lblExit:;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetOriginY(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Mirror of SetOriginX; for example, -5 is cached as -5.0 and written as "-5".
        /// </summary>
        public GPResult SetOriginY(int originYValue)
        {
            GPResult gpResult = new GPResult();

            try
            {
                m_dOriginY = (double)originYValue;

                if (null == m_xmlOriginY)
                {
                    m_xmlOriginY = GPXmlNode.OwnerDocument.CreateAttribute("OriginY");
                    GPXmlNode.Attributes.Append(m_xmlOriginY as XmlAttribute);
                }

                m_xmlOriginY.Value = originYValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetOriginY(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Parses IsSideways through ReadSlideways, with false as the output when the attribute is
        /// absent; otherwise the GetBidiLevel cache rules apply.
        /// </summary>
        public GPResult GetIsSideWays(bool readFromSource, out bool bIsSideWaysValue)
        {
            GPResult gpResult = new GPResult();
            bIsSideWaysValue = false;

            try
            {
                if (null == m_xmlbIsSideWays)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    if (false == readFromSource && null != m_bIsSideWays)
                        bIsSideWaysValue = (bool)m_bIsSideWays;
                    else
                    {
                        if (GPResult.FAILED(GPXamlParser.ReadSlideways(m_xmlbIsSideWays, out bIsSideWaysValue)))
                            goto lblExit;

                        m_bIsSideWays = bIsSideWaysValue;
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }

lblExit:;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetIsSideWays(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Unlike the string setters, this always writes. Formatting a bool gives "True" or "False"
        /// as the attribute text, and the attribute is created under the same name that Init
        /// matches.
        /// </summary>
        public GPResult SetIsSideWays(bool bIsSideWaysValue)
        {
            GPResult gpResult = new GPResult();

            try
            {
                if (null == m_xmlbIsSideWays)
                {
                    m_xmlbIsSideWays = GPXmlNode.OwnerDocument.CreateAttribute("IsSideways");
                    GPXmlNode.Attributes.Append(m_xmlbIsSideWays as XmlAttribute);
                }
                m_xmlbIsSideWays.Value = bIsSideWaysValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                m_bIsSideWays = bIsSideWaysValue;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetIsSideWays(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Returns the Indices value as the string produced by ReadIndices, under the same cache
        /// rules as GetBidiLevel.
        /// </summary>
        public GPResult GetIndices(bool readFromSource, out string indicesValue)
        {
            GPResult gpResult = new GPResult();
            indicesValue = string.Empty;

            try
            {
                if (null == m_xmlIndices)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    if (false == readFromSource && null != m_strIndices)
                        indicesValue = m_strIndices;
                    else
                    {
                        if (GPResult.FAILED(GPXamlParser.ReadIndices(m_xmlIndices, out indicesValue)))
                            goto lblExit;

                        m_strIndices = indicesValue;
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }

lblExit:;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetIndices(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// A null argument leaves everything unchanged. Otherwise the attribute and the cache both
        /// receive the text, so an empty string still creates an empty Indices attribute.
        /// </summary>
        public GPResult SetIndices(string indicesValue)
        {
            GPResult gpResult = new GPResult();

            try
            {
                if (null != indicesValue)
                {
                    if (null == m_xmlIndices)
                    {
                        m_xmlIndices = GPXmlNode.OwnerDocument.CreateAttribute("Indices");
                        GPXmlNode.Attributes.Append(m_xmlIndices as XmlAttribute);
                    }

                    m_xmlIndices.Value = indicesValue;
                    m_strIndices = indicesValue;
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetIndices(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Builds the glyph box after its own clip, its own transform and every enclosing Canvas's
        /// clip and transform, and returns the figures of its outlined path geometry. The steps
        /// match GetTransformedRect, but nothing is cached here.
        /// </summary>
        public GPResult GetTransformedRectFigure(GPFPGlyphElement gpFPGlyph, out PathFigureCollection Figures)
        {
            GPResult gpResult = new GPResult();
            Figures = null;
            try
            {
                Rect rect;

                // Uses the cached untransformed bounds when present. The box is measured with
                // whatever transform object m_gpFPRenderTransform holds at this moment.
                gpResult = GetRect(false, m_gpFPRenderTransform, out rect);

                if (!GPResult.FAILED(gpResult))
                {
                    GPFPMatrixTransform gpFPMatrixTransform = null;

                    GPFPClip gpFPClip = null;

                    if (!GPResult.FAILED(gpResult = GetClip(out gpFPClip)))
                    {
                        if (null != gpFPClip)
                        {
                            // A clip with a non-empty rectangle trims the glyph box through
                            // ResolveClip before the glyph's own transform is attached.
                            Rect notUsed = Rect.Empty;

                            gpResult = gpFPClip.GetClipRect(false, out notUsed);

                            if (GPResult.FAILED(gpResult))
                                goto lblExit;

                            if (Rect.Empty != notUsed)
                            {
                                GPFPXamlParser.ResolveClip(notUsed, ref rect);
                                if (GPResult.FAILED(gpResult))
                                    goto lblExit;
                            }
                        }

                        // The geometry starts as the box, possibly clipped. The transform is
                        // attached to the geometry rather than applied to the rect, so the
                        // ancestor walk can compose further matrices onto it.
                        RectangleGeometry rectGeometry = new RectangleGeometry(rect);

                        gpResult = GetRenderTransform(out gpFPMatrixTransform);
                        if (!GPResult.FAILED(gpResult))
                        {
                            Matrix matrix = Matrix.Identity;

                            if (null != gpFPMatrixTransform)
                            {
                                gpResult = gpFPMatrixTransform.GetMatrix(false, out matrix);
                                if (GPResult.FAILED(gpResult))
                                    goto lblExit;

                                // An identity matrix leaves Transform unset, which
                                // ResolveTransformAndClip treats the same as an identity
                                // transform.
                                if (Matrix.Identity != matrix)
                                {
                                    MatrixTransform matrixTransform = new MatrixTransform(matrix);
                                    rectGeometry.Transform = matrixTransform;
                                }
                            }

                            // When the parent is not a Canvas, the short-circuit skips the
                            // ancestor walk. Otherwise every enclosing Canvas adds its clip and
                            // transform, and a failure during that walk leaves Figures null.
                            GPFPElement gpFPParent = gpFPGlyph.GetParent();

                            if (GPFPElementType.GPFPCanvas != gpFPParent.GetElementType() || !GPResult.FAILED(gpResult = ResolveTransformAndClip((GPFPCanvasElement)gpFPParent, ref rectGeometry)))
                            {

                                PathGeometry pg = rectGeometry.GetOutlinedPathGeometry();
                                Figures = pg.Figures;

                                gpResult.ErrorCode = GPResult.S_OK;
                            }
                        }
                    }
                }
lblExit:;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetTransformedRectFigure(...) :- " + e.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Computes the axis-aligned bounds of the glyph box after its own clip and transform and
        /// those of each enclosing Canvas, and caches them in m_glyphRect. Later calls return the
        /// cache without reading any source. For example, a 10 by 20 box under a 90-degree rotation
        /// comes back 20 wide and 10 high, because Bounds encloses the rotated shape.
        /// </summary>
        public GPResult GetTransformedRect(GPFPGlyphElement gpFPGlyph, out Rect ReturnRect)
        {
            GPResult gpResult = new GPResult();
            ReturnRect = Rect.Empty;
            try
            {
                if (null == m_glyphRect)
                {
                    gpResult = GetRect(false, m_gpFPRenderTransform, out ReturnRect);

                    if (GPResult.FAILED(gpResult))
                        goto lblExit;

                    GPFPMatrixTransform gpFPMatrixTransform = null;

                    GPFPClip gpFPClip = null;

                    // With no clip node, gpFPClip stays null, and the clip block below is skipped.
                    if (GPResult.FAILED(gpResult = GetClip(out gpFPClip)))
                        goto lblExit;

                    if (null != gpFPClip)
                    {
                        Rect notUsed = Rect.Empty;

                        gpResult = gpFPClip.GetClipRect(false, out notUsed);

                        if (GPResult.FAILED(gpResult))
                            goto lblExit;

                        if (Rect.Empty != notUsed)
                        {
                            GPFPXamlParser.ResolveClip(notUsed, ref ReturnRect);
                            if (GPResult.FAILED(gpResult))
                                goto lblExit;
                        }
                    }

                    RectangleGeometry rectGeometry = new RectangleGeometry(ReturnRect);

                    gpResult = GetRenderTransform(out gpFPMatrixTransform);
                    if (GPResult.FAILED(gpResult))
                        goto lblExit;


                    Matrix matrix = Matrix.Identity;

                    if (null != gpFPMatrixTransform)
                    {
                        gpResult = gpFPMatrixTransform.GetMatrix(false, out matrix);

                        if (GPResult.FAILED(gpResult))
                            goto lblExit;

                        if (Matrix.Identity != matrix)
                        {
                            MatrixTransform matrixTransform = new MatrixTransform(matrix);
                            rectGeometry.Transform = matrixTransform;
                        }
                    }

                    GPFPElement gpFPParent = gpFPGlyph.GetParent();
                    // Only a Canvas parent starts the ancestor walk; for any other parent, the
                    // glyph's own transform is the last one applied.
                    if (GPFPElementType.GPFPCanvas == gpFPParent.GetElementType())
                    {
                        if (GPResult.FAILED(gpResult = ResolveTransformAndClip((GPFPCanvasElement)gpFPParent, ref rectGeometry)))
                            goto lblExit;
                    }

                    // Bounds includes the attached Transform, so the cached rectangle is in
                    // transformed space.
                    ReturnRect = rectGeometry.Bounds;

                    // The result is cached only on full success. A jump to lblExit leaves
                    // m_glyphRect null, so the next call computes it again.
                    m_glyphRect = ReturnRect;
                }
                else
                {
                    ReturnRect = (Rect)m_glyphRect;
                }

                gpResult.ErrorCode = GPResult.S_OK;

            lblExit:;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetTransformedRect(...) :- " + e.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Same computation as GetTransformedRect, without caching. It also reports through
        /// bIsRotation whether the glyph's matrix, or the matrix of any ancestor Canvas, has a
        /// non-zero M12. For example, a 30-degree rotation has M12 = sin 30° = 0.5 and sets the
        /// flag, while a pure scale such as (2, 0, 0, 3) keeps M12 at 0 and leaves the flag false.
        /// </summary>
        public GPResult GetTransformedRectGeometry(GPFPGlyphElement gpFPGlyph, out Rect ReturnRect, out bool bIsRotation)
        {
            GPResult gpResult = new GPResult();
            ReturnRect = Rect.Empty;
            bIsRotation = false;

            try
            {
                gpResult = GetRect(false, m_gpFPRenderTransform, out ReturnRect);

                if (!GPResult.FAILED(gpResult))
                {
                    RectangleGeometry rectGeometry = null;

                    GPFPMatrixTransform gpFPMatrixTransform = null;

                    GPFPClip gpFPClip = null;

                    if (!GPResult.FAILED(gpResult = GetClip(out gpFPClip)))
                    {
                        if (null != gpFPClip)
                        {
                            Rect notUsed = Rect.Empty;
                            gpResult = gpFPClip.GetClipRect(false, out notUsed);

                            if (GPResult.FAILED(gpResult))
                                goto lblExit;

                            if (Rect.Empty != notUsed)
                            {
                                GPFPXamlParser.ResolveClip(notUsed, ref ReturnRect);
                                if (GPResult.FAILED(gpResult))
                                    goto lblExit;
                            }
                        }

                        rectGeometry = new RectangleGeometry(ReturnRect);

                        gpResult = GetRenderTransform(out gpFPMatrixTransform);
                        if (!GPResult.FAILED(gpResult))
                        {
                            Matrix matrix = Matrix.Identity;

                            if (null != gpFPMatrixTransform)
                            {
                                gpResult = gpFPMatrixTransform.GetMatrix(false, out matrix);

                                if (GPResult.FAILED(gpResult))
                                    goto lblExit;

                                if (Matrix.Identity != matrix)
                                {
                                    // M12 is tested only on a non-identity matrix. A
                                    // translation-only matrix keeps M12 at 0, so moving text never
                                    // counts as rotation.
                                    if(0.0 != matrix.M12)
                                        bIsRotation = true;

                                    MatrixTransform matrixTransform = new MatrixTransform(matrix);
                                    rectGeometry.Transform = matrixTransform;
                                }
                            }

                            GPFPElement gpFPParent = gpFPGlyph.GetParent();

                            if (GPFPElementType.GPFPCanvas != gpFPParent.GetElementType() || !GPResult.FAILED(gpResult = ResolveTransformAndClip((GPFPCanvasElement)gpFPParent, ref rectGeometry, ref bIsRotation)))
                            {
                                // On success, ReturnRect is replaced by the transformed bounds. On
                                // an early exit it keeps the untransformed or clipped box.
                                ReturnRect = rectGeometry.Bounds;
                                gpResult.ErrorCode = GPResult.S_OK;
                            }
                        }
                    }
                }
            lblExit:;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetTransformedRect(...) :- " + e.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Applies one Canvas's clip and transform to the geometry, then recurses into that
        /// Canvas's parent, stopping at the first ancestor that is not a Canvas. The clip rectangle
        /// and the matrix are both requested with readFromSource set to true.
        /// </summary>
        static GPResult ResolveTransformAndClip(GPFPCanvasElement gpFPCanvas, ref RectangleGeometry rectGeometry)
        {
            GPResult gpResult = new GPResult();

            try
            {
                GPFPProperties gpFPProperties = null;
                if (!GPResult.FAILED(gpResult = gpFPCanvas.GetProperties(out gpFPProperties)))
                {
                    GPFPCanvasProperties gpFPCanvasProperties = gpFPProperties as GPFPCanvasProperties;

                    GPFPClip gpFPClip;
                    gpFPCanvasProperties.GetClip(out gpFPClip);
                    if (null != gpFPClip)
                    {
                        Rect notUsed;
                        gpFPClip.GetClipRect(true, out notUsed);
                        // The clip is intersected with the geometry's current Bounds, which
                        // already include any attached transform. The result becomes a new
                        // RectangleGeometry with no transform set, so a clipped level folds the
                        // transform so far into an axis-aligned box.
                        if (Rect.Empty != notUsed)
                        {
                            Rect noUse1 = rectGeometry.Bounds;
                            GPFPXamlParser.ResolveClip(notUsed, ref noUse1);
                            rectGeometry = new RectangleGeometry(noUse1);
                        }
                    }

                    GPFPMatrixTransform gpFPMatrixTransform;

                    gpResult = gpFPCanvasProperties.GetRenderTransform(out gpFPMatrixTransform);

                    Matrix matrix = Matrix.Identity;
                    if (null != gpFPMatrixTransform)
                    {

                        gpFPMatrixTransform.GetMatrix(true, out matrix);

                        if (Matrix.Identity != matrix)
                        {
                            // Matrix.Multiply(first, second) applies the geometry's existing
                            // transform first and the Canvas matrix after it, so child transforms
                            // act before ancestor ones. For example, a scale by 2 on the glyph and
                            // a translation by (100, 0) on the Canvas map x = 5 to 110, not to
                            // 210.
                            if (null != rectGeometry.Transform && Matrix.Identity != rectGeometry.Transform.Value)
                            {
                                Matrix matrix2 = Matrix.Multiply(rectGeometry.Transform.Value, matrix);
                                MatrixTransform matrixTransform = new MatrixTransform(matrix2);
                                rectGeometry.Transform = matrixTransform;
                            }
                            else
                                rectGeometry.Transform = new MatrixTransform(matrix);
                        }
                    }

                    GPFPElement gpFPParent = gpFPCanvas.GetParent();
                    // A parent that is not a Canvas ends the recursion with S_OK; for a Canvas
                    // parent, the recursive call's result becomes this call's result.
                    if (GPFPElementType.GPFPCanvas != gpFPParent.GetElementType() || !GPResult.FAILED(gpResult = ResolveTransformAndClip((GPFPCanvasElement)gpFPParent, ref rectGeometry)))
                    {
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "UIElementManager_ResolveTransformAndClip :-" + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Same walk as the overload above, also setting isRotation when any Canvas matrix on the
        /// way up has a non-zero M12. The flag is only ever set to true here and never cleared.
        /// </summary>
        static GPResult ResolveTransformAndClip(GPFPCanvasElement gpFPCanvas, ref RectangleGeometry rectGeometry, ref bool isRotation)
        {
            GPResult gpResult = new GPResult();

            try
            {
                GPFPProperties gpFPProperties = null;

                if (!GPResult.FAILED(gpResult = gpFPCanvas.GetProperties(out gpFPProperties)))
                {
                    GPFPCanvasProperties gpFPCanvasProperties = gpFPProperties as GPFPCanvasProperties;

                    GPFPClip gpFPClip;

                    gpFPCanvasProperties.GetClip(out gpFPClip);
                    if (null != gpFPClip)
                    {
                        Rect notUsed;

                        gpFPClip.GetClipRect(true, out notUsed);
                        if (Rect.Empty != notUsed)
                        {
                            Rect noUse1 = rectGeometry.Bounds;
                            GPFPXamlParser.ResolveClip(notUsed, ref noUse1);
                            rectGeometry = new RectangleGeometry(noUse1);
                        }
                    }

                    GPFPMatrixTransform gpFPMatrixTransform;

                    gpResult = gpFPCanvasProperties.GetRenderTransform(out gpFPMatrixTransform);

                    Matrix matrix = Matrix.Identity;
                    if (null != gpFPMatrixTransform)
                    {
                        gpFPMatrixTransform.GetMatrix(true, out matrix);

                        if (Matrix.Identity != matrix)
                        {
                            if (null != rectGeometry.Transform && Matrix.Identity != rectGeometry.Transform.Value)
                            {
                                Matrix matrix2 = Matrix.Multiply(rectGeometry.Transform.Value, matrix);
                                MatrixTransform matrixTransform = new MatrixTransform(matrix2);
                                rectGeometry.Transform = matrixTransform;
                            }
                            else
                                rectGeometry.Transform = new MatrixTransform(matrix);

                            // The test looks at this Canvas's own matrix rather than the composed
                            // one, so a rotation counts even when another level rotates the text
                            // back.
                            if(0.0 != matrix.M12)
                                isRotation = true;
                        }
                    }

                    GPFPElement gpFPParent = gpFPCanvas.GetParent();
                    if (GPFPElementType.GPFPCanvas != gpFPParent.GetElementType() || !GPResult.FAILED(gpResult = ResolveTransformAndClip((GPFPCanvasElement)gpFPParent, ref rectGeometry, ref isRotation)))
                    {
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "UIElementManager_ResolveTransformAndClip :-" + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Measures the untransformed glyph box from the raw attribute nodes through GetGlyphRect
        /// and caches it in m_rect. Any node that Init did not find is passed as null.
        /// </summary>
        public GPResult GetRect(bool readFromSource, GPFPMatrixTransform matrixTransform, out Rect rect)
        {
            GPResult gpResult = new GPResult();
            rect = new Rect();

            try
            {
                // An empty m_rect counts as not measured, so a glyph whose measured box is itself
                // empty is measured again on every call.
                if (false == readFromSource && !m_rect.IsEmpty)
                    rect = m_rect;
                else
                {
                    if (GPResult.FAILED(gpResult = GPXamlParser.GetGlyphRect(m_xmlIndices,
                                                                    m_xmlOriginX,
                                                                    m_xmlOriginY,
                                                                    m_xmlFontUri,
                                                                    m_xmlFontRenderingSize,
                                                                    m_xmlUnicodeString,
                                                                    m_xmlbIsSideWays,
                                                                    m_xmlbidiLevel,
                                                                    m_xmlStyleSimulations,
                                                                    matrixTransform,
                                                                    out rect)))
                        goto lblExit;

                    // The cache is stored only on success; a failed measurement leaves the
                    // previous cache in place.
                    m_rect = rect;
                }

                gpResult.ErrorCode = GPResult.S_OK;

            lblExit:;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetRect(...) :- " + e.ToString();
            }

            return gpResult;

        }

        /// <summary>
        /// Overwrites only the m_rect cache. Passing Rect.Empty makes the next GetRect measure
        /// again, while m_glyphRect used by GetTransformedRect stays as it was.
        /// </summary>
        public GPResult SetRect(Rect rect)
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_rect = rect;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetRect(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Unlike the other scalar getters, this has no S_FALSE branch. ReadUnicodeString is called
        /// even when no UnicodeString node exists, and its result decides the outcome.
        /// </summary>
        public GPResult GetUnicodeString(bool readFromSource, out string unicodeStringValue)
        {
            GPResult gpResult = new GPResult();
            unicodeStringValue = string.Empty;

            try
            {
                if (false == readFromSource && null != m_strUnicodeString)
                    unicodeStringValue = m_strUnicodeString;
                else
                {
                    if (GPResult.FAILED(gpResult = GPXamlParser.ReadUnicodeString(m_xmlUnicodeString, out unicodeStringValue)))
                        goto lblExit;

                    m_strUnicodeString = unicodeStringValue;
                }

                gpResult.ErrorCode = GPResult.S_OK;

            lblExit:;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetUnicodeString(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// A null argument leaves the element unchanged; otherwise the attribute, created on
        /// demand, and the cache both take the text.
        /// </summary>
        public GPResult SetUnicodeString(string unicodeStringValue)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null != unicodeStringValue)
                {
                    if (null == m_xmlUnicodeString)
                    {
                        m_xmlUnicodeString = GPXmlNode.OwnerDocument.CreateAttribute("UnicodeString");
                        GPXmlNode.Attributes.Append(m_xmlUnicodeString as XmlAttribute);
                    }

                    m_xmlUnicodeString.Value = unicodeStringValue;
                    m_strUnicodeString = unicodeStringValue;

                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetUnicodeString(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Outputs 1.0 with S_FALSE when no Opacity attribute exists, so the output is fully opaque
        /// in that case; otherwise the GetBidiLevel cache rules apply.
        /// </summary>
        public GPResult GetOpacity(bool readFromSource, out double opacityValue)
        {
            GPResult gpResult = new GPResult();
            opacityValue = 1.0;

            try
            {
                if (null == m_xmlOpacity)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    if (false == readFromSource && null != m_dOpacity)
                        opacityValue = (double)m_dOpacity;
                    else
                    {
                        if (GPResult.FAILED(GPXamlParser.ReadOpacity(m_xmlOpacity, out opacityValue)))
                            goto lblExit;

                        m_dOpacity = opacityValue;
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }

lblExit:;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetOpacity(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Writes the double with invariant culture; for example, 0.5 becomes "0.5" whatever
        /// decimal separator the current culture uses.
        /// </summary>
        public GPResult SetOpacity(double opacityValue)
        {
            GPResult gpResult = new GPResult();

            try
            {
                if (null == m_xmlOpacity)
                {
                    m_xmlOpacity = GPXmlNode.OwnerDocument.CreateAttribute("Opacity");
                    GPXmlNode.Attributes.Append(m_xmlOpacity as XmlAttribute);
                }

                m_xmlOpacity.Value = opacityValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                m_dOpacity = opacityValue;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetOpacity(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// ReadName fills m_strName directly through its out parameter. The cache therefore holds
        /// whatever ReadName assigned even when it reports failure, and nameValue then stays empty.
        /// </summary>
        public GPResult GetName(bool readFromSource, out string nameValue)
        {
            GPResult gpResult = new GPResult();
            nameValue = string.Empty;

            try
            {
                if (null == m_xmlName)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    if (false == readFromSource && null != m_strName)
                        nameValue = m_strName;
                    else
                    {
                        if (GPResult.FAILED(GPXamlParser.ReadName(m_xmlName, out m_strName)))
                            goto lblExit;

                        nameValue = m_strName;
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }

lblExit:;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetName(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Same cache rules as GetBidiLevel, with 0.0 as the output when FontRenderingEmSize is
        /// absent. GetRect reads the attribute node itself, not this cache.
        /// </summary>
        public GPResult GetFontRenderingEMSize(bool readFromSource, out double FontSizeValue)
        {
            GPResult gpResult = new GPResult();
            FontSizeValue = 0.0;

            try
            {
                if (null == m_xmlFontRenderingSize)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    if (false == readFromSource && null != m_strFontRenderingSize)
                        FontSizeValue = (double)m_strFontRenderingSize;
                    else
                    {
                        if (GPResult.FAILED(GPXamlParser.ReadFontSize(m_xmlFontRenderingSize, out FontSizeValue)))
                            goto lblExit;

                        m_strFontRenderingSize = (double)FontSizeValue;
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }

lblExit:;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetFontRenderingEMSize(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Always writes, creating FontRenderingEmSize on demand; the new text reaches GetRect only
        /// when it next measures.
        /// </summary>
        public GPResult SetFontRenderingEMSize(double FontSizeValue)
        {
            GPResult gpResult = new GPResult();

            try
            {
                if (null == m_xmlFontRenderingSize)
                {
                    m_xmlFontRenderingSize = GPXmlNode.OwnerDocument.CreateAttribute("FontRenderingEmSize");
                    GPXmlNode.Attributes.Append(m_xmlFontRenderingSize as XmlAttribute);
                }

                m_xmlFontRenderingSize.Value = FontSizeValue.ToString(System.Globalization.CultureInfo.InvariantCulture);
                m_strFontRenderingSize = FontSizeValue;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetFontRenderingEMSize(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Returns S_OK unless an exception occurs. A failed ReadXKey leaves the builder empty, and
        /// there is no S_FALSE branch for a missing x:Key node, which is passed to ReadXKey as it
        /// is. As in GetName, the out parameter writes straight into m_strXmlKey.
        /// </summary>
        public GPResult GetXKey(bool readFromSource, out StringBuilder sbKeyValue)
        {
            GPResult gpResult = new GPResult();
            sbKeyValue = null;


            try
            {
                sbKeyValue = new StringBuilder();

                if (false == readFromSource && null != m_strXmlKey)
                {
                    sbKeyValue.Append(m_strXmlKey);
                }
                else if (!GPResult.FAILED(GPXamlParser.ReadXKey(m_xmlXmlKey, out m_strXmlKey)))
                {
                    sbKeyValue.Append(m_strXmlKey);
                }

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetXKey(...) :- " + e.ToString();
            }

            return gpResult;

        }

        /// <summary>
        /// Returns S_FALSE and a null fill when no Fill node was found. Otherwise it builds the
        /// GPFPFill once from that node and reuses it. Because the check is on m_xmlFill, a fill
        /// given through SetFill is returned only if the element also had a Fill node.
        /// </summary>
        public GPResult GetFill(out GPFPFill gpFPFill)
        {
            GPResult gpResult = new GPResult();
            gpFPFill = null;
            try
            {
                if (null == m_xmlFill)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    goto lblExit;
                }

                if (null == m_fpFPFill)
                    m_fpFPFill = new GPFPFill(m_xmlFill, GPXamlParser);

                gpFPFill = m_fpFPFill;

                gpResult.ErrorCode = GPResult.S_OK;

            lblExit:;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetFill(...) :- " + e.ToString();
            }

            return gpResult;

        }

        /// <summary>
        /// Replaces the cached fill object without touching the XML; GetFill describes when that
        /// object is returned.
        /// </summary>
        public GPResult SetFill(GPFPFill gpFPFill)
        {
            GPResult gpResult = new GPResult();

            try
            {
                m_fpFPFill = gpFPFill;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetFill(...) :- " + e.ToString();
            }

            return gpResult;

        }

        /// <summary>
        /// Builds the matrix transform once from the RenderTransform node. When there is neither a
        /// cached object nor a node, it returns S_FALSE and null. An object given through
        /// SetRenderTransform is returned without consulting the node.
        /// </summary>
        public GPResult GetRenderTransform(out GPFPMatrixTransform gPFPMatrixTransform)
        {
            GPResult gpResult = new GPResult();
            gPFPMatrixTransform = null;

            try
            {
                if (null == m_gpFPRenderTransform)
                {
                    if (null != m_xmlRenderTransform)
                        m_gpFPRenderTransform = new GPFPMatrixTransform(m_xmlRenderTransform, GPXamlParser);
                    else
                    {
                        gpResult.ErrorCode = GPResult.S_FALSE;
                        goto lblExit;
                    }
                }

                gPFPMatrixTransform = m_gpFPRenderTransform;

                if (null != gPFPMatrixTransform)
                    gpResult.ErrorCode = GPResult.S_OK;

lblExit:;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetRenderTransform(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Replaces only the cached transform object. GetRect and the uncached GetTransformed
        /// methods use it from their next computation, but the XML node and the m_glyphRect cache
        /// are not updated.
        /// </summary>
        public GPResult SetRenderTransform(GPFPMatrixTransform gPFPMatrixTransform)
        {
            GPResult gpResult = new GPResult();

            try
            {
                m_gpFPRenderTransform = gPFPMatrixTransform;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetRenderTransform(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Builds the mask object on the first call even when no OpacityMask node was seen, passing
        /// the node as it is to the GPFPOpacityMask constructor. Unlike GetFill, there is no
        /// S_FALSE branch.
        /// </summary>
        public GPResult GetOpacityMask(out GPFPOpacityMask gPFPOpacityMask)
        {
            GPResult gpResult = new GPResult();
            gPFPOpacityMask = null;

            try
            {
                if (null == m_gpFPOpacityMask)
                    m_gpFPOpacityMask = new GPFPOpacityMask(m_xmlOpacityMask, GPXamlParser);

                gPFPOpacityMask = m_gpFPOpacityMask;

                if (null != gPFPOpacityMask)
                    gpResult.ErrorCode = GPResult.S_OK;

            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetOpacityMask(...) :- " + e.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Replaces the cached mask object without touching the XML node.
        /// </summary>
        public GPResult SetOpacityMask(GPFPOpacityMask gPFPOpacityMask)
        {
            GPResult gpResult = new GPResult();

            try
            {
                m_gpFPOpacityMask = gPFPOpacityMask;

                gpResult.ErrorCode = GPResult.S_OK;

            }
            catch (Exception e)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetOpacityMask(...) :- " + e.ToString();
            }

            return gpResult;
        }
    }
}
