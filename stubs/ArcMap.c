/* Stand-in for ArcMap, the host program: a window at the screen's top-left that shows the
   binary PPM (P6) map named on the command line and prints "click X Y" for each left-button
   press in it. */
#include <stdio.h>
#include <stdlib.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

static int number(FILE *f)
{
	int c, n = 0;
	while((c = fgetc(f)) == '#' || c == ' ' || c == '\t' || c == '\n' || c == '\r')
		if(c == '#') while((c = fgetc(f)) != '\n' && c != EOF);
	for(; c >= '0' && c <= '9'; c = fgetc(f)) n = n * 10 + c - '0';
	return n;
}

int main(int argc, char **argv)
{
	FILE *f = argc > 1 ? fopen(argv[1], "rb") : NULL;
	if(!f || fgetc(f) != 'P' || fgetc(f) != '6')
	{
		fprintf(stderr, "usage: ArcMap map.ppm (binary PPM, P6)\n");
		return 1;
	}
	int w = number(f), h = number(f);
	number(f);

	Display *d = XOpenDisplay(NULL);
	if(!d)
	{
		fprintf(stderr, "ArcMap: no display\n");
		return 1;
	}
	int s = DefaultScreen(d);
	Window win = XCreateSimpleWindow(d, RootWindow(d, s), 0, 0, w, h, 0, 0, 0);
	/* the server keeps the map's pixels, as Windows' compositor does, so that a window closed
	   just before a screenshot leaves no hole in it */
	XSetWindowAttributes a = { .backing_store = Always };
	XChangeWindowAttributes(d, win, CWBackingStore, &a);
	XStoreName(d, win, "ArcMap");
	XImage *img = XCreateImage(d, DefaultVisual(d, s), DefaultDepth(d, s), ZPixmap, 0, malloc(w * h * 4), w, h, 32, 0);
	for(int y = 0; y < h; y++)
		for(int x = 0; x < w; x++)
		{
			int r = fgetc(f), g = fgetc(f), b = fgetc(f);
			XPutPixel(img, x, y, r << 16 | g << 8 | b);
		}
	fclose(f);

	XSelectInput(d, win, ExposureMask | ButtonPressMask);
	XMapWindow(d, win);
	for(;;)
	{
		XEvent e;
		XNextEvent(d, &e);
		if(e.type == Expose)
			XPutImage(d, win, DefaultGC(d, s), img, 0, 0, 0, 0, w, h);
		else if(e.type == ButtonPress && e.xbutton.button == Button1)
		{
			printf("click %d %d\n", e.xbutton.x, e.xbutton.y);
			fflush(stdout);
		}
	}
}
