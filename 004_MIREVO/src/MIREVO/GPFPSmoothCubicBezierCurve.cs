/*
 * Reads the coordinate groups that follow a smooth cubic Bezier command in path data, turning each
 * group into a segment. Parse scans from iData, collects numbers separated by commas or spaces,
 * and counts them in byFlag. Every fourth number completes a segment holding a control point and
 * an end point. The running end point is shared with the caller through ref parameters, so
 * relative 's' groups build on the previous segment. The scan stops at the next letter, at the end
 * of the string, or when the count breaks. iData is updated so the caller can continue with the
 * next command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace MIREVO
{
    /// <summary>
    /// One smooth cubic Bezier segment: two absolute points plus a stroke flag.
    /// </summary>
    public class GPFPSmoothCubicBezierCurve : IGPFPSegment
    {
        /// <summary>
        /// After Parse, holds exactly two points: the control point first, then the end point.
        /// </summary>
        private List<Point> m_ptPoints = new List<Point>();
        /// <summary>
        /// New segments are stroked unless a caller clears this.
        /// </summary>
        private bool m_bIsStroked = true;

        public List<Point> points
        {
            get
            {
                return m_ptPoints;
            }
        }

        public bool IsStroked
        {
            get
            {
                return m_bIsStroked;
            }

            set
            {
                m_bIsStroked = value;
            }
        }

        /// <summary>
        /// Always reports SmoothCubicBezierCurve with S_OK.
        /// </summary>
        public GPResult GetType(out ETypeOFSegment typeofSegment)
        {
            GPResult gpResult = new GPResult();
            typeofSegment = ETypeOFSegment.SmoothCubicBezierCurve;
            gpResult.ErrorCode = GPResult.S_OK;
            return gpResult;
        }

        /// <summary>
        /// ch selects absolute ('S') or relative ('s') coordinates. dXEndPoint and dYEndPoint carry
        /// the current point in and out. Each completed group is appended to lstSegments, and
        /// segments added before an S_FALSE stay in the list.
        /// </summary>
        public static GPResult Parse(string strData, char ch, ref double dXEndPoint, ref double dYEndPoint, ref int iData, ref List<IGPFPSegment> lstSegments)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // False while leading spaces are skipped and right after each separator. Runs of
                // spaces, or a comma followed by spaces, therefore count as one separator.
                bool bEnterCheck = false;

                double dXDataPt = 0;
                double dYDataPt = 0;
                double dXDataPt2 = 0;
                double dYDataPt2 = 0;

                // Counts numbers finished in the current group. Values 1 to 4 map to x1, y1, x2
                // and y2; a fifth number starts the next group.
                byte byFlag = 0;

                StringBuilder strTempData = new StringBuilder();

                GPFPSmoothCubicBezierCurve gPFPSmoothCubicBezierCurve = null;

                // Scanning starts at iData, which has to be past the command letter. A letter met
                // before any number gives byFlag 1 in the letter branch and returns S_FALSE.
                int jStart = iData;
                for (; jStart < strData.Length; jStart++)
                {
                    if (' ' != strData[jStart] || bEnterCheck)
                    {
                        bEnterCheck = true;

                        if (',' == strData[jStart] || ' ' == strData[jStart])
                        {
                            bEnterCheck = false;

                            byFlag++;

                            if (1 == byFlag)
                            {
                                // A token that does not parse, such as the empty one in "1,,2",
                                // becomes 0, because TryParse sets its out value to 0 on failure.
                                double.TryParse(strTempData.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dXDataPt);
                                strTempData.Length = 0;

                                continue;
                            }
                            else if (2 == byFlag)
                            {
                                double.TryParse(strTempData.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dYDataPt);
                                strTempData.Length = 0;

                                continue;
                            }
                            else if (3 == byFlag)
                            {
                                double.TryParse(strTempData.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dXDataPt2);
                                strTempData.Length = 0;

                                continue;
                            }
                            else if (4 == byFlag)
                            {
                                double.TryParse(strTempData.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dYDataPt2);
                                strTempData.Length = 0;

                                gPFPSmoothCubicBezierCurve = new GPFPSmoothCubicBezierCurve();

                                // Relative coordinates are offsets from the end point before this
                                // group. For example, with the current point at (10,10), "s 5,5
                                // 20,0" gives control point (15,15) and end point (30,10).
                                if ('s' == ch)
                                {
                                    dXDataPt = dXDataPt + dXEndPoint;
                                    dYDataPt = dYDataPt + dYEndPoint;
                                    dXDataPt2 = dXDataPt2 + dXEndPoint;
                                    dYDataPt2 = dYDataPt2 + dYEndPoint;
                                }

                                // The new end point becomes the base for the next relative group
                                // and is returned to the caller.
                                dXEndPoint = dXDataPt2;
                                dYEndPoint = dYDataPt2;

                                gPFPSmoothCubicBezierCurve.points.Add(new Point() { X = dXDataPt, Y = dYDataPt });
                                gPFPSmoothCubicBezierCurve.points.Add(new Point() { X = dXDataPt2, Y = dYDataPt2 });

                                lstSegments.Add(gPFPSmoothCubicBezierCurve);

                                continue;
                            }
                            else if (5 == byFlag)
                            {
                                // A fifth number is the x of the next group, so the count restarts
                                // at 1. For example, "1,2,3,4 5,6,7,8" yields two segments.
                                byFlag = 1;

                                double.TryParse(strTempData.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dXDataPt);
                                strTempData.Length = 0;

                                continue;
                            }
                            else
                            { 
                                gpResult.ErrorCode = GPResult.S_FALSE;
                                break;
                            }
                        }

                        // Digits, '.', '-' and an exponent 'e' or 'E' build a number, as in the
                        // other segment readers. Other characters, such as '+', end up in the letter
                        // branch or are dropped.
                        if (Char.IsDigit(strData[jStart]) || '.' == strData[jStart] || '-' == strData[jStart] || 'e' == strData[jStart] || 'E' == strData[jStart])
                        {
                            strTempData.Append(strData[jStart]);
                        }
                        else if (Char.IsLetter(strData[jStart]))
                        {
                            // iData is left on the letter so the caller's scan resumes at the next
                            // command.
                            iData = jStart;

                            // A letter right after a group that a separator already completed is
                            // accepted as is.
                            if (4 == byFlag && 0 == strTempData.Length)
                            {
                                gpResult.ErrorCode = GPResult.S_OK;
                                break;
                            }

                            // For example, "10,20 30,40L" reaches the letter with three numbers
                            // counted and "40" still pending. The count becomes 4, and the segment
                            // is completed here.
                            byFlag++;

                            // A letter is accepted only when it ends the fourth number of a group
                            // or follows a completed group. Any other count returns S_FALSE.
                            if (4 == byFlag)
                            {
                                double.TryParse(strTempData.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dYDataPt2);
                                strTempData.Length = 0;

                                gPFPSmoothCubicBezierCurve = new GPFPSmoothCubicBezierCurve();

                                if ('s' == ch)
                                {
                                    dXDataPt = dXDataPt + dXEndPoint;
                                    dYDataPt = dYDataPt + dYEndPoint;
                                    dXDataPt2 = dXDataPt2 + dXEndPoint;
                                    dYDataPt2 = dYDataPt2 + dYEndPoint;
                                }

                                dXEndPoint = dXDataPt2;
                                dYEndPoint = dYDataPt2;

                                gPFPSmoothCubicBezierCurve.points.Add(new Point() { X = dXDataPt, Y = dYDataPt });
                                gPFPSmoothCubicBezierCurve.points.Add(new Point() { X = dXDataPt2, Y = dYDataPt2 });

                                lstSegments.Add(gPFPSmoothCubicBezierCurve);

                                gpResult.ErrorCode = GPResult.S_OK;
                                break;
                            }
                            else
                            {
                                gpResult.ErrorCode = GPResult.S_FALSE;
                                break;
                            }
                        }
                    }
                }

                // Only reached when the loop ran out of characters without a break.
                if (jStart == strData.Length)
                {
                    // An empty strData makes this index -1 and throw, which yields E_EXCEPTION.
                    if (' ' != strData[jStart - 1])
                    {
                        byFlag++;

                        if (4 == byFlag)
                        {
                            double.TryParse(strTempData.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dYDataPt2);

                            gPFPSmoothCubicBezierCurve = new GPFPSmoothCubicBezierCurve();

                            if ('s' == ch)
                            {
                                dXDataPt = dXDataPt + dXEndPoint;
                                dYDataPt = dYDataPt + dYEndPoint;
                                dXDataPt2 = dXDataPt2 + dXEndPoint;
                                dYDataPt2 = dYDataPt2 + dYEndPoint;
                            }

                            dXEndPoint = dXDataPt2;
                            dYEndPoint = dYDataPt2;

                            gPFPSmoothCubicBezierCurve.points.Add(new Point() { X = dXDataPt, Y = dYDataPt });
                            gPFPSmoothCubicBezierCurve.points.Add(new Point() { X = dXDataPt2, Y = dYDataPt2 });

                            lstSegments.Add(gPFPSmoothCubicBezierCurve);

                            // iData becomes strData.Length, telling the caller that the data is
                            // used up.
                            jStart++;
                            iData = jStart;

                            gpResult.ErrorCode = GPResult.S_OK;
                        }
                        else
                        {
                            gpResult.ErrorCode = GPResult.S_FALSE;
                        }
                    }
                    else if (4 == byFlag)
                    {
                        // A trailing space already completed the last group.
                        iData = jStart + 1;
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                    else
                    {
                        // The string ended partway through a group, or before any group started.
                        gpResult.ErrorCode = GPResult.S_FALSE;
                    }
                }
            }
            catch (System.Exception exp)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = exp.ToString();
            }

            return gpResult;
        }
    }
}
