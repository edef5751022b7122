namespace CyveDex.Controls
{
	using System;
	using System.ComponentModel;
	using System.ComponentModel.Design.Serialization;
	using System.Globalization;

	///<summary>Converts a dial part to an InstanceDescriptor on its parameterless constructor, so a designer sets the changed properties after</summary>
	public class ObjectTypeConverter : ExpandableObjectConverter
	{
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if(destinationType == typeof(InstanceDescriptor))
			{
				return true;
			}
			return base.CanConvertTo(context, destinationType);
		}

		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if(destinationType == typeof(InstanceDescriptor) && value != null)
			{
				return new InstanceDescriptor(value.GetType().GetConstructor(Type.EmptyTypes), null, false);
			}
			return base.ConvertTo(context, culture, value, destinationType);
		}
	}
}
