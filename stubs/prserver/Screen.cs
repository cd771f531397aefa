// Stands in for prserver.exe (see Imaging.cs): how a screen window reaches the client's window. The
// client names its window (an X window under Mono); the server puts a window of its own inside it,
// the same size, which takes no input (the client's window keeps the mouse and keys) and which the
// client does not paint, and draws the screen window's picture into it whenever something changed
// or it was exposed. Without an X display (no DISPLAY) nothing is drawn.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using Toolkit.Server;

namespace Imaging
{
    public static class Screen
    {
        private const string X11 = "libX11.so.6";
        [DllImport(X11)] private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport(X11)] private static extern int XDefaultScreen(IntPtr display);
        [DllImport(X11)] private static extern IntPtr XDefaultVisual(IntPtr display, int screen);
        [DllImport(X11)] private static extern int XDefaultDepth(IntPtr display, int screen);
        [DllImport(X11)] private static extern IntPtr XCreateSimpleWindow(IntPtr display, IntPtr parent, int x, int y, uint width, uint height, uint border, UIntPtr borderPixel, UIntPtr background);
        [DllImport(X11)] private static extern int XSelectInput(IntPtr display, IntPtr window, IntPtr mask);
        [DllImport(X11)] private static extern int XMapWindow(IntPtr display, IntPtr window);
        [DllImport(X11)] private static extern int XResizeWindow(IntPtr display, IntPtr window, uint width, uint height);
        [DllImport(X11)] private static extern int XDestroyWindow(IntPtr display, IntPtr window);
        [DllImport(X11)] private static extern int XGetGeometry(IntPtr display, IntPtr drawable, out IntPtr root, out int x, out int y, out uint width, out uint height, out uint border, out uint depth);
        [DllImport(X11)] private static extern IntPtr XCreateGC(IntPtr display, IntPtr drawable, UIntPtr mask, IntPtr values);
        [DllImport(X11)] private static extern IntPtr XCreateImage(IntPtr display, IntPtr visual, uint depth, int format, int offset, IntPtr data, uint width, uint height, int pad, int bytesPerLine);
        [DllImport(X11)] private static extern int XPutImage(IntPtr display, IntPtr drawable, IntPtr gc, IntPtr image, int sx, int sy, int dx, int dy, uint width, uint height);
        [DllImport(X11)] private static extern int XDestroyImage(IntPtr image);
        [DllImport(X11)] private static extern int XPending(IntPtr display);
        [DllImport(X11)] private static extern int XNextEvent(IntPtr display, byte[] evt);
        [DllImport(X11)] private static extern int XFlush(IntPtr display);
        [DllImport(X11)] private static extern int XSync(IntPtr display, bool discard);
        private delegate int ErrorHandler(IntPtr display, IntPtr error);
        [DllImport(X11)] private static extern IntPtr XSetErrorHandler(ErrorHandler handler);

        private const int Expose = 12, ExposureMask = 1 << 15, ZPixmap = 2;

        /// <summary>The server's window inside a client window, and what it last drew.</summary>
        private sealed class Pane
        {
            public IntPtr parent, child, gc;
            public uint width, height;
            public int drawn = -1;
            public bool exposed;
        }

        private static IntPtr display;
        private static ErrorHandler ignore;

        /// <summary>Starts drawing the server's screen windows (on a thread of its own).</summary>
        public static void Start(Server server)
        {
            if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("DISPLAY"))) return;
            try { display = XOpenDisplay(IntPtr.Zero); }
            catch (Exception e) { server.Log("no X: " + e.Message); return; }
            if (display == IntPtr.Zero) return;
            // a client window that went away makes requests about it fail: ignore those errors
            ignore = (d, e) => 0;
            XSetErrorHandler(ignore);
            new Thread(() => Run(server)) { IsBackground = true, Name = "screen" }.Start();
        }

        private static void Run(Server server)
        {
            Dictionary<ScreenWindow, Pane> panes = new Dictionary<ScreenWindow, Pane>();
            byte[] evt = new byte[192];
            for (;;)
            {
                while (XPending(display) > 0)
                {
                    XNextEvent(display, evt);
                    if (BitConverter.ToInt32(evt, 0) != Expose) continue;
                    IntPtr window = (IntPtr)BitConverter.ToInt64(evt, 32);
                    foreach (Pane p in panes.Values) if (p.child == window) p.exposed = true;
                }
                int changes = Volatile.Read(ref server.changes);
                List<ScreenWindow> windows = new List<ScreenWindow>();
                foreach (ServerObject o in server.Objects()) if (o is ScreenWindow) windows.Add((ScreenWindow)o);
                foreach (ScreenWindow sw in new List<ScreenWindow>(panes.Keys))
                {
                    Pane p = panes[sw];
                    if (windows.Contains(sw) && sw.window != 0 && (IntPtr)sw.window == p.parent) continue;
                    XDestroyWindow(display, p.child);
                    panes.Remove(sw);
                }
                foreach (ScreenWindow sw in windows)
                {
                    if (sw.window == 0) continue;
                    Pane p;
                    IntPtr root;
                    int x, y;
                    uint w, h, border, depth;
                    if (XGetGeometry(display, (IntPtr)sw.window, out root, out x, out y, out w, out h, out border, out depth) == 0) continue;
                    if (!panes.TryGetValue(sw, out p))
                    {
                        p = new Pane { parent = (IntPtr)sw.window, width = w, height = h };
                        p.child = XCreateSimpleWindow(display, p.parent, 0, 0, Math.Max(1, w), Math.Max(1, h), 0, UIntPtr.Zero, UIntPtr.Zero);
                        XSelectInput(display, p.child, (IntPtr)ExposureMask);
                        XMapWindow(display, p.child);
                        p.gc = XCreateGC(display, p.child, UIntPtr.Zero, IntPtr.Zero);
                        panes[sw] = p;
                    }
                    else if (w != p.width || h != p.height)
                    {
                        p.width = w;
                        p.height = h;
                        XResizeWindow(display, p.child, Math.Max(1, w), Math.Max(1, h));
                        p.drawn = -1;
                    }
                    if (p.drawn == changes && !p.exposed) continue;
                    p.drawn = changes;
                    p.exposed = false;
                    sw.width = (int)Math.Max(1, w);
                    sw.height = (int)Math.Max(1, h);
                    Draw(p, ScreenWindow.Render(sw, (int)Math.Max(1, w), (int)Math.Max(1, h)));
                }
                XFlush(display);
                Thread.Sleep(40);
            }
        }

        private static void Draw(Pane p, int[] rgb)
        {
            int width = (int)Math.Max(1, p.width), height = (int)Math.Max(1, p.height);
            // a 24-bit true colour picture of 32-bit pixels, as the X server's default visual takes it
            IntPtr data = Marshal.AllocHGlobal(rgb.Length * 4);
            Marshal.Copy(rgb, 0, data, rgb.Length);
            int screen = XDefaultScreen(display);
            IntPtr image = XCreateImage(display, XDefaultVisual(display, screen), (uint)XDefaultDepth(display, screen), ZPixmap, 0, data, (uint)width, (uint)height, 32, width * 4);
            if (image == IntPtr.Zero)
            {
                Marshal.FreeHGlobal(data);
                return;
            }
            XPutImage(display, p.child, p.gc, image, 0, 0, 0, 0, (uint)width, (uint)height);
            XDestroyImage(image);                                                // frees the pixels too
        }
    }
}
