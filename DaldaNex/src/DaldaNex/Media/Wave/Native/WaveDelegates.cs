/*
 * Callback shapes for native wave input and output, taking a handle, a message code and integers.
 */
using System;

namespace DaldaNex.Media.Wave.Native
{
    internal delegate void waveInProc(IntPtr hdrvr, int uMsg, int dwUser, int dwParam1, int dwParam2);
    internal delegate void waveOutProc(IntPtr hdrvr, int uMsg, int dwUser, int dwParam1, int dwParam2);
}
