// One test a job of the dials, run as a program runs them: a real dial on a shown Form (under Xvfb).
using System;
using System.ComponentModel;
using System.ComponentModel.Design.Serialization;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using CyveDex;
using CyveDex.Controls;
using DialExample;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CyveDex.Controls.Tests
{
	/// <summary>
	/// Each test builds its own dial on its own form and disposes the form at the end; the assembly
	/// attribute above stops the tests from running in parallel.
	/// </summary>
	public class DialTests
	{
		// Shows the dial alone on a form, filling it
		static T Show<T>(T dial, int Width = 200, int Height = 200) where T : DialBase
		{
			Form form = new Form();
			form.ClientSize = new Size(Width, Height);
			// The dial fills the client area, so its centre is (Width / 2, Height / 2), the point
			// that At measures from.
			dial.Bounds = new Rectangle(0, 0, Width, Height);
			form.Controls.Add(dial);
			form.Show();
			// DoEvents lets the form handle its pending messages before the test reads pixels or
			// sends mouse events.
			Application.DoEvents();
			return dial;
		}

		// The face as the dial paints it
		static Bitmap Face(DialBase dial)
		{
			// Pending messages are handled first, so the bitmap shows the face after the latest
			// property changes.
			Application.DoEvents();
			Bitmap bmp = new Bitmap(dial.Width, dial.Height);
			dial.DrawToBitmap(bmp, dial.ClientRectangle);
			return bmp;
		}

		// The point at a dial angle (degrees clockwise from 12 o'clock) and a fraction of the radius
		static Point At(DialBase dial, double Angle, double Radius)
		{
			double a = Angle * Math.PI / 180;
			// Screen Y grows downward, so the cosine is subtracted: on a 200 by 200 dial, 0
			// degrees at radius 0.5 gives (100, 50) and 90 degrees gives (150, 100). Each half
			// axis is scaled separately, so on an oblong dial the point lies on the ellipse of the
			// bounds.
			return new Point((int)(dial.Width / 2.0 * (1 + Math.Sin(a) * Radius)), (int)(dial.Height / 2.0 * (1 - Math.Cos(a) * Radius)));
		}

		/// <summary>
		/// Accepts any strongly red colour, not only exact Color.Red.
		/// </summary>
		static bool IsRed(Color c) { return c.R > 200 && c.G < 90 && c.B < 90; }

		// Calls a protected handler as Windows Forms does
		static void Raise(object dial, string Handler, EventArgs e)
		{
			// Finds the non-public instance method whose parameter type matches e's runtime type;
			// if there is no such method, GetMethod returns null and the Invoke call throws.
			dial.GetType().GetMethod(Handler, BindingFlags.Instance | BindingFlags.NonPublic, null, new[] { e.GetType() }, null).Invoke(dial, new object[] { e });
		}

		static void Mouse(DialBase dial, string Handler, Point P)
		{
			// Left button, one click, no wheel delta.
			Raise(dial, Handler, new MouseEventArgs(MouseButtons.Left, 1, P.X, P.Y, 0));
		}

		static Dial LineDial(double Value)
		{
			Dial dial = new Dial();
			dial.Needle.Style = DialNeedleStyles.ThickLine;
			dial.Needle.Color = Color.Red;
			dial.Needle.Value = Value;
			return Show(dial);
		}

		[Fact]
		public void DialShowsNeedleAtValueWithDemoNotice()
		{
			// The scale starts at 225 degrees and sweeps 270, so 50 lies at 225 + 135 = 360,
			// straight up: (100, 50) must be red and (165, 100), to the right, must not.
			Dial dial = LineDial(50);	// 225 + 270 / 2: straight up
			Bitmap face = Face(dial);
			Assert.True(IsRed(face.GetPixel(100, 50)));
			Assert.False(IsRed(face.GetPixel(165, 100)));

			// Counts greyish pixels in a 120 by 30 strip across the centre; more than 50 of them
			// count as the notice being drawn.
			int grey = 0;	// the demo notice: half-transparent black across the centre
			for(int x = 40; x < 160; x++)
				for(int y = 85; y < 115; y++)
				{
					Color c = face.GetPixel(x, y);
					if(c.R > 90 && c.R < 150 && c.B > 90 && c.B < 150) grey++;
				}
			Assert.True(grey > 50);

			// Repainting at an empty size must not throw.
			dial.Size = Size.Empty;	// nothing to paint, and no throw
			dial.Refresh();
			Application.DoEvents();
			dial.FindForm().Dispose();
		}

		[Fact]
		public void ValueOutsideTheScaleParksAtTheEndStop()
		{
			Dial dial = LineDial(150);
			Bitmap face = Face(dial);
			// 150 is past the 0 to 100 scale, so the needle is expected 7 degrees beyond the end
			// at 495, which is 142 degrees, and not at 135, the end itself.
			Assert.True(IsRed(face.GetPixel(At(dial, 142, 0.6).X, At(dial, 142, 0.6).Y)));	// 225 + 270 + 7
			Assert.False(IsRed(face.GetPixel(At(dial, 135, 0.6).X, At(dial, 135, 0.6).Y)));
			dial.FindForm().Dispose();
		}

		[Fact]
		public void DraggingSetsTheValue()
		{
			Dial dial = LineDial(0);
			dial.Enabled = true;
			dial.Needle.UpdateOnDrag = false;
			dial.Needle.DefaultValue = 10;

			// With UpdateOnDrag off, a press at 0 degrees and a move to 90 leave Value unchanged
			// until release.
			Mouse(dial, "OnMouseDown", At(dial, 0, 0.5));
			Mouse(dial, "OnMouseMove", At(dial, 90, 0.5));
			Assert.Equal(0, dial.Needle.Value);	// held until release
			Assert.True(IsRed(Face(dial).GetPixel(165, 100)));	// but shown
			Mouse(dial, "OnMouseUp", At(dial, 90, 0.5));
			// 90 degrees lies 225 degrees past the zero at 225 (90 + 360 - 225), so the released
			// value is 100 * 225 / 270, about 83.3.
			Assert.Equal(100 * 225 / 270.0, dial.Needle.Value, 0);

			dial.Needle.UpdateOnDrag = true;
			Mouse(dial, "OnMouseDown", At(dial, 0, 0.5));
			// With UpdateOnDrag on, the press alone sets the value: 0 degrees is 135 past the
			// zero, half of 270, giving 50.
			Assert.Equal(50, dial.Needle.Value, 0);
			dial.Needle.AutoReturn = true;
			Mouse(dial, "OnMouseUp", At(dial, 0, 0.5));
			// With AutoReturn on, release sends the needle back to DefaultValue, 10.
			Assert.Equal(10, dial.Needle.Value);

			dial.Needle.AutoReturn = false;	// the dead space below the scale snaps to the nearer end
			// 170 and 190 lie in the 90 degree gap between 135 and 225; 170 is nearer the high end
			// at 135 and gives 100, while 190 is nearer 225 and gives 0.
			Mouse(dial, "OnMouseDown", At(dial, 170, 0.5));
			Assert.Equal(100, dial.Needle.Value, 6);
			Mouse(dial, "OnMouseDown", At(dial, 190, 0.5));
			Assert.Equal(0, dial.Needle.Value, 6);
			dial.FindForm().Dispose();
		}

		[Fact]
		public void OblongDialTakesAClickAtTheValueItsNeedleShows()
		{
			Dial dial = new Dial();
			dial.Needle.Style = DialNeedleStyles.ThickLine;
			dial.Needle.Color = Color.Red;
			dial.Needle.Value = 30;
			dial.Enabled = true;
			Show(dial, 300, 150);
			// On the 300 by 150 dial, 30 lies at 225 + 81 = 306 degrees on the ellipse; a click on
			// the red pixel there must read back 30, so the drawn angle and the clicked angle
			// agree on an oblong face.
			Point onNeedle = At(dial, 225 + 270 * 0.3, 0.6);
			Assert.True(IsRed(Face(dial).GetPixel(onNeedle.X, onNeedle.Y)));

			dial.Needle.Value = 0;
			Mouse(dial, "OnMouseDown", onNeedle);
			Assert.Equal(30, dial.Needle.Value, 0);
			dial.FindForm().Dispose();
		}

		[Fact]
		public void NeedleFollowsItsSourceChannel()
		{
			// Judged by the asserts below, the arguments are name, description, unit, minimum,
			// maximum and start value.
			NumericChannel speed = new NumericChannel("Speed", "Belt speed", "m/min", 0, 200, 40);
			NumericChannel load = new NumericChannel("Load", "Motor load", "%", 0, 100, 70);
			Dial dial = Show(new Dial());
			dial.Enabled = true;
			dial.AllowDrop = true;
			// Resolves the two channel names and returns null for any other name.
			dial.ObjectSearch += (sender, e) => e.Result = (e.Name == "Speed") ? speed : (e.Name == "Load") ? load : null;

			dial.Needle.Source = "Speed";
			Assert.Equal("Speed", dial.TopText);
			Assert.Equal("m/min", dial.BottomText);
			Assert.Equal("Belt speed", dial.ToolTipText);
			Assert.Equal(200, dial.Scale.Maximum);

			// The needle takes the channel's values only after Connect; a click at 0 degrees, half
			// of 270 on a 0 to 200 scale, writes 100 back to the channel.
			dial.Connect();
			Assert.Equal(40, dial.Needle.Value);
			speed.Value = new CyveDex.Values.Double(70);
			Assert.Equal(70, dial.Needle.Value);
			Mouse(dial, "OnMouseDown", At(dial, 0, 0.5));
			Mouse(dial, "OnMouseUp", At(dial, 0, 0.5));
			Assert.Equal(100, speed.Value.ToDouble(), 0);

			// After Disconnect, a change to the channel no longer reaches the needle, which stays
			// at 100.
			dial.Disconnect();
			speed.Value = new CyveDex.Values.Double(20);
			Assert.Equal(100, dial.Needle.Value, 0);

			dial.Connect();
			// Dropped text naming a channel makes that channel the needle's source and retitles
			// the dial; because the dial is connected, the needle reads the channel's value, 70.
			Raise(dial, "OnDragDrop", new DragEventArgs(new DataObject(DataFormats.Text, "Load"), 0, 100, 100, DragDropEffects.Copy, DragDropEffects.Copy));
			Assert.Same(load, dial.Needle.SourceChannel);
			Assert.Equal("Load", dial.TopText);
			Assert.Equal(70, dial.Needle.Value);
			dial.FindForm().Dispose();
		}

		[Fact]
		public void MultiNeedleDialDragsTheNeedleUnderThePointer()
		{
			DialMultiNeedle dial = new DialMultiNeedle();
			dial.Needles.AddNeedle();
			dial.Needles[0].Value = 20;
			dial.Needles[1].Value = 80;
			dial.Enabled = true;
			Show(dial);
			// Paints the face once; the bitmap is not kept.
			Face(dial);

			// Neither needle lies at the middle of the scale, 50, so a press there changes
			// nothing.
			Mouse(dial, "OnMouseDown", At(dial, 225 + 270 * 0.5, 0.7));	// no needle there
			Assert.Equal(20, dial.Needles[0].Value);
			Assert.Equal(80, dial.Needles[1].Value);

			// The press at 80 picks the second needle, and dragging to 60 moves only that needle.
			Mouse(dial, "OnMouseDown", At(dial, 225 + 270 * 0.8, 0.7));
			Mouse(dial, "OnMouseMove", At(dial, 225 + 270 * 0.6, 0.7));
			Mouse(dial, "OnMouseUp", At(dial, 225 + 270 * 0.6, 0.7));
			Assert.Equal(20, dial.Needles[0].Value);
			Assert.Equal(60, dial.Needles[1].Value, 0);
			dial.FindForm().Dispose();
		}

		[Fact]
		public void FillsColourTheBandsOnBothDirections()
		{
			foreach(bool anti in new[] { false, true })
			{
				Dial dial = new Dial();
				dial.Scale.AntiClockwise = anti;
				dial.Scale.ZeroAngle = anti ? 135 : 225;
				Threshold threshold = new Threshold();
				threshold.Value = 50;
				threshold.MarkColor = Color.Blue;
				dial.Scale.Thresholds.Add(threshold);
				dial.Needle.FillEnabled = true;
				dial.Needle.FillColor = Color.Lime;
				dial.Needle.Value = 50;
				Show(dial);
				// Clockwise from 225 or anticlockwise from 135, 25 of 100 lies 67.5 degrees along
				// (292.5 or 67.5), and 75 lies 202.5 along (67.5 or 292.5).
				double low = anti ? 67.5 : 292.5;	// where 25 and 75 lie
				double high = anti ? 292.5 : 67.5;
				Point p25 = At(dial, low, 0.64), p75 = At(dial, high, 0.64);

				Bitmap bar = Face(dial);
				// The plain fill colours up to the needle in FillColor; above it, the threshold
				// colour does not show yet.
				Assert.Equal(Color.Lime.ToArgb(), bar.GetPixel(p25.X, p25.Y).ToArgb());
				Assert.NotEqual(Color.Blue.ToArgb(), bar.GetPixel(p75.X, p75.Y).ToArgb());
				Assert.NotEqual(Color.Lime.ToArgb(), bar.GetPixel(p75.X, p75.Y).ToArgb());

				// With FillStyles.Threshold, the band above the threshold at 50 takes the
				// threshold's MarkColor.
				dial.Needle.FillStyle = FillStyles.Threshold;
				Bitmap bands = Face(dial);
				Assert.Equal(Color.Lime.ToArgb(), bands.GetPixel(p25.X, p25.Y).ToArgb());
				Assert.Equal(Color.Blue.ToArgb(), bands.GetPixel(p75.X, p75.Y).ToArgb());
				dial.FindForm().Dispose();
			}
		}

		[Fact]
		public void DesignerSerializesAndResets()
		{
			DialNeedleCollection needles = new DialNeedleCollection();
			needles.AddNeedle();
			// Invoking the descriptor rebuilds a collection that holds the same needle objects, as
			// Assert.Same on the second needle shows.
			InstanceDescriptor descriptor = (InstanceDescriptor) TypeDescriptor.GetConverter(needles).ConvertTo(needles, typeof(InstanceDescriptor));
			DialNeedleCollection copy = (DialNeedleCollection) descriptor.Invoke();
			Assert.Equal(2, copy.Count);
			Assert.Same(needles[1], copy[1]);
			descriptor = (InstanceDescriptor) TypeDescriptor.GetConverter(needles[0]).ConvertTo(needles[0], typeof(InstanceDescriptor));
			Assert.IsType<DialNeedle>(descriptor.Invoke());
			// An incomplete descriptor means the designer must still write the needle's properties
			// after constructing it.
			Assert.False(descriptor.IsComplete);

			DialMultiNeedle multi = Show(new DialMultiNeedle());
			PropertyDescriptorCollection properties = TypeDescriptor.GetProperties(multi);
			// A fresh dial's needles are not serialized until a needle is added or changed.
			Assert.False(properties["Needles"].ShouldSerializeValue(multi));
			multi.Needles.AddNeedle();
			Assert.True(properties["Needles"].ShouldSerializeValue(multi));

			Dial dial = Show(new Dial());
			properties = TypeDescriptor.GetProperties(dial);
			Assert.False(properties["Needle"].ShouldSerializeValue(dial));
			dial.Needle.Width = 0.2;
			Assert.True(properties["Needle"].ShouldSerializeValue(dial));

			// after a reset the dial still repaints on changes and finds its needle's source
			NumericChannel speed = new NumericChannel("Speed", "", "", 0, 100, 40);
			// After the resets, one change to the new scale must cause exactly one invalidation,
			// and the new needles must still find their sources through ObjectSearch.
			int repaints = 0;
			dial.Invalidated += (sender, e) => repaints++;
			dial.ObjectSearch += (sender, e) => e.Result = speed;
			multi.ObjectSearch += (sender, e) => e.Result = speed;
			dial.ResetScale();
			dial.ResetNeedle();
			multi.ResetNeedles();
			dial.Scale.Maximum = 50;
			Assert.Equal(1, repaints);
			dial.Needle.Source = "Speed";
			Assert.Same(speed, dial.Needle.SourceChannel);
			multi.Needles[0].Source = "Speed";
			Assert.Same(speed, multi.Needles[0].SourceChannel);
			dial.FindForm().Dispose();
			multi.FindForm().Dispose();
		}
	}
}
