namespace Obrotro.Audio.WinMM
{
    using System;
    using System.IO;
    using System.Runtime.InteropServices;
    using System.Threading;
    using Obrotro.Utils;

    /// <summary>
    /// Captures from a winmm wave-in device into NumberOfBuffers rotating buffers. Completed
    /// buffers are handled on a worker thread, woken by winmm's event or by WaveInCallback,
    /// depending on the constructor flag.
    /// </summary>
    public class WinMMCapture : IAudioCapture
    {
        #region Private Fields

        private const int NumberOfBuffers = 4;

        /// <summary>
        /// Milliseconds per buffer. Used as 1000 / BufferLatency in integer math, so it must divide
        /// 1000 evenly; a value above 1000 makes the divisor zero.
        /// </summary>
        private const int BufferLatency = 100;     // 100ms

        private readonly bool CallbackEvent;       // true - use callback event; false - use callback function

        /// <summary>
        /// Kept in a field so the delegate is not garbage collected while winmm still holds the
        /// function pointer made from it.
        /// </summary>
        private WaveDelegate CallbackDelegate;     // callback delegate

        private EventWaitHandle WaveEvent;         // wave event (used for callback event)

        private EventWaitHandle StopEvent;         // stop event

        private Thread WorkerThread;               // worker thread

        private IntPtr WaveInHandle;               // wave-in handle

        private WinMMBuffer[] WaveInBuffers;       // wave-in buffers

        /// <summary>
        /// Guards _CurrentState, which the caller, the worker thread and the winmm callback thread
        /// all read and write.
        /// </summary>
        private object WaveLock;                   // lock for wave objects (handle & buffers)

        /// <summary>
        /// Counts buffers handed to the device. In callback-function mode the worker wakes when
        /// this falls to zero.
        /// </summary>
        private int NumberOfQueuedBuffer;          // number of queued buffers

        #endregion

        #region Properties

        public Stream WaveWriter { get; set; }      // stream to write wave-in data

        private WaveState _CurrentState;

