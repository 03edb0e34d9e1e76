// Stands in for NAudio.Lame's LameMP3FileWriter: an MP3 encoder would outgrow its callers, so this
// plain stand-in writes the samples it is given to the file as they come (raw PCM in the given
// WaveFormat, not MP3).
using System;
using System.IO;
using NAudio.Wave.WZT;

namespace NAudio.Lame
{
    public enum LAMEPreset
    {
        ABR_64 = 64
    }

    public class LameMP3FileWriter : Stream
    {
        private readonly FileStream _file;

        public LameMP3FileWriter(string outFileName, WaveFormat format, LAMEPreset quality)
        {
            _file = new FileStream(outFileName, FileMode.Create, FileAccess.Write);
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { return _file.Length; } }
        public override long Position { get { return _file.Position; } set { throw new NotSupportedException(); } }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _file.Write(buffer, offset, count);
        }

        public override void Flush()
        {
            _file.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
        public override void SetLength(long value) { throw new NotSupportedException(); }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _file.Dispose();
            base.Dispose(disposing);
        }
    }
}
