namespace CyveDex.Channels
{
	///<summary>A channel that describes itself</summary>
	public interface IInfoChannel : IChannel
	{
		///<summary>The description of the channel</summary>
		string Description
		{
			get;
		}

		///<summary>The tooltip of the channel</summary>
		string ToolTip
		{
			get;
		}
	}
}