        public WaveState CurrentState
        {
            get
            {
                WaveState state;
                lock (WaveLock)
                {
                    state = _CurrentState;
                }

                return state;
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

        public event EventHandler<WaveArrivalEventArgs> DataReceived;

        public event EventHandler<EventArgs> RecordingStopped;

        public SynchronizationContext SyncContext { get; set; }

        public float PeakValue { get; private set; }

        #endregion

        #region Constructors & Destructors

        /// <summary>
        /// callbackEvent true makes winmm signal WaveEvent and the worker thread drain buffers.
        /// False makes winmm call WaveInCallback on its own thread, which signals WaveEvent.
        /// </summary>
        public WinMMCapture(bool callbackEvent = false)
        {
            _CurrentState = WaveState.Stopped;
            WaveLock = new object();
            this.CallbackEvent = callbackEvent;
        }

        ~WinMMCapture()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Stop only requests a stop, so the worker, which releases buffers and the handle itself,
        /// is waited for unless this runs on it. Buffers are created against WaveInHandle, so they
        /// are released while the handle is still open.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            this.Stop();
            if (this.WorkerThread != null && this.WorkerThread != Thread.CurrentThread)
            {
                this.WorkerThread.Join();
            }
            DisposeBuffers();
            CloseWaveHandle();
        }

        #endregion

        #region Start & Stop

        /// <summary>
        /// Opening runs on the caller's thread, so device errors throw to the caller. The finally
        /// block runs FinalizeRecording and RecordingStopped even when the loop throws.
        /// </summary>
        public void Start()
        {
            InitializeRecording();

            this.WorkerThread = new Thread(new ThreadStart(() =>
            {
                try
                {
                    LoopRecording();
                }
                finally
                {
                    FinalizeRecording();
                    PostEndEvent();
                }
            }));
            this.WorkerThread.Start();
        }

        /// <summary>
        /// Only requests a stop and returns at once. In event mode StopEvent wakes the worker. In
        /// function mode each buffer that comes back while not Running is not requeued, and the
        /// worker stops on its next wake-up, at the latest once all of them have returned.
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

        private void InitializeRecording()
        {
            if (this.AudioDevice == null)
            {
                throw new ArgumentNullException("Null audio device object");
            }

            if (this.CurrentState != WaveState.Stopped)
            {
                throw new InvalidOperationException("Error microphone is recording");
            }

            // DeviceId must be a decimal device index; any other text throws FormatException here.
            uint deviceIndex = uint.Parse(this.AudioDevice.DeviceId);

            MM_ERROR mmr;
            // AutoReset, so several finished buffers can produce one wake-up; the loop therefore
            // scans every buffer.
            this.WaveEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
            if (this.CallbackEvent)
            {
                MM_CALLBACK_TYPE callbackType = MM_CALLBACK_TYPE.CALLBACK_EVENT;

                // ref: https://stackoverflow.com/a/10631987
                mmr = WinmmApi.waveInOpen(
                    ref this.WaveInHandle,
                    deviceIndex,
                    ref this._WaveFormat,
                    this.WaveEvent.GetSafeWaitHandle().DangerousGetHandle(),
                    0,
                    (uint)callbackType);
            }
            else
            {
                this.CallbackDelegate = new WaveDelegate(WaveInCallback);

                MM_CALLBACK_TYPE callbackType = MM_CALLBACK_TYPE.CALLBACK_FUNCTION;
                mmr = WinmmApi.waveInOpen(
                    ref this.WaveInHandle,
                    deviceIndex,
                    ref this._WaveFormat,
                    Marshal.GetFunctionPointerForDelegate<WaveDelegate>(this.CallbackDelegate),
                    0,
                    (uint)callbackType);
            }

            if (mmr != MM_ERROR.MMSYSERR_NOERROR)
            {
                throw new Win32ErrorException((int)mmr, string.Format("Open microphone failed, error code {0}", mmr));
            }

            this.CurrentState = WaveState.Opened;
            this.NumberOfQueuedBuffer = 0;
            this.StopEvent = new EventWaitHandle(false, EventResetMode.AutoReset);

            // Example: 16 kHz 16-bit mono is 32000 bytes/s, giving 32000 / 10 = 3200 bytes per
            // buffer.
            uint bufferSize = this.WaveFormat.nAvgBytesPerSec / (1000 / BufferLatency);    // alloc buffer size to make ~100ms latency
            this.WaveInBuffers = new WinMMBuffer[NumberOfBuffers];
            for (int i = 0; i < NumberOfBuffers; ++i)
            {
                // The buffer index travels as the header's user data (dwUser).
                this.WaveInBuffers[i] = new WinMMBuffer(EDeviceType.Capture, this.WaveInHandle, (int)bufferSize, this.WaveWriter, (IntPtr)i);
            }

            mmr = WinmmApi.waveInStart(this.WaveInHandle);
            if (mmr != MM_ERROR.MMSYSERR_NOERROR)
            {
                FinalizeRecording();
                throw new Win32ErrorException((int)mmr, "Start wave in failed");
            }

            this.CurrentState = WaveState.Running;
        }

        /// <summary>
        /// Runs once per Start, on the worker thread, or on the caller's when the device does not
        /// start. It throws if the state is already Stopped or the handle is gone.
        /// </summary>
        private void FinalizeRecording()
        {
            if (this.CurrentState == WaveState.Stopped)
            {
                throw new InvalidOperationException("Audio device already stopped");
            }

            if (this.WaveInHandle == IntPtr.Zero)
            {
                throw new InvalidOperationException("Error null wave in handle");
            }

            // Reset returns the buffers still queued before they are unprepared and freed.
            WinmmApi.waveInReset(this.WaveInHandle);
            DisposeBuffers();
            CloseWaveHandle();

            this.PeakValue = 0;
            this.CurrentState = WaveState.Stopped;
        }

        /// <summary>
        /// Can run from both FinalizeRecording and Dispose; clearing the array makes a second call
        /// do nothing.
        /// </summary>
        private void DisposeBuffers()
        {
            if (this.WaveInBuffers != null)
            {
                for (int i = 0; i < NumberOfBuffers; ++i)
                {
                    if (this.WaveInBuffers[i] != null)
                        this.WaveInBuffers[i].Dispose();
                }
                this.WaveInBuffers = null;
            }
        }

        private void CloseWaveHandle()
        {
            if (this.WaveInHandle != IntPtr.Zero)
            {
                MM_ERROR mmr;
                // Reset returns every buffer still queued to the application; a wave-in handle
                // cannot be closed while buffers are still queued.
                mmr = WinmmApi.waveInReset(this.WaveInHandle);
                if (mmr != MM_ERROR.MMSYSERR_NOERROR)
                {
                    throw new Win32ErrorException((int)mmr, "Reset wave in failed");
                }

                mmr = WinmmApi.waveInClose(this.WaveInHandle);
                if (mmr != MM_ERROR.MMSYSERR_NOERROR)
                {
                    throw new Win32ErrorException((int)mmr, "Close wave in failed");
                }

                // Cleared only after a successful close. A throw above leaves the handle and both
                // events in place.
                this.WaveInHandle = IntPtr.Zero;
            }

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

        private void LoopRecording()
        {
            // queue all buffers
            foreach (var buffer in this.WaveInBuffers)
            {
                if (buffer.QueueNextBuffer())
                {
                    // Counts only buffers the device actually accepted.
                    this.NumberOfQueuedBuffer++;
                }
            }

            EventWaitHandle[] events = new[] { this.StopEvent, this.WaveEvent };
            while (this.CurrentState == WaveState.Running)
            {
                // The 200 ms timeout rechecks CurrentState even when no event arrives. A timeout
                // falls through to the scan, which handles only buffers already done.
                int index = WaitHandle.WaitAny(events, 200, false);
                if (index == 0)    // stop
                {
                    MM_ERROR mmr = WinmmApi.waveInStop(this.WaveInHandle);
                    if (mmr == MM_ERROR.MMSYSERR_NOERROR)
                        break;

                    throw new Win32ErrorException((int)mmr, "Stop wave in failed");
                }

                // the wave event get signaled, data come
                foreach (var buffer in this.WaveInBuffers)
                {
                    if (buffer.IsDone)
                    {
                        byte[] data = buffer.DoneBuffer;
                        int length = buffer.DoneBufferLength;

                        // sync context
                        if (this.SyncContext != null)
                        {
                            // Each listener call receives its own copy of the array.
                            this.SyncContext.Post(state => this.DataReceived?.Invoke(this, new WaveArrivalEventArgs((byte[])data.Clone())), null);
                        }
                        else
                        {
                            this.DataReceived?.Invoke(this, new WaveArrivalEventArgs((byte[])data.Clone()));
                        }

                        // dump wave data (if need)
                        if ((length > 0) && (this.WaveWriter != null))
                        {
                            this.WaveWriter.Write(data, 0, length);
                        }

                        // A buffer that cannot be requeued ends recording.
                        if (!buffer.QueueNextBuffer())
                        {
                            this.CurrentState = WaveState.Stopping;
                            break;
                        }
                    }
                }
            }
        }

        private void PostEndEvent()
        {
            // The handler is read once, so the posted call uses the subscribers present at this
            // moment.
            var handler = this.RecordingStopped;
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
        /// Runs on a winmm thread, where no wave-in function may be called, so a finished buffer
        /// only wakes the worker. Only WIM_DATA is handled; open and close messages are ignored.
        /// </summary>
        private void WaveInCallback(IntPtr hwi, uint uMsg, IntPtr dwInstance, IntPtr dwParam1, IntPtr dwParam2)
        {
            if (uMsg != (uint)MM_WIM.WIM_DATA)
                return;

            try
            {
                if (this.CurrentState != WaveState.Running)
                {
                    // While stopping, finished buffers are not requeued, so the count drains to
                    // zero.
                    this.NumberOfQueuedBuffer--;
                }
                else
                {
                    // The worker hands on and requeues the finished buffer.
                    this.WaveEvent.Set();
                }

                if (this.NumberOfQueuedBuffer == 0)
                {
                    // Wakes the worker blocked in LoopRecording so it can finalize.
                    this.StopEvent.Set();
                }
            }
            catch (Exception)
            {
                // Exceptions must not escape into the native caller, where they would end the
                // process. The state is marked stopping and the worker is woken to finalize instead.
                this.CurrentState = WaveState.Stopping;
                this.StopEvent.Set();
            }
        }

        #endregion

        #endregion
    }
}
