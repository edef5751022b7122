namespace CyveDex.Channels
{
	using System;
	using CyveDex.Values;

	///<summary>A named source of data that a needle follows and writes</summary>
	public interface IChannel
	{
		///<summary>The current value of the channel</summary>
		Value Value
		{
			get;
			set;
		}

		///<summary>Raised when the value of the channel changes</summary>
		event EventHandler ValueChanged;
	}
}
