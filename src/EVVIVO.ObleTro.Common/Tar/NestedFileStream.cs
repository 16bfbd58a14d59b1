/*
 * Exposes a read-only window onto one byte range of a file, starting at a base offset and running
 * for a fixed size, as a stream of its own. The window keeps its own position and moves the
 * underlying file stream before every read, so reads never depend on where that stream was left.
 */
using System.IO;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Common.Tar
{
    public sealed class NestedFileStream : Stream
    {
        private readonly string _filePath;
        private readonly Stream _fileStream;
        private readonly int _baseOffset;
        private readonly int _size;

        public NestedFileStream(string filePath, int baseOffset, int size)
        {
            Invariant.IsValidString(filePath, "filePath");
            Invariant.IsTrue(baseOffset >= 0, "invalid base offset");
            Invariant.IsTrue(size >= 0, "invalid stream size");

            _filePath = filePath;
            // FileShare.ReadWrite lets other readers and writers keep the same file open; this
            // instance owns the handle and closes it on dispose.
            _fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
            _baseOffset = baseOffset;
            _size = size;
        }

        /// <summary>
        /// Position counts from the start of the range, not the file.
        /// </summary>
        public override long Position { get; set; }

        public override bool CanRead
        {
            get { return true; }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (Position >= _size)
            {
                return 0;
            }

            // Clamps the request to the bytes left in the range: with size 100, position 90 and
            // count 32, count becomes 10.
            if (Position + count > _size)
            {
                count = _size - (int)Position;
            }

            _fileStream.Position = _baseOffset + Position;
            var readCount = _fileStream.Read(buffer, offset, count);
            // Advances by bytes actually read, which can be fewer than requested.
            Position += readCount;

            return readCount;
        }

        public override long Length
        {
            get { return _size; }
        }

        public override bool CanWrite
        {
            get { return false; }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            throw new System.NotSupportedException();
        }

        public override bool CanSeek
        {
            get { return false; }
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new System.NotSupportedException();
        }

        public override void SetLength(long value)
        {
            throw new System.NotSupportedException();
        }

        public override void Flush()
        {
            throw new System.NotSupportedException();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                _fileStream.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
