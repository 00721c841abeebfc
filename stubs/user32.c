/*
 * Stand-in for the user32.dll calls of FileBrowserControl (not part of the program).
 * Mono loads it through the dllmap in FileBrowserDLL.dll.config. There is no clipboard
 * viewer chain here: the control is the only viewer, so it has no next viewer to hand
 * messages to, and Mono's TreeView takes no WM_VSCROLL. GetKeyState asks the X server
 * the program shows on which keys are held, as Windows does.
 */
#include <X11/Xlib.h>
#include <X11/keysym.h>

#define VK_CONTROL	0x11
#define VK_LCONTROL	0xA2
#define VK_RCONTROL	0xA3

/* No next viewer in the chain. */
int SetClipboardViewer(int hWndNewViewer)
{
	return 0;
}

int ChangeClipboardChain(void *hWndRemove, void *hWndNewNext)
{
	return 1;
}

/* No other viewer to pass messages to, and no scrolling by message. */
int SendMessage(void *hWnd, int wMsg, void *wParam, void *lParam)
{
	return 0;
}

static int held(Display *display, char keys[32], KeySym keysym)
{
	KeyCode code = XKeysymToKeycode(display, keysym);
	return code != 0 && (keys[code / 8] & (1 << (code % 8))) != 0;
}

/* The high bit is set while the key is held, otherwise 0. */
int GetKeyState(int nVirtKey)
{
	static Display *display;
	char keys[32];
	int left, right;

	if (display == NULL && (display = XOpenDisplay(NULL)) == NULL)
		return 0;
	XQueryKeymap(display, keys);
	left = held(display, keys, XK_Control_L);
	right = held(display, keys, XK_Control_R);
	switch (nVirtKey)
	{
	case VK_CONTROL:
		return (left || right) ? (short)0x8000 : 0;
	case VK_LCONTROL:
		return left ? (short)0x8000 : 0;
	case VK_RCONTROL:
		return right ? (short)0x8000 : 0;
	default:
		return 0;
	}
}
