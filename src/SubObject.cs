namespace CyveDex.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using CyveDex;

	///<summary>Base class of the parts of a dial: the Scale, the Needles and the Thresholds</summary>
	[TypeConverter(typeof(ObjectTypeConverter))]
	public abstract class SubObject
	{
		protected double xScale;
		protected double yScale;
		private Rectangle drawRect;

		///<summary>Raised when a property of the object changes</summary>
		public event PropertyChangedEventHandler PropertyChanged;

		///<summary>Raised when the object looks for another object by name</summary>
		public event ObjectSearchEventHandler ObjectSearch;

		// METHODS

		///<summary>Returns true while no designer property differs from its default value</summary>
		public bool IsDefaultState()
		{
			foreach(PropertyDescriptor property in TypeDescriptor.GetProperties(this))
			{
				if(property.SerializationVisibility != DesignerSerializationVisibility.Hidden && property.ShouldSerializeValue(this))
				{
					return false;
				}
			}
			return true;
		}

		///<summary>Connects the object to its sources</summary>
		public virtual void Connect()
		{
		}

		///<summary>Disconnects the object from its sources</summary>
		public virtual void Disconnect()
		{
		}

		///<summary>Raises PropertyChanged</summary>
		protected void OnPropertyChanged(string PropertyName)
		{
			if(PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
			}
		}

		///<summary>Raises ObjectSearch</summary>
		protected void OnObjectSearch(ObjectSearchEventArgs e)
		{
			if(ObjectSearch != null)
			{
				ObjectSearch(this, e);
			}
		}

		///<summary>Keeps the rectangle that the fractions given to ScaleX and ScaleY refer to</summary>
		protected void SetUpScaling(Rectangle DrawRect)
		{
			this.drawRect = DrawRect;
			this.xScale = DrawRect.Width;
			this.yScale = DrawRect.Height;
		}

		///<summary>Returns the X co-ordinate of a fraction of the drawing rectangle's width</summary>
		protected int ScaleX(double Fraction)
		{
			return this.drawRect.X + (int)(Fraction * this.xScale);
		}

		///<summary>Returns the Y co-ordinate of a fraction of the drawing rectangle's height</summary>
		protected int ScaleY(double Fraction)
		{
			return this.drawRect.Y + (int)(Fraction * this.yScale);
		}

		///<summary>Converts a dial angle and sweep (degrees clockwise from 12 o'clock, anticlockwise from Start when AntiClockwise)
		/// to the start and clockwise sweep that Graphics.FillPie and DrawArc take on the drawing rectangle</summary>
		protected void ScaleAngles(bool AntiClockwise, ref double Start, ref double Sweep)
		{
			double finish = AntiClockwise ? Start - Sweep : Start + Sweep;
			double from = ScreenAngle(AntiClockwise ? finish : Start);
			double span = ScreenAngle(AntiClockwise ? Start : finish) - from;

			if(span < 0) span += 360;
			if(Sweep >= 360) span = 360;

			// Graphics measures from 3 o'clock
			Start = from - 90;
			Sweep = span;
		}

		///<summary>Returns the on-screen angle about the centre of the point at the dial angle, on the ellipse of the drawing rectangle</summary>
		private double ScreenAngle(double Angle)
		{
			double radians = Angle * Math.PI / 180;
			double screen = Math.Atan2(this.xScale * Math.Sin(radians), this.yScale * Math.Cos(radians)) * 180 / Math.PI;
			return (screen < 0) ? screen + 360 : screen;
		}
	}
}
