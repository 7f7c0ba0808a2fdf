/*
 * Moves the hosted Windows Forms child window with one asynchronous SetWindowPos call that keeps
 * its z-order and activation unchanged.
 */
using System;
using System.Windows;
using System.Windows.Forms.Integration;

namespace DaldaNex.Controls
{
    public class NoFlickerWindowsHost : WindowsFormsHost
    {
        protected override void OnWindowPositionChanged(Rect rcBoundingBox)
        {
            // The handle is zero before the child window exists, so there is nothing to move yet;
            // the base implementation is never called.
            if (this.Handle != IntPtr.Zero)
            {
                NativeMethods.SetWindowPos(this.Handle, IntPtr.Zero,
                    (int)rcBoundingBox.X, (int)rcBoundingBox.Y, (int)rcBoundingBox.Width, (int)rcBoundingBox.Height,
                    (uint)(SWP.ASYNCWINDOWPOS | SWP.NOACTIVATE | SWP.NOZORDER));
            }
        }
    }
}
