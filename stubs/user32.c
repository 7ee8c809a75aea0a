/* Stand-in for Windows' user32.dll: the few calls that Agis makes, done on the X display
   through Xlib and XTest. Mono loads it as libuser32.so. */
#include <X11/Xlib.h>
#include <X11/keysym.h>
#include <X11/extensions/XTest.h>

#define MOUSEEVENTF_LEFTDOWN 0x0002
#define MOUSEEVENTF_LEFTUP 0x0004

static Display *dpy;

static Display *display(void)
{
	if(!dpy) dpy = XOpenDisplay(NULL);
	return dpy;
}

int GetSystemMetrics(int nIndex)
{
	Display *d = display();
	switch(nIndex)
	{
		case 0: return DisplayWidth(d, DefaultScreen(d));
		case 1: return DisplayHeight(d, DefaultScreen(d));
		default: return 0;
	}
}

int SetForegroundWindow(Window hWnd)
{
	if(!hWnd) return 0;
	XRaiseWindow(display(), hWnd);
	XFlush(dpy);
	return 1;
}

int SetCursorPos(int x, int y)
{
	Display *d = display();
	XWarpPointer(d, None, DefaultRootWindow(d), 0, 0, 0, 0, x, y);
	XFlush(d);
	return 1;
}

void mouse_event(unsigned int dwFlags, unsigned int dx, unsigned int dy, unsigned int dwData, unsigned int dwExtraInfo)
{
	Display *d = display();
	if(dwFlags & MOUSEEVENTF_LEFTDOWN) XTestFakeButtonEvent(d, 1, True, CurrentTime);
	if(dwFlags & MOUSEEVENTF_LEFTUP) XTestFakeButtonEvent(d, 1, False, CurrentTime);
	XFlush(d);
}

/* vKey: one of F1..F24 (0x70..0x87), as Agis asks for F12 */
short GetAsyncKeyState(int vKey)
{
	Display *d = display();
	char keys[32];
	KeyCode k = XKeysymToKeycode(d, XK_F1 + vKey - 0x70);
	XQueryKeymap(d, keys);
	return k && (keys[k / 8] & (1 << (k % 8))) ? (short)0x8000 : 0;
}
