/*
 * Tests for the page model. They parse a FixedPage into GPFPFixedPage, walk its elements with the
 * iterator, and read path properties and brushes. They also round-trip element and page Uids
 * through their encoders. Each test builds its own XmlDocument, so no state is shared between
 * tests. The expected values are traced by hand from the markup strings.
 */
using System.Xml;
using GPUTIL;
using MIREVO;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The page model parses a FixedPage, iterates and edits its elements, and the Uid codec
    /// reads back what was written.
    /// </summary>
    public class PageModelTests
    {
        /// <summary>
        /// Two top-level elements, a Path and a Canvas holding another Path, with an XML comment
        /// between them; the test expects neither the comment nor the nested Path to come out of
        /// the iterator.
        /// </summary>
        const string FixedPageXml =
            "<FixedPage xmlns=\"http://schemas.microsoft.com/xps/2005/06\" Width=\"816\" Height=\"1056\">" +
            "<Path Data=\"M 10,10 L 110,10 L 110,60 Z\" Fill=\"#FF000000\" />" +
            "<!-- a comment between elements -->" +
            "<Canvas><Path Data=\"M 0,0 L 5,5\" Stroke=\"#FFFF0000\" /></Canvas>" +
            "</FixedPage>";

        static GPFPFixedPage Parse(out XmlDocument xmlDocument)
        {
            // With XmlResolver null, loading fetches no external resources; FirstChild is the
            // FixedPage only because the string has no declaration or leading comment before it.
            xmlDocument = new XmlDocument() { XmlResolver = null };
            xmlDocument.LoadXml(FixedPageXml);
            return new GPFPFixedPage(xmlDocument.FirstChild, new GPFPXamlParser());
        }

        [Fact]
        public void ParsesIteratesAndWritesElementUids()
        {
            XmlDocument xmlDocument;
            GPFPFixedPage page = Parse(out xmlDocument);
            Assert.Equal(816, page.FixedPageWidth);
            Assert.Equal(1056, page.FixedPageHeight);

            IGPFPIterator iterator;
            // The method name is spelled as the page model declares it.
            Assert.False(GPResult.FAILED(page.GetIterartor(out iterator)));
            GPFPElement first, second, end;
            Assert.Equal(GPResult.S_OK, iterator.GetNextElement(out first).ErrorCode);
            Assert.Equal(GPResult.S_OK, iterator.GetNextElement(out second).ErrorCode);
            // The end of the page is reported as S_FALSE with a null element, checked by exact
            // ErrorCode rather than as a failure.
            Assert.Equal(GPResult.S_FALSE, iterator.GetNextElement(out end).ErrorCode);
            Assert.Equal(GPFPElementType.GPFPPath, first.GetElementType());
            Assert.Equal(GPFPElementType.GPFPCanvas, second.GetElementType());
            Assert.Null(end);

            GPFPProperties properties;
            Assert.False(GPResult.FAILED(first.GetProperties(out properties)));
            // A Path element's properties come back as the path-specific subtype; FillBrush below
            // relies on that cast.
            Assert.IsType<GPFPPathProperties>(properties);

            // A removed image element, requested by the user, with opacity 0.8, to be encoded into
            // a Uid string.
            GPElementUidStruct removed = new GPElementUidStruct();
            removed.ElementState = EElementState.eGPRemovedElement;
            removed.ElementType = EElementType.eImage;
            removed.RequestType = EElementRequestType.eUserRequest;
            removed.IsNonWhiteElement = true;
            removed.ElementOpacity = 0.8;
            string strUid;
            Assert.False(GPResult.FAILED(GPElementDecoderEncoder.EncodeElementUid(removed, out strUid)));
            // Setting Uid must write into the shared XmlDocument, which the Contains check on
            // OuterXml confirms.
            first.Uid = strUid;

            Assert.Equal(strUid, first.Uid);
            Assert.Contains(strUid, xmlDocument.OuterXml);
            GPElementUidStruct decoded;
            Assert.False(GPResult.FAILED(GPElementDecoderEncoder.DecodeElementUid(first.Uid, out decoded)));
            Assert.Equal(EElementState.eGPRemovedElement, decoded.ElementState);
            Assert.Equal(EElementType.eImage, decoded.ElementType);
            Assert.Equal(EElementRequestType.eUserRequest, decoded.RequestType);
            // The precision argument rounds both values to three decimals, so the encoding need
            // not keep 0.8 exactly.
            Assert.Equal(0.8, decoded.ElementOpacity, 3);

            // An element without a Uid decodes as an enabled, original element.
            Assert.False(GPResult.FAILED(GPElementDecoderEncoder.DecodeElementUid(second.Uid, out decoded)));
            Assert.Equal(EElementState.eGPEnabledElement, decoded.ElementState);
        }

        /// <summary>
        /// Goes from a Path element to its properties, then its fill, then its brush, asserting
        /// each step; the cast fails the test if the element is not a path.
        /// </summary>
        static IGPFPBrush FillBrush(GPFPElement path)
        {
            GPFPProperties properties;
            Assert.False(GPResult.FAILED(path.GetProperties(out properties)));
            GPFPFill fill;
            Assert.False(GPResult.FAILED(((GPFPPathProperties)properties).GetFill(out fill)));
            IGPFPBrush brush;
            Assert.False(GPResult.FAILED(fill.GetBrush(false, out brush)));
            return brush;
        }

        [Fact]
        public void BrushAndStrokeValuesComeFromTheMarkupOrTheSetter()
        {
            const string xps = "xmlns=\"http://schemas.microsoft.com/xps/2005/06\"";
            XmlDocument xmlDocument = new XmlDocument() { XmlResolver = null };
            // One Path with a dash list containing a doubled space and a linear gradient fill that
            // has no stops written.
            xmlDocument.LoadXml("<FixedPage " + xps + " Width=\"816\" Height=\"1056\">" +
                "<Path Data=\"M 0,0 L 5,5\" StrokeDashArray=\"2  3 4 5\"><Path.Fill><LinearGradientBrush StartPoint=\"0,0\" EndPoint=\"1,1\" /></Path.Fill></Path>" +
                "</FixedPage>");
            GPFPFixedPage page = new GPFPFixedPage(xmlDocument.FirstChild, new GPFPXamlParser());
            IGPFPIterator iterator;
            Assert.False(GPResult.FAILED(page.GetIterartor(out iterator)));
            GPFPElement gradientPath;
            Assert.Equal(GPResult.S_OK, iterator.GetNextElement(out gradientPath).ErrorCode);

            // A dash list with a doubled separator stays as written.
            IGPFPBrush brush = FillBrush(gradientPath);
            // Reading the fill brush must leave the path's other attributes as written;
            // DocumentElement.FirstChild is the Path.
            Assert.Equal("2  3 4 5", xmlDocument.DocumentElement.FirstChild.Attributes["StrokeDashArray"].Value);

            // Values set on brushes whose markup lacks them.
            GPFPLinearGradientBrush gradientBrush = Assert.IsType<GPFPLinearGradientBrush>(brush);
            var stops = new System.Collections.Generic.List<GPFPGradientStop>();
            // An empty stop list is set on a brush whose markup has none; Assert.Same then
            // requires the getter to return that same list instance, not a copy.
            Assert.False(GPResult.FAILED(gradientBrush.SetGradientStop(stops)));
            System.Collections.Generic.List<GPFPGradientStop> stopsRead;
            Assert.False(GPResult.FAILED(gradientBrush.GetGradientStop(false, out stopsRead)));
            Assert.Same(stops, stopsRead);

            // A VisualBrush built straight from a holder element that is never attached to the
            // document, to show the opacity setter works on markup lacking the attribute.
            XmlElement visualBrushHolder = xmlDocument.CreateElement("Path.Fill");
            visualBrushHolder.AppendChild(xmlDocument.CreateElement("VisualBrush"));
            GPFPVisualBrush visualBrush = new GPFPVisualBrush(visualBrushHolder, new GPFPXamlParser());
            double dOpacity;
            Assert.False(GPResult.FAILED(visualBrush.SetOpacity(0.1)));
            Assert.Equal(GPResult.S_OK, visualBrush.GetOpacity(false, out dOpacity).ErrorCode);
            // Exact equality: the opacity set is the value read back, with no rounding.
            Assert.Equal(0.1, dOpacity);
        }

        [Fact]
        public void PathDataKeepsEveryPointOfEachCommand()
        {
            // A start point written with a space, a vertical line with two values that runs into
            // the next letter, and a cubic curve ended by a space before that letter.
            GPFPPathGeometry geometry;
            // Segments expected, in order: V 30, V 40, L 50,60, C ending at 5,6, and L 7,8. That
            // makes five segments in one figure, as there is only one M.
            Assert.False(GPResult.FAILED(GPFPXamlParser.GetGeometryFromData("M 10 20 V 30 40L 50,60 C 1,2 3,4 5,6 L 7,8", 0, out geometry)));
            GPFPPathFigure figure = Assert.Single(geometry.PathFigureCollection);
            Assert.Equal(new System.Windows.Point(10, 20), figure.StartPoint);
            Assert.Equal(5, figure.GPFPSegmentCollection.Count);
            Assert.Equal(30, ((GPFPVerticalLine)figure.GPFPSegmentCollection[0]).Y);
            Assert.Equal(40, ((GPFPVerticalLine)figure.GPFPSegmentCollection[1]).Y);
            // Points[2] is the curve's end point, the third pair after C.
            Assert.Equal(new System.Windows.Point(5, 6), ((GPFPCubicBezierCurve)figure.GPFPSegmentCollection[3]).Points[2]);
            Assert.Equal(new System.Windows.Point(7, 8), ((GPFPLineSegment)figure.GPFPSegmentCollection[4]).LinePoint[0]);
        }

        [Fact]
        public void PageUidCarriesRemovedStateAndCounts()
        {
            // A removed, grayscale page with 3 images and 2 text items removed; all four values
            // must survive EncodePageUid and DecodePageUid unchanged.
            GPPageUIDStruct pageUid = new GPPageUIDStruct();
            pageUid.PageState = EPageState.eGPRemovedPage;
            pageUid.PageAppearance = EPageAppearance.eGPGrayScale;
            pageUid.RemovedImages = 3;
            pageUid.RemovedText = 2;
            string strUid;
            Assert.False(GPResult.FAILED(GPPageDecoderEncoder.EncodePageUid(pageUid, out strUid)));
            GPPageUIDStruct decoded;
            Assert.False(GPResult.FAILED(GPPageDecoderEncoder.DecodePageUid(strUid, out decoded)));
            Assert.Equal(EPageState.eGPRemovedPage, decoded.PageState);
            Assert.Equal(EPageAppearance.eGPGrayScale, decoded.PageAppearance);
            Assert.Equal(3, decoded.RemovedImages);
            Assert.Equal(2, decoded.RemovedText);
        }
    }
}
