namespace CyveDex
{
	using System;

	///<summary>Handles a search for an object by name</summary>
	public delegate void ObjectSearchEventHandler(object sender, ObjectSearchEventArgs e);

	///<summary>Carries the name of an object that is looked for, and the object once found</summary>
	public class ObjectSearchEventArgs : EventArgs
	{
		private string name;
		private object result;

		///<summary>Creates a search for the named object</summary>
		///<param name="Name">The name of the object that is looked for</param>
		public ObjectSearchEventArgs(string Name)
		{
			this.name = Name;
			this.result = null;
		}

		///<summary>The name of the object that is looked for</summary>
		public string Name
		{
			get
			{
				return this.name;
			}
		}

		///<summary>The object found, set by whoever finds it</summary>
		public object Result
		{
			get
			{
				return this.result;
			}
			set
			{
				this.result = value;
			}
		}
	}
}
