using System;
using System.Windows;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace MIREVO
{
    /// <summary>
    /// Represents the GPFPQuadraticBezierCurve.
    /// </summary>
    public class GPFPQuadraticBezierCurve : IGPFPSegment
    {
        #region Class Members
        /// <summary>
        /// Intializes data points.
        /// </summary>
        private List<Point> m_ptPoints = new List<Point>();

        /// <summary>
        /// intializes isstroked flag.
        /// </summary>
        private bool m_bIsStroked = true;
        
        #endregion

        #region Properties
        /// <summary>
        /// Gets data points.
        /// </summary>
        public List<Point> points
        { 
            get
            {
                return m_ptPoints;
            }
        }

        /// <summary>
        /// Gets or sets isstroked flag.
        /// </summary>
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
        #endregion

        #region IGPFPSegment Members
        /// <summary>
        /// Gets type of segment. Segment may be ArcSegment, 
        /// LineSegment, QuadraticBezierSegment, PolyLineSegment.
        /// </summary>
        /// <param name="typeofSegment">Returns type of segment.</param>
        /// <returns>GPResult S_OK for success and GPResult 
        /// S_False, E_EXCEPTION for failure.</returns>
        public GPResult GetType(out ETypeOFSegment typeofSegment)
        {
            GPResult gpResult = new GPResult();
            typeofSegment = ETypeOFSegment.QuadraticBezierCurve;
            gpResult.ErrorCode = GPResult.S_OK;

            return gpResult;
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Parses path Data string to fetch quadratic bezier curve segment data. 
        /// </summary>
        /// <param name="strData">path Data string.</param>
        /// <param name="ch">Specifies the letter used to define quadratic bezier curve segment.</param>
        /// <param name="dXEndPoint">specifies x end point of prevoious curve/line segment. </param>
        /// <param name="dYEndPoint">specifies y end point of prevoious curve/line segment.</param>
        /// <param name="iData">Position at which previous curve ends.</param>
        /// <param name="lstSegments">Returns  list of segments. Segment may be ArcSegment, 
        /// LineSegment, QuadraticBezierSegment, PolyLineSegment.</param>
        public static GPResult Parse (string strData, char ch, 
            ref double dXEndPoint, ref double dYEndPoint,        
            ref int iData, ref System.Collections.Generic.List<IGPFPSegment> lstSegments)
        {
            GPResult gpResult = new GPResult();

            try
            {
                bool bIgnore = false;
                double dXpt1 = 0.0, dYpt1 = 0.0, dXpt2 = 0.0, dYpt2 = 0.0;
                // Counts the separators seen so far: 1 to 4 select which of the four coordinates
                // the buffered text is parsed into, and 5 starts the next curve's first control X.
                byte nSCount = 0;
                StringBuilder strData1 = new StringBuilder();
                GPFPQuadraticBezierCurve gpFPQuadraticBezierCurve = null;

                // Scanning starts at iData, which the caller sets to the position just after the
                // curve command letter.
                int i = iData;
                for (; i < strData.Length; ++i)
                {
                    // Leading spaces are skipped until the first non-space character; after that,
                    // every character is processed until a separator resets bIgnore.
                    if (strData[i] != ' ' || bIgnore)
                    {
                        bIgnore = true;
                        // A comma or a space ends a number, so "1,2 3,4" and "1 2 3 4" split the
                        // same way.
                        if (strData[i] == ',' || strData[i] == ' ')
                        {
                            // starting with a space and the IGPFPSegment recieves a failure,Hence increasing the scount when it is ' '.
                            // Increase seperation count.
                            bIgnore = false;
                            nSCount += 1;

                            if (nSCount == 1)
                            {
                                // TryParse leaves the target at 0 when the buffer is empty or
                                // malformed, so a bad number becomes a 0 coordinate instead of an
                                // error.
                                double.TryParse(strData1.ToString(),
                                   NumberStyles.Any,
                                   CultureInfo.InvariantCulture,
                                   out dXpt1);

                                strData1.Length = 0;
                            }
                            else if (nSCount == 2)
                            {
                                double.TryParse(strData1.ToString(),
                                NumberStyles.Any,
                                    CultureInfo.InvariantCulture,
                                    out dYpt1);

                                strData1.Length = 0;
                            }
                            else if (nSCount == 3)
                            {
                                double.TryParse(strData1.ToString(),
                                NumberStyles.Any,
                                    CultureInfo.InvariantCulture,
                                    out dXpt2);

                                strData1.Length = 0;
                            }
                            else if (nSCount == 4)
                            {
                                double.TryParse(strData1.ToString(),
                                NumberStyles.Any,
                                    CultureInfo.InvariantCulture,
                                    out dYpt2);
                                
                                strData1.Length = 0;

                                // The fourth separator completes a curve, so it is emitted here,
                                // and the loop carries on in case more curves follow under the
                                // same command letter.
                                gpFPQuadraticBezierCurve = new GPFPQuadraticBezierCurve();

                                // For each type, X and Y point are relative to the start point so the we calculate the points with respect to the start.
                                if (ch == 'q')
                                {
                                    dXpt1 = dXpt1 + dXEndPoint;
                                    dYpt1 = dYpt1 + dYEndPoint;
                                    dXpt2 = dXpt2 + dXEndPoint;
                                    dYpt2 = dYpt2 + dYEndPoint;
                                }

                                // The new end point is used as the origin for the next relative
                                // curve and is also handed back to the caller for the next
                                // segment.
                                dXEndPoint = dXpt2;
                                dYEndPoint = dYpt2;

                                gpFPQuadraticBezierCurve.points.Add(new Point(dXpt1, dYpt1));
                                gpFPQuadraticBezierCurve.points.Add(new Point(dXpt2, dYpt2));

                                lstSegments.Add(gpFPQuadraticBezierCurve);
                            }
                            else if (nSCount == 5)
                            {
                                // A fifth separator means a repeated curve has begun. The count is
                                // reset to 1 because this buffer holds the new first control X.
                                nSCount = 1;
                                double.TryParse(strData1.ToString(),
                                NumberStyles.Any,
                                   CultureInfo.InvariantCulture,
                                   out dXpt1);

                                strData1.Length = 0;
                            }
                            else
                            {
                                // This branch is only reached once the count has already gone past
                                // 5.
                                gpResult.ErrorCode = GPResult.S_FALSE;
                                break;
                            }
                        }
                        else if (char.IsDigit(strData[i]) || strData[i] == '.' || 
                                    strData[i] == '-' || strData[i] == 'e' || strData[i] == 'E')
                        {
                            strData1.Append(strData[i]);
                        }
                        else if (char.IsLetter(strData[i]))
                        {
                            // A letter starts the next command, so iData is left on it for the
                            // caller, and the pending buffer counts as the fourth value.
                            iData = i;

                            // When four separators came before the letter and nothing is
                            // buffered, the curve was already added at the fourth separator.
                            if (nSCount == 4 && strData1.Length == 0)
                            {
                                gpResult.ErrorCode = GPResult.S_OK;
                                break;
                            }

                            nSCount += 1;

                            // Otherwise the letter is accepted only if exactly three separators came
                            // before it, or else the curve is incomplete and the result is S_FALSE.
                            if (nSCount == 4)
                            {
                                double.TryParse(strData1.ToString(),
                                NumberStyles.Any,
                                    CultureInfo.InvariantCulture,
                                    out dYpt2);

                                strData1.Length = 0;

                                gpFPQuadraticBezierCurve = new GPFPQuadraticBezierCurve();

                                // For each type, X and Y point are relative to the start point so the we calculate the points with respect to the start.
                                if (ch == 'q')
                                {
                                    dXpt1 = dXpt1 + dXEndPoint;
                                    dYpt1 = dYpt1 + dYEndPoint;
                                    dXpt2 = dXpt2 + dXEndPoint;
                                    dYpt2 = dYpt2 + dYEndPoint;
                                }

                                dXEndPoint = dXpt2;
                                dYEndPoint = dYpt2;

                                gpFPQuadraticBezierCurve.points.Add(new Point(dXpt1, dYpt1));
                                gpFPQuadraticBezierCurve.points.Add(new Point(dXpt2, dYpt2));

                                lstSegments.Add(gpFPQuadraticBezierCurve);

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

                // If the for loop terminates at the end of the data string
                // We ensure there is no ' ' on the last!
                if (i == strData.Length && strData[i - 1] != ' ')
                {
                    nSCount += 1;

                    if (nSCount == 4)
                    {
                        // The buffer is not cleared here, because parsing stops after this point.
                        double.TryParse(strData1.ToString(),
                       NumberStyles.Any,
                           CultureInfo.InvariantCulture,
                           out dYpt2);

                        gpFPQuadraticBezierCurve = new GPFPQuadraticBezierCurve();

                        // For each type, X and Y point are relative to the start point so the we calculate the points with respect to the start.
                        if (ch == 'q')
                        {
                            dXpt1 = dXpt1 + dXEndPoint;
                            dYpt1 = dYpt1 + dYEndPoint;
                            dXpt2 = dXpt2 + dXEndPoint;
                            dYpt2 = dYpt2 + dYEndPoint;
                        }

                        dXEndPoint = dXpt2;
                        dYEndPoint = dYpt2;

                        gpFPQuadraticBezierCurve.points.Add(new Point(dXpt1, dYpt1));
                        gpFPQuadraticBezierCurve.points.Add(new Point(dXpt2, dYpt2));

                        lstSegments.Add(gpFPQuadraticBezierCurve);

                        // iData is set one past the end of the string, so the caller can tell that
                        // all of the data has been used.
                        i = i + 1;
                        // Return the position at which the data ends.
                        iData = i;

                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                    else
                    {
                        // A trailing space at the end of the string bypasses this block, so in
                        // that case the error code stays as whatever the loop set.
                        gpResult.ErrorCode = GPResult.S_FALSE;
                    }
                }
            }
            catch (Exception gpEx)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = gpEx.ToString();
            }

            return gpResult;
        }
        #endregion
    }

}
