/*
 * Declares the winmm wave-in and wave-out functions and structures, plus helpers that build a PCM
 * format and keep headers in unmanaged memory. WaveIn and WaveOut open a device with PcmFormat and
 * a callback. For each buffer they call AllocHeader, prepare the header, hand it to the driver and
 * poll its flags through ReadHeader, then unprepare it and call FreeHeader.
 */
using System;
using System.Runtime.InteropServices;

namespace DaldaNex.Media.Wave.Native
{
    /// <summary>
    /// winmm wave-in/wave-out functions and structures used by WaveIn and WaveOut.
    /// </summary>
    internal static class WavMethods
    {
        /// <summary>
        /// The success code of winmm calls; WaveIn and WaveOut compare the results of open and
        /// write against it.
        /// </summary>
        public const int MMSYSERR_NOERROR = 0;
        /// <summary>
        /// Tells the open call that the callback argument is a function to invoke, here the
        /// delegate passed in.
        /// </summary>
        public const int CALLBACK_FUNCTION = 0x00030000;
        public const int WAVE_FORMAT_PCM = 1;
        /// <summary>
        /// Bit the driver sets in WAVEHDR.dwFlags once it is done with a buffer; it is tested to
        /// find which queued headers can be reused or freed.
        /// </summary>
        public const int WHDR_DONE = 0x00000001;
        /// <summary>
        /// Callback messages checked by WaveIn (a buffer was recorded) and by WaveOut (a buffer was
        /// played).
        /// </summary>
        public const int WIM_DATA = 0x3C0;
        public const int WOM_DONE = 0x3BD;

        /// <summary>
        /// Pack = 2 keeps the layout at 18 bytes (2+2+4+4+2+2+2), as winmm expects; default packing
        /// would pad it to 20.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, Pack = 2)]
        public struct WAVEFORMATEX
        {
            public ushort wFormatTag;
            public ushort nChannels;
            public uint nSamplesPerSec;
            public uint nAvgBytesPerSec;
            public ushort nBlockAlign;
            public ushort wBitsPerSample;
            public ushort cbSize;
        }

