/*
 * Turns the parameter text of an arc command into GPFPArcSegment objects. Parse scans strData from
 * iData and splits numeric tokens on commas or spaces into seven parameters in this order: size X,
 * size Y, rotation, large-arc flag, sweep, end X and end Y. Each complete set becomes a segment
 * added to lstSegments. With the lowercase command 'a' the end point is taken relative to the end
 * point passed in dXEndPoint and dYEndPoint, and both are then set to the absolute end so the next
 * command starts from it. iData moves to the letter that stops the scan, and the outcome is
 * returned as a GPResult code.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using System.Windows;

namespace MIREVO
{
	public class GPFPArcSegment : IGPFPSegment
	{
		public EfSweep EfSweep
		{
			get
			{
				return this.m_efsweep;
			}
			set
			{
				this.m_efsweep = value;
			}
		}

		public Point Point
		{
			get
			{
				return this.m_ptPoint;
			}
			set
			{
				this.m_ptPoint = value;
			}
		}

		public int XRotation
		{
			get
			{
				return this.m_nXRotation;
			}
			set
			{
				this.m_nXRotation = value;
			}
		}

		public bool IsLargeArc
		{
			get
			{
				return this.m_bIsLargeArc;
			}
			set
			{
				this.m_bIsLargeArc = value;
			}
		}

		public Point Size
		{
			get
			{
				return this.m_ptSize;
			}
			set
			{
				this.m_ptSize = value;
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

		/// <summary>
		/// Always reports ArcSegment with S_OK.
		/// </summary>
		public GPResult GetType(out ETypeOFSegment typeofSegment)
		{
			GPResult gpresult = new GPResult();
			typeofSegment = ETypeOFSegment.ArcSegment;
			gpresult.ErrorCode = GPResult.S_OK;
			return gpresult;
		}

		public static GPResult Parse(string strData, char ch, ref double dXEndPoint, ref double dYEndPoint, ref int iData, ref List<IGPFPSegment> lstSegments)
		{
			GPResult gpresult = new GPResult();
			try
			{
				// bInToken is true while a token is being read; once a separator clears it,
				// further spaces are skipped until the next non-space character.
				bool bInToken = false;
				double dSizeX = 0.0;
				double dSizeY = 0.0;
				double dPointX = 0.0;
				double dPointY = 0.0;
				EfSweep efsweep = MIREVO.EfSweep.Clockwise;
				int nRotation = 0;
				bool bLargeArc = false;
				byte byParamCount = 0;
				StringBuilder sbToken = new StringBuilder();
				GPFPArcSegment arcSegment = null;
				int nIndex = iData;
				for (; nIndex < strData.Length; nIndex++)
				{
					// A comma is handled even outside a token, so it always counts as a separator
					// and advances the parameter count.
					if (' ' != strData[nIndex] || bInToken)
					{
						bInToken = true;
						if (strData[nIndex] == ',' || strData[nIndex] == ' ')
						{
							bInToken = false;
							byParamCount += 1;
							if (1 == byParamCount)
							{
								double.TryParse(sbToken.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out dSizeX);
								sbToken.Length = 0;
								continue;
							}
							if (2 == byParamCount)
							{
								double.TryParse(sbToken.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out dSizeY);
								sbToken.Length = 0;
								continue;
							}
							if (3 == byParamCount)
							{
								// The rotation is parsed as an int, so text such as 30.5 fails and
								// leaves 0; any failed TryParse in this method leaves its value at
								// 0.
								int.TryParse(sbToken.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out nRotation);
								sbToken.Length = 0;
								continue;
							}
							// Only exactly 1 sets the large-arc flag; 0, 2 or text that cannot be
							// parsed gives false.
							if (4 == byParamCount)
							{
								int nLargeArc = 0;
								int.TryParse(sbToken.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out nLargeArc);
								if (1 == nLargeArc)
								{
									bLargeArc = true;
								}
								else
								{
									bLargeArc = false;
								}
								sbToken.Length = 0;
								continue;
							}
							if (5 == byParamCount)
							{
								int nSweep = 0;
								int.TryParse(sbToken.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out nSweep);
								// The cast does not check the number, so a value outside EfSweep
								// is stored as it is.
								efsweep = (EfSweep)nSweep;
								sbToken.Length = 0;
								continue;
							}
							if (6 == byParamCount)
							{
								double.TryParse(sbToken.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out dPointX);
								sbToken.Length = 0;
								continue;
							}
							// The seventh separator completes the set and adds the segment; for
							// example, with ch 'a', a previous end of (10, 10) and end parameters
							// 5,5 the segment ends at (15, 15), which becomes the new previous
							// end.
							if (7 == byParamCount)
							{
								double.TryParse(sbToken.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out dPointY);
								sbToken.Length = 0;
								arcSegment = new GPFPArcSegment();
								if ('a' == ch)
								{
									dPointX += dXEndPoint;
									dPointY += dYEndPoint;
								}
								dXEndPoint = dPointX;
								dYEndPoint = dPointY;
								arcSegment.Size = new Point(dSizeX, dSizeY);
								arcSegment.IsLargeArc = bLargeArc;
								arcSegment.Point = new Point(dPointX, dPointY);
								arcSegment.m_efsweep = efsweep;
								arcSegment.XRotation = nRotation;
								lstSegments.Add(arcSegment);
								continue;
							}
							// An eighth separator means the token just read is the first parameter
							// of another arc with no letter in front, so the count restarts at 1
							// and that token becomes size X; the other values are overwritten as
							// the new parameters arrive.
							if (8 == byParamCount)
							{
								byParamCount = 1;
								double.TryParse(sbToken.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out dSizeX);
								sbToken.Length = 0;
								continue;
							}
							gpresult.ErrorCode = GPResult.S_FALSE;
							break;
						}
						// Only these characters make up a number, so 'e' and 'E' stay inside the
						// token as exponents rather than ending the command, and characters such
						// as '+' are dropped.
						if (char.IsDigit(strData[nIndex]) || '.' == strData[nIndex] || '-' == strData[nIndex] || 'e' == strData[nIndex] || 'E' == strData[nIndex])
						{
							sbToken.Append(strData[nIndex]);
						}
						else if (char.IsLetter(strData[nIndex]))
						{
							// A letter ends the command; when it completes the seventh
							// parameter a segment is added, when a separator already added it
							// the data is accepted, otherwise the data is rejected.
							iData = nIndex;
							byParamCount += 1;
							if (8 == byParamCount && 0 == sbToken.Length)
							{
								gpresult.ErrorCode = GPResult.S_OK;
								break;
							}
							if (7 == byParamCount)
							{
								double.TryParse(sbToken.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out dPointY);
								sbToken.Length = 0;
								arcSegment = new GPFPArcSegment();
								if ('a' == ch)
								{
									dPointX += dXEndPoint;
									dPointY += dYEndPoint;
								}
								dXEndPoint = dPointX;
								dYEndPoint = dPointY;
								arcSegment.Size = new Point(dSizeX, dSizeY);
								arcSegment.IsLargeArc = bLargeArc;
								arcSegment.Point = new Point(dPointX, dPointY);
								arcSegment.m_efsweep = efsweep;
								arcSegment.XRotation = nRotation;
								lstSegments.Add(arcSegment);
								gpresult.ErrorCode = GPResult.S_OK;
								break;
							}
							gpresult.ErrorCode = GPResult.S_FALSE;
							break;
						}
					}
				}
				// Reached only when the loop ran to the end of the string without a break. If the
				// text ends on a non-space character, the last token counts as a parameter, and
				// exactly seven completes a final segment with iData set one past the end. An
				// empty strData makes the index check throw, and this is reported as E_EXCEPTION.
				if (nIndex == strData.Length && ' ' != strData[nIndex - 1])
				{
					byParamCount += 1;
					if (7 == byParamCount)
					{
						double.TryParse(sbToken.ToString(), NumberStyles.Any, CultureInfo.InvariantCulture, out dPointY);
						arcSegment = new GPFPArcSegment();
						if ('a' == ch)
						{
							dPointX += dXEndPoint;
							dPointY += dYEndPoint;
						}
						dXEndPoint = dPointX;
						dYEndPoint = dPointY;
						arcSegment.Size = new Point(dSizeX, dSizeY);
						arcSegment.IsLargeArc = bLargeArc;
						arcSegment.Point = new Point(dPointX, dPointY);
						arcSegment.m_efsweep = efsweep;
						arcSegment.XRotation = nRotation;
						lstSegments.Add(arcSegment);
						nIndex++;
						iData = nIndex;
						gpresult.ErrorCode = GPResult.S_OK;
					}
					else
					{
						gpresult.ErrorCode = GPResult.S_FALSE;
					}
				}
			}
			catch (Exception ex)
			{
				gpresult.ErrorCode = GPResult.E_EXCEPTION;
				gpresult.ErrorMessage = ex.ToString();
			}
			return gpresult;
		}

		private EfSweep m_efsweep = MIREVO.EfSweep.None;

		private Point m_ptSize = default(Point);

		private Point m_ptPoint = default(Point);

		private int m_nXRotation;

		private bool m_bIsLargeArc;

		/// <summary>
		/// Parse never sets this, so parsed segments keep false.
		/// </summary>
		private bool m_bIsStroked;
	}
}
