/*
 * Turns a fixed-page element's colors to gray by luminance, editing its brushes in place.
 * ConvertElementToGrayScale picks the element kind and passes each fill or stroke brush to
 * ConvertBrush, which dispatches on brush type to the solid, gradient or image converters. Visual
 * brushes go instead to ConvertToGrayScale with their visual element. Solid and gradient colors
 * are rewritten as strings through ConvertColor. Image brushes are decoded, grayed pixel by pixel
 * in Convert2GrayScale, saved beside the source with "_G" before the extension, and re-pointed at
 * that copy. Most converters catch exceptions and store them as E_EXCEPTION in the GPResult they
 * return.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MIREVO;

namespace GPPreviewCode
{
    #region GPGrayScale
    public sealed partial class GPGrayScale
    {
        #region Constructor

        /// <summary>
        /// Private, so the class cannot be instantiated from outside; every method shown here is
        /// static.
        /// </summary>
        private GPGrayScale()
        {
        }

        #endregion

        #region Public Method(s)

        /// <summary>
        /// Converts one fixed-page child element to grayscale in place. Canvas elements are passed
        /// whole to ConvertToGrayScale; path elements have their fill and stroke brushes converted;
        /// glyph elements have only their fill brush converted. Any other element type returns the
        /// result of GetProperties unchanged.
        /// </summary>
        public static GPResult ConvertElementToGrayScale(GPFPElement gpFPChildElement)
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_FALSE);
            try
            {
                // Get the element properties.
                GPFPProperties _gpFPProperties = null;

                // The same properties object is cast below to path or glyph properties according
                // to GetElementType. If the element type and its property class do not match, the
                // cast throws InvalidCastException, which the catch turns into E_EXCEPTION.
                if (!GPResult.FAILED(gpResult = gpFPChildElement.GetProperties(out _gpFPProperties)))
                {
                    if (GPFPElementType.GPFPCanvas == gpFPChildElement.GetElementType())
                    {
                        // The whole canvas is handed to ConvertToGrayScale, and its result becomes
                        // this method's result.
                        if (GPResult.FAILED(gpResult = ConvertToGrayScale(gpFPChildElement)))
                        {

                        }

                    }
                    else if (GPFPElementType.GPFPPath == gpFPChildElement.GetElementType())
                    {
                        GPFPPathProperties _gpFPPathProperties = (GPFPPathProperties)_gpFPProperties;

                        GPFPFill gpFPFill = null;

                        // A failure while converting the fill returns at once, so the stroke is
                        // never reached. Failures in the stroke steps further down do not stop the
                        // method; they are only left in gpResult and returned at the end.
                        if (!GPResult.FAILED(gpResult = _gpFPPathProperties.GetFill(out gpFPFill)))
                        {
                            // A null fill means the path has no fill brush, and conversion moves
                            // straight on to the stroke.
                            if (null != gpFPFill)
                            {
                                IGPFPBrush igpFPbrush = null;
                                if (GPResult.FAILED(gpResult = gpFPFill.GetBrush(false, out igpFPbrush)))
                                {
                                    return gpResult;
                                }
                                //------------------------------------------------------
                                // Check for visual brush
                                //------------------------------------------------------
                                else if (igpFPbrush is GPFPVisualBrushProperties)
                                {
                                    // A visual brush holds nested content rather than colors. Its
                                    // visual element is therefore fetched and grayed as a whole
                                    // instead of going through ConvertBrush.
                                    GPFPVisualBrushVisualElement gpFPVisualBrushVisualElement;

                                    if (GPResult.FAILED(gpResult = gpFPFill.GetVisual(out gpFPVisualBrushVisualElement)))
                                    {
                                        return gpResult;
                                    }

                                    if (GPResult.FAILED(gpResult = ConvertToGrayScale(gpFPVisualBrushVisualElement)))
                                    {
                                        return gpResult;
                                    }
                                }
                                else if (GPResult.FAILED(gpResult = ConvertBrush(igpFPbrush)))
                                {
                                    return gpResult;
                                }
                            }

                            // Get the Stroke
                            GPFPStroke gpFPStroke = null;

                            // The stroke follows the same steps as the fill: a visual brush has
                            // its visual grayed, and any other brush goes through ConvertBrush.
                            if (!GPResult.FAILED(gpResult = _gpFPPathProperties.GetStroke(out gpFPStroke)))
                            {
                                if (null != gpFPStroke)
                                {
                                    IGPFPBrush igpFPbrush = null;

                                    if (!GPResult.FAILED(gpResult = gpFPStroke.GetBrush(false, out igpFPbrush)))
                                    {
                                        //------------------------------------------------------
                                        // Check for visual brush
                                        //------------------------------------------------------
                                        if (igpFPbrush is GPFPVisualBrushProperties)
                                        {
                                            GPFPVisualBrushVisualElement gpFPVisualBrushVisualElement;

                                            if (!GPResult.FAILED(gpResult = gpFPStroke.GetVisual(out gpFPVisualBrushVisualElement)))
                                            {
                                                if (GPResult.FAILED(gpResult = ConvertToGrayScale(gpFPVisualBrushVisualElement)))
                                                {

                                                }
                                            }
                                        }
                                        else if (GPResult.FAILED(gpResult = ConvertBrush(igpFPbrush)))
                                        {

                                        }
                                    }
                                }
                            }
                        }
                    }
                    else if (GPFPElementType.GPFPGlyph == gpFPChildElement.GetElementType())
                    {
                        // Glyphs have only their fill (foreground) brush converted; no stroke is
                        // read for them.
                        GPFPGlyphsProperties _gpFPGlyphsProperties = (GPFPGlyphsProperties)_gpFPProperties;

                        // Get the fill brush
                        GPFPFill gpFPFill = null;

                        if (!GPResult.FAILED(gpResult = _gpFPGlyphsProperties.GetFill(out gpFPFill)))
                        {
                            IGPFPBrush igpFPbrush = null;

                            if (null != gpFPFill) // Color,Gradiant or visual for foreground
                            {
                                if (!GPResult.FAILED(gpResult = gpFPFill.GetBrush(false, out igpFPbrush)))
                                {
                                    //------------------------------------------------------
                                    // Check for visual brush
                                    //------------------------------------------------------
                                    if (igpFPbrush is GPFPVisualBrushProperties)
                                    {
                                        GPFPVisualBrushVisualElement gpFPVisualBrushVisualElement;

                                        if (!GPResult.FAILED(gpResult = gpFPFill.GetVisual(out gpFPVisualBrushVisualElement)))
                                        {
                                            if (GPResult.FAILED(gpResult = ConvertToGrayScale(gpFPVisualBrushVisualElement)))
                                            {
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // The outcome of ConvertBrush stays in gpResult and is
                                        // what the method returns.
                                        GPResult.FAILED(gpResult = ConvertBrush(igpFPbrush));
                                    }
                                }
                            }
                        }

                    }
                }
            }
            catch (Exception ex)
            {
                // An exception anywhere in the branches, including a failed cast, replaces the
                // result with E_EXCEPTION and the exception text.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPGrayScale_ConvertElementToGrayScale(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        #endregion

        #region Private Method(s)

        /// <summary>
        /// Dispatches on the runtime type of the brush. A brush that is none of the four handled
        /// types, or a null brush, leaves the freshly constructed GPResult as the return value.
        /// </summary>
        private static GPResult ConvertBrush(IGPFPBrush igpFPbrush)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (igpFPbrush is GPFPSolidColorBrush)
                {
                    if (GPResult.FAILED(gpResult = ConvertSolidColorBrush(igpFPbrush as GPFPSolidColorBrush)))
                    {
                    }
                }
                else if (igpFPbrush is GPFPLinearGradientBrush)
                {
                    if (GPResult.FAILED(gpResult = ConvertLinearGradientBrush(igpFPbrush as GPFPLinearGradientBrush)))
                    {
                        return gpResult;
                    }
                }
                else if (igpFPbrush is GPFPRadialGradientBrush)
                {
                    if (GPResult.FAILED(gpResult = ConvertRadialGradientBrush(igpFPbrush as GPFPRadialGradientBrush)))
                    {
                    }
                }
                else if (igpFPbrush is GPFPImageBrush)
                {
                    GPResult.FAILED(gpResult = ConvertImageBrush(igpFPbrush as GPFPImageBrush));
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPGrayScale_ConvertBrush(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Reads the color string, converts it with ConvertColor and writes the gray string back. A
        /// failure at either of the first two steps skips SetColor. This method has no catch of its
        /// own, so an exception here reaches the catch in ConvertBrush.
        /// </summary>
        private static GPResult ConvertSolidColorBrush(GPFPSolidColorBrush gpFPsolidColorBrush)
        {
            GPResult gpResult = new GPResult();
            string sColor;
            if (!GPResult.FAILED(gpResult = gpFPsolidColorBrush.GetColor(false, out sColor)))
            {
                string sGryColor;
                if (!GPResult.FAILED(gpResult = ConvertColor(sColor, out sGryColor)))
                {
                    GPResult.FAILED(gpResult = gpFPsolidColorBrush.SetColor(sGryColor));

                }
            }
            return gpResult;
        }

        /// <summary>
        /// Handles "#" hex strings of six or eight digits and "sc#" strings of three or four
        /// comma-separated numbers. It applies the weights 0.299, 0.587 and 0.114 to red, green and
        /// blue, and carries the alpha over unchanged.
        /// </summary>
        private static GPResult ConvertColor(string strColor, out string strGrayColor)
        {
            GPResult gpResult = new GPResult();
            strGrayColor = string.Empty;
            try
            {
                if (strColor.StartsWith("#", StringComparison.OrdinalIgnoreCase))
                {
                    int iR, iG;
                    int iB = 0;
                    int iAlpha = 255;

                    // Drops the leading '#', so "#80FF0000" becomes "80FF0000".
                    strColor = strColor.Substring(1, strColor.Length - 1); //Remove '#' as the img has "#"

                    // Eight digits are read as AARRGGBB: the first pair is the alpha (0x80 = 128
                    // in the example) and is then removed, leaving "FF0000". With six digits,
                    // alpha stays at 255.
                    if (8 == strColor.Length)   // It is Hex color code so it can have 8 digit
                    {
                        iAlpha = (Convert.ToInt32(strColor.Substring(0, 2), 16)); ;
                        strColor = strColor.Remove(0, 2);
                    }

                    // Each pair is parsed in base 16. A pair that is not hex makes Convert.ToInt32
                    // throw, and the catch reports it as E_EXCEPTION.
                    iR = (Convert.ToInt32(strColor.Substring(0, 2), 16)); ;
                    iG = (Convert.ToInt32(strColor.Substring(2, 2), 16));
                    iB = (Convert.ToInt32(strColor.Substring(4, 2), 16));

                    // Using the luminanace value 
                    double dGray = (iR * 0.299) + (iG * 0.587) + (iB * 0.114); // This value is in float.

                    // Use Color framework in WPF.
                    Color clrGray = Color.FromArgb((byte)iAlpha, (byte)dGray, (byte)dGray, (byte)dGray);
                    // Color.ToString gives the #AARRGGBB form. For "#80FF0000", gray = 255 × 0.299
                    // = 76.245, which the byte cast truncates to 76 (0x4C), giving "#804C4C4C".
                    strGrayColor = clrGray.ToString();
                }
                else if (strColor.StartsWith("sc#", StringComparison.OrdinalIgnoreCase))
                {
                    double dR = 0.0F;
                    double dG = 0.0F;
                    double dB = 0.0F;
                    double dA = 1.0F;

                    string[] strRGBvalues = null;

                    // The text after "sc#" is split on commas, so "sc#1, 0.5, 0.2, 0" gives four
                    // parts with alpha first. NumberStyles.Number accepts the leading spaces each
                    // part keeps after the split.
                    strRGBvalues = strColor.Substring(3).Trim().Split(',');

                    if (4 == strRGBvalues.Length)
                    {
                        // Parsing uses the invariant culture, so '.' is the decimal separator
                        // whatever the machine's locale.
                        if (!double.TryParse(strRGBvalues[0], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dA))
                        {
                            gpResult.ErrorMessage = "GPGrayScale_ConvertColor---- The value is not a\"" + strRGBvalues[0] + "\" is not a valid double value.";
                            return gpResult;
                        }
                        else if (!double.TryParse(strRGBvalues[1], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dR))
                        {
                            gpResult.ErrorMessage = "GPGrayScale_ConvertColor---- The value is not a\"" + strRGBvalues[1] + "\" is not a valid double value.";
                            return gpResult;
                        }
                        else if (!double.TryParse(strRGBvalues[2], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dG))
                        {
                            gpResult.ErrorMessage = "GPGrayScale_ConvertColor---- The value is not a\"" + strRGBvalues[2] + "\" is not a valid double value.";
                            return gpResult;
                        }
                        else if (!double.TryParse(strRGBvalues[3], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dB))
                        {
                            gpResult.ErrorMessage = "GPGrayScale_ConvertColor---- The value is not a\"" + strRGBvalues[3] + "\" is not a valid double value.";
                            return gpResult;
                        }
                        else
                        {
                            // Using the luminanace value 
                            double dGray = (dR * 0.299) + (dG * 0.587) + (dB * 0.114);

                            // Example: R = 0.5, G = 0.2, B = 0 gives 0.1495 + 0.1174 + 0 = 0.2669
                            // for all three channels, with the parsed alpha kept.
                            Color clrGray = Color.FromScRgb((float)dA, (float)dGray, (float)dGray, (float)dGray);
                            strGrayColor = clrGray.ToString();
                        }
                    }
                    else if (3 == strRGBvalues.Length)
                    {
                        // With three parts there is no alpha value, so dA keeps its initial 1.0
                        // (fully opaque).
                        if (!double.TryParse(strRGBvalues[0], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dR))
                        {
                            gpResult.ErrorMessage = "GPGrayScale_ConvertColor---- The value is not a\"" + strRGBvalues[0] + "\" is not a valid double value.";
                            return gpResult;
                        }
                        else if (!double.TryParse(strRGBvalues[1], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dG))
                        {
                            gpResult.ErrorMessage = "GPGrayScale_ConvertColor---- The value is not a\"" + strRGBvalues[1] + "\" is not a valid double value.";
                            return gpResult;
                        }
                        else if (!double.TryParse(strRGBvalues[2], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out dB))
                        {
                            gpResult.ErrorMessage = "GPGrayScale_ConvertColor---- The value is not a\"" + strRGBvalues[2] + "\" is not a valid double value.";
                            return gpResult;
                        }
                        else
                        {
                            // Using the luminanace value 
                            double dGray = (dR * 0.299) + (dG * 0.587) + (dB * 0.114);

                            Color clrGray = Color.FromScRgb((float)dA, (float)dGray, (float)dGray, (float)dGray);
                            strGrayColor = clrGray.ToString();
                        }
                    }
                }
                // Success is set only once the parsing branches have finished. Any branch that
                // hits a parse failure has already returned before this point.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPGrayScale_ConvertColor(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Converts each gradient stop's color with ConvertColor, then hands the list back through
        /// SetGradientStop. The loop stops at the first stop that fails to convert, so stops before
        /// it are gray and stops after it keep their color. An empty list skips the loop, and
        /// SetGradientStop is still called.
        /// </summary>
        private static GPResult ConvertLinearGradientBrush(GPFPLinearGradientBrush gpFPlinearGradientBrush)
        {
            GPResult gpResult = new GPResult();
            try
            {
                List<GPFPGradientStop> gpFPgradientStopCollections;

                if (!GPResult.FAILED(gpResult = gpFPlinearGradientBrush.GetGradientStop(false, out gpFPgradientStopCollections)))
                {
                    int iCount = gpFPgradientStopCollections.Count;
                    string sGrayColor;

                    for (int iIndex = 0; iIndex < iCount; iIndex++)
                    {
                        GPFPGradientStop tmploGPFPGradientStop = gpFPgradientStopCollections[iIndex];
                        if (GPResult.FAILED(gpResult = ConvertColor(tmploGPFPGradientStop.Color, out sGrayColor)))
                        {
                            break;
                        }
                        tmploGPFPGradientStop.Color = sGrayColor;
                    }
                    GPResult.FAILED(gpResult = gpFPlinearGradientBrush.SetGradientStop(gpFPgradientStopCollections));
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPGrayScale_ConvertLinearGradientBrush(...) :- " + ex.ToString();

            }
            return gpResult;
        }

        /// <summary>
        /// Follows the same steps as ConvertLinearGradientBrush, applied to the radial brush's
        /// gradient stops.
        /// </summary>
        private static GPResult ConvertRadialGradientBrush(GPFPRadialGradientBrush gpFPradialGradientBrush)
        {
            GPResult gpResult = new GPResult();
            try
            {
                List<GPFPGradientStop> gpFPgradientStopCollections;

                if (!GPResult.FAILED(gpResult = gpFPradialGradientBrush.GetGradientStop(false, out gpFPgradientStopCollections)))
                {
                    int iCount = gpFPgradientStopCollections.Count;
                    string sGryColor;

                    for (int iIndex = 0; iIndex < iCount; iIndex++)
                    {
                        GPFPGradientStop tmploGPFPGradientStop = gpFPgradientStopCollections[iIndex];
                        if (GPResult.FAILED(gpResult = ConvertColor(tmploGPFPGradientStop.Color, out sGryColor)))
                        {
                            break;
                        }
                        tmploGPFPGradientStop.Color = sGryColor;
                    }
                    GPResult.FAILED(gpResult = gpFPradialGradientBrush.SetGradientStop(gpFPgradientStopCollections));
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPGrayScale_ConvertRadialGradientBrush(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Produces a gray copy of the brush's image file next to the original and points the brush
        /// at it. If that copy already exists, it is reused without decoding again. An empty source
        /// leaves the brush unchanged.
        /// </summary>
        private static GPResult ConvertImageBrush(GPFPImageBrush gpFPimageBrush)
        {
            GPResult gpResult = new GPResult();
            try
            {
                string sSource;

                if (!GPResult.FAILED(gpResult = gpFPimageBrush.GetImageSource(false, out sSource)) && !string.IsNullOrEmpty(sSource))
                {
                    Uri uri = new Uri(sSource.ToUpperInvariant());
                    string sImageName = uri.LocalPath;

                    if (!string.IsNullOrEmpty(sImageName))
                    {
                        string sTmpFileName = uri.LocalPath;
                        // Inserts "_G" before the last dot, so "C:\IMG\PHOTO.PNG" becomes
                        // "C:\IMG\PHOTO_G.PNG". A path with no dot gives index -1, Insert throws,
                        // and the method ends in the catch.
                        sImageName = sImageName.Insert(sImageName.LastIndexOf('.'), "_G");

                        // An existing gray copy is reused, so each image file is decoded and
                        // converted only once.
                        if (File.Exists(sImageName))
                        {
                            if (GPResult.FAILED(gpResult = gpFPimageBrush.SetImageSource(sImageName)))
                            {
                            }
                        }
                        else
                        {
                            BitmapDecoder bitmapDecoder = null;
                            BitmapEncoder bitmapEncoder = null;

                            // Create a filestream to open the image.
                            using (Stream stImageStream = new FileStream(uri.LocalPath, System.IO.FileMode.Open, System.IO.FileAccess.Read))
                            {

                            // Decoders and encoders are chosen in matching pairs, so the gray copy
                            // is written in the same format as the source.
                            if (sTmpFileName.Contains(".tif") || sTmpFileName.Contains(".tiff") || sTmpFileName.Contains(".TIF") || sTmpFileName.Contains(".TIFF"))
                            {
                                bitmapDecoder = new TiffBitmapDecoder(stImageStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

                                bitmapEncoder = new TiffBitmapEncoder();


                            }
                            else if (sTmpFileName.Contains(".wdp") || sTmpFileName.Contains(".WDP"))
                            {
                                bitmapDecoder = new WmpBitmapDecoder(stImageStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

                                bitmapEncoder = new WmpBitmapEncoder();

                            }
                            else if (sTmpFileName.Contains(".bmp") || sTmpFileName.Contains(".BMP"))
                            {
                                bitmapDecoder = new BmpBitmapDecoder(stImageStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

                                bitmapEncoder = new BmpBitmapEncoder();

                            }
                            else if (sTmpFileName.Contains(".jpg") || sTmpFileName.Contains(".JPG"))
                            {
                                bitmapDecoder = new JpegBitmapDecoder(stImageStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

                                bitmapEncoder = new JpegBitmapEncoder();

                            }
                            else if (sTmpFileName.Contains(".png") || sTmpFileName.Contains(".PNG"))
                            {
                                bitmapDecoder = new PngBitmapDecoder(stImageStream, BitmapCreateOptions.PreservePixelFormat, BitmapCacheOption.Default);

                                bitmapEncoder = new PngBitmapEncoder();

                            }
                            else
                            {
                                // An extension that matches none of the tests returns the
                                // GetImageSource result and writes no file.
                                return gpResult;
                            }

                            // Only the first frame is converted, so a multi-page TIFF yields a
                            // gray copy with a single frame.
                            if (bitmapDecoder.Frames.Count != 0)
                            {

                                BitmapSource bmSorceImage = Convert2GrayScale(bitmapDecoder.Frames[0]);

                                // Null means Convert2GrayScale does not handle the pixel format;
                                // the brush then keeps its original image.
                                if (null != bmSorceImage)
                                {

                                    BitmapFrame gmFrame = BitmapFrame.Create(bmSorceImage);

                                    bitmapEncoder.Frames.Add(gmFrame);

                                    // FileMode.Create overwrites any file already at the derived
                                    // "_G" path.
                                    FileStream stTmpstream = new FileStream(sImageName, System.IO.FileMode.Create);

                                    bitmapEncoder.Save(stTmpstream);

                                    stTmpstream.Close();

                                    // The brush is re-pointed only after the gray file has been
                                    // saved and its stream closed.
                                    GPResult.FAILED(gpResult = gpFPimageBrush.SetImageSource(sImageName));

                                }
                            }
                            }

                        }
                    }
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPGrayScale_ConvertImageBrush(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Returns a new bitmap with the same size, DPI and pixel format, where each pixel's three
        /// color bytes are set to their weighted gray. A null source or an unsupported format
        /// returns null.
        /// </summary>
        private static BitmapSource Convert2GrayScale(BitmapSource bitmapSource)
        {
            /*******************************************
             BGRA : Indexes 0,1,2,3
             ARGB : Indexes 3,2,1,0             
             ********************************************/
            int iFirstIndex = 0, iSecondIndex = 1, iThirdIndex = 2;

            if (null == bitmapSource)
            {
                return null;
            }

            // Only these BGR-ordered formats are accepted; any other format returns null.
            if (PixelFormats.Bgr101010 == bitmapSource.Format ||
                PixelFormats.Bgr24 == bitmapSource.Format ||
                PixelFormats.Bgr32 == bitmapSource.Format ||
                PixelFormats.Bgr555 == bitmapSource.Format ||
                PixelFormats.Bgr565 == bitmapSource.Format ||
                PixelFormats.Bgra32 == bitmapSource.Format ||
                PixelFormats.Pbgra32 == bitmapSource.Format)
            {
                // In these formats blue is byte 0, green byte 1 and red byte 2. The loop below
                // therefore applies the 0.299 red weight to index 2 and the 0.114 blue weight to
                // index 0.
                iFirstIndex = 2;
                iSecondIndex = 1;
                iThirdIndex = 0;
            }
            else
            {
                // This is unknown color combination.
                return null;
            }

            // Calculate stride of source.
            int iStride = (bitmapSource.Format.BitsPerPixel + 7) / 8;

            // Check for the image format
            if (3 > iStride)
            {
                // Fewer than three bytes per pixel cannot hold separate B, G and R bytes. The
                // 16-bit Bgr555 and Bgr565 formats stop here with null, because (16 + 7) / 8 = 2.
                return null;
            }

            // Stride of target.
            int iGrayStride = bitmapSource.PixelWidth * iStride;

            // Initialize arrays.
            int iSize = iGrayStride * bitmapSource.PixelHeight;
            // Example: a 100 × 50 Bgra32 image has (32 + 7) / 8 = 4 bytes per pixel, a row stride
            // of 100 × 4 = 400 and a buffer of 20,000 bytes. The row stride is the width times
            // bytes per pixel, with no row padding.
            byte[] pixelBuffer = new byte[iSize];

            // Copy image to buffer.
            bitmapSource.CopyPixels(pixelBuffer, iGrayStride, 0);

            // Convert from RGB to gray
            for (int i = 0; i < iSize; i += iStride)
            {
                // Delete Saturation and Hue
                // if R=G=B then gray
                double _gray = (pixelBuffer[i + iThirdIndex] * 0.114)
                        + (pixelBuffer[i + iSecondIndex] * 0.587)
                        + (pixelBuffer[i + iFirstIndex] * 0.299);

                // R = G = B = Gray
                pixelBuffer[i + iThirdIndex] = pixelBuffer[i + iSecondIndex] = pixelBuffer[i + iFirstIndex] = (byte)_gray;
            }

            // Create Bitmap
            BitmapSource grayBmpSource = BitmapSource.Create(bitmapSource.PixelWidth, bitmapSource.PixelHeight,
            bitmapSource.DpiX, bitmapSource.DpiY, bitmapSource.Format, null, pixelBuffer, iGrayStride);

            // The new bitmap is built from the modified buffer with the source format and no
            // palette. The loop never writes the fourth byte of each pixel, so Bgra32 alpha
            // carries over unchanged.
            return grayBmpSource;
        }

        #endregion
    }
    #endregion
}