        /// <summary>
        /// The field order must match the native header; the IntPtr fields make its size differ
        /// between 32- and 64-bit processes, which is why HeaderSize is computed.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct WAVEHDR
        {
            public IntPtr lpData;
            public uint dwBufferLength;
            public uint dwBytesRecorded;
            public IntPtr dwUser;
            public uint dwFlags;
            public uint dwLoops;
            public IntPtr lpNext;
            public IntPtr reserved;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WAVEINCAPS
        {
            public ushort wMid;
            public ushort wPid;
            public uint vDriverVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szPname;
            public uint dwFormats;
            public ushort wChannels;
            public ushort wReserved1;
        }

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct WAVEOUTCAPS
        {
            public ushort wMid;
            public ushort wPid;
            public uint vDriverVersion;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
            public string szPname;
            public uint dwFormats;
            public ushort wChannels;
            public ushort wReserved1;
            public uint dwSupport;
        }

        [DllImport("winmm.dll")]
        public static extern int waveInGetNumDevs();
        /// <summary>
        /// The W entry point with the Unicode charset matches the Unicode string layout of
        /// WAVEINCAPS.
        /// </summary>
        [DllImport("winmm.dll", EntryPoint = "waveInGetDevCapsW", CharSet = CharSet.Unicode)]
        public static extern int waveInGetDevCaps(IntPtr uDeviceID, ref WAVEINCAPS pwic, int cbwic);
        /// <summary>
        /// The delegate becomes a native function pointer, so the caller must keep the delegate
        /// referenced until the device closes, as WaveIn does with a field.
        /// </summary>
        [DllImport("winmm.dll")]
        public static extern int waveInOpen(out IntPtr hWaveIn, int uDeviceID, ref WAVEFORMATEX lpFormat, waveInProc dwCallback, IntPtr dwInstance, int dwFlags);
        [DllImport("winmm.dll")]
        public static extern int waveInPrepareHeader(IntPtr hWaveIn, IntPtr lpWaveInHdr, int uSize);
        [DllImport("winmm.dll")]
        public static extern int waveInUnprepareHeader(IntPtr hWaveIn, IntPtr lpWaveInHdr, int uSize);
        [DllImport("winmm.dll")]
        public static extern int waveInAddBuffer(IntPtr hWaveIn, IntPtr lpWaveInHdr, int uSize);
        [DllImport("winmm.dll")]
        public static extern int waveInStart(IntPtr hWaveIn);
        [DllImport("winmm.dll")]
        public static extern int waveInReset(IntPtr hWaveIn);
        [DllImport("winmm.dll")]
        public static extern int waveInClose(IntPtr hWaveIn);

        [DllImport("winmm.dll")]
        public static extern int waveOutGetNumDevs();
        [DllImport("winmm.dll", EntryPoint = "waveOutGetDevCapsW", CharSet = CharSet.Unicode)]
        public static extern int waveOutGetDevCaps(IntPtr uDeviceID, ref WAVEOUTCAPS pwoc, int cbwoc);
        [DllImport("winmm.dll")]
        public static extern int waveOutOpen(out IntPtr hWaveOut, int uDeviceID, ref WAVEFORMATEX lpFormat, waveOutProc dwCallback, IntPtr dwInstance, int dwFlags);
        [DllImport("winmm.dll")]
        public static extern int waveOutPrepareHeader(IntPtr hWaveOut, IntPtr lpWaveOutHdr, int uSize);
        [DllImport("winmm.dll")]
        public static extern int waveOutUnprepareHeader(IntPtr hWaveOut, IntPtr lpWaveOutHdr, int uSize);
        [DllImport("winmm.dll")]
        public static extern int waveOutWrite(IntPtr hWaveOut, IntPtr lpWaveOutHdr, int uSize);
        [DllImport("winmm.dll")]
        public static extern int waveOutReset(IntPtr hWaveOut);
        [DllImport("winmm.dll")]
        public static extern int waveOutClose(IntPtr hWaveOut);

        /// <summary>
        /// PCM format of the given rate, sample size and channel count.
        /// </summary>
        public static WAVEFORMATEX PcmFormat(int samplesPerSec, int bitsPerSample, int channels)
        {
            WAVEFORMATEX format = new WAVEFORMATEX();
            format.wFormatTag = WAVE_FORMAT_PCM;
            format.nChannels = (ushort)channels;
            format.nSamplesPerSec = (uint)samplesPerSec;
            format.wBitsPerSample = (ushort)bitsPerSample;
            // Bytes per sample frame: 2 channels of 16 bits give 2*16/8 = 4, and at 44100 samples
            // per second nAvgBytesPerSec becomes 176400.
            format.nBlockAlign = (ushort)(channels * bitsPerSample / 8);
            format.nAvgBytesPerSec = (uint)(samplesPerSec * format.nBlockAlign);
            format.cbSize = 0;
            return format;
        }

        /// <summary>
        /// A header with its own data buffer, both in unmanaged memory, because the driver uses
        /// them after the call that hands them over has returned.
        /// </summary>
        public static IntPtr AllocHeader(int size)
        {
            // The data buffer is not cleared; dwFlags and the other header fields start at zero.
            WAVEHDR header = new WAVEHDR();
            header.lpData = Marshal.AllocHGlobal(size);
            header.dwBufferLength = (uint)size;
            IntPtr pHeader = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(WAVEHDR)));
            // false because the target memory is newly allocated and holds no earlier structure to
            // release.
            Marshal.StructureToPtr(header, pHeader, false);
            return pHeader;
        }

        /// <summary>
        /// Frees the data buffer named in the header, then the header itself; call it only after
        /// unprepare, because the driver may use both until then.
        /// </summary>
        public static void FreeHeader(IntPtr pHeader)
        {
            WAVEHDR header = (WAVEHDR)Marshal.PtrToStructure(pHeader, typeof(WAVEHDR));
            Marshal.FreeHGlobal(header.lpData);
            Marshal.FreeHGlobal(pHeader);
        }

        /// <summary>
        /// Returns a copy taken at this moment, so polling dwFlags needs a fresh read each time,
        /// and changes to the copy never reach unmanaged memory.
        /// </summary>
        public static WAVEHDR ReadHeader(IntPtr pHeader)
        {
            return (WAVEHDR)Marshal.PtrToStructure(pHeader, typeof(WAVEHDR));
        }

        /// <summary>
        /// Passed as the uSize argument of every prepare, add, write and unprepare call.
        /// </summary>
        public static int HeaderSize
        {
            get { return Marshal.SizeOf(typeof(WAVEHDR)); }
        }
    }
}
