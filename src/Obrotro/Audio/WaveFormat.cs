using System.Runtime.InteropServices;

namespace Obrotro.Audio
{
    /// <summary>
    /// WAVEFORMATEX. A new WaveFormat is 44.1 kHz, 16-bit, stereo PCM.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 2)]
    public struct WaveFormat
    {
        public const ushort WAVE_FORMAT_PCM = 1;

        public ushort wFormatTag;
        public ushort nChannels;
        public uint nSamplesPerSec;
        public uint nAvgBytesPerSec;
        public ushort nBlockAlign;
        public ushort wBitsPerSample;
        public ushort cbSize;

        public WaveFormat()
        {
            wFormatTag = WAVE_FORMAT_PCM;
            nChannels = 2;
            nSamplesPerSec = 44100;
            wBitsPerSample = 16;
            nBlockAlign = (ushort)(nChannels * wBitsPerSample / 8);
            nAvgBytesPerSec = nSamplesPerSec * nBlockAlign;
            cbSize = 0;
        }
    }
}
