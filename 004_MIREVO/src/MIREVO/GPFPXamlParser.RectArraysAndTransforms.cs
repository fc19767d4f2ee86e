/*
 * Computes bounding rectangles for the figures of a GPFPPathGeometry and resolves paths,
 * transforms and clips for the partial GPFPXamlParser class. CalculateAllRectArray and
 * CalculateNonOverlappedRectArray each walk every filled or open figure and grow a min/max box
 * from its start point and segment points. They add exact arc bounds by parsing WPF path markup,
 * then map the box through the geometry's matrix. The non-overlapped variant then sorts the boxes
 * into four quadrants of their union and drops boxes enclosed by one already kept. The Resolve
 * helpers stand alone and report success or a caught exception through a GPResult.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Xml;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Media;

namespace MIREVO
{
	/// <summary>
	/// This class used for analysing the XAML file of specified Page.
	/// </summary>
	public partial class GPFPXamlParser : GPFPProperties, IDisposable
	{
		/// <summary>
		/// this method used to calculate the Non Overlapped rect bounds.
		/// </summary>
		/// <param name="pathGeometryObject">
		/// Parameter contains the GPFPXamlParser object.
		/// </param>
		/// <param name="rectArray">
		/// Out Parameter contains the calculated rect array
		/// </param>
		/// <returns>
		/// Returns GPResult object.
		/// </returns>
		private GPResult CalculateNonOverlappedRectArray(GPFPPathGeometry pathGeometryObject, out List<Rect> rectArray)
		{
			// The method returns the filtered per-figure boxes in rectArray. On a null geometry
			// the list stays empty and only ErrorMessage is set. If an exception is thrown,
			// rectArray keeps whatever boxes had been gathered before it.
			GPResult result = new GPResult();
			rectArray = new List<Rect>();
			Rect rectBounds = Rect.Empty;
			// matrixObj stays Identity when the geometry has no transform, and the bounding step
			// after each figure is then skipped.
			Matrix matrixObj = Matrix.Identity;
			Rect rectLinesBounds = Rect.Empty;
			// AllRectsBounds is the union of every figure box, and it is what gets split into the
			// four quadrants.
			Rect AllRectsBounds = Rect.Empty;
			try
			{
				if(null == pathGeometryObject)
				{
					result.ErrorMessage = "GPFPXamlParser_CalculateRect---- The XMLNode object is null.";
				}
				else
				{
					if(null != pathGeometryObject.Transform)
					{
						GPFPMatrixTransform objMT;
						objMT = pathGeometryObject.Transform;
						// One matrix for the whole geometry is applied to every figure box below.
						objMT.GetMatrix(false, out matrixObj);
					}
					List<GPFPPathFigure> PathFigureCollection = new List<GPFPPathFigure>();
					PathFigureCollection = pathGeometryObject.PathFigureCollection;
					Point StartPoint;
					StartPoint = new System.Windows.Point();
					double MinX = 850;
					double MaxX = 0;
					double MinY = 1100;
					double MaxY = 0;
					double cur_X = 0;
					double cur_Y = 0;
					for(int ijk = 0; ijk < PathFigureCollection.Count; ijk++)
					{
						GPFPPathFigure PathFigureObj = PathFigureCollection[ijk];
						// All four values are reset to NegativeInfinity as a marker. The start
						// point below replaces MinX and MinY, and any real value beats
						// NegativeInfinity, so MaxX and MaxY take it too. Each box therefore
						// begins as the single start point, e.g. (5,7)-(5,7).
						MinX = double.NegativeInfinity;
						MaxX = double.NegativeInfinity;
						MinY = double.NegativeInfinity;
						MaxY = double.NegativeInfinity;
						cur_X = 0;
						cur_Y = 0;
						//Support only for Filled or Open Figures.
						if((true == PathFigureObj.IsFilled) || (false == PathFigureObj.IsClosed))
						{
							// StartPoint tracks the current pen position. Arc segments need it as
							// their "M" point, so every branch below moves it to the last point
							// the segment reaches.
							StartPoint = PathFigureObj.StartPoint;
							cur_X = PathFigureObj.StartPoint.X;
							cur_Y = PathFigureObj.StartPoint.Y;
							StartPoint = PathFigureObj.StartPoint;
							if((double.NegativeInfinity == MinX) && (double.NegativeInfinity == MinY))
							{
								MinX = cur_X;
								MinY = cur_Y;
							}
							if(MinX > cur_X)
								MinX = cur_X;
							if(MaxX < cur_X)
								MaxX = cur_X;
							if(MinY > cur_Y)
								MinY = cur_Y;
							if(MaxY < cur_Y)
								MaxY = cur_Y;
							List<IGPFPSegment> PathSegmentCollection;
							PathSegmentCollection = new List<IGPFPSegment>();
							PathSegmentCollection = PathFigureObj.GPFPSegmentCollection;
							for(int Ctr = 0; Ctr < PathSegmentCollection.Count; Ctr++)
							{
								IGPFPSegment GPFPSegmentObj;
								ETypeOFSegment TypeOFSegment;
								GPFPSegmentObj = PathSegmentCollection[Ctr];
								// This GetType is the segment's own out-parameter method, not
								// object.GetType, and its returned GPResult overwrites result for
								// each segment. The S_OK set after the loops is what the caller
								// sees on success.
								result = GPFPSegmentObj.GetType(out TypeOFSegment);
								if(ETypeOFSegment.LineSegment == TypeOFSegment)
								{
									GPFPLineSegment objLS = (GPFPLineSegment)GPFPSegmentObj;
									// An unstroked segment adds no points and does not move
									// StartPoint. A segment type not matched by any branch is
									// ignored in the same way.
									if(true == objLS.IsStroked)
									{
										for(int ctr1 = 0; ctr1 < objLS.LinePoint.Count; ctr1++)
										{
											cur_X = objLS.LinePoint[ctr1].X;
											cur_Y = objLS.LinePoint[ctr1].Y;
											StartPoint = objLS.LinePoint[ctr1];
											if(MinX > cur_X)
												MinX = cur_X;
											if(MaxX < cur_X)
												MaxX = cur_X;
											if(MinY > cur_Y)
												MinY = cur_Y;
											if(MaxY < cur_Y)
												MaxY = cur_Y;
										}
									}
								}
								else if(ETypeOFSegment.CubicBezierCurve == TypeOFSegment)
								{
									GPFPCubicBezierCurve objCB = (GPFPCubicBezierCurve)GPFPSegmentObj;
									if(true == objCB.IsStroked)
									{
										// Every point in the list, control points included, is
										// folded in. The box therefore encloses the control
										// polygon and thus the curve, sometimes with extra margin.
										for(int ctr1 = 0; ctr1 < objCB.Points.Count; ctr1++)
										{
											cur_X = objCB.Points[ctr1].X;
											cur_Y = objCB.Points[ctr1].Y;
											StartPoint = objCB.Points[ctr1];
											if(MinX > cur_X)
												MinX = cur_X;
											if(MaxX < cur_X)
												MaxX = cur_X;
											if(MinY > cur_Y)
												MinY = cur_Y;
											if(MaxY < cur_Y)
												MaxY = cur_Y;
										}
									}
								}
								else if(ETypeOFSegment.SmoothCubicBezierCurve == TypeOFSegment)
								{
									GPFPSmoothCubicBezierCurve objSBC = (GPFPSmoothCubicBezierCurve)GPFPSegmentObj;
									if(true == objSBC.IsStroked)
									{
										for(int ctr1 = 0; ctr1 < objSBC.points.Count; ctr1++)
										{
											cur_X = objSBC.points[ctr1].X;
											cur_Y = objSBC.points[ctr1].Y;
											StartPoint = objSBC.points[ctr1];
											if(MinX > cur_X)
												MinX = cur_X;
											if(MaxX < cur_X)
												MaxX = cur_X;
											if(MinY > cur_Y)
												MinY = cur_Y;
											if(MaxY < cur_Y)
												MaxY = cur_Y;
										}
									}
								}
								else if(ETypeOFSegment.QuadraticBezierCurve == TypeOFSegment)
								{
									GPFPQuadraticBezierCurve objQB = (GPFPQuadraticBezierCurve)GPFPSegmentObj;
									if(true == objQB.IsStroked)
									{
										for(int ctr1 = 0; ctr1 < objQB.points.Count; ctr1++)
										{
											cur_X = objQB.points[ctr1].X;
											cur_Y = objQB.points[ctr1].Y;
											StartPoint = objQB.points[ctr1];
											if(MinX > cur_X)
												MinX = cur_X;
											if(MaxX < cur_X)
												MaxX = cur_X;
											if(MinY > cur_Y)
												MinY = cur_Y;
											if(MaxY < cur_Y)
												MaxY = cur_Y;
										}
									}
								}
								else if(ETypeOFSegment.ArcSegment == TypeOFSegment)
								{
									// An arc can bulge beyond both of its endpoints. It is
									// therefore rebuilt as path markup "M start A size rotation
									// largeArc sweep end" and parsed by GeometryConverter to get
									// its exact Bounds. For example, a half circle of radius 10
									// from (0,0) to (20,0) reaches 10 units off the line.
									StringBuilder ArcCommand = new StringBuilder();
									GeometryConverter conv = new GeometryConverter();

									GPFPArcSegment objAS = (GPFPArcSegment)GPFPSegmentObj;

									ArcCommand.Append("M");
									ArcCommand.Append(StartPoint.ToString());
									ArcCommand.Append("A");
									ArcCommand.Append(objAS.Size.ToString());
									ArcCommand.Append(' ');
									ArcCommand.Append(objAS.XRotation.ToString(CultureInfo.InvariantCulture));
									ArcCommand.Append(' ');
									if(true == objAS.IsLargeArc)
										ArcCommand.Append("1  ");
									else
										ArcCommand.Append("0  ");

									if(EfSweep.Clockwise == objAS.EfSweep)
										ArcCommand.Append("1  ");
									else
										ArcCommand.Append("0  ");

									ArcCommand.Append(objAS.Point.ToString());
									StartPoint = objAS.Point;
									Geometry arcData = (Geometry)conv.ConvertFromString(ArcCommand.ToString());
									// Arc bounds collect in rectLinesBounds instead of Min/Max. A
									// Union on an empty Rect yields the other rect, so the first
									// arc simply sets it.
									rectLinesBounds.Union(arcData.Bounds);
								}
								else if(ETypeOFSegment.HorizontalLine == TypeOFSegment)
								{
									// A horizontal line changes only X, so only the X extent can
									// grow and only StartPoint.X moves. The pen's Y carries over
									// to the next segment.
									GPFPHorizontalLine horizontalLine = (GPFPHorizontalLine)GPFPSegmentObj;
									cur_X = horizontalLine.X;
									if(MinX > cur_X)
										MinX = cur_X;
									if(MaxX < cur_X)
										MaxX = cur_X;
									StartPoint.X = horizontalLine.X;
								}
								else if(ETypeOFSegment.VerticalLine == TypeOFSegment)
								{
									// A vertical line mirrors the horizontal case: only the Y
									// extent and StartPoint.Y change.
									GPFPVerticalLine VerticalLineObj = (GPFPVerticalLine)GPFPSegmentObj;
									cur_Y = VerticalLineObj.Y;
									if(MinY > cur_Y)
										MinY = cur_Y;
									if(MaxY < cur_Y)
										MaxY = cur_Y;
									StartPoint.Y = VerticalLineObj.Y;
								}
							}
							// This is the Min/Max box. For a figure made of a start point and arcs
							// only, it has zero size at the start point, and the Union widens it
							// to the arc bounds.
							rectBounds = new Rect(new Point(MinX, MinY), new Point(MaxX, MaxY));
							rectBounds.Union(rectLinesBounds);
							// Clearing the arc bounds here keeps one figure's arcs out of the next
							// figure's box.
							rectLinesBounds = Rect.Empty;
							// Wrapping the box in a transformed RectangleGeometry and reading
							// Bounds gives the axis-aligned box of the rotated or skewed
							// rectangle. For example, a 90° rotation (M12=1, M21=-1) of
							// (0,0,10,20) gives (-20,0,20,10).
							if(Matrix.Identity != matrixObj)
							{
								MatrixTransform resultMT = new MatrixTransform(matrixObj);
								RectangleGeometry resultRectGeometry = new RectangleGeometry(rectBounds);
								resultRectGeometry.Transform = resultMT;
								rectBounds = resultRectGeometry.Bounds;
							}
							AllRectsBounds.Union(rectBounds);
							rectArray.Add(rectBounds);
						}
					}
					/// sending overlapped rects
					if(rectArray.Count<=1)
					{
						// With zero or one box there is nothing to compare, so the per-figure list
						// is returned as built.
						result.ErrorCode = GPResult.S_OK;
						return result;
					}

					/// create structures for 4 quadrants
					List<StructRects> lstStructRects = new List<StructRects>();
					// The union is cut into four equal quadrants. For AllRectsBounds (0,0,100,80)
					// these are TL (0,0,50,40), TR (50,0,50,40), BL (0,40,50,40) and BR
					// (50,40,50,40).
					StructRects obj = new StructRects();

					/// top - left
					obj.mainRect = new Rect(AllRectsBounds.TopLeft, new Size(AllRectsBounds.Width / 2, AllRectsBounds.Height / 2));
					obj.lstRect = new List<Rect>();
					lstStructRects.Add(obj);

					/// top - right
					obj = new StructRects();
					obj.mainRect = new Rect(AllRectsBounds.TopLeft.X + AllRectsBounds.Width / 2, AllRectsBounds.TopLeft.Y,
						AllRectsBounds.Width / 2, AllRectsBounds.Height / 2);
					obj.lstRect = new List<Rect>();
					lstStructRects.Add(obj);

					/// bottom - left
					obj = new StructRects();
					obj.mainRect = new Rect(AllRectsBounds.TopLeft.X, AllRectsBounds.Y + AllRectsBounds.Height / 2,
						AllRectsBounds.Width / 2, AllRectsBounds.Height / 2);
					obj.lstRect = new List<Rect>();
					lstStructRects.Add(obj);

					/// bottom - right
					obj = new StructRects();
					obj.mainRect = new Rect(AllRectsBounds.TopLeft.X + AllRectsBounds.Width / 2, AllRectsBounds.Y + AllRectsBounds.Height / 2,
						AllRectsBounds.Width / 2, AllRectsBounds.Height / 2);
					obj.lstRect = new List<Rect>();
					lstStructRects.Add(obj);

					// overlapped receives boxes that cross a quadrant border. At the end it
					// becomes the result, with all quadrant boxes appended after it.
					List<Rect> overlapped = new List<Rect>();
					/// put rects accrording to quadrant limits. Overlapped rects will be in a separate list
					for(int ctr = 0; ctr < rectArray.Count; ctr++)
					{
						// Each RemoveAt is paired with ctr-- so the loop revisits the same index,
						// which now holds the next box. A box that no list keeps stays in
						// rectArray and is not part of the final result.
						Rect currentRect = rectArray[ctr];
						for(int ctr1 = 0; ctr1 < lstStructRects.Count; ctr1++)
						{
							// Quadrants are tried in TL, TR, BL, BR order, and the first one that
							// contains or touches a box decides where it goes. IntersectsWith
							// counts shared edges, so (40,30,20,20) in the example above, and also
							// a TR box starting exactly on the midline, go to overlapped.
							if(lstStructRects[ctr1].mainRect.Contains(currentRect))
							{
								bool bNotOverlapped = false;
								// The first box in a quadrant is kept without any comparison.
								if(0 == lstStructRects[ctr1].lstRect.Count)
								{
									lstStructRects[ctr1].lstRect.Add(currentRect);
									rectArray.RemoveAt(ctr--);
								}
								else
								{
									int ctr2;
									for(ctr2 = 0; ctr2 < lstStructRects[ctr1].lstRect.Count; ctr2++)
									{
										Rect tmpRect = lstStructRects[ctr1].lstRect[ctr2];
										double x1 = (tmpRect.X - currentRect.X);
										double y1 = (tmpRect.Y - currentRect.Y);
										// Here tmpRect's top-left is at or above-left of the
										// current box's, and its bottom-right is at or below-right
										// of it. The current box therefore lies inside a kept box
										// and is rejected.
										if((x1 <= 0) && (y1 <= 0))
										{
											if(tmpRect.BottomRight.X >= currentRect.BottomRight.X)
											{
												if(tmpRect.BottomRight.Y >= currentRect.BottomRight.Y)
												{
													bNotOverlapped = false;
													break;
												}
											}
										}
										else if((x1 >= 0) && (y1 >= 0))
										{
											if(tmpRect.BottomRight.X <= currentRect.BottomRight.X)
											{
												if(tmpRect.BottomRight.Y <= currentRect.BottomRight.Y)
												{
													lstStructRects[ctr1].lstRect.Remove(tmpRect);
													bNotOverlapped = true;
													break;
												}
											}
										}
									}
									// If the loop ran to the end without a break, neither box
									// encloses the other (they partly overlap or are apart), and
									// that also counts as keep.
									if(false == bNotOverlapped)
									{
										if(ctr2 == lstStructRects[ctr1].lstRect.Count)
										{
											bNotOverlapped = true;
										}
									}
									if(true == bNotOverlapped)
									{
										// The quadrant list is kept in descending area order: the
										// box is inserted before the first smaller area, or
										// appended otherwise. With areas 400 and 100, a new box of
										// area 200 goes to index 1, and a box of equal area goes
										// after the existing one.
										double area = currentRect.Width * currentRect.Height;
										int ctr3;
										for(ctr3 = 0; ctr3 < lstStructRects[ctr1].lstRect.Count; ctr3++)
										{
											double area_comp = lstStructRects[ctr1].lstRect[ctr3].Width *
												lstStructRects[ctr1].lstRect[ctr3].Height;
											if(area > area_comp)
											{
												lstStructRects[ctr1].lstRect.Insert(ctr3, currentRect);
												rectArray.RemoveAt(ctr--);
												break;
											}
										}
										if(ctr3 == lstStructRects[ctr1].lstRect.Count)
										{
											lstStructRects[ctr1].lstRect.Add(currentRect);
											rectArray.RemoveAt(ctr--);
										}
									}
									else
									{
										// A rejected box is offered to the remaining quadrants. If
										// none keeps it, it stays in rectArray and is left out of
										// the result.
										continue;
									}
								}
								// Once the box has been placed by the quadrant that contains it,
								// no further quadrants are tried.
								break;
							}
							else if(lstStructRects[ctr1].mainRect.IntersectsWith(currentRect))
							{
								// Boxes that cross a border go through the same enclosure rules
								// and area ordering, but against the single overlapped list shared
								// by all quadrants.
								bool bNotOverlapped = false;
								if(0 == overlapped.Count)
								{
									overlapped.Add(currentRect);
									rectArray.RemoveAt(ctr--);
								}
								else
								{
									int ctr2;
									for(ctr2 = 0; ctr2 < overlapped.Count; ctr2++)
									{
										double x1 = (overlapped[ctr2].X - currentRect.X);
										double y1 = (overlapped[ctr2].Y - currentRect.Y);
										if((x1 <= 0) && (y1 <= 0))
										{
											if(overlapped[ctr2].BottomRight.X >= currentRect.BottomRight.X)
											{
												if(overlapped[ctr2].BottomRight.Y >= currentRect.BottomRight.Y)
												{
													bNotOverlapped = false;
													break;
												}
											}
										}
										else if((x1 >= 0) && (y1 >= 0))
										{
											if(overlapped[ctr2].BottomRight.X <= currentRect.BottomRight.X)
											{
												if(overlapped[ctr2].BottomRight.Y <= currentRect.BottomRight.Y)
												{
													overlapped.Remove(overlapped[ctr2]);
													bNotOverlapped = true;
													break;
												}
											}
										}
									}
									if(false == bNotOverlapped)
									{
										if(ctr2 == overlapped.Count)
										{
											bNotOverlapped = true;
										}
									}
									if(true == bNotOverlapped)
									{
										double area = currentRect.Width * currentRect.Height;
										int ctr3;
										for(ctr3 = 0; ctr3 < overlapped.Count; ctr3++)
										{
											double area_comp = overlapped[ctr3].Width *
												overlapped[ctr3].Height;
											if(area > area_comp)
											{
												overlapped.Insert(ctr3, currentRect);
												rectArray.RemoveAt(ctr--);
												break;
											}
										}
										if(ctr3 == overlapped.Count)
										{
											overlapped.Add(currentRect);
											rectArray.RemoveAt(ctr--);
										}
									}
									else
									{
										continue;
									}
								}
								// The box was handled by the first quadrant it touches, so later
								// quadrants are not tried.
								break;
							}
						}
					}
					// Quadrant boxes follow the spanning ones, quadrant by quadrant in TL, TR, BL,
					// BR order, each group still in descending area.
					for(int ctr = 0; ctr < lstStructRects.Count; ctr++)
					{
						for(int ctr1 = 0; ctr1 < lstStructRects[ctr].lstRect.Count; ctr1++)
						{
							overlapped.Add(lstStructRects[ctr].lstRect[ctr1]);
						}
					}
					// rectArray now refers to the filtered list, and any boxes still left in the
					// old list are dropped.
					rectArray = overlapped;

					result.ErrorCode = GPResult.S_OK;
				}
			}
			catch(Exception exception)
			{
				// Any failure, including a bad arc markup string or an invalid segment cast, ends
				// here with E_EXCEPTION.
				result.ErrorCode = GPResult.E_EXCEPTION;
				result.ErrorMessage = "GPFPXamlParser_CalculateNonOverlappedRectArray ---- " + exception.ToString();
			}
			return result;
		}
		/// <summary>
		/// This method used caluculate the all rects.
		/// </summary>
		/// <param name="pathGeometryObject">
		/// Parameter contains GPFPXamlParser object.
		/// </param>
		/// <param name="rectArray">
		/// Out Parameter containins Rects array.
		/// </param>
		/// <returns>
		/// Returns GPResult object.
		/// </returns>
		private GPResult CalculateAllRectArray(GPFPPathGeometry pathGeometryObject, out List<Rect> rectArray)
		{
			// This method builds the same per-figure boxes as CalculateNonOverlappedRectArray but
			// does no filtering. It yields one box per filled or open figure, in figure order, and
			// boxes may overlap or nest.
			GPResult result = new GPResult();
			rectArray = new List<Rect>();
			Rect rectBounds = Rect.Empty;
			Matrix matrixObj = Matrix.Identity;
			Rect rectLinesBounds = Rect.Empty;
			Rect AllRectsBounds = Rect.Empty;
			try
			{
				if(null == pathGeometryObject)
				{
					result.ErrorMessage = "GPFPXamlParser_CalculateRect---- The XMLNode object is null.";
				}
				else
				{
					if(null != pathGeometryObject.Transform)
					{
						GPFPMatrixTransform objMT;
						objMT = pathGeometryObject.Transform;
						objMT.GetMatrix(false, out matrixObj);
					}
					List<GPFPPathFigure> PathFigureCollection = new List<GPFPPathFigure>();
					PathFigureCollection = pathGeometryObject.PathFigureCollection;
					Point StartPoint;
					StartPoint = new System.Windows.Point();
					double MinX = 850;
					double MaxX = 0;
					double MinY = 1100;
					double MaxY = 0;
					double cur_X = 0;
					double cur_Y = 0;
					for(int ijk = 0; ijk < PathFigureCollection.Count; ijk++)
					{
						GPFPPathFigure PathFigureObj = PathFigureCollection[ijk];
						// As above, the NegativeInfinity reset makes each figure's box start at
						// its own start point.
						MinX = double.NegativeInfinity;
						MaxX = double.NegativeInfinity;
						MinY = double.NegativeInfinity;
						MaxY = double.NegativeInfinity;
						cur_X = 0;
						cur_Y = 0;
						//Support only for Filled or Open Figures.
						if((true == PathFigureObj.IsFilled) || (false == PathFigureObj.IsClosed))
						{
							StartPoint = PathFigureObj.StartPoint;
							cur_X = PathFigureObj.StartPoint.X;
							cur_Y = PathFigureObj.StartPoint.Y;
							StartPoint = PathFigureObj.StartPoint;
							if((double.NegativeInfinity == MinX) && (double.NegativeInfinity == MinY))
							{
								MinX = cur_X;
								MinY = cur_Y;
							}
							if(MinX > cur_X)
								MinX = cur_X;
							if(MaxX < cur_X)
								MaxX = cur_X;
							if(MinY > cur_Y)
								MinY = cur_Y;
							if(MaxY < cur_Y)
								MaxY = cur_Y;
							List<IGPFPSegment> PathSegmentCollection;
							PathSegmentCollection = new List<IGPFPSegment>();
							PathSegmentCollection = PathFigureObj.GPFPSegmentCollection;
							for(int Ctr = 0; Ctr < PathSegmentCollection.Count; Ctr++)
							{
								IGPFPSegment GPFPSegmentObj;
								ETypeOFSegment TypeOFSegment;
								GPFPSegmentObj = PathSegmentCollection[Ctr];
								result = GPFPSegmentObj.GetType(out TypeOFSegment);
								if(ETypeOFSegment.LineSegment == TypeOFSegment)
								{
									GPFPLineSegment objLS = (GPFPLineSegment)GPFPSegmentObj;
									if(true == objLS.IsStroked)
									{
										for(int ctr1 = 0; ctr1 < objLS.LinePoint.Count; ctr1++)
										{
											cur_X = objLS.LinePoint[ctr1].X;
											cur_Y = objLS.LinePoint[ctr1].Y;
											StartPoint = objLS.LinePoint[ctr1];
											if(MinX > cur_X)
												MinX = cur_X;
											if(MaxX < cur_X)
												MaxX = cur_X;
											if(MinY > cur_Y)
												MinY = cur_Y;
											if(MaxY < cur_Y)
												MaxY = cur_Y;
										}
									}
								}
								else if(ETypeOFSegment.CubicBezierCurve == TypeOFSegment)
								{
									GPFPCubicBezierCurve objCB = (GPFPCubicBezierCurve)GPFPSegmentObj;
									if(true == objCB.IsStroked)
									{
										for(int ctr1 = 0; ctr1 < objCB.Points.Count; ctr1++)
										{
											cur_X = objCB.Points[ctr1].X;
											cur_Y = objCB.Points[ctr1].Y;
											StartPoint = objCB.Points[ctr1];
											if(MinX > cur_X)
												MinX = cur_X;
											if(MaxX < cur_X)
												MaxX = cur_X;
											if(MinY > cur_Y)
												MinY = cur_Y;
											if(MaxY < cur_Y)
												MaxY = cur_Y;
										}
									}
								}
								else if(ETypeOFSegment.SmoothCubicBezierCurve == TypeOFSegment)
								{
									GPFPSmoothCubicBezierCurve objSBC = (GPFPSmoothCubicBezierCurve)GPFPSegmentObj;
									if(true == objSBC.IsStroked)
									{
										for(int ctr1 = 0; ctr1 < objSBC.points.Count; ctr1++)
										{
											cur_X = objSBC.points[ctr1].X;
											cur_Y = objSBC.points[ctr1].Y;
											StartPoint = objSBC.points[ctr1];
											if(MinX > cur_X)
												MinX = cur_X;
											if(MaxX < cur_X)
												MaxX = cur_X;
											if(MinY > cur_Y)
												MinY = cur_Y;
											if(MaxY < cur_Y)
												MaxY = cur_Y;
										}
									}
								}
								else if(ETypeOFSegment.QuadraticBezierCurve == TypeOFSegment)
								{
									GPFPQuadraticBezierCurve objQB = (GPFPQuadraticBezierCurve)GPFPSegmentObj;
									if(true == objQB.IsStroked)
									{
										for(int ctr1 = 0; ctr1 < objQB.points.Count; ctr1++)
										{
											cur_X = objQB.points[ctr1].X;
											cur_Y = objQB.points[ctr1].Y;
											StartPoint = objQB.points[ctr1];
											if(MinX > cur_X)
												MinX = cur_X;
											if(MaxX < cur_X)
												MaxX = cur_X;
											if(MinY > cur_Y)
												MinY = cur_Y;
											if(MaxY < cur_Y)
												MaxY = cur_Y;
										}
									}
								}
								else if(ETypeOFSegment.ArcSegment == TypeOFSegment)
								{
									// The arc is rebuilt as path markup from the current pen
									// position, so that its true bulge, not just its endpoint,
									// enters the figure box.
									StringBuilder ArcCommand = new StringBuilder();
									GeometryConverter conv = new GeometryConverter();

									GPFPArcSegment objAS = (GPFPArcSegment)GPFPSegmentObj;

									ArcCommand.Append("M");
									ArcCommand.Append(StartPoint.ToString());
									ArcCommand.Append("A");
									ArcCommand.Append(objAS.Size.ToString());
									ArcCommand.Append(' ');
									ArcCommand.Append(objAS.XRotation.ToString(CultureInfo.InvariantCulture));
									ArcCommand.Append(' ');
									if(true == objAS.IsLargeArc)
										ArcCommand.Append("1  ");
									else
										ArcCommand.Append("0  ");

									if(EfSweep.Clockwise == objAS.EfSweep)
										ArcCommand.Append("1  ");
									else
										ArcCommand.Append("0  ");

									ArcCommand.Append(objAS.Point.ToString());
									StartPoint = objAS.Point;
									Geometry arcData = (Geometry)conv.ConvertFromString(ArcCommand.ToString());
									rectLinesBounds.Union(arcData.Bounds);
								}
								else if(ETypeOFSegment.HorizontalLine == TypeOFSegment)
								{
									GPFPHorizontalLine horizontalLine = (GPFPHorizontalLine)GPFPSegmentObj;
									cur_X = horizontalLine.X;
									if(MinX > cur_X)
										MinX = cur_X;
									if(MaxX < cur_X)
										MaxX = cur_X;
									StartPoint.X = horizontalLine.X;
								}
								else if(ETypeOFSegment.VerticalLine == TypeOFSegment)
								{
									GPFPVerticalLine VerticalLineObj = (GPFPVerticalLine)GPFPSegmentObj;
									cur_Y = VerticalLineObj.Y;
									// Only Y changes for a vertical line. The comparisons read
									// VerticalLineObj.Y directly, which is the same value as
									// cur_Y.
									if(MinY > VerticalLineObj.Y)
										MinY = cur_Y;
									if(MaxY < VerticalLineObj.Y)
										MaxY = cur_Y;
									StartPoint.Y = VerticalLineObj.Y;
								}
							}
							// The arc bounds are merged in and then cleared before the next
							// figure.
							rectBounds = new Rect(new Point(MinX, MinY), new Point(MaxX, MaxY));
							rectBounds.Union(rectLinesBounds);
							rectLinesBounds = Rect.Empty;
							if(Matrix.Identity != matrixObj)
							{
								MatrixTransform resultMT = new MatrixTransform(matrixObj);
								RectangleGeometry resultRectGeometry = new RectangleGeometry(rectBounds);
								resultRectGeometry.Transform = resultMT;
								rectBounds = resultRectGeometry.Bounds;
							}
							// Each box is appended as is, with no union or quadrant step.
							rectArray.Add(rectBounds);
						}
					}
					result.ErrorCode = GPResult.S_OK;
				}
			}
			catch(Exception exception)
			{
				result.ErrorCode = GPResult.E_EXCEPTION;
				result.ErrorMessage = "GPFPXamlParser_CalculateOverlappedRectArray ---- " + exception.ToString();
			}
			return result;
		}
		/// <summary>
		/// This method is used to resolve the path.
		/// </summary>
		/// <param name="strUri">
		/// Parameter contains relavtive path .
		/// </param>
		/// <param name="strFilePath">
		/// Parameter contains page location.
		/// </param>
		/// <param name="strReplace">
		/// Out Parameter containing absolute path.
		/// </param>
		/// <returns>
		/// Returns GPResult object.
		/// </returns>
		public GPResult ResolvePath(StringBuilder strUri, string strFilePath, out StringBuilder strReplace)
		{
			// The result is built in one of three ways. A path starting with "/" is joined to the
			// root path. Otherwise it is resolved against the folder of strFilePath, or against
			// the folder of m_strPagePath when strFilePath is null or empty. For example,
			// "C:\doc\pages\p1.xaml" with "../img/a.png" becomes "C:\doc\img\a.png" once
			// GetFullPath normalizes it.
			GPResult result = new GPResult();
			strReplace = new StringBuilder();
			try
			{
				// The root is read from the static m_strRootPath, which is shared by every parser
				// instance. Root "C:\docs" with "/img/a.png" becomes "C:\docs\img\a.png", because
				// GetFullPath turns forward slashes into backslashes.
				if(strUri.ToString().StartsWith("/", System.StringComparison.OrdinalIgnoreCase))
					strReplace.Append(Path.GetFullPath(m_strRootPath + strUri));
				else if(true == String.IsNullOrEmpty(strFilePath))
					strReplace.Append(Path.GetFullPath(Path.GetDirectoryName(m_strPagePath) + @"\" + strUri));
				else
					strReplace.Append(Path.GetFullPath(Path.GetDirectoryName(strFilePath) + @"\" + strUri));

				result.ErrorCode = GPResult.S_OK;

			}
			catch(Exception exception)
			{
				// A null strUri or illegal path characters end here with E_EXCEPTION, and
				// strReplace stays empty.
				result.ErrorCode = GPResult.E_EXCEPTION;
				result.ErrorMessage = "GPFPXamlParser_GetGeometryFromData ---- " + exception.ToString();
			}
			return result;
		}
		/// <summary>
		/// This struct pairs an XmlNode with a Hashtable of its entries.
		/// </summary>
		struct ResourceCollection
		{
			public XmlNode collectionNode;
			public Hashtable ResourceHashTable;
		}
		/// <summary>
		/// This is the per-instance fallback base that ResolvePath uses when no file path is
		/// passed.
		/// </summary>
		string m_strPagePath = string.Empty;
		/// <summary>
		/// Being static, this root path is shared across all instances.
		/// </summary>
		static string m_strRootPath = string.Empty;
		List<ResourceCollection> m_ltResources = new List<ResourceCollection>();
		/// <summary>
		/// Each StructRects holds a quadrant and its kept boxes. lstRect is a List reference, so
		/// adding to lstStructRects[i].lstRect changes the shared list even though the indexer
		/// returns a copy of the struct.
		/// </summary>
		struct StructRects
		{
			public Rect mainRect;
			public List<Rect> lstRect;
		}
		/// <summary>
		/// This Hashtable is static, so it is shared by all parser instances.
		/// </summary>
		static Hashtable m_ResourceDictionaries = new Hashtable();
		/// <summary>
		/// This method used to Resolve the transformation.
		/// </summary>
		/// <param name="matrixObj">
		/// parameter regarding Matrix object.
		/// </param>
		/// <param name="rectBounds">
		/// parameter regarding Rect object.
		/// </param>
		/// <returns>
		/// Returns GPResult object.
		/// </returns>
		public static GPResult ResolveTransform(Matrix matrixObj, ref Rect rectBounds)
		{
			// Only the top-left corner is mapped through the matrix, as x' = x*M11 + y*M21 +
			// OffsetX and y' = x*M12 + y*M22 + OffsetY. For scale 2 with offset (10,5), the rect
			// (3,4,6,8) becomes (16,13,12,16).
			GPResult result = new GPResult();
			try
			{
				double Lefttop_x = rectBounds.X;
				double Lefttop_y = rectBounds.Y;
				if(Matrix.Identity != matrixObj)
				{
					rectBounds.X = Lefttop_x * matrixObj.M11 + Lefttop_y * matrixObj.M21 + matrixObj.OffsetX;
					rectBounds.Y = Lefttop_x * matrixObj.M12 + Lefttop_y * matrixObj.M22 + matrixObj.OffsetY;
					// Width and height are scaled only by a positive M11 or M22. A negative or
					// zero scale leaves the size unchanged, and rotation or skew terms only move
					// the corner. An Empty rect cannot be modified, so with a non-identity matrix
					// the result is E_EXCEPTION.
					if(0 < matrixObj.M11)
						rectBounds.Width = rectBounds.Width * Math.Abs(matrixObj.M11);
					if(0 < matrixObj.M22)
						rectBounds.Height = rectBounds.Height * Math.Abs(matrixObj.M22);
				}
				result.ErrorCode = GPResult.S_OK;
			}
			catch(Exception exception)
			{
				result.ErrorCode = GPResult.E_EXCEPTION;
				result.ErrorMessage = "GPFPXamlParser_ResolveTransform :- " + exception.ToString();
			}
			return result;
		}
		/// <summary>
		/// This method used to resolve the clipping.
		/// </summary>
		/// <param name="rectClip">
		/// Parameter regarding Clip Rect.
		/// </param>
		/// <param name="rectBounds">
		/// Parameter regarding page rect.
		/// </param>
		/// <returns>
		/// Returns GPResult object.
		/// </returns>
		public static GPResult ResolveClip(Rect rectClip, ref Rect rectBounds)
		{
			// The bounds are clipped in place. For example, (0,0,100,100) clipped by
			// (50,50,100,100) gives (50,50,50,50).
			GPResult result = new GPResult();
			try
			{
				// An Empty rect is left alone. If the two rects do not overlap at all, Intersect
				// sets rectBounds to Empty.
				if(Rect.Empty != rectBounds)
				{
					rectBounds.Intersect(rectClip);
				}
				result.ErrorCode = GPResult.S_OK;
			}
			catch(Exception exception)
			{
				result.ErrorCode = GPResult.E_EXCEPTION;
                result.ErrorMessage = "GPFPXamlParser_ResolveClip ---- " + exception.ToString();
            }

            return result;
        }

        /// <summary>
        /// This is an empty hook for subclasses that own resources. The disposing flag tells
        /// whether the call came from Dispose.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
        }

        public void Dispose()
        {
            // Dispose runs the hook with true and then suppresses finalization for this object.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
	}
}
