namespace CyveDex.Controls
{
	using System;
	using System.Drawing;
	using System.ComponentModel;

	///<summary>A value on the scale, marked in its colour; threshold fills colour the band above it</summary>
	public class Threshold : SubObject
	{
		private double value;
		private bool enabled;
		private Color markColor;

		public Threshold()
		{
			this.value = 0.0;
			this.enabled = true;
			this.markColor = Color.Red;
		}

		// PROPERTIES

		///<summary>The value of the threshold</summary>
		[Category("Threshold"),
		Description("Gets or sets the value on the scale at which the threshold lies"),
		DefaultValue(0.0)]
		public double Value
		{
			get
			{
				return this.value;
			}
			set
			{
				if(this.value != value)
				{
					this.value = value;
					OnPropertyChanged("Value");
				}
			}
		}

		///<summary>Determines whether the threshold is marked and filled</summary>
		[Category("Threshold"),
		Description("Gets or sets whether the threshold is marked on the scale and filled"),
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

		///<summary>The colour of the threshold's mark and band</summary>
		[Category("Threshold"),
		Description("Gets or sets the colour of the threshold's mark on the scale and of the band above it"),
		DefaultValue(typeof(Color), "Red")]
		public Color MarkColor
		{
			get
			{
				return this.markColor;
			}
			set
			{
				if(this.markColor != value)
				{
					this.markColor = value;
					OnPropertyChanged("MarkColor");
				}
			}
		}
	}
}
