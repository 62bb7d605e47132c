/*
 * Declares the user32 FindWindow and SendMessage imports and a sequentially laid out struct that
 * is passed by reference as SendMessage's lParam to windows found by class name.
 */
using System;
using System.Runtime.InteropServices;

namespace CommLibrary
{
    [StructLayout(LayoutKind.Sequential)]
    public struct COPYDATASTRUCT
    {
        /// <summary>
        /// The receiving form switches on preWph to tell the kinds of event apart.
        /// </summary>
        public int preWph;
        public int preWpl;
        public int dLength;
        public IntPtr hData;
    }

    public class MessageHelper
    {
        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr FindWindow(string lpClassName, string lpWindowName);

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr SendMessage(IntPtr hWnd, int Msg, IntPtr wParam, ref COPYDATASTRUCT lParam);
    }
}
