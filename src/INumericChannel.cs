namespace CyveDex.Channels
{
	///<summary>A channel of numbers, with units and a range</summary>
	public interface INumericChannel : IInfoChannel
	{
		///<summary>The units of the channel's values</summary>
		string Units
		{
			get;
		}

		///<summary>The lowest value of the channel</summary>
		double Minimum
		{
			get;
		}

		///<summary>The highest value of the channel</summary>
		double Maximum
		{
			get;
		}
	}
}
