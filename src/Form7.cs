using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading;

namespace Agis
{
	/// <summary>
	/// Borderless frame marking the search area. It draws the part of Form6's screenshot that lies
	/// beneath it, so the area looks see-through.
	/// </summary>
	public class Form7 : System.Windows.Forms.Form
	{
		private Form6 f6 = null;

		// snímek s vyznačenými nalezenými pixely
		private Bitmap obraz = null;

		// nalezené body v souřadnicích obrazovky
		private List<Point> body = new List<Point>();

		/// <summary>
		/// Set by stop() and checked once before each point, so a stop takes effect before the next
		/// click, never between its down and up.
		/// </summary>
		private bool zastavit = false;

		public Form7(Form6 f6)
		{
			this.f6 = f6;
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Location = new System.Drawing.Point(400, 100);
			this.Size = new System.Drawing.Size(400, 300);
			this.ResizeRedraw = true;
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Bitmap bmp = obraz != null ? obraz : f6.myBitmap;
			if(bmp != null)
			{
				// The screenshot is in screen coordinates, so shifting it by -Left, -Top puts the
				// pixel under each point of the form at that point. At Location 400, 100, bitmap
				// pixel 400, 100 lands at client 0, 0.
				e.Graphics.DrawImage(bmp, new Rectangle(-Left, -Top, bmp.Width, bmp.Height));
			}
			// Width - 1 and Height - 1 keep the right and bottom edges inside the client area.
			e.Graphics.DrawRectangle(Pens.Red, 0, 0, Width - 1, Height - 1);
		}

		protected override void OnMove(EventArgs e)
		{
			base.OnMove(e);
			// A move changes which part of the screenshot lies beneath, so the form repaints.
			Invalidate();
		}

		protected override void OnMouseClick(MouseEventArgs e)
		{
			base.OnMouseClick(e);
			// bez ArcMap (a tedy bez snímku) není z čeho barvu vzít
			if(e.Button == MouseButtons.Left && f6.myBitmap != null)
			{
				Point p = PointToScreen(e.Location);
				f6.setBaseColor(p.X, p.Y);
			}
		}

		#region Vyhledání pixelů
		/// <summary>
		/// A pixel matches when each channel differs from c by no more than its tolerance.
		/// Non-numeric r, g or b makes int.Parse throw. Intersect clips the area to the screenshot,
		/// and an area wholly off it finds nothing.
		/// </summary>
		public void findAndPaint(Color c, string r, string g, string b)
		{
			int tR = int.Parse(r), tG = int.Parse(g), tB = int.Parse(b);
			Rectangle oblast = Rectangle.Intersect(new Rectangle(Location, Size), new Rectangle(Point.Empty, f6.myBitmap.Size));

			// Marks go on a copy, so the loop still reads the unmarked screenshot.
			obraz = new Bitmap(f6.myBitmap);
			body = new List<Point>();
			// x is the outer loop, so body is ordered by x, then y. upravaPole and run keep this
			// order.
			for(int x = oblast.Left; x < oblast.Right; x++)
			{
				for(int y = oblast.Top; y < oblast.Bottom; y++)
				{
					Color p = f6.myBitmap.GetPixel(x, y);
					if(Math.Abs(p.R - c.R) <= tR && Math.Abs(p.G - c.G) <= tG && Math.Abs(p.B - c.B) <= tB)
					{
						body.Add(new Point(x, y));
						obraz.SetPixel(x, y, Color.Magenta);
					}
				}
			}
			Refresh();
		}

		// každá skupina dotýkajících se pixelů se nahradí jejím středem
		public void upravaPole()
		{
			// Removing a point from this set marks it visited, so each point falls into exactly
			// one group.
			HashSet<Point> zbyva = new HashSet<Point>(body);
			List<Point> stredy = new List<Point>();
			foreach(Point start in body)
			{
				if(!zbyva.Remove(start)) continue;
				Stack<Point> zasobnik = new Stack<Point>();
				zasobnik.Push(start);
				// long keeps the coordinate sums of a large group from overflowing.
				long sx = 0, sy = 0, n = 0;
				while(zasobnik.Count > 0)
				{
					Point p = zasobnik.Pop();
					sx += p.X;
					sy += p.Y;
					n++;
					// All eight neighbours count, diagonals included, so squares touching only at
					// a corner form one group.
					for(int dx = -1; dx <= 1; dx++)
					{
						for(int dy = -1; dy <= 1; dy++)
						{
							Point q = new Point(p.X + dx, p.Y + dy);
							if(zbyva.Remove(q)) zasobnik.Push(q);
						}
					}
				}
				// Division truncates, and n is at least 1 because start itself is counted. Squares
				// 700..702 × 150..152 and 703..705 × 153..155 give sums 12645 and 2745 over 18
				// points, so the centre is 702, 152.
				stredy.Add(new Point((int)(sx / n), (int)(sy / n)));
			}
			body = stredy;
		}
		#endregion

		#region Spuštění klikání
		public void run(object o)
		{
			// Cleared on entry, so a stop() before run has no effect.
			zastavit = false;
			foreach(Point p in body)
			{
				// The high bit is set only while the key is down at this call, so a press released
				// between points is not seen.
				if((Win32APICall.GetAsyncKeyState((int)Keys.F12) & 0x8000) != 0) f6.setClickKey(Keys.F12);
				if(zastavit) break;

				Win32APICall.SetCursorPos(p.X, p.Y);
				Win32APICall.mouse_event(Win32APICall.MOUSEEVENTF_LEFTDOWN, 0, 0, 0, 0);
				Win32APICall.mouse_event(Win32APICall.MOUSEEVENTF_LEFTUP, 0, 0, 0, 0);
				// n points take at least n × 200 ms.
				Thread.Sleep(200);
			}
		}

		public void stop()
		{
			zastavit = true;
		}
		#endregion
	}
}
