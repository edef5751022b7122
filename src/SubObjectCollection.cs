namespace CyveDex.Controls
{
	using System;
	using System.Collections;
	using System.ComponentModel;
	using CyveDex;

	///<summary>Base class of the collections of dial parts, passing on the events of the parts it holds</summary>
	public class SubObjectCollection : CollectionBase
	{
		private PropertyChangedEventHandler propertyHdlr;
		private ObjectSearchEventHandler searchHdlr;

		///<summary>Raised when the collection or a property of one of its objects changes</summary>
		public event PropertyChangedEventHandler PropertyChanged;

		///<summary>Raised when one of its objects looks for an object by name</summary>
		public event ObjectSearchEventHandler ObjectSearch;

		public SubObjectCollection()
		{
			this.propertyHdlr = new PropertyChangedEventHandler(this.OnItemPropertyChanged);
			this.searchHdlr = new ObjectSearchEventHandler(this.OnItemObjectSearch);
		}

		// METHODS

		///<summary>Returns true while the collection holds what a new collection of its type holds, each object in its default state</summary>
		public bool IsDefaultState()
		{
			SubObjectCollection fresh = (SubObjectCollection) Activator.CreateInstance(GetType());
			if(fresh.Count != Count)
			{
				return false;
			}
			foreach(SubObject item in List)
			{
				if(item.IsDefaultState() == false)
				{
					return false;
				}
			}
			return true;
		}

		///<summary>Connects every object in the collection</summary>
		public void Connect()
		{
			foreach(SubObject item in List)
			{
				item.Connect();
			}
		}

		///<summary>Disconnects every object in the collection</summary>
		public void Disconnect()
		{
			foreach(SubObject item in List)
			{
				item.Disconnect();
			}
		}

		private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			if(PropertyChanged != null)
			{
				PropertyChanged(sender, e);
			}
		}

		private void OnItemObjectSearch(object sender, ObjectSearchEventArgs e)
		{
			if(ObjectSearch != null)
			{
				ObjectSearch(sender, e);
			}
		}

		private void Hook(object Item)
		{
			((SubObject) Item).PropertyChanged += this.propertyHdlr;
			((SubObject) Item).ObjectSearch += this.searchHdlr;
			OnItemPropertyChanged(this, new PropertyChangedEventArgs("Items"));
		}

		private void Unhook(object Item)
		{
			((SubObject) Item).PropertyChanged -= this.propertyHdlr;
			((SubObject) Item).ObjectSearch -= this.searchHdlr;
			OnItemPropertyChanged(this, new PropertyChangedEventArgs("Items"));
		}

		protected override void OnInsertComplete(int index, object value)
		{
			Hook(value);
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			Unhook(value);
		}

		protected override void OnSetComplete(int index, object oldValue, object newValue)
		{
			Unhook(oldValue);
			Hook(newValue);
		}

		protected override void OnClear()
		{
			foreach(object item in List)
			{
				Unhook(item);
			}
		}
	}
}
