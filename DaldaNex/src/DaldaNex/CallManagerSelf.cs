using System;
using System.Threading;
using DaldaNex.Media.Wave;

namespace DaldaNex {
	/// <summary>
	/// Records audio frames and plays them back.
	/// </summary>
	public class CallManagerSelf {
		WaveIn _waveIn;//录音设备
		WaveOut _waveOut;//播放设备
		byte[] _waveInOut;//录音并播放的值
		Thread _playSound;//播放线程

        public bool IsMainStart = false;

		/// <summary>
		/// Start calling.
		/// </summary>
		public void Start(){
			// Only one call can run at a time. Start throws while either device is still held, so
			// Stop must run before the next Start.
			if(_waveIn != null || _waveOut != null){
				throw new Exception("Call is allready started");
			}

			// Device indexes come from the per-user registry values "WaveIn" and "WaveOut",
			// defaulting to 0, the first device. A stored index past the end of the device list
			// throws here.
			int waveInIndex = (int)System.Windows.Forms.Application.UserAppDataRegistry.GetValue("WaveIn", 0);
			int waveOutIndex = (int)System.Windows.Forms.Application.UserAppDataRegistry.GetValue("WaveOut", 0);

			// Recording and playback both use 8000 Hz, 16-bit mono, so captured buffers can be
			// played without conversion.
			_waveIn = new WaveIn(WaveIn.Devices[waveInIndex], 8000, 16, 1, 400);
			_waveIn.BufferFull += new BufferFullHandler(_waveIn_BufferFull);
			_waveIn.Start();

			_waveOut = new WaveOut(WaveOut.Devices[waveOutIndex], 8000, 16, 1);
			_playSound = new Thread(new ThreadStart(PlaySound));
			_playSound.IsBackground = true;
			_playSound.Start();

            IsMainStart = true;
		}
		/// <summary>
		/// 播放声音线程
		/// </summary>
		private void PlaySound(){
			try{
				while(true){
					// Only the most recent captured buffer is held. Clearing it after play stops
					// the same audio from repeating.
					if(_waveInOut != null){
						_waveOut.Play(_waveInOut, 0, _waveInOut.Length);
						_waveInOut = null;
					}
					System.Threading.Thread.Sleep(1);
				}
			}
			catch(ThreadAbortException){
				//It will be thrown when call stops
			}
			catch{
				// Any failure other than the abort tears down the whole call, including both
				// devices.
				Stop();
			}
		}
		/// <summary>
		/// 录音后响应事件
		/// </summary>
		private void _waveIn_BufferFull(byte[] buffer){
			// This replaces any buffer the playback thread has not yet played.
			_waveInOut = buffer;

		}
        /// <summary>
        /// 停止播放
        /// </summary> 
        public void StopPlayback()
        {
            // StopPlayback and StartPlayback only pause and resume playback. Recording keeps running
            // and both devices stay open.
            if (_playSound != null && _playSound.IsAlive)
            {
                _playSound.Abort();
            }
        }
        /// <summary>
        /// 播放
        /// </summary>
        public void StartPlayback()
        {
            _playSound = new Thread(new ThreadStart(PlaySound));
            _playSound.IsBackground = true;
            _playSound.Start();
        }

		/// <summary>
		/// Stops calling.
		/// </summary>
		public void Stop(){
			// Recording stops first so no new buffers arrive. Each part is released only if it is
			// still held, so Stop can be called more than once.
			if(_waveIn != null){
				_waveIn.Stop();
				_waveIn.Dispose();
				_waveIn = null;
			}
			if(_waveOut != null){
				_waveOut.Dispose();
				_waveOut = null;
			}
			if(_playSound != null && _playSound.IsAlive){
				_playSound.Abort();
				_playSound = null;
			}
		}
	}
}
