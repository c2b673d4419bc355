/* Stand-in for Windows' user32.dll. The companion windows named in ZENROLIO_STUB_WINDOWS (comma-separated class names or
   titles) exist only as handles whose received messages go to the stand-in log. Mono's own windows, in this process or
   another, are found by title on the X display and reached by X client messages that Mono's XplatUIX11 dispatches as
   posted messages; WM_COPYDATA data travels in a file every process maps at the same address. */
#define _GNU_SOURCE
#include <X11/Xlib.h>
#include <fcntl.h>
#include <stdint.h>
#include <string.h>
#include <sys/mman.h>
#include <unistd.h>
#include "stublog.h"

#define WM_COPYDATA 0x4A
/* Companion handles are COMPANION + index, above any X resource id (those stay below 2^29). */
#define COMPANION 0x40000000
/* An X client message carries 32-bit values, so the shared address lies below 2^31. */
#define SHARED ((void *)0x5a000000)
#define SHARED_SIZE 65536

typedef struct { uintptr_t dwData; uint32_t cbData; void *lpData; } COPYDATASTRUCT;

static COPYDATASTRUCT *shared;

__attribute__((constructor)) static void map_shared(void)
{
	char path[256];
	const char *display = getenv("DISPLAY");
	int fd;
	void *p;
	snprintf(path, sizeof path, "/tmp/zenrolio-user32-%d%s", (int)getuid(), display ? display : "");
	fd = open(path, O_RDWR | O_CREAT, 0600);
	if (fd < 0)
		return;
	if (ftruncate(fd, SHARED_SIZE) == 0) {
		p = mmap(SHARED, SHARED_SIZE, PROT_READ | PROT_WRITE, MAP_SHARED | MAP_FIXED_NOREPLACE, fd, 0);
		if (p == SHARED)
			shared = p;
		else if (p != MAP_FAILED)
			munmap(p, SHARED_SIZE);
	}
	close(fd);
}

/* The handle of the companion called name, or else the name of handle h copied into out. */
static intptr_t companion(const char *name, intptr_t h, char *out)
{
	const char *p = getenv("ZENROLIO_STUB_WINDOWS");
	intptr_t i;
	for (i = COMPANION; p && *p; i++) {
		size_t len = strcspn(p, ",");
		if (name ? strlen(name) == len && !strncmp(p, name, len) : i == h) {
			if (out)
				snprintf(out, 256, "%.*s", (int)len, p);
			return i;
		}
		p += len + (p[len] == ',');
	}
	return 0;
}

static int ignore_error(Display *d, XErrorEvent *e)
{
	return 0;
}

static Display *display(void)
{
	static Display *d;
	if (!d)
		d = XOpenDisplay(NULL);
	return d;
}

/* Mono names a window's outer X window; its handle is the client window inside. */
static Window find(Display *d, Window w, const char *title)
{
	Window root, parent, *children = NULL, found = 0;
	unsigned int n = 0, i;
	char *name = NULL;
	int named = XFetchName(d, w, &name) && name && !strcmp(name, title);
	XFree(name);
	if (XQueryTree(d, w, &root, &parent, &children, &n))
		for (i = 0; i < n && !found; i++)
			found = named ? children[i] : find(d, children[i], title);
	XFree(children);
	return found ? found : named ? w : 0;
}

intptr_t FindWindow(const char *className, const char *windowName)
{
	Display *d = display();
	XErrorHandler old;
	Window w;
	intptr_t h = className ? companion(className, 0, NULL) : windowName ? companion(windowName, 0, NULL) : 0;
	if (h || className || !windowName || !d)
		return h;
	old = XSetErrorHandler(ignore_error);
	w = find(d, DefaultRootWindow(d), windowName);
	XSync(d, False);
	XSetErrorHandler(old);
	return w;
}

intptr_t FindWindowEx(intptr_t parent, intptr_t childAfter, const char *className, const char *windowName)
{
	return FindWindow(className, windowName);
}

int PostMessage(intptr_t hwnd, int msg, int wParam, int lParam)
{
	char name[256];
	Display *d = display();
	XErrorHandler old;
	XEvent e;
	int sent;
	if (companion(NULL, hwnd, name)) {
		stub_log("%s PostMessage %d %d %d", name, msg, wParam, lParam);
		return 1;
	}
	if (!d)
		return 0;
	memset(&e, 0, sizeof e);
	e.xclient.type = ClientMessage;
	e.xclient.window = hwnd;
	e.xclient.format = 32;
	e.xclient.message_type = XInternAtom(d, "_SWF_PostMessageAtom", False);
	e.xclient.data.l[0] = hwnd;
	e.xclient.data.l[1] = msg;
	e.xclient.data.l[2] = wParam;
	e.xclient.data.l[3] = lParam;
	old = XSetErrorHandler(ignore_error);
	sent = XSendEvent(d, hwnd, False, 0, &e);
	XSync(d, False);
	XSetErrorHandler(old);
	return sent != 0;
}

/* A message to another process can't be answered, so it is posted and the result is 0. */
intptr_t SendMessage(intptr_t hwnd, unsigned int msg, intptr_t wParam, intptr_t lParam)
{
	char name[256];
	COPYDATASTRUCT *data = (COPYDATASTRUCT *)lParam;
	if (companion(NULL, hwnd, name)) {
		if (msg == WM_COPYDATA)
			stub_log("%s WM_COPYDATA %.*s", name, (int)data->cbData, (char *)data->lpData);
		else
			stub_log("%s SendMessage %u %ld %ld", name, msg, (long)wParam, (long)lParam);
		return 0;
	}
	if (msg == WM_COPYDATA) {
		if (!shared)
			return 0;
		shared->dwData = data->dwData;
		shared->cbData = data->cbData < SHARED_SIZE - sizeof *shared ? data->cbData : SHARED_SIZE - sizeof *shared;
		shared->lpData = shared + 1;
		memcpy(shared + 1, data->lpData, shared->cbData);
		lParam = (intptr_t)shared;
	}
	PostMessage(hwnd, msg, wParam, lParam);
	return 0;
}

intptr_t SendMessageTimeout(intptr_t hwnd, unsigned int msg, intptr_t wParam, intptr_t lParam, unsigned int flags, unsigned int timeout, intptr_t *result)
{
	intptr_t r = SendMessage(hwnd, msg, wParam, lParam);
	if (result)
		*result = r;
	return 1;
}

int SetForegroundWindow(intptr_t hwnd)
{
	return 1;
}

int AllowSetForegroundWindow(int processId)
{
	return 1;
}

intptr_t SetFocus(intptr_t hwnd)
{
	return 0;
}

int GetWindowThreadProcessId(intptr_t hwnd, int *processId)
{
	*processId = 0;
	return 0;
}
