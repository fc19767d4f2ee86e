/*
 * Turns the coordinate text after a line command in path data into GPFPLineSegment objects, one
 * per x,y pair, each holding one end point. Parse scans from iData and takes commas and spaces as
 * separators. When the command is 'l', it adds the running end point to each pair. It writes the
 * new end point back through its ref parameters so the next command can continue from it, and it
 * stops at the next letter, leaving that letter's index in iData for the caller.
 */
using System.Collections.Generic;
using System.Windows;
using System.Text;
using System.Globalization;

namespace MIREVO
{
    public class GPFPLineSegment : IGPFPSegment
    {
        /// <summary>
        /// Parse puts exactly one point in each segment's list.
        /// </summary>
        private List<Point> m_ptPoints = new List<Point>();
        private bool m_bIsStroked = true;

        // End point of the line segment
        public List<Point> LinePoint
        {
            get { return m_ptPoints; }
        }

        public bool IsStroked
        {
            get { return m_bIsStroked; }
            set { m_bIsStroked = value; }
        }

        /// <summary>
        /// Always reports LineSegment with S_OK.
        /// </summary>
        public GPResult GetType(out ETypeOFSegment typeofSegment)
        {
            GPResult gpResult = new GPResult();

            typeofSegment = ETypeOFSegment.LineSegment;
            gpResult.ErrorCode = GPResult.S_OK;

            return gpResult;
        }

