namespace CyveDex.Controls
{
	using System;
	using System.Drawing;
	using System.Drawing.Design;
	using System.Drawing.Drawing2D;
	using System.ComponentModel;
	using System.Windows.Forms;
	using Microsoft.Win32;
	using CyveDex;

	///<summary>Dial consisting of a collection of Needles</summary> 
	[LicenseProvider(typeof(DialMultiNeedle.LicenseProvider))]
	[DefaultProperty("Needles")]
	[ToolboxBitmap(typeof(DialMultiNeedle))]
	public class DialMultiNeedle : DialBase
	{
		/// <summary>
		/// -1 whenever no needle is being dragged. Every left press rewrites it, and every release
		/// resets it.
		/// </summary>
		private int captureIndex;	// index of the needle being dragged
		private bool demoMode;	// True if license key is not valid

		private DialNeedleCollection needles;

		// Designer generated Variables and Constructors
		private System.ComponentModel.License license = null;
		private System.ComponentModel.Container components = null;

		public DialMultiNeedle()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// The || short-circuits, so LicenseKey is read only after IsValid succeeded. Any key
			// but "Run", including "None" for an unrecognized key, runs the control in demo mode
			// rather than failing.
			demoMode = !System.ComponentModel.LicenseManager.IsValid(this.GetType(), this, out license)
				|| (license.LicenseKey != "Run");

			this.needles = new DialNeedleCollection();
			this.captureIndex = -1;

			// propertyHdlr and searchHdlr come from the DialBase constructor, which has already
			// run.
			this.needles.PropertyChanged += this.propertyHdlr;
			this.needles.ObjectSearch += this.searchHdlr;
		}

