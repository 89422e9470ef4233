/*
 * Loads a WAV file, or takes PCM chunks as they arrive, and reduces the audio to a peak envelope
 * of 100 points per second for each channel. The envelope is exposed through change-notifying
 * properties for a bound view. LoadWaveFile reads the header and data through WaveFileStream,
 * converts them with TransformWaveData and replaces WaveformData. AppendWaveform converts each
 * chunk, copies it into a fixed-size buffer and raises AppendWaveformData with only the new
 * points. ChannelLength sizes that buffer, so it should be set before the first append. Points are
 * interleaved by channel, and ChannelPosition is measured in seconds.
 */
#region

using Obrotro.Audio;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;

#endregion

namespace DiagnosticTool.UI.Model
{
    public class WaveformModel : INotifyPropertyChanged
    {
        /// <summary>
        /// Seconds of waveform the view shows; AppendWaveform also multiplies it into the buffer
        /// size.
        /// </summary>
        private float _ChannelLength;
        private double _ChannelPosition;
        private float[] _WaveformData;
        private float[] _AppendData;
        private float _TimeSec;
        private WaveFormat _WaveFormat;
        /// <summary>
        /// Number of filled points in _WaveformData, which can be fewer than the array length while
        /// appending.
        /// </summary>
        private int _WaveformLength;
        /// <summary>
        /// Envelope points per second for each channel; it sets both the bytes per point and the
        /// seconds-to-points conversions.
        /// </summary>
        const int PointsPerSecond = 100;

        public int WaveformLength
        {
            get
            {
                return _WaveformLength;
            }
        }

        public int NumberChannel
        {
            get
            {
                return _WaveFormat.nChannels;
            }
        }

        public WaveFormat WaveFormat
        {
            get
            {
                return _WaveFormat;
            }

            set
            {
                _WaveFormat = value;
                NotifyPropertyChanged("WaveFormat");
            }
        }

        public double ChannelPosition
        {
            get
            {
                return _ChannelPosition;
            }

            set
            {
                _ChannelPosition = value;
                NotifyPropertyChanged("ChannelPosition");
            }
        }

        public float ChannelLength
        {
            get
            {
                return _ChannelLength;
            }

            set
            {
                _ChannelLength = value;
                NotifyPropertyChanged("ChannelLength");
            }
        }

        public float[] WaveformData
        {
            get
            {
                return _WaveformData;
            }

            set
            {
                // Assigning null keeps the old _WaveformLength; AppendWaveform sets it back to
                // zero when it next allocates a buffer.
                _WaveformData = value;
                if (_WaveformData != null)
                {
                    _WaveformLength = _WaveformData.Length;
                }
                NotifyPropertyChanged("WaveformData");
            }
        }

        public float[] AppendWaveformData
        {
            get
            {
                return _AppendData;
            }

            set
            {
                _AppendData = value;
                NotifyPropertyChanged("AppendWaveformData");
            }
        }

