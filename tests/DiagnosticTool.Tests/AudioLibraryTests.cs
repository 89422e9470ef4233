using System;
using System.IO;
using System.Text;
using DiagnosticTool.UI.Model;
using Obrotro.Audio;
using Obrotro.Audio.WinMM;
using Xunit;

namespace DiagnosticTool.Tests
{
    public class AudioLibraryTests
    {
        /// <summary>
        /// A mono 16-bit 8 kHz wave file (80 samples per envelope point) with a LIST chunk before
        /// its data.
        /// </summary>
        private static string WriteWaveFile(string folder, short[] samples)
        {
            string path = Path.Combine(folder, "test.wav");
            using (var writer = new BinaryWriter(File.Create(path)))
            {
                writer.Write(Encoding.ASCII.GetBytes("RIFF"));
                // RIFF size: 4 ("WAVE") + 24 (fmt header and 16 bytes) + 14 (LIST header, 5 bytes,
                // 1 pad byte) + 8 (data header) + 2 bytes per sample.
                writer.Write(4 + 24 + 14 + 8 + samples.Length * 2);
                writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
                writer.Write(16);
                writer.Write((ushort)1);
                writer.Write((ushort)1);
                writer.Write(8000);
                // Byte rate is 8000 samples × 2-byte blocks.
                writer.Write(16000);
                writer.Write((ushort)2);
                writer.Write((ushort)16);
                writer.Write(Encoding.ASCII.GetBytes("LIST"));
                // The odd size 5 is followed by one pad byte. The data chunk is only found if the
                // reader skips that pad byte.
                writer.Write(5);
                writer.Write(Encoding.ASCII.GetBytes("INFOx\0"));
                writer.Write(Encoding.ASCII.GetBytes("data"));
                writer.Write(samples.Length * 2);
                foreach (short sample in samples)
                {
                    writer.Write(sample);
                }
            }
            return path;
        }

        [Fact]
        public void AWaveFileGivesOnePeakPointPerTenMillisecondsAndTheWindowEndsAtItsLength()
        {
            // 800 samples at 8 kHz make 0.1 s, which at 80 samples per point is 10 points.
            var samples = new short[800];
            samples[10] = 16384;
            // Sample 10 falls in point 0 (16384/32768 = 0.5). Sample 90 falls in point 1, where
            // the magnitude of -32768 gives 1.
            samples[90] = -32768;
            using (var temp = new TempFolder())
            {
                var model = new WaveformModel(WriteWaveFile(temp.Path, samples));

                Assert.Equal(1, model.NumberChannel);
                Assert.Equal(8000u, model.WaveFormat.nSamplesPerSec);
                Assert.Equal(10, model.WaveformLength);
                Assert.Equal(new[] { 0.5f, 1f, 0f }, new[] { model.WaveformData[0], model.WaveformData[1], model.WaveformData[9] });
                Assert.Equal(0.1, model.TimeSecond, 5);
                Assert.Equal(model.TimeSecond, model.ChannelPosition, 5);
                Assert.Equal(11f, model.ChannelLength);
            }
        }

        [Fact]
        public void AppendingPastTheWindowStartsItAgainWithTheNewData()
        {
            var format = new WaveFormat { nChannels = 1, nSamplesPerSec = 8000, nAvgBytesPerSec = 16000, nBlockAlign = 2, wBitsPerSample = 16 };
            var model = new WaveformModel { ChannelLength = 1 };

            // 9600 bytes are 0.6 s at 16000 bytes/s, giving 60 points of 160 bytes.
            model.AppendWaveform(format, new byte[16000 * 6 / 10]);
            Assert.Equal(60, model.WaveformLength);
            Assert.Equal(0.6, model.ChannelPosition, 5);

            byte[] loud = new byte[16000 * 6 / 10];
            // The high byte of the first little-endian sample makes 0x4000 = 16384, which gives
            // 0.5. The first append already reached 0.6 s of the 1 s window, so this second one
            // starts the window again.
            loud[1] = 0x40;
            model.AppendWaveform(format, loud);

            Assert.Equal(60, model.WaveformLength);
            Assert.Equal(0.6, model.ChannelPosition, 5);
            Assert.Equal(0.5f, model.WaveformData[0]);

            // 8-bit samples are unsigned around 128, and 441 bytes per point hold 220.5 frames.
            var eightBitStereo = new WaveFormat { nChannels = 2, nSamplesPerSec = 22050, nAvgBytesPerSec = 44100, nBlockAlign = 2, wBitsPerSample = 8 };
            byte[] quiet = new byte[44100];
            for (int i = 0; i < quiet.Length; i++)
            {
                quiet[i] = 128;
            }
            quiet[1] = 255;
            var stereo = new WaveformModel { ChannelLength = 1 };
            stereo.AppendWaveform(eightBitStereo, quiet);

            // 1 s of data gives 100 points per channel with the two channels stored alternately.
            // Index 1 is therefore the second channel's first point, where 255 - 128 = 127.
            Assert.Equal(200, stereo.WaveformLength);
            Assert.Equal(new[] { 0f, 127f / 128 }, new[] { stereo.WaveformData[0], stereo.WaveformData[1] });
        }

        [Fact]
        public void AStreamWithoutADataChunkIsRejected()
        {
            byte[] header = Encoding.ASCII.GetBytes("RIFF\u0004\0\0\0WAVE");
            var format = new WaveFormat();
            int length = 0;

            // The header promises only "WAVE" and then ends, so the reader runs off the stream. A
            // "RIFX" header is refused as invalid data.
            Assert.Throws<EndOfStreamException>(() => new WaveFileStream(new MemoryStream(header)).ReadWaveHeader(ref format, ref length));
            Assert.Throws<InvalidDataException>(() => new WaveFileStream(new MemoryStream(Encoding.ASCII.GetBytes("RIFX\0\0\0\0WAVE"))).ReadWaveHeader(ref format, ref length));
        }

        [Fact]
        public void PeakValueTakesTheLargestSampleAt8And16BitsOnly()
        {
            byte[] sixteenBit = new byte[7];
            BitConverter.GetBytes((short)16384).CopyTo(sixteenBit, 2);
            BitConverter.GetBytes((short)-32768).CopyTo(sixteenBit, 4);
            sixteenBit[6] = 0x7f;

            Assert.Equal(0.5, WinMMBuffer.CalcPeakValue(16, sixteenBit, sixteenBit.Length), 3);
            Assert.Equal(1f, WinMMBuffer.CalcPeakValue(8, new byte[] { 128, 255, 10 }, 3), 5);
            // Bit depths other than 8 and 16 give 0 instead of throwing.
            Assert.Equal(0f, WinMMBuffer.CalcPeakValue(24, new byte[] { 255, 255, 127 }, 3));
        }
    }
}
