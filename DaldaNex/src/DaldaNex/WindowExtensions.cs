/*
 * Flashes a WPF window's caption and taskbar button through the Win32 FlashWindowEx call, passing
 * a FLASHWINFO built from the window's handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace DaldaNex
{
    /// <summary>
    /// 任务栏闪烁
    /// </summary>
    public static class WindowExtensions
    {
        /// <summary>
        /// Sequential layout keeps the field order FlashWindowEx reads.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct FLASHWINFO
        {
            public uint cbSize;
            public IntPtr hwnd;
            public uint dwFlags;
            public uint uCount;
            public uint dwTimeout;
        }

        // FLASHW_ALL: caption and taskbar button.
        private const uint FLASHW_ALL = 3;

        [DllImport("user32.dll")]
        private static extern bool FlashWindowEx(ref FLASHWINFO pwfi);

        /// <summary>
        /// Flashes the window's caption and taskbar button count times.
        /// </summary>
        public static void FlashWindow(this Window window, int count)
        {
            FLASHWINFO info = new FLASHWINFO();
            // FlashWindowEx requires cbSize to hold the struct's own size.
            info.cbSize = (uint)Marshal.SizeOf(typeof(FLASHWINFO));
            // Handle is IntPtr.Zero until the window's native handle has been created.
            info.hwnd = new WindowInteropHelper(window).Handle;
            info.dwFlags = FLASHW_ALL;
            info.uCount = (uint)count;
            // A zero timeout makes flashes follow the system cursor blink rate.
            info.dwTimeout = 0;
            FlashWindowEx(ref info);
        }
    }
}
