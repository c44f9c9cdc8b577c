/* Stand-in for the two user32.dll calls the control makes (built as libuser32.so, where Mono looks
 * for it), on X11 as Mono's Windows Forms draws there: FindWindow by title, EndDialog by asking the
 * window to close. */
#include <stdlib.h>
#include <string.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>

static Window find_titled(Display *display, Window window, Atom name, Atom utf8, const char *title)
{
    Atom type;
    int format;
    unsigned long count, left;
    unsigned char *value = NULL;
    Window root, parent, *children = NULL, found = 0;
    unsigned int n;

    if (XGetWindowProperty(display, window, name, 0, 1024, False, utf8, &type, &format, &count, &left, &value) == Success && value) {
        if (type == utf8 && strlen(title) == count && memcmp(value, title, count) == 0)
            found = window;
        XFree(value);
    }
    if (!found && XQueryTree(display, window, &root, &parent, &children, &n)) {
        for (unsigned int i = 0; i < n && !found; i++)
            found = find_titled(display, children[i], name, utf8, title);
        if (children)
            XFree(children);
    }
    return found;
}

/* The window whose _NET_WM_NAME is title, else 0; the class is not looked at. */
void *FindWindow(const char *class_name, const char *title)
{
    Display *display = XOpenDisplay(NULL);
    Window found = 0;
    (void)class_name;
    if (!display)
        return NULL;
    if (title)
        found = find_titled(display, DefaultRootWindow(display), XInternAtom(display, "_NET_WM_NAME", False),
                            XInternAtom(display, "UTF8_STRING", False), title);
    XCloseDisplay(display);
    return (void *)found;
}

/* Sends the window WM_DELETE_WINDOW, as a window manager does when a person closes it. */
int EndDialog(void *hwnd, void **result)
{
    Display *display = XOpenDisplay(NULL);
    XEvent event;
    Status sent;
    *result = NULL;
    if (!display)
        return 0;
    memset(&event, 0, sizeof event);
    event.xclient.type = ClientMessage;
    event.xclient.window = (Window)hwnd;
    event.xclient.message_type = XInternAtom(display, "WM_PROTOCOLS", False);
    event.xclient.format = 32;
    event.xclient.data.l[0] = XInternAtom(display, "WM_DELETE_WINDOW", False);
    event.xclient.data.l[1] = CurrentTime;
    sent = XSendEvent(display, (Window)hwnd, False, NoEventMask, &event);
    XCloseDisplay(display);
    return sent != 0;
}