		///<summary>Releases all resources used by the Dial.</summary>
		protected override void Dispose( bool disposing )
		{
			if(license != null)
			{
				license.Dispose();
				license = null;
			}
			if(disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary> Required method for Designer support - do not modify the contents of this method with the code editor. </summary>
		private void InitializeComponent()
		{
			this.Name = "DialMultiNeedle";
		}

		// PROPERTIES

		///<summary>The collection of Needle objects</summary>
		[Category("Dial"),
		Description("Gets or sets a Collection of Needle objects"),
		DesignerSerializationVisibility(DesignerSerializationVisibility.Visible)]
		public DialNeedleCollection Needles
		{
			get
			{
				return this.needles;
			}
			set
			{
				// Detach from the outgoing collection first, so a replaced collection no longer
				// pushes changes or searches into this control. Null is accepted and leaves
				// nothing hooked.
				if(this.needles != null)
				{
					this.needles.PropertyChanged -= this.propertyHdlr;
					this.needles.ObjectSearch -= this.searchHdlr;
				}

				this.needles = value;

				if(this.needles != null)
				{
					this.needles.PropertyChanged += this.propertyHdlr;
					this.needles.ObjectSearch += this.searchHdlr;
				}
				OnPropertyChanged("Needles");
			}
		}

		/// <summary>
		/// The designer writes Needles only when the collection differs from its default state.
		/// </summary>
		private bool ShouldSerializeNeedles()
		{
			return !needles.IsDefaultState();
		}

		public void ResetNeedles()
		{
			// Goes through the setter so the new collection is hooked up and announced; it starts
			// with one default needle.
			this.Needles = new DialNeedleCollection();
		}


		/// <summary>Determines whether the Dial gets its texts and range from the source of the first Needle</summary>
		[Category("Dial"), 
		Description("Gets or sets whether the Dial gets its ToolTip, TopText, BottomText, Minimum and Maximum from the Source of the first Needle in the collection"),
		DefaultValue(true)]
		public override bool UseSourceFormat
		{
			// Only the setter is overridden. Only the first needle feeds the format, and an empty
			// collection leaves texts and range as they are. The field must be set before
			// SetFormat, which does nothing while it is false.
			set
			{
				if(this.useSourceFormat != value)
				{
					this.useSourceFormat = value;
					if(this.useSourceFormat == true && this.needles.Count > 0)
						SetFormat(this.needles[0]);
					AddToQueue(false);
					OnPropertyChanged("UseSourceFormat");
				}
			}
		}


		// OVERRIDABLE METHODS

		///<summary>Repaints the Control</summary>
		///<param name="FullRedraw">A flag indicating that the complete control should be repainted</param> 
		///<param name="g">The Graphics context on which drawing will take place</param> 
		protected override void Repaint(bool FullRedraw, Graphics g)
		{
			// update display rectangle
			this.CalculateDisplayRectangle();
			Rectangle rect = this.DisplayRectangle;

			// if the needle needs repositioning or we need a full 
			// redraw then we will have to redraw the whole control

			bool DrawAll;

			// DrawAll is true when any needle has a fill other than PointerOnly, since such fills
			// are painted into the cached background and must be rebuilt whenever a needle may
			// have moved.
			if(this.needles.CalculatePosition(rect, scale, out DrawAll) || FullRedraw || resized)
			{				
				Graphics gBack;
			
				// see whether we need to redraw the background
				if(FullRedraw || resized || DrawAll)
				{
					// re-create background image
					if(resized)
					{
						if(bmpBackground != null)
						{
							this.bmpBackground.Dispose();
						}

						// The old bitmap no longer matches the client size. resized is cleared
						// only once the new bitmap exists.
						bmpBackground = new Bitmap(ClientRectangle.Width, ClientRectangle.Height);
						resized = false;
					}

					// Create a Graphics object for the bitmap.
					gBack = Graphics.FromImage(bmpBackground);
				
					// Draw the background onto this memory device
					base.Repaint(true, gBack);
					
					// set the clip rectangle to be the display rectangle so any other overlaps are clipped
					base.SetDisplayRegion(gBack);

					// Set up normal graphics commands
					gBack.SmoothingMode = SmoothingMode.AntiAlias;

					// Draw fill on background
					this.needles.DrawFill(gBack, rect, scale, this.backBrush);

					// Draw scale and text on background
					this.scale.Draw(gBack, rect, ScaleOrientations.Clockwise, this.Font, 1.0);
					this.DrawText(gBack);
					gBack.Dispose();
				}

				// Make a copy of the background bitmap
				Bitmap bmpDraw = (Bitmap) this.bmpBackground.Clone();
				Graphics gDraw = Graphics.FromImage(bmpDraw);
				
				// adjust clip rectangle to prevent drawing outside the display area
				base.SetDisplayRegion(gDraw);

				// Set up normal graphics commands
				gDraw.SmoothingMode = SmoothingMode.AntiAlias;

				// Now draw the needles onto the bitmap duplicate
				this.needles.Draw(gDraw, rect);

				// Add demo text if license key is not correct
				if(this.demoMode == true)
				{
					this.DrawDemoText(gDraw, rect, this.BackColor);
				}

				gDraw.Dispose();

				//Cannot draw from a memory graphics object for some reason!!!
				g.DrawImage(bmpDraw, 0, 0);
				bmpDraw.Dispose();
				g.Flush();
			}
		}

		///<summary>Reacts to the user clicking on the control</summary> 
		///<param name="e">Mouse event data (position and button clicked etc)</param> 
		protected override void OnMouseDown(System.Windows.Forms.MouseEventArgs e)
		{
			// Only the left button starts a drag. The five-degree window lets a press near a
			// needle, not only exactly on it, pick that needle up. When nothing is hit,
			// CheckForCapture leaves captureIndex at -1 and no needle moves.
			if(Enabled == true && e.Button == MouseButtons.Left)
			{
				double MinFrac;
				double MaxFrac;
				double Frac = this.PositionToFractionRange(e.X, e.Y, true, out MinFrac, out MaxFrac);

				if(this.needles.CheckForCapture(MinFrac, MaxFrac, e.X, e.Y, scale, out captureIndex))
				{
					Capture = true;
					this.needles[captureIndex].SetValueFromInput(Frac, false, this.scale);
				}
			}
			base.OnMouseDown (e);
		}

		///<summary>Reacts to the user moving the mouse over the control</summary> 
		///<param name="e">Mouse event data (position and button clicked etc)</param> 
		protected override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
		{
			// The index check keeps a press that missed every needle from moving one.
			if(Enabled == true && Capture == true && captureIndex >= 0)
			{
				double Frac = this.PositionToFraction(e.X, e.Y);
				this.needles[captureIndex].SetValueFromInput(Frac, false, this.scale);
			}
			base.OnMouseMove (e);
		}

		///<summary>Reacts to the user releasing the pushbutton on the control</summary> 
		///<param name="e">Mouse event data (position and button clicked etc)</param> 
		protected override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
		{
			if(Enabled == true && Capture == true && captureIndex >= 0)
			{
				// With UpdateOnDrag off, only this release call passes true as the final flag;
				// drag moves passed false.
				if(this.needles[captureIndex].UpdateOnDrag == false)
				{
					double Frac = this.PositionToFraction(e.X, e.Y);
					this.needles[captureIndex].SetValueFromInput(Frac, true, this.scale);
				}

				// AutoReturn overrides whatever value the release just set.
				if(this.needles[captureIndex].AutoReturn == true)
				{
					this.needles[captureIndex].Value = this.needles[captureIndex].DefaultValue;
				}
			}

			// Released regardless of Enabled, so a control disabled mid-drag still lets go of the
			// mouse.
			if(Capture == true)
			{
				Capture = false;
			}
			// Reset after every release, so a stale index cannot steer later moves.
			captureIndex = -1;
			base.OnMouseUp (e);
		}

		///<summary>Reacts to a drag event moving over the control</summary>
		///<param name="e">Drag event data</param> 
		protected override void OnDragOver(DragEventArgs e)
		{
			// The drop target is a particular needle, so the effect is decided on every move, Copy
			// only while over a needle.
			if(this.AllowDrop == true && e.Data.GetDataPresent(DataFormats.Text) == true)
			{
				// Determine position of drag event and check for a needle capture
				Point Pos = this.PointToClient(new Point(e.X, e.Y));
				double MinFrac;
				double MaxFrac;
				// Drag event coordinates are screen coordinates, hence the PointToClient
				// conversion first.
				double Frac = this.PositionToFractionRange(Pos.X, Pos.Y, true, out MinFrac, out MaxFrac);
				int cIndex;

				if(this.needles.CheckForCapture(MinFrac, MaxFrac, Pos.X, Pos.Y, scale, out cIndex))
				{
					e.Effect = DragDropEffects.Copy;
				}
				else
				{
					e.Effect = DragDropEffects.None;
				}
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}	
			base.OnDragOver (e);
		}

		///<summary>Reacts to a drag event dropping onto a cotrol</summary>
		///<param name="e">Drag event data</param> 
		protected override void OnDragDrop(DragEventArgs e)
		{
			if(this.AllowDrop == true && e.Data.GetDataPresent(DataFormats.Text) == true)
			{
				// Determine position of drag event and check for a needle capture
				Point Pos = this.PointToClient(new Point(e.X, e.Y));
				double MinFrac;
				double MaxFrac;
				double Frac = this.PositionToFractionRange(Pos.X, Pos.Y, true, out MinFrac, out MaxFrac);
				int cIndex;

				// The same hit test as in OnDragOver picks which needle's Source receives the
				// dropped text. A drop away from every needle is ignored.
				if(this.needles.CheckForCapture(MinFrac, MaxFrac, Pos.X, Pos.Y, scale, out cIndex))
				{
					this.needles[cIndex].Source = e.Data.GetData(DataFormats.Text).ToString();
				}
			}
			base.OnDragDrop (e);
		}

		///<summary>Reacts to a property change of a child object</summary>
		protected override void OnChildPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only the first needle's source sets texts and range; any SourceChannel change
			// re-reads it, and an empty collection is skipped.
			if(e.PropertyName == "SourceChannel" && this.needles.Count > 0)
			{
				this.SetFormat(this.needles[0]);
			}
			base.OnChildPropertyChanged(sender, e);
		}

		///<summary>Connects all elements of the Dial</summary>
		public override void Connect()
		{
			if(needles != null)
			{
				needles.Connect();
			}
			base.Connect();
		}

		///<summary>Disonnects all elements of the dial</summary>
		public override void Disconnect()
		{
			if(needles != null)
			{
				needles.Disconnect();
			}
			base.Disconnect();
		}

		///<summary>Class to control the display of the licensing information in the designer</summary> 
		public class LicenseProvider :System.ComponentModel.LicenseProvider
		{
			private const string SITE_KEY = "MULTI_NEEDLE_DIAL_SITE_KEY_PLACEHOLDER";
			private const string PERSONAL_KEY = "PERSONAL_KEY_PLACEHOLDER";
			private const string FULLKEY = "MULTI_NEEDLE_DIAL_FULL_KEY_PLACEHOLDER";

			public LicenseProvider()
			{
			}
            
			///<summary>Method called by a license context to obtain a license</summary> 
			///<param name="allowExceptions">true if GetLicense should throw an exception if the license cannot be granted</param> 
			///<param name="type">The type for which a license is requested (must not be null)</param> 
			///<param name="instance">An instance of the object for which the license is requested or null if no instance of the class was requested</param> 
			///<param name="context">The LicenseContext that determines the desired license</param> 
			public override System.ComponentModel.License GetLicense(LicenseContext context, Type type, object instance, bool allowExceptions)
			{
				License license = null;

				// context cannot be null
				if(context != null)
				{
					// if getting a license for use at design time then try to get a key from the registry
					string keyString = null;
					// Only design time reads the registry and may show the licence form. At run
					// time the key comes solely from what the context saved.
					if(context.UsageMode == LicenseUsageMode.Designtime)
					{
                    
						RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\EllaRel\\" + type.FullName);
						if(key != null)
						{
							keyString = key.GetValue("RegKey") as string;
						}

						// A stored value other than the site or personal key, including the full
						// key itself, opens the licence form, after which the registry is read
						// again.
						if(keyString == null 
							|| (keyString != SITE_KEY && keyString != PERSONAL_KEY))
						{
							// Dragging onto a form - need to forcibly get registration

							// get the user to enter a valid key by opening the licence form designed to handle it
							new CyveDex.LicenceForm(type.FullName).ShowDialog();

							key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\EllaRel\\" + type.FullName);
							if(key != null)
							{
								keyString = key.GetValue("RegKey") as string;
							}
						}

						// if a key was found then save in the context
						if(keyString != null)
						{
							// Both accepted registration keys become the full key before saving.
							if(keyString == SITE_KEY || keyString == PERSONAL_KEY)
								keyString = FULLKEY;
						}

						// save the key in the context regardless - updating the reg key value
						context.SetSavedLicenseKey(typeof(DialMultiNeedle), keyString);
					}

					// if didn't find the key from the registry try to get it from the context
					if(keyString == null)
					{
						keyString = context.GetSavedLicenseKey(typeof(DialMultiNeedle), null);
					}

					// Return correct license
					if(keyString == FULLKEY)
						license = new DialMultiNeedle.LicenseProvider.License("Run");
					else
					{
						// Either didn't get a valid key or we are in Run mode - don't throw an
						// exception in this case (i.e. Run programme even if invalid key)
						if(allowExceptions == true && context.UsageMode != LicenseUsageMode.Designtime)
							throw new LicenseException(type, instance, type.FullName + ": Invalid Licence Key - Please contact www.CyveDex.example");
						license = new DialMultiNeedle.LicenseProvider.License("None");
					}
				}
				// Null when no context was supplied.
				return license;
			}


			///<summary>Class to hold a license key</summary> 
			private class License : System.ComponentModel.License
			{
				private string key; // Current license key

				///<summary>constructor for the licence class</summary>
				///<param name="key">License key</param> 
				public License(string key)
				{
					this.key = key;
				}
                
				///<summary>Implements the license key property</summary>
				public override string LicenseKey
				{
					get
					{
						return this.key; // return the current license key
					}
				}
                
				///<summary>Implements a Dispose method to tidy up if required</summary>
				public override void Dispose()
				{
					// nothing to do here
				}
			}
		}
	}
}
