/*
 * Wraps one image-brush element of XAML markup. Init scans the element's attributes once and keeps
 * each recognised attribute node in a field. It also rewrites the ImageSource value to a resolved
 * path; for a ColorConvertedBitmap source it first writes a re-encoded WMP image carrying the
 * given color profile into a "Wdp+icc" folder under the parser's root path. Each Get method
 * returns the value its Set method cached when readFromSource is false and a cached value exists,
 * and otherwise reads the attribute node through the parser. Only SetViewBox and SetImageSource
 * also write into the markup.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Text;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Xml;

namespace MIREVO
{
    public class GPFPImageBrush : GPFPProperties, IGPFPBrush
    {
        //- Attributes ------------------------------------------------------------------------------------------------
        private double m_dOpacity = double.NaN;
        /// <summary>
        /// The Opacity attribute node Init found, or null when the element has none; GetOpacity
        /// parses through it when no set value applies.
        /// </summary>
        private XmlNode m_xmlOpacity;

        /// <summary>
        /// Each string field below holds the value given to its Set method and stays null until
        /// then. Each paired XmlNode is the attribute Init found, or null when absent. A Get with
        /// readFromSource false prefers the string once it is non-null.
        /// </summary>
        private string m_strTile = null;
        private XmlNode m_xmlTile;

        private string m_strXKey = null;
        private XmlNode m_xmlXKey;

        private string m_strViewPort = null;
        private XmlNode m_xmlViewPort;

        private string m_strViewBox = null;
        private XmlNode m_xmlViewBox;

        private string m_strViewBoxUnits = null;
        private XmlNode m_xmlViewBoxUnits;

        private string m_strViewPortUnits = null;
        private XmlNode m_xmlViewPortUnits;

        /// <summary>
        /// ImageSource is the one pair whose node can be created outside Init: SetImageSource
        /// appends the attribute when Init found none.
        /// </summary>
        private string m_strImageSource = null;
        private XmlNode m_xmlImageSource;

        // Render Transform on Image brush
        private GPFPMatrixTransform m_gpFPRenderTransform;
        /// <summary>
        /// Holds either the Transform attribute or an ImageBrush.Transform child element, whichever
        /// Init met last; GetTransform builds m_gpFPRenderTransform from it on first use.
        /// </summary>
        private XmlNode m_xmlRenderTransform;

        public GPFPImageBrush()
        { }   

        public GPFPImageBrush(XmlNode node, GPFPXamlParser gpFPXmlParser)
            : base(node, gpFPXmlParser)
        {
        }

        //This method reads the attributes of the XML Node and resolves the image source path
        protected override GPResult Init()
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (null == GPXmlNode)
                {
                    // Without a node there is nothing to read, so Init reports S_FALSE and every
                    // attribute field stays null.
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    // Attributes are walked by index because the ImageSource case writes back
                    // through GPXmlNode.Attributes[i]; changing a value leaves the count
                    // unchanged, so _c stays valid.
                    int _c = GPXmlNode.Attributes.Count;
                    for (int i = 0; i < _c; i++)
                    {
                        // LocalName ignores any namespace prefix, so for example an x:Key
                        // attribute lands in the "Key" case; an attribute matching no case is
                        // skipped.
                        switch (GPXmlNode.Attributes[i].LocalName)
                        {
                            case "Opacity":
                                m_xmlOpacity = GPXmlNode.Attributes[i];
                                continue;

                            case "Key":
                                m_xmlXKey = GPXmlNode.Attributes[i];
                                continue;

                            case "Viewbox":
                                m_xmlViewBox = GPXmlNode.Attributes[i];
                                continue;

                            case "Viewport":
                                m_xmlViewPort = GPXmlNode.Attributes[i];
                                continue;

                            case "ViewboxUnits":
                                m_xmlViewBoxUnits = GPXmlNode.Attributes[i];
                                continue;

                            case "ViewportUnits":
                                m_xmlViewPortUnits = GPXmlNode.Attributes[i];
                                continue;

                            case "TileMode":
                                m_xmlTile = GPXmlNode.Attributes[i];
                                continue;

                            case "Transform":
                                m_xmlRenderTransform = GPXmlNode.Attributes[i];
                                continue;

                            case "ImageSource":
                                m_xmlImageSource = GPXmlNode.Attributes[i];
                                StringBuilder strImageSourceData1;
                                StringBuilder strImageSourceData2;
                                StringBuilder strImage1;
                                StringBuilder strImage2;
                                // A value whose second character is ':' (a drive-letter path such
                                // as C:\img.png) is left unchanged; a value shorter than two
                                // characters throws here and Init returns E_EXCEPTION.
                                if (m_xmlImageSource.Value[1] == ':')
                                {
                                    continue;
                                }
                                else if (m_xmlImageSource.Value.Contains("{ColorConvertedBitmap"))
                                {
                                    strImageSourceData1 = null;
                                    strImageSourceData2 = null;
                                    strImage1 = null;
                                    strImage2 = null;
                                    // Working copy of the attribute text; the attribute itself is
                                    // only replaced once both paths resolve.
                                    StringBuilder strImageSourceData = new StringBuilder();
                                    strImageSourceData.Append(m_xmlImageSource.Value.ToString());
                                    // Removing 21 characters drops the "{ColorConvertedBitmap"
                                    // prefix, which is exactly that long.
                                    strImageSourceData = strImageSourceData.Remove(0, 21);
                                    // Spaces between the prefix and the first path are trimmed one
                                    // at a time.
                                    while (strImageSourceData[0] == ' ')
                                        strImageSourceData.Remove(0, 1);

                                    // Only the first '}' is removed. Example:
                                    // "{ColorConvertedBitmap img.wdp prof.icc}" becomes "img.wdp
                                    // prof.icc" after these three steps.
                                    strImageSourceData
                                        = strImageSourceData.Remove(
                                            strImageSourceData.ToString().IndexOf('}'), 1);
                                    // The first space separates the image path from the
                                    // color-profile path; in the example it is at index 7.
                                    int nIndexOfSpace = strImageSourceData.ToString().IndexOf(' ');

                                    // The second builder copies the whole text before the first is
                                    // cut, so each can keep a different half.
                                    strImageSourceData2 = new StringBuilder();
                                    strImageSourceData2.Append(strImageSourceData);

                                    // Truncating at the space leaves "img.wdp" in the example;
                                    // with no space, both builders keep the whole text and both
                                    // resolves use the same path.
                                    if (0 <= nIndexOfSpace)
                                    {
                                        strImageSourceData.Remove(nIndexOfSpace, strImageSourceData.Length - nIndexOfSpace);
                                    }

                                    // A failure here or at the second resolve ends Init at once
                                    // and returns the error code.
                                    if (GPResult.FAILED(gpResult = GPXamlParser.ResolvePath(strImageSourceData, string.Empty, out strImage1)))
                                    {
                                        // The parser's own code is replaced by E_FAIL with a fixed
                                        // message, so callers see the same error for either
                                        // resolve.
                                        gpResult.ErrorCode = GPResult.E_FAIL;
                                        gpResult.ErrorMessage = "Could not resolve imagebrush";
                                        return gpResult;
                                    }

                                    if (0 <= nIndexOfSpace)
                                    {
                                        // Dropping everything through the space leaves "prof.icc"
                                        // in the example.
                                        strImageSourceData2.Remove(0, nIndexOfSpace + 1);
                                    }

                                    if (GPResult.FAILED(gpResult = GPXamlParser.ResolvePath(strImageSourceData2, string.Empty, out strImage2)))
                                    {
                                        gpResult.ErrorCode = GPResult.E_FAIL;
                                        gpResult.ErrorMessage = "Could not resolve imagebrush";
                                        return gpResult;
                                    }

                                    // The first builder is emptied and reused to build the output
                                    // file name.
                                    strImageSourceData.Length = 0;

                                    // The output folder sits under the parser's root path and is
                                    // joined with a backslash.
                                    string strTempFolder = GPFPXamlParser.RootPath + "\\" + "Wdp+icc";

                                    // The name joins both base names and keeps the image's
                                    // extension: resolved "...\img.wdp" and "...\prof.icc" give
                                    // "imgprof.wdp".
                                    strImageSourceData.Append(Path.GetFileNameWithoutExtension(strImage1.ToString()));
                                    strImageSourceData.Append(Path.GetFileNameWithoutExtension(strImage2.ToString()));

                                    strImageSourceData.Append(Path.GetExtension(strImage1.ToString()));

                                    // Full output path; it is written into the attribute before
                                    // the image file exists.
                                    strImageSourceData1 = new StringBuilder();
                                    strImageSourceData1.Append(strTempFolder);
                                    strImageSourceData1.Append("\\");
                                    strImageSourceData1.Append(strImageSourceData);
                                    //Update the ref path in XML
                                    GPXmlNode.Attributes[i].Value = strImageSourceData1.ToString();


                                    // The folder is created on demand. From here on the attribute
                                    // already names the output file, so an exception below leaves
                                    // it pointing at a file that was not written.
                                    if (!Directory.Exists(strTempFolder))
                                        Directory.CreateDirectory(strTempFolder);

                                    // An output file already present for the same pair of names is
                                    // reused without re-encoding.
                                    if (File.Exists(strImageSourceData1.ToString()))
                                        continue;


                                    // PreservePixelFormat keeps the source pixel format in the
                                    // decoded frames, so only the color context differs in the
                                    // output.
                                    WmpBitmapEncoder wmpEncoder = new WmpBitmapEncoder();
                                    WmpBitmapDecoder wmpDecoder
                                            = new WmpBitmapDecoder(new Uri(strImage1.ToString()),
                                                                        BitmapCreateOptions.PreservePixelFormat,
                                                                        BitmapCacheOption.None);

                                    // The second resolved path is loaded as the profile; the
                                    // read-only list is the form BitmapFrame.Create takes, and the
                                    // one context is attached to every frame.
                                    ColorContext wdpColorContext = new ColorContext(new Uri(strImage2.ToString()));
                                    Collection<ColorContext> colorContexts = new Collection<ColorContext>();
                                    colorContexts.Add(wdpColorContext);
                                    ReadOnlyCollection<ColorContext> convertedColorContexts = new ReadOnlyCollection<ColorContext>(colorContexts);

                                    // Each source frame is re-created with its own thumbnail, no
                                    // metadata and the new color context, then queued on the
                                    // encoder.
                                    foreach (BitmapFrame bitmapFrame in wmpDecoder.Frames)
                                        wmpEncoder.Frames.Add(
                                            BitmapFrame.Create(
                                                bitmapFrame,
                                                bitmapFrame.Thumbnail,
                                                null,
                                                convertedColorContexts
                                            ));

                                    // This path equals the value written to the attribute; the
                                    // stream is closed right after saving so the file is not held
                                    // open.
                                    Stream stream = new FileStream(strTempFolder + "\\" + strImageSourceData.ToString(), FileMode.OpenOrCreate);
                                    wmpEncoder.Save(stream);
                                    stream.Close();
                                    continue;
                                }
                                else
                                {
                                    // Any other value is a reference handed to the parser; on
                                    // success the attribute is overwritten with the path it
                                    // resolves to.
                                    StringBuilder strImage = null;

                                    StringBuilder sbBaseUri = new StringBuilder(m_xmlImageSource.Value);
                                    // GPResult.FAILED is not going to get executed if the
                                    //  1. Two dashes are missing from file name inside the XPS document
                                    //  2. Relationship entries are missing from the source XPS file 
                                    //          For this case, file name inside the XPS document won't map with 
                                    //          listed relationship entries inside the original source XPS
                                    if (GPResult.FAILED(gpResult = GPXamlParser.ResolvePath(sbBaseUri, string.Empty, out strImage)))
                                    {
                                        // The loop still goes on with the next attribute, and the
                                        // S_OK set after the loop replaces this E_FAIL.
                                        gpResult.ErrorCode = GPResult.E_FAIL;
                                    }
                                    else
                                        GPXmlNode.Attributes[i].Value = strImage.ToString();
                                }
                                continue;
                        }
                    }
                    // An ImageBrush.Transform child element is read after the attributes, so it
                    // wins over a Transform attribute when both are present.
                    for (int i = 0; i < GPXmlNode.ChildNodes.Count; i++)
                    {
                        // The child element node itself is stored; GetTransform hands that node to
                        // GPFPMatrixTransform.
                        if (GPXmlNode.ChildNodes[i].LocalName == "ImageBrush.Transform")
                            m_xmlRenderTransform = GPXmlNode.ChildNodes[i];
                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                // Any exception, from the file system, the imaging codecs or string indexing, ends
                // Init with E_EXCEPTION; fields set before it keep their values.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        #region IGPFPBrush Members

        /// <summary>
        /// Unlike the other getters, this one checks its node first: it returns S_FALSE when there
        /// is no Opacity attribute and either the markup was asked for or no value was set.
        /// </summary>
        public GPResult GetOpacity(bool readFromSource, out double opacity)
        {
            GPResult gpResult = new GPResult();

            // 1.0 is what callers get on S_FALSE, an exception or a read failure.
            opacity = 1.0;

            try
            {
                // Example: with no attribute, SetOpacity(0.5) then GetOpacity(false) gives 0.5 and
                // S_OK, while GetOpacity(true) gives 1.0 and S_FALSE.
                if (null == m_xmlOpacity && (readFromSource || double.IsNaN(m_dOpacity)))
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                }
                else
                {
                    // A set value wins unless readFromSource is true; otherwise the attribute is
                    // parsed, which also covers readFromSource false with nothing set.
                    if (!readFromSource && !double.IsNaN(m_dOpacity))
                    {
                        opacity = m_dOpacity;
                    }
                    else if (GPResult.FAILED(GPXamlParser.ReadOpacity(m_xmlOpacity, out opacity)))
                    {
                        // On a parse failure the S_OK below is skipped and the parser's result is
                        // discarded, so the caller gets the code a fresh GPResult starts with.
                        goto Cleanup;
                    }

                    gpResult.ErrorCode = GPResult.S_OK;
                }

            Cleanup:
                ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetOpacity(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public GPResult SetOpacity(double opacity)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Only the cache changes; the Opacity attribute keeps its markup value, so
                // GetOpacity(true) still returns that.
                m_dOpacity = opacity;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetOpacity(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// This getter does not test its node, so when the element has no Key attribute ReadXKey
        /// receives null and its result decides the outcome.
        /// </summary>
        public GPResult GetXKey(bool readFromSource, out string key)
        {
            GPResult gpResult = new GPResult();

            key = string.Empty;

            try
            {
                if (!readFromSource && null != m_strXKey)
                {
                    key = m_strXKey;
                }
                else if (GPResult.FAILED(GPXamlParser.ReadXKey(m_xmlXKey, out key)))
                {
                    // As in GetOpacity, a read failure skips S_OK and the parser's result is not
                    // returned.
                    goto Cleanup;
                }

                gpResult.ErrorCode = GPResult.S_OK;

            Cleanup:
                ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetXKey(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public GPResult SetXKey(String key)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Cache only; the Key attribute in the markup is not touched.
                m_strXKey = key;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetXKey(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Same pattern as GetXKey, with ReadViewBox reading m_xmlViewBox.
        /// </summary>
        public GPResult GetViewBox(bool readFromSource, out String viewBox)
        {
            GPResult gpResult = new GPResult();

            viewBox = string.Empty;

            try
            {
                if (!readFromSource && null != m_strViewBox)
                {
                    viewBox = m_strViewBox;
                }
                else if (GPResult.FAILED(GPXamlParser.ReadViewBox(m_xmlViewBox, out viewBox)))
                {
                    goto Cleanup;
                }

                gpResult.ErrorCode = GPResult.S_OK;

            Cleanup:
                ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetViewBox(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public GPResult SetViewBox(String viewBox)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // The cache is set before the node. When Init found no Viewbox attribute, the null
                // node throws and E_EXCEPTION is returned, but the cache keeps the new value.
                m_strViewBox = viewBox;
                // Writing the node keeps GetViewBox(true) and GetViewBox(false) in agreement,
                // unlike the cache-only setters.
                m_xmlViewBox.Value = viewBox;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetViewBox(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public GPResult GetViewPort(bool readFromSource, out string viewPort)
        {
            GPResult gpResult = new GPResult();

            viewPort = string.Empty;

            try
            {
                // A value given to SetViewPort wins unless readFromSource is true.
                if (!readFromSource && null != m_strViewPort)
                {
                    viewPort = m_strViewPort;
                }
                else if (GPResult.FAILED(GPXamlParser.ReadViewPort(m_xmlViewPort, out viewPort)))
                {
                    goto Cleanup;
                }

                gpResult.ErrorCode = GPResult.S_OK;

            Cleanup:
                ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetViewPort(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public GPResult SetViewPort(String viewPort)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Cache only; GetViewPort(true) still reads the original markup value.
                m_strViewPort = viewPort;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetViewPort(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public GPResult GetViewBoxUnits(bool readFromSource, out string viewBoxUnits)
        {
            GPResult gpResult = new GPResult();

            viewBoxUnits = string.Empty;

            try
            {
                // A value given to SetViewBoxUnits wins unless readFromSource is true; otherwise
                // ReadViewBoxUnits gets the node, which may be null.
                if (!readFromSource && null != m_strViewBoxUnits)
                {
                    viewBoxUnits = m_strViewBoxUnits;
                }
                else if (GPResult.FAILED(GPXamlParser.ReadViewBoxUnits(m_xmlViewBoxUnits, out viewBoxUnits)))
                {
                    goto Cleanup;
                }

                gpResult.ErrorCode = GPResult.S_OK;

            Cleanup:
                ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetViewBoxUnits(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public GPResult SetViewBoxUnits(String viewBoxUnits)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Cache only; the ViewboxUnits attribute is left as Init found it.
                m_strViewBoxUnits = viewBoxUnits;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetViewBoxUnits(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public GPResult GetViewPortUnits(bool readFromSource, out string viewPortUnits)
        {
            GPResult gpResult = new GPResult();

            viewPortUnits = string.Empty;

            try
            {
                if (!readFromSource && null != m_strViewPortUnits)
                {
                    viewPortUnits = m_strViewPortUnits;
                }
                else if (GPResult.FAILED(GPXamlParser.ReadViewPortUnits(m_xmlViewPortUnits, out viewPortUnits)))
                {
                    goto Cleanup;
                }

                gpResult.ErrorCode = GPResult.S_OK;

            Cleanup:
                ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetViewPortUnits(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public GPResult SetViewPortUnits(String viewPortUnits)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Cache only; GetViewPortUnits(true) still reads the markup.
                m_strViewPortUnits = viewPortUnits;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetViewPortUnits(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public GPResult GetTile(bool readFromSource, out String tile)
        {
            GPResult gpResult = new GPResult();

            tile = string.Empty;

            try
            {
                if (!readFromSource && null != m_strTile)
                {
                    tile = m_strTile;
                }
                else if (GPResult.FAILED(GPXamlParser.ReadTile(m_xmlTile, out tile)))
                {
                    goto Cleanup;
                }

                gpResult.ErrorCode = GPResult.S_OK;

            Cleanup:
                ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetTile(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public GPResult SetTile(String tile)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // The TileMode attribute is left unchanged; only GetTile(false) sees this value.
                m_strTile = tile;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetTile(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public GPResult GetImageSource(bool readFromSource, out string imageSource)
        {
            GPResult gpResult = new GPResult();

            imageSource = string.Empty;

            try
            {
                // After SetImageSource the cache and the node hold the same text, so both branches
                // agree; before it, the node holds the path Init resolved.
                if (!readFromSource && null != m_strImageSource)
                {
                    imageSource = m_strImageSource;
                }
                else if (GPResult.FAILED(GPXamlParser.ReadImageSource(m_xmlImageSource, out imageSource)))
                {
                    goto Cleanup;
                }

                gpResult.ErrorCode = GPResult.S_OK;

            Cleanup:
                ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetImageSource(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public GPResult SetImageSource(String imageSource)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // When Init found no ImageSource attribute, one is created on the element and
                // appended, so later reads from source find it; this needs GPXmlNode to be
                // non-null.
                if(null == m_xmlImageSource)
                {
                    m_xmlImageSource = GPXmlNode.OwnerDocument.CreateAttribute("ImageSource");
                    GPXmlNode.Attributes.Append(m_xmlImageSource as XmlAttribute);
                }

                m_xmlImageSource.Value = imageSource;
                m_strImageSource = imageSource;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetImageSource(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        public GPResult GetTransform(out GPFPMatrixTransform gPFPMatrixTransform)
        {
            GPResult gpResult = new GPResult();
            gPFPMatrixTransform = null;

            try
            {
                // The transform is created lazily on first call, from the Transform node Init
                // found (null when the markup has none), and then reused.
                if (null == m_gpFPRenderTransform)
                {
                    m_gpFPRenderTransform = new GPFPMatrixTransform(m_xmlRenderTransform, GPXamlParser);
                }

                gPFPMatrixTransform = m_gpFPRenderTransform;

                if (null != gPFPMatrixTransform)
                {
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetTransform(...) :- " + ex.ToString();
            }

            return gpResult;
        }
        public GPResult SetTransform(GPFPMatrixTransform gPFPMatrixTransform)
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Passing null clears the cached transform, so the next GetTransform rebuilds it
                // from the markup node.
                m_gpFPRenderTransform = gPFPMatrixTransform;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetTransform(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        public GPFPBrushType GetBrushType()
        {
            // Returns the image kind without looking at the markup.
            return GPFPBrushType.GPFPImage;
        }

        #endregion
    }
}
