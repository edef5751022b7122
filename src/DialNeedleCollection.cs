namespace CyveDex.Controls
{
	using System;
	using System.Drawing;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.Reflection;

	///<summary>Class containing a collection of Needle objects</summary> 
	[TypeConverter(typeof(DialNeedleCollection.NeedleCollConverter))]
	public class DialNeedleCollection: SubObjectCollection
	{
		///<summary>default constructor, creates one default Needle object</summary> 
		public DialNeedleCollection()
		{
			// A new collection holds one default needle, so a fresh dial has a needle to show and
			// drag.
			AddNeedle();	// Start with one default needle
		}

		///<summary>Constuctor which takes an initial collection</summary> 
		///<param name="needles">Initial array of Needle objects</param> 
		public DialNeedleCollection(DialNeedle[] needles)
		{
			// Adds no default needle. The converter builds on this constructor, so a rebuilt
			// collection holds exactly the serialized needles. newNeedles must not be null.
			AddRange(needles);
		}

		// PROPERTIES

		/// <summary>Gets or sets a Needle in the collection</summary>
		[DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
		public DialNeedle this[int Index]
		{
			get
			{
				return (DialNeedle) List[Index];
			}
	
			set
			{
				// Assigning the same needle again is skipped.
				if (value != (DialNeedle) List[Index])
				{
					List[Index] = value;
				}
			}
		}


		// METHODS

		///<summary>Adds a new default needle object to the collection</summary>
		public void AddNeedle()
		{
			List.Add(new DialNeedle());
		}

		///<summary>Adds an array of Needle objects to the collection</summary>
		///<param name="newNeedles">Array of Needle objects</param> 
		public void AddRange(DialNeedle[] newNeedles)
		{
			for (int i = 0; i < newNeedles.Length; i++)
			{
				List.Add(newNeedles[i]);
			}
		}

		///<summary>Draws all the Needle objects onto the supplied Graphics context</summary>
		///<param name="g">The graphics context</param> 
		///<param name="DrawRect">Defines the drawing rectangle</param> 
		public void Draw(System.Drawing.Graphics g, System.Drawing.Rectangle DrawRect)
		{
			foreach(DialNeedle needle in this)
			{
				needle.Draw(g, DrawRect);
			}
		}

		///<summary>Draws the fill of all the Needle objects onto the supplied Graphics context</summary>
		///<param name="g">The graphics context</param> 
		///<param name="DrawRect">Defines the drawing rectangle</param> 
		///<param name="Scale">The Scale object defining the character of the scale</param> 
		///<param name="BackBrush">Brush used to draw the fill of Needles set to draw on top</param> 
		public void DrawFill(System.Drawing.Graphics g, System.Drawing.Rectangle DrawRect, Scale Scale, Brush BackBrush)
		{
			// multi is true only with more than one needle and is passed to every needle's fill.
			bool multi = (List.Count > 1);
			foreach(DialNeedle needle in this)
			{
				needle.DrawFill(g, DrawRect, Scale, multi, BackBrush);
			}
		}

		///<summary>Checks if a control co-ord position will capture one of the objects in the collection</summary>
		///<returns>A flag indicating that one of the needles has captured the input</returns>
		///<param name="MinFrac">A value representing the minimum value of an uncertain fraction when input captured, - with a pair of values for multi needle dials</param> 
		///<param name="MaxFrac">A value representing the maximum value of an uncertain fraction when input captured, - with a pair of values for multi needle dials</param> 
		///<param name="XPos">X Position of the control</param> 
		///<param name="YPos">Y Position of the control</param> 
		///<param name="CaptureIndex">The index of the Needle which has captured input</param> 
		///<param name="Scale">The scaling used to draw the dial</param> 
		public bool CheckForCapture(double MinFrac, double MaxFrac, int XPos, int YPos, Scale Scale, out int CaptureIndex)
		{
			int index = 0;
			CaptureIndex = -1;
			// The loop does not stop at the first hit. A later needle overwrites an earlier one,
			// so where needles overlap the last one, which Draw paints on top, wins.
			foreach(DialNeedle needle in this)
			{
				if(needle.CheckForCapture(MinFrac, MaxFrac, XPos, YPos, Scale))
				{
					CaptureIndex = index;
				}
				index++;
			}
			return (CaptureIndex != -1);
		}

		///<summary>Calculates the polygon extents and returns true of they have changed since the last call</summary> 
		///<returns>A flag to indicate that the collection has changed or requires a partial redraw</returns>
		///<param name="DrawRect">Rectangle specifying where objects should be drawn</param>
		///<param name="DrawAll">A flag to inidcate that the complete control should be repainted due to changes of needles which draw the scale</param>
		///<param name="Scale">The scaling used to draw the dial</param> 
		public bool CalculatePosition(Rectangle DrawRect, Scale Scale, out bool DrawAll)
		{
			bool Redraw = false;
			DrawAll = false;
			// Every needle is visited even once Redraw is set, so each gets its position
			// recalculated. DrawAll follows the same fill rule as the single-needle dial's
			// background test.
			foreach(DialNeedle needle in this)
			{
				if(needle.CalculatePosition(DrawRect, Scale) == true)
				{
					Redraw = true;
				}
				if(needle.FillEnabled == true && needle.FillStyle !=  FillStyles.PointerOnly)
				{
					DrawAll = true;
				}
			}
			return Redraw;
		}

		///<summary>Class to control the conversion of the Needle collection to an InstanceDescriptor, used after the user has altered the collection contents</summary>
		internal class NeedleCollConverter : ObjectTypeConverter
		{
			///<summary>Converts the collection to an InstanceDescriptor built on the array constructor</summary>
			public override object ConvertTo(System.ComponentModel.ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value, Type destinationType)
			{
				// Other destination types go to the base converter.
				if (destinationType == typeof(System.ComponentModel.Design.Serialization.InstanceDescriptor))
				{
					DialNeedleCollection nc = (DialNeedleCollection) value;

					// The constructor takes DialNeedle[], so the needles are copied into a typed
					// array rather than passing the collection itself.
					DialNeedle[] items = new DialNeedle[nc.Count];
					Type[] constructor = new Type[] {typeof(DialNeedle[])};
					ConstructorInfo ci = typeof(DialNeedleCollection).GetConstructor(constructor);
					for (int i = 0; i < nc.Count; i++)
					{
						items[i] = nc[i];
					}
					return new System.ComponentModel.Design.Serialization.InstanceDescriptor(ci, new object[] {items});
				}
				return base.ConvertTo(context, culture, value, destinationType);
			}

		}
	}
}
