/*
 * Wraps user32 calls that move the cursor, press and release the left mouse button and poll a
 * key's state, and captures the primary screen into a new Bitmap that the caller owns and should
 * dispose.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace Agis
{
	public class Win32APICall
	{
		public const int MOUSEEVENTF_LEFTDOWN = 0x0002;
		public const int MOUSEEVENTF_LEFTUP = 0x0004;

		[DllImport("user32.dll")]
		public static extern bool SetCursorPos(int x, int y);

		[DllImport("user32.dll")]
		public static extern void mouse_event(int dwFlags, int dx, int dy, int dwData, int dwExtraInfo);

		[DllImport("user32.dll")]
		public static extern short GetAsyncKeyState(int vKey);

		// snímek celé primární obrazovky
		public static Bitmap GetDesktop()
		{
			Rectangle r = Screen.PrimaryScreen.Bounds;
			Bitmap bmp = new Bitmap(r.Width, r.Height);
			using(Graphics g = Graphics.FromImage(bmp))
			{
				g.CopyFromScreen(r.Location, Point.Empty, r.Size);
			}
			return bmp;
		}
	}
}
