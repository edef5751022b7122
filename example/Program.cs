/*
 * Runs a form whose two dials follow two named channels kept in a dictionary. Each needle names
 * its channel through Source, the dials raise ObjectSearch for that name, and the form answers
 * with the matching channel. Connect is called last, after the handlers and Sources are in place.
 * The label offers its text by drag and drop.
 */
namespace DialExample
{
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using CyveDex;
	using CyveDex.Controls;

	///<summary>A form holding a Dial and a DialMultiNeedle that follow the example's channels</summary>
	public class ExampleForm : Form
	{
		/// <summary>
		/// Keys are the names that needles give as Source; the default comparer makes lookups
		/// case-sensitive, so "speed" would find nothing.
		/// </summary>
		private Dictionary<string, NumericChannel> channels;
		private Dial dial;
		private DialMultiNeedle multiDial;
		private Label dragLabel;

		public ExampleForm()
		{
			this.channels = new Dictionary<string, NumericChannel>();
			this.channels["Speed"] = new NumericChannel("Speed", "Speed of the belt", "m/min", 0, 100, 40);
			this.channels["Load"] = new NumericChannel("Load", "Load on the motor", "%", 0, 100, 70);

			this.dial = new Dial();
			this.dial.Bounds = new Rectangle(10, 10, 250, 250);
			this.dial.Enabled = true;
			this.dial.AllowDrop = true;
			this.dial.ObjectSearch += new ObjectSearchEventHandler(this.OnObjectSearch);
			this.dial.Needle.Source = "Speed";

			this.multiDial = new DialMultiNeedle();
			this.multiDial.Bounds = new Rectangle(270, 10, 250, 250);
			this.multiDial.Enabled = true;
			this.multiDial.AllowDrop = true;
			this.multiDial.ObjectSearch += new ObjectSearchEventHandler(this.OnObjectSearch);
			// AddNeedle must run before Needles[1] is used.
			this.multiDial.Needles.AddNeedle();
			this.multiDial.Needles[1].Color = Color.Blue;
			this.multiDial.Needles[0].Source = "Speed";
			this.multiDial.Needles[1].Source = "Load";
			Threshold warning = new Threshold();
			warning.Value = 60;
			warning.MarkColor = Color.Orange;
			this.multiDial.Scale.Thresholds.Add(warning);
			Threshold alarm = new Threshold();
			alarm.Value = 85;
			this.multiDial.Scale.Thresholds.Add(alarm);

			this.dragLabel = new Label();
			this.dragLabel.Text = "Load";
			this.dragLabel.Bounds = new Rectangle(10, 270, 250, 20);
			this.dragLabel.MouseDown += new MouseEventHandler(this.OnLabelMouseDown);

			this.Text = "CyveDex.Controls example";
			this.ClientSize = new Size(530, 300);
			this.Controls.AddRange(new System.Windows.Forms.Control[] {this.dial, this.multiDial, this.dragLabel});

			// Needle.Connect looks up a missing channel again, then shows the channel's current
			// value, e.g. 40 for Speed.
			this.dial.Connect();
			this.multiDial.Connect();
		}

		///<summary>Answers a dial's search for a channel by name</summary>
		private void OnObjectSearch(object sender, ObjectSearchEventArgs e)
		{
			NumericChannel channel;
			// An unknown name leaves Result null, so Needle.FindChannel returns no channel.
			if(this.channels.TryGetValue(e.Name, out channel))
			{
				e.Result = channel;
			}
		}

		///<summary>Lets the user drag the label's channel name onto a dial</summary>
		private void OnLabelMouseDown(object sender, MouseEventArgs e)
		{
			// The channel name in the label's text is offered as a copy only.
			this.dragLabel.DoDragDrop(this.dragLabel.Text, DragDropEffects.Copy);
		}

		[STAThread]
		public static void Main()
		{
			Application.EnableVisualStyles();
			Application.Run(new ExampleForm());
		}
	}
}
