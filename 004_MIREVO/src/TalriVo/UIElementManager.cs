/*
 * Static helpers that work out where page elements sit and how large they are, and that gather,
 * filter and order those elements, reporting each outcome through a GPResult code. Two kinds of
 * element are handled. For WPF FrameworkElements, bounds come from VisualTreeHelper content bounds
 * combined with the render transforms of the chain of enclosing Canvas parents. For the GPFP
 * element tree, rects and corner points come from the glyph and path property objects and are then
 * passed through each enclosing GPFP canvas's transform and clip. Tree walkers descend from a
 * fixed page through nested canvases with an iterator and flatten the leaves into one list,
 * optionally keeping only glyphs, only paths, or elements whose decoded Uid marks them non-white.
 * The sort and edge methods then order those rects in the caller's own list or fold them into one
 * extreme value, and every method turns a caught exception into E_EXCEPTION with a tag string plus
 * the exception text in ErrorMessage.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Documents;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows;
using System.Windows.Controls;
using MIREVO;
using System.Globalization;

namespace TalriVo
{
    /// <summary>
    /// Holds no state: each method works only on its arguments and returns a GPResult, handing its
    /// real output back through out or ref parameters.
    /// </summary>
    public static class UIElementManager
    {
        /// <summary>
        /// Finds the combined render transform of the Canvas chain around an element, for
        /// GetElementBounds. When the parent Canvas sits inside another Canvas, GetCanvasPoint
        /// composes the whole chain. When the parent Canvas has no Canvas parent, only its own
        /// RenderTransform is used. When the parent is not a Canvas, CanvasTransform keeps whatever
        /// the caller passed in, which GetElementBounds sets to Transform.Identity.
        /// </summary>
        private static GPResult GetOffSetValues(FrameworkElement FrameworkElementObject, ref Transform CanvasTransform)
        {
            GPResult u32gpResult = new GPResult();
            try
            {
                if (FrameworkElementObject.Parent is Canvas)
                {
                    Canvas pCanvas = (Canvas)FrameworkElementObject.Parent;
                    // Only a Canvas nested in another Canvas needs the recursive composition; a
                    // failed code from GetCanvasPoint is returned at once.
                    if (pCanvas.Parent is Canvas)
                    {
                        u32gpResult = GetCanvasPoint(pCanvas, ref CanvasTransform);
                        if (GPResult.FAILED(u32gpResult)) return u32gpResult;
                    }
                    else
                    {
                        CanvasTransform = pCanvas.RenderTransform;
                    }
                }
                // Reached on every path without an exception, including the one where the parent
                // is not a Canvas and CanvasTransform was not touched.
                u32gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetOffsetValues ---- " + exp.ToString();
            }
            return u32gpResult;
        }

        /// <summary>
        /// Composes the RenderTransform of CanvasObject with those of all its Canvas ancestors,
        /// innermost first, and writes the product into CavasTransform as a new MatrixTransform. It
        /// recurses on the parent while the grandparent is still a Canvas, so for C1 inside C2
        /// inside C3 the result is C1·C2·C3. If CanvasObject has no Canvas parent, the ref argument
        /// is left as it was.
        /// </summary>
        private static GPResult GetCanvasPoint(Canvas CanvasObject, ref Transform CavasTransform)
        {
            GPResult u32gpResult = new GPResult();
            try
            {
                Canvas pCanvasParent = null;
                // pParentTransform is read from CanvasObject itself, so it is the inner transform
                // and becomes the left operand of the product below.
                Transform pParentTransform = CanvasObject.RenderTransform;
                if (CanvasObject.Parent is Canvas)
                {
                    pCanvasParent = (Canvas)CanvasObject.Parent;
                    Transform pParentCanvasTransform = pCanvasParent.RenderTransform;
                    // The recursive call replaces pParentCanvasTransform with the parent's
                    // transform already composed with every Canvas above it.
                    if (pCanvasParent.Parent is Canvas)
                    {
                        u32gpResult = GetCanvasPoint(pCanvasParent, ref pParentCanvasTransform);
                    }
                    // The six affine components are copied from Transform.Value into plain Matrix
                    // values, so the product works the same whatever concrete Transform type each
                    // canvas uses.
                    Matrix pMatrix = new Matrix();

                    pMatrix.M11 = pParentTransform.Value.M11;
                    pMatrix.M12 = pParentTransform.Value.M12;
                    pMatrix.M21 = pParentTransform.Value.M21;
                    pMatrix.M22 = pParentTransform.Value.M22;
                    pMatrix.OffsetX = pParentTransform.Value.OffsetX;
                    pMatrix.OffsetY = pParentTransform.Value.OffsetY;

                    Matrix pMatrix2 = new Matrix();

                    pMatrix2.M11 = pParentCanvasTransform.Value.M11;
                    pMatrix2.M12 = pParentCanvasTransform.Value.M12;
                    pMatrix2.M21 = pParentCanvasTransform.Value.M21;
                    pMatrix2.M22 = pParentCanvasTransform.Value.M22;
                    pMatrix2.OffsetX = pParentCanvasTransform.Value.OffsetX;
                    pMatrix2.OffsetY = pParentCanvasTransform.Value.OffsetY;

                    // WPF's Matrix.Multiply(a, b) applies a first and then b, so a point in
                    // CanvasObject's space is mapped by its own transform and then by the
                    // ancestors'. Example: an own scale of 2 and a parent translation of 5 in X
                    // give M11 = 2 and OffsetX = 5, so local x = 1 lands at 1·2 + 5 = 7.
                    CavasTransform = new MatrixTransform(Matrix.Multiply(pMatrix, pMatrix2));
                }
                u32gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetCanvasPont-----" + exp.ToString();
            }
            return u32gpResult;
        }

        /// <summary>
        /// Maps a path's rect out of its canvases by applying every enclosing GPFP canvas's
        /// transform and clip. ReturnRect is set only when the path sits directly in a canvas and
        /// yields exactly one rect. With more than one rect the result is S_FALSE and ReturnRect
        /// keeps the caller's value. A path whose parent is not a canvas, or one that yields no
        /// rects, also leaves ReturnRect untouched, with S_OK.
        /// </summary>
        public static GPResult ResolveTransformForRect(GPFPPathElement gpFPPath, ref Rect ReturnRect)
        {
            GPResult u32gpResult = new GPResult();

            try
            {
                GPFPElement gpFPParent = gpFPPath.GetParent();

                // A path placed directly on the fixed page has no canvas transform to resolve, so
                // nothing is computed in that case.
                if (GPFPElementType.GPFPCanvas == gpFPParent.GetElementType())
                {
                    // The list starts with the path's own rects, and ResolveTransformAndClip only
                    // rewrites entries that are already in it.
                    List<Rect> rectList;
                    if (GPResult.FAILED(u32gpResult = GetGPFPPathRects(gpFPPath, out rectList)))
                        goto Cleanup;


                    // Starts with the innermost canvas and walks upward, so each rect ends up
                    // transformed and clipped by every ancestor canvas in turn.
                    if (GPResult.FAILED(u32gpResult = ResolveTransformAndClip((GPFPCanvasElement)gpFPParent, ref rectList)))
                        goto Cleanup;

                    // Several rects cannot be folded into the single ReturnRect, so the call stops
                    // before writing it.
                    if (null != rectList && 1 < rectList.Count)
                    {
                        // Too many canvases uncontrolled
                        u32gpResult.ErrorCode = GPResult.S_FALSE;
                        goto Cleanup;
                    }

                    if (null != rectList && 0 != rectList.Count)
                        ReturnRect = rectList[0];
                }
                // Success is also reported for the no-canvas and zero-rect cases, where ReturnRect
                // was not written.
                u32gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "ResolveTransformForRect :-" + exp.ToString();
            }

        Cleanup:
            return u32gpResult;
        }

        /// <summary>
        /// Applies one canvas's render transform and then its clip to every rect in rectList, then
        /// recurses to the parent while that is also a canvas. Transforms and clips therefore
        /// accumulate from the innermost canvas outward. The list is changed in place and its
        /// length never changes.
        /// </summary>
        private static GPResult ResolveTransformAndClip(GPFPCanvasElement gpFPCanvas, ref List<Rect> rectList)
        {
            GPResult u32gpResult = new GPResult();
            try
            {
                GPFPProperties gpFPProperties = null;

                if (GPResult.FAILED(u32gpResult = gpFPCanvas.GetProperties(out gpFPProperties)))
                    goto Cleanup;

                // If gpFPProperties is not canvas properties, the 'as' cast gives null, the next
                // call on it throws, and the method returns E_EXCEPTION.
                GPFPCanvasProperties gpCanvasProperties = gpFPProperties as GPFPCanvasProperties;

                GPFPMatrixTransform gpFPMatrix;
                // The code from GetRenderTransform is not tested. A missing transform is detected
                // by the null check on gpFPMatrix instead, and u32gpResult is overwritten later.
                u32gpResult = gpCanvasProperties.GetRenderTransform(out gpFPMatrix);

                // Identity is the default, so a canvas without a transform leaves the rects
                // unchanged.
                Matrix pMatrix = Matrix.Identity;

                if (null != gpFPMatrix)
                {
                    gpFPMatrix.GetMatrix(true, out pMatrix);

                    // An identity matrix would leave each rect as it is, so the loop is skipped
                    // for it.
                    if (Matrix.Identity != pMatrix)
                    {
                        for (int nIndex = 0; nIndex < rectList.Count; nIndex++)
                        {
                            // Rect is a struct and the List indexer returns a copy, so each rect
                            // is taken out, changed through ref and written back. Changing only
                            // the copy would leave the list as it was.
                            Rect r = rectList[nIndex];
                            GPFPXamlParser.ResolveTransform(pMatrix, ref r);
                            rectList[nIndex] = r;
                        }
                    }
                }


                // The clip is handled after the transform of the same canvas, so within one canvas
                // each rect is transformed first and then clipped.
                GPFPClip gpFPClip;
                gpCanvasProperties.GetClip(out gpFPClip);
                Rect clipRect;

                if (null != gpFPClip)
                {
                    gpFPClip.GetClipRect(true, out clipRect);

                    // Rect.Empty means the clip gave no rect, and the rects are then passed on
                    // unclipped.
                    if (Rect.Empty != clipRect)
                    {
                        for (int nIndex = 0; nIndex < rectList.Count; nIndex++)
                        {
                            Rect r = rectList[nIndex];
                            GPFPXamlParser.ResolveClip(clipRect, ref r);
                            rectList[nIndex] = r;
                        }
                    }
                }

                // Recursion ends at the first ancestor that is not a canvas. A nested failure
                // returns its code, leaving the rects with only the inner canvases applied.
                GPFPElement gpFPParent = gpFPCanvas.GetParent();

                if (GPFPElementType.GPFPCanvas == gpFPParent.GetElementType())
                {
                    if (GPResult.FAILED(u32gpResult = ResolveTransformAndClip((GPFPCanvasElement)gpFPParent,
                                                                                     ref rectList)))
                        goto Cleanup;
                }

                u32gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_ResolveTransformAndClip :-" + exp.ToString();
            }
        Cleanup:
            return u32gpResult;
        }

        /// <summary>
        /// Orders UI elements by the top edge from GetElementBounds, smallest Y first, using a
        /// selection sort. SortedList is the same List object as GlyphList, so the caller's list is
        /// reordered in place and no copy is made. Bounds are recomputed on every comparison: n
        /// elements need n(n-1)/2 comparisons and twice that many GetElementBounds calls, so 4
        /// elements give 6 comparisons and 12 calls.
        /// </summary>
        public static GPResult SortYOrder(List<UIElement> GlyphList, out List<UIElement> SortedList)
        {
            GPResult u32gpResult = new GPResult();
            // An out parameter must be assigned on every path, so SortedList gets null before the
            // try.
            SortedList = null;

            try
            {
                // An empty or one-item list skips both loops and keeps its order; this starting
                // code then reaches the final check unchanged.
                u32gpResult.ErrorCode = GPResult.S_FALSE;

                int IndexPos = 0;
                UIElement SwapPath = null;
                UIElement RefSwapPath = null;
                UIElement RefPath = null;

                SortedList = GlyphList;


                // Each pass finds the element with the smallest Y among positions nindex to the
                // end and swaps it into nindex. Example: tops [30, 10, 20] become [10, 30, 20]
                // after the first pass and [10, 20, 30] after the second.
                for (int nindex = 0; nindex < SortedList.Count - 1; nindex++)
                {
                    IndexPos = nindex;
                    for (int j = nindex + 1; j < SortedList.Count; j++)
                    {
                        RefSwapPath = SortedList[j];
                        RefPath = SortedList[IndexPos];
                        Rect RectRefSwap;

                        // The cast throws for a UIElement that is not a FrameworkElement, which is
                        // reported as E_EXCEPTION. A bounds failure stops the sort with the list
                        // only partly ordered.
                        if (GPResult.FAILED(u32gpResult = GetElementBounds((FrameworkElement)RefSwapPath,
                                                                                   out RectRefSwap)))
                            goto Cleanup;
                        Rect RectRefPath;
                        if (GPResult.FAILED(u32gpResult = GetElementBounds((FrameworkElement)RefPath,
                                                                                   out RectRefPath)))
                            goto Cleanup;

                        // Strict less-than keeps the earlier candidate when tops are equal. The
                        // long-distance swap can still move equal-top elements past each other: [A
                        // 5, B 5, C 1] becomes [C, B, A].
                        if (RectRefSwap.Y < RectRefPath.Y)
                            IndexPos = j;

                    }
                    // The swap also runs when IndexPos equals nindex, which leaves the list as it
                    // was.
                    SwapPath = SortedList[nindex];
                    SortedList[nindex] = SortedList[IndexPos];
                    SortedList[IndexPos] = SwapPath;
                    if (GPResult.FAILED(u32gpResult))
                        goto Cleanup;
                }

                if (!GPResult.FAILED(u32gpResult))
                    u32gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager SortYOrder(...) :- " + exp.ToString();
            }
        Cleanup:
            return u32gpResult;
        }

        /// <summary>
        /// Same in-place selection sort as SortYOrder, but for GPFP elements. Tops come from
        /// GetGPFPGlyphRect for glyphs and from GetGPFPPathRect for paths.
        /// </summary>
        public static GPResult SortYOrderGPFPElement(List<GPFPElement> GlyphList, out List<GPFPElement> SortedList)
        {
            GPResult u32gpResult = new GPResult();
            SortedList = null;

            try
            {
                u32gpResult.ErrorCode = GPResult.S_FALSE;

                int IndexPos = 0;
                GPFPElement gpSwapPath = null;
                GPFPElement gpRefSwapPath = null;
                GPFPElement gpRefPath = null;

                SortedList = GlyphList;


                for (int nindex = 0; nindex < SortedList.Count - 1; nindex++)
                {
                    IndexPos = nindex;
                    for (int j = nindex + 1; j < SortedList.Count; j++)
                    {
                        gpRefSwapPath = SortedList[j];
                        gpRefPath = SortedList[IndexPos];
                        // An element that is neither glyph nor path keeps Rect.Empty, whose Y is
                        // positive infinity in WPF. No finite top is greater, so such elements are
                        // picked only after every glyph and path with a finite top, and they end
                        // up at the back of the list.
                        Rect RectRefSwap = Rect.Empty;

                        if (GPFPElementType.GPFPGlyph == gpRefSwapPath.GetElementType())
                        {
                            if (GPResult.FAILED(u32gpResult = GetGPFPGlyphRect((GPFPGlyphElement)gpRefSwapPath, out RectRefSwap)))
                                goto Cleanup;
                        }
                        else if (GPFPElementType.GPFPPath == gpRefSwapPath.GetElementType())
                        {
                            if (GPResult.FAILED(u32gpResult = GetGPFPPathRect((GPFPPathElement)gpRefSwapPath, out RectRefSwap)))
                                goto Cleanup;
                        }

                        Rect RectRefPath = Rect.Empty;
                        if (GPFPElementType.GPFPGlyph == gpRefPath.GetElementType())
                        {
                            if (GPResult.FAILED(u32gpResult = GetGPFPGlyphRect((GPFPGlyphElement)gpRefPath, out RectRefPath)))
                                goto Cleanup;
                        }
                        else if (GPFPElementType.GPFPPath == gpRefPath.GetElementType())
                        {
                            if (GPResult.FAILED(u32gpResult = GetGPFPPathRect((GPFPPathElement)gpRefPath, out RectRefPath)))
                                goto Cleanup;
                        }

                        if (RectRefSwap.Y < RectRefPath.Y)
                            IndexPos = j;

                    }
                    gpSwapPath = SortedList[nindex];
                    SortedList[nindex] = SortedList[IndexPos];
                    SortedList[IndexPos] = gpSwapPath;
                    if (GPResult.FAILED(u32gpResult))
                        goto Cleanup;
                }

                if (!GPResult.FAILED(u32gpResult))
                    u32gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager SortYOrder(...) :- " + exp.ToString();
            }
        Cleanup:
            return u32gpResult;
        }


        /// <summary>
        /// Orders glyphs by top edge, smallest Y first, in the caller's own list, using an exchange
        /// sort. Whenever a later glyph has a smaller top than the one at nindex, the two swap at
        /// once, instead of once per pass as in SortYOrder. Example: tops [30, 10, 20] become [10,
        /// 30, 20] at j = 1 and [10, 20, 30] on the next pass.
        /// </summary>
        public static GPResult SortGlyphListYOrder(List<GPFPGlyphElement> GlyphList, out List<GPFPGlyphElement> SortedList)
        {
            GPResult u32gpResult = new GPResult();
            SortedList = null;

            try
            {
                u32gpResult.ErrorCode = GPResult.S_FALSE;

                GPFPGlyphElement GPRefSwapPath = null;
                GPFPGlyphElement GPRefSwapPath1 = null;
                GPFPGlyphElement GPRefPath = null;

                SortedList = GlyphList;


                for (int nindex = 0; nindex < SortedList.Count - 1; nindex++)
                {
                    for (int j = nindex + 1; j < SortedList.Count; j++)
                    {
                        GPRefSwapPath1 = SortedList[j];
                        GPRefPath = SortedList[nindex];
                        Rect RectRefSwap = Rect.Empty;
                        // The codes from GetGPFPGlyphRect are not stored, so a failed lookup does
                        // not stop the sort and u32gpResult keeps the S_FALSE it started with.
                        GetGPFPGlyphRect(GPRefSwapPath1, out RectRefSwap);
                        Rect RectRefPath;
                        GetGPFPGlyphRect(GPRefPath, out RectRefPath);

                        // After a swap, the new glyph at nindex is the comparison base for the
                        // rest of the inner loop, because GPRefPath is re-read from
                        // SortedList[nindex] on each step.
                        if (RectRefSwap.Y < RectRefPath.Y)
                        {
                            GPRefSwapPath = SortedList[nindex];
                            SortedList[nindex] = SortedList[j];
                            SortedList[j] = GPRefSwapPath;
                        }
                    }

                    if (GPResult.FAILED(u32gpResult))
                        break;
                }

                if (!GPResult.FAILED(u32gpResult))
                    u32gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager - SortGlyphListYOrder(...) :- " + exp.ToString();
            }

            return u32gpResult;
        }


        /// <summary>
        /// Same in-place exchange sort as SortGlyphListYOrder, but ordering glyphs by left edge,
        /// smallest X first. Example: lefts [50, 5, 20] become [5, 50, 20] and then [5, 20, 50].
        /// </summary>
        public static GPResult SortXOrder(List<GPFPGlyphElement> GlyphList, out List<GPFPGlyphElement> SortedList)
        {
            GPResult u32gpResult = new GPResult();
            SortedList = null;

            try
            {
                u32gpResult.ErrorCode = GPResult.S_FALSE;

                GPFPGlyphElement GPRefSwapPath = null;
                GPFPGlyphElement GPRefSwapPath1 = null;
                GPFPGlyphElement GPRefPath = null;

                SortedList = GlyphList;


                for (int nindex = 0; nindex < SortedList.Count - 1; nindex++)
                {
                    for (int j = nindex + 1; j < SortedList.Count; j++)
                    {
                        GPRefSwapPath1 = SortedList[j];
                        GPRefPath = SortedList[nindex];
                        Rect RectRefSwap = Rect.Empty;
                        GetGPFPGlyphRect(GPRefSwapPath1, out RectRefSwap);
                        Rect RectRefPath;
                        GetGPFPGlyphRect(GPRefPath, out RectRefPath);

                        // Glyphs with equal left edges are not swapped with the one at nindex,
                        // because the comparison is strict.
                        if (RectRefSwap.X < RectRefPath.X)
                        {
                            GPRefSwapPath = SortedList[nindex];
                            SortedList[nindex] = SortedList[j];
                            SortedList[j] = GPRefSwapPath;
                        }
                    }

                    if (GPResult.FAILED(u32gpResult))
                        break;
                }

                if (!GPResult.FAILED(u32gpResult))
                    u32gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager SortXOrder(...) :- " + exp.ToString();
            }

            return u32gpResult;
        }
        /// <summary>
        /// Works out an element's top-left corner and size from its content bounds, its own
        /// RenderTransform and the combined transform of its Canvas ancestors from GetOffSetValues.
        /// BoundRect starts as the zero rect and is filled only when GetOffSetValues succeeds;
        /// otherwise the failing code is returned with the zero rect.
        /// </summary>
        public static GPResult GetElementBounds(FrameworkElement FrameworkElementObject, out Rect BoundRect)
        {
            GPResult u32gpResult = new GPResult();
            BoundRect = new Rect();
            try
            {
                u32gpResult.ErrorCode = GPResult.S_FALSE;
                Point p = new Point();
                double Width = 0, Height = 0;
                p.X = 0;
                p.Y = 0;
                // GetOffSetValues leaves Identity in place for an element whose parent is not a
                // Canvas, so such an element is measured with its own RenderTransform alone.
                Transform ResolvedTransform = Transform.Identity;


                if (!GPResult.FAILED(u32gpResult = GetOffSetValues(FrameworkElementObject, ref ResolvedTransform)))
                {
                    // VisualTreeHelper.GetContentBounds gives the bounding box of the element's
                    // own drawn content in its local coordinates. Its Left and Top become the
                    // starting X and Y.
                    BoundRect.X = VisualTreeHelper.GetContentBounds(FrameworkElementObject).Left;
                    BoundRect.Y = VisualTreeHelper.GetContentBounds(FrameworkElementObject).Top;

                    Transform RenderTransform = FrameworkElementObject.RenderTransform;

                    // Each term multiplies the matching entries of the two matrices, and both
                    // offsets are added. BoundRect.X is overwritten here, and the Y formula on the
                    // next statement reads this new X. Example: content top-left (5, 8), a
                    // RenderTransform translating by (10, 20) and an identity canvas transform
                    // give X = 5·1·1 + 8·0·0 + 10 + 0 = 15. Since M12 is 0, Y = 15·0·0 + 8·1·1 +
                    // 20 + 0 = 28.
                    BoundRect.X = ((BoundRect.X * RenderTransform.Value.M11 * ResolvedTransform.Value.M11) +
                                        (BoundRect.Y * RenderTransform.Value.M21 * ResolvedTransform.Value.M21)+
                                        (RenderTransform.Value.OffsetX + ResolvedTransform.Value.OffsetX));

                    BoundRect.Y = ((BoundRect.X * RenderTransform.Value.M12 * ResolvedTransform.Value.M12) +
                                        (BoundRect.Y * RenderTransform.Value.M22 * ResolvedTransform.Value.M22)+
                                        (RenderTransform.Value.OffsetY + ResolvedTransform.Value.OffsetY) );

                    // A Glyphs element whose UnicodeString is empty or only whitespace gets zero
                    // width and height, so blank runs add no area. A null UnicodeString makes Trim
                    // throw, and the method returns E_EXCEPTION.
                    if (FrameworkElementObject is System.Windows.Documents.Glyphs &&
                        ((System.Windows.Documents.Glyphs)FrameworkElementObject).UnicodeString.Trim().Length == 0)
                    {
                        BoundRect.Width = 0;
                        BoundRect.Height = 0;
                    }
                    else
                    {
                        // Width is scaled by the product of both M11 entries, and a negative
                        // product, as from a horizontal mirror, is clamped to 0. Example: content
                        // width 40 with M11 values 2 and 1 gives 80; with -1 and 1 it gives -40,
                        // stored as 0.
                        Width = VisualTreeHelper.GetContentBounds(FrameworkElementObject).Width *
                                     RenderTransform.Value.M11 * ResolvedTransform.Value.M11;
                        if (0 > Width)
                            BoundRect.Width = 0;
                        else
                            BoundRect.Width = Width;

                        // Height uses the two M22 entries in the same way and is also clamped at
                        // 0.
                        Height = VisualTreeHelper.GetContentBounds(FrameworkElementObject).Height *
                                        RenderTransform.Value.M22 * ResolvedTransform.Value.M22;
                        if (0 > Height)
                            BoundRect.Height = 0;
                        else
                            BoundRect.Height = Height;
                    }

                    // For Path elements only, the rect is narrowed toward the clip's bounds: X and
                    // Y are raised to the clip's Left and Top, and Width and Height are lowered to
                    // the clip's size. Example: bounds (10, 10, 100, 50) with clip bounds (20, 0,
                    // 60, 200) become (20, 10, 60, 50).
                    if (FrameworkElementObject.Clip != null &&
                        FrameworkElementObject is Path)
                    {
                        BoundRect.X = Math.Max(BoundRect.X, FrameworkElementObject.Clip.Bounds.Left);
                        BoundRect.Y = Math.Max(BoundRect.Y, FrameworkElementObject.Clip.Bounds.Top);
                        BoundRect.Height = Math.Min(FrameworkElementObject.Clip.Bounds.Height, BoundRect.Height);
                        BoundRect.Width = Math.Min(FrameworkElementObject.Clip.Bounds.Width, BoundRect.Width);
                    }

                    u32gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetElementBounds :- " + exp.ToString();
            }

            return u32gpResult;
        }


        /// <summary>
        /// Returns the smallest top edge among the glyph rects from GetGPFPGlyphRect. An empty list
        /// returns the start value Double.MaxValue, and any real top replaces it. Example: tops 40,
        /// 12 and 25 give 12. Codes from GetGPFPGlyphRect are not checked, so a failed lookup does
        /// not change the returned code.
        /// </summary>
        public static GPResult GetTop(List<GPFPGlyphElement> GlyphList, out double TopValue)
        {
            GPResult u32gpResult = new GPResult();
            TopValue = Double.MaxValue;
            try
            {
                u32gpResult.ErrorCode = GPResult.S_FALSE;

                Rect GlyphRect;
                for (int nindex = 0; nindex < GlyphList.Count; nindex++)
                {
                    GPFPGlyphElement UIElementContent = null;
                    UIElementContent = GlyphList[nindex];
                    GetGPFPGlyphRect(UIElementContent, out GlyphRect);

                    TopValue = Math.Min(GlyphRect.Y, TopValue);
                }

                if(!GPResult.FAILED(u32gpResult))
                    u32gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetTop ------" + exp.ToString();
            }

            return u32gpResult;
        }

        /// <summary>
        /// Returns the largest bottom edge, Y + Height, among the glyph rects. BottomValue starts
        /// at 0, so an empty list gives 0, and so does a list whose bottoms are all negative.
        /// Example: (Y, Height) pairs (10, 5) and (30, 8) give 38.
        /// </summary>
        public static GPResult GetBottom(List<GPFPGlyphElement> GlyphList, out double BottomValue)
        {
            GPResult u32gpResult = new GPResult();
            BottomValue = 0;
            try
            {
                u32gpResult.ErrorCode = GPResult.S_FALSE;
                Rect GlyphRect = new Rect();
                for (int nindex = 0; nindex < GlyphList.Count; nindex++)
                {
                    GPFPGlyphElement UIElementContent = null;
                    UIElementContent = GlyphList[nindex];
                    GetGPFPGlyphRect(UIElementContent, out GlyphRect);
                    BottomValue = Math.Max((GlyphRect.Y + GlyphRect.Height), BottomValue);

                }

                if (!GPResult.FAILED(u32gpResult))
                    u32gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetBottom ------" + exp.ToString();
            }
            return u32gpResult;
        }

        /// <summary>
        /// Returns the smallest left edge among the glyph rects. The start value 100000 caps the
        /// result: an empty list returns 100000, and so does a list whose left edges all exceed it.
        /// Example: X values 40 and 15 give 15.
        /// </summary>
        public static GPResult GetLeft(List<GPFPGlyphElement> GlyphList, out double LeftValue)
        {
            GPResult u32gpResult = new GPResult();
            LeftValue = 100000;
            try
            {
                u32gpResult.ErrorCode = GPResult.S_FALSE;
                Rect GlyphRect = new Rect();
                for (int nindex = 0; nindex < GlyphList.Count; nindex++)
                {
                    GPFPGlyphElement UIElementContent = null;
                    UIElementContent = GlyphList[nindex];
                    GetGPFPGlyphRect(UIElementContent, out GlyphRect);
                    LeftValue = Math.Min(GlyphRect.X, LeftValue);

                }

                if (!GPResult.FAILED(u32gpResult))
                    u32gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetLeft ------" + exp.ToString();
            }

            return u32gpResult;
        }

        /// <summary>
        /// Returns the largest right edge, X + Width, among the glyph rects, starting from 0. An
        /// empty list, or one whose right edges are all negative, gives 0. Example: (X, Width)
        /// pairs (10, 5) and (20, 30) give 50. Together with GetTop, GetBottom and GetLeft this
        /// gives the box enclosing every glyph rect.
        /// </summary>
        public static GPResult GetRight(List<GPFPGlyphElement> GlyphList, out double RightValue)
        {
            GPResult u32gpResult = new GPResult();
            RightValue = 0;
            try
            {
                u32gpResult.ErrorCode = GPResult.S_FALSE;
                Rect GlyphRect = new Rect();
                for (int nindex = 0; nindex < GlyphList.Count; nindex++)
                {
                    GPFPGlyphElement UIElementContent = null;
                    UIElementContent = GlyphList[nindex];
                    GetGPFPGlyphRect(UIElementContent, out GlyphRect);
                    RightValue = Math.Max((GlyphRect.X + GlyphRect.Width), RightValue);
                }

                if (!GPResult.FAILED(u32gpResult))
                    u32gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetRight ------" + exp.ToString();
            }
            return u32gpResult;
        }

        /// <summary>
        /// Depth-first collector that appends each glyph under a canvas, including glyphs in nested
        /// canvases, to the caller's list in iterator order. Elements of other types are ignored,
        /// and canvases themselves are not added. Iteration ends at the first failed GetNextElement
        /// or null element.
        /// </summary>
        private static GPResult GetCanvasGlyphsElements(GPFPCanvasElement gpFPCanvasObject,
                                                        ref List<GPFPGlyphElement> GlyphsUIElementList)
        {
            GPResult u32gpResult = new GPResult();
            try
            {
                u32gpResult.ErrorCode = GPResult.S_FALSE;


                IGPFPIterator pEnum;
                // If the iterator cannot be obtained, its code is returned and the list is left as
                // it was.
                if (!GPResult.FAILED(u32gpResult = gpFPCanvasObject.GetIterartor(out pEnum)))
                {
                    while (true)
                    {
                        GPFPElement pElement;
                        if (GPResult.FAILED(u32gpResult = pEnum.GetNextElement(out pElement)) ||
                           pElement == null)
                            break;

                        if (GPFPElementType.GPFPCanvas == pElement.GetElementType())
                        {
                            if (GPResult.FAILED(u32gpResult = GetCanvasGlyphsElements
                                                                      ((GPFPCanvasElement)pElement,
                                                                       ref GlyphsUIElementList)))
                                break;
                        }
                        else if (GPFPElementType.GPFPGlyph == pElement.GetElementType())
                        {
                            GlyphsUIElementList.Add((GPFPGlyphElement)pElement);
                        }
                    }

                    u32gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetCanvasPathElements :-" + exp.ToString();
            }
            return u32gpResult;
        }

        /// <summary>
        /// Collects each glyph on a fixed page in iterator order, descending into canvases through
        /// GetCanvasGlyphsElements. The list is created fresh, so a page without glyphs gives an
        /// empty list rather than null.
        /// </summary>
        public static GPResult GetGlyphsElements(GPFPFixedPage gpFPObject, out List<GPFPGlyphElement> GlyphUIElementList)
        {
            GPResult u32gpResult = new GPResult();
            GlyphUIElementList = null;
            try
            {
                u32gpResult.ErrorCode = GPResult.S_FALSE;

                GlyphUIElementList = new List<GPFPGlyphElement>();

                IGPFPIterator pEnum;
                if (!GPResult.FAILED(u32gpResult = gpFPObject.GetIterartor(out pEnum)))
                {
                    while (true)
                    {
                        GPFPElement pElement;
                        // The walk ends on a failed GetNextElement or a null element. In the null
                        // case u32gpResult holds that call's non-failed code, which the final
                        // check turns into S_OK.
                        if (GPResult.FAILED(u32gpResult = pEnum.GetNextElement(out pElement)) ||
                           pElement == null)
                            break;

                        if (GPFPElementType.GPFPCanvas == pElement.GetElementType())
                        {
                            if (GPResult.FAILED(u32gpResult = GetCanvasGlyphsElements
                                                                      ((GPFPCanvasElement)pElement,
                                                                       ref GlyphUIElementList)))
                                break;
                        }
                        else if (GPFPElementType.GPFPGlyph == pElement.GetElementType())
                        {
                            GlyphUIElementList.Add((GPFPGlyphElement)pElement);
                        }
                    }

                    if (!GPResult.FAILED(u32gpResult))
                        u32gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetGlyphsElements :-" + exp.ToString();
            }
            return u32gpResult;
        }

        /// <summary>
        /// Flattens a fixed page into a list of leaf elements, descending into canvases and keeping
        /// only elements whose decoded Uid has IsNonWhiteElement set; canvases themselves are never
        /// added. Unlike the glyph and path walkers, the end of iteration is signalled by
        /// GetNextElement returning S_FALSE, which is turned into S_OK before leaving the loop.
        /// </summary>
        public static GPResult GetAllElementsWithoutWhitePaths(GPFPFixedPage gpFPObject, out List<GPFPElement> UIElementList)
        {
            GPResult u32gpResult = new GPResult();
            UIElementList = null;
            try
            {
                UIElementList = new List<GPFPElement>();

                IGPFPIterator pEnum = null;
                if (!GPResult.FAILED(u32gpResult = gpFPObject.GetIterartor(out pEnum)))
                {
                    while (true)
                    {
                        GPFPElement pElement;
                        if (GPResult.FAILED(u32gpResult = pEnum.GetNextElement(out pElement)))
                            break;

                        // This check comes before pElement is used, so the element returned with
                        // the end signal is never touched.
                        if (GPResult.S_FALSE == u32gpResult.ErrorCode)
                        {
                            u32gpResult.ErrorCode = GPResult.S_OK;
                            break;
                        }

                        if (GPFPElementType.GPFPCanvas == pElement.GetElementType())
                        {
                            List<GPFPElement> CanvasUIElementList = null;
                            if (GPResult.FAILED(u32gpResult = GetAllCanvasChildrenWithoutWhitePaths((GPFPCanvasElement)pElement, out CanvasUIElementList)))
                                break;
                            // A canvas's children come back as a separate list and are appended in
                            // order, so the leaf order is kept while the canvas level disappears.
                            UIElementList.AddRange(CanvasUIElementList);
                        }
                        else
                        {
                            // Each non-canvas element, whatever its type, is filtered by its
                            // decoded Uid. A Uid that cannot be decoded stops the walk, and its
                            // failing code is returned together with the elements collected so
                            // far.
                            GPUTIL.GPElementUidStruct GPElemtUidDecoded;
                            if (GPResult.FAILED(u32gpResult = GPUTIL.GPElementDecoderEncoder.DecodeElementUid(pElement.Uid, out GPElemtUidDecoded)))
                                break;

                            if (GPElemtUidDecoded.IsNonWhiteElement)
                                UIElementList.Add(pElement);
                        }
                    }

                    if (!GPResult.FAILED(u32gpResult))
                        u32gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetAllElementsWithoutWhitePaths :-" + exp.ToString();
            }
            return u32gpResult;
        }

        /// <summary>
        /// Recursive worker for GetAllElementsWithoutWhitePaths. It returns a new list of the
        /// non-white leaves under one canvas, nested canvases included, using the same S_FALSE end
        /// signal and Uid filter.
        /// </summary>
        public static GPResult GetAllCanvasChildrenWithoutWhitePaths(GPFPCanvasElement gpFPCanvasObject,
                                                      out List<GPFPElement> UIElementList)
        {
            GPResult u32gpResult = new GPResult();

            UIElementList = null;
            try
            {
                UIElementList = new List<GPFPElement>();


                IGPFPIterator pEnum;
                if (!GPResult.FAILED(u32gpResult = gpFPCanvasObject.GetIterartor(out pEnum)))
                {
                    while (true)
                    {
                        GPFPElement pElement;
                        if (GPResult.FAILED(u32gpResult = pEnum.GetNextElement(out pElement)))
                            break;

                        if (GPResult.S_FALSE == u32gpResult.ErrorCode)
                        {
                            u32gpResult.ErrorCode = GPResult.S_OK;
                            break;
                        }

                        if (GPFPElementType.GPFPCanvas == pElement.GetElementType())
                        {
                            List<GPFPElement> CanvasUIElementList = null;
                            // A failure in a nested canvas stops this walk and is passed up, and
                            // that canvas's partial child list is not appended.
                            if (GPResult.FAILED(u32gpResult = GetAllCanvasChildrenWithoutWhitePaths((GPFPCanvasElement)pElement,
                                                                                out CanvasUIElementList)))
                                break;
                            UIElementList.AddRange(CanvasUIElementList);
                        }
                        else
                        {
                            GPUTIL.GPElementUidStruct GPElemtUidDecoded;
                            if (GPResult.FAILED(u32gpResult = GPUTIL.GPElementDecoderEncoder.DecodeElementUid(pElement.Uid, out GPElemtUidDecoded)))
                                break;

                            if (GPElemtUidDecoded.IsNonWhiteElement)
                                UIElementList.Add(pElement);
                        }
                    }

                    if (!GPResult.FAILED(u32gpResult))
                        u32gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetAllCanvasChildrenWithoutWhitePaths :-" + exp.ToString();
            }
            return u32gpResult;
        }

        /// <summary>
        /// Flattens a fixed page into each leaf element in iterator order, opening nested canvases
        /// through GetAllCanvasChildren, with no Uid filtering. Canvases themselves are not in the
        /// result.
        /// </summary>
        public static GPResult GetAllElements(GPFPFixedPage gpFPObject,
                                                             out List<GPFPElement> UIElementList)
        {
            GPResult u32gpResult = new GPResult();
            UIElementList = null;
            try
            {
                UIElementList = new List<GPFPElement>();

                IGPFPIterator pEnum = null;
                if (!GPResult.FAILED(u32gpResult = gpFPObject.GetIterartor(out pEnum)))
                {
                    while (true)
                    {
                        GPFPElement pElement;
                        if (GPResult.FAILED(u32gpResult = pEnum.GetNextElement(out pElement)))
                            break;

                        // S_FALSE marks the end of iteration here, as in the white-path walkers.
                        if (GPResult.S_FALSE == u32gpResult.ErrorCode)
                        {
                            u32gpResult.ErrorCode = GPResult.S_OK;
                            break;
                        }

                        if (GPFPElementType.GPFPCanvas == pElement.GetElementType())
                        {
                            List<GPFPElement> CanvasUIElementList = null;
                            if (GPResult.FAILED(u32gpResult = GetAllCanvasChildren((GPFPCanvasElement)pElement,
                                                                                out CanvasUIElementList)))
                                break;
                            UIElementList.AddRange(CanvasUIElementList);
                        }
                        else
                        {
                            UIElementList.Add(pElement);
                        }
                    }

                    if (!GPResult.FAILED(u32gpResult))
                        u32gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetAllElements :-" + exp.ToString();
            }
            return u32gpResult;
        }


        /// <summary>
        /// Recursive worker for GetAllElements that returns a new list of each non-canvas element
        /// below one canvas, at any depth.
        /// </summary>
        public static GPResult GetAllCanvasChildren(GPFPCanvasElement gpFPCanvasObject,
                                                             out List<GPFPElement> GlyphUIElementList)
        {
            GPResult u32gpResult = new GPResult();
            GlyphUIElementList = null;
            try
            {
                GlyphUIElementList = new List<GPFPElement>();


                IGPFPIterator pEnum;
                if (!GPResult.FAILED(u32gpResult = gpFPCanvasObject.GetIterartor(out pEnum)))
                {
                    while (true)
                    {
                        GPFPElement pElement;
                        if (GPResult.FAILED(u32gpResult = pEnum.GetNextElement(out pElement)))
                            break;

                        if (GPResult.S_FALSE == u32gpResult.ErrorCode)
                        {
                            u32gpResult.ErrorCode = GPResult.S_OK;
                            break;
                        }

                        if (GPFPElementType.GPFPCanvas == pElement.GetElementType())
                        {
                            List<GPFPElement> CanvasUIElementList = null;
                            if (GPResult.FAILED(u32gpResult = GetAllCanvasChildren((GPFPCanvasElement)pElement,
                                                                                out CanvasUIElementList)))
                                break;
                            GlyphUIElementList.AddRange(CanvasUIElementList);
                        }
                        else
                        {
                            GlyphUIElementList.Add(pElement);
                        }
                    }

                    if (!GPResult.FAILED(u32gpResult))
                        u32gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetAllCanvasChildren :-" + exp.ToString();
            }
            return u32gpResult;
        }

        /// <summary>
        /// Collects the path elements on a fixed page whose decoded Uid marks them non-white,
        /// descending into canvases. Glyphs and other types are skipped without decoding their Uid.
        /// The walk ends at a failed GetNextElement or a null element rather than at S_FALSE.
        /// </summary>
        public static GPResult GetNonWhitePathElements(GPFPFixedPage gpFPFixedPageObject,
                                                                   out List<GPFPPathElement> PathUIElementList)
        {
            GPResult u32gpResult = new GPResult();
            PathUIElementList = null;
            try
            {
                PathUIElementList = new List<GPFPPathElement>();

                IGPFPIterator pEnum;
                if (!GPResult.FAILED(u32gpResult = gpFPFixedPageObject.GetIterartor(out pEnum)))
                {
                    while (true)
                    {
                        GPFPElement pElement;
                        if (GPResult.FAILED(u32gpResult = pEnum.GetNextElement(out pElement)) ||
                           pElement == null)
                            break;

                        if (GPFPElementType.GPFPCanvas == pElement.GetElementType())
                        {
                            if (GPResult.FAILED(u32gpResult = GetNonWhitePathElementsInsideCanvas
                                                                      ((GPFPCanvasElement)pElement,
                                                                       ref PathUIElementList)))
                                break;
                        }
                        else if (GPFPElementType.GPFPPath == pElement.GetElementType())
                        {
                            // An undecodable Uid stops the walk, and its code is returned with the
                            // paths found so far.
                            GPUTIL.GPElementUidStruct GPElemtUidDecoded;
                            if (GPResult.FAILED(u32gpResult = GPUTIL.GPElementDecoderEncoder.DecodeElementUid(pElement.Uid, out GPElemtUidDecoded)))
                                break;

                            if (GPElemtUidDecoded.IsNonWhiteElement)
                                PathUIElementList.Add((GPFPPathElement)pElement);
                        }
                    }

                    if (!GPResult.FAILED(u32gpResult))
                        u32gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetNonWhitePathElements :-" + exp.ToString();
            }
            return u32gpResult;
        }

        /// <summary>
        /// Recursive worker that appends the non-white paths under one canvas to the caller's
        /// shared list, so paths from every nesting level land in one list in iterator order.
        /// </summary>
        private static GPResult GetNonWhitePathElementsInsideCanvas(GPFPCanvasElement gpFPCanvasObject,
                                                                    ref List<GPFPPathElement> PathUIElementList)
        {
            GPResult u32gpResult = new GPResult();

            try
            {
                IGPFPIterator pEnum;

                if (!GPResult.FAILED(u32gpResult = gpFPCanvasObject.GetIterartor(out pEnum)))
                {
                    while (true)
                    {
                        GPFPElement pElement;

                        if (GPResult.FAILED(u32gpResult = pEnum.GetNextElement(out pElement)) ||
                                pElement == null)
                            break;

                        if (GPFPElementType.GPFPCanvas == pElement.GetElementType())
                        {
                            if (GPResult.FAILED(u32gpResult = GetNonWhitePathElementsInsideCanvas
                                                          ((GPFPCanvasElement)pElement, ref PathUIElementList)))
                                break;
                        }
                        else if (GPFPElementType.GPFPPath == pElement.GetElementType())
                        {
                            GPUTIL.GPElementUidStruct GPElemtUidDecoded;
                            if (GPResult.FAILED(u32gpResult = GPUTIL.GPElementDecoderEncoder.DecodeElementUid(pElement.Uid, out GPElemtUidDecoded)))
                                break;

                            if (GPElemtUidDecoded.IsNonWhiteElement)
                                PathUIElementList.Add((GPFPPathElement)pElement);
                        }
                    }
                    u32gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetNonWhitePathElementsInsideCanvas :-" + exp.ToString();
            }
            return u32gpResult;
        }

        /// <summary>
        /// Collects each path on a fixed page, nested canvases included, without any Uid filter; it
        /// is the unfiltered counterpart of GetNonWhitePathElements.
        /// </summary>
        public static GPResult GetPathElements(GPFPFixedPage gpFPFixedPageObject,
                                                                   out List<GPFPPathElement> PathUIElementList)
        {
            GPResult u32gpResult = new GPResult();
            PathUIElementList = null;
            try
            {
                PathUIElementList = new List<GPFPPathElement>();

                IGPFPIterator pEnum;
                if (!GPResult.FAILED(u32gpResult = gpFPFixedPageObject.GetIterartor(out pEnum)))
                {
                    while (true)
                    {
                        GPFPElement pElement;
                        if (GPResult.FAILED(u32gpResult = pEnum.GetNextElement(out pElement)) ||
                           pElement == null)
                            break;

                        if (GPFPElementType.GPFPCanvas == pElement.GetElementType())
                        {
                            if (GPResult.FAILED(u32gpResult = GetPathElementsInsideCanvas
                                                                      ((GPFPCanvasElement)pElement,
                                                                       ref PathUIElementList)))
                                break;
                        }
                        else if (GPFPElementType.GPFPPath == pElement.GetElementType())
                        {
                            PathUIElementList.Add((GPFPPathElement)pElement);
                        }
                    }

                    if (!GPResult.FAILED(u32gpResult))
                        u32gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetPathElements :-" + exp.ToString();
            }
            return u32gpResult;
        }

        /// <summary>
        /// Recursive worker that appends each path under one canvas, and under any canvas nested in
        /// it, to the caller's list.
        /// </summary>
        private static GPResult GetPathElementsInsideCanvas(GPFPCanvasElement gpFPCanvasObject,
                                                            ref List<GPFPPathElement> PathUIElementList)
        {
            GPResult u32gpResult = new GPResult();

            try
            {
                IGPFPIterator pEnum;
                if (!GPResult.FAILED(u32gpResult = gpFPCanvasObject.GetIterartor(out pEnum)))
                {
                    while (true)
                    {
                        GPFPElement pElement;
                        if (GPResult.FAILED(u32gpResult = pEnum.GetNextElement(out pElement)) ||
                           pElement == null)
                            break;

                        if (GPFPElementType.GPFPCanvas == pElement.GetElementType())
                        {
                            if (GPResult.FAILED(u32gpResult = GetPathElementsInsideCanvas
                                                                      ((GPFPCanvasElement)pElement,
                                                                       ref PathUIElementList)))
                                break;
                        }
                        else if (GPFPElementType.GPFPPath == pElement.GetElementType())
                        {
                            PathUIElementList.Add((GPFPPathElement)pElement);
                        }
                    }
                    u32gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetPathElementsInsideCanvas :-" + exp.ToString();
            }
            return u32gpResult;
        }
        /// <summary>
        /// Builds a Path that fills RectangleBounds with red at half opacity.
        /// </summary>
        public static GPResult GetOverlayPath(Rect RectangleBounds,  out Path ReturnPath)
        {
            GPResult u32gpResult = new GPResult();
            ReturnPath = null;
            try
            {
                RectangleGeometry rectGeometry = new RectangleGeometry();
                // Rect.Empty has negative-infinity width and height, so rebuilding it from a Point
                // and a Size makes the Size constructor throw. That yields E_EXCEPTION with
                // ReturnPath still null.
                Rect R = new Rect(new Point(RectangleBounds.X, RectangleBounds.Y), new Size(RectangleBounds.Width, RectangleBounds.Height));
                rectGeometry.Rect = R;
                ReturnPath = new Path();
                // GetOutlinedPathGeometry turns the rectangle into a PathGeometry that covers the
                // same area.
                ReturnPath.Data = rectGeometry.GetOutlinedPathGeometry();
                ReturnPath.Fill = Brushes.Red;
                ReturnPath.Opacity = 0.5;
                u32gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetOverlayPath :-" + exp.ToString();
            }
            return u32gpResult;
        }

        /// <summary>
        /// Finds the four corner points of a glyph's transformed rect figure, clamped at the right
        /// and bottom edges of the fixed page. The figure from GetTransformedRectFigure is written
        /// out as path markup and parsed again by GPFPXamlParser, so its segments can be read as
        /// GPFP line segments. Corners are filled only when the result is one figure of exactly
        /// four segments; otherwise PathFigureRect keeps its initial value and the code is still a
        /// success.
        /// </summary>
        public static GPResult GetGPFPGlyphRectFigurePoints(GPFPGlyphElement gpFPGlyph, out StructPathFigureRect PathFigureRect)
        {
            GPResult u32gpResult = new GPResult();
            PathFigureRect = new StructPathFigureRect();

            try
            {
                GPFPProperties gpFPProperties = null;
                // If gpFPProperties is not glyph properties, the 'as' cast gives null, the next
                // call throws, and the method returns E_EXCEPTION.
                gpFPGlyph.GetProperties(out gpFPProperties);

                GPFPGlyphsProperties gpFPGlyphProperties = gpFPProperties as GPFPGlyphsProperties;

                PathFigureCollection PathFigureColl;
                if (!GPResult.FAILED(u32gpResult = gpFPGlyphProperties.GetTransformedRectFigure(gpFPGlyph, out PathFigureColl)))
                {
                    GPFPPathGeometry pRetPathGeometry;
                    // The invariant culture keeps '.' as the decimal separator in the markup, so
                    // the round trip does not depend on the thread's culture.
                    if (!GPResult.FAILED(u32gpResult = GPFPXamlParser.GetGeometryFromData(PathFigureColl.ToString(CultureInfo.InvariantCulture), 0, out pRetPathGeometry)))
                    {
                        GPFPElement pElement = gpFPGlyph;
                        // Climbs the parents until the fixed page is found, because its width and
                        // height are the clamping limits for the corners.
                        while (null != pElement)
                        {
                            pElement = pElement.GetParent();

                            if (GPFPElementType.GPFPFixedPage == pElement.GetElementType())
                                break;
                        }

                        if (null == pElement)
                        {
                            u32gpResult.ErrorCode = GPResult.E_FAIL;
                            u32gpResult.ErrorMessage = "Failed to Get Fixed Page Element.";
                            goto Cleanup;
                        }

                        GPFPFixedPage gpFixedPage = pElement as GPFPFixedPage;
                        List<GPFPPathFigure> gpPathFigLst = pRetPathGeometry.PathFigureCollection;

                        // Only a single figure of four segments is read as a rectangle. The
                        // figure's start point is not read; each segment's first LinePoint is
                        // taken as a corner, in the order top-right, bottom-right, bottom-left,
                        // top-left.
                        if (1 == gpPathFigLst.Count && 4 == gpPathFigLst[0].GPFPSegmentCollection.Count)
                        {
                            List<IGPFPSegment> gpSegCollection = gpPathFigLst[0].GPFPSegmentCollection;
                            // 'as' gives null for a segment that is not a line segment, so reading
                            // LinePoint then throws and the method returns E_EXCEPTION.
                            GPFPLineSegment gpLineSeg = gpSegCollection[0] as GPFPLineSegment;
                            double dbXPos = gpLineSeg.LinePoint[0].X;
                            double dbYPos = gpLineSeg.LinePoint[0].Y;

                            PathFigureRect.pTopRight = new Point(dbXPos, dbYPos);
                            // Clamping only lowers coordinates that lie past the page's right or
                            // bottom edge; negative values are kept. Example: with a page 800 wide
                            // and a first point of (830, 100), pTopRight becomes (800, 100).
                            if (PathFigureRect.pTopRight.X > gpFixedPage.FixedPageWidth)
                                PathFigureRect.pTopRight.X = gpFixedPage.FixedPageWidth;
                            
                            gpLineSeg = gpSegCollection[1] as GPFPLineSegment;
                            dbXPos = gpLineSeg.LinePoint[0].X;
                            dbYPos = gpLineSeg.LinePoint[0].Y;

                            PathFigureRect.pBottomRight = new Point(dbXPos, dbYPos);
                            // Bottom-right is the only corner clamped in both X and Y; top-right
                            // is clamped only in X and bottom-left only in Y.
                            if (PathFigureRect.pBottomRight.X > gpFixedPage.FixedPageWidth)
                                PathFigureRect.pBottomRight.X = gpFixedPage.FixedPageWidth;
                            if (PathFigureRect.pBottomRight.Y > gpFixedPage.FixedPageHeight)
                                PathFigureRect.pBottomRight.Y = gpFixedPage.FixedPageHeight;

                            gpLineSeg = gpSegCollection[2] as GPFPLineSegment;
                            dbXPos = gpLineSeg.LinePoint[0].X;
                            dbYPos = gpLineSeg.LinePoint[0].Y;

                            PathFigureRect.pBottomLeft = new Point(dbXPos, dbYPos);
                            if (PathFigureRect.pBottomLeft.Y > gpFixedPage.FixedPageHeight)
                                PathFigureRect.pBottomLeft.Y = gpFixedPage.FixedPageHeight;
                            

                            gpLineSeg = gpSegCollection[3] as GPFPLineSegment;
                            dbXPos = gpLineSeg.LinePoint[0].X;
                            dbYPos = gpLineSeg.LinePoint[0].Y;

                            // The top-left corner is taken as parsed, with no clamping.
                            PathFigureRect.pTopLeft = new Point(dbXPos, dbYPos);
                        }

                        if (!GPResult.FAILED(u32gpResult))
                            u32gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetGPFPGlyphRectFigurePoints :-" + exp.ToString();
            }

        Cleanup:
            return u32gpResult;
        }



        /// <summary>
        /// Thin wrapper that reads a glyph's transformed rect from its glyph properties; the sort
        /// and edge methods above rely on it. A non-failed code is normalised to S_OK, and a failed
        /// one is returned unchanged. ReturnRect starts as Rect.Empty.
        /// </summary>
        public static GPResult GetGPFPGlyphRect(GPFPGlyphElement gpFPGlyph, out Rect ReturnRect)
        {
            GPResult u32gpResult = new GPResult();
            ReturnRect = Rect.Empty;

            try
            {
                GPFPProperties gpFPProperties = null;
                gpFPGlyph.GetProperties(out gpFPProperties);

                GPFPGlyphsProperties gpFPGlyphProperties = gpFPProperties as GPFPGlyphsProperties;

                u32gpResult = gpFPGlyphProperties.GetTransformedRect(gpFPGlyph, out ReturnRect);


                if (!GPResult.FAILED(u32gpResult))
                    u32gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetGPFPGlyphRect :-" + exp.ToString();
            }
            return u32gpResult;
        }

        /// <summary>
        /// Same lookup as GetGPFPGlyphRect, but through GetTransformedRectGeometry, which also
        /// fills bIsRotation. The code it returns is passed on as is, without being normalised to
        /// S_OK.
        /// </summary>
        public static GPResult GetGPFPGlyphRectGeometry(GPFPGlyphElement gpFPGlyph, out Rect rect, out bool bIsRotation)
        {
            GPResult u32gpResult = new GPResult();
            rect = Rect.Empty;
            bIsRotation = false;

            try
            {
                GPFPProperties gpFPProperties = null;
                gpFPGlyph.GetProperties(out gpFPProperties);

                GPFPGlyphsProperties gpFPGlyphProperties = gpFPProperties as GPFPGlyphsProperties;

                u32gpResult = gpFPGlyphProperties.GetTransformedRectGeometry(gpFPGlyph, out rect, out bIsRotation);
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetGPFPGlyphRectGeometry :-" + exp.ToString();
            }
            return u32gpResult;
        }

        /// <summary>
        /// Reads all transformed rects of a path from its path properties; ResolveTransformForRect
        /// starts from this list. rectList stays null if an exception occurs before the call fills
        /// it.
        /// </summary>
        public static GPResult GetGPFPPathRects(GPFPPathElement gpFPPath, out List<Rect> rectList)
        {
            GPResult u32gpResult = new GPResult();
            rectList = null;

            try
            {
                GPFPProperties gpFPProperties = null;
                gpFPPath.GetProperties(out gpFPProperties);

                GPFPPathProperties gpFPPathProperties = gpFPProperties as GPFPPathProperties;

                if (!GPResult.FAILED(u32gpResult = gpFPPathProperties.GetTranformedPathRects(gpFPPath, out rectList)))
                    u32gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetGPFPPathRect :-" + exp.ToString();
            }
            return u32gpResult;
        }

        /// <summary>
        /// Path counterpart of GetGPFPGlyphRectFigurePoints. It reads the corners from
        /// GetTranformedPathFigure with the same four-segment check and the same page-edge
        /// clamping.
        /// </summary>
        public static GPResult GetGPFPPathRectFigurePoints(GPFPPathElement gpFPPath, out StructPathFigureRect PathFigureRect)
        {
            GPResult u32gpResult = new GPResult();
            PathFigureRect = new StructPathFigureRect();

            try
            {
                GPFPProperties gpFPProperties = null;
                gpFPPath.GetProperties(out gpFPProperties);

                GPFPPathProperties gpFPPathProperties = gpFPProperties as GPFPPathProperties;

                PathFigureCollection PathFigureColl = new PathFigureCollection();
                // A null figure collection skips all the work, returning the code from
                // GetTranformedPathFigure and leaving PathFigureRect at its initial value. The
                // collection created above is replaced by the out argument.
                if (!GPResult.FAILED(u32gpResult = gpFPPathProperties.GetTranformedPathFigure(gpFPPath, out PathFigureColl)) &&
                    null != PathFigureColl)
                {
                    GPFPPathGeometry pRetPathGeometry;
                    // The parser's code is not kept here. Instead, a null geometry skips the
                    // corner lookup and returns the earlier code.
                    GPFPXamlParser.GetGeometryFromData(PathFigureColl.ToString(CultureInfo.InvariantCulture), 0, out pRetPathGeometry);

                    if (null != pRetPathGeometry)
                    {
                        GPFPElement pElement = gpFPPath;

                        while (null != pElement)
                        {
                            pElement = pElement.GetParent();

                            if (GPFPElementType.GPFPFixedPage == pElement.GetElementType())
                                break;
                        }

                        if (null == pElement)
                        {
                            u32gpResult.ErrorCode = GPResult.E_FAIL;
                            u32gpResult.ErrorMessage = "Failed to Get Fixed Page Element.";
                            goto Cleanup;
                        }

                        GPFPFixedPage gpFixedPage = pElement as GPFPFixedPage;

                        List<GPFPPathFigure> gpPathFigLst = pRetPathGeometry.PathFigureCollection;

                        if (1 == gpPathFigLst.Count && 4 == gpPathFigLst[0].GPFPSegmentCollection.Count)
                        {
                            List<IGPFPSegment> gpSegCollection = gpPathFigLst[0].GPFPSegmentCollection;
                            GPFPLineSegment gpLineSeg = gpSegCollection[0] as GPFPLineSegment;
                            double dbXPos = gpLineSeg.LinePoint[0].X;
                            double dbYPos = gpLineSeg.LinePoint[0].Y;

                            PathFigureRect.pTopRight = new Point(dbXPos, dbYPos);
                            if (PathFigureRect.pTopRight.X > gpFixedPage.FixedPageWidth)
                                PathFigureRect.pTopRight.X = gpFixedPage.FixedPageWidth;

                            gpLineSeg = gpSegCollection[1] as GPFPLineSegment;
                            dbXPos = gpLineSeg.LinePoint[0].X;
                            dbYPos = gpLineSeg.LinePoint[0].Y;

                            PathFigureRect.pBottomRight = new Point(dbXPos, dbYPos);
                            if (PathFigureRect.pBottomRight.X > gpFixedPage.FixedPageWidth)
                                PathFigureRect.pBottomRight.X = gpFixedPage.FixedPageWidth;
                            if (PathFigureRect.pBottomRight.Y > gpFixedPage.FixedPageHeight)
                                PathFigureRect.pBottomRight.Y = gpFixedPage.FixedPageHeight;

                            gpLineSeg = gpSegCollection[2] as GPFPLineSegment;
                            dbXPos = gpLineSeg.LinePoint[0].X;
                            dbYPos = gpLineSeg.LinePoint[0].Y;

                            PathFigureRect.pBottomLeft = new Point(dbXPos, dbYPos);
                            if (PathFigureRect.pBottomLeft.Y > gpFixedPage.FixedPageHeight)
                                PathFigureRect.pBottomLeft.Y = gpFixedPage.FixedPageHeight;


                            gpLineSeg = gpSegCollection[3] as GPFPLineSegment;
                            dbXPos = gpLineSeg.LinePoint[0].X;
                            dbYPos = gpLineSeg.LinePoint[0].Y;

                            PathFigureRect.pTopLeft = new Point(dbXPos, dbYPos);
                        }
                        // S_OK is set whether or not the figure had the four-segment shape, so the
                        // code alone does not show whether the corners were filled.
                        u32gpResult.ErrorCode = GPResult.S_OK;
                    }
                }
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetGPFPPathRectFigurePoints :-" + exp.ToString();
            }

        Cleanup:
            return u32gpResult;
        }

        /// <summary>
        /// Reads a path's single transformed rect. SortYOrderGPFPElement uses it for path tops,
        /// while ResolveTransformForRect works from the multi-rect GetGPFPPathRects instead.
        /// </summary>
        public static GPResult GetGPFPPathRect(GPFPPathElement gpFPPath, out Rect ReturnRect)
        {
            GPResult u32gpResult = new GPResult();
            ReturnRect = Rect.Empty;

            try
            {
                GPFPProperties gpFPProperties = null;
                gpFPPath.GetProperties(out gpFPProperties);

                GPFPPathProperties gpFPPathProperties = gpFPProperties as GPFPPathProperties;

                if (!GPResult.FAILED(u32gpResult = gpFPPathProperties.GetTranformedPathRect(gpFPPath, out ReturnRect)))
                    u32gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception exp)
            {
                u32gpResult.ErrorCode = GPResult.E_EXCEPTION;
                u32gpResult.ErrorMessage = "UIElementManager_GetGPFPPathRect :-" + exp.ToString();
            }
            return u32gpResult;
        }
    }
}
