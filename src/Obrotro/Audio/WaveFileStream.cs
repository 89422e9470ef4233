using System.IO;
using System.Text;

namespace Obrotro.Audio
{
    /// <summary>
    /// Reads a RIFF/WAVE stream: its format chunk, then its sample data.
    /// </summary>
    public class WaveFileStream : BinaryReader
    {
        public WaveFileStream(Stream stream) : base(stream)
        {
        }

        /// <summary>
        /// Reads the header up to the data chunk: the format into waveFormat and the data size
        /// into dataLength. The stream is then at the first sample.
        /// </summary>
        public void ReadWaveHeader(ref WaveFormat waveFormat, ref int dataLength)
        {
            if (ReadChunkId() != "RIFF")
            {
                throw new InvalidDataException("Not a RIFF file");
            }
            ReadInt32();
            if (ReadChunkId() != "WAVE")
            {
                throw new InvalidDataException("Not a WAVE file");
            }
            while (true)
            {
                string chunkId = ReadChunkId();
                int chunkSize = ReadInt32();
                if (chunkId == "data")
                {
                    dataLength = chunkSize;
                    return;
                }
                if (chunkId == "fmt ")
                {
                    waveFormat.wFormatTag = ReadUInt16();
                    waveFormat.nChannels = ReadUInt16();
                    waveFormat.nSamplesPerSec = ReadUInt32();
                    waveFormat.nAvgBytesPerSec = ReadUInt32();
                    waveFormat.nBlockAlign = ReadUInt16();
                    waveFormat.wBitsPerSample = ReadUInt16();
                    waveFormat.cbSize = 0;
                    chunkSize -= 16;
                }
                // Chunks are padded to an even size.
                BaseStream.Seek(chunkSize + (chunkSize & 1), SeekOrigin.Current);
            }
        }

        public byte[] ReadWaveData(int dataLength)
        {
            return ReadBytes(dataLength);
        }

        private string ReadChunkId()
        {
            byte[] id = ReadBytes(4);
            if (id.Length < 4)
            {
                throw new EndOfStreamException("No data chunk in the wave stream");
            }
            return Encoding.ASCII.GetString(id);
        }
    }
}
