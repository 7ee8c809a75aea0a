/*
 * Drives Form6 end to end with real cursor moves and clicks, while one fixture shared by all tests
 * runs an external program over a generated 1024 by 768 map and records each line it prints. Each
 * test opens a fresh Form6 through WithAgis and acts through Click, Type, Answer and PerformClick.
 * It reads private fields by reflection and calls Pump so handlers and painting run before each
 * assert.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Agis;
using Xunit;

// What a user does with Agis, done on Form6 as Program starts it, under Xvfb, over the ArcMap stand-in.
public class JobsTest : IClassFixture<JobsTest.ArcMap>
{
	static readonly Color Background = Color.FromArgb(200, 220, 180);

	public class ArcMap : IDisposable
	{
		public readonly List<string> Clicks = new List<string>();
		readonly Process process;

		// a map with three spots in the colour range (the last two squares touch at a corner) and a blue one out of it
		public ArcMap()
		{
			string map = Path.GetTempFileName();
			Bitmap bmp = new Bitmap(1024, 768);
			using(Graphics g = Graphics.FromImage(bmp))
			{
				g.Clear(Background);
				// Spots span 600..604, 650..656 and two 3 by 3 squares at 700..702 and 703..705
				// that meet only diagonally; the blue square stays outside the ranges used here.
				g.FillRectangle(new SolidBrush(Color.FromArgb(250, 10, 10)), 600, 200, 5, 5);
				g.FillRectangle(new SolidBrush(Color.FromArgb(245, 15, 5)), 650, 300, 7, 7);
				g.FillRectangle(new SolidBrush(Color.FromArgb(255, 0, 20)), 700, 150, 3, 3);
				g.FillRectangle(new SolidBrush(Color.FromArgb(255, 0, 20)), 703, 153, 3, 3);
				g.FillRectangle(new SolidBrush(Color.FromArgb(10, 10, 250)), 620, 350, 5, 5);
			}
			using(BinaryWriter w = new BinaryWriter(File.Create(map)))
			{
				// Binary PPM: a header with width, height and maximum channel value, then raw RGB
				// bytes row by row.
				w.Write(System.Text.Encoding.ASCII.GetBytes("P6\n1024 768\n255\n"));
				for(int y = 0; y < 768; y++)
					for(int x = 0; x < 1024; x++)
					{
						Color c = bmp.GetPixel(x, y);
						w.Write(new byte[] { c.R, c.G, c.B });
					}
			}
			ProcessStartInfo si = new ProcessStartInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../stubs/ArcMap"), map);
			si.UseShellExecute = false;
			si.RedirectStandardOutput = true;
			process = Process.Start(si);
			// Null Data marks the end of the stream and is skipped; the handler is attached before
			// reading starts so no line is lost.
			process.OutputDataReceived += (s, e) => { if(e.Data != null) lock(Clicks) Clicks.Add(e.Data); };
			process.BeginOutputReadLine();
			Thread.Sleep(1000);
		}

		public void Dispose()
		{
			process.Kill();
		}
	}

	readonly ArcMap arcMap;

	public JobsTest(ArcMap arcMap)
	{
		this.arcMap = arcMap;
	}

	static T Get<T>(object form, string name)
	{
		return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
	}

	static void Pump(int ms)
	{
		// Runs queued messages for about ms milliseconds in 20 ms steps, so timers, handlers and
		// painting happen before the test reads state.
		DateTime end = DateTime.Now.AddMilliseconds(ms);
		while(DateTime.Now < end)
		{
			Application.DoEvents();
			Thread.Sleep(20);
		}
	}

	// a real left click on the X display
	static void Click(int x, int y)
	{
		Win32APICall.SetCursorPos(x, y);
		// Without the move flag dx and dy are ignored, so the press lands where SetCursorPos put
		// the cursor.
		Win32APICall.mouse_event(Win32APICall.MOUSEEVENTF_LEFTDOWN, 0, 0, 0, 0);
		Win32APICall.mouse_event(Win32APICall.MOUSEEVENTF_LEFTUP, 0, 0, 0, 0);
		Pump(500);
	}

	// types into a box of Form6 and leaves it
	static void Type(Form6 f6, string box, string text)
	{
		TextBox t = Get<TextBox>(f6, box);
		t.Focus();
		t.Text = text;
		// Moving focus away makes the box lose focus, so anything Form6 does when a box loses
		// focus runs before the asserts.
		Get<Button>(f6, "butReset").Focus();
		Pump(100);
	}

	static string Text(Form6 f6, string control)
	{
		return Get<Control>(f6, control).Text;
	}

	// answers the question of "Vyhledat pixely" once it shows
	static void Answer(string button)
	{
		// A timer because the question is modal: PerformClick on the search button blocks until it
		// closes, and these ticks run inside the modal loop every 300 ms until a matching button
		// turns up.
		System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
		timer.Interval = 300;
		timer.Tick += (s, e) =>
		{
			foreach(Form f in Application.OpenForms)
				foreach(Control c in f.Controls)
					if(f.Modal && c is Button && c.Text == button)
					{
						timer.Dispose();
						((Button)c).PerformClick();
						return;
					}
		};
		timer.Start();
	}

	static void WithAgis(Action<Form6> job)
	{
		Form6 f6 = new Form6();
		f6.Show();
		Pump(500);
		try
		{
			job(f6);
		}
		finally
		{
			f6.Close();
			f6.Dispose();
			Pump(300);
		}
	}

	// picks the base colour 245, 15, 5, sets the tolerance 10, 20, 30 and searches
	static void Find(Form6 f6)
	{
		// 652, 302 is inside the 650..656 square, so the base colour becomes 245, 15, 5; with 10,
		// 20, 30 the range runs from 235, 0, 0 to 255, 35, 35, taking the three warm spots but not
		// the blue one.
		Click(652, 302);
		Type(f6, "R", "10");
		Type(f6, "G", "20");
		Type(f6, "B", "30");
		Answer("Yes");
		Get<Button>(f6, "butFindPixel").PerformClick();
		Pump(300);
	}

	[Fact]
	public void Start_ShowsTheAreaOverTheScreenshot_AndCloseTakesItAlong()
	{
		Form7 f7 = null;
		WithAgis(f6 =>
		{
			f7 = Get<Form7>(f6, "f7");
			Assert.True(f7.Visible);
			Assert.Equal(f7.Location.X.ToString(), Text(f6, "posX"));
			Assert.Equal(f7.Location.Y.ToString(), Text(f6, "posY"));
			Assert.Equal(f7.Width.ToString(), Text(f6, "boxWidth"));
			Assert.Equal(f7.Height.ToString(), Text(f6, "boxHeight"));
			// Reads the real screen, so the map's colour must still be visible at 652, 302 while
			// Form7 is shown.
			Assert.Equal(Color.FromArgb(245, 15, 5), Win32APICall.GetDesktop().GetPixel(652, 302));
		});
		Assert.True(f7.IsDisposed);
	}

	[Fact]
	public void PlaceAndSize_KeepsTheAreaInsideItsLimits()
	{
		WithAgis(f6 =>
		{
			Form7 f7 = Get<Form7>(f6, "f7");

			// the slider moves the area by its shift from the middle, and goes back to the middle
			TrackBar barX = Get<TrackBar>(f6, "barX");
			// y = 10 aims at the thumb's row; press, move and release with pumps between them form
			// a real drag.
			Point middle = barX.PointToScreen(new Point(barX.Width / 2, 10));
			Win32APICall.SetCursorPos(middle.X, middle.Y);
			Win32APICall.mouse_event(Win32APICall.MOUSEEVENTF_LEFTDOWN, 0, 0, 0, 0);
			Pump(200);
			Win32APICall.SetCursorPos(middle.X + 30, middle.Y);
			Pump(200);
			Win32APICall.mouse_event(Win32APICall.MOUSEEVENTF_LEFTUP, 0, 0, 0, 0);
			Pump(300);
			Assert.True(f7.Location.X > 400);
			Assert.Equal(f7.Location.X.ToString(), Text(f6, "posX"));
			Assert.Equal(50, barX.Value);

			Type(f6, "posX", "5000");
			// GetSystemMetrics(0) is the primary screen width, so 5000 is held to the last x that
			// keeps the whole area on screen, as -20 is held to 0.
			Assert.Equal(Form6.GetSystemMetrics(0) - f7.Width, f7.Location.X);
			Assert.Equal(f7.Location.X.ToString(), Text(f6, "posX"));
			Type(f6, "posY", "-20");
			Assert.Equal(0, f7.Location.Y);
			Type(f6, "boxWidth", "900");
			Assert.Equal(800, f7.Width);
			Type(f6, "boxHeight", "výška");
			Assert.Equal(f7.Height.ToString(), Text(f6, "boxHeight"));
		});
	}

	[Fact]
	public void PickBaseColor_ShowsTheClickedPixel_AndLocksTheArea()
	{
		WithAgis(f6 =>
		{
			// Agis started with no ArcMap has no screenshot: a click picks nothing
			FieldInfo myBitmap = typeof(Form6).GetField("myBitmap", BindingFlags.NonPublic | BindingFlags.Instance);
			object screenshot = myBitmap.GetValue(f6);
			// Without a screenshot the click must neither pick nor lock anything; the field is
			// restored before the real pick.
			myBitmap.SetValue(f6, null);
			Click(652, 302);
			Assert.True(Get<TextBox>(f6, "posX").Enabled);
			myBitmap.SetValue(f6, screenshot);
			Click(652, 302);
			Assert.Equal("245, 15, 5", Text(f6, "labBaseColor"));
			Assert.Equal(Color.FromArgb(245, 15, 5), Get<PictureBox>(f6, "picBaseColor").BackColor);
			Assert.False(Get<TextBox>(f6, "posX").Enabled);
			Assert.False(Get<TrackBar>(f6, "barHeight").Enabled);
			Assert.True(Get<TextBox>(f6, "R").Enabled);
			Assert.True(Get<Button>(f6, "butFindPixel").Enabled);
		});
	}

	[Fact]
	public void Tolerance_ShowsLowAndHighColors_HeldTo0And255()
	{
		WithAgis(f6 =>
		{
			Click(652, 302);
			Type(f6, "R", "10");
			Type(f6, "B", "žádné");
			// Worked values: low is 245-10 = 235, 15-20 held to 0, 5-0 = 5; high is 245+10 = 255,
			// 15+20 = 35, 5+0 = 5, since the non-number typed into B reads back as 0.
			Get<TrackBar>(f6, "gBar").Value = 20;
			Assert.Equal("0", Text(f6, "B"));
			Assert.Equal("235, 0, 5", Text(f6, "labLowColor"));
			Assert.Equal("255, 35, 5", Text(f6, "labHighColor"));
			Assert.Equal(Color.FromArgb(255, 35, 5), Get<PictureBox>(f6, "picHighColor").BackColor);
			Type(f6, "R", "300");
			Assert.Equal("255", Text(f6, "R"));
			Assert.Equal(255, Get<TrackBar>(f6, "rBar").Value);
		});
	}

	[Fact]
	public void FindPixels_PaintsTheSpotsInRange_AndKeepsOnePointPerSpot()
	{
		WithAgis(f6 =>
		{
			Click(652, 302);
			Answer("No");
			Get<Button>(f6, "butFindPixel").PerformClick();
			Assert.False(Get<Button>(f6, "butRun").Enabled);

			Find(f6);
			Assert.True(Get<Button>(f6, "butRun").Enabled);
			Bitmap screen = Win32APICall.GetDesktop();
			// Found pixels turn 255, 0, 255, including the far corner 705, 155 of the second small
			// square.
			Assert.Equal(Color.FromArgb(255, 0, 255), screen.GetPixel(602, 202));
			Assert.Equal(Color.FromArgb(255, 0, 255), screen.GetPixel(705, 155));
			Assert.Equal(Color.FromArgb(10, 10, 250), screen.GetPixel(622, 352));
			Assert.Equal(Background, screen.GetPixel(760, 380));
			// One point per spot, at the middle of its bounds: (600+604)/2 = 602, (650+656)/2 =
			// 653, and the diagonal pair spans 700..705 and 150..155, giving 702, 152.
			Assert.Equal(new[] { new Point(602, 202), new Point(653, 303), new Point(702, 152) },
				Get<List<Point>>(Get<Form7>(f6, "f7"), "body"));
		});
	}

	[Fact]
	public void Run_ClicksEachSpotInArcMap_ThenShowsTheAreaAgain()
	{
		WithAgis(f6 =>
		{
			Find(f6);
			// The list is shared by all tests, so earlier clicks are cleared first.
			lock(arcMap.Clicks) arcMap.Clicks.Clear();
			Get<Button>(f6, "butRun").PerformClick();
			Pump(300);
			lock(arcMap.Clicks)
				Assert.Equal(new[] { "click 602 202", "click 653 303", "click 702 152" }, arcMap.Clicks);
			Assert.True(Get<Form7>(f6, "f7").Visible);
		});
	}

	[Fact]
	public void F12_StopsTheRunBeforeTheNextSpot()
	{
		WithAgis(f6 =>
		{
			Find(f6);
			lock(arcMap.Clicks) arcMap.Clicks.Clear();
			// Presses F12 from another thread once the first click is recorded, since the test
			// thread is inside PerformClick during the run.
			Thread f12 = new Thread(() =>
			{
				while(arcMap.Clicks.Count == 0) Thread.Sleep(5);
				Process.Start("xdotool", "keydown F12").WaitForExit();
			});
			f12.IsBackground = true;
			f12.Start();
			try
			{
				Get<Button>(f6, "butRun").PerformClick();
			}
			finally
			{
				Process.Start("xdotool", "keyup F12").WaitForExit();
			}
			Pump(300);
			// One or two clicks: the first one sets off the key press, and the second may already
			// be under way when F12 goes down.
			lock(arcMap.Clicks) Assert.InRange(arcMap.Clicks.Count, 1, 2);
		});
	}

	[Fact]
	public void Reset_GivesANewAreaAndEveryControlBackToItsStart()
	{
		WithAgis(f6 =>
		{
			Form7 old = Get<Form7>(f6, "f7");
			Type(f6, "posX", "300");
			Click(652, 302);
			Type(f6, "R", "10");
			Get<Button>(f6, "butReset").PerformClick();
			Pump(300);

			Form7 f7 = Get<Form7>(f6, "f7");
			Assert.NotSame(old, f7);
			Assert.True(old.IsDisposed);
			Assert.Equal(f7.Location.X.ToString(), Text(f6, "posX"));
			Assert.True(Get<TextBox>(f6, "posX").Enabled);
			Assert.False(Get<TextBox>(f6, "R").Enabled);
			Assert.Equal("0", Text(f6, "R"));
			Assert.Equal(0, Get<TrackBar>(f6, "rBar").Value);
			Assert.Equal("", Text(f6, "labBaseColor"));
			Assert.False(Get<Button>(f6, "butFindPixel").Enabled);
			Assert.Equal(Color.FromArgb(245, 15, 5), Win32APICall.GetDesktop().GetPixel(652, 302));
		});
	}
}
