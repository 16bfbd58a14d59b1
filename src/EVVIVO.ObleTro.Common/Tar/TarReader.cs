using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Common.Tar
{
    /// <summary>
    /// Reads tar archive.
    /// </summary>
    public sealed class TarReader : IDisposable
    {
        /// <summary>
        /// Supports regular files only; LoadNestedFiles rejects any other entry type.
        /// </summary>
        private const int HeaderLength = 512;           //the length of an uncompressed tarred file header block must be a multiple of 512 bytes
        private const int FileNameFieldOffset = 0;      //offset of file name
        private const int FileSizeFieldOffset = 124;    //offset of file size
        private const int CheckSumFieldOffset = 148;    //offset of checksum
        private const int TypeFlagFieldOffset = 156;    //offset of type flag
        private const int FileNameFieldLength = 100;    //length of file name char field
        private const int FileSizeFieldLength = 12;     //lenght of file size
        private const int CheckSumFieldLength = 8;      //length of checksum field
        private const int TypeFlagFieldLength = 1;      //length of type flag
        private const int TarRecordSize = 512;          //The blocking/record length of tar file (from spec)
        /// <summary>
        /// Used both as the numeric type flag and as the NUL byte, since both compare against zero.
        /// </summary>
        private const int NormalTypeFlag = 0;           //type flag for normal tar record
        private const char Space = ' ';                 //control unicode for space

        private readonly FileStream _fileStream;

        /// <summary>
        /// Space for files info.
        /// </summary>
        private readonly List<NestedFileInfo> _nestedFiles;

        /// <summary>
        /// Shared object for forse memory allocation.
        /// </summary>
        private readonly byte[] _buffer;

        /// <summary>
        /// Creates a tar reader thats ready to read from fileName.
        /// </summary>
        public TarReader(string fileName)
        {
            // Only an initial capacity; archives holding more entries still load.
            const int defaultNestedFileCount = 3;   //Three default files in a pvscsi driver tar: pciids.gz, vmkdriver-pvscsi.v00 and the signature. 
            
            _nestedFiles = new List<NestedFileInfo>(defaultNestedFileCount);
            _buffer = new byte[HeaderLength];

            // The buffer is allocated before the null check, so a null name throws only after that
            // allocation.
            Invariant.IsNotNull(fileName, "fileName");
            _fileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
        }

        public void Dispose()
        {
            _fileStream.Dispose();
        }

        /// <summary>
        /// Gets collection of nested files.
        /// </summary>
        /// <exception cref="TarCorruptedException">Tar archive is corrupted.</exception>
        public IEnumerable<NestedFileInfo> NestedFiles
        {
            get
            {
                // An empty list stands for "not loaded yet"; if loading throws partway through,
                // the entries read so far are dropped, so a later call loads again and fails alike.
                if (_nestedFiles.Count != 0)
                {
                    return _nestedFiles;
                }

                try
                {
                    LoadNestedFiles();    //lazy load nested files
                }
                catch (EndOfStreamException ex)
                {
                    _nestedFiles.Clear();
                    throw new TarCorruptedException("Unexpected end of file.", ex);
                }
                catch
                {
                    _nestedFiles.Clear();
                    throw;
                }

                return _nestedFiles;
            }
        }

        public long Length
        {
            get
            {
                return _fileStream.Length;
            }
        }

        /// <summary>
        /// Reads nested files from tar archive.
        /// </summary>
        private void LoadNestedFiles()
        {                                       // where int headerLength = 512
            Invariant.IsTrue(_nestedFiles.Count == 0, "nestedFiles expected to be empty");

            // Offsets are int, so archives beyond 2 GB overflow this arithmetic.
            var headerOffset = 0;
            
            var isEndOfTar = IsEndOfTar(headerOffset);
            while (!isEndOfTar)
            {
                ValidateCheckSum(headerOffset);
                ValidateTypeFlag(headerOffset);
                var fileInfo = ReadNestedFileInfo(headerOffset);
                _nestedFiles.Add(fileInfo);

                // Moves to the next header. For example, a 1000-byte file at offset 0 puts the
                // next header at 512 + 1024 = 1536.
                headerOffset += HeaderLength + MakeMultipleOf512(fileInfo.SizeInBytes);

                // The loop stops at the first header whose leading byte is NUL, which is the start
                // of the zero end blocks.
                isEndOfTar = IsEndOfTar(headerOffset);
            }

            if (_nestedFiles.Count == 0)
            {
                throw new TarCorruptedException();
            }
        }

        /// <param name="headerOffset">Offset of header block in tar archive.</param>
        private NestedFileInfo ReadNestedFileInfo(int headerOffset)
        {
            var nestedFileName = ReadFileName(headerOffset);
            var nestedFileSize = ReadFileSize(headerOffset);
            // Data begins right after the 512-byte header.
            var dataOffset = headerOffset + TarRecordSize;

            return new NestedFileInfo(_fileStream.Name, nestedFileName, nestedFileSize, dataOffset);
        }

        private bool IsEndOfTar(int headerOffset)                                        //one null byte specifies end of archive
        {
            const int terminationByteFieldLength = 1;
            var terminationByte = GetBuffer(terminationByteFieldLength);

            // Use headerOffset as start point to search to empty byte.
            Read(terminationByte, headerOffset, terminationByteFieldLength); // byteReaded.Length == 512

            // Compares the first byte with zero, meaning an empty file-name field.
            return terminationByte[0] == NormalTypeFlag;
        }

        private void ValidateTypeFlag(int headerOffset)
        {
            var typeFlag = ReadTypeFlag(headerOffset);
            if (typeFlag != NormalTypeFlag)
            {
                throw new TarFormatException();
            }
        }

        private void ValidateCheckSum(int headerOffset)
        {
            var storedCheckSum = ReadCheckSum(headerOffset);
            var calculatedCheckSum = CalculateCheckSum(headerOffset);
            if (storedCheckSum != calculatedCheckSum)
            {
                throw new TarCorruptedException();
            }
        }

        /// <summary>
        /// The sum is unsigned. For example, 512 header bytes all zero except the checksum field,
        /// which counts as eight spaces, give 8 * 32 = 256.
        /// </summary>
        private int CalculateCheckSum(int headerOffset)
        {
            const int checkSumOffsetInBytes = CheckSumFieldOffset;   //byte where the checksum offset

            var headerBytes = GetBuffer(TarRecordSize);

            Read(headerBytes, headerOffset, TarRecordSize);    // from start point to length == 512 bytes

            // checksum is calculated by taking the sum of byte values 
            // in the header bytes. However, while doing that we need
            // to treat the checksum offset block as ASCII space (dec: 32).
            for (var i = 0; i < CheckSumFieldLength; i++)
            {
                // This overwrites the shared buffer, so nothing may reuse its contents after this
                // point.
                headerBytes[checkSumOffsetInBytes + i] = (byte)Space;
            }

            var checkSum = 0;
            for (var i = 0; i < HeaderLength; i++)
            {
                checkSum += headerBytes[i];
            }
            
            return checkSum;
        }

        private string ReadFileName(int headerOffset)
        {
            var fileNameBytes = GetBuffer(FileNameFieldLength);
            Read(fileNameBytes, headerOffset, FileNameFieldLength);
            return ConvertToString(fileNameBytes);
        }

        private int ReadFileSize(int headerOffset)
        {
            var fileSizeBytes = GetBuffer(FileSizeFieldLength);
            Read(fileSizeBytes, headerOffset + FileSizeFieldOffset, FileSizeFieldLength);  // calculate additional offset
            var fileSizeString = ConvertToString(fileSizeBytes);
            
            return StringToIntOfBase8(fileSizeString);
        }

        private int ReadCheckSum(int headerOffset)
        {
            var checkSumBytes = GetBuffer(CheckSumFieldLength);
            Read(checkSumBytes, headerOffset + CheckSumFieldOffset, CheckSumFieldLength);  // calculate additional offset
            var charCheckSum = ConvertToString(checkSumBytes);
            
            return StringToIntOfBase8(charCheckSum);
        }

        private int ReadTypeFlag(int headerOffset)
        {
            var typeFlagBytes = GetBuffer(TypeFlagFieldLength);
            Read(typeFlagBytes, headerOffset + TypeFlagFieldOffset, TypeFlagFieldLength);  // calculate additional offset
            // A NUL flag is the older form of the regular file flag '0'; a letter flag such as 'L'
            // is an entry type this reader does not support.
            if (typeFlagBytes[0] == NormalTypeFlag)
            {
                return NormalTypeFlag;
            }
            int typeFlag;
            if (!int.TryParse(((char)typeFlagBytes[0]).ToString(), out typeFlag))
            {
                throw new TarFormatException();
            }
            return typeFlag;
        }

        /// <exception cref="EndOfStreamException">Unexpected end of file.</exception>
        private void Read(byte[] buffer, int offset, int count)
        {
            // Guards reads past the end; NestedFiles turns the resulting EndOfStreamException into
            // TarCorruptedException.
            if (_fileStream.Length - offset < count)
            {
                throw new EndOfStreamException();
            }

            _fileStream.Position = offset;
            var bytesRead = 0;
            var bufferOffset = 0;

            // The underlying System.IO.FileStream.Read(byte [], int, int) will block until the 
            // requested number of bytes are read, the end of the stream is reached, 
            // or an exception is thrown. 
            // BUT I already have some problems with it.
            // In order to prevent it read until stream end or until length of bytes are 0 while n != `byteToRead`
            do
            {
                count -= bytesRead;
                // Each pass writes after the bytes that the passes before it read.
                bufferOffset += bytesRead;
                bytesRead = _fileStream.Read(buffer, bufferOffset, count);
            }
            while (bytesRead < count && _fileStream.Position != _fileStream.Length);
        }

        private static string ConvertToString(byte[] bytes)
        {
            var nullByteIndex = Array.FindIndex(bytes, b => b == NormalTypeFlag);
            // A field that starts with NUL or has no NUL terminator at all is treated as corrupt;
            // a 12-byte size field therefore cannot use all 12 digits.
            if (nullByteIndex <= 0)
            {
                throw new TarCorruptedException();
            }

            var result = Encoding.ASCII.GetString(bytes, 0, nullByteIndex).Trim();
            if (result == string.Empty)
            {
                throw new TarCorruptedException();
            }

            return result;
        }

        /// <exception cref="TarCorruptedException">Invalid number of bytes.</exception>
        private static int StringToIntOfBase8(string number)
        {
            try
            {
                const int octalDigitBase = 0x8;
                return Convert.ToInt32(number, octalDigitBase);
            }
            catch (ArgumentException ex)
            {
                throw new TarCorruptedException("Cannot convert string to octal number.", ex);
            }
            catch (FormatException ex)
            {
                throw new TarCorruptedException("Cannot convert string to octal number.", ex);
            }
        }

        private static int MakeMultipleOf512(int number)
        {
            var remainder = number % TarRecordSize;
            // For example, 1000 rounds up to 1024 and 512 stays 512.
            return remainder == 0 ? number : number + TarRecordSize - remainder; // length of record must be an multiple of 512 throw the docs
        }

        /// <summary>
        /// Gets or allocates new buffer.
        /// </summary>
        private byte[] GetBuffer(int length)
        {
            // Every request of up to 512 bytes returns the same zeroed array, so each new request
            // wipes the bytes returned by the previous one.
            if (length <= _buffer.Length)
            {
                Array.Clear(_buffer, 0, _buffer.Length);
                return _buffer;
            }
         
            return new byte[length];
        }
    }
}
