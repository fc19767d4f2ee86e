/*
 * Turns preview pages into PNG files and text into outline geometry, and checks whether the OS is
 * new enough for the print path. Both page converters get a FixedPage, either parsed from the
 * page's markup or the page's own, and pass it to SavePagePicture. That method lays the page out,
 * paints it on white at the given DPI and writes GPPage<index>.png into the job folder. The public
 * methods catch exceptions and return them as E_EXCEPTION results.
 */
using System;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Documents;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace MIREVO
{
    /// <summary>
    /// Page pictures for the page lists, text outlines for the About dialog and the OS check of
    /// the print path.
    /// </summary>
    public static class GPUtilityHelper
    {
        /// <summary>
        /// Windows 7 (6.1) or later: the XPS print path is there.
        /// </summary>
        public static bool IsWin7AndAbove()
        {
            // Version compares component by component, so 6.0 gives false while 6.1.7601 or 10.0
            // gives true; non-NT platforms give false whatever their version.
            return (Environment.OSVersion.Platform == PlatformID.Win32NT) && (Environment.OSVersion.Version >= new Version(6, 1));
        }

        /// <summary>
        /// Draws the page from its markup on this thread (a fresh visual, so the page may belong to
        /// any thread) into a PNG in the job folder.
        /// </summary>
        public static GPResult ConvertToBitmapPM(IGPFixedPage igpFP, uint unPageIndex, int nXDPI, int nYDPI, string strJobRootFolder, out string strFPImage)
        {
            GPResult gpResult = new GPResult();
            strFPImage = string.Empty;
            try
            {
                string strFixedPageXAML;
                if (!GPResult.FAILED(gpResult = igpFP.GetFixedPageXAML(out strFixedPageXAML)))
                {
                    // XamlReader.Parse builds a new FixedPage owned by the calling thread; if the
                    // markup's root is not a FixedPage, the cast throws and the catch below
                    // records it.
                    gpResult = SavePagePicture((FixedPage)XamlReader.Parse(strFixedPageXAML), igpFP, unPageIndex, nXDPI, nYDPI, strJobRootFolder, out strFPImage);
                }
            }
            catch (Exception ex)
            {
                // strFPImage is the caller's own variable, so a failure after SavePagePicture
                // named the file can leave the path set: callers should check the result, not the
                // path.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ConvertToBitmapPM(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Draws the page's own FixedPage (it must belong to this thread) into a PNG in the job
        /// folder.
        /// </summary>
        public static GPResult ConvertToBitmap(IGPFixedPage igpFP, uint unPageIndex, int nXDPI, int nYDPI, string strJobRootFolder, out string strFPImage)
        {
            GPResult gpResult = new GPResult();
            strFPImage = string.Empty;
            try
            {
                FixedPage fixedPage;
                if (!GPResult.FAILED(gpResult = igpFP.GetFixedPage(out fixedPage)))
                {
                    gpResult = SavePagePicture(fixedPage, igpFP, unPageIndex, nXDPI, nYDPI, strJobRootFolder, out strFPImage);
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "ConvertToBitmap(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Throws rather than returning a failure, so each caller's catch covers layout, rendering
        /// and file errors.
        /// </summary>
        private static GPResult SavePagePicture(FixedPage fixedPage, IGPFixedPage igpFP, uint unPageIndex, int nXDPI, int nYDPI, string strJobRootFolder, out string strFPImage)
        {
            Size size = new Size(igpFP.Width, igpFP.Height);
            // A page outside a window has no layout until it is measured and arranged at its own
            // size; rendering skips these steps' results otherwise.
            fixedPage.Measure(size);
            fixedPage.Arrange(new Rect(size));
            fixedPage.UpdateLayout();

            // The page size is in 1/96-inch units, scaled by the DPI and truncated: an 816 x 1056
            // page at 150 DPI gives 1275 x 1650 pixels. Math.Max keeps each side at least one
            // pixel.
            RenderTargetBitmap bitmap = new RenderTargetBitmap(Math.Max(1, (int)(size.Width * nXDPI / 96)), Math.Max(1, (int)(size.Height * nYDPI / 96)),
                                                               nXDPI, nYDPI, PixelFormats.Pbgra32);
            // Pbgra32 starts transparent, so a white sheet is rendered first and the page over it,
            // giving pages without their own background a white backdrop.
            DrawingVisual paper = new DrawingVisual();
            using (DrawingContext dc = paper.RenderOpen())
            {
                dc.DrawRectangle(Brushes.White, null, new Rect(size));
            }
            bitmap.Render(paper);
            bitmap.Render(fixedPage);

            // Invariant formatting keeps the digits culture-independent; File.Create replaces any
            // picture already made for that index.
            strFPImage = Path.Combine(strJobRootFolder, string.Format(CultureInfo.InvariantCulture, "GPPage{0}.png", unPageIndex));
            PngBitmapEncoder encoder = new PngBitmapEncoder();
            encoder.Frames.Add(BitmapFrame.Create(bitmap));
            using (FileStream fileStream = File.Create(strFPImage))
            {
                encoder.Save(fileStream);
            }
            return new GPResult(string.Empty, GPResult.S_OK);
        }

        /// <summary>
        /// The outline of a text, wrapped at dMaxWidth, for drawing as a Path.
        /// </summary>
        public static GPResult GetGeometryForText(string strText, FontFamily fontFamily, FontWeight fontWeight, double dEmSize, double dMaxWidth, out Geometry geometry)
        {
            GPResult gpResult = new GPResult();
            geometry = null;
            try
            {
                FormattedText formattedText = new FormattedText(strText, CultureInfo.CurrentUICulture, FlowDirection.LeftToRight,
                                                                new Typeface(fontFamily, FontStyles.Normal, fontWeight, FontStretches.Normal),
                                                                dEmSize, Brushes.Black);
                // Text longer than dMaxWidth wraps onto further lines; the outline starts at the
                // origin, leaving placement to whoever draws it.
                formattedText.MaxTextWidth = dMaxWidth;
                geometry = formattedText.BuildGeometry(new Point(0, 0));
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetGeometryForText(...) :- " + ex.ToString();
            }
            return gpResult;
        }
    }
}
