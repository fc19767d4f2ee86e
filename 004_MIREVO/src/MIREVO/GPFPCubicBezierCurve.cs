/*
 * Turns the numbers that follow a cubic Bézier command in path markup into curve segments and
 * appends them to the caller's segment list. Parse reads from the index in iData and collects
 * number characters in a buffer. Each separator or letter closes one number, every sixth number
 * completes a curve, and a seventh starts the next curve of the same command. The pen position is
 * shared by reference between curves and between calls: a 'c' command offsets all three points by
 * it, and each finished curve moves it to its own third point.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;

namespace MIREVO
{
    /// <summary>
    /// Parse fills each segment with the first control point, the second control point and the end
    /// point, in that order.
    /// </summary>
    public class GPFPCubicBezierCurve : IGPFPSegment
    {
        /// <summary>
        /// Returns the instance's own list rather than a copy, so adding to it changes the segment;
        /// Parse fills new segments this way.
        /// </summary>
        public List<Point> Points
        {
            get 
            {
                return this.m_ltPoints;
            }
        }

        public bool IsStroked
        {
            get
            {
                return this.m_bIsStroked;
            }
            set
            {
                this.m_bIsStroked = value;
            }
        }

        //It gives the Type Of Segment i.e "CubicBezierCurve"
        public GPResult GetType(out ETypeOFSegment typeofSegment)
        {
            // Always reports S_OK, and the out value does not depend on the instance.
            GPResult gpResult = new GPResult();
            typeofSegment = ETypeOFSegment.CubicBezierCurve;
            gpResult.ErrorCode = GPResult.S_OK;
            return gpResult;
        }


        //It Gives The Representation of Command And Point together i.e [C 23,54 67,78 45,67]
        public static GPResult Parse(string strData, char ch, ref double dXEndPoint, ref double dYEndPoint, ref int iData, ref List<IGPFPSegment> lstSegments)
        {
            // Returns S_OK when the data ends on a complete curve. It returns S_FALSE when a
            // letter or the end of the string arrives after a count other than six, and
            // E_EXCEPTION with the exception text when anything throws. iData must point past the
            // command letter, because a letter read before any number counts as one number and
            // yields S_FALSE.
            GPResult gpResult = new GPResult();

            try
            {
                // To Check Whether the Char is In other than Commands.
                bool bIsFind = false;

                // To Store the Values.
                double dPt1X = 0;
                double dPt1Y = 0;
                double dPt2X = 0;
                double dPt2Y = 0;
                double dPt3X = 0;
                double dPt3Y = 0;

                //To Identify the Point is which Point..
                byte bFlag = 0;

                //TO make a Point From String we need Stringbuilder.
                StringBuilder sbBuilder = new StringBuilder();

                GPFPCubicBezierCurve gpPath = null;

                // The index is kept after the loop so the end-of-string checks can tell a full
                // scan (index equals length) from a break on a letter (index below length).
                int iIndex = iData;

                for (; iIndex < strData.Length; iIndex++)
                {
                    // To Remove the extra Spaces in the middle of the string
                    if (' ' != strData[iIndex] || bIsFind)
                    {
                        //Because we are finding the point value
                        bIsFind = true;

                        // Each comma, and each space that follows a non-space, closes one number
                        // and advances the count; spaces right after a separator are skipped
                        // because bIsFind is now false.
                        if (',' == strData[iIndex] || ' ' == strData[iIndex])
                        {
                            //Because we end Finding the Point.

                            bIsFind = false;

                            // bFlag counts the numbers in the current curve: 1 and 2 are the first
                            // control point, 3 and 4 the second, and 5 and 6 the end point.
                            bFlag++;

                            if (1 == bFlag)
                            {
                                // The parse result is not checked, so a value that fails to parse
                                // leaves the coordinate at 0 instead of raising an error.
                                double.TryParse(sbBuilder.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dPt1X);
                                // The buffer must be emptied after each number, or the next
                                // number's characters would be appended to this one.
                                sbBuilder.Length = 0;
                            }
                            else if (2 == bFlag)
                            {
                                double.TryParse(sbBuilder.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dPt1Y);
                                sbBuilder.Length = 0;
                            }
                            else if (3 == bFlag)
                            {
                                double.TryParse(sbBuilder.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dPt2X);
                                sbBuilder.Length = 0;
                            }
                            else if (4 == bFlag)
                            {
                                double.TryParse(sbBuilder.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dPt2Y);
                                sbBuilder.Length = 0;
                            }
                            else if (5 == bFlag)
                            {
                                double.TryParse(sbBuilder.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dPt3X);
                                sbBuilder.Length = 0;
                            }
                            else if (6 == bFlag)
                            {
                                double.TryParse(sbBuilder.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dPt3Y);
                                sbBuilder.Length = 0;

                                gpPath = new GPFPCubicBezierCurve();

                                //To Calculate the Actual value of CubicBezierCurve
                                if ('c' == ch)
                                {
                                    // Any ch other than 'c' is taken as absolute. For example, end
                                    // point (10,10) and 'c 1,1 2,2 3,3' give (11,11), (12,12) and
                                    // (13,13).
                                    dPt1X += dXEndPoint;
                                    dPt1Y += dYEndPoint;

                                    dPt2X += dXEndPoint;
                                    dPt2Y += dYEndPoint;

                                    dPt3X += dXEndPoint;
                                    dPt3Y += dYEndPoint;
                                }

                                // Moving the shared end point here makes a following relative
                                // curve start from (13,13) in the example, and the caller
                                // continues from there as well.
                                dXEndPoint = dPt3X;
                                dYEndPoint = dPt3Y;

                                gpPath.Points.Add(new Point(dPt1X, dPt1Y));
                                gpPath.Points.Add(new Point(dPt2X, dPt2Y));
                                gpPath.Points.Add(new Point(dPt3X, dPt3Y));

                                lstSegments.Add(gpPath);
                            }
                            else if (7 == bFlag)
                            {
                                // A seventh number begins another curve under the same command, so
                                // the count restarts at 1 and the value becomes the first x. For
                                // example, 'C 1,2 3,4 5,6 7,8 9,10 11,12' yields two curves.
                                bFlag = 1;
                                // The value starts the next curve

                                double.TryParse(sbBuilder.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dPt1X);
                                sbBuilder.Length = 0;

                            }
                            else
                            {
                                gpResult.ErrorCode = GPResult.S_FALSE;
                                break;
                            }

                            continue;
                        }

                        // Only digits, '.', '-', 'e' and 'E' build numbers, and other non-letter
                        // characters such as '+' are ignored. 'e' and 'E' are tested before the
                        // letter branch so that exponents are not read as commands.
                        if (char.IsDigit(strData[iIndex]) || '.' == strData[iIndex] || '-' == strData[iIndex] || 'e' == strData[iIndex] || 'E' == strData[iIndex])
                        {
                            sbBuilder.Append(strData[iIndex]);
                        }
                        else if (char.IsLetter(strData[iIndex]))
                        {
                            // The Current Letter is the Command for Next SubPath.

                            // To Keep Track for Next  sub Path
                            iData = iIndex;

                            // A letter ends the last number and starts the next command. It
                            // completes a curve only when exactly five numbers were read before
                            // it, and is accepted as is after a curve a separator completed.
                            if (6 == bFlag && 0 == sbBuilder.Length)
                            {
                                gpResult.ErrorCode = GPResult.S_OK;
                                break;
                            }
                            // The letter closes the number in the buffer, and that number must be
                            // the sixth. For example, 'C 1,2 3,4 5,6L' reaches 6 here, while 'C
                            // 1,2 3,4L' reaches 5 and returns S_FALSE.
                            bFlag++;

                            if (6 == bFlag)
                            {
                                double.TryParse(sbBuilder.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dPt3Y);
                                sbBuilder.Length = 0;

                                gpPath = new GPFPCubicBezierCurve();

                                //To Calculate the Actual value of CubicBezierCurve
                                if ('c' == ch)
                                {
                                    dPt1X += dXEndPoint;
                                    dPt1Y += dYEndPoint;

                                    dPt2X += dXEndPoint;
                                    dPt2Y += dYEndPoint;

                                    dPt3X += dXEndPoint;
                                    dPt3Y += dYEndPoint;
                                }

                                dXEndPoint = dPt3X;
                                dYEndPoint = dPt3Y;

                                gpPath.Points.Add(new Point(dPt1X, dPt1Y));
                                gpPath.Points.Add(new Point(dPt2X, dPt2Y));
                                gpPath.Points.Add(new Point(dPt3X, dPt3Y));

                                lstSegments.Add(gpPath);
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

                //If there is point value at the End of the String, Find it...
                if ((strData.Length == iIndex) && (' ' != strData[iIndex - 1]))
                {
                    // A non-space last character means the buffer still holds a final number, so
                    // that number is counted as if a separator followed it.
                    bFlag++;

                    if (6 == bFlag)
                    {
                        double.TryParse(sbBuilder.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dPt3Y);

                        gpPath = new GPFPCubicBezierCurve();

                        //To Calculate the Actual value of CubicBezierCurve
                        if ('c' == ch)
                        {
                            dPt1X += dXEndPoint;
                            dPt1Y += dYEndPoint;

                            dPt2X += dXEndPoint;
                            dPt2Y += dYEndPoint;

                            dPt3X += dXEndPoint;
                            dPt3Y += dYEndPoint;
                        }

                        dXEndPoint = dPt3X;
                        dYEndPoint = dPt3Y;

                        gpPath.Points.Add(new Point(dPt1X, dPt1Y));
                        gpPath.Points.Add(new Point(dPt2X, dPt2Y));
                        gpPath.Points.Add(new Point(dPt3X, dPt3Y));

                        lstSegments.Add(gpPath);

                        //Because if there is no char at the end of the string. Which Gives the "string...Length" Exception.
                        iIndex++;
                        // Both end-of-string successes leave iData at the string length plus one,
                        // which is beyond any index a letter break can leave.
                        iData = iIndex;

                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                    else
                    {
                        // Any other count, such as a trailing comma after a complete curve (count
                        // 7), gives S_FALSE. Curves completed earlier in this call stay in the
                        // list, and the end point keeps their position.
                        gpResult.ErrorCode = GPResult.S_FALSE;
                    }
                }
                else if ((strData.Length == iIndex) && (6 == bFlag))
                {
                    // The curve was completed before trailing spaces, so the whole string is consumed.
                    iData = iIndex + 1;

                    gpResult.ErrorCode = GPResult.S_OK;
                }

            }
            catch (System.Exception ex)
            {
                // This also catches an empty string starting at 0, whose last-character check
                // reads index -1.
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }

            // A string that ends in spaces with a count other than six matches neither end branch,
            // so its error code is whatever the new GPResult started with.
            return gpResult;
        }

        /// <summary>
        /// This list is created with the instance and never replaced.
        /// </summary>
        private List<Point> m_ltPoints = new List<Point>();

        /// <summary>
        /// Segments are stroked unless a caller sets IsStroked to false.
        /// </summary>
        private bool m_bIsStroked = true;
    }
}
