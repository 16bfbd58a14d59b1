using System.IO;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Common.Tar
{
   /// <summary>
   /// Stores the common information for tar nested file. 
   /// </summary>
   public sealed class NestedFileInfo
   {
      /// <summary>
      /// Path of the tar archive that holds the file; every stream created reopens this path.
      /// </summary>
      private readonly string _outerFilePath;
      /// <summary>
      /// Byte position where the file's contents start inside the outer archive.
      /// </summary>
      private readonly int _fileContentsOffset;

      /// <summary>
      /// Initializes a new instance of the <see cref="NestedFileInfo"/> class.
      /// </summary>
      /// <param name="outerFilePath">The outer file path.</param>
      /// <param name="fileName">Name of the file.</param>
      /// <param name="sizeInBytes">The size in bytes.</param>
      /// <param name="fileContentsOffset">The file contents offset in outer file.</param>
      public NestedFileInfo(string outerFilePath, string fileName, int sizeInBytes, int fileContentsOffset)
      {
         // A whitespace-only path or name is rejected with ArgumentException, not only null or
         // empty.
         Invariant.IsValidString(outerFilePath, "outerFilePath");
         Invariant.IsValidString(fileName, "fileName");
         Invariant.IsTrue(sizeInBytes >= 0, "invalid sizeInBytes");
         Invariant.IsTrue(fileContentsOffset >= 0, "invalid fileContentsOffset");

         _outerFilePath = outerFilePath;
         FileName = fileName;
         SizeInBytes = sizeInBytes;
         _fileContentsOffset = fileContentsOffset;
      }

      /// <summary>
      /// Gets the name of the file.
      /// </summary>
      /// <value>The name of the file.</value>
      public string FileName { get; private set; }

      /// <summary>
      /// Gets the size in bytes.
      /// </summary>
      /// <value>The size in bytes.</value>
      public int SizeInBytes { get; private set; }

      /// <summary>
      /// Creates the stream to access the nested file.
      /// </summary>
      /// <returns>Returns the FileStream to access the nested file.</returns>
      public Stream CreateStream()
      {
         // Each call returns a new stream over the same byte range; the caller owns and must
         // dispose it.
         return new NestedFileStream(_outerFilePath, _fileContentsOffset, SizeInBytes);
      }
   }
}
