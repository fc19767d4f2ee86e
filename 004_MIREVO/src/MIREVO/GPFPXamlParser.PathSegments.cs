/*
 * Turns path markup into the program's own geometry objects and measures them. Three private
 * readers each take one XAML element (ArcSegment, PolyQuadraticBezierSegment, PolyBezierSegment),
 * check its name and attributes, and fill a segment object through an out parameter. The static
 * GetGeometryFromData walks a path mini-language string one character at a time, hands each
 * drawing command to the static Parse of the matching segment type, and groups the results into
 * figures. CalculateBoundingRect takes a finished geometry and unites per-figure boxes built from
 * segment points, arc bounds measured by WPF and the geometry's transform. All four methods report
 * through a GPResult and turn any exception into E_EXCEPTION.
 */
using System;
using System.Xml;
using System.Text;
using System.Windows;
using System.Collections.Generic;
using System.Windows.Media;
using System.Globalization;
namespace MIREVO
{
    /// <summary>
    /// GPFPXamlParser is an class that parse 'data' attribute of an XMLNode
    /// and returns corresponding PathGeometry object.
    /// </summary>
    public partial class GPFPXamlParser : GPFPProperties, IDisposable
    {
        #region Class Methods

        /// <summary>
        /// Reads one ArcSegment element into a GPFPArcSegment. A null node or one with another name
        /// gives E_INVALIDARG. An element with no attributes, or missing any of Size,
        /// RotationAngle, Point, IsLargeArc or SweepDirection, or whose rotation, large-arc flag or
        /// sweep text does not parse, gives S_FALSE with ArcSegment null. Only IsStroked is
        /// optional. The attributes are checked in that fixed order, so the first missing one
        /// decides the return.
        /// </summary>
        private GPResult ResolveArcSegment(XmlNode XmlArcSeg, out GPFPArcSegment ArcSegment)
        {
            GPResult stResult = new GPResult();
            string StrTemp = string.Empty;
            string StrTemp1 = string.Empty;
            bool IsLargeArc = false;
            int XRotationAngle = 0;
            // C# requires the out parameter to be assigned before any return, so it starts as null
            // for the early exits below.
            ArcSegment = null;
            try
            {
                if (XmlArcSeg == null)
                {
                    stResult.ErrorCode = GPResult.E_INVALIDARG;
                    stResult.ErrorMessage = "GPFPXamlParser.ResolveArcSegment : -\r\n                        null has been passed";
                    return stResult;
                }
                // LocalName excludes any namespace prefix, so a prefixed element is accepted, but
                // the comparison is exact and case-sensitive, so "arcSegment" is rejected as a
                // wrong node.
                if (!("ArcSegment" == XmlArcSeg.LocalName))
                {
                    stResult.ErrorCode = GPResult.E_INVALIDARG;
                    stResult.ErrorMessage = "GPFPXamlParser.ResolveArcSegment : -\r\n                        Wrong node  has been passed";
                    return stResult;
                }
                // An element with no attributes is not treated as an argument error, only as an
                // empty result: S_FALSE and no segment.
                if (XmlArcSeg.Attributes.Count == 0)
                {
                    stResult.ErrorCode = GPResult.S_FALSE;
                    return stResult;
                }
                // The object exists from here on, so each early S_FALSE return below sets
                // ArcSegment back to null itself; a caller sees no half-filled segment on those
                // paths.
                ArcSegment = new GPFPArcSegment();
                if (XmlArcSeg.Attributes["Size"] == null)
                {
                    ArcSegment = null;
                    stResult.ErrorCode = GPResult.S_FALSE;
                    return stResult;
                }
                // Size is read as two numbers split at a comma. For "10, 20" the space is dropped,
                // "10" is parsed into the width when the comma arrives, and "20" accumulates until
                // the last character and is parsed into the height, giving Size = (10, 20).
                StrTemp = XmlArcSeg.Attributes["Size"].Value;
                StringBuilder StrResult = new StringBuilder();
                double dResSizeWidth = 0.0;
                double dResSizeHeight = 0.0;
                // Any character for which Char.IsWhiteSpace is true is skipped wherever it occurs,
                // even inside a number, so "1 0,20" reads the same as "10,20".
                for (int i = 0; i < StrTemp.Length; i++)
                {
                    if (!Char.IsWhiteSpace(StrTemp[i]))
                    {
                        if (',' == StrTemp[i])
                        {
                            // InvariantCulture makes the dot the decimal separator whatever the
                            // user's locale. NumberStyles.Any would also accept a comma as a
                            // thousands separator, but a comma never reaches the parser because it
                            // splits the pair first.
                            if (Double.TryParse(StrResult.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out dResSizeWidth) == false)
                            {
                                stResult.ErrorCode = GPResult.S_FALSE;
                                stResult.ErrorMessage = "GPFPXamlParser_ResolveArcSegment\"---The value ---\"" + StrResult.ToString() + "\" is not a valid double value.";
                                break;
                            }
                            // Emptying the buffer starts the second number; without it the height
                            // text would hold both numbers run together.
                            StrResult.Length = 0;
                        }
                        else
                        {
                            StrResult.Append(StrTemp[i]);
                            // The height is parsed only at the final character of the string, so
                            // the second number ends with the attribute rather than at a
                            // separator. A third value simply replaces the width: "1,2,3" sets the
                            // width to 1, then to 2, and the height to 3, giving (2, 3).
                            if (i == StrTemp.Length - 1 && (!String.IsNullOrEmpty(StrResult.ToString())))
                            {
                                if (Double.TryParse(StrResult.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out dResSizeHeight) == false)
                                {
                                    stResult.ErrorCode = GPResult.S_FALSE;
                                    stResult.ErrorMessage = "GPFPXamlParser_ResolveArcSegment\"---The value ---\"" + StrResult.ToString() + "\" is not a valid double value.";
                                    break;
                                }
                                // Size is assigned only here, once the second number has parsed; a
                                // failed parse leaves the loop through break before this line.
                                ArcSegment.Size = new Point(dResSizeWidth, dResSizeHeight);
                                StrResult.Length = 0;
                            }
                        }
                    }
                }
                // RotationAngle is required and must parse as an integer under the invariant
                // culture; a missing attribute or text that is not an integer ends the read with
                // S_FALSE.
                if (XmlArcSeg.Attributes["RotationAngle"] == null)
                {
                    ArcSegment = null;
                    stResult.ErrorCode = GPResult.S_FALSE;
                    return stResult;
                }
                if (!Int32.TryParse(XmlArcSeg.Attributes["RotationAngle"].Value, NumberStyles.Any, CultureInfo.InvariantCulture, out XRotationAngle))
                {
                    ArcSegment = null;
                    stResult.ErrorCode = GPResult.S_FALSE;
                    return stResult;
                }
                ArcSegment.XRotation = XRotationAngle;
                if (XmlArcSeg.Attributes["Point"] == null)
                {
                    ArcSegment = null;
                    stResult.ErrorCode = GPResult.S_FALSE;
                    return stResult;
                }
                // Point, the arc's end point, is read with the same split-at-comma scheme as Size,
                // so "20,0" gives Point = (20, 0).
                StrTemp = XmlArcSeg.Attributes["Point"].Value;
                // The builder is shared with the Size loop; emptying it and zeroing both doubles
                // keeps anything left over from Size out of the point's first number.
                StrResult.Remove(0, StrResult.Length);
                dResSizeWidth = 0.0;
                dResSizeHeight = 0.0;
                // Same scan as for Size, but the result goes to ArcSegment.Point.
                for (int i = 0; i < StrTemp.Length; i++)
                {
                    if (!Char.IsWhiteSpace(StrTemp[i]))
                    {
                        if (',' == StrTemp[i])
                        {
                            if (Double.TryParse(StrResult.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out dResSizeWidth) == false)
                            {
                                stResult.ErrorCode = GPResult.S_FALSE;
                                stResult.ErrorMessage = "GPFPXamlParser_ResolveArcSegment\"---The value ---\"" + StrResult.ToString() + "\" is not a valid double value.";
                                break;
                            }
                            StrResult.Length = 0;
                        }
                        else
                        {
                            StrResult.Append(StrTemp[i]);
                            if (i == StrTemp.Length - 1 && (!String.IsNullOrEmpty(StrResult.ToString())))
                            {
                                if (Double.TryParse(StrResult.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out dResSizeHeight) == false)
                                {
                                    stResult.ErrorCode = GPResult.S_FALSE;
                                    stResult.ErrorMessage = "GPFPXamlParser_ResolveArcSegment\"---The value ---\"" + StrResult.ToString() + "\" is not a valid double value.";
                                    break;
                                }
                                ArcSegment.Point = new Point(dResSizeWidth, dResSizeHeight);
                                StrResult.Length = 0;
                            }
                        }
                    }
                }
                // IsLargeArc is required as well.
                if (XmlArcSeg.Attributes["IsLargeArc"] == null)
                {
                    ArcSegment = null;
                    stResult.ErrorCode = GPResult.S_FALSE;
                    return stResult;
                }
                // Boolean.TryParse accepts only "True" or "False" in any letter case, with
                // surrounding white space allowed; text such as "1" or "yes" fails and drops the
                // segment.
                if (!Boolean.TryParse(XmlArcSeg.Attributes["IsLargeArc"].Value, out IsLargeArc))
                {
                    ArcSegment = null;
                    stResult.ErrorCode = GPResult.S_FALSE;
                    return stResult;
                }
                ArcSegment.IsLargeArc = IsLargeArc;
                // SweepDirection is the last required attribute.
                if (XmlArcSeg.Attributes["SweepDirection"] == null)
                {
                    ArcSegment = null;
                    stResult.ErrorCode = GPResult.S_FALSE;
                    return stResult;
                }
                // The text must equal "ClockWise" or "CounterClockWise" ignoring case. Checking
                // first means Enum.Parse below is reached only with one of these two spellings.
                if (String.Compare(XmlArcSeg.Attributes["SweepDirection"].Value, "ClockWise", StringComparison.OrdinalIgnoreCase) != 0 && String.Compare(XmlArcSeg.Attributes["SweepDirection"].Value, "CounterClockWise", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    ArcSegment = null;
                    stResult.ErrorCode = GPResult.S_FALSE;
                    return stResult;
                }
                // Enum.Parse is called with ignoreCase true, so "clockwise" and "CLOCKWISE" map to
                // the same EfSweep value.
                ArcSegment.EfSweep = (EfSweep)System.Enum.Parse(typeof(EfSweep), XmlArcSeg.Attributes["SweepDirection"].Value, true);
                // IsStroked is optional and defaults to true when the attribute is absent.
                bool fIsStroked = true;
                if (XmlArcSeg.Attributes["IsStroked"] != null)
                {
                    // The text "false" in any case turns stroking off, as in the Bezier readers.
                    if (String.Compare(XmlArcSeg.Attributes["IsStroked"].Value, "false", StringComparison.OrdinalIgnoreCase) == 0)
                        fIsStroked = false;
                }
                ArcSegment.IsStroked = fIsStroked;
                // S_OK is set only after every required attribute has been stored on the segment.
                stResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                // Any exception becomes E_EXCEPTION, with the method name and the full exception
                // text in the message.
                stResult.ErrorCode = GPResult.E_EXCEPTION;
                stResult.ErrorMessage = "GPFPXamlParser_ResolveArcSegment" + ex.ToString();
            }
            return stResult;
        }
        /// <summary>
        /// Reads the Points attribute of a PolyQuadraticBezierSegment element into a
        /// GPFPQuadraticBezierCurve. A null or wrongly named node gives E_INVALIDARG. An element
        /// without attributes or without Points gives S_FALSE with QuadbrazCurve still null. Points
        /// are "x,y" pairs separated by spaces, appended to the curve's points list in the order
        /// they appear.
        /// </summary>
        private GPResult ResolveQuadBrazierCurve(XmlNode XmlQuadSegment, out GPFPQuadraticBezierCurve QuadbrazCurve)
        {
            GPResult stResult = new GPResult();
            QuadbrazCurve = null;
            try
            {
                if (XmlQuadSegment == null)
                {
                    stResult.ErrorCode = GPResult.E_INVALIDARG;
                    stResult.ErrorMessage = "GPFPXamlParser.ResolveQuadBrazierCurve : -\r\n                        null has been passed";
                    return stResult;
                }
                // As in the arc reader, the LocalName comparison is exact and ignores any
                // namespace prefix.
                if (!("PolyQuadraticBezierSegment" == XmlQuadSegment.LocalName))
                {
                    stResult.ErrorCode = GPResult.E_INVALIDARG;
                    stResult.ErrorMessage = "GPFPXamlParser.ResolveQuadBrazierCurve : -\r\n                        Wrong node has been passed";
                    return stResult;
                }
                if (XmlQuadSegment.Attributes.Count == 0)
                {
                    stResult.ErrorCode = GPResult.S_FALSE;
                    return stResult;
                }
                // Points is the only required attribute; IsStroked is read afterwards and may be
                // absent.
                if (XmlQuadSegment.Attributes["Points"] == null)
                {
                    stResult.ErrorCode = GPResult.S_FALSE;
                    return stResult;
                }
                // The curve is created only after the checks above, so every earlier return leaves
                // the out parameter null.
                QuadbrazCurve = new GPFPQuadraticBezierCurve();
                string StringPoints = XmlQuadSegment.Attributes["Points"].Value;
                StringBuilder StrResult = new StringBuilder();
                double PointX = 0.0;
                double PointY = 0.0;
                int nPointCount = 0;
                // While this flag is false, space characters are skipped, and the first other
                // character sets it. It is cleared again only after the first completed point, so
                // runs of spaces are skipped at the start and between the first and second pairs;
                // after that a space is always taken as the end of a y value.
                bool fIsInValidSpace = false;
                for (int i = 0; i < StringPoints.Length; i++)
                {
                    // Only the space character is handled as a separator; tabs or line breaks fall
                    // through to the buffering branch like digits.
                    if (' ' == StringPoints[i] && !fIsInValidSpace) continue;
                    fIsInValidSpace = true;
                    // A comma closes the x value of the current pair.
                    if (',' == StringPoints[i])
                    {
                        if (Double.TryParse(StrResult.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out PointX) == false)
                        {
                            stResult.ErrorMessage = "GPFPXamlParser.ResolveQuadBrazierCurve---- The value is not a\"" + StrResult.ToString() + "\" is not a valid double value.";
                            break;
                        }
                        StrResult.Length = 0;
                    }
                    else if (' ' == StringPoints[i])
                    {
                        // A space after a number closes the y value: the pair is added to the list
                        // and counted.
                        if (Double.TryParse(StrResult.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out PointY) == false)
                        {
                            stResult.ErrorMessage = "GPFPXamlParser.ResolveQuadBrazierCurve---- The value is not a\"" + StrResult.ToString() + "\" is not a valid double value.";
                            break;
                        }
                        StrResult.Length = 0;
                        QuadbrazCurve.points.Add(new Point(PointX, PointY));
                        nPointCount++;
                        // Trace for "0,0 10,10 20,0": "0" and the comma give x = 0; "0" and the
                        // space give y = 0 and add (0,0) with count 1, which clears the flag;
                        // "10,10" and the next space add (10,10) with count 2; "20," sets x = 20,
                        // and the final "0" is handled in the branch below, adding (20,0).
                        if (2 > nPointCount)
                        {
                            fIsInValidSpace = false;
                        }
                    }
                    else
                    {
                        StrResult.Append(StringPoints[i]);
                        // The last character of the string closes the final y value, so the last
                        // pair needs no trailing space. This point is added without being counted,
                        // since nPointCount only steers the space skipping.
                        if (i == StringPoints.Length - 1)
                        {
                            if (Double.TryParse(StrResult.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out PointY) == false)
                            {
                                stResult.ErrorMessage = "GPFPXamlParser.ResolveQuadBrazierCurve---- The value is not a\"" + StrResult.ToString() + "\" is not a valid double value.";
                                break;
                            }
                            StrResult.Length = 0;
                            QuadbrazCurve.points.Add(new Point(PointX, PointY));
                        }
                    }
                }
                // Stroking defaults to on; only an IsStroked value of "false" in any letter case
                // turns it off, and any other text keeps it on.
                QuadbrazCurve.IsStroked = true;
                if (XmlQuadSegment.Attributes["IsStroked"] != null)
                {
                    if (String.Compare(XmlQuadSegment.Attributes["IsStroked"].Value, "false", StringComparison.OrdinalIgnoreCase) == 0)
                        QuadbrazCurve.IsStroked = false;
                }
                // S_OK is set once the points and stroke flag have been stored.
                stResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                // Exceptions become E_EXCEPTION carrying the exception text.
                stResult.ErrorCode = GPResult.E_EXCEPTION;
                stResult.ErrorMessage = ex.ToString();
            }
            return stResult;
        }
        /// <summary>
        /// Reads the Points attribute of a PolyBezierSegment element into a GPFPCubicBezierCurve.
        /// The node checks, the S_FALSE cases, the out parameter staying null until the curve is
        /// created and the "x,y" pair scanning all match ResolveQuadBrazierCurve; the scan differs
        /// only in skipping runs of spaces up to the third point instead of the second.
        /// </summary>
        private GPResult ResolvePolyBezierCurve(XmlNode XmlBezierCurve, out GPFPCubicBezierCurve BezierCurve)
        {
            GPResult stResult = new GPResult();
            BezierCurve = null;
            try
            {
                if (XmlBezierCurve == null)
                {
                    stResult.ErrorCode = GPResult.E_INVALIDARG;
                    stResult.ErrorMessage = "GPFPXamlParser.ResolveQuadBrazierCurve : -\r\n                        null has been passed";
                    return stResult;
                }
                if (!("PolyBezierSegment" == XmlBezierCurve.LocalName))
                {
                    stResult.ErrorCode = GPResult.E_INVALIDARG;
                    stResult.ErrorMessage = "GPFPXamlParser.ResolveQuadBrazierCurve : -\r\n                        Wrong node has been passed";
                    return stResult;
                }
                if (XmlBezierCurve.Attributes.Count == 0)
                {
                    stResult.ErrorCode = GPResult.S_FALSE;
                    return stResult;
                }
                if (XmlBezierCurve.Attributes["Points"] == null)
                {
                    stResult.ErrorCode = GPResult.S_FALSE;
                    return stResult;
                }
                // Created only after the node and attribute checks, so the early returns leave
                // BezierCurve null.
                BezierCurve = new GPFPCubicBezierCurve();
                string StringPoints = XmlBezierCurve.Attributes["Points"].Value;
                StringBuilder StrResult = new StringBuilder();
                double PointX = 0.0;
                double PointY = 0.0;
                int nPointCount = 0;
                bool fIsInValidSpace = false;
                // Pairs are read as in the quadratic reader: a comma ends x, a space ends y and
                // adds the point, and the last character ends the final y.
                for (int i = 0; i < StringPoints.Length; i++)
                {
                    if (' ' == StringPoints[i] && !fIsInValidSpace) continue;
                    fIsInValidSpace = true;
                    if (',' == StringPoints[i])
                    {
                        if (Double.TryParse(StrResult.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out PointX) == false)
                        {
                            stResult.ErrorMessage = "GPFPXamlParser.ResolveQuadBrazierCurve---- The value is not a\"" + StrResult.ToString() + "\" is not a valid double value.";
                            break;
                        }
                        StrResult.Length = 0;
                    }
                    else if (' ' == StringPoints[i])
                    {
                        if (Double.TryParse(StrResult.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out PointY) == false)
                        {
                            stResult.ErrorMessage = "GPFPXamlParser.ResolveQuadBrazierCurve---- The value is not a\"" + StrResult.ToString() + "\" is not a valid double value.";
                            break;
                        }
                        StrResult.Length = 0;
                        BezierCurve.Points.Add(new Point(PointX, PointY));
                        nPointCount++;
                        // A cubic Bezier is described by three points, two control points and an
                        // end point; the flag is cleared after each of the first two, so runs of
                        // spaces between them are skipped, and from the third point on a space
                        // always ends a y value.
                        if (3 > nPointCount)
                        {
                            fIsInValidSpace = false;
                        }
                    }
                    else
                    {
                        StrResult.Append(StringPoints[i]);
                        // Reaching the end of the string completes the last pair without a
                        // trailing space; this point is not counted.
                        if (i == StringPoints.Length - 1)
                        {
                            if (Double.TryParse(StrResult.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out PointY) == false)
                            {
                                stResult.ErrorMessage = "GPFPXamlParser.ResolveQuadBrazierCurve---- The value is not a\"" + StrResult.ToString() + "\" is not a valid double value.";
                                break;
                            }
                            StrResult.Length = 0;
                            BezierCurve.Points.Add(new Point(PointX, PointY));
                        }
                    }
                }
                // As for the quadratic curve, stroking is on unless IsStroked reads "false" in any
                // letter case.
                BezierCurve.IsStroked = true;
                if (XmlBezierCurve.Attributes["IsStroked"] != null)
                {
                    if (String.Compare(XmlBezierCurve.Attributes["IsStroked"].Value, "false", StringComparison.OrdinalIgnoreCase) == 0)
                        BezierCurve.IsStroked = false;
                }
                stResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                stResult.ErrorCode = GPResult.E_EXCEPTION;
                stResult.ErrorMessage = ex.ToString();
            }
            return stResult;
        }

        /// <summary>
        /// Parses a path mini-language string such as "M 10,20 L 30,40 Z" into a GPFPPathGeometry
        /// whose figures each hold a start point, a segment list and a closed flag. M or m starts a
        /// figure, L, C, S, Q, A, H and V in either case hand the scan to that segment type's
        /// static Parse, and Z or z closes the current figure. StartX and StartY carry the current
        /// point between commands. A null or empty string returns at once with only a message set
        /// and pathgeoObj null. dPathExtraSize goes only to the line, horizontal and vertical
        /// parsers.
        /// </summary>
        public static GPResult GetGeometryFromData(string strdata, double dPathExtraSize, out GPFPPathGeometry pathgeoObj)
        {
            GPResult stResult = new GPResult();
            pathgeoObj = null;
            try
            {
                if (string.IsNullOrEmpty(strdata))
                {
                    stResult.ErrorMessage = "GPFPXamlParser_GetGeometryFromData---- The data object is null.";
                    return stResult;
                }
                pathgeoObj = new GPFPPathGeometry();
                // pathFigObj is the figure being built and pathSegment its segment list. Both stay
                // null until the first M command completes, so a Z before any M dereferences a
                // null figure, which the catch block reports as E_EXCEPTION.
                GPFPPathFigure pathFigObj = null;
                List<IGPFPSegment> pathSegment = null;
                // Store all the path figure objects
                List<GPFPPathFigure> stgathFigArray = new List<GPFPPathFigure>();
                // numBuffer collects the characters of the number the M command is reading and is
                // emptied after each number is parsed.
                StringBuilder numBuffer = new StringBuilder();
                // StartX and StartY are the current point: the start of the latest figure, then
                // wherever the segment parsers, which receive them by reference, leave them. A
                // lowercase m is measured from here.
                double StartX = 0.0;
                double StartY = 0.0;
                // endPointX and endPointY receive the two coordinates of an M command before they
                // become the figure's start.
                double endPointX = 0.0;
                double endPointY = 0.0;
                char cCh;
                // fIsInValidSpace is false while spaces are being skipped; nMFoundCount counts the
                // numbers the current M command has completed; isNewPathFigure is true whenever no
                // figure is open, that is before the first M and after a figure has been stored.
                bool fIsInValidSpace = false;
                byte nMFoundCount = 0;
                bool isNewPathFigure = true;

                // i is the scan index for M coordinates; it lives outside the loop because its
                // value after the scan shows whether the coordinates ran to the end of the string.
                int i = 0;
                for (int j = 0; j < strdata.Length; j++)
                {
                    cCh = strdata[j];
                    // Remove all the begining figure commands
                    if ('f' == cCh || 'F' == cCh)
                    {
                        while ('m' != cCh && 'M' != cCh)
                        {
                            j++;
                            cCh = strdata[j];
                        }
                    }
                    // Spaces between commands are ignored at this level; digits and commas that
                    // reach here match neither branch below and are passed over as well.
                    if (' ' != cCh)
                    {
                        // M or m command
                        if ('M' == cCh || 'm' == cCh)
                        {
                            // The coordinates are scanned with a separate index starting just
                            // after the letter; on success j is moved up to i so the outer loop
                            // resumes after them.
                            i = j + 1;
                            fIsInValidSpace = false;
                            for (; i < strdata.Length; i++)
                            {
                                // This flag is cleared before the scan and after each separator,
                                // so leading spaces are skipped. A space can therefore end a number
                                // only through the branch below after a number has begun.
                                if (' ' == strdata[i] && !fIsInValidSpace)
                                {
                                    continue;
                                }
                                else
                                {
                                    fIsInValidSpace = true;
                                    // A comma or a space ends a number: the first ends x, the
                                    // second ends y and completes the command. For "M 10,20 L",
                                    // the space after M is skipped, "10" is buffered, the comma
                                    // gives x = 10, "20" is buffered and the space gives y = 20,
                                    // creating a figure at (10,20).
                                    if (',' == strdata[i] || ' ' == strdata[i])
                                    {
                                        fIsInValidSpace = false;
                                        nMFoundCount++;
                                        if (1 == nMFoundCount)
                                        {
                                            if (Double.TryParse(numBuffer.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out endPointX) == false)
                                            {
                                                stResult.ErrorMessage = "GPFPXamlParser_GetGeometryFromData---- The value is not a\"" + numBuffer.ToString() + "\" is not a valid double value.";
                                                break;
                                            }
                                            numBuffer.Length = 0;
                                            continue;
                                        }
                                        else if (2 == nMFoundCount)
                                        {
                                            if (Double.TryParse(numBuffer.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out endPointY) == false)
                                            {
                                                stResult.ErrorMessage = "GPFPXamlParser_GetGeometryFromData---- The value is not a\"" + numBuffer.ToString() + "\" is not a valid double value.";
                                                break;
                                            }
                                            numBuffer.Length = 0;
                                            // A new M while a figure is open stores that figure
                                            // first, unclosed, with its segments. After a Z the
                                            // figure has already been stored and isNewPathFigure
                                            // is true, so it is not added a second time.
                                            if (false == isNewPathFigure)
                                            {
                                                if (null != pathFigObj)
                                                {
                                                    pathFigObj.GPFPSegmentCollection = pathSegment;
                                                    pathFigObj.IsClosed = false;
                                                    stgathFigArray.Add(pathFigObj);
                                                    isNewPathFigure = true;
                                                }
                                            }
                                            pathFigObj = new GPFPPathFigure();

                                            // For lowercase m the pair is an offset from the
                                            // current point: when StartX and StartY hold (30,40),
                                            // "m5,5" starts the new figure at (35,45). For
                                            // uppercase M the pair is used as it stands.
                                            if ('m' == cCh)
                                            {
                                                endPointX = endPointX + StartX;
                                                endPointY = endPointY + StartY;
                                            }
                                            // The figure's start becomes the new current point,
                                            // and a fresh segment list receives the commands that
                                            // follow.
                                            StartX = endPointX;
                                            StartY = endPointY;
                                            pathFigObj.StartPoint = new System.Windows.Point(endPointX, endPointY);
                                            pathSegment = new List<IGPFPSegment>();

                                            isNewPathFigure = false;

                                            // j = i leaves the outer loop on the separator, which
                                            // its own j++ then steps past.
                                            j = i;
                                            // The counter is reset so the next M command counts
                                            // its numbers from zero.
                                            nMFoundCount = 0;
                                            break;
                                        }
                                        else
                                        {
                                            stResult.ErrorCode = GPResult.S_FALSE;
                                            break;
                                        }
                                    }
                                    else if (Char.IsDigit(strdata[i]) || '.' == strdata[i] || '-' == strdata[i] || 'e' == strdata[i] || 'E' == strdata[i])
                                    {
                                        numBuffer.Append(strdata[i]);
                                    }
                                    else if (Char.IsLetter(strdata[i]))
                                    {
                                        nMFoundCount++;
                                        if (2 == nMFoundCount)
                                        {
                                            Double.TryParse(numBuffer.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out endPointY);

                                            numBuffer.Length = 0;
                                            if (false == isNewPathFigure)
                                            {
                                                if (null != pathFigObj)
                                                {
                                                    pathFigObj.GPFPSegmentCollection = pathSegment;
                                                    pathFigObj.IsClosed = false;
                                                    stgathFigArray.Add(pathFigObj);
                                                    isNewPathFigure = true;
                                                }
                                            }
                                            pathFigObj = new GPFPPathFigure();

                                            if ('m' == cCh)
                                            {
                                                endPointX = endPointX + StartX;
                                                endPointY = endPointY + StartY;
                                            }
                                            StartX = endPointX;
                                            StartY = endPointY;
                                            pathFigObj.StartPoint = new System.Windows.Point(endPointX, endPointY);
                                            pathSegment = new List<IGPFPSegment>();

                                            isNewPathFigure = false;

                                            // j = i - 1 makes the outer loop's j++ land on the
                                            // letter itself, so the command that follows is
                                            // dispatched next.
                                            j = i - 1;
                                            nMFoundCount = 0;
                                            break;

                                        }
                                        else
                                        {
                                            // A letter that arrives before x has been completed,
                                            // as in "M10L", ends the scan with S_FALSE and no new
                                            // figure; j is unchanged, so the outer loop resumes
                                            // just after the M, passes over the digits and reaches
                                            // the letter again.
                                            stResult.ErrorCode = GPResult.S_FALSE;
                                            break;
                                        }

                                    }
                                }
                            }
                            // The inner scan reached the end of the string without a trailing
                            // space, as in "M10,20", so the final y has not been parsed yet; a
                            // trailing space would already have closed it in the separator branch.
                            // If M is the last character, i - 1 is the M itself, the count reaches
                            // only 1 and the outer loop stops with S_FALSE.
                            if (i == strdata.Length && ' ' != strdata[i - 1])
                            {
                                nMFoundCount++;
                                if (2 == nMFoundCount)
                                {
                                    Double.TryParse(numBuffer.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out endPointY);
                                    numBuffer.Length = 0;

                                    // Nothing follows this figure, so the check after the loop
                                    // stores it as an open figure.
                                    pathFigObj = new GPFPPathFigure();

                                    if ('m' == cCh)
                                    {
                                        endPointX = endPointX + StartX;
                                        endPointY = endPointY + StartY;
                                    }
                                    StartX = endPointX;
                                    StartY = endPointY;
                                    pathFigObj.StartPoint = new System.Windows.Point(endPointX, endPointY);
                                    isNewPathFigure = false;
                                    nMFoundCount = 0;
                                }
                                else
                                {
                                    stResult.ErrorCode = GPResult.S_FALSE;
                                    break;
                                }
                            }
                        }
                        else if (Char.IsLetter(cCh))
                        {
                            // Commands are matched on the uppercase letter, while the original cCh
                            // is passed to each parser so its case remains visible there.
                            switch (cCh.ToString().ToUpper())
                            {
                                case "L":
                                    // Each segment case steps j past the command letter before
                                    // calling Parse, which reads strdata from j and moves j by
                                    // reference. On success j-- cancels the loop's own j++, so the
                                    // character where the parser stopped is examined next; on
                                    // failure the result becomes S_FALSE and that character is
                                    // passed over.
                                    j++;
                                    // The line parser gets both current coordinates and
                                    // dPathExtraSize, along with the current figure's segment list
                                    // by reference.
                                    GPResult stTempResult = GPFPLineSegment.Parse(strdata, cCh, dPathExtraSize, ref StartX, ref StartY, ref j, ref pathSegment);
                                    if (GPResult.FAILED(stTempResult))
                                    {
                                        stResult.ErrorCode = GPResult.S_FALSE;
                                    }
                                    else
                                    {
                                        j--;
                                    }
                                    break;
                                case "C":
                                    j++;
                                    // The cubic, smooth cubic, quadratic and arc parsers take the
                                    // same arguments as the line parser except dPathExtraSize.
                                    GPResult stTempResultCubic = GPFPCubicBezierCurve.Parse(strdata, cCh, ref StartX, ref StartY, ref j, ref pathSegment);
                                    if (GPResult.FAILED(stTempResultCubic))
                                    {
                                        stResult.ErrorCode = GPResult.S_FALSE;
                                    }
                                    else
                                    {
                                        j--;
                                    }
                                    break;
                                case "S":
                                    j++;
                                    GPResult stTempResultSmooth = GPFPSmoothCubicBezierCurve.Parse(strdata, cCh, ref StartX, ref StartY, ref j, ref pathSegment);
                                    if (GPResult.FAILED(stTempResultSmooth))
                                    {
                                        stResult.ErrorCode = GPResult.S_FALSE;
                                    }
                                    else
                                    {
                                        j--;
                                    }
                                    break;
                                case "Q":
                                    j++;
                                    GPResult stTempResultQuad = GPFPQuadraticBezierCurve.Parse(strdata, cCh, ref StartX, ref StartY, ref j, ref pathSegment);
                                    if (GPResult.FAILED(stTempResultQuad))
                                    {
                                        stResult.ErrorCode = GPResult.S_FALSE;
                                    }
                                    else
                                    {
                                        j--;
                                    }
                                    break;
                                case "A":
                                    j++;
                                    GPResult stTempResultArc = GPFPArcSegment.Parse(strdata, cCh, ref StartX, ref StartY, ref j, ref pathSegment);
                                    if (GPResult.FAILED(stTempResultArc))
                                    {
                                        stResult.ErrorCode = GPResult.S_FALSE;
                                    }
                                    else
                                    {
                                        j--;
                                    }
                                    break;
                                case "H":
                                    j++;
                                    // A horizontal line changes only x, so only StartX is passed.
                                    GPResult stTempResultH = GPFPHorizontalLine.Parse(strdata, cCh, dPathExtraSize, ref StartX, ref j, ref pathSegment);
                                    if (GPResult.FAILED(stTempResultH))
                                    {
                                        stResult.ErrorCode = GPResult.S_FALSE;
                                    }
                                    else
                                    {
                                        j--;
                                    }
                                    break;
                                case "V":
                                    j++;
                                    // A vertical line changes only y, so only StartY is passed.
                                    GPResult stTempResultv = GPFPVerticalLine.Parse(strdata, cCh, dPathExtraSize, ref StartY, ref j, ref pathSegment);
                                    if (GPResult.FAILED(stTempResultv))
                                    {
                                        stResult.ErrorCode = GPResult.S_FALSE;
                                    }
                                    else
                                    {
                                        j--;
                                    }
                                    break;
                                case "Z":
                                    // Z or z attaches the segment list, marks the figure closed
                                    // and stores it; setting isNewPathFigure keeps both a later M
                                    // and the final check from storing it again.
                                    pathFigObj.IsClosed = true;
                                    pathFigObj.GPFPSegmentCollection = pathSegment;
                                    stgathFigArray.Add(pathFigObj);
                                    isNewPathFigure = true;
                                    break;
                            }
                        }
                    }
                }
                // A figure still open when the string ends, as when the data has no closing Z, is
                // stored unclosed.
                if (false == isNewPathFigure)
                {
                    pathFigObj.GPFPSegmentCollection = pathSegment;
                    pathFigObj.IsClosed = false;
                    stgathFigArray.Add(pathFigObj);
                    isNewPathFigure = true;
                }
                // Figures appear in the order they were finished: by Z, by the next M, or by the
                // check above.
                pathgeoObj.PathFigureCollection = stgathFigArray;
                stResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                stResult.ErrorCode = GPResult.E_EXCEPTION;
                stResult.ErrorMessage = "GPFPXamlParser_GetGeometryFromData ---- " + ex.ToString();
            }
            return stResult;
        }
        #endregion

        #region Additional Method
        /// <summary>
        /// Computes an axis-aligned box for a geometry in its transformed space by building one box
        /// per figure and uniting them into rectUnion. Closed figures that are not filled are
        /// skipped. For the rest the box covers the start point, the points of each stroked line
        /// and Bezier segment, the x or y of horizontal and vertical lines, and the WPF bounds of
        /// arcs. A null geometry returns at once with only a message set and rectUnion Empty.
        /// </summary>
        private GPResult CalculateBoundingRect(GPFPPathGeometry pathGeometryObject, out Rect rectUnion)
        {
            GPResult stResult = new GPResult();
            Rect rectObj = Rect.Empty;
            // matrix1 stays Identity unless the geometry carries a transform; in that case every
            // figure box is mapped through it.
            Matrix matrix1 = Matrix.Identity;
            Rect rectArc = Rect.Empty;
            rectUnion = Rect.Empty;
            try
            {
                if (pathGeometryObject == null)
                {
                    stResult.ErrorMessage = "GPFPXamlParser_CalculateRect---- The XMLNode object is null.";
                    return stResult;
                }
                if (null != pathGeometryObject.Transform)
                {
                    GPFPMatrixTransform matrix = pathGeometryObject.Transform;
                    // GetMatrix fills matrix1 from the geometry's transform object.
                    matrix.GetMatrix(false, out matrix1);
                }
                List<GPFPPathFigure> pPathCollObj = new List<GPFPPathFigure>();
                pPathCollObj = pathGeometryObject.PathFigureCollection;
                Point pointA = new Point();
                double dMinX = 850.0;
                double dMaxX = double.NegativeInfinity;
                double dMinY = 1100.0;
                double dMaxY = double.NegativeInfinity;
                double dPointX = 0.0;
                double dPointY = 0.0;
                for (int i = 0; i < pPathCollObj.Count; i++)
                {
                    GPFPPathFigure pPathObj = pPathCollObj[i];
                    // The bounds restart at negative infinity for each figure. The start point
                    // below seeds the minimums, and every maximum test succeeds against negative
                    // infinity, so each box begins as the start point alone.
                    dMinX = double.NegativeInfinity;
                    dMaxX = double.NegativeInfinity;
                    dMinY = double.NegativeInfinity;
                    dMaxY = double.NegativeInfinity;
                    dPointX = 0;
                    dPointY = 0;
                    // Only figures that are filled or left open count; a closed figure that is not
                    // filled adds nothing to the result.
                    if (pPathObj.IsFilled || (!pPathObj.IsClosed))
                    {
                        dPointX = pPathObj.StartPoint.X;
                        dPointY = pPathObj.StartPoint.Y;
                        // pointA tracks the last point visited, which a following arc uses as its
                        // starting point.
                        pointA = pPathObj.StartPoint;
                        if (dMinX == double.NegativeInfinity && dMinY == double.NegativeInfinity)
                        {
                            dMinX = dPointX;
                            dMinY = dPointY;
                        }
                        if (dMinX > dPointX)
                        {
                            dMinX = dPointX;
                        }
                        if (dMaxX < dPointX)
                        {
                            dMaxX = dPointX;
                        }
                        if (dMinY > dPointY)
                        {
                            dMinY = dPointY;
                        }
                        if (dMaxY < dPointY)
                        {
                            dMaxY = dPointY;
                        }
                        List<IGPFPSegment> GPFPSegmentCollObj = new List<IGPFPSegment>();
                        GPFPSegmentCollObj = pPathObj.GPFPSegmentCollection;
                        for (int nSegCount = 0; nSegCount < GPFPSegmentCollObj.Count; nSegCount++)
                        {
                            IGPFPSegment IGPFPSegObj = GPFPSegmentCollObj[nSegCount];
                            ETypeOFSegment Etype;
                            // GetType here is the segment interface's own method, which reports
                            // the kind through an out parameter; its result replaces stResult for
                            // each segment until S_OK is set at the end.
                            stResult = IGPFPSegObj.GetType(out Etype);
                            if (ETypeOFSegment.LineSegment == Etype)
                            {
                                GPFPLineSegment GPFPLineSegObj = (GPFPLineSegment)IGPFPSegObj;
                                // Unstroked line segments leave both the box and pointA unchanged.
                                if (GPFPLineSegObj.IsStroked)
                                {
                                    for (int i1 = 0; i1 < GPFPLineSegObj.LinePoint.Count; i1++)
                                    {
                                        dPointX = GPFPLineSegObj.LinePoint[i1].X;
                                        dPointY = GPFPLineSegObj.LinePoint[i1].Y;
                                        pointA = GPFPLineSegObj.LinePoint[i1];
                                        if (dMinX > dPointX)
                                        {
                                            dMinX = dPointX;
                                        }
                                        if (dMaxX < dPointX)
                                        {
                                            dMaxX = dPointX;
                                        }
                                        if (dMinY > dPointY)
                                        {
                                            dMinY = dPointY;
                                        }
                                        if (dMaxY < dPointY)
                                        {
                                            dMaxY = dPointY;
                                        }
                                    }
                                }
                            }
                            else if (ETypeOFSegment.CubicBezierCurve == Etype)
                            {
                                // The box covers the Bezier points themselves rather than the
                                // drawn curve; since a Bezier curve stays within the convex hull
                                // of its control points, such a box encloses the curve, though it
                                // may be larger.
                                GPFPCubicBezierCurve pCubicCurveObj = (GPFPCubicBezierCurve)IGPFPSegObj;
                                if (pCubicCurveObj.IsStroked)
                                {
                                    for (int i1 = 0; i1 < pCubicCurveObj.Points.Count; i1++)
                                    {
                                        dPointX = pCubicCurveObj.Points[i1].X;
                                        dPointY = pCubicCurveObj.Points[i1].Y;
                                        pointA = pCubicCurveObj.Points[i1];
                                        if (dMinX > dPointX) dMinX = dPointX;
                                        if (dMaxX < dPointX) dMaxX = dPointX;
                                        if (dMinY > dPointY) dMinY = dPointY;
                                        if (dMaxY < dPointY) dMaxY = dPointY;
                                    }
                                }
                            }
                            else if (ETypeOFSegment.SmoothCubicBezierCurve == Etype)
                            {
                                // Smooth cubic and quadratic segments are measured the same way,
                                // from their points list and only when stroked.
                                GPFPSmoothCubicBezierCurve pSmoothCubicCurveObj = (GPFPSmoothCubicBezierCurve)IGPFPSegObj;
                                if (pSmoothCubicCurveObj.IsStroked)
                                {
                                    for (int i1 = 0; i1 < pSmoothCubicCurveObj.points.Count; i1++)
                                    {
                                        dPointX = pSmoothCubicCurveObj.points[i1].X;
                                        dPointY = pSmoothCubicCurveObj.points[i1].Y;
                                        pointA = pSmoothCubicCurveObj.points[i1];
                                        if (dMinX > dPointX) dMinX = dPointX;
                                        if (dMaxX < dPointX) dMaxX = dPointX;
                                        if (dMinY > dPointY) dMinY = dPointY;
                                        if (dMaxY < dPointY) dMaxY = dPointY;
                                    }
                                }
                            }
                            else if (ETypeOFSegment.QuadraticBezierCurve == Etype)
                            {
                                GPFPQuadraticBezierCurve pQuadraticCurveObj = (GPFPQuadraticBezierCurve)IGPFPSegObj;
                                if (pQuadraticCurveObj.IsStroked)
                                {
                                    for (int i1 = 0; i1 < pQuadraticCurveObj.points.Count; i1++)
                                    {
                                        dPointX = pQuadraticCurveObj.points[i1].X;
                                        dPointY = pQuadraticCurveObj.points[i1].Y;
                                        pointA = pQuadraticCurveObj.points[i1];
                                        if (dMinX > dPointX) dMinX = dPointX;
                                        if (dMaxX < dPointX) dMaxX = dPointX;
                                        if (dMinY > dPointY) dMinY = dPointY;
                                        if (dMaxY < dPointY) dMaxY = dPointY;

                                    }
                                }
                            }
                            else if (ETypeOFSegment.ArcSegment == Etype)
                            {
                                // An arc's extent depends on its radii and flags, so it is rebuilt
                                // as path markup and measured by WPF. With pointA (0,0), Size
                                // (10,10), XRotation 0, small arc, clockwise and Point (20,0) the
                                // text is "M0,0A10,10 0 0  1  20,0". Invariant formatting keeps
                                // the dot as decimal separator and the comma between coordinates.
                                StringBuilder sbArcLine = new StringBuilder();
                                GeometryConverter myGeometry = new GeometryConverter();
                                GPFPArcSegment gpfpArcObj = (GPFPArcSegment)IGPFPSegObj;
                                sbArcLine.Append("M");
                                sbArcLine.Append(pointA.ToString(CultureInfo.InvariantCulture));
                                sbArcLine.Append("A");
                                sbArcLine.Append(gpfpArcObj.Size.ToString(CultureInfo.InvariantCulture));
                                sbArcLine.Append(' ');
                                sbArcLine.Append(gpfpArcObj.XRotation.ToString(CultureInfo.InvariantCulture));
                                sbArcLine.Append(' ');
                                if (gpfpArcObj.IsLargeArc) sbArcLine.Append("1  ");
                                else sbArcLine.Append("0  ");
                                // Only EfSweep.Clockwise writes the sweep flag 1; every other
                                // value writes 0.
                                if (EfSweep.Clockwise == gpfpArcObj.EfSweep) sbArcLine.Append("1  ");
                                else sbArcLine.Append("0  ");
                                sbArcLine.Append(gpfpArcObj.Point.ToString(CultureInfo.InvariantCulture));
                                // The arc's end becomes the current point for any arc that
                                // follows.
                                pointA = gpfpArcObj.Point;
                                System.Windows.Media.Geometry ArcGeometry = (System.Windows.Media.Geometry)myGeometry.ConvertFromString(sbArcLine.ToString());
                                // Union with an Empty rect adopts the other rect, so the first
                                // arc's bounds become rectArc directly and later arcs widen it.
                                rectArc.Union(ArcGeometry.Bounds);
                            }
                            else if (ETypeOFSegment.HorizontalLine == Etype)
                            {
                                // A horizontal line moves only x, so only the x bounds widen and
                                // only pointA.X changes; unlike the point-based segments, no
                                // stroke check is made.
                                GPFPHorizontalLine gpfpHLObj = (GPFPHorizontalLine)IGPFPSegObj;
                                dPointX = gpfpHLObj.X;
                                if (dMinX > dPointX) dMinX = dPointX;
                                if (dMaxX < dPointX) dMaxX = dPointX;
                                pointA.X = gpfpHLObj.X;
                            }
                            else if (ETypeOFSegment.VerticalLine == Etype)
                            {
                                // A vertical line mirrors the horizontal case on y.
                                GPFPVerticalLine gpfPVObj = (GPFPVerticalLine)IGPFPSegObj;
                                dPointY = gpfPVObj.Y;
                                if (dMinY > dPointY) dMinY = dPointY;
                                if (dMaxY < dPointY) dMaxY = dPointY;
                                pointA.Y = gpfPVObj.Y;
                            }
                        }
                        // A Rect built from two corners normalizes them; minimum (0,0) and maximum
                        // (20,10) give a rect at (0,0) with width 20 and height 10.
                        rectObj = new Rect(new Point(dMinX, dMinY), new Point(dMaxX, dMaxY));
                        // While no arc has been measured rectArc is Empty, and the union leaves
                        // the figure box unchanged.
                        rectObj.Union(rectArc);
                        // A non-identity transform maps the box through a RectangleGeometry, whose
                        // Bounds give the axis-aligned box of the transformed rectangle: a uniform
                        // scale by 2 turns (0,0)-(10,10) into (0,0)-(20,20), and a rotation yields
                        // a box larger than the original.
                        if (Matrix.Identity != matrix1)
                        {
                            MatrixTransform gpfpTransform = new MatrixTransform(matrix1);
                            RectangleGeometry gpfpRectObj = new RectangleGeometry(rectObj);
                            gpfpRectObj.Transform = gpfpTransform;
                            rectObj = gpfpRectObj.Bounds;
                        }
                        // rectUnion starts Empty, so the first counted figure's box becomes it and
                        // later boxes widen it; with no counted figures it stays Empty.
                        rectUnion.Union(rectObj);
                    }
                }
                // S_OK is set after all figures have been visited.
                stResult.ErrorCode = GPResult.S_OK;
            }
            catch (Exception ex)
            {
                // Exceptions, including those from an arc string WPF cannot parse, become
                // E_EXCEPTION with the exception text.
                stResult.ErrorCode = GPResult.E_EXCEPTION;
                stResult.ErrorMessage = "GPFPXamlParser_CalculateRect ---- " + ex.ToString();
            }
            return stResult;
        }
        #endregion
    }
}
