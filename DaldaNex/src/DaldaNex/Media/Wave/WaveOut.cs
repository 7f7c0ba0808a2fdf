using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using DaldaNex.Media.Wave.Native;

namespace DaldaNex.Media.Wave
{
    /// <summary>
    /// A wave-out (playback) device of this machine.
    /// </summary>
    public class WavOutDevice
    {
        internal WavOutDevice(int index, string name, int channels)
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
    /// Plays PCM audio on a wave-out device; each Play queues its bytes behind the ones before.
    /// </summary>
    public class WaveOut : IDisposable
    {
        private IntPtr _handle = IntPtr.Zero;
        // Buffers handed to the driver, oldest first; the driver plays them in this order.
        private Queue<IntPtr> _playing = new Queue<IntPtr>();
        private object _lock = new object();
        // Kept in a field so the callback is not collected while the device is open.
        private waveOutProc _callback;

        /// <summary>
        /// 本机的放音设备
        /// </summary>
        public static WavOutDevice[] Devices
        {
            get
            {
                List<WavOutDevice> devices = new List<WavOutDevice>();
                int count = WavMethods.waveOutGetNumDevs();
                for (int i = 0; i < count; i++)
                {
                    WavMethods.WAVEOUTCAPS caps = new WavMethods.WAVEOUTCAPS();
                    if (WavMethods.waveOutGetDevCaps((IntPtr)i, ref caps, Marshal.SizeOf(caps)) == WavMethods.MMSYSERR_NOERROR)
                    {
                        devices.Add(new WavOutDevice(i, caps.szPname, caps.wChannels));
                    }
                }
                return devices.ToArray();
            }
        }

        public WaveOut(WavOutDevice device, int samplesPerSec, int bitsPerSample, int channels)
        {
            if (device == null)
            {
                throw new ArgumentNullException("device");
            }
            _callback = new waveOutProc(OnWaveOutProc);
            WavMethods.WAVEFORMATEX format = WavMethods.PcmFormat(samplesPerSec, bitsPerSample, channels);
            int result = WavMethods.waveOutOpen(out _handle, device.Index, ref format, _callback, IntPtr.Zero, WavMethods.CALLBACK_FUNCTION);
            if (result != WavMethods.MMSYSERR_NOERROR)
            {
                throw new Exception("Failed to open wave out device, error " + result);
            }
        }

        /// <summary>
        /// 播放 buffer 中从 offset 起的 count 个字节
        /// </summary>
        public void Play(byte[] buffer, int offset, int count)
        {
            lock (_lock)
            {
                if (_handle == IntPtr.Zero)
                {
                    throw new ObjectDisposedException("WaveOut");
                }
                IntPtr header = WavMethods.AllocHeader(count);
                Marshal.Copy(buffer, offset, WavMethods.ReadHeader(header).lpData, count);
                WavMethods.waveOutPrepareHeader(_handle, header, WavMethods.HeaderSize);
                int result = WavMethods.waveOutWrite(_handle, header, WavMethods.HeaderSize);
                if (result != WavMethods.MMSYSERR_NOERROR)
                {
                    WavMethods.waveOutUnprepareHeader(_handle, header, WavMethods.HeaderSize);
                    WavMethods.FreeHeader(header);
                    throw new Exception("Failed to play wave data, error " + result);
                }
                _playing.Enqueue(header);
            }
        }

        public void Dispose()
        {
            lock (_lock)
            {
                if (_handle == IntPtr.Zero)
                {
                    return;
                }
                // Reset stops playback and marks every queued buffer done.
                WavMethods.waveOutReset(_handle);
                while (_playing.Count > 0)
                {
                    IntPtr header = _playing.Dequeue();
                    WavMethods.waveOutUnprepareHeader(_handle, header, WavMethods.HeaderSize);
                    WavMethods.FreeHeader(header);
                }
                WavMethods.waveOutClose(_handle);
                _handle = IntPtr.Zero;
            }
        }

        /// <summary>
        /// Called by the driver. No wave function may be called from here, so played buffers are
        /// released on a pool thread.
        /// </summary>
        private void OnWaveOutProc(IntPtr hdrvr, int uMsg, int dwUser, int dwParam1, int dwParam2)
        {
            if (uMsg == WavMethods.WOM_DONE)
            {
                ThreadPool.QueueUserWorkItem(ReleasePlayedBuffers);
            }
        }

        private void ReleasePlayedBuffers(object state)
        {
            lock (_lock)
            {
                while (_handle != IntPtr.Zero && _playing.Count > 0)
                {
                    IntPtr header = _playing.Peek();
                    if ((WavMethods.ReadHeader(header).dwFlags & WavMethods.WHDR_DONE) == 0)
                    {
                        break;
                    }
                    _playing.Dequeue();
                    WavMethods.waveOutUnprepareHeader(_handle, header, WavMethods.HeaderSize);
                    WavMethods.FreeHeader(header);
                }
            }
        }
    }
}
