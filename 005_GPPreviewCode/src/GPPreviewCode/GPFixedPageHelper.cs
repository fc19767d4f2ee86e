/*
 * Fits a fixed page's content onto a printer's paper and printable area by computing one
 * scale-and-shift matrix and writing it into the page's XAML. ShrinkPageToPrinterMargin gets the
 * content bounds through GetFixedPageContentBox, which must succeed before the bounds fields are
 * read. It shrinks the page if the paper is smaller, shrinks again to fit the margin rectangle,
 * and shifts the content back inside it. The page is rewritten only when the combined matrix is
 * not the identity. ApplyTransformToFixedPage does the rewrite by wrapping the old content in a
 * transformed Canvas inside a fresh page of the same size. Both methods return failures as results
 * rather than throwing.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using MIREVO;

namespace GPPreviewCode
{
    partial class GPFixedPageHelper
    {
        #region Public Methods

        public GPResult ShrinkPageToPrinterMargin(IGPFixedPage igpFP, Rect PrinterMargin, Rect PrinterRect)
        {
            GPResult gpResult = new GPResult();

            try
            {
                GPFPFixedPage gpFP;
                
                gpResult = ((IGPFixedPageExt)igpFP).GetGPFPFixedPage(out gpFP);
                
                if (!GPResult.FAILED(gpResult))
                {
                    if (!GPResult.FAILED(gpResult = GetFixedPageContentBox(gpFP)))
                    {
                        // Content bounds, taken from the fields set by GetFixedPageContentBox, as
                        // origin plus width and height.
                        Rect rcContent = new Rect(dMinX, dMinY, (dMaxX - dMinX), (dMaxy - dMinY));

                        //matrix is used to scale down page confirm to printer paper during printer changed 
                        Matrix matrixScalePage = Matrix.Identity;

                        double dTranslateX = 0d;
                        double dTranslateY = 0d;

                        //To fit content to Page size when it is larger than Printer Page size.
                        if (PrinterRect.Width < gpFP.FixedPageWidth || PrinterRect.Height < gpFP.FixedPageHeight)
                        {
                            // One uniform factor for both axes, capped at 1 so the page is never
                            // enlarged. A page of 816x1056 on 612x792 paper gives min(0.75, 0.75)
                            // = 0.75.
                            double dMin = Math.Min(PrinterRect.Width / gpFP.FixedPageWidth, PrinterRect.Height / gpFP.FixedPageHeight);
                            dMin = dMin < 1d ? dMin : 1d;

                            matrixScalePage = new Matrix(dMin, 0d, 0d, dMin, dTranslateX, dTranslateY);
                            // The content rectangle is scaled too, so the margin fit below works
                            // on the already shrunk size.
                            rcContent.Transform(matrixScalePage);
                        }

                        // A second uniform factor fits the content into the printable rectangle,
                        // again capped at 1. Content 600 wide in a 576-wide margin gives 0.96 when
                        // the height ratio is larger.
                        double dMin1 = Math.Min( PrinterMargin.Width / rcContent.Width, PrinterMargin.Height / rcContent.Height);
                        dMin1 = dMin1 < 1d ? dMin1 : 1d;
                        rcContent.Scale(dMin1, dMin1);

                        // If rocontent outside Printable area.
                        if (rcContent.Left < PrinterMargin.Left || rcContent.Top < PrinterMargin.Top)
                        {
                            // A left or top edge outside the margin gives a positive shift equal
                            // to the overhang; a margin left of 18 with content left of 10 shifts
                            // by 8.
                            dTranslateX = ((PrinterMargin.Left - rcContent.Left) > 0d) ? (PrinterMargin.Left - rcContent.Left) : 0d;
                            dTranslateY = ((PrinterMargin.Top - rcContent.Top) > 0d) ? (PrinterMargin.Top - rcContent.Top) :0d;
                        }
                        if(rcContent.Right > PrinterMargin.Right || rcContent.Bottom > PrinterMargin.Bottom)
                        {
                            // An overhang on the right or bottom replaces the shift on that axis
                            // with a negative one. If both sides of an axis overhang, this one
                            // wins.
                            dTranslateX = ((PrinterMargin.Right - rcContent.Right) < 0d) ? (PrinterMargin.Right - rcContent.Right) : dTranslateX;
                            dTranslateY = ((PrinterMargin.Bottom - rcContent.Bottom) < 0d) ? (PrinterMargin.Bottom - rcContent.Bottom) : dTranslateY; 
                        }

                        Matrix matrix = new Matrix( dMin1, 0d, 0d, dMin1, dTranslateX, dTranslateY);
                        
                        // The page-to-paper scale is applied first, then the margin scale and
                        // shift.
                        matrix = Matrix.Multiply(matrixScalePage, matrix);

                        // An identity matrix means the content already fits, so the XAML is left
                        // untouched.
                        if (!Matrix.Identity.Equals(matrix))
                        {
                            GPResult.FAILED(gpResult = ApplyTransformToFixedPage(igpFP, matrix));
                        }
                    }
                }
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFixedPageHelper --- ShrinkPageToPrinterMargin(...) :- " + exp.ToString();
            }

            return gpResult;
        }

        //ApplyTransformToFixedPage
        public GPResult ApplyTransformToFixedPage(IGPFixedPage igpFP, Matrix matrix)
        {
            // Wraps the page's existing content in a Canvas that carries the matrix as its
            // RenderTransform.
            GPResult gpResult = new GPResult();

            try
            {
                String strXAML = String.Empty;
                XmlDocument xmlDoc = new XmlDocument();
                XmlNode xmlNode;
               
                if (!GPResult.FAILED(gpResult = igpFP.GetFixedPageXAML(out strXAML)))
                {
                    /*<FixedPage 
                     * xmlns="http://schemas.microsoft.com/winfx/2006/xaml/presentation" 
                     * xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml" Width="816" Height="1056">
                     * <FixedPage.Background>
                     */

                    strXAML = strXAML.Replace("<FixedPage", "<Canvas");
                    // Renaming the root to Canvas also renames its property elements, so
                    // FixedPage.Background becomes Canvas.Background and the old page can sit as a
                    // child element.
                    strXAML = strXAML.Replace("</FixedPage", "</Canvas");

                    xmlDoc.LoadXml(strXAML);
                    // Root attributes such as Width, Height and the namespace declarations are
                    // dropped before the Canvas is nested in the new page.
                    xmlDoc.DocumentElement.Attributes.RemoveAll();

                    // The clone belongs to xmlDoc, which is reused for the new page below, so
                    // AppendChild accepts it without an import.
                    xmlNode = xmlDoc.DocumentElement.Clone();

                    // Append Attribute
                    XmlAttribute xmlAttribute = xmlDoc.CreateAttribute("RenderTransform");

                    // Invariant culture writes the matrix as six comma-separated numbers with '.'
                    // decimals.
                    xmlAttribute.Value = matrix.ToString(CultureInfo.InvariantCulture);
                    xmlNode.Attributes.Append(xmlAttribute);

                    // A blank page of the same size supplies the new root element.
                    IGPFixedPage gpFixedPage = new GPFixedPage(igpFP.Width, igpFP.Height);

                    if (!GPResult.FAILED(gpResult = gpFixedPage.GetFixedPageXAML(out strXAML)))
                    {
                        xmlDoc.LoadXml(strXAML);
                        xmlDoc.DocumentElement.AppendChild(xmlNode);

                        // The rewritten XAML replaces the original page's XAML in place.
                        GPResult.FAILED(gpResult = igpFP.SetFixedPageXAML(xmlDoc.OuterXml));
                    }
                }
            }
            catch (Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GPFixedPageHelper_ApplyTransformToFixedPage(...) :- " + exp.ToString();
            }

            return gpResult;
        }
        #endregion

        #region Private Fields
        /// <summary>
        /// Content bounds read by ShrinkPageToPrinterMargin after GetFixedPageContentBox has filled
        /// them for the current page.
        /// </summary>
        private double dMinX;
        private double dMinY;
        private double dMaxX;
        private double dMaxy;
        #endregion
    }
}