        /// <summary>
        /// Duration of the last loaded file; appends never change it.
        /// </summary>
        public double TimeSecond
        {
            get
            {
                return _TimeSec;
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string info)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(info));
            }
        }

        public WaveformModel()
        {
        }

        public WaveformModel(string wavePath)
        {
            LoadWaveFile(wavePath);
        }

        /// <summary>
        /// Duration is the data byte count divided by the byte rate, e.g. 441,000 bytes at 176,400
        /// bytes per second gives 2.5 s. The float cast keeps the fraction. Any read error
        /// propagates after the finally block closes the stream.
        /// </summary>
        public void LoadWaveFile(string wavePath)
        {
            _TimeSec = 0;

            FileStream fileStream = null;
            try
            {
                fileStream = new FileStream(wavePath, FileMode.Open, FileAccess.Read);
                var reader = new WaveFileStream(fileStream);
                _WaveFormat = new WaveFormat();
                int waveDataLength = 0;
                reader.ReadWaveHeader(ref _WaveFormat, ref waveDataLength);
                var data = reader.ReadWaveData(waveDataLength);
                _TimeSec = waveDataLength / (float)_WaveFormat.nAvgBytesPerSec;

                // transform
                WaveformData = TransformWaveData(_WaveFormat, data);
                
                // WaveForm should show about 11 seconds
                ChannelLength = 11;
                // Places the position at the end of the loaded audio.
                ChannelPosition = _TimeSec;
            }
            finally
            {
                if (fileStream != null)
                {
                    fileStream.Close();
                }
            }
        }

        /// <summary>
        /// A chunk too short to fill one envelope point yields no points, and the method returns
        /// without changing any state or raising any event.
        /// </summary>
        public void AppendWaveform(WaveFormat waveFmt, byte[] waveData)
        {
            float[] transData = TransformWaveData(waveFmt, waveData);
            if (transData == null || transData.Length == 0)
            {  
                return;
            }
            if (_WaveformData == null)
            {
                // Buffer holds one screen of points, e.g. 11 s × 2 channels × 100 = 2200 floats.
                // If ChannelLength is still zero, this array is empty and the branch below resizes
                // it to the chunk.
                _WaveformData = new float[(int)_ChannelLength * waveFmt.nChannels * PointsPerSecond];
                _WaveformLength = 0;
            }
            // When the chunk does not fit, all earlier points are dropped and filling restarts at
            // zero; Math.Max keeps a chunk larger than the window from overflowing the new array.
            if (_WaveformLength + transData.Length > _WaveformData.Length)
            {
                // To avoid memory overflow, reset waveform when waveform is very large
                ResetWaveform();
                _WaveformData = new float[Math.Max((int)_ChannelLength * waveFmt.nChannels * PointsPerSecond, transData.Length)];
                _WaveformLength = 0;
            }

            transData.CopyTo(_WaveformData, _WaveformLength);
            _WaveformLength += transData.Length;
            // Converts filled points back to seconds, e.g. 2200 stereo points / (2 × 100) = 11 s.
            ChannelPosition = (double)_WaveformLength / (waveFmt.nChannels * PointsPerSecond);
            // Raised last, so a listener handling this event already sees the copied data and the
            // updated position.
            AppendWaveformData = transData;
        }

        /// <summary>
        /// Both setters raise their change notifications, so a bound view clears as well.
        /// </summary>
        public void ResetWaveform()
        {
            ChannelPosition = 0;
            WaveformData = null;
        }

        // result: interval max-value
        private float[] TransformWaveData(WaveFormat waveFmt,byte[] waveData)
        {
            // Bytes per envelope point in whole sample frames, e.g. 176,400 bytes per second / 100
            // = 1764; a trailing partial point is dropped.
            var pointBytes = (int)waveFmt.nAvgBytesPerSec / PointsPerSecond / waveFmt.nBlockAlign * waveFmt.nBlockAlign;
            int blockNum = waveData.Length / pointBytes;
            // One envelope point per channel per block; the stereo branch writes two entries per
            // block to match.
            var length = blockNum * waveFmt.nChannels;
            float[] trans = new float[length];

            // normalization val
            float normaliVal = (waveFmt.wBitsPerSample == 8) ? 128f : 32768f;

            // Each point is the largest absolute sample in its block. Squares are compared so
            // negative peaks count, and Math.Sqrt restores the magnitude. 8-bit samples are
            // unsigned and centred by subtracting 128; 16-bit samples are read as signed shorts.
            if (waveFmt.nChannels == 1)
            {
                int wdatIndex = 0;
                for (int blkInd = 0; blkInd < blockNum; blkInd++)
                {
                    float max = 0;
                    int index = 0;
                    while (index < pointBytes)
                    {
                        float sample;
                        if (waveFmt.wBitsPerSample == 8)
                        {
                            sample = waveData[wdatIndex] - 128;
                            wdatIndex++;
                            index++;
                        }
                        else
                        {
                            sample = BitConverter.ToInt16(waveData, wdatIndex);
                            wdatIndex += 2;
                            index += 2;
                        }
                        max = Math.Max(max, sample * sample);
                    }
                    // Example: a peak of -16384 in 16-bit audio gives 16384 / 32768 = 0.5.
                    trans[blkInd] = (float)Math.Sqrt(max) / normaliVal;
                }
            }
            else
            {
                int wdatIndex = 0;
                // Bytes in one left-plus-right frame, so the inner loop steps one frame at a time.
                int frameBytes = (waveFmt.wBitsPerSample == 8) ? 2 : 4;
                for (int blkInd = 0; blkInd < blockNum; blkInd++)
                {
                    float maxLeft = 0;
                    float maxRight = 0;
                    for (int i = 0; i < pointBytes; i += frameBytes)
                    {
                        float waveDataLeft, waveDataRight;
                        if (waveFmt.wBitsPerSample == 8)
                        {
                            waveDataLeft = waveData[wdatIndex] - 128;
                            wdatIndex++;
                            waveDataRight = waveData[wdatIndex] - 128;
                            wdatIndex++;
                        }
                        else
                        {
                            waveDataLeft = BitConverter.ToInt16(waveData, wdatIndex);
                            wdatIndex += 2;
                            waveDataRight = BitConverter.ToInt16(waveData, wdatIndex);
                            wdatIndex += 2;
                        }
                        maxLeft = Math.Max(maxLeft, waveDataLeft * waveDataLeft);
                        maxRight = Math.Max(maxRight, waveDataRight * waveDataRight);
                    }
                    // Stores left and right peaks side by side, matching the interleaved layout
                    // that AppendWaveform and ChannelPosition rely on.
                    trans[blkInd * 2] = (float)Math.Sqrt(maxLeft) / normaliVal;
                    trans[blkInd * 2 + 1] = (float)Math.Sqrt(maxRight) / normaliVal;
                }
            }
            return trans;
        }
    }
}
