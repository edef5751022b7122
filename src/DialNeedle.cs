/*
 * Draws a pointer for a numeric value on a circular dial and paints coloured arc bands behind it.
 * CalculatePosition turns the current or temporary value into an angle in degrees, sets the
 * end-stop flags, and reports whether the angle differs from the one last drawn. Draw renders the
 * needle at that angle and records it as lastAngle. The shaded style also caches its polygon in
 * shadedPoints, which CheckForCapture later hit-tests. DrawFill reads currentAngle and
 * currentlyEndStop, so CalculatePosition must run before Draw and DrawFill for their output to
 * match the value.
 */
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using CyveDex;
using CyveDex.Values;

namespace CyveDex.Controls
{
	public enum DialNeedleStyles
	{
		/// <summary>
		/// Drawn as a hub disc plus a 1-pixel line.
		/// </summary>
		ThinLine,
		/// <summary>
		/// Same as ThinLine but with a 3-pixel line.
		/// </summary>
		ThickLine,
		/// <summary>
		/// Drawn as a four-point kite filled with a path gradient.
		/// </summary>
		Shaded
	}

	public class DialNeedle : Needle
	{
		/// <summary>
		/// Degrees past either end of the sweep where the needle rests when the value is out of
		/// range.
		/// </summary>
		private const double END_STOP_OFFSET = 7;
		/// <summary>
		/// Angles are in degrees, with 0 putting the tip straight above the centre and angles
		/// growing toward larger x. A lastAngle of -1 means nothing has been drawn yet.
		/// </summary>
		private double currentAngle,
			lastAngle;
		/// <summary>
		/// Set by CalculatePosition when the value's fraction falls outside 0..1. The Hi flag tells
		/// the top end from the bottom end.
		/// </summary>
		private bool currentlyEndStop,
			currentlyEndStopHi;
		/// <summary>
		/// Tail, left side, tip and right side of the shaded needle from the last Draw. They stay
		/// at the origin until the first shaded draw.
		/// </summary>
		private Point[] shadedPoints;
		private DialNeedleStyles style;
		/// <summary>
		/// Fractions of the unit square given to ScaleX/ScaleY. The tip sits 0.5*length from the
		/// centre, and the hub disc has diameter width.
		/// </summary>
		private double width,
			length;

		public DialNeedle() : base()
		{
			width = 0.1;
			length = 0.8;
			style = DialNeedleStyles.Shaded;
			lastAngle = -1;
			currentAngle = 0;
			currentlyEndStop = false;
			currentlyEndStopHi = false;
			shadedPoints = new Point[4];
		}

