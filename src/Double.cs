namespace CyveDex.Values
{
	///<summary>A Value holding one double</summary>
	public class Double : Value
	{
		private double value;

		///<summary>Creates a Value holding the given double</summary>
		///<param name="Value">The double held</param>
		public Double(double Value)
		{
			this.value = Value;
		}

		///<summary>Returns the double held</summary>
		public override double ToDouble()
		{
			return this.value;
		}
	}
}
