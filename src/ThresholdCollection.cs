namespace CyveDex.Controls
{
	using System;

	///<summary>Class containing a collection of Threshold objects</summary>
	public class ThresholdCollection : SubObjectCollection
	{
		/// <summary>Gets or sets a Threshold in the collection</summary>
		public Threshold this[int Index]
		{
			get
			{
				return (Threshold) List[Index];
			}
			set
			{
				List[Index] = value;
			}
		}

		///<summary>Adds a Threshold object to the collection</summary>
		public void Add(Threshold Threshold)
		{
			List.Add(Threshold);
		}
	}
}