		[
			System.ComponentModel.Category("Needle"),
			System.ComponentModel.Description("Gets or sets the Style of the Needle"),
			System.ComponentModel.DefaultValue( DialNeedleStyles.Shaded )
		]
		public DialNeedleStyles Style
		{
			get
			{
				return style;
			}
			set
			{
				if (style!=value)
				{
					style=value;
					OnPropertyChanged( "Style" );
				}
			}
		}
		[
			System.ComponentModel.Category("Needle"),
			System.ComponentModel.Description("Gets or sets the width of the Needle (hub width for line needles), as a proportion of the radius of the Dial (0..1)"),
			System.ComponentModel.DefaultValue( 0.1 )
		]
		public double Width
		{
			get
			{
				return width;
			}
			set
			{
				if (width!=value)
				{
					width=value;
					OnPropertyChanged( "Width" );
				}
			}
		}
		[
			System.ComponentModel.Category("Needle"),
			System.ComponentModel.Description("Gets or sets the Length of the Needle as a proportion of the radius of the Dial (0..1)"),
			System.ComponentModel.DefaultValue( 0.8 )
		]
		public double Length
		{
			get
			{
				return length;
			}
			set
			{
				if (length!=value)
				{
					length=value;
					OnPropertyChanged( "Length" );
				}
			}
		}
		/// <summary>
		/// Returns true when the needle should be grabbed. It does so when a temporary value is in
		/// use, when the value's fraction lies within MinFrac..MaxFrac, or, for the shaded style,
		/// when the point lies inside the polygon cached by the last Draw.
		/// </summary>
		public bool CheckForCapture(
			double MinFrac,
			double MaxFrac,
			int XPos,
			int YPos,
			Scale Scale)
		{
			double dValFrac;

			if (!enabled)
				return false;

			if (!useTempValue)
			{
				if ((currentValue != null) && (currentValue is CyveDex.Values.Double))
				{
					dValFrac=ValueToFraction(
						currentValue.ToDouble(),
						Scale);

					if ((dValFrac>=MinFrac) && (dValFrac<=MaxFrac))
						return true;
					else if (style==DialNeedleStyles.Shaded)
					{
						GraphicsPath objPath;

						objPath=new GraphicsPath();
						objPath.AddLines( shadedPoints );
						
						if (objPath.IsVisible(XPos,YPos))
						{
							objPath.Dispose();
							return true;
						}
						else
							objPath.Dispose();
					}
				}
				return false;
			}
			else
				return true;
		}
		/// <summary>
		/// Returns true when a redraw is needed. With no usable value it sets currentAngle to -1
		/// and reports a change only if something was drawn before.
		/// </summary>
		public bool CalculatePosition(
			Rectangle DrawRect,
			Scale objScale)
		{
			double dValue,
				dValFrac;

			SetUpScaling( DrawRect );

			if (useTempValue)
				dValue=tempValue;
			else if ((currentValue!=null) && (currentValue is CyveDex.Values.Double))
			{
				dValue=currentValue.ToDouble();
			}
			else
			{
				currentAngle=-1;
				return (lastAngle>=0);
			}
			dValFrac=ValueToFraction(
				dValue,
				objScale);

			// A fraction of 1 or 0 exactly is still in range. Only values beyond the scale are
			// parked at an end stop.
			if (dValFrac>1)
			{
				currentlyEndStop=true;
				currentlyEndStopHi=true;
			}
			else if (dValFrac<0)
			{
				currentlyEndStop=true;
				currentlyEndStopHi=false;
			}
			else
			{
				currentlyEndStop=false;
				currentlyEndStopHi=false;
			}

			// For example, with zero angle 225, sweep 270, clockwise, and fraction 1.2, the angle
			// is 225+270+7=502, which the wrap below turns into 142.
			if (currentlyEndStop)
			{
				if (currentlyEndStopHi)
				{
					if (!objScale.AntiClockwise)
						currentAngle=objScale.ZeroAngle+objScale.SweepAngle+END_STOP_OFFSET;
					else
						currentAngle=objScale.ZeroAngle-objScale.SweepAngle-END_STOP_OFFSET;
				}
				else
				{
					if (!objScale.AntiClockwise)
						currentAngle=objScale.ZeroAngle-END_STOP_OFFSET;
					else
						currentAngle=objScale.ZeroAngle+END_STOP_OFFSET;
				}
			}
			else
			{
				if( !objScale.AntiClockwise )
					currentAngle=objScale.ZeroAngle+(objScale.SweepAngle*dValFrac);
				else
					currentAngle=objScale.ZeroAngle-(objScale.SweepAngle*dValFrac);
			}

			// The angle is wrapped only once, and exactly 360 is kept, so only results within one
			// turn of the 0..360 range are normalised.
			if (currentAngle<0)
				currentAngle+=360;
			else if (currentAngle>360)
				currentAngle-=360;

			if (currentAngle!=lastAngle)
				return true;
			else
				return false;
		}
		/// <summary>
		/// Updates lastAngle even when nothing is drawn, so the next CalculatePosition compares
		/// against this call.
		/// </summary>
		public void Draw(
			Graphics g,
			Rectangle DrawRect)
		{
			Pen pPen;
			Brush pBrush;
			Point pCentre=Point.Empty,
				pEnd=Point.Empty,
				pCircleCentre=Point.Empty;
			double dAngle,
				dWidth;

			SetUpScaling( DrawRect );

			if ((visible)&&(currentValue!=null)&&(currentValue is CyveDex.Values.Double)&&(!double.IsNaN(currentValue.ToDouble())))
			{
				dAngle=currentAngle * 2*Math.PI / 360;

				if (style!=DialNeedleStyles.Shaded)
				{
					if( width > 0 )
					{
						pBrush=new SolidBrush( color );

						// Centres the hub disc on the dial centre.
						pCircleCentre.X= ScaleX( 0.5-(0.5*width) );
						pCircleCentre.Y= ScaleY( 0.5-(0.5*width) );

						g.FillEllipse( pBrush, pCircleCentre.X, pCircleCentre.Y, (int)(xScale*width), (int)(yScale*width) );

						pBrush.Dispose();
					}

					pEnd.X= ScaleX( 0.5+(Math.Sin( dAngle ) * 0.5 * length ));
					pEnd.Y= ScaleY( 0.5-(Math.Cos( dAngle ) * 0.5 * length ));

					// The line starts at the hub's rim rather than the centre.
					pCentre.X=ScaleX( 0.5 + (Math.Sin( dAngle ) * 0.5 * width ));
					pCentre.Y=ScaleY( 0.5 - (Math.Cos( dAngle ) * 0.5 * width ));

					pPen=new Pen( color, (style==DialNeedleStyles.ThinLine)?1:3 );
		
					g.DrawLine( pPen, pCentre, pEnd );

					pPen.Dispose();
			
				}
				else	// ShadedNeedle
				{
					// The half-width is the distance from the centre to the tail and side points,
					// so the kite reaches back as far as it reaches sideways.
					dWidth=width * 0.5;

					shadedPoints[0].X= ScaleX( 0.5 + (Math.Sin( dAngle+(Math.PI) ) * dWidth)); 
					shadedPoints[0].Y= ScaleY( 0.5 - (Math.Cos( dAngle+(Math.PI) ) * dWidth));

					shadedPoints[1].X= ScaleX( 0.5 + (Math.Sin( dAngle-(Math.PI/2.0) ) * dWidth)); 
					shadedPoints[1].Y= ScaleY( 0.5 - (Math.Cos( dAngle-(Math.PI/2.0) ) * dWidth));
					shadedPoints[2].X= ScaleX( 0.5 + (Math.Sin( dAngle ) * 0.5 * length )); 
					shadedPoints[2].Y= ScaleY( 0.5 - (Math.Cos( dAngle ) * 0.5 * length ));
					shadedPoints[3].X= ScaleX( 0.5 + (Math.Sin( dAngle+(Math.PI/2.0) ) * dWidth)); 
					shadedPoints[3].Y= ScaleY( 0.5 - (Math.Cos( dAngle+(Math.PI/2.0) ) * dWidth));
						
					// If the tail and tip round to the same pixel, the polygon collapses, and
					// building a PathGradientBrush from it throws.
					if( !shadedPoints[0].Equals( shadedPoints[2] ) )	// (Generates exception otherwise)
					{
						Color col1,
							col2;
						GraphicsPath objPath;
						PathGradientBrush objBrush;

						objPath=new GraphicsPath();
						CalculateSoftShading(
							out col1,
							out col2 );

						objPath.AddLines( shadedPoints );

						objBrush=new PathGradientBrush( objPath );

						// The colours match shadedPoints in order: the tail gets col1, the tip
						// gets col2, and the two sides get the needle colour.
						objBrush.SurroundColors=new Color[4] {
							col1,
							color,
							col2,
							color
						};
						g.FillPolygon( objBrush, shadedPoints );

						objPath.Dispose();
						objBrush.Dispose();
					}
				}
			}
			lastAngle=currentAngle;
		}
		/// <summary>
		/// Fills a ring between radii min(fillStart, fillFinish) and fillFinish with pie bands. In
		/// Threshold style the bands run from the scale's end back through each enabled threshold
		/// to zero. Other styles run a single band from zero to the needle.
		/// </summary>
		public void DrawFill( 
			Graphics g,
			Rectangle DrawRect,
			Scale ScaleObj,
			bool MultipleNeedles,
			Brush BackBrush)
		{
			SolidBrush objBrush;
			Rectangle objFillRect=Rectangle.Empty;
			double dStart,
				dFinish,
				dZeroAngle,
				dSweep,
				dPieSweep,
				dAngleMark,
				dAngleBar,
				dTempMark,
				dTempBar;
			ThresholdCollection objColl;
			int nThresholdCount,
				i;
			Threshold objThold=null;

			SetUpScaling( DrawRect );

			if ((fillEnabled) && (currentValue is CyveDex.Values.Double))
			{
				Region objExistingClip;
				Rectangle objMask;
				
				// An end-stopped needle gets no fill unless the style is Threshold, which does not
				// depend on the needle's angle.
				if( !( (fillStyle!=FillStyles.Threshold) && currentlyEndStop ) )
				{
					objExistingClip=null;
					objMask=new Rectangle(
						ScaleX(0.5-(0.5*Math.Min( fillStart, fillFinish ))),
						ScaleY(0.5-(0.5*Math.Min( fillStart, fillFinish ))),
					  	(int)(xScale * Math.Min( fillStart, fillFinish )),
					  	(int)(yScale * Math.Min( fillStart, fillFinish )));

					// With several needles, the inner disc is cut from the clip instead of painted
					// over, so other needles' drawing there survives. The old clip is restored at
					// the end.
					if( MultipleNeedles )
					{
						GraphicsPath objPath;
						Region objReg;

						objPath=new GraphicsPath();
						objPath.AddEllipse( objMask );
					
						objReg=new Region( objPath );

						objExistingClip=g.Clip;
						g.ExcludeClip( objReg );

						objReg.Dispose();
						objPath.Dispose();
					}
					objBrush=new SolidBrush( fillColor );

					// In case fillStart has wound up greater than fillEnd...
					if (fillStart>fillFinish)
					{
						double dTemp;

						dTemp=fillStart;
						fillStart=fillFinish;
						fillFinish=dTemp;
					}
					objFillRect.X= ScaleX(0.5-(0.5*fillFinish));
					objFillRect.Y= ScaleY(0.5-(0.5*fillFinish));
					objFillRect.Width=(int)(xScale * fillFinish);
					objFillRect.Height=(int)(yScale * fillFinish);

					// Capping the sweep below 360 keeps the end angle distinct from the zero angle
					// after wrapping.
					if (ScaleObj.SweepAngle>359.5)
						dSweep=359.5;
					else
						dSweep=ScaleObj.SweepAngle;

					dZeroAngle=ScaleObj.ZeroAngle;
					objColl=ScaleObj.Thresholds;
					nThresholdCount=objColl.Count;

					if( !ScaleObj.AntiClockwise )
					{
						if( fillStyle!=FillStyles.Threshold )
							dAngleBar=currentAngle;
						else
						{
							dAngleBar=(dZeroAngle + dSweep);

							if (dAngleBar<0)
								dAngleBar+=360;
							if (dAngleBar>=360)
								dAngleBar-=360;
						}
						// The loop walks thresholds from last to first and finishes at i=0, which
						// stands for the zero angle. Each pie runs from its mark to dAngleBar, and
						// dAngleBar then moves to the mark. For example, with zero 225, sweep 270
						// and a threshold at 0.8, the first pie spans 81..135 and the second spans
						// 225..81.
						for( i=nThresholdCount ; i>=0 ; i-- )
						{
							if( i>0 )
							{
								objThold=objColl[i-1];

								if ((fillStyle==FillStyles.Bar)||(!objThold.Enabled))
									continue;

								dFinish=ScaleObj.ValueToFraction( objThold.Value );

								if ((dFinish>1) || (dFinish<0))
									continue;

								dAngleMark=dZeroAngle + (dSweep * dFinish);
							}
							else
								dAngleMark=dZeroAngle;
							if (dAngleMark<0)
								dAngleMark+=360;
							if (dAngleMark>=360)
								dAngleMark-=360;

							// Both offsets are measured from the zero angle in the drawing
							// direction. A mark lying past the bar is skipped.
							dTempMark=dAngleMark-dZeroAngle;
							dTempBar=dAngleBar-dZeroAngle;

							if (dTempMark<0)
								dTempMark+=360;
							if (dTempBar<0)
								dTempBar+=360;
							if (dTempMark>dTempBar)
								continue;

							dPieSweep=(360 - dAngleMark) + dAngleBar;

							if( dPieSweep < 0 )
								dPieSweep+=360;

							if (dPieSweep>=360)
								dPieSweep-=360;

							// Bands under one degree are skipped. This covers a value at zero,
							// where the sweep of 360 wraps to 0.
							if (dPieSweep<1)
								continue;

							dStart=dAngleMark;

							ScaleAngles(
								false,
								ref dStart,
								ref dPieSweep );

							objBrush.Color=(i > 0)?objThold.MarkColor:fillColor;

							g.FillPie( objBrush, objFillRect, (float)dStart, (float)dPieSweep );

							dAngleBar=dAngleMark;
						}
					}
					else	// Anti-Clockwise...
					{
						if( fillStyle!=FillStyles.Threshold )
							dAngleBar=currentAngle;
						else
						{
							dAngleBar=(dZeroAngle - dSweep);

							if (dAngleBar<0)
								dAngleBar+=360;
							if (dAngleBar>=360)
								dAngleBar-=360;
						}
						for( i=nThresholdCount ; i>=0 ; i-- )
						{
							if( i>0 )
							{
								objThold=objColl[i-1];

								if ((fillStyle==FillStyles.Bar)||(!objThold.Enabled))
									continue;

								dFinish=ScaleObj.ValueToFraction( objThold.Value );

								if ((dFinish>1) || (dFinish<0))
									continue;

								dAngleMark=dZeroAngle - (dSweep * dFinish);
							}
							else
								dAngleMark=dZeroAngle;

							if (dAngleMark<0)
								dAngleMark+=360;
							if (dAngleMark>=360)
								dAngleMark-=360;

							// In the anticlockwise case the offsets are measured the other way,
							// and each pie starts at the bar and sweeps forward to the mark.
							dTempMark=dZeroAngle - dAngleMark;
							dTempBar=dZeroAngle - dAngleBar;

							if (dTempMark<0)
								dTempMark+=360;
							if (dTempBar<0)
								dTempBar+=360;
							if (dTempMark>dTempBar)
								continue;

							dPieSweep=(360 - dAngleBar) + dAngleMark;

							if( dPieSweep < 0 )
								dPieSweep+=360;

							if (dPieSweep>=360)
								dPieSweep-=360;

							if (dPieSweep<1)
								continue;

							dStart=dAngleBar;

							ScaleAngles(
								false,
								ref dStart,
								ref dPieSweep );

							objBrush.Color=(i>0)?objThold.MarkColor:fillColor;

							g.FillPie( objBrush, objFillRect, (float)dStart, (float)dPieSweep );

							dAngleBar=dAngleMark;
						}
					}
					// With a single needle, painting the inner disc in the background colour turns
					// the pies into a ring.
					if (!MultipleNeedles)
						g.FillEllipse( BackBrush, objMask );
					else if (objExistingClip!=null)
					{
						g.Clip=objExistingClip;
						objExistingClip.Dispose();
					}

					objBrush.Dispose();
				}
			}
		}
	}
}
