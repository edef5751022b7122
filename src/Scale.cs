namespace CyveDex.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using CyveDex;

	///<summary>How the labels of a scale are drawn</summary>
	public enum ScaleOrientations
	{
		Clockwise
	}

	///<summary>The scale of a dial: its range, angles, direction and thresholds</summary>
	public class Scale : SubObject
	{
		private const int MAJOR_STEPS = 10;	// labelled ticks from Minimum to Maximum
		private const int MINOR_STEPS = 5;	// ticks in each labelled step

		private double minimum;
		private double maximum;
		private double zeroAngle;
		private double sweepAngle;
		private bool antiClockwise;
		private ThresholdCollection thresholds;

		public Scale()
		{
			this.minimum = 0.0;
			this.maximum = 100.0;
			this.zeroAngle = 225.0;
			this.sweepAngle = 270.0;
			this.antiClockwise = false;
			this.thresholds = new ThresholdCollection();
			this.thresholds.PropertyChanged += new PropertyChangedEventHandler(this.OnThresholdsChanged);
			this.thresholds.ObjectSearch += new ObjectSearchEventHandler(this.OnThresholdSearch);
		}

		// PROPERTIES

		///<summary>The value at the start of the scale</summary>
		[Category("Scale"),
		Description("Gets or sets the value at the start of the scale"),
		DefaultValue(0.0)]
		public double Minimum
		{
			get
			{
				return this.minimum;
			}
			set
			{
				if(this.minimum != value)
				{
					this.minimum = value;
					OnPropertyChanged("Minimum");
				}
			}
		}

		///<summary>The value at the end of the scale</summary>
		[Category("Scale"),
		Description("Gets or sets the value at the end of the scale"),
		DefaultValue(100.0)]
		public double Maximum
		{
			get
			{
				return this.maximum;
			}
			set
			{
				if(this.maximum != value)
				{
					this.maximum = value;
					OnPropertyChanged("Maximum");
				}
			}
		}

		///<summary>The angle of the start of the scale</summary>
		[Category("Scale"),
		Description("Gets or sets the angle of the start of the scale, in degrees clockwise from 12 o'clock"),
		DefaultValue(225.0)]
		public double ZeroAngle
		{
			get
			{
				return this.zeroAngle;
			}
			set
			{
				if(this.zeroAngle != value)
				{
					this.zeroAngle = value;
					OnPropertyChanged("ZeroAngle");
				}
			}
		}

		///<summary>The angle the scale sweeps through</summary>
		[Category("Scale"),
		Description("Gets or sets the angle in degrees that the scale sweeps through from the start to the end"),
		DefaultValue(270.0)]
		public double SweepAngle
		{
			get
			{
				return this.sweepAngle;
			}
			set
			{
				if(this.sweepAngle != value)
				{
					this.sweepAngle = value;
					OnPropertyChanged("SweepAngle");
				}
			}
		}

		///<summary>Determines whether values grow anticlockwise from the start</summary>
		[Category("Scale"),
		Description("Gets or sets whether values grow anticlockwise from the start of the scale"),
		DefaultValue(false)]
		public bool AntiClockwise
		{
			get
			{
				return this.antiClockwise;
			}
			set
			{
				if(this.antiClockwise != value)
				{
					this.antiClockwise = value;
					OnPropertyChanged("AntiClockwise");
				}
			}
		}

		///<summary>The thresholds of the scale</summary>
		[Category("Scale"),
		Description("Gets the collection of Threshold objects marked on the scale"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public ThresholdCollection Thresholds
		{
			get
			{
				return this.thresholds;
			}
		}
		private bool ShouldSerializeThresholds()
		{
			return this.thresholds.Count > 0;
		}

		// METHODS

		///<summary>Returns the fraction of the scale at which the value lies: 0 at Minimum, 1 at Maximum</summary>
		public double ValueToFraction(double Value)
		{
			return (Value - this.minimum) / (this.maximum - this.minimum);
		}

		///<summary>Draws the ticks, labels and threshold marks of the scale</summary>
		///<param name="g">The Graphics context on which drawing will take place</param>
		///<param name="DrawRect">The rectangle of the dial</param>
		///<param name="Orientation">How the labels are drawn</param>
		///<param name="Font">The font of the labels</param>
		///<param name="Radius">The radius of the scale as a fraction of the dial's radius</param>
		public void Draw(Graphics g, Rectangle DrawRect, ScaleOrientations Orientation, Font Font, double Radius)
		{
			SetUpScaling(DrawRect);

			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;
			Pen pen = new Pen(SystemColors.ControlText);
			Brush brush = new SolidBrush(SystemColors.ControlText);

			for(int i = 0; i <= MAJOR_STEPS * MINOR_STEPS; i++)
			{
				double frac = (double) i / (MAJOR_STEPS * MINOR_STEPS);
				bool major = (i % MINOR_STEPS == 0);
				DrawTick(g, pen, frac, Radius * (major ? 0.9 : 0.95), Radius);

				if(major)
				{
					string label = (this.minimum + frac * (this.maximum - this.minimum)).ToString("G4");
					SizeF size = g.MeasureString(label, Font);
					PointF centre = PointAt(frac, Radius * 0.75);
					g.DrawString(label, Font, brush, new RectangleF(centre.X - size.Width / 2, centre.Y - size.Height / 2, size.Width, size.Height), format);
				}
			}

			foreach(Threshold threshold in this.thresholds)
			{
				double frac = ValueToFraction(threshold.Value);
				if(threshold.Enabled && frac >= 0 && frac <= 1)
				{
					using(Pen markPen = new Pen(threshold.MarkColor, 3))
					{
						DrawTick(g, markPen, frac, Radius * 0.85, Radius);
					}
				}
			}

			pen.Dispose();
			brush.Dispose();
			format.Dispose();
		}

		///<summary>Returns the angle of a fraction of the scale, as DialNeedle.CalculatePosition places a needle</summary>
		private double FractionToAngle(double Fraction)
		{
			return this.antiClockwise ? this.zeroAngle - this.sweepAngle * Fraction : this.zeroAngle + this.sweepAngle * Fraction;
		}

		///<summary>Returns the point at a fraction of the scale and a radius (a fraction of the dial's radius)</summary>
		private PointF PointAt(double Fraction, double Radius)
		{
			double angle = FractionToAngle(Fraction) * Math.PI / 180;
			return new PointF(ScaleX(0.5 + Math.Sin(angle) * 0.5 * Radius), ScaleY(0.5 - Math.Cos(angle) * 0.5 * Radius));
		}

		///<summary>Draws a radial line at a fraction of the scale between two radii (fractions of the dial's radius)</summary>
		private void DrawTick(Graphics g, Pen Pen, double Fraction, double Inner, double Outer)
		{
			g.DrawLine(Pen, PointAt(Fraction, Inner), PointAt(Fraction, Outer));
		}

		///<summary>Connects the thresholds</summary>
		public override void Connect()
		{
			this.thresholds.Connect();
		}

		///<summary>Disconnects the thresholds</summary>
		public override void Disconnect()
		{
			this.thresholds.Disconnect();
		}

		private void OnThresholdsChanged(object sender, PropertyChangedEventArgs e)
		{
			OnPropertyChanged("Thresholds");
		}

		private void OnThresholdSearch(object sender, ObjectSearchEventArgs e)
		{
			OnObjectSearch(e);
		}
	}
}
