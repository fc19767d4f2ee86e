using System.Collections.Generic;
using System.Windows;
using GPUTIL;
using MIREVO;

namespace GPPreviewCode
{
    /// <summary>
    /// Walks of a parsed page (GPFPFixedPage): its elements, the canvases and visual-brush visuals
    /// inside it, the content box, and the cleaning and grayscale conversion before printing.
    /// </summary>
    partial class GPFixedPageHelper
    {
        /// <summary>
        /// The child elements of a page, canvas or visual-brush visual, read into a list so the
        /// caller may change the collection; other elements have none (S_FALSE).
        /// </summary>
        internal static GPResult GetChildren(GPFPElement gpFPElement, out List<GPFPElement> children)
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_FALSE);
            IGPFPIterator igpFPIterator = null;
            children = new List<GPFPElement>();
            if (gpFPElement is GPFPFixedPage)
                gpResult = ((GPFPFixedPage)gpFPElement).GetIterartor(out igpFPIterator);
            else if (gpFPElement is GPFPCanvasElement)
                gpResult = ((GPFPCanvasElement)gpFPElement).GetIterartor(out igpFPIterator);
            else if (gpFPElement is GPFPVisualBrushVisualElement)
                gpResult = ((GPFPVisualBrushVisualElement)gpFPElement).GetIterartor(out igpFPIterator);

            GPFPElement gpFPChild;
            while ((null != igpFPIterator) && !GPResult.FAILED(gpResult = igpFPIterator.GetNextElement(out gpFPChild)) && (null != gpFPChild))
            {
                children.Add(gpFPChild);
            }
            return gpResult;
        }

        private static GPResult RemoveChild(GPFPElement gpFPParent, GPFPElement gpFPChild)
        {
            if (gpFPParent is GPFPFixedPage)
                return ((GPFPFixedPage)gpFPParent).Remove(gpFPChild);
            if (gpFPParent is GPFPCanvasElement)
                return ((GPFPCanvasElement)gpFPParent).Remove(gpFPChild);
            return ((GPFPVisualBrushVisualElement)gpFPParent).Remove(gpFPChild);
        }

        /// <summary>
        /// Before printing: elements the filters marked removed are taken out (all are kept for
        /// Print all), and the kept ones lose their GP marks.
        /// </summary>
        internal static GPResult CleanElements(GPFPElement gpFPElement, bool bIsPrintAll)
        {
            List<GPFPElement> children;
            GPResult gpResult = GetChildren(gpFPElement, out children);
            foreach (GPFPElement gpFPChild in children)
            {
                GPElementUidStruct gpElementUid;
                if (GPResult.FAILED(gpResult = GPElementDecoderEncoder.DecodeElementUid(gpFPChild.Uid, out gpElementUid)))
                    break;
                if (!bIsPrintAll && (EElementState.eGPRemovedElement == gpElementUid.ElementState))
                    gpResult = RemoveChild(gpFPElement, gpFPChild);
                else if (!GPResult.FAILED(gpResult = CleanElements(gpFPChild, bIsPrintAll)))
                    gpResult = gpFPChild.RemoveUid();
                if (GPResult.FAILED(gpResult))
                    break;
            }
            return gpResult;
        }

        /// <summary>
        /// Parses every element of the page (properties included) once, so later readers of the
        /// page find it built.
        /// </summary>
        internal static GPResult IterateElements(GPFPElement gpFPElement)
        {
            List<GPFPElement> children;
            GPResult gpResult = GetChildren(gpFPElement, out children);
            foreach (GPFPElement gpFPChild in children)
            {
                GPFPProperties gpFPProperties;
                if (GPResult.FAILED(gpResult = gpFPChild.GetProperties(out gpFPProperties)) ||
                    GPResult.FAILED(gpResult = IterateElements(gpFPChild)))
                    break;
            }
            return gpResult;
        }

        /// <summary>
        /// The page bounds of all paths and glyph runs into dMinX/dMinY/dMaxX/dMaxy (all 0 for a
        /// page with none).
        /// </summary>
        private GPResult GetFixedPageContentBox(GPFPFixedPage gpFP)
        {
            Rect rectContent = Rect.Empty;
            GPResult gpResult = UniteContentBox(gpFP, ref rectContent);
            if (rectContent.IsEmpty)
                rectContent = new Rect(0, 0, 0, 0);
            dMinX = rectContent.Left;
            dMinY = rectContent.Top;
            dMaxX = rectContent.Right;
            dMaxy = rectContent.Bottom;
            return gpResult;
        }

        private static GPResult UniteContentBox(GPFPElement gpFPElement, ref Rect rectContent)
        {
            List<GPFPElement> children;
            GPResult gpResult = GetChildren(gpFPElement, out children);
            foreach (GPFPElement gpFPChild in children)
            {
                GPFPProperties gpFPProperties;
                Rect rect = Rect.Empty;
                if (GPResult.FAILED(gpResult = gpFPChild.GetProperties(out gpFPProperties)))
                    break;
                if (gpFPChild is GPFPPathElement)
                    gpResult = ((GPFPPathProperties)gpFPProperties).GetTranformedPathRect((GPFPPathElement)gpFPChild, out rect);
                else if (gpFPChild is GPFPGlyphElement)
                    gpResult = ((GPFPGlyphsProperties)gpFPProperties).GetTransformedRect((GPFPGlyphElement)gpFPChild, out rect);
                else
                    gpResult = UniteContentBox(gpFPChild, ref rectContent);
                if (GPResult.FAILED(gpResult))
                    break;
                rectContent.Union(rect);
            }
            return gpResult;
        }
    }

    partial class GPPipelineSource
    {
        private static GPResult IterateElements(GPFPFixedPage gpFPFixedPage)
        {
            return GPFixedPageHelper.IterateElements(gpFPFixedPage);
        }
    }

    partial class GPPipelineXPSSource
    {
        private static GPResult IterateElements(GPFPFixedPage gpFPFixedPage)
        {
            return GPFixedPageHelper.IterateElements(gpFPFixedPage);
        }
    }

    partial class GPPrintHelperCommon
    {
        private static GPResult CleanFixedPage(GPFPFixedPage gpFPFixedPage, bool bIsPrintAll)
        {
            return GPFixedPageHelper.CleanElements(gpFPFixedPage, bIsPrintAll);
        }
    }

    public sealed partial class GPGrayScale
    {
        /// <summary>
        /// Converts every child of a page, canvas or visual-brush visual; canvases come back here.
        /// </summary>
        public static GPResult ConvertToGrayScale(GPFPElement gpFPElement)
        {
            List<GPFPElement> children;
            GPResult gpResult = GPFixedPageHelper.GetChildren(gpFPElement, out children);
            foreach (GPFPElement gpFPChild in children)
            {
                if (GPResult.FAILED(gpResult = ConvertElementToGrayScale(gpFPChild)))
                    break;
            }
            return gpResult;
        }
    }
}
