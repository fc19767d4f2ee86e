/*
 * Turns the numeric arguments of a vertical-line path command into segments that each hold one
 * absolute Y, and reports that segment kind through GetType. Parse scans strData from iData and
 * collects each number in a buffer until a space, comma, letter or the end of the string, then
 * adds it to lstSegments as a new segment. For 'v', each value is offset from the running
 * dyEndPoint, which is passed by ref so the caller's next command continues from the last Y. When
 * a letter stops the scan, iData is left pointing at it so the caller can resume there. Results
 * and failures come back in a GPResult instead of as exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace MIREVO
{
    /// <summary>
    /// Stores one vertical-line segment as the absolute Y it ends at, after Parse has applied any
    /// relative offset or extra-size adjustment.
    /// </summary>
    public class GPFPVerticalLine : IGPFPSegment
    {
        /// <summary>
        /// Holds the resolved absolute Y; for 'v' input it is stored after the previous end point
        /// has been added, not as the relative value.
        /// </summary>
        private double m_dY;
        public double Y { get { return m_dY; } set { m_dY = value; } }

        /// <summary>
        /// Always reports VerticalLine with S_OK.
        /// </summary>
        public GPResult GetType(out ETypeOFSegment typeofSegment)
        {
            GPResult retCode = new GPResult();

            typeofSegment = ETypeOFSegment.VerticalLine;
            retCode.ErrorCode = GPResult.S_OK;

            return retCode;
        }

        public static GPResult Parse(string strData, char ch, double dPathExtraSize, ref double dyEndPoint,
            ref int iData, ref List<IGPFPSegment> lstSegments)
        {
            GPResult retCode = new GPResult();

            try
            {
                // Starts false, so leading spaces are skipped by the test below. It becomes true
                // after any non-space character and false again after a separator, so a run of
                // spaces counts as one separator.
                bool bLastCharWhiteSpace = false;
                double dData = 0;
                // Numbers the values closed by separators: 1 for the first value, which alone gets
                // the dPathExtraSize adjustment, and 2 for each later value, after which it drops
                // back to 1.
                byte Step = 0;
                System.Text.StringBuilder sBld = new System.Text.StringBuilder();
                GPFPVerticalLine hzlComponent = null;

                // Declared outside the loop so the code after it can tell whether the whole string
                // was consumed.
                int i = iData;
                for (; i < strData.Length; i++)
                {
                    if (' ' != strData[i] || bLastCharWhiteSpace)
                    {
                        bLastCharWhiteSpace = true;

                        if (',' == strData[i] || ' ' == strData[i])
                        {
                            bLastCharWhiteSpace = false;
                            Step++;
                            if (1 == Step)
                            {
                                // When a number fails to parse, only ErrorMessage is set here and
                                // the scan stops; segments already added stay in lstSegments.
                                if (false == double.TryParse(sBld.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dData))
                                {
                                    retCode.ErrorMessage = "GPFPVerticalLine_Parse---- The value of StrokeThickness is not a\"" +
                                                                        sBld.ToString() + "\" is not a valid double value.";
                                    break;
                                }
                                sBld.Length = 0;

                                hzlComponent = new GPFPVerticalLine();

                                // Relative form: with dyEndPoint 50 and text -20, Y becomes 30.
                                if ('v' == ch)
                                {
                                    dData += dyEndPoint;
                                }
                                // With a positive extra size, a first value below the current end
                                // is moved past it instead; for example end 50, value 30 and extra
                                // 2 give Y 52.
                                if (0 < dPathExtraSize && dyEndPoint > dData)
                                {
                                    dData = dyEndPoint + dPathExtraSize;
                                }
                                hzlComponent.Y = dData;
                                // Updating the running end point offsets the next 'v' value, and
                                // the caller's next command, from this Y.
                                dyEndPoint = dData;
                                lstSegments.Add(hzlComponent);
                                continue;
                            }
                            else if (2 == Step)
                            {
                                // Resetting to 1 sends every later value back to this branch at
                                // its separator, so none of those values is adjusted by
                                // dPathExtraSize.
                                Step = 1;

                                if (false == double.TryParse(sBld.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dData))
                                {
                                    retCode.ErrorMessage = "GPFPVerticalLine_Parse---- The value of StrokeThickness is not a\"" +
                                                                        sBld.ToString() + "\" is not a valid double value.";
                                    break;
                                }
                                sBld.Length = 0;

                                hzlComponent = new GPFPVerticalLine();

                                if ('v' == ch)
                                {
                                    dData += dyEndPoint;
                                }
                                hzlComponent.Y = dData;
                                dyEndPoint = dData;
                                lstSegments.Add(hzlComponent);
                                continue;
                            }
                            else
                            {
                                retCode.ErrorCode = GPResult.S_FALSE;
                                break;
                            }
                        }
                        else if (Char.IsDigit(strData[i]) || '.' == strData[i] || '-' == strData[i] || 'e' == strData[i] || 'E' == strData[i])
                        {
                            // Digits, dot, minus and exponent marks are buffered. 'e' and 'E' are
                            // tested before the letter branch, so 1e3 stays one number instead of
                            // ending the command. Any other character is ignored.
                            sBld.Append(strData[i]);
                        }
                        else if (Char.IsLetter(strData[i]))
                        {
                            // A letter starts the next command, and iData points at it. Example
                            // "10 20L": 10 is emitted at the space, Step becomes 2, and the
                            // buffered 20 is emitted without the extra-size adjustment.
                            iData = i;
                            Step++;
                            // If the letter follows a separator with nothing buffered, as in "10
                            // L", the else branch sets S_FALSE; 10 stays in the list.
                            if (1 == Step || 0 < sBld.Length)
                            {
                                if (false == double.TryParse(sBld.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dData))
                                {
                                    retCode.ErrorMessage = "GPFPVerticalLine_Parse---- The value of StrokeThickness is not a\"" +
                                                                        sBld.ToString() + "\" is not a valid double value.";
                                    break;
                                }
                                sBld.Length = 0;

                                hzlComponent = new GPFPVerticalLine();

                                if ('v' == ch)
                                {
                                    dData += dyEndPoint;
                                }
                                if (1 == Step && 0 < dPathExtraSize && dyEndPoint > dData)
                                {
                                    dData = dyEndPoint + dPathExtraSize;
                                }
                                hzlComponent.Y = dData;
                                dyEndPoint = dData;
                                lstSegments.Add(hzlComponent);
                                retCode.ErrorCode = GPResult.S_OK;
                                break;
                            }
                            else
                            {
                                retCode.ErrorCode = GPResult.S_FALSE;
                                break;
                            }
                        }
                    }
                }

                // Reached only when the loop ran off the end without a break. After a trailing
                // space, the last value was already emitted at that space. An empty strData with
                // iData 0 makes strData[i - 1] throw, which the catch reports as E_EXCEPTION.
                if (i == strData.Length && ' ' != strData[i - 1])
                {
                    Step++;
                    if (1 == Step || 0 < sBld.Length)
                    {
                        if (false == double.TryParse(sBld.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out dData))
                        {
                            retCode.ErrorMessage = "GPFPVerticalLine_Parse---- The value of StrokeThickness is not a\"" +
                                                                sBld.ToString() + "\" is not a valid double value.";
                        }
                        else
                        {
                            hzlComponent = new GPFPVerticalLine();

                            if ('v' == ch)
                            {
                                dData += dyEndPoint;
                            }
                            if (1 == Step && 0 < dPathExtraSize && dyEndPoint > dData)
                            {
                                dData = dyEndPoint + dPathExtraSize;
                            }
                            hzlComponent.Y = dData;
                            dyEndPoint = dData;
                            lstSegments.Add(hzlComponent);
                            // Leaves iData one past the string length, for example 6 for a
                            // five-character string, so no command follows.
                            i++;
                            iData = i;
                            retCode.ErrorCode = GPResult.S_OK;
                        }
                    }
                    else
                    {
                        retCode.ErrorCode = GPResult.S_FALSE;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, such as an index out of range, becomes E_EXCEPTION with the full
                // exception text, so callers only need to check the GPResult.
                retCode.ErrorCode = GPResult.E_EXCEPTION;
                retCode.ErrorMessage = ex.ToString();
            }

            return retCode;
        }
    }
}
