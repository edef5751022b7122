namespace DialExample
{
	using System;
	using CyveDex.Channels;
	using CyveDex.Values;

	///<summary>A numeric channel of the example program, which the dials find by name</summary>
	public class NumericChannel : INumericChannel
	{
		private Value value;
		private string description;
		private string toolTip;
		private string units;
		private double minimum;
		private double maximum;

		///<summary>Raised when the value of the channel changes</summary>
		public event EventHandler ValueChanged;

		public NumericChannel(string Description, string ToolTip, string Units, double Minimum, double Maximum, double Value)
		{
			this.description = Description;
			this.toolTip = ToolTip;
			this.units = Units;
			this.minimum = Minimum;
			this.maximum = Maximum;
			this.value = new CyveDex.Values.Double(Value);
		}

		///<summary>The current value of the channel</summary>
		public Value Value
		{
			get
			{
				return this.value;
			}
			set
			{
				this.value = value;
				if(ValueChanged != null)
				{
					ValueChanged(this, EventArgs.Empty);
				}
			}
		}

		public string Description
		{
			get
			{
				return this.description;
			}
		}

		public string ToolTip
		{
			get
			{
				return this.toolTip;
			}
		}

		public string Units
		{
			get
			{
				return this.units;
			}
		}

		public double Minimum
		{
			get
			{
				return this.minimum;
			}
		}

		public double Maximum
		{
			get
			{
				return this.maximum;
			}
		}
	}
}
