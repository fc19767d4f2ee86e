/*
 * Supplies converter-style methods for a WPF resource dictionary that turn printer entries and
 * duplex-mode strings into brushes, tooltips, images, column spans and visibility. Each method
 * takes the usual value, target type, parameter and culture arguments, and catches and logs
 * exceptions inside its body instead of letting them escape. The monochrome image and the font
 * brushes are loaded on first use and kept in fields, guarded by two initialization flags. The
 * three duplex images are cached the same way, guarded by null checks. ConvertToImage hands duplex
 * strings on to ConvertSelectionBoxToImage. The tooltip path locates the preview window once
 * through SetPreviewUI and then reads that window's printer combo box.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using MIREVO;
using TalriVo.Properties;

namespace TalriVo
{
    public partial class CommonResourceDictionary : ResourceDictionary
    {
        #region Fields

        // constant text block width used when the printer list text is displayed as file or an online printer instead of normal
        // constant text block width used in case of print icon
        //static restriction of width so that it appears in single line for printer name in combo box.
        private const double PRINTERTEXTBLOCKWIDTHFORFILEPRINTER = 273.75;
        /// <summary>
        /// Width, in device-independent units, above which a PrinterInfoCol name measured in
        /// ConvertToToolTip is considered cut off and gets a tooltip.
        /// </summary>
        private const double PRINTERTEXTBLOCKWIDTH = 175;
        /// <summary>
        /// Threshold used for a GPPrinterInfo value in ConvertToToolTip: a name wider than this at
        /// size 15 gets its full text as tooltip.
        /// </summary>
        private const double PRINTERTEXTBLOCKWIDTHFORCOMBOTEXT = 207;


        /// <summary>
        /// Monochrome label image, loaded once by InitResources and returned by ConvertToImage for
        /// printers that are not colour capable.
        /// </summary>
        private ImageSource _BWImageSource;

        private ImageSource _filePrinterImageSource;
        /// <summary>
        /// Cached preview window, filled by SetPreviewUI the first time ConvertToToolTip needs the
        /// combo box items.
        /// </summary>
        private PreviewUI m_previewUI;
        /// <summary>
        /// Duplex images, each null until SetDuplexImages loads it on the first request that finds
        /// it missing.
        /// </summary>
        private ImageSource m_LongEdgeImageSource;
        private ImageSource m_ShortEdgeImageSource;
        private ImageSource m_DuplexOffImageSource;

        /// <summary>
        /// Font brushes read from this dictionary by GetBrushResources and chosen per quality stamp
        /// in ConvertToFontColor.
        /// </summary>
        private SolidColorBrush _GreenFontBrush;
        private SolidColorBrush _RedFontBrush;
        private SolidColorBrush _YellowFontBrush;
        private SolidColorBrush _WhiteFontBrush;
        /// <summary>
        /// Set after the first InitResources call whether or not that load succeeded, so the image
        /// load is attempted only once.
        /// </summary>
        private bool m_isResourceInitialized;
        /// <summary>
        /// Set after the first GetBrushResources call regardless of its result, so the brushes are
        /// fetched only once.
        /// </summary>
        private bool m_isFontResourcesInitialized;

        #endregion

        #region Methods

        /// <summary>
        /// return the drop down background color
        /// </summary>
        private object ConvertToColor(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // The brush comes from the dictionary's own dropDownBackground entry, and every path
            // through this method, printer or not, returns this same brush.
            SolidColorBrush background = base["dropDownBackground"] as SolidColorBrush;
            try
            {
                GPPrinterInfo printerInfo = value as GPPrinterInfo;

                if (null == printerInfo)
                    return background;
            }
            catch (Exception ex)
            {
                GPResult.LogException("ConvertToColor(...):- " + ex.ToString());
            }
            return background;
        }

        /// <summary>
        /// get tooltip string
        /// </summary>
        private object ConvertToToolTip(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                string strPrinterName = string.Empty;
                PrinterInfoCol printerCol = null;
                GPPrinterInfo printerInfo = null;
                string param = parameter as string;

                // The parameter selects how value is read: PrinterInfo looks up the display name
                // in the preview combo box, PrinterInfoCol takes the name directly, and anything
                // else treats value itself as the name.
                switch (param)
                {
                    case "PrinterInfo":
                        printerInfo = value as GPPrinterInfo;
                        if (null != printerInfo)
                        {
                            // The preview window is resolved lazily; if it is not cached and
                            // SetPreviewUI fails, no lookup happens and the name stays empty.
                            if (null != m_previewUI || !GPResult.FAILED(SetPreviewUI()))
                            {
                                foreach (object item in m_previewUI.toolBar.ucCombocontrol.combo_Items.Items)
                                {
                                    PrinterInfoCol printerInfoCol = item as PrinterInfoCol;
                                    // Entries are matched on strPrinterUniqueName, and the first
                                    // match supplies the name shown in the list.
                                    if (null != printerInfoCol && printerInfoCol.PrinterInfo.strPrinterUniqueName == printerInfo.strPrinterUniqueName)
                                    {
                                        strPrinterName = printerInfoCol.PrinterName;
                                        break;
                                    }
                                }
                            }
                        }
                        break;
                    case "PrinterInfoCol":
                        printerCol = value as PrinterInfoCol;
                        if (null != printerCol)
                        {
                            strPrinterName = printerCol.PrinterName;
                        }
                        break;
                    default:
                        strPrinterName = value as string;
                        break;

                }
                
                // The name is measured as it would render in Segoe UI at size 15, so its width can
                // be compared with the fixed column widths.
                FormattedText text = new FormattedText(strPrinterName, culture, FlowDirection.LeftToRight, new Typeface("Segoe UI"), 15, Brushes.Black);
                // A tooltip is returned only when the name would be cut off: wider than 207 for a
                // GPPrinterInfo, or wider than 175 for a PrinterInfoCol. A PrinterInfoCol name
                // measuring 190 gets a tooltip, while a GPPrinterInfo name of that width does not;
                // otherwise null is returned and no tooltip shows.
                if ((null != printerInfo && text.Width > PRINTERTEXTBLOCKWIDTHFORCOMBOTEXT) ||
                    (PRINTERTEXTBLOCKWIDTH < text.Width && param.Equals("PrinterInfoCol")))
                    return strPrinterName;
            }

            catch (Exception ex)
            {
                GPResult.LogException("ConvertToToolTip(...) :- " + ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Returns the monochrome image or text for printers without colour support and null for
        /// colour printers. Any other non-null value is treated as a duplex key and turned into an
        /// image, and a null value yields null.
        /// </summary>
        public object ConvertToImage(object value, Type targetType, object parameter, CultureInfo culture)
        {
            object result = null;
            try
            {
                if (null != value)
                {
                    GPPrinterInfo printerInfo = value as GPPrinterInfo;
                    if (null != printerInfo)
                    {
                        // Loads the monochrome image on first use only.
                        if (!m_isResourceInitialized)
                        {
                            InitResources();
                            m_isResourceInitialized = true;
                        }
                        // An empty or missing parameter selects the image; any non-empty parameter
                        // selects the localized text instead.
                        string param = parameter as string;

                        // execute the below if the call is not from preview ui, but from 
                        // options ui
                        if (true == string.IsNullOrEmpty(param))
                        {
                            // return the black and white image for printers without colour
                            if (printerInfo.bIsColorCapable)
                                return result;
                            else
                                return _BWImageSource;
                        }

                        // execute the below if the call is from preview ui and not 
                        // from options ui
                        else
                        {
                            // return the black and white printer text for printers without colour
                            if (printerInfo.bIsColorCapable)
                                return result;
                            else
                                return GPStringResource.IDS_TEXT_BWPRINTER;
                        }
                    }
                    // duplex strings are mapped to their images
                    else
                    {
                        // Raw keys long_edge, short_edge and duplex_off are swapped for the
                        // localized strings that ConvertSelectionBoxToImage compares against,
                        // while a string that is already localized passes through unchanged.
                        string strValue = value as string;
                        switch (strValue)
                        {
                            //DUplex string passed will be displayed by ConvertSelectionBoxToImage
                            case "long_edge":
                                value = GPStringResource.IDS_DUPLEX_ONLONGEDGE;
                                break;
                            case "short_edge":
                                value = GPStringResource.IDS_DUPLEX_ONSHORTEDGE;
                                break;
                            case "duplex_off":
                                value = GPStringResource.IDS_DUPLEX_OFF;
                                break;
                        }
                        // The result is cast with as, so anything ConvertSelectionBoxToImage
                        // returns that is not an ImageSource, such as the value itself after an
                        // exception, becomes null here.
                        return ConvertSelectionBoxToImage(value, targetType, parameter, culture) as ImageSource;
                    }
                }
            }
            catch (Exception ex)
            {
                GPResult.LogException("ConvertToImage(...):- " + ex.ToString());
            }
            return result;
        }

        /// <summary>
        /// Returns 3 for a GPPrinterInfo entry and null for anything else, including a null value.
        /// </summary>
        private object ConvertToColumnSpan(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                GPPrinterInfo printerInfo = value as GPPrinterInfo;
                if (null != printerInfo)
                {
                    return 3;
                }
            }

            catch (Exception ex)
            {
                GPResult.LogException("ConvertToColumnSpan(...) :- " + ex.ToString());
            }
            return null;
        }

        /// <summary>
        /// Every path, including the exception path, returns Visibility.Visible, so the result does
        /// not depend on the value.
        /// </summary>
        private object ConvertToVisibility(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                GPPrinterInfo printerInfo = value as GPPrinterInfo;
                if (null != printerInfo)
                {
                    return Visibility.Visible;
                }
            }

            catch (Exception ex)
            {
                GPResult.LogException("ConvertToVisibility(...):- " + ex.ToString());
            }
            return Visibility.Visible;
        }

        /// <summary>
        /// after window loads, this function will set PreviewUI variable to current window
        /// </summary>
        private GPResult SetPreviewUI()
        {
            // Expects the main window's content to be a Grid whose first child is the preview
            // window; a missing grid or an empty child list throws, which is logged and reported
            // as S_FALSE.
            GPResult gpResult = new GPResult();
            try
            {
                Grid mainGrid = Application.Current.MainWindow.Content as Grid;
                m_previewUI = mainGrid.Children[0] as PreviewUI;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("SetPreviewUI(): " + ex.ToString());
            }
            return gpResult;
        }
        
        /// <summary>
        /// Set the corresponding duplex image to the head of thebox depend on the duplexmode selected
        /// </summary>
        public object ConvertSelectionBoxToImage(object value, Type targetType, object parameter, CultureInfo culture)
        {
            try
            {
                // A value that is not a string makes param null, so Equals throws; the exception
                // is logged and the original value is returned.
                string param = value as string;
                //string passed from converttoimage
                if (param.Equals(GPStringResource.IDS_DUPLEX_OFF))
                {
                    // SetDuplexImages loads every missing image at once, so a miss here also fills
                    // the other two caches.
                    if (null == m_DuplexOffImageSource)
                        GPResult.FAILED(SetDuplexImages());
                    return m_DuplexOffImageSource;
                }
                else if (param.Equals(GPStringResource.IDS_DUPLEX_ONSHORTEDGE))
                {
                    if (null == m_ShortEdgeImageSource)
                        GPResult.FAILED(SetDuplexImages());
                    return m_ShortEdgeImageSource;
                }
                else
                {
                    // Any string that is neither duplex off nor short edge, including unknown
                    // text, gets the long-edge image.
                    if (null == m_LongEdgeImageSource)
                        GPResult.FAILED(SetDuplexImages());
                    return m_LongEdgeImageSource;
                }
            }
            catch (Exception ex)
            {
                GPResult.LogException("ConvertSelectionBoxToImage(...):- " + ex.ToString());
            }
            return value;
        }

        /// <summary>
        /// Maps a printer's quality stamp to a font brush: FORMAL_BW_INCORRECT gives red,
        /// INFORMAL_BW_INCORRECT yellow and INFORMAL_GRAY_CORRECT green. Null is returned for
        /// non-printer values and for any other stamp.
        /// </summary>
        private object ConvertToFontColor(object value, Type targetType, object parameter, CultureInfo culture)
        {
            SolidColorBrush background = null;
            try
            {
                GPPrinterInfo printerInfo = value as GPPrinterInfo;
                if (null == printerInfo)
                    return background;

                // Brushes are fetched from the dictionary on first use only.
                if (!m_isFontResourcesInitialized)
                {
                    GetBrushResources();
                    m_isFontResourcesInitialized = true;
                }
                switch (printerInfo.eColorId)
                {
                    case QualityStamp.FORMAL_BW_INCORRECT:
                        background = _RedFontBrush;
                        break;
                    case QualityStamp.INFORMAL_BW_INCORRECT:
                        background = _YellowFontBrush;
                        break;
                    case QualityStamp.INFORMAL_GRAY_CORRECT:
                        background = _GreenFontBrush;
                        break;
                }
            }
            catch (Exception ex)
            {
                GPResult.LogException("ConvertToFontColor(...):- " + ex.ToString());
            }
            return background;
        }

        /// <summary>
        /// Initialises the black and white image resource
        /// </summary>
        private GPResult InitResources()
        {
            GPResult gpResult = new GPResult();
            try
            {

                // The image is taken from the Images folder of the GPPresentation assembly through
                // a pack URI.
                Uri bw = new Uri("Pack://application:,,,/GPPresentation;Component/Images/B&W_label.png", UriKind.RelativeOrAbsolute);
                BitmapImage bw_image = new BitmapImage();
                // Properties must be set between BeginInit and EndInit; the bitmap is created from
                // UriSource when EndInit runs.
                bw_image.BeginInit();
                // Nearest-neighbour scaling and aliased edges keep the small label sharp instead
                // of blurred when it is scaled.
                RenderOptions.SetBitmapScalingMode(bw_image, BitmapScalingMode.NearestNeighbor);
                RenderOptions.SetEdgeMode(bw_image, EdgeMode.Aliased);
                bw_image.UriSource = bw;
                bw_image.EndInit();
                _BWImageSource = bw_image;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("InitResources(...):" + ex.ToString());
            }
            return gpResult;
        }

        /// <summary>
        /// used to set the images for use to longedge, shortedge and duplex off cases
        /// </summary>
        /// <returns></returns>
        private GPResult SetDuplexImages()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // Each image is loaded only if its cache is still null, so a later call after an
                // exception loads only the images still missing.
                if (null == m_LongEdgeImageSource)
                {
                    BitmapImage longedge_image = new BitmapImage();
                    longedge_image.BeginInit();
                    RenderOptions.SetBitmapScalingMode(longedge_image, BitmapScalingMode.NearestNeighbor);
                    RenderOptions.SetEdgeMode(longedge_image, EdgeMode.Aliased);
                    Uri longedge = new Uri("Pack://application:,,,/GPPresentation;Component/Images/long_edge.png", UriKind.RelativeOrAbsolute);
                    longedge_image.UriSource = longedge;
                    longedge_image.EndInit();
                    m_LongEdgeImageSource = longedge_image;
                }
                if (null == m_ShortEdgeImageSource)
                {
                    BitmapImage shortedge_image = new BitmapImage();
                    shortedge_image.BeginInit();
                    RenderOptions.SetBitmapScalingMode(shortedge_image, BitmapScalingMode.NearestNeighbor);
                    RenderOptions.SetEdgeMode(shortedge_image, EdgeMode.Aliased);
                    Uri shortedge = new Uri("Pack://application:,,,/GPPresentation;Component/Images/short_edge.png", UriKind.RelativeOrAbsolute);
                    shortedge_image.UriSource = shortedge;
                    shortedge_image.EndInit();
                    m_ShortEdgeImageSource = shortedge_image;
                }
                if (null == m_DuplexOffImageSource)
                {
                    BitmapImage duplex_image = new BitmapImage();
                    duplex_image.BeginInit();
                    RenderOptions.SetBitmapScalingMode(duplex_image, BitmapScalingMode.NearestNeighbor);
                    RenderOptions.SetEdgeMode(duplex_image, EdgeMode.Aliased);
                    Uri duplex = new Uri("Pack://application:,,,/GPPresentation;Component/Images/duplex_off.png", UriKind.RelativeOrAbsolute);
                    duplex_image.UriSource = duplex;
                    duplex_image.EndInit();
                    m_DuplexOffImageSource = duplex_image;
                }
                // S_OK means all three caches are filled; an exception at any step skips the
                // remaining loads and reports S_FALSE.
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.S_FALSE;
                GPResult.LogException("SetDeuplexImages():" + ex.ToString());
            }
            return gpResult;
        }

        /// <summary>
        /// get various color brush resources
        /// </summary>
        private GPResult GetBrushResources()
        {
            GPResult gpResult = new GPResult();
            try
            {
                // A missing key yields a null brush, while an entry of another type throws at the
                // cast, leaving the later brushes unset; in that case the exception is only logged
                // and ErrorCode is not set here.
                _GreenFontBrush = (SolidColorBrush)base["GreenFontBrush"];
                _RedFontBrush = (SolidColorBrush)base["RedFontBrush"];
                _YellowFontBrush = (SolidColorBrush)base["YellowFontBrush"];
                _WhiteFontBrush = (SolidColorBrush)base["WhiteFontBrush"];
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                GPResult.LogException("GetBrushResources():- " + ex.ToString());
            }
            return gpResult;
        }

        #endregion
    }
}
