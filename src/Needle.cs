namespace CyveDex.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using CyveDex;
	using CyveDex.Channels;

	///<summary>How a needle's fill is drawn</summary>
	public enum FillStyles
	{
		Bar,		// one colour from the scale start to the needle
		Threshold,	// the threshold bands over the whole scale
		PointerOnly	// the threshold bands up to the needle
	}

	///<summary>Base class of the needles: the value shown, the user's input and the channel followed</summary>
	public abstract class Needle : SubObject
	{
		protected bool enabled;
		protected bool visible;
		protected Color color;
		protected bool fillEnabled;
		protected FillStyles fillStyle;
		protected double fillStart;
		protected double fillFinish;
		protected Color fillColor;
		protected CyveDex.Values.Value currentValue;
		protected double tempValue;
		protected bool useTempValue;

		private double defaultValue;
		private bool updateOnDrag;
		private bool autoReturn;
		private string source;
		private IChannel sourceChannel;
		private bool connected;
		private EventHandler valueHdlr;

		public Needle()
		{
			this.enabled = true;
			this.visible = true;
			this.color = Color.Black;
			this.fillEnabled = false;
			this.fillStyle = FillStyles.Bar;
			this.fillStart = 0.6;
			this.fillFinish = 0.85;
			this.fillColor = Color.LightGreen;
			this.defaultValue = 0.0;
			this.currentValue = new CyveDex.Values.Double(this.defaultValue);
			this.tempValue = 0.0;
			this.useTempValue = false;
			this.updateOnDrag = true;
			this.autoReturn = false;
			this.source = "";
			this.sourceChannel = null;
			this.connected = false;
			this.valueHdlr = new EventHandler(this.OnChannelValueChanged);
		}

		// PROPERTIES

		///<summary>Determines whether the user may drag the needle</summary>
		[Category("Needle"),
		Description("Gets or sets whether the user may set the Needle by dragging it"),
		DefaultValue(true)]
		public bool Enabled
		{
			get
			{
				return this.enabled;
			}
			set
			{
				if(this.enabled != value)
				{
					this.enabled = value;
					OnPropertyChanged("Enabled");
				}
			}
		}

		///<summary>Determines whether the needle is drawn</summary>
		[Category("Needle"),
		Description("Gets or sets whether the Needle is drawn"),
		DefaultValue(true)]
		public bool Visible
		{
			get
			{
				return this.visible;
			}
			set
			{
				if(this.visible != value)
				{
					this.visible = value;
					OnPropertyChanged("Visible");
				}
			}
		}

		///<summary>The colour of the needle</summary>
		[Category("Needle"),
		Description("Gets or sets the colour of the Needle"),
		DefaultValue(typeof(Color), "Black")]
		public Color Color
		{
			get
			{
				return this.color;
			}
			set
			{
				if(this.color != value)
				{
					this.color = value;
					OnPropertyChanged("Color");
				}
			}
		}

		///<summary>Determines whether the needle's fill is drawn</summary>
		[Category("Needle"),
		Description("Gets or sets whether the fill of the Needle is drawn"),
		DefaultValue(false)]
		public bool FillEnabled
		{
			get
			{
				return this.fillEnabled;
			}
			set
			{
				if(this.fillEnabled != value)
				{
					this.fillEnabled = value;
					OnPropertyChanged("FillEnabled");
				}
			}
		}

		///<summary>How the needle's fill is drawn</summary>
		[Category("Needle"),
		Description("Gets or sets how the fill is drawn: a Bar to the Needle, the Threshold bands over the whole scale, or the bands up to the Needle only"),
		DefaultValue(FillStyles.Bar)]
		public FillStyles FillStyle
		{
			get
			{
				return this.fillStyle;
			}
			set
			{
				if(this.fillStyle != value)
				{
					this.fillStyle = value;
					OnPropertyChanged("FillStyle");
				}
			}
		}

		///<summary>The inner edge of the fill</summary>
		[Category("Needle"),
		Description("Gets or sets the inner edge of the fill as a proportion of the diameter of the Dial (0..1)"),
		DefaultValue(0.6)]
		public double FillStart
		{
			get
			{
				return this.fillStart;
			}
			set
			{
				if(this.fillStart != value)
				{
					this.fillStart = value;
					OnPropertyChanged("FillStart");
				}
			}
		}

		///<summary>The outer edge of the fill</summary>
		[Category("Needle"),
		Description("Gets or sets the outer edge of the fill as a proportion of the diameter of the Dial (0..1)"),
		DefaultValue(0.85)]
		public double FillFinish
		{
			get
			{
				return this.fillFinish;
			}
			set
			{
				if(this.fillFinish != value)
				{
					this.fillFinish = value;
					OnPropertyChanged("FillFinish");
				}
			}
		}

		///<summary>The colour of the fill</summary>
		[Category("Needle"),
		Description("Gets or sets the colour of the fill from the start of the scale"),
		DefaultValue(typeof(Color), "LightGreen")]
		public Color FillColor
		{
			get
			{
				return this.fillColor;
			}
			set
			{
				if(this.fillColor != value)
				{
					this.fillColor = value;
					OnPropertyChanged("FillColor");
				}
			}
		}

		///<summary>The value shown by the needle</summary>
		[Category("Needle"),
		Description("Gets or sets the value shown by the Needle; while connected, setting it writes it to the Source"),
		DefaultValue(0.0)]
		public double Value
		{
			get
			{
				return (this.currentValue != null) ? this.currentValue.ToDouble() : double.NaN;
			}
			set
			{
				if(!(this.currentValue is CyveDex.Values.Double) || this.currentValue.ToDouble() != value)
				{
					this.currentValue = new CyveDex.Values.Double(value);
					if(this.connected && this.sourceChannel != null)
					{
						this.sourceChannel.Value = this.currentValue;
					}
					OnPropertyChanged("Value");
				}
			}
		}

		///<summary>The value the needle returns to</summary>
		[Category("Needle"),
		Description("Gets or sets the value that the Needle returns to when AutoReturn is set"),
		DefaultValue(0.0)]
		public double DefaultValue
		{
			get
			{
				return this.defaultValue;
			}
			set
			{
				if(this.defaultValue != value)
				{
					this.defaultValue = value;
					OnPropertyChanged("DefaultValue");
				}
			}
		}

		///<summary>Determines whether Value follows the pointer while the user drags</summary>
		[Category("Needle"),
		Description("Gets or sets whether the Value follows the pointer while the user drags the Needle, or is set once on release"),
		DefaultValue(true)]
		public bool UpdateOnDrag
		{
			get
			{
				return this.updateOnDrag;
			}
			set
			{
				if(this.updateOnDrag != value)
				{
					this.updateOnDrag = value;
					OnPropertyChanged("UpdateOnDrag");
				}
			}
		}

		///<summary>Determines whether the needle goes back to DefaultValue after release</summary>
		[Category("Needle"),
		Description("Gets or sets whether the Needle returns to its DefaultValue when the user releases it"),
		DefaultValue(false)]
		public bool AutoReturn
		{
			get
			{
				return this.autoReturn;
			}
			set
			{
				if(this.autoReturn != value)
				{
					this.autoReturn = value;
					OnPropertyChanged("AutoReturn");
				}
			}
		}

		///<summary>The name of the channel the needle follows</summary>
		[Category("Needle"),
		Description("Gets or sets the name of the channel that the Needle follows"),
		DefaultValue("")]
		public string Source
		{
			get
			{
				return this.source;
			}
			set
			{
				if(this.source != value)
				{
					bool wasConnected = this.connected;
					Disconnect();
					this.source = value;
					this.sourceChannel = FindChannel();
					OnPropertyChanged("Source");
					OnPropertyChanged("SourceChannel");
					if(wasConnected)
					{
						Connect();
					}
				}
			}
		}

		///<summary>The channel named by Source</summary>
		[Browsable(false),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
		public IChannel SourceChannel
		{
			get
			{
				return this.sourceChannel;
			}
		}

		// METHODS

		///<summary>Shows the channel's value and follows it, looking the channel up again if it was not found yet</summary>
		public override void Connect()
		{
			Disconnect();
			if(this.sourceChannel == null)
			{
				this.sourceChannel = FindChannel();
				if(this.sourceChannel != null)
				{
					OnPropertyChanged("SourceChannel");
				}
			}
			this.connected = true;
			if(this.sourceChannel != null)
			{
				this.sourceChannel.ValueChanged += this.valueHdlr;
				OnChannelValueChanged(this.sourceChannel, EventArgs.Empty);
			}
		}

		///<summary>Stops following the channel</summary>
		public override void Disconnect()
		{
			if(this.connected && this.sourceChannel != null)
			{
				this.sourceChannel.ValueChanged -= this.valueHdlr;
			}
			this.connected = false;
		}

		///<summary>Sets the needle from the user's input</summary>
		///<param name="Frac">The fraction of the scale the user pointed at</param>
		///<param name="Final">A flag indicating that the user released the needle</param>
		///<param name="Scale">The scale of the dial</param>
		public void SetValueFromInput(double Frac, bool Final, Scale Scale)
		{
			double newValue = Scale.Minimum + Frac * (Scale.Maximum - Scale.Minimum);
			if(this.updateOnDrag || Final)
			{
				bool wasHeld = this.useTempValue;
				this.useTempValue = false;
				this.Value = newValue;
				if(wasHeld)
				{
					OnPropertyChanged("TempValue");
				}
			}
			else
			{
				this.tempValue = newValue;
				this.useTempValue = true;
				OnPropertyChanged("TempValue");
			}
		}

		///<summary>Returns the fraction of the scale at which the value lies</summary>
		protected double ValueToFraction(double Value, Scale Scale)
		{
			return Scale.ValueToFraction(Value);
		}

		///<summary>Calculates a lighter and a darker shade of the needle's colour</summary>
		protected void CalculateSoftShading(out Color Light, out Color Dark)
		{
			Light = ControlPaint.Light(this.color);
			Dark = ControlPaint.Dark(this.color);
		}

		///<summary>Asks through ObjectSearch for the channel that Source names</summary>
		private IChannel FindChannel()
		{
			if(this.source == null || this.source.Length == 0)
			{
				return null;
			}
			ObjectSearchEventArgs search = new ObjectSearchEventArgs(this.source);
			OnObjectSearch(search);
			return search.Result as IChannel;
		}

		///<summary>Shows the channel's value</summary>
		private void OnChannelValueChanged(object sender, EventArgs e)
		{
			this.currentValue = this.sourceChannel.Value;
			OnPropertyChanged("Value");
		}
	}
}
