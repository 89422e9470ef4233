namespace Obrotro.Audio.WinMM
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Obrotro.Utils;

    /// <summary>
    /// Plays WaveReader through a winmm wave-out device using NumberOfBuffers rotating buffers.
    /// PeakValue follows the most recently finished buffer.
    /// </summary>
    public class WinMMRender : IAudioRender
    {
        #region Private Fields

        private const int NumberOfBuffers = 4;     // number of wave-out buffers

        private const int BufferLatency = 100;     // 100ms

        /// <summary>
        /// Set once a buffer cannot be filled from WaveReader. From then on the stream is not read
        /// again.
        /// </summary>
        private bool StreamReachEnd;               // wave data reached end

        private readonly bool CallbackEvent;       // true - callback event; false - callback function

        /// <summary>
        /// Held so the delegate outlives every callback winmm makes through its function pointer.
        /// </summary>
        private WaveDelegate CallbackDelegate;     // callback delegate

        private EventWaitHandle WaveEvent;         // wave event

        private EventWaitHandle StopEvent;         // stop event

        private Thread WorkerThread;               // worker thread

        private IntPtr WaveOutHandle;              // wave out handle

        private WinMMBuffer[] WaveOutBuffers;      // wave out buffer

        private object WaveLock;                   // lock for wave objects (handle & buffers)

        private int NumberOfQueuedBuffer;          // number of queued buffers

        #endregion

        #region Properties

        public Stream WaveReader { get; set; }     // stream to read wave data

        private WaveState _CurrentState;

        public WaveState CurrentState
        {
            get
            {
                WaveState currentState;
                lock (WaveLock)
                {
                    currentState = _CurrentState;
                }

                return currentState;
            }

            private set
            {
                lock (WaveLock)
                {
                    _CurrentState = value;
                }
            }
        }

        private IAudioDevice _AudioDevice;

        public IAudioDevice AudioDevice
        {
            get
            {
                return _AudioDevice;
            }

            set
            {
                _AudioDevice = value;
            }
        }

        private WaveFormat _WaveFormat;

        public WaveFormat WaveFormat
        {
            get
            {
                return _WaveFormat;
            }

            set
            {
                _WaveFormat = value;
            }
        }

        public event EventHandler<EventArgs> PlaybackEnd;

        public SynchronizationContext SyncContext { get; set; }

        public float PeakValue { get; private set; }
        #endregion Public Properties

        #region Constructor & Destructor

        /// <summary>
        /// callbackEvent selects event signalling with a worker loop (true) or WaveOutCallback on a
        /// winmm thread waking that loop (false).
        /// </summary>
        public WinMMRender(bool callbackEvent = false)
        {
            _CurrentState = WaveState.Stopped;
            WaveLock = new object();
            this.CallbackEvent = callbackEvent;
        }

        ~WinMMRender()
        {
            this.Dispose(false);
        }
        #endregion

        #region Dispose & Stop

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The worker, which releases buffers and the handle itself, is waited for unless this runs
        /// on it. Buffers are released before the wave-out handle they were created against.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            this.Stop();
            if (this.WorkerThread != null && this.WorkerThread != Thread.CurrentThread)
            {
                this.WorkerThread.Join();
            }
            this.DisposeBuffers();
            this.CloseWaveHandle();
        }

        #endregion

        #region Start & Stop

        /// <summary>
        /// Opening throws on the caller's thread. The finally block finalizes and raises
        /// PlaybackEnd even when the loop throws.
        /// </summary>
        public void Start()
        {
            this.InitializePlaying();

            this.WorkerThread = new Thread(new ThreadStart(() =>
                {
                    try
                    {
                        this.LoopPlayback();
                    }
                    finally
                    {
                        this.FinalizePlaying();
                        this.PostEndEvent();
                    }
                }));
            this.WorkerThread.Start();
        }

        /// <summary>
        /// Only requests a stop. In function mode each buffer finishing while not Running is not
        /// refilled, and the worker stops on its next wake-up, at the latest when the count reaches
        /// zero.
        /// </summary>
        public void Stop()
        {
            if (this.CurrentState == WaveState.Running)
            {
                this.CurrentState = WaveState.Stopping;

                if (this.CallbackEvent)
                {
                    this.StopEvent.Set();
                }
            }
        }

        #endregion

        #region Private Methods

        #region Initialize & Finalize

        private void InitializePlaying()
        {
            if (this.AudioDevice == null)
            {
                throw new ArgumentNullException("Null audio device");
            }

            if (this.CurrentState != WaveState.Stopped)
            {
                throw new InvalidOperationException("Error speaker is running");
            }

            MM_ERROR mmr;
            // DeviceId must parse as an unsigned device index, or FormatException is thrown.
            uint deviceIndex = uint.Parse(this.AudioDevice.DeviceId);
            this.WaveEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
            if (this.CallbackEvent)
            {
                MM_CALLBACK_TYPE callbackType = MM_CALLBACK_TYPE.CALLBACK_EVENT;
                // ref: https://stackoverflow.com/a/10631987
                mmr = WinmmApi.waveOutOpen(
                    ref this.WaveOutHandle,
                    deviceIndex,
                    ref this._WaveFormat,
                    this.WaveEvent.GetSafeWaitHandle().DangerousGetHandle(),
                    0,
                    (uint)callbackType);
            }
            else
            {
                this.CallbackDelegate = new WaveDelegate(this.WaveOutCallback);
                MM_CALLBACK_TYPE callbackType = MM_CALLBACK_TYPE.CALLBACK_FUNCTION;
                mmr = WinmmApi.waveOutOpen(
                    ref this.WaveOutHandle,
                    deviceIndex,
                    ref this._WaveFormat,
                    Marshal.GetFunctionPointerForDelegate<WaveDelegate>(this.CallbackDelegate),
                    0,
                    (uint)callbackType);
            }

            if (mmr != MM_ERROR.MMSYSERR_NOERROR)
            {
                throw new Win32ErrorException((int)mmr, string.Format("Open speaker failed, error code {0}", mmr));
            }

            this.CurrentState = WaveState.Opened;
            this.NumberOfQueuedBuffer = 0;
            this.StreamReachEnd = false;
            this.StopEvent = new EventWaitHandle(false, EventResetMode.AutoReset);

            // Example: 44.1 kHz 16-bit stereo is 176400 bytes/s, giving 17640 bytes per buffer.
            uint bufferSize = this.WaveFormat.nAvgBytesPerSec / (1000 / BufferLatency);    // alloc buffer size to make ~100ms latency
            this.WaveOutBuffers = new WinMMBuffer[NumberOfBuffers];
            for (int i = 0; i < NumberOfBuffers; ++i)
            {
                // Each buffer fills itself from WaveReader; its index is carried in dwUser.
                this.WaveOutBuffers[i] = new WinMMBuffer(EDeviceType.Render, this.WaveOutHandle, (int)bufferSize, this.WaveReader, (IntPtr)i);
            }


            // No start call is made; the device is driven only by the buffers queued in
            // LoopPlayback.
            this.CurrentState = WaveState.Running;
        }

        private void FinalizePlaying()
        {
            if (this.CurrentState == WaveState.Stopped)
            {
                throw new InvalidOperationException("Audio speaker already stopped");
            }

            if (this.WaveOutHandle == IntPtr.Zero)
            {
                throw new InvalidOperationException("Null wave out handle");
            }

            // Reset returns the buffers still queued before they are unprepared and freed.
            WinmmApi.waveOutReset(this.WaveOutHandle);
            this.DisposeBuffers();
            this.CloseWaveHandle();

            this.PeakValue = 0;
            this.CurrentState = WaveState.Stopped;
        }

        private void DisposeBuffers()
        {
            if (this.WaveOutBuffers != null)
            {
                for (int i = 0; i < NumberOfBuffers; ++i)
                {
                    if (this.WaveOutBuffers[i] != null)
                        this.WaveOutBuffers[i].Dispose();
                }
                this.WaveOutBuffers = null;
            }
        }

        private void CloseWaveHandle()
        {
            if (this.WaveOutHandle != IntPtr.Zero)
            {
                MM_ERROR mmr;

                mmr = WinmmApi.waveOutReset(this.WaveOutHandle);
                if (mmr != MM_ERROR.MMSYSERR_NOERROR)
                {
                    throw new Win32ErrorException((int)mmr, "Reset wave out failed");

                }

                mmr = WinmmApi.waveOutClose(this.WaveOutHandle);
                if (mmr != MM_ERROR.MMSYSERR_NOERROR)
                {
                    throw new Win32ErrorException((int)mmr, "Close wave out failed");
                }
            }

            // Cleared whether or not a handle was open, so later calls skip the winmm calls.
            this.WaveOutHandle = IntPtr.Zero;

            if (this.WaveEvent != null)
            {
                this.WaveEvent.Close();
                this.WaveEvent = null;
            }

            if (this.StopEvent != null)
            {
                this.StopEvent.Close();
                this.StopEvent = null;
            }
        }

        #endregion

        #region Looping

        /// <summary>
        /// Priming stops at the first buffer that cannot be filled; the buffers after it are never
        /// queued.
        /// </summary>
        private void LoopPlayback()
        {
            // queue all buffers first, just queue the first one if stream has reached end
            foreach (var buffer in this.WaveOutBuffers)
            {
                if (!buffer.QueueNextBuffer())
                {
                    this.StreamReachEnd = true;
                    break;
                }
                this.NumberOfQueuedBuffer++;
            }

            EventWaitHandle[] events = new[] { this.StopEvent, this.WaveEvent };
            while (this.CurrentState == WaveState.Running)
            {
                // The 200 ms timeout lets a state change be seen without a signal.
                int index = WaitHandle.WaitAny(events, 200, false);
                if (index == 0)    // stop
                {
                    // Output is paused here; buffers are reset and released later in
                    // FinalizePlaying.
                    MM_ERROR mmr = WinmmApi.waveOutPause(this.WaveOutHandle);
                    if (mmr == MM_ERROR.MMSYSERR_NOERROR)
                        break;

                    throw new Win32ErrorException((int)mmr, "Parse wave out failed");

                }

                //the wave event get signaled, need refill the wave out buffer    
                bool allBufferDone = true;
                foreach (var buffer in this.WaveOutBuffers)
                {
                    if (buffer.IsDone)
                    {
                        byte[] waveData = buffer.DoneBuffer;
                        int waveDataLength = buffer.DoneBufferLength;

                        if (waveDataLength > 0)
                        {
                            // Bits per sample tells CalcPeakValue how to read the samples.
                            this.PeakValue = WinMMBuffer.CalcPeakValue(_WaveFormat.wBitsPerSample, waveData, waveDataLength);
                        }

                        if (this.StreamReachEnd || !buffer.QueueNextBuffer())
                        {
                            // stream has reach end for now, don't quit playback here, 
                            // we need pause the wave out device after last buffer has been done.
                            this.StreamReachEnd = true;
                        }
                        else
                        {
                            allBufferDone = false;
                        }
                    }
                    else if (buffer.InQueue)
                    {
                        // still playing
                        allBufferDone = false;
                    }
                }

                // reach stream end and all buffer has been consume
                if (this.StreamReachEnd && allBufferDone)
                {
                    MM_ERROR mmr = WinmmApi.waveOutPause(this.WaveOutHandle);
                    if (mmr == MM_ERROR.MMSYSERR_NOERROR)
                        break;

                    throw new Win32ErrorException((int)mmr, "Parse wave out failed");
                }
            }
        }

        private void PostEndEvent()
        {
            var handler = this.PlaybackEnd;
            if (handler != null)
            {
                if (this.SyncContext != null)
                {
                    this.SyncContext.Post(state => handler(this, new EventArgs()), null);
                }
                else
                {
                    handler(this, new EventArgs());
                }
            }
        }

        /// <summary>
        /// Runs on a winmm thread, where no wave-out function may be called, so a finished buffer
        /// only wakes the worker. Only WOM_DONE is handled.
        /// </summary>
        private void WaveOutCallback(IntPtr hwi, uint uMsg, IntPtr dwInstance, IntPtr dwParam1, IntPtr dwParam2)
        {
            if (uMsg != (uint)MM_WOM.WOM_DONE)
                return;

            try
            {
                if (this.CurrentState != WaveState.Running)
                {
                    // While stopping, finished buffers are not refilled; FinalizePlaying releases
                    // them.
                    this.NumberOfQueuedBuffer--;
                }
                else
                {
                    // The worker takes the peak and refills the finished buffer.
                    this.WaveEvent.Set();
                }

                // Wakes the worker blocked in LoopPlayback so it can finalize.
                if (this.NumberOfQueuedBuffer == 0)
                {
                    this.StopEvent.Set();
                }
            }
            catch
            {
                // Any failure wakes the worker, but unlike capture the state is left unchanged;
                // the exception is not allowed to reach the native caller.
                this.StopEvent.Set();
            }
        }

        #endregion

        #endregion
    }
}
