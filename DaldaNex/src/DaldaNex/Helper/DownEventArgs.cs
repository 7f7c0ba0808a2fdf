/*
 * Event data carrying one untyped input object and one untyped return object.
 */
using System;

namespace DaldaNex.Helper
{
    public class DownEventArgs : EventArgs
    {
        public object CommonInputParas { get; set; }
        public object CommonReturnParas { get; set; }

    }
}
