/*
 * Registers a window class whose procedure is windowProc and creates one window of that class. It
 * hands each message to WndProc subscribers and then to DefWindowProc. Subscribers get only the
 * raw message number and parameters and must decode lParam themselves.
 */
using System;
using System.Runtime.InteropServices;

namespace CommLibrary
{
    /// <summary>
    /// lParam stays a raw pointer; FirmwareUpdateForm reads it as a COPYDATASTRUCT.
    /// </summary>
    public class MessageEventArgs : EventArgs
    {
        public int Message;
        public IntPtr wParam;
        public IntPtr lParam;
    }

    /// <summary>
    /// A hidden top-level window of class className, so that FindWindow finds it; every message
    /// it gets is raised as WndProc on the thread that made it.
    /// </summary>
    public class MessageReceiver
    {
        private delegate IntPtr WndProcDelegate(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Fields follow the Win32 WNDCLASS order. The delegate is marshalled as a function pointer
        /// and the strings as Unicode pointers.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct WNDCLASS
        {
            public uint style;
            public WndProcDelegate lpfnWndProc;
            public int cbClsExtra;
            public int cbWndExtra;
            public IntPtr hInstance;
            public IntPtr hIcon;
            public IntPtr hCursor;
            public IntPtr hbrBackground;
            public string lpszMenuName;
            public string lpszClassName;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern ushort RegisterClass(ref WNDCLASS lpWndClass);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateWindowEx(int dwExStyle, string lpClassName, string lpWindowName, int dwStyle,
            int x, int y, int nWidth, int nHeight, IntPtr hWndParent, IntPtr hMenu, IntPtr hInstance, IntPtr lpParam);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr DefWindowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        public event EventHandler<MessageEventArgs> WndProc;
        // Kept in a field so the collector does not free the procedure the window calls.
        private WndProcDelegate m_wndProc;

        public MessageReceiver(string className, string title)
        {
            m_wndProc = windowProc;
            WNDCLASS wc = new WNDCLASS();
            wc.lpfnWndProc = m_wndProc;
            // The module's hInstance is used both to register the class and to create the window,
            // because the class is looked up by name together with that instance.
            wc.hInstance = Marshal.GetHINSTANCE(typeof(MessageReceiver).Module);
            wc.lpszClassName = className;
            // The class must be registered before CreateWindowEx, which finds it by className.
            RegisterClass(ref wc);
            // Style 0 with no parent gives a top-level window of zero size that is never shown but
            // can be found by its class name.
            CreateWindowEx(0, className, title, 0, 0, 0, 0, 0, IntPtr.Zero, IntPtr.Zero, wc.hInstance, IntPtr.Zero);
        }

        private IntPtr windowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam)
        {
            // Subscribers run first and cannot stop default handling, so the value returned to the
            // sender always comes from DefWindowProc.
            WndProc?.Invoke(this, new MessageEventArgs { Message = msg, wParam = wParam, lParam = lParam });
            return DefWindowProc(hWnd, msg, wParam, lParam);
        }
    }
}
