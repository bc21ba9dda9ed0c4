using System;
using System.Runtime.InteropServices;
using System.Windows;

namespace MotionStudio.OscilloScope
{
    /// <summary>
    /// A native message box owned by a host window, shown in the host's language.
    /// </summary>
    public static class Win32MessageBox
    {
        /// <summary>
        /// WPF's button, image and result values are the Win32 ones, so they pass unchanged.
        /// </summary>
        public static MessageBoxResult Show(IntPtr owner, string text, string caption, MessageBoxButton button, MessageBoxImage icon, ushort languageId)
        {
            return (MessageBoxResult)MessageBoxEx(owner, text, caption, (uint)button | (uint)icon, languageId);
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int MessageBoxEx(IntPtr hWnd, string text, string caption, uint type, ushort languageId);
    }
}
