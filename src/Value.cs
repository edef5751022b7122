namespace CyveDex.Values
{
	///<summary>Base class of the values that channels and needles hold</summary>
	public abstract class Value
	{
		///<summary>Returns the value as a double</summary>
		public abstract double ToDouble();
	}
}
