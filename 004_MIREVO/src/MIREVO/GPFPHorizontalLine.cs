/*
 * Parses the numeric arguments of a horizontal-line path command into GPFPHorizontalLine segments,
 * each holding only the X where it ends. Parse scans strData from iData and collects number
 * characters. Each comma, each space, a following letter or the end of the string turns the
 * collected text into one segment, which is appended to lstSegments. dXEndPoint is carried by ref:
 * a lowercase 'h' value is added to the previous end, and every emitted X becomes the start for
 * the next value. iData is moved to where parsing stopped so the caller can resume there.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;

namespace MIREVO
{
    public class GPFPHorizontalLine : IGPFPSegment
    {
        double m_dX = 0.0F;
        public double X
        {
            get
            {
                return m_dX;
            }
            set
            {
                m_dX = value;
            }
        }

        /// <summary>
        /// Always reports HorizontalLine with S_OK. The out parameter gives this method a different
        /// signature from object.GetType, so it adds an overload rather than replacing that method.
        /// </summary>
        public GPResult GetType(out ETypeOFSegment typeofSegment)
        {
            GPResult gpRes = new GPResult();
            typeofSegment = ETypeOFSegment.HorizontalLine;
            gpRes.ErrorCode = GPResult.S_OK;
            return gpRes;
        }
        /// <summary>
        /// Example with ch 'h', dXEndPoint 10 and strData "5,3" read from index 0: the comma emits
        /// X 15, and the end of the string emits X 18. dXEndPoint ends at 18 and iData at 4, one
        /// past the length. Text that Double.TryParse rejects, including empty text, yields 0, so
        /// with 'h' such a value repeats the current end.
        /// </summary>
        public static GPResult Parse(string strData, char ch, Double dPathExtraSize, ref Double dXEndPoint, ref Int32 iData, ref List<IGPFPSegment> lstSegments)
        {
            GPResult gpRes = new GPResult();
            try
            {
                // bDLFound is true while inside a token. A space ends a token only after one has
                // started, so leading spaces and runs of spaces are skipped.
                Boolean bDLFound = false;
                double dTemp = 0;
                // byCommaCount drops back to 1 after each emitted value. Only the letter check and
                // the end-of-string check can leave it at 2, which means nothing was collected
                // since the last separator.
                byte byCommaCount = 0;
                StringBuilder sbTemp = new StringBuilder();
                GPFPHorizontalLine gpFPHLine = null;
                int j = iData;
                for (; j < strData.Length; j++)
                {
                    if (' ' != strData[j] || bDLFound)
                    {
                        bDLFound = true;
                        if (((',' == strData[j]) || (' ' == strData[j])))
                        {
                            bDLFound = false;
                            byCommaCount++;
                            if (byCommaCount == 1)
                            {
                                Double.TryParse(sbTemp.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out dTemp);
                                sbTemp.Length = 0;
                                gpFPHLine = new GPFPHorizontalLine();
                                // Lowercase 'h' is relative: the parsed value is an offset from
                                // the previous end X.
                                if ('h' == ch)
                                    dTemp += dXEndPoint;
                                // With a positive dPathExtraSize, an X that would move left is
                                // replaced by one step of that size to the right. For example, end
                                // 50, an 'h' value of -10 and extra 2 give 40, which becomes 52.
                                if (dPathExtraSize > 0 && dXEndPoint > dTemp)
                                    dTemp = dXEndPoint + dPathExtraSize;
                                gpFPHLine.X = dTemp;

                                dXEndPoint = dTemp;
                                lstSegments.Add(gpFPHLine);
                            }
                            else if (byCommaCount == 2)
                            {
                                byCommaCount = 1;
                                Double.TryParse(sbTemp.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out dTemp);
                                sbTemp.Length = 0;
                                gpFPHLine = new GPFPHorizontalLine();
                                if ('h' == ch)
                                    dTemp += dXEndPoint;
                                if (dPathExtraSize > 0 && dXEndPoint > dTemp)
                                    dTemp = dXEndPoint + dPathExtraSize;
                                gpFPHLine.X = dTemp;
                                dXEndPoint = dTemp;
                                lstSegments.Add(gpFPHLine);
                            }
                            else
                            {
                                gpRes.ErrorCode = GPResult.S_FALSE;
                                break;
                            }
                        }
                        else if (Char.IsDigit(strData[j]) || '.' == strData[j] || '-' == strData[j] || 'e' == strData[j] || 'E' == strData[j])
                        {
                            // The exponent letters are matched here before the IsLetter test, so
                            // 1e-3 stays one number. Characters outside all of these sets are
                            // ignored.
                            sbTemp.Append(strData[j]);
                        }
                        else if (Char.IsLetter(strData[j]))
                        {
                            // A letter ends the run, and iData is left on that letter so the
                            // caller can read the next command.
                            iData = j;
                            byCommaCount++;
                            // If text was collected since the last separator, it is emitted here
                            // with S_OK. If the run ended on a separator instead, the count stays
                            // 2 and the result is S_FALSE, even though every value was already
                            // added.
                            if (byCommaCount == 2 && sbTemp.Length > 0)
                                byCommaCount = 1;
                            if (byCommaCount == 1)
                            {
                                Double.TryParse(sbTemp.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out dTemp);
                                sbTemp.Length = 0;
                                gpFPHLine = new GPFPHorizontalLine();
                                if ('h' == ch)
                                    dTemp += dXEndPoint;
                                if (dPathExtraSize > 0 && dXEndPoint > dTemp)
                                    dTemp = dXEndPoint + dPathExtraSize;
                                gpFPHLine.X = dTemp;

                                dXEndPoint = dTemp;
                                lstSegments.Add(gpFPHLine);
                                gpRes.ErrorCode = GPResult.S_OK;
                                break;
                            }
                            else
                            {
                                gpRes.ErrorCode = GPResult.S_FALSE;
                                break;
                            }
                        }
                    }
                }
                // Reached only when no letter stopped the loop. If the string ends in a space, its
                // last value was already emitted, nothing more is added and iData is left
                // unchanged.
                if ((j == strData.Length) && (' ' != strData[j - 1]))
                {
                    byCommaCount++;
                    if (byCommaCount == 2 && sbTemp.Length > 0)
                        byCommaCount = 1;
                    if (byCommaCount == 1)
                    {
                        Double.TryParse(sbTemp.ToString(), System.Globalization.NumberStyles.Any, System.Globalization.NumberFormatInfo.InvariantInfo, out dTemp);
                        sbTemp.Length = 0;
                        gpFPHLine = new GPFPHorizontalLine();
                        if ('h' == ch)
                            dTemp += dXEndPoint;
                        if (dPathExtraSize > 0 && dXEndPoint > dTemp)
                            dTemp = dXEndPoint + dPathExtraSize;
                        gpFPHLine.X = dTemp;

                        dXEndPoint = dTemp;
                        lstSegments.Add(gpFPHLine);

                        // iData ends one past the string's length, not at its last index.
                        j++;
                        iData = j;
                        gpRes.ErrorCode = GPResult.S_OK;
                    }
                    else
                    {
                        gpRes.ErrorCode = GPResult.S_FALSE;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any exception, such as an index outside strData, becomes E_EXCEPTION carrying
                // the exception text. Segments added before the exception stay in lstSegments.
                gpRes.ErrorCode = GPResult.E_EXCEPTION;
                gpRes.ErrorMessage = ex.ToString();
            }
            return gpRes;
        }
    }
}
