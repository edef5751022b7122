namespace CyveDex.Controls
{
	using System;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.Windows.Forms;
	using CyveDex;
	using CyveDex.Channels;

	///<summary>Base class for the Dial and MultiNeedleDial classes</summary> 
	public class DialBase : Control
	{
		/// <summary>
		/// Client-sized image of background, scale and text, rebuilt by the subclasses' Repaint and
		/// released here.
		/// </summary>
		protected System.Drawing.Bitmap bmpBackground;
		/// <summary>
		/// Created once in the constructor and shared, so subclasses attach and detach their child
		/// objects with the same delegates.
		/// </summary>
		protected PropertyChangedEventHandler propertyHdlr;
		protected ObjectSearchEventHandler searchHdlr;

		protected Scale scale;

		protected double textPosition;
		protected string topText;
		protected string bottomText;
		protected bool useSourceFormat;

		// Designer generated Variables and Constructors
		private System.ComponentModel.Container components = null;

		public DialBase()
		{
			this.components = null;
			InitializeComponent();

			// Initialise Data members
			this.scale = new Scale();
			this.textPosition = 0.3;
			this.topText = "";
			this.bottomText = "";
			// User input starts off, matching DefaultValue(false) on Enabled.
			this.Enabled = false;
			this.useSourceFormat = true;

			this.propertyHdlr = new PropertyChangedEventHandler(this.OnChildPropertyChanged);
			this.searchHdlr = new ObjectSearchEventHandler(this.OnObjectSearch);

			scale.PropertyChanged += this.propertyHdlr;
			scale.ObjectSearch += this.searchHdlr;
		}

		///<summary>Releases all resources used by the Dial (overrides)</summary> 
		protected override void Dispose( bool disposing )
		{
			// The bitmap is released only on an explicit Dispose, not from a finalizer.
			if( disposing )
			{
				if(bmpBackground != null)
				{
					this.bmpBackground.Dispose();
				}
				
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary> Required method for Designer support - do not modify the contents of this method with the code editor </summary>
		private void InitializeComponent()
		{
			this.Name = "DialBase";
		}

		// PROPERTIES

		///<summary>The Scale Object</summary>
		[Category("Dial"),
		Description("Gets the Scale object"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public Scale Scale
		{
			get
			{
				return this.scale;
			}
		}
		/// <summary>
		/// Scale has no setter, so Content serialization writes its properties. Returning true
		/// writes them even when unchanged.
		/// </summary>
		private bool ShouldSerializeScale()
		{
			return true;	// Always serialize!
		}
		public void ResetScale()
		{
			// A replacement scale must be hooked again, or its changes would no longer reach the
			// control.
			this.scale = new Scale();
			scale.PropertyChanged += this.propertyHdlr;
			scale.ObjectSearch += this.searchHdlr;
		}

		///<summary>Text above the centre</summary>
		[Category("Dial"),
		Description("Gets or sets the Text shown above the centre of the Dial"),
		DefaultValue("")]
		public string TopText
		{
			get
			{
				return this.topText;
			}
			set
			{
				if(this.topText != value)
				{
					this.topText = value;
					AddToQueue(true);
					OnPropertyChanged("TopText");
				}
			}
		}

		///<summary>Text below the centre</summary>
		[Category("Dial"),
		Description("Gets or sets the Text shown below the centre of the Dial"),
		DefaultValue("")]
		public string BottomText
		{
			get
			{
				return this.bottomText;
			}
			set
			{
				if(this.bottomText != value)
				{
					this.bottomText = value;
					AddToQueue(true);
					OnPropertyChanged("BottomText");
				}
			}
		}

		///<summary>The text position as a proportion of the dial radius</summary>
		[Category("Dial"),
		Description("Gets or sets the position of text from the Dial's centre as a proportion of the Dial's radius (0..1)"),
		DefaultValue(0.3)]
		public double TextPosition
		{
			get
			{
				return this.textPosition;
			}
			set
			{
				if(this.textPosition != value)
				{
					this.textPosition = value;
					AddToQueue(true);
					OnPropertyChanged("TextPosition");
				}
			}
		}

		///<summary>Determines whether user input is enabled</summary>
		[Category("Dial"),
		Description("Gets or sets whether user input (mouse dragging) is enabled"),
		DefaultValue(false)]
		public new bool Enabled
		{
			get
			{
				// Redeclared only to carry the designer attributes; it reads and writes
				// Control.Enabled unchanged.
				return base.Enabled;
			}
			set
			{
				base.Enabled = value;
			}
		}

		/// <summary>Determines whether the Dial gets its text from source format</summary>
		[Category("Dial"),
		Description("Gets or sets whether the Dial gets its ToolTip, TopText, BottomText, Minimum and Maximum from the Source of it's primary Needle"), 
		DefaultValue(true)]
		public virtual bool UseSourceFormat
		{
			get
			{
				return this.useSourceFormat;
			}
			set
			{
				if(this.useSourceFormat != value)
				{
					this.useSourceFormat = value;
					AddToQueue(false);
					OnPropertyChanged("UseSourceFormat");
				}
			}
		}


		// OVERRIDABLE METHODS

		///<summary>Draws the text over the dial</summary>
		///<param name="g">The Graphics context on which drawing will take place</param> 
		protected void DrawText(Graphics g)
		{
			if(this.topText.Length > 0 || this.bottomText.Length > 0)
			{
				System.Drawing.Rectangle rect = this.DisplayRectangle;
				SizeF size = new SizeF();
				StringFormat format = new StringFormat();
				Brush brush = new SolidBrush(this.ForeColor);

				// Format for text is centered horizontally and vertically
				format.Alignment = StringAlignment.Center;
				format.LineAlignment = StringAlignment.Center;

				size = g.MeasureString(topText, Font);
				// ScaleY(0.5) is also the centre used for mouse input. With textPosition 0.3 the
				// top text is centred at 0.35 and the bottom text at 0.65. Each is shifted up by
				// half its measured height so the line is centred on that point.
				rect.Y = ScaleY(0.5 - 0.5 * textPosition) - (int)(size.Height / 2.0);
				rect.Height = (int)size.Height;
				g.DrawString(topText, Font, brush, rect, format);

				size = g.MeasureString(bottomText, Font);
				rect.Y = ScaleY(0.5 + 0.5 * textPosition) - (int)(size.Height / 2.0);
				rect.Height = (int)size.Height;
				g.DrawString(bottomText, Font, brush, rect, format);

				format.Dispose();
				brush.Dispose();
			}
		}


		///<summary>Returns a double containing a fraction of the scale range from the supplied control co-ords</summary>
		protected double PositionToFraction(long XPos, long YPos)
		{
			double MinFrac;
			double MaxFrac;
			return this.PositionToFractionRange(XPos, YPos, false, out MinFrac, out MaxFrac);
		}

		///<summary>Returns a double containing a fraction of the scale range from the supplied control co-ords and a range of fractions representing the uncertainty in where the user clicked</summary>
		protected double PositionToFractionRange(long XPos, long YPos, bool Range, out double MinFrac, out double MaxFrac)
		{
			double Frac;
			double Fudge = 5; // Fudge factor in degrees to help user click on a point
			double FudgeMinValue = 0.0;
			double FudgeMaxValue = 1.0;
			double tempWorking;
			double Angle;

			// Calculate Angle using X and Y positions
			double XMinusCentreX = XPos - ScaleX(0.5);
			double YMinusCentreY = YPos - ScaleY(0.5);

			// Atan2 gives -180..180. After the +90 shift the range is -90..270, so one add of 360
			// brings it into 0..360.
			Angle = Math.Atan2(YMinusCentreY, XMinusCentreX) * 180 / Math.PI;	// Angle is Zero to the right +90 = down, -90 is up

			// Rotate angle by 90 degrees - Zero point is at top
			Angle = Angle + 90;	// Zero is at top + 90 = right, +180 = bottom, +270 is left

			// Bring the angle into the range 0..360
			if(Angle < 0) Angle += 360;

			// Unscale for coord system
			Angle = UnscaleAngle(Angle);

			// Now convert to relative angle to between zero and min and max
			if(scale.AntiClockwise == false)
			{
				// Works in degrees too!
				tempWorking = 360.0 + Angle - scale.ZeroAngle;
			}
			else
			{
				tempWorking = scale.ZeroAngle - Angle;
			}

			// Bring the angle into the range 0..360
			if(tempWorking >= 360) tempWorking -= 360;
			// One correction each way is enough while ZeroAngle and the unscaled angle both lie in
			// 0..360.
			if(tempWorking < 0) tempWorking += 360;

			// Fudge around any dead space, clockwise 'even' anticlockwise 'odd'
			if(tempWorking > scale.SweepAngle)
			{
				// Dead space beyond the sweep is split at its midpoint. With sweep 270 the dead
				// space is 270..360 and the midpoint 315, so 300 snaps to 1 and 330 snaps to 0.
				Frac = (tempWorking > scale.SweepAngle + (360.0 - scale.SweepAngle) / 2.0)
									? 0			// Closer to zero point
									: 1;		// closer to end point
				if(Range == true)
				{
					// An inverted window (min 2, max -1) lying outside 0..1, so a click in dead
					// space gives no usable uncertainty range.
					FudgeMinValue = 2.0;
					FudgeMaxValue = -1.0;
				}
			}
			else
			{
				// Inside the sweep Frac runs 0..1. The window widens the click by 5 degrees each
				// side, clamped to 0..1: sweep 270 at 100 degrees gives 95/270 ≈ 0.352 to 105/270
				// ≈ 0.389.
				Frac = tempWorking / scale.SweepAngle;
				if(Range == true)
				{
					FudgeMinValue = (tempWorking - Fudge) / scale.SweepAngle;
					FudgeMaxValue = (tempWorking + Fudge) / scale.SweepAngle;
					if(FudgeMinValue < 0.0) FudgeMinValue = 0.0;
					if(FudgeMaxValue > 1.0) FudgeMaxValue = 1.0;
				}
			}

			MinFrac = FudgeMinValue;
			MaxFrac = FudgeMaxValue;
			return Frac;
		}

		/// <summary>Sets the current Dial ToltipText, and texts from the supplied Needle object if UseSourceFormat is true</summary>
		protected void SetFormat(DialNeedle Needle)
		{
			// Texts go through the properties, so each change queues a redraw and is announced.
			// Null description, tooltip or units become empty strings. A non-info channel leaves
			// everything unchanged, and Minimum and Maximum are copied only from numeric channels.
			if(this.useSourceFormat == true)
			{
				IInfoChannel Info = Needle.SourceChannel as IInfoChannel;
				if(Info != null)
				{
					this.TopText = (Info.Description != null) ? Info.Description : "";
					this.ToolTipText = (Info.ToolTip != null) ? Info.ToolTip : "";
					INumericChannel NumInfo = Info as INumericChannel;
					if(NumInfo != null)
					{
						this.BottomText = (NumInfo.Units != null) ? NumInfo.Units : "";
						this.scale.Minimum = NumInfo.Minimum;
						this.scale.Maximum = NumInfo.Maximum;
					}
				}
			}
		}

		public override void Connect()
		{
			if(scale != null)
			{
				scale.Connect();
			}
		}

		public override void Disconnect()
		{
			if(scale != null)
			{
				scale.Disconnect();
			}
		}
	}
}
