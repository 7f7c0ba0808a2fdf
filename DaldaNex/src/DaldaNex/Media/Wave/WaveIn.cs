using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using DaldaNex.Media.Wave.Native;

namespace DaldaNex.Media.Wave
{
    /// <summary>
    /// A wave-in (recording) device of this machine.
    /// </summary>
    public class WavInDevice
    {
        internal WavInDevice(int index, string name, int channels)
        {
            Index = index;
            Name = name;
            Channels = channels;
        }

        public int Index { get; private set; }
        public string Name { get; private set; }
        public int Channels { get; private set; }
    }

    /// <summary>
    /// Records PCM audio from a wave-in device and raises BufferFull with each filled buffer.
    /// </summary>
    public class WaveIn : IDisposable
    {
        private const int BufferCount = 5;

        private IntPtr _handle = IntPtr.Zero;
        private int _bufferSize;
        private bool _isRecording = false;
        // Buffers handed to the driver, oldest first; the driver fills them in this order.
        private Queue<IntPtr> _buffers = new Queue<IntPtr>();
        private object _lock = new object();
        // Kept in a field so the callback is not collected while the device is open.
        private waveInProc _callback;

        /// <summary>
        /// Raised on a pool thread with the recorded bytes of one buffer.
        /// </summary>
        public event BufferFullHandler BufferFull;

        /// <summary>
        /// 本机的录音设备
        /// </summary>
        public static WavInDevice[] Devices
        {
            get
            {
                List<WavInDevice> devices = new List<WavInDevice>();
                int count = WavMethods.waveInGetNumDevs();
                for (int i = 0; i < count; i++)
                {
                    WavMethods.WAVEINCAPS caps = new WavMethods.WAVEINCAPS();
                    if (WavMethods.waveInGetDevCaps((IntPtr)i, ref caps, Marshal.SizeOf(caps)) == WavMethods.MMSYSERR_NOERROR)
                    {
                        devices.Add(new WavInDevice(i, caps.szPname, caps.wChannels));
                    }
                }
                return devices.ToArray();
            }
        }

        /// <summary>
        /// Opens the device; bufferSize is the size in bytes of each buffer BufferFull reports.
        /// </summary>
        public WaveIn(WavInDevice device, int samplesPerSec, int bitsPerSample, int channels, int bufferSize)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            _bufferSize = bufferSize;
            _callback = new waveInProc(OnWaveInProc);
            WavMethods.WAVEFORMATEX format = WavMethods.PcmFormat(samplesPerSec, bitsPerSample, channels);
            int result = WavMethods.waveInOpen(out _handle, device.Index, ref format, _callback, IntPtr.Zero, WavMethods.CALLBACK_FUNCTION);
            if (result != WavMethods.MMSYSERR_NOERROR)
            {
                throw new Exception("Failed to open wave in device, error " + result);
            }
        }

        /// <summary>
        /// 开始录音
        /// </summary>
        public void Start()
        {
            lock (_lock)
            {
                if (_isRecording)
                {
                    return;
                }
                for (int i = 0; i < BufferCount; i++)
                {
                    IntPtr header = WavMethods.AllocHeader(_bufferSize);
                    WavMethods.waveInPrepareHeader(_handle, header, WavMethods.HeaderSize);
                    WavMethods.waveInAddBuffer(_handle, header, WavMethods.HeaderSize);
                    _buffers.Enqueue(header);
                }
                _isRecording = true;
                WavMethods.waveInStart(_handle);
            }
        }

        /// <summary>
        /// 停止录音
        /// </summary>
        public void Stop()
        {
            lock (_lock)
            {
                if (!_isRecording)
                {
                    return;
                }
                _isRecording = false;
                // Reset hands every buffer back to us as done.
                WavMethods.waveInReset(_handle);
                while (_buffers.Count > 0)
                {
                    IntPtr header = _buffers.Dequeue();
                    WavMethods.waveInUnprepareHeader(_handle, header, WavMethods.HeaderSize);
                    WavMethods.FreeHeader(header);
                }
            }
        }

        public void Dispose()
        {
            Stop();
            lock (_lock)
            {
                if (_handle != IntPtr.Zero)
                {
                    WavMethods.waveInClose(_handle);
                    _handle = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Called by the driver. No wave function may be called from here, so the buffers are
        /// handled on a pool thread.
        /// </summary>
        private void OnWaveInProc(IntPtr hdrvr, int uMsg, int dwUser, int dwParam1, int dwParam2)
        {
            if (uMsg == WavMethods.WIM_DATA)
            {
                ThreadPool.QueueUserWorkItem(ProcessFilledBuffers);
            }
        }

        private void ProcessFilledBuffers(object state)
        {
            List<byte[]> filled = new List<byte[]>();
            lock (_lock)
            {
                while (_isRecording && _buffers.Count > 0)
                {
                    IntPtr header = _buffers.Peek();
                    WavMethods.WAVEHDR hdr = WavMethods.ReadHeader(header);
                    if ((hdr.dwFlags & WavMethods.WHDR_DONE) == 0)
                    {
                        break;
                    }
                    _buffers.Dequeue();
                    if (hdr.dwBytesRecorded > 0)
                    {
                        byte[] data = new byte[hdr.dwBytesRecorded];
                        Marshal.Copy(hdr.lpData, data, 0, data.Length);
                        filled.Add(data);
                    }
                    // The buffer goes back to the driver for the next recording.
                    WavMethods.waveInAddBuffer(_handle, header, WavMethods.HeaderSize);
                    _buffers.Enqueue(header);
                }
            }
            foreach (byte[] data in filled)
            {
                if (BufferFull != null)
                {
                    BufferFull(data);
                }
            }
        }
    }
}
