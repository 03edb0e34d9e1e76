// Stands in for NAudio.Wave.WZT's WaveFormat: the PCM format (sample rate, bits per sample,
// channels) handed to the MP3 writer stand-in.
namespace NAudio.Wave.WZT
{
    public class WaveFormat
    {
        public int SampleRate { get; }
        public int BitsPerSample { get; }
        public int Channels { get; }

        public WaveFormat(int rate, int bits, int channels)
        {
            SampleRate = rate;
            BitsPerSample = bits;
            Channels = channels;
        }
    }
}
