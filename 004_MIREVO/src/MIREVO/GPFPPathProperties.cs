/*
 * Reads and edits the properties of one Path element held as an XML node. Init walks the element's
 * attributes and then its child property elements, records the node behind each property, and
 * rewrites StrokeDashArray into merged dash and gap pairs. The getters turn those nodes into
 * wrapper objects or numbers on first use and cache them in fields. The GetNew and Set methods
 * create or replace nodes on the element. GetTranformedPathRects and GetTranformedPathFigure
 * compute the path's bounds, widen them for sharp miter joins, and then clip and transform them by
 * the path and by each enclosing canvas in turn.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Xml;
using System.Globalization;
using System.Text;
using System.Reflection;

namespace MIREVO
{
    /// <summary>
    /// Keeps one XmlNode per path property found by Init, either an attribute or a Path.X child
    /// element, next to a lazily built wrapper or parsed value for it. Each public method reports
    /// through a GPResult, and exceptions are caught into it as E_EXCEPTION with the exception text
    /// as the message.
    /// </summary>
    public class GPFPPathProperties : GPFPProperties
    {
        /// <summary>
        /// NaN means no thickness has been read or set yet. In the miter-widening code, 1.0 &lt;
        /// NaN is false, so a path whose thickness was never read or set gets no widening.
        /// </summary>
        private double m_dStrokeThickness = double.NaN;
        /// <summary>
        /// Text of the Key node, filled by GetXKey; null until the first successful read.
        /// </summary>
        private string m_strXKey;
        private XmlNode m_xmlXKey;
        /// <summary>
        /// Set by Init from the StrokeDashArray attribute. After Init it holds the merged list that
        /// was written back, or stays empty when the attribute was removed as a solid line.
        /// </summary>
        private string m_strStrokeDashArray;
        private XmlNode m_xmlStrokeDashArray;

        /// <summary>
        /// Re-read from m_xmlStrokeLineJoin on every bounds computation; only the exact text
        /// "Miter" enables miter widening.
        /// </summary>
        private string m_strStrokeLineJoin;
        private XmlNode m_xmlStrokeLineJoin;

        /// <summary>
        /// Kept as text and parsed with the invariant culture each time it is used.
        /// </summary>
        private string m_strStrokeMiterLimit;
        private XmlNode m_xmlStrokeMiterLimit;

        private XmlNode m_xmlStrokeThickness;
        /// <summary>
        /// Each GPFP wrapper field is built from its matching XmlNode the first time its getter
        /// runs, then reused until a Set method replaces it.
        /// </summary>
        private GPFPMatrixTransform m_gpFPRenderTransform;
        private XmlNode m_xmlRenderTransform;
        private XmlNode m_xmlOpacityMask ;
        private GPFPOpacityMask m_gpFPOpacityMask;
        private GPFPClip m_gpFPclip;
        private XmlNode m_xmlClip;
        private GPFPPathData m_gpFPdata;
        private XmlNode m_xmlData;
        private GPFPFill m_gpFPfill;
        private XmlNode m_xmlFill ;
        private GPFPStroke m_gpFPstroke;
        private XmlNode m_xmlStroke;
        private XmlNode m_xmlOpacity ;
        /// <summary>
        /// Null until GetOpacity reads the node or SetOpacity writes a value.
        /// </summary>
        private double? m_dOpacity = null;
        /// <summary>
        /// Rect.Empty means not yet computed. GetTranformedPathRects fills it as the union of
        /// m_pathRectList.
        /// </summary>
        private Rect m_pathRect = Rect.Empty;
        /// <summary>
        /// Per-rect bounds after the path clip, the path transform and the canvas ancestors;
        /// assigned once and then returned by later calls.
        /// </summary>
        private List<Rect> m_pathRectList;

        /// <summary>
        /// Returns S_FALSE with opacity 1.0 when readFromSource is false and the element has no
        /// Opacity node. Otherwise the first call reads the node through ReadOpacity and caches the
        /// value. Later calls return the cached value whatever readFromSource is, so a value
        /// written by SetOpacity is what callers see afterwards.
        /// </summary>
        public GPResult GetOpacity(bool readFromSource, out double opacity)
        {
            GPResult gpResult=new GPResult();
            opacity = 1.0;
            try
            {

                if (!readFromSource && null == m_xmlOpacity)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }
                if (null == m_dOpacity)
                {
                    GPXamlParser.ReadOpacity(m_xmlOpacity,out opacity);
                    m_dOpacity = opacity;
                }
                else
                {
                    opacity = (double)m_dOpacity;
                }
                 gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Creates the Opacity attribute on first use and writes the value with the invariant
        /// culture, so 0.5 becomes "0.5" on any locale. The cache is updated in the same step so
        /// GetOpacity returns the new value without reparsing.
        /// </summary>
        public GPResult SetOpacity(double opacity)
        {
            GPResult gpResult = new GPResult();
            try
            {
                {
                    if (null == m_xmlOpacity)
                    {
                        // The new attribute is appended to the element and kept in m_xmlOpacity,
                        // so a second call reuses it instead of adding a duplicate.
                        m_xmlOpacity = GPXmlNode.OwnerDocument.CreateAttribute("Opacity");
                        GPXmlNode.Attributes.Append((XmlAttribute)m_xmlOpacity);
                    }
                    m_xmlOpacity.Value = opacity.ToString(CultureInfo.InvariantCulture);
                    m_dOpacity = opacity;
                    gpResult.ErrorCode = GPResult.S_OK;
                    return gpResult;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// With readFromSource false and a cached key, the cache is returned. Otherwise ReadXKey
        /// writes straight into the cache field. If that read fails, the builder stays empty and
        /// the method still reports S_OK, so an empty result can mean either no key or an
        /// unreadable one.
        /// </summary>
        public GPResult GetXKey(bool readFromSource, out StringBuilder sbKeyValue)
        {
            GPResult gpResult = new GPResult();
            sbKeyValue = null;
            try
            {
                sbKeyValue = new StringBuilder();
                if (!readFromSource && m_strXKey != null)
                {
                    sbKeyValue.Append(m_strXKey);
                }
                else if (!GPResult.FAILED(GPXamlParser.ReadXKey(m_xmlXKey, out m_strXKey)))
                {
                    sbKeyValue.Append(m_strXKey);
                }
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetXKey(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Returns S_FALSE and null when Init found no RenderTransform attribute or
        /// Path.RenderTransform child and GetNewPathRenderTransform has not created one. The
        /// wrapper lives in m_gpFPRenderTransform, shared with GetNewPathRenderTransform and
        /// SetRenderTransform.
        /// </summary>
        public GPResult GetRenderTransform(out GPFPMatrixTransform gPFPMatrixTransform)
        {
            GPResult gpResult = new GPResult();
            gPFPMatrixTransform = null;
            try
            {
                if (null == m_xmlRenderTransform)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }
                if (null == m_gpFPRenderTransform)
                    m_gpFPRenderTransform = new GPFPMatrixTransform(m_xmlRenderTransform, GPXamlParser);
                gPFPMatrixTransform = m_gpFPRenderTransform;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetRenderTransform(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Replaces only the cached wrapper; neither the element's XML nor m_xmlRenderTransform
        /// changes. GetRenderTransform therefore still returns S_FALSE when m_xmlRenderTransform is
        /// null, and bounds already cached in m_pathRectList are not recomputed.
        /// </summary>
        public GPResult SetRenderTransform(GPFPMatrixTransform gPFPMatrixTransform)
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_gpFPRenderTransform = gPFPMatrixTransform;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetRenderTransform(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// The wrapper is built from the clip node and the path's render-transform node as they
        /// stand on the first call. It is shared with GetNewPathClip through m_gpFPclip.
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
                    return gpResult;
                }
                if (null == m_gpFPclip)
                    m_gpFPclip = new GPFPClip(m_xmlClip, m_xmlRenderTransform, GPXamlParser);
                gPFPClip = m_gpFPclip;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetClip(...) :- " + ex.ToString();
            }
            return gpResult;
        }


        /// <summary>
        /// Stores the wrapper first, then returns S_FALSE if the element has no attribute named
        /// Clip. A clip given as a Path.Clip child counts as absent here. Otherwise the attribute
        /// takes the current value of m_xmlClip.
        /// </summary>
        public GPResult SetClip(GPFPClip gPFPClip)
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_gpFPclip = gPFPClip;
                if (null == GPXmlNode.Attributes["Clip"])
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }
                GPXmlNode.Attributes["Clip"].Value = m_xmlClip.Value;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetClip(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Returns S_FALSE with null when the path has no Data. The wrapper receives the clip,
        /// stroke thickness, render transform and stroke nodes along with the data node. It is
        /// built on the first call only, so nodes replaced later, for example by SetStroke, are not
        /// seen by it.
        /// </summary>
        public GPResult GetPathData(out GPFPPathData gpFPPathData)
        {
            GPResult gpResult = new GPResult();
            gpFPPathData = null;
            try
            {
                if (null == m_xmlData)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }
                if (null == m_gpFPdata)
                    m_gpFPdata = new GPFPPathData(m_xmlData, m_xmlClip, m_xmlStrokeThickness, m_xmlRenderTransform, m_xmlStroke, GPXamlParser);

                gpFPPathData = m_gpFPdata;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetPathData(...) :- " + ex.ToString();
            }
            return gpResult;
        }
        /// <summary>
        /// Produces the figures of a single rectangle. The rectangle is the path's bounds widened
        /// for miters, clipped by the path's own clip, transformed by its render transform, then
        /// clipped and transformed by each enclosing canvas, and finally flattened into line
        /// segments. It neither reads nor fills m_pathRect or m_pathRectList. The output stays an
        /// empty collection unless every step succeeds.
        /// </summary>
        public GPResult GetTranformedPathFigure(GPFPPathElement gpFPPath, out PathFigureCollection pathFigureCollection)
        {
            GPResult gpResult = new GPResult();
            pathFigureCollection = new PathFigureCollection();
            try
            {
                GPFPPathData gpFPPathData;
                if (!GPResult.FAILED(gpResult = GetPathData(out gpFPPathData)))
                {
                    Rect gpFPPathRect;
                    // Extra margin for sharp miter corners. It stays 0 unless the join is Miter,
                    // the limit exceeds 10 and the thickness exceeds 1.
                    double dMultipliedMiterLimit = 0.0;

                    if (!GPResult.FAILED(gpResult = GPXamlParser.ReadStrokeLineJoin(m_xmlStrokeLineJoin, out m_strStrokeLineJoin)))
                    {
                        if (null != m_xmlStrokeMiterLimit)
                        {

                            if (GPResult.FAILED(gpResult = GPXamlParser.ReadStrokeMiterLimit(m_xmlStrokeMiterLimit, out m_strStrokeMiterLimit)))
                            {
                                goto End_GetTranformedPathFigure;
                            }
                            // The limit is parsed with the invariant culture, so "12.5" reads as
                            // 12.5 on any locale. Text that does not parse throws, and the
                            // exception is reported as E_EXCEPTION.
                            if (("Miter" == m_strStrokeLineJoin) && (10.0 < double.Parse(m_strStrokeMiterLimit, CultureInfo.InvariantCulture)))
                            {
                                if (null != m_xmlStrokeThickness)
                                {
                                    if (GPResult.FAILED(gpResult = GPXamlParser.ReadStrokeThickness(m_xmlStrokeThickness, out m_dStrokeThickness)))
                                    {
                                        goto End_GetTranformedPathFigure;
                                    }

                                }
                                // When the element has no StrokeThickness node, the last value
                                // read or set is used. If there is none, NaN fails this test and
                                // the margin stays 0.
                                if (1.0 < m_dStrokeThickness)
                                {
                                    // Example: a limit of 20 and a thickness of 4 give 20 × 4 / 2
                                    // = 40. A limit of exactly 10 gives 0, because the test above
                                    // is strict.
                                    dMultipliedMiterLimit = (double.Parse(m_strStrokeMiterLimit, CultureInfo.InvariantCulture)) * (m_dStrokeThickness / 2.0);
                                }
                            }
                        }
                        if (!GPResult.FAILED(gpResult = gpFPPathData.GetPathRect(false, dMultipliedMiterLimit, out gpFPPathRect)))
                        {
                            GPFPClip gpFPClip = null;

                            gpResult = GetClip(out gpFPClip);
                            if (!GPResult.FAILED(gpResult))
                            {
                                Rect gpFPClipRect = Rect.Empty;

                                if (null != gpFPClip)
                                {
                                    gpFPClip.GetClipRect(false, out gpFPClipRect);
                                    if (GPResult.FAILED(gpResult))
                                        goto End_GetTranformedPathFigure;
                                }



                                GPFPMatrixTransform gpFPRenderTransform = null;

                                gpResult = GetRenderTransform(out gpFPRenderTransform);
                                if (!GPResult.FAILED(gpResult))
                                {
                                    MatrixTransform matrixTransform = null;

                                    // A matrix equal to the identity attaches no transform, so the
                                    // geometry stays untransformed.
                                    if (null != gpFPRenderTransform)
                                    {
                                        Matrix gpFPMatrix = Matrix.Identity;


                                        gpResult = gpFPRenderTransform.GetMatrix(false, out gpFPMatrix);
                                        if (GPResult.FAILED(gpResult))
                                        {
                                            goto End_GetTranformedPathFigure;
                                        }
                                        if ((Matrix.Identity != gpFPMatrix) && (Matrix.Identity != gpFPMatrix))
                                        {
                                            matrixTransform = new MatrixTransform(gpFPMatrix);
                                        }
                                    }
                                    if (Rect.Empty != gpFPClipRect)
                                    {
                                        // ResolveClip updates gpFPPathRect in place through ref.
                                        GPFPXamlParser.ResolveClip(gpFPClipRect, ref gpFPPathRect);
                                        if (GPResult.FAILED(gpResult))
                                        {
                                            goto End_GetTranformedPathFigure;
                                        }
                                    }

                                    // The rectangle is kept as a geometry so the path transform
                                    // can be attached without losing rotation. Flattening then
                                    // gives the transformed corners rather than an axis-aligned
                                    // box, unless a canvas clip rebuilds the geometry from its
                                    // bounds.
                                    RectangleGeometry rectGeometry = new RectangleGeometry(gpFPPathRect);

                                    if (null != matrixTransform)
                                    {
                                        rectGeometry.Transform = matrixTransform;
                                    }
                                    GPFPElement gpFPPathParent = gpFPPath.GetParent();
                                    // The || short-circuits: a parent that is not a canvas skips
                                    // ResolveTransformAndClip. A canvas parent folds in its own
                                    // clip and transform and those of its canvas ancestors first.
                                    if (GPFPElementType.GPFPCanvas != gpFPPathParent.GetElementType() || !GPResult.FAILED(gpResult = ResolveTransformAndClip((GPFPCanvasElement)gpFPPathParent, ref rectGeometry)))
                                    {
                                        // Flattening turns the possibly transformed rectangle into
                                        // one closed polygon figure; a rotated rectangle yields
                                        // four slanted edges.
                                        PathGeometry pathGeometry = rectGeometry.GetFlattenedPathGeometry();
                                        pathFigureCollection = pathGeometry.Figures;
                                        gpResult.ErrorCode = GPResult.S_OK;
                                    }
                                }
                            }
                        }
                    }
                }
            End_GetTranformedPathFigure: ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetTranformedPathRect(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Returns the union of the per-rect bounds. While m_pathRect is still empty it runs
        /// GetTranformedPathRects, which fills m_pathRect as a side effect, and then reads the
        /// field. The list that call returns is not used here.
        /// </summary>
        public GPResult GetTranformedPathRect(GPFPPathElement gpFPPath, out Rect gpFpRect)
        {
            GPResult gpResult = new GPResult();
            gpFpRect = Rect.Empty;
            try
            {
                if (Rect.Empty != m_pathRect)
                {
                    gpFpRect = m_pathRect;
                }
                else
                {
                    List<Rect> gpFpRectList = new List<Rect>();
                    if (GPResult.FAILED(gpResult = GetTranformedPathRects(gpFPPath, out gpFpRectList)))
                    {
                        goto End_GetTranformedPathRect;
                    }
                    gpFpRect = m_pathRect;
                }
    
                gpResult.ErrorCode = GPResult.S_OK;
            End_GetTranformedPathRect: ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetTranformedPathRect(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Computes, once per object, the list of non-overlapping rects that covers the path, and
        /// caches it together with their union. The steps run in this order: miter margin,
        /// GetNonOverlappedPathRects, path clip, path render transform applied per rect, then
        /// canvas ancestors through ResolveTransformForRects. Later calls hand back the cached list
        /// object itself, so a caller that edits it edits the cache.
        /// </summary>
        public GPResult GetTranformedPathRects(GPFPPathElement gpFPPath, out List<Rect> gpFpRectList)
        {
            GPResult gpResult = new GPResult();
            gpFpRectList = null;
            try
            {
                if (null == m_pathRectList)
                {
                    List<Rect> gpFpRectListTemp = null;
                    GPFPPathData gpFPPathData;
                    gpResult = GetPathData(out gpFPPathData);
                    // A path without Data yields S_FALSE, leaves the output null and caches
                    // nothing, so the next call tries again.
                    if (GPResult.FAILED(gpResult) || (GPResult.S_FALSE == gpResult.ErrorCode))
                    {
                        goto End_GetTranformedPathRects;
                    }
                    double dMultipliedMiterLimit = 0.0;

                    // The same miter rule as GetTranformedPathFigure; the line join and limit are
                    // re-read from their nodes on every uncached call.
                    if (GPResult.FAILED(gpResult = GPXamlParser.ReadStrokeLineJoin(m_xmlStrokeLineJoin, out m_strStrokeLineJoin)))
                    {
                        goto End_GetTranformedPathRects;
                    }
                    if (null != m_xmlStrokeMiterLimit)
                    {

                        if (GPResult.FAILED(gpResult = GPXamlParser.ReadStrokeMiterLimit(m_xmlStrokeMiterLimit, out m_strStrokeMiterLimit)))
                        {
                            goto End_GetTranformedPathRects;
                        }
                        if (("Miter" == m_strStrokeLineJoin) && (10.0 < double.Parse(m_strStrokeMiterLimit, CultureInfo.InvariantCulture)))
                        {
                            if (null != m_xmlStrokeThickness)
                            {
                                if (GPResult.FAILED(gpResult = GPXamlParser.ReadStrokeThickness(m_xmlStrokeThickness, out m_dStrokeThickness)))
                                {
                                    goto End_GetTranformedPathRects;
                                }

                            }
                            if (1.0 < m_dStrokeThickness)
                            {
                                // Example: join Miter, limit 11 and thickness 2 give 11 × 2 / 2 =
                                // 11. A thickness of exactly 1 gives 0, because the test above is
                                // strict.
                                dMultipliedMiterLimit = (double.Parse(m_strStrokeMiterLimit, CultureInfo.InvariantCulture)) * (m_dStrokeThickness / 2.0);
                            }
                        }
                    }
                    if (GPResult.FAILED(gpResult = gpFPPathData.GetNonOverlappedPathRects(false, dMultipliedMiterLimit, out gpFpRectListTemp)))
                    {
                        goto End_GetTranformedPathRects;
                    }

                    // Create copy
                    Rect[] gpFpRects = new Rect[gpFpRectListTemp.Count];
                    gpFpRectListTemp.CopyTo(gpFpRects);
                    // Copying into a new list means the clip and transform edits below write to a
                    // list this object owns, not to the one GetNonOverlappedPathRects returned.
                    gpFpRectList = new List<Rect>(gpFpRects.Length);
                    for (int iPathRect = 0; iPathRect < gpFpRects.Length; iPathRect++)
                    {
                        gpFpRectList.Add(gpFpRects[iPathRect]);
                    }

                    GPFPClip gpFPClip = null;
                    gpResult = GetClip(out gpFPClip);
                    if (GPResult.FAILED(gpResult))
                        goto End_GetTranformedPathRects;
                    if (null != gpFPClip)
                    {
                        Rect gpFPClipRect = Rect.Empty;
                        gpResult = gpFPClip.GetClipRect(false, out gpFPClipRect);
                        if (GPResult.FAILED(gpResult))
                            goto End_GetTranformedPathRects;
                        if (Rect.Empty != gpFPClipRect)
                        {
                            // Each rect is clipped on its own. If ResolveClip fails for one, the
                            // loop stops and the remaining rects keep their unclipped values.
                            for (int iPathRect = 0; iPathRect < gpFpRectList.Count; iPathRect++)
                            {
                                Rect rect = gpFpRectList[iPathRect];
                                gpResult = GPFPXamlParser.ResolveClip(gpFPClipRect, ref rect);
                                if (GPResult.FAILED(gpResult))
                                    break;
                                gpFpRectList[iPathRect] = rect;
                            }
                        }
                    }
                    // One geometry per rect, with the same index as in gpFpRectList;
                    // ResolveTransformForRects relies on that alignment.
                    List<RectangleGeometry> lstGeometries = new List<RectangleGeometry>();
                    for (int iPathRect = 0; iPathRect < gpFpRectList.Count; iPathRect++)
                    {
                        RectangleGeometry rectGeometry = new RectangleGeometry(gpFpRectList[iPathRect]);
                        lstGeometries.Add(rectGeometry);
                    }
                    
                    GPFPMatrixTransform gpFPRenderTransform = null;
                    gpResult = GetRenderTransform(out gpFPRenderTransform);
                    if (GPResult.FAILED(gpResult))
                        goto End_GetTranformedPathRects;
                    if (null != gpFPRenderTransform)
                    {
                        Matrix gpFPMatrix = Matrix.Identity;
                        gpResult = gpFPRenderTransform.GetMatrix(false, out gpFPMatrix);
                        if (GPResult.FAILED(gpResult))
                            goto End_GetTranformedPathRects;
                        // For a non-identity matrix, each rect is replaced by the axis-aligned
                        // bounds of its transformed self. Example: 0,0,10,10 rotated by 45 degrees
                        // becomes about -7.07,0,14.14,14.14, so boxes grow under rotation.
                        if ((Matrix.Identity != gpFPMatrix))
                        {
                            for (int iPathRect = 0; iPathRect < gpFpRectList.Count; iPathRect++)
                            {
                                MatrixTransform matrixTransform = new MatrixTransform(gpFPMatrix);
                                lstGeometries[iPathRect].Transform = matrixTransform;

                                gpFpRectList[iPathRect] = lstGeometries[iPathRect].Bounds;
                            }
                        }
                    }
                    GPFPElement gpFPPathParent = gpFPPath.GetParent();
                    // Only a canvas parent adds its clip and transform; any other parent type ends
                    // the chain.
                    if (GPFPElementType.GPFPCanvas == gpFPPathParent.GetElementType())
                    {
                        if (GPResult.FAILED(gpResult = ResolveTransformForRects((GPFPCanvasElement)gpFPPathParent, lstGeometries, ref gpFpRectList)))
                        {
                            goto End_GetTranformedPathRects;
                        }
                    }
                    // The list is cached before the union is built, so both caches describe the
                    // same rects.
                    m_pathRectList = gpFpRectList;

                    for (int iPathRect = 0; iPathRect < m_pathRectList.Count; iPathRect++)
                    {
                        // Union changes the struct field in place. m_pathRect starts empty, and a
                        // union with an empty rect gives the other rect, so the first rect seeds
                        // it. An empty list leaves m_pathRect empty.
                        m_pathRect.Union(m_pathRectList[iPathRect]);
                    }
                }
                else
                {
                    gpFpRectList = m_pathRectList;
                }

                gpResult.ErrorCode = GPResult.S_OK;
            End_GetTranformedPathRects: ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetTranformedPathRect(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Folds one canvas into the rect list, then recurses to that canvas's parent while the
        /// parent is also a canvas. Clip and transform are therefore applied innermost canvas first
        /// and outermost last, and at each level the canvas clip comes before the canvas transform.
        /// </summary>
        static private GPResult ResolveTransformForRects(GPFPCanvasElement gpFPCanvas, List<RectangleGeometry> lstGeometries, ref List<Rect> rectList)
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
                    // A canvas without a clip wrapper skips the clip step and goes straight to its
                    // transform.
                    if (null != gpFPClip)
                    {
                        Rect gpFPClipRect ;

                        gpFPClip.GetClipRect(true, out gpFPClipRect);
                        if (Rect.Empty != gpFPClipRect)
                        {
                            // The canvas clip is applied to every rect in place, in the
                            // coordinates the rects have reached so far.
                            for (int iPathRect = 0; iPathRect < rectList.Count; iPathRect++)
                            {
                                Rect rect = rectList[iPathRect];
                                GPFPXamlParser.ResolveClip(gpFPClipRect, ref rect);
                                rectList[iPathRect] = rect;
                            }
                        }
                    }
                    GPFPMatrixTransform gpFPRenderTransform;
                    gpResult = gpFPCanvasProperties.GetRenderTransform(out gpFPRenderTransform);
                    // Starts as the identity, so a canvas without a transform leaves the rects
                    // unchanged.
                    Matrix Cumulativematrix = Matrix.Identity;
                    if (null != gpFPRenderTransform)
                    {
                        gpFPRenderTransform.GetMatrix(true, out Cumulativematrix);
                        if (Matrix.Identity != Cumulativematrix)
                        {
                            for (int iPathRect = 0; iPathRect < rectList.Count; iPathRect++)
                            {
                                // Each geometry is rebuilt from the current rect, which already
                                // includes the path transform and any inner canvas. The canvas
                                // matrix therefore maps that box, and the result is again an
                                // axis-aligned bounding box.
                                lstGeometries[iPathRect] = new RectangleGeometry(rectList[iPathRect]);
                                if (null != lstGeometries[iPathRect].Transform && Matrix.Identity != lstGeometries[iPathRect].Transform.Value)
                                {
                                    // Matrix.Multiply(a, b) applies a first and then b, in WPF's
                                    // row-vector convention, so the geometry's own transform comes
                                    // before the canvas matrix.
                                    Matrix gMatrix = Matrix.Multiply(lstGeometries[iPathRect].Transform.Value, Cumulativematrix);
                                    MatrixTransform matrixTransform = new MatrixTransform(gMatrix);
                                    lstGeometries[iPathRect].Transform = matrixTransform;
                                }
                                else
                                {
                                    lstGeometries[iPathRect].Transform = new MatrixTransform(Cumulativematrix);
                                }
                                rectList[iPathRect] = lstGeometries[iPathRect].Bounds;                               
                            }
                        }
                    }
                    GPFPElement gpFPCanvasParent = gpFPCanvas.GetParent();
                    if (GPFPElementType.GPFPCanvas == gpFPCanvasParent.GetElementType())
                    {
                        // The same geometry list and rect list are handed to the parent canvas; a
                        // failure there is returned at once without setting S_OK.
                        if (GPResult.FAILED(gpResult = ResolveTransformForRects((GPFPCanvasElement)gpFPCanvasParent, lstGeometries, ref rectList)))
                        {
                            return gpResult;
                        }
                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "UIElementManager_ResolveTransformAndClip :-" + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// The single-geometry counterpart of ResolveTransformForRects, used by
        /// GetTranformedPathFigure. The geometry may be replaced by a new object, and ref lets the
        /// caller see that replacement.
        /// </summary>
        static private GPResult ResolveTransformAndClip(GPFPCanvasElement gpFPCanvas, ref RectangleGeometry rectGeometry)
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
                        Rect gpFPClipRect;
                        gpFPClip.GetClipRect(true, out gpFPClipRect);
                        if (Rect.Empty != gpFPClipRect)
                        {
                            // Clipping works on the axis-aligned Bounds, which include any
                            // transform already attached. The rebuilt geometry carries no
                            // transform, so a rotated rectangle becomes its clipped bounding box
                            // at this point.
                            Rect rect = rectGeometry.Bounds;
                            GPFPXamlParser.ResolveClip(gpFPClipRect, ref rect);
                            rectGeometry = new RectangleGeometry(rect);
                        }
                    }
                    GPFPMatrixTransform gpFPRenderTransform;
                    gpResult = gpFPCanvasProperties.GetRenderTransform(out gpFPRenderTransform);
                    Matrix Cumulativematrix = Matrix.Identity;
                    if (null != gpFPRenderTransform)
                    {
                        
                        gpFPRenderTransform.GetMatrix(true, out Cumulativematrix);
                        if (Matrix.Identity != Cumulativematrix)
                        {
                            // An existing non-identity transform is combined with the canvas
                            // matrix, path transform first; otherwise the canvas matrix alone is
                            // attached. The geometry keeps its shape, so a rotation survives into
                            // the flattened figure unless an outer clip rebuilds it.
                            if (null != rectGeometry.Transform && Matrix.Identity != rectGeometry.Transform.Value)
                            {
                                Matrix gMatrix = Matrix.Multiply(rectGeometry.Transform.Value, Cumulativematrix);
                                MatrixTransform matrixTransform = new MatrixTransform(gMatrix);
                                rectGeometry.Transform = matrixTransform;
                            }
                            else
                            {
                                rectGeometry.Transform = new MatrixTransform(Cumulativematrix);
                            }

                        }
                    }
                    GPFPElement gpFPCanvasParent = gpFPCanvas.GetParent();
                    if (GPFPElementType.GPFPCanvas == gpFPCanvasParent.GetElementType())
                    {
                        // The parent canvas is resolved after this one, so outer clips and
                        // transforms act on the result of the inner ones.
                        if (GPResult.FAILED(gpResult = ResolveTransformAndClip((GPFPCanvasElement)gpFPCanvasParent, ref rectGeometry)))
                        {
                            return gpResult;
                        }
                    }
                    gpResult.ErrorCode = GPResult.S_OK;
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "UIElementManager_ResolveTransformAndClip :-" + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Works like SetClip: the wrapper is stored first, then the method returns S_FALSE if the
        /// element has no attribute named Data. A Path.Data child counts as absent here. Otherwise
        /// the attribute takes the current value of m_xmlData.
        /// </summary>
        public GPResult SetPathData(GPFPPathData gpFPPathData)
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_gpFPdata = gpFPPathData;
                if (null == GPXmlNode.Attributes["Data"])
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }
                GPXmlNode.Attributes["Data"].Value = m_xmlData.Value;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetPathData(...) :- " + ex.ToString();
            }
            return gpResult; ;
        }

        /// <summary>
        /// Makes sure a Fill node exists, creating and appending a Path.Fill child element in the
        /// XPS namespace when Init found none. A new GPFPFill is built over that node on every
        /// call, and m_gpFPfill is not updated, so GetFill can still return an earlier wrapper. If
        /// Fill was given as an attribute, the new wrapper is built over that attribute.
        /// </summary>
        public GPResult GetNewFill(out GPFPFill NewFillObject)
        {
            GPResult gpResult = new GPResult();
            NewFillObject = null;
            try
            {
                if (null == m_xmlFill)
                {
                    m_xmlFill = GPXmlNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Path.Fill", "http://schemas.microsoft.com/xps/2005/06");
                    GPXmlNode.AppendChild(m_xmlFill);
                }

                NewFillObject = new GPFPFill(m_xmlFill,GPXamlParser);
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult; ;
        }

        /// <summary>
        /// Returns S_FALSE and null when no Fill attribute or child exists and GetNewFill has not
        /// created one. The wrapper is built once and kept in m_gpFPfill.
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
                    return gpResult;
                }

                if (null == m_gpFPfill)
                    m_gpFPfill = new GPFPFill(m_xmlFill, GPXamlParser);
                gpFPFill = m_gpFPfill;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetFill(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Replaces only the cached wrapper; the Fill node on the element is left as it is.
        /// </summary>
        public GPResult SetFill(GPFPFill gpFPFill)
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_gpFPfill = gpFPFill;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetFill(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Returns S_FALSE and null when no Stroke node is known. The wrapper is built once, and
        /// SetStroke replaces it.
        /// </summary>
        public GPResult GetStroke(out GPFPStroke gPFPStroke)
        {
            GPResult gpResult = new GPResult();
            gPFPStroke = null;
            try
            {
                if (null == m_xmlStroke)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }

                if (null == m_gpFPstroke)
                    m_gpFPstroke = new GPFPStroke(m_xmlStroke, GPXamlParser);
                gPFPStroke = m_gpFPstroke;

                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetStroke(...) :- " + ex.ToString();
            }

            return gpResult;
        }

        /// <summary>
        /// Returns S_FALSE and null without an OpacityMask node. The wrapper is built once from the
        /// node Init recorded; no method in this class creates that node.
        /// </summary>
        public GPResult GetOpacityMask(out GPFPOpacityMask gpFPOpacityMask)
        {
            GPResult gpResult = new GPResult();
            gpFPOpacityMask = null;
            try
            {
                if (null == m_xmlOpacityMask)
                {
                    gpResult.ErrorCode = GPResult.S_FALSE;
                    return gpResult;
                }
                if (null == m_gpFPOpacityMask)
                    m_gpFPOpacityMask = new GPFPOpacityMask(m_xmlOpacityMask, GPXamlParser);
                gpFPOpacityMask = m_gpFPOpacityMask;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetOpacityMask(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        
        /// <summary>
        /// Creates a detached Path.Stroke element in the XPS namespace. It is not added to the
        /// path, and nothing in this object refers to it until SetStroke attaches it.
        /// </summary>
        public GPResult GetNewStroke(out GPFPStroke gpFpStroke)
        {
            GPResult gpResult = new GPResult();
            gpFpStroke = null;
            try
            {

                XmlNode xmlStroke = GPXmlNode.OwnerDocument.CreateNode(XmlNodeType.Element, "Path.Stroke", "http://schemas.microsoft.com/xps/2005/06");
                gpFpStroke = new GPFPStroke(xmlStroke, GPXamlParser);

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            gpResult.ErrorCode = GPResult.S_OK;
            return gpResult;
        }

        /// <summary>
        /// GetXmlNode gives the node behind the wrapper, and that node becomes the path's only
        /// stroke node. An existing stroke node, attribute or child element, is removed first, and
        /// then the new one is appended to the matching collection, attributes or children.
        /// </summary>
        public GPResult SetStroke(GPFPStroke gPFPStroke)
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_gpFPstroke = gPFPStroke;
                XmlNode xmlNode = GetXmlNode(gPFPStroke);
                if (null == m_xmlStroke)
                {
                    m_xmlStroke = xmlNode;
                    if (m_xmlStroke is XmlAttribute)
                        GPXmlNode.Attributes.Append(m_xmlStroke as XmlAttribute);
                    else
                        GPXmlNode.AppendChild(m_xmlStroke);
                }
                else
                {
                    // Removing before appending keeps the element from holding two strokes. If the
                    // new node is the current one, it is removed and appended again, which moves a
                    // child element to the end.
                    if (m_xmlStroke is XmlAttribute)
                        GPXmlNode.Attributes.Remove(m_xmlStroke as XmlAttribute);
                    else
                        GPXmlNode.RemoveChild(m_xmlStroke);

                    m_xmlStroke = xmlNode;
                    if (xmlNode is XmlAttribute)
                        GPXmlNode.Attributes.Append(m_xmlStroke as XmlAttribute);
                    else
                        GPXmlNode.AppendChild(m_xmlStroke);
                }

                gpResult.ErrorCode = GPResult.S_OK;

            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetStroke(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// The output defaults to 1.0. With readFromSource false and a value already cached, the
        /// cache is returned; otherwise ReadStrokeThickness reads m_xmlStrokeThickness and the
        /// cache is refreshed.
        /// </summary>
        public GPResult GetStrokeThickness(bool readFromSource, out double strokeThicknessValue)
        {
            GPResult gpResult = new GPResult();
            strokeThicknessValue = 1.0;
            try
            {

                if (!readFromSource && !double.IsNaN(m_dStrokeThickness))
                {
                    strokeThicknessValue = m_dStrokeThickness;
                }
                else
                {
                    if (GPResult.FAILED(GPXamlParser.ReadStrokeThickness(m_xmlStrokeThickness, out strokeThicknessValue)))
                        goto End_GetStrokeThickness;
                    m_dStrokeThickness = strokeThicknessValue;
                }
                gpResult.ErrorCode = GPResult.S_OK;
            End_GetStrokeThickness: ;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "GetStrokeThickness(...) :- " + ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Writes the value to the StrokeThickness attribute, creating it by name if needed, with
        /// the invariant culture, so 2.5 is stored as "2.5". m_xmlStrokeThickness is not
        /// reassigned. When it is null, the rect methods fall back on m_dStrokeThickness, which
        /// this method has just set.
        /// </summary>
        public GPResult SetStrokeThickness(double strokeThicknessValue)
        {
            GPResult gpResult = new GPResult();
            try
            {
                m_dStrokeThickness = strokeThicknessValue;
                XmlAttribute xmlAttributeStrokeThickness = null;
                if (null == (xmlAttributeStrokeThickness = GPXmlNode.Attributes["StrokeThickness"]))
                {
                    xmlAttributeStrokeThickness = GPXmlNode.OwnerDocument.CreateAttribute("StrokeThickness");
                    GPXmlNode.Attributes.Append(xmlAttributeStrokeThickness);
                }
                xmlAttributeStrokeThickness.Value = strokeThicknessValue.ToString(CultureInfo.InvariantCulture);
                gpResult.ErrorCode = GPResult.S_OK;                
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "SetStrokeThickness(...) :- " + ex.ToString();
            }
            return gpResult; ;
        }

        /// <summary>
        /// Leaves every node field null and the caches at their initial values; nothing here calls
        /// Init.
        /// </summary>
        public GPFPPathProperties()
            : base()
        {

        }

        /// <summary>
        /// The base constructor receives the element node and parser that GPXmlNode and
        /// GPXamlParser expose to Init and to the getters.
        /// </summary>
        public GPFPPathProperties(XmlNode gpXmlNode, GPFPXamlParser gpFPXamlParser)
            : base(gpXmlNode, gpFPXamlParser)
        {
        }

        /// <summary>
        /// Records the node behind each path property, first from attributes and then from child
        /// elements. OpacityMask, Fill and Stroke are also checked through GetFillBrush, whose
        /// outputs are discarded. A failed check sets E_FAIL, but scanning goes on, and gpResult is
        /// reassigned by later checks and by each GetNextElement call, so the returned code is that
        /// of the last one made.
        /// </summary>
        protected override GPResult Init()
        {
            GPResult gpResult = new GPResult(string.Empty, GPResult.S_OK);
            try
            {
                // i is the count read once. After the StrokeDashArray branch removes its
                // attribute, it lowers both i and j, so the attribute that moves into slot j is
                // still visited.
                for (int i = GPXmlNode.Attributes.Count, j = 0; j < i; j++)
                {
                    switch (GPXmlNode.Attributes[j].LocalName)
                    {
                        // Attributes are matched by local name, so a prefixed attribute such as
                        // x:Key is recorded here too.
                        case "Key":
                            m_xmlXKey = GPXmlNode.Attributes[j];
                            break;
                        case "RenderTransform":
                            m_xmlRenderTransform = GPXmlNode.Attributes[j];
                            break;
                        case "OpacityMask":
                            m_xmlOpacityMask = GPXmlNode.Attributes[j];
                            XmlNode xmlNode1 = null;
                            IGPFPBrush gpFpBrush1 = null;
                            // The check only validates the brush; the node recorded above is kept
                            // even when it fails.
                            if (GPResult.FAILED(gpResult = GPXamlParser.GetFillBrush(m_xmlOpacityMask, out gpFpBrush1, out xmlNode1)))
                            {
                                gpResult.ErrorCode = GPResult.E_FAIL;
                                gpResult.ErrorMessage = "Error in resolving Opacity Mask.";
                                break;
                            }
                            break;
                        case "Clip":
                            m_xmlClip = GPXmlNode.Attributes[j];
                            break;
                        case "Fill":
                            m_xmlFill = GPXmlNode.Attributes[j];
                            XmlNode xmlNode2 = null;
                            IGPFPBrush gpFpBrush2 = null;
                            if (GPResult.FAILED(gpResult = GPXamlParser.GetFillBrush(m_xmlFill, out gpFpBrush2, out xmlNode2)))
                            {
                                gpResult.ErrorCode = GPResult.E_FAIL;
                                gpResult.ErrorMessage = "Error in resolving Fill.";
                                break;
                            }
                            break;
                        case "Data":
                            m_xmlData = GPXmlNode.Attributes[j];
                            break;
                        case "Stroke":
                            m_xmlStroke = GPXmlNode.Attributes[j];
                            XmlNode xmlNode3 = null;
                            IGPFPBrush gpFpBrush3 = null;
                            if (GPResult.FAILED(gpResult = GPXamlParser.GetFillBrush(m_xmlStroke, out gpFpBrush3, out xmlNode3)))
                            {
                                gpResult.ErrorCode = GPResult.E_FAIL;
                                gpResult.ErrorMessage = "Error in resolving Stroke.";
                                break;
                            }
                            break;
                        case "Opacity":
                            m_xmlOpacity = GPXmlNode.Attributes[j];
                            break;
                        case "StrokeThickness":
                            m_xmlStrokeThickness = GPXmlNode.Attributes[j];
                            break;
                        case "StrokeLineJoin":
                            m_xmlStrokeLineJoin = GPXmlNode.Attributes[j];
                            break;
                        case "StrokeMiterLimit":
                            m_xmlStrokeMiterLimit = GPXmlNode.Attributes[j];
                            break;
                        case "StrokeDashArray":
                            m_xmlStrokeDashArray = GPXmlNode.Attributes[j];
                            // An unreadable or empty value leaves the attribute untouched, and the
                            // field keeps the text just read.
                            if (GPResult.FAILED(GPXamlParser.ReadStrokeDashArray(m_xmlStrokeDashArray, out m_strStrokeDashArray)) || 0 == m_strStrokeDashArray.Length)
                            {
                                break;
                            }
                            // The trailing space makes every token, including the last, end at a
                            // separator that IndexOf can find.
                            m_strStrokeDashArray += ' ';
                            List<double> listDashArray = new List<double>();
                            int CharCountDash = 0;
                            int next = -1;
                            string strValue = String.Empty;
                            next = m_strStrokeDashArray.IndexOf(' ', next + 1);
                            double dDash = 0.0;
                            double dDashGap = 0.0;
                            // Each pass reads one dash and one gap. Example: "2 0 3 1" reads (2,0)
                            // and then (3,1), and AppendDashList merges them into 5 1 because the
                            // first gap is zero.
                            while (-1 != next)
                            {
                                strValue = m_strStrokeDashArray.Substring(CharCountDash, next - CharCountDash);
                                CharCountDash = next + 1;
                                // NumberStyles.Any also accepts exponents and thousands
                                // separators, so "1e2" parses as 100 and "1,000" as 1000 under the
                                // invariant culture.
                                if (!double.TryParse(strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out dDash))
                                {
                                    gpResult.ErrorMessage = "GPFPPathProperties_Init()---- The value of Stroke Dash Value is not a\"" + strValue + "\" is not a valid double value.";
                                    break;
                                }


                                next = m_strStrokeDashArray.IndexOf(' ', next + 1);
                                // An odd count ends here. For "1 2 3", the 3 is read, no gap
                                // follows, next becomes -1, and the loop ends with the list 1 2,
                                // so the write-back drops the 3. The message is set, but the error
                                // code is not changed.
                                if (-1 == next)
                                {
                                    gpResult.ErrorMessage = "GPFPPathProperties_Init()---- The value of Stroke Dash Value is not valid.";
                                    break;
                                }
                                strValue = m_strStrokeDashArray.Substring(CharCountDash, next - CharCountDash);
                                CharCountDash = next + 1;
                                if (!double.TryParse(strValue, NumberStyles.Any, CultureInfo.InvariantCulture, out dDashGap))
                                {
                                    gpResult.ErrorMessage = "GPFPPathProperties_Init()---- The value of Stroke Dash Gap Value is not a\"" + strValue + "\" is not a valid double value.";
                                    break;
                                }
                                if (GPResult.FAILED(AppendDashList(dDash, dDashGap, listDashArray)))
                                {
                                    break;
                                }

                                next = m_strStrokeDashArray.IndexOf(' ', next + 1);
                            }

                            // The field is rebuilt from the merged list below; when the attribute
                            // is removed, it stays empty.
                            m_strStrokeDashArray = string.Empty;
                            // After merging, a single pair with a zero gap is a solid line. The
                            // attribute is removed from the element rather than written back. A
                            // value that does not parse, such as an empty one between two
                            // separators, stops the loop with next still on a separator; the
                            // markup is then left as written, not replaced by the pairs read so far.
                            if ((-1 == next) && (2 == listDashArray.Count) && (0.0 == listDashArray[1]))
                            {
                                // The attribute is removed by index j. Lowering i and j keeps the
                                // outer loop in step with the shortened collection.
                                GPXmlNode.Attributes.Remove(GPXmlNode.Attributes[j]);
                                i--;
                                j--;
                            }
                            else if (-1 == next)
                            {
                                // Values are joined by single spaces and formatted with the
                                // invariant culture; for "2 0 3 1", the attribute becomes "5 1".
                                for (int iDash = 0; iDash < listDashArray.Count; iDash++)
                                {
                                    if (0 < iDash)
                                        m_strStrokeDashArray += " ";
                                    m_strStrokeDashArray += listDashArray[iDash].ToString(CultureInfo.InvariantCulture);
                                }
                                // The attribute is looked up by name rather than by j, and its
                                // value is overwritten in place.
                                GPXmlNode.Attributes["StrokeDashArray"].Value = m_strStrokeDashArray;

                            }
                            break;
                    }
                }
                // Child elements are handled after attributes, so a Path.Fill or similar element
                // replaces a node recorded from an attribute of the same property. iNode is read
                // once; index is passed by reference, so GetNextElement can move it forward.
                for (int iNode = GPXmlNode.ChildNodes.Count, index = 0; index < iNode; index++)
                {
                    XmlNode xmlNodeChildNode = null;

                    // A failing GetNextElement stops the child scan; the nodes recorded so far are
                    // kept.
                    if (GPResult.FAILED(gpResult = GPXamlParser.GetNextElement(GPXmlNode.ChildNodes, ref index, out xmlNodeChildNode)))
                    {
                        gpResult.ErrorCode = GPResult.E_FAIL;
                        break;
                    }
                    #region // Path Childern Nodes Other Then Attributes ( Rendertransform/ Fill/ Stroke/ OpacityMask/ Data/ Clip) -------------------------------------------------------

                    switch (xmlNodeChildNode.LocalName)
                    {
                        #region // Path.RenderTransform

                        case "Path.RenderTransform":
                            {
                                m_xmlRenderTransform = xmlNodeChildNode;
                                break;
                            }
                        #endregion

                        #region // Path.OpacityMask

                        case "Path.OpacityMask":
                            {
                                m_xmlOpacityMask = xmlNodeChildNode;
                                XmlNode xmlNode1 = null;
                                IGPFPBrush gpFpBrush1 = null;
                                if (GPResult.FAILED(gpResult = GPXamlParser.GetFillBrush(m_xmlOpacityMask, out gpFpBrush1, out xmlNode1)))
                                {
                                    gpResult.ErrorCode = GPResult.E_FAIL;
                                    // continue moves straight to the next child. Nothing follows
                                    // the switch inside the loop, so it has the same effect as
                                    // break.
                                    continue;
                                }

                                break;
                            }
                        #endregion

                        #region // Path.Clip

                        case "Path.Clip":
                            {
                                m_xmlClip = xmlNodeChildNode;
                                break;
                            }
                        #endregion

                        #region // Path.Fill

                        case "Path.Fill":
                            {
                                m_xmlFill = xmlNodeChildNode;
                                XmlNode xmlNode1 = null;
                                IGPFPBrush gpFpBrush1 = null;
                                if (GPResult.FAILED(gpResult = GPXamlParser.GetFillBrush(m_xmlFill, out gpFpBrush1, out xmlNode1)))
                                {
                                    gpResult.ErrorCode = GPResult.E_FAIL;
                                    continue;
                                }

                                break;
                            }
                        #endregion

                        #region // Path.Data

                        case "Path.Data":
                            {
                                m_xmlData = xmlNodeChildNode;

                                break;
                            }
                        #endregion

                        #region // Path.Stroke

                        case "Path.Stroke":
                            {
                                m_xmlStroke = xmlNodeChildNode;
                                XmlNode xmlNode1 = null;
                                IGPFPBrush gpFpBrush1 = null;
                                if (GPResult.FAILED(gpResult = GPXamlParser.GetFillBrush(m_xmlStroke, out gpFpBrush1, out xmlNode1)))
                                {
                                    // This case goes on to break after a failed check; the effect
                                    // on the loop is the same as continue in the cases above.
                                    gpResult.ErrorCode = GPResult.E_FAIL;
                                }
                                break;
                            }
                       #endregion
                    }
                    #endregion // End Path Childern Nodes Other Then Attributes 
                }
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = "Init():- " + ex.ToString();
            }
            return gpResult;
        }
        /// <summary>
        /// Merges the new pair into the previous one when the previous gap is zero. With [2,0] and
        /// (3,1), the list becomes [5,1]; with [2,1] and (3,1), it becomes [2,1,3,1]. A zero gap in
        /// the new pair is kept and can absorb the next pair too.
        /// </summary>
        static private GPResult AppendDashList(double dDash, double dDashGap, List<double> listDashArray)
        {
            GPResult gpResult = new GPResult();
            try
            {
                if (2 <= listDashArray.Count)
                {
                    if (0.0 == listDashArray[listDashArray.Count - 1])
                    {
                        listDashArray[listDashArray.Count - 2] += dDash;
                        listDashArray[listDashArray.Count - 1] += dDashGap;
                    }
                    else
                    {
                        listDashArray.Add(dDash);
                        listDashArray.Add(dDashGap);
                    }
                }
                else
                {
                    listDashArray.Add(dDash);
                    listDashArray.Add(dDashGap);
                }             
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Creates an empty Data attribute when the path has none. The wrapper shares m_gpFPdata
        /// with GetPathData; when it is built here it gets no clip, thickness, transform or stroke
        /// nodes, and GetPathData afterwards returns this same wrapper.
        /// </summary>
        public GPResult GetNewPathData(out GPFPPathData NewPathData)
        {
            GPResult gpResult = new GPResult();
            NewPathData = null;
            try
            {
                if (null == m_xmlData)
                {
                    m_xmlData = GPXmlNode.OwnerDocument.CreateAttribute("Data");
                    GPXmlNode.Attributes.Append((XmlAttribute)m_xmlData);
                }
                if (null == m_gpFPdata)
                    m_gpFPdata = new GPFPPathData(m_xmlData, null, null, null, null, GPXamlParser);

                NewPathData = m_gpFPdata;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult; ;
        }

        /// <summary>
        /// Creates an empty RenderTransform attribute when no transform node exists, then builds or
        /// reuses the wrapper in m_gpFPRenderTransform, which GetRenderTransform shares.
        /// </summary>
        public GPResult GetNewPathRenderTransform(out GPFPMatrixTransform Newmatrix)
        {
            GPResult gpResult = new GPResult();
            Newmatrix = null;
            try
            {
                if (null == m_xmlRenderTransform)
                {
                    m_xmlRenderTransform = GPXmlNode.OwnerDocument.CreateAttribute("RenderTransform");
                    GPXmlNode.Attributes.Append((XmlAttribute)m_xmlRenderTransform);
                }
                if (null == m_gpFPRenderTransform)
                    m_gpFPRenderTransform = new GPFPMatrixTransform(m_xmlRenderTransform, GPXamlParser);
                Newmatrix = m_gpFPRenderTransform;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult;
        }

        /// <summary>
        /// Creates an empty Clip attribute when no clip node exists. The wrapper in m_gpFPclip,
        /// shared with GetClip, is built with the render-transform node known at that moment.
        /// </summary>
        public GPResult GetNewPathClip(out GPFPClip Newclip)
        {
            GPResult gpResult = new GPResult();
            Newclip = null;
            try
            {
                if (null == m_xmlClip)
                {
                    m_xmlClip = GPXmlNode.OwnerDocument.CreateAttribute("Clip");
                    GPXmlNode.Attributes.Append((XmlAttribute)m_xmlClip );
                }
                if (null == m_gpFPclip)
                    m_gpFPclip = new GPFPClip(m_xmlClip, m_xmlRenderTransform, GPXamlParser);
                Newclip = m_gpFPclip;
                gpResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }
            return gpResult;
        }
    }
}
