namespace CyveDex.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using CyveDex;

	///<summary>Base class of the CyveDex controls: queued painting, scaling, tooltip, property change and object search</summary>
	public class Control : System.Windows.Forms.Control
	{
		protected bool resized;
		protected Brush backBrush;

		private bool paintQueued;
		private bool fullRedrawQueued;
		private Rectangle displayRect;
		private string toolTipText;
		private ToolTip toolTip;

		///<summary>Raised when a property of the control changes</summary>
		public event PropertyChangedEventHandler PropertyChanged;

		///<summary>Raised when the control or one of its parts looks for an object by name</summary>
		public event ObjectSearchEventHandler ObjectSearch;

		public Control()
		{
			this.resized = true;
			this.backBrush = new SolidBrush(this.BackColor);
			this.paintQueued = false;
			this.fullRedrawQueued = false;
			this.toolTipText = "";
			this.toolTip = new ToolTip();
			CalculateDisplayRectangle();
		}

		///<summary>Releases all resources used by the Control</summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				this.backBrush.Dispose();
				this.toolTip.Dispose();
			}
			base.Dispose(disposing);
		}

		// PROPERTIES

		///<summary>The area the control is drawn in: the client area less Padding</summary>
		public override Rectangle DisplayRectangle
		{
			get
			{
				return this.displayRect;
			}
		}

		///<summary>The tooltip of the control</summary>
		[Category("Behavior"),
		Description("Gets or sets the text shown as the tooltip of the control"),
		DefaultValue("")]
		public string ToolTipText
		{
			get
			{
				return this.toolTipText;
			}
			set
			{
				if(this.toolTipText != value)
				{
					this.toolTipText = value;
					this.toolTip.SetToolTip(this, value);
					OnPropertyChanged("ToolTipText");
				}
			}
		}

		// METHODS

		///<summary>Asks for a repaint through the control's own painting</summary>
		///<param name="FullRedraw">A flag indicating that the background must be repainted too</param>
		protected void AddToQueue(bool FullRedraw)
		{
			this.paintQueued = true;
			if(FullRedraw == true)
			{
				this.fullRedrawQueued = true;
			}
			Invalidate();
		}

		///<summary>Repaints the Control: the base fills the client area with the background</summary>
		///<param name="FullRedraw">A flag indicating that the complete control should be repainted</param>
		///<param name="g">The Graphics context on which drawing will take place</param>
		protected virtual void Repaint(bool FullRedraw, Graphics g)
		{
			g.FillRectangle(this.backBrush, this.ClientRectangle);
		}

		///<summary>Calculates the DisplayRectangle from the client area and Padding</summary>
		protected void CalculateDisplayRectangle()
		{
			Rectangle client = this.ClientRectangle;
			this.displayRect = new Rectangle(client.X + this.Padding.Left, client.Y + this.Padding.Top,
				Math.Max(0, client.Width - this.Padding.Horizontal), Math.Max(0, client.Height - this.Padding.Vertical));
		}

		///<summary>Returns the client X co-ordinate of a fraction of the DisplayRectangle's width</summary>
		protected int ScaleX(double Fraction)
		{
			return this.displayRect.X + (int)(Fraction * this.displayRect.Width);
		}

		///<summary>Returns the client Y co-ordinate of a fraction of the DisplayRectangle's height</summary>
		protected int ScaleY(double Fraction)
		{
			return this.displayRect.Y + (int)(Fraction * this.displayRect.Height);
		}

		///<summary>Returns the dial angle of a point seen at the on-screen Angle about the centre, both in degrees clockwise from 12 o'clock</summary>
		protected double UnscaleAngle(double Angle)
		{
			double radians = Angle * Math.PI / 180;
			double dialAngle = Math.Atan2(this.displayRect.Height * Math.Sin(radians), this.displayRect.Width * Math.Cos(radians)) * 180 / Math.PI;
			return (dialAngle < 0) ? dialAngle + 360 : dialAngle;
		}

		///<summary>Clips the Graphics context to the DisplayRectangle</summary>
		protected void SetDisplayRegion(Graphics g)
		{
			g.SetClip(this.displayRect);
		}

		///<summary>Writes a demo notice across the rectangle, in a shade that shows over the colour</summary>
		protected void DrawDemoText(Graphics g, Rectangle Rect, Color Color)
		{
			Color textColor = (Color.GetBrightness() > 0.5) ? Color.FromArgb(128, Color.Black) : Color.FromArgb(128, Color.White);
			StringFormat format = new StringFormat();
			format.Alignment = StringAlignment.Center;
			format.LineAlignment = StringAlignment.Center;

			using(Font font = new Font(FontFamily.GenericSansSerif, Math.Max(1, Rect.Height / 6), FontStyle.Bold, GraphicsUnit.Pixel))
			using(Brush brush = new SolidBrush(textColor))
			{
				g.DrawString("DEMO", font, brush, Rect, format);
			}
			format.Dispose();
		}

		///<summary>Raises PropertyChanged</summary>
		protected void OnPropertyChanged(string PropertyName)
		{
			if(PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(PropertyName));
			}
		}

		///<summary>Queues a repaint when a part changes: partial for a needle's value, full for anything else</summary>
		protected virtual void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			AddToQueue(!(sender is Needle && (e.PropertyName == "Value" || e.PropertyName == "TempValue")));
		}

		///<summary>Raises ObjectSearch, so that the program holding the control answers its parts' searches</summary>
		protected virtual void OnObjectSearch(object sender, ObjectSearchEventArgs e)
		{
			if(ObjectSearch != null)
			{
				ObjectSearch(this, e);
			}
		}

		///<summary>Connects the control to its sources</summary>
		public virtual void Connect()
		{
		}

		///<summary>Disconnects the control from its sources</summary>
		public virtual void Disconnect()
		{
		}

		// OVERRIDDEN METHODS

		///<summary>Paints through Repaint, in full when a full repaint was queued or the paint was not queued</summary>
		protected override void OnPaint(PaintEventArgs e)
		{
			if(this.ClientRectangle.Width > 0 && this.ClientRectangle.Height > 0)
			{
				bool fullRedraw = this.fullRedrawQueued || !this.paintQueued;
				this.paintQueued = false;
				this.fullRedrawQueued = false;
				Repaint(fullRedraw, e.Graphics);
			}
			base.OnPaint(e);
		}

		///<summary>Paints no background: Repaint paints every pixel</summary>
		protected override void OnPaintBackground(PaintEventArgs e)
		{
		}

		protected override void OnResize(EventArgs e)
		{
			this.resized = true;
			CalculateDisplayRectangle();
			AddToQueue(true);
			base.OnResize(e);
		}

		protected override void OnBackColorChanged(EventArgs e)
		{
			this.backBrush.Dispose();
			this.backBrush = new SolidBrush(this.BackColor);
			AddToQueue(true);
			base.OnBackColorChanged(e);
		}

		protected override void OnForeColorChanged(EventArgs e)
		{
			AddToQueue(true);
			base.OnForeColorChanged(e);
		}

		protected override void OnFontChanged(EventArgs e)
		{
			AddToQueue(true);
			base.OnFontChanged(e);
		}
	}
}