        /// <summary>
        /// dXEndPoint and dYEndPoint carry the current point in and the last emitted point out.
        /// Segments are appended to lstSegments as each pair completes, so they stay even when the
        /// call ends with S_FALSE.
        /// </summary>
        public static GPResult Parse(string strData, char ch, double dPathExtraSize, ref double dXEndPoint, ref double dYEndPoint, ref int iData, ref List<IGPFPSegment> lstSegments)
        {
            GPResult gpResult = new GPResult();

            try
            {
                // Spaces are skipped until a non-space appears; after that, a space or comma
                // closes a number and resets the flag, so ", " between numbers counts as one
                // separator.
                bool bSpaceSeen = false;
                double dX = 0.0f;
                double dY = 0.0f;
                // Counts numbers closed in the current pair: 1 means X has been read, and 2 means
                // Y has been read and a segment is emitted.
                byte byAttribCount = 0;
                StringBuilder strData2 = new StringBuilder();
                GPFPLineSegment gpFPLineSegment = null;

                int i = iData;

                for (; i < strData.Length; ++i)
                {
                    if (' ' != strData[i] || bSpaceSeen)
                    {
                        bSpaceSeen = true;

                        if (',' == strData[i] || ' ' == strData[i])
                        {
                            bSpaceSeen = false;
                            byAttribCount++;
                            if (1 == byAttribCount)
                            {
                                // A failed TryParse sets 0, so an empty or malformed number
                                // becomes a coordinate of 0.
                                double.TryParse(strData2.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out dX);
                                strData2.Length = 0;
                            }
                            else if (2 == byAttribCount)
                            {
                                double.TryParse(strData2.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out dY);
                                strData2.Length = 0;
                                gpFPLineSegment = new GPFPLineSegment();
                                if ('l' == ch)
                                {
                                    // Relative 'l' pairs are offsets from the running point: from
                                    // (10,5), "l 2 3" gives (12,8).
                                    dX = dX + dXEndPoint;
                                    dY = dY + dYEndPoint;
                                }
                                // With a positive extra size, a horizontal move to the left or a
                                // vertical move upward is replaced by a move of that size past the
                                // start: from (10,5) to (4,5) with extra size 2 gives (12,5).
                                if (dPathExtraSize > 0.0f)
                                {
                                    if (dXEndPoint > dX && dYEndPoint == dY)
                                    {
                                        dX = dXEndPoint + dPathExtraSize;
                                    }
                                    else if (dYEndPoint > dY && dXEndPoint == dX)
                                    {
                                        dY = dYEndPoint + dPathExtraSize;
                                    }
                                }

                                gpFPLineSegment.LinePoint.Add(new Point(dX, dY));

                                //store old values
                                dXEndPoint = dX;
                                // The running point is updated so the next relative pair and the
                                // caller's next command start from this end point.
                                dYEndPoint = dY;

                                lstSegments.Add(gpFPLineSegment);
                            }
                            else if (3 == byAttribCount)
                            {
                                // A third number starts the next pair, so "1 2 3 4 " yields
                                // segments (1,2) and (3,4) in one call.
                                byAttribCount = 1;
                                double.TryParse(strData2.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out dX);
                                strData2.Length = 0;
                            }
                            else
                            {
                                gpResult.ErrorCode = GPResult.S_FALSE;
                                break;
                            }

                            continue;
                        }

                        // '+' matches neither test and is dropped, so "+5" is read as 5; 'e' and
                        // 'E' are taken here as exponent characters before the letter test below.
                        if ((char.IsDigit(strData[i])) ||
                             ('.' == strData[i]) ||
                             ('-' == strData[i]) ||
                             ('e' == strData[i]) ||
                             ('E' == strData[i]))
                        {
                            strData2.Append(strData[i]);
                        }
                        else if (char.IsLetter(strData[i]))
                        {
                            //indicate before leaving operator was seen
                            iData = i;
                            // A letter ends the scan; with X already read, the count reaches 2 and
                            // the last pair completes, as in "1 2M".
                            byAttribCount++;
                            if (2 == byAttribCount)
                            {
                                double.TryParse(strData2.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out dY);
                                gpFPLineSegment = new GPFPLineSegment();
                                if ('l' == ch)
                                {
                                    dX = dX + dXEndPoint;
                                    dY = dY + dYEndPoint;
                                }
                                if (dPathExtraSize > 0.0f)
                                {
                                    if (dXEndPoint > dX && dYEndPoint == dY)
                                    {
                                        dX = dXEndPoint + dPathExtraSize;
                                    }
                                    else if (dYEndPoint > dY && dXEndPoint == dX)
                                    {
                                        dY = dYEndPoint + dPathExtraSize;
                                    }
                                }

                                gpFPLineSegment.LinePoint.Add(new Point(dX, dY));

                                //store old values
                                dXEndPoint = dX;
                                dYEndPoint = dY;

                                lstSegments.Add(gpFPLineSegment);

                                gpResult.ErrorCode = GPResult.S_OK;
                                break;
                            }
                            else
                            {
                                // When the letter follows a separator after a complete pair, as in
                                // "1 2 M", the count reaches 3 and the call returns S_FALSE
                                // although (1,2) was already added.
                                gpResult.ErrorCode = GPResult.S_FALSE;
                                break;
                            }
                        }
                    }
                }
                // Reached only when the loop ran off the end without a letter; a trailing space
                // skips this step, leaving the result at its initial code and iData unchanged.
                if (i == strData.Length && ' ' != strData[i - 1])
                {
                    byAttribCount++;
                    if (2 == byAttribCount)
                    {
                        double.TryParse(strData2.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out dY);
                        gpFPLineSegment = new GPFPLineSegment();
                        if ('l' == ch)
                        {
                            dX = dX + dXEndPoint;
                            dY = dY + dYEndPoint;
                        }
                        if (dPathExtraSize > 0.0f)
                        {
                            if (dXEndPoint > dX && dYEndPoint == dY)
                            {
                                dX = dXEndPoint + dPathExtraSize;
                            }
                            else if (dYEndPoint > dY && dXEndPoint == dX)
                            {
                                dY = dYEndPoint + dPathExtraSize;
                            }
                        }

                        gpFPLineSegment.LinePoint.Add(new Point(dX, dY));

                        //store old values
                        dXEndPoint = dX;
                        dYEndPoint = dY;

                        lstSegments.Add(gpFPLineSegment);
                        // After the increment, iData is strData.Length + 1, one past the end.
                        ++i;
                        //indicate before leaving operator was seen
                        iData = i;
                        gpResult.ErrorCode = GPResult.S_OK;
                    }
                    else
                    {
                        // Ending in a separator after a full pair, as in "1,2,", pushes the count
                        // to 3 and gives S_FALSE.
                        gpResult.ErrorCode = GPResult.S_FALSE;
                    }
                }
            }
            catch (System.Exception ex)
            {
                gpResult.ErrorCode = GPResult.E_EXCEPTION;
                gpResult.ErrorMessage = ex.ToString();
            }

            return gpResult;
        }
    }
}
