/*
 * Sends a disk image to a URL as a single HTTP POST and reports progress through three wait
 * handles and a percentage. UploadVirtualDisk runs on the caller's thread. PrepareUpload opens the
 * request, and LoadStartedEvent is then set. RunUpload copies the stream in 4096-byte chunks,
 * after which either LoadCompletedEvent is set or LoadErrorEvent is set with LoadError holding the
 * exception. PercentLoaded reads the byte counter through Interlocked, so another thread can poll
 * it during the copy. Reset clears the handles, the counter and the error before another upload.
 */
using System;
using System.Net;
using System.Threading;
using EVVIVO.ObleTro.Common.ErrorHandling;

namespace EVVIVO.ObleTro.Deployment
{
    public class DiskUploader
    {
        /// <summary>
        /// This limit applies to each read or write on the request stream, not to the whole upload,
        /// whose overall Timeout is set to infinite.
        /// </summary>
        private static readonly TimeSpan WriteTimeout = TimeSpan.FromMinutes(10);
        private const int BufferSize = 4096;
        private readonly System.IO.Stream _vmdkFileStream;
        private readonly byte[] _buffer = new byte[BufferSize];

        private readonly long _fileSize;
        private long _bytesLoaded;
        private System.IO.Stream _requestStream;
        private HttpWebRequest _postRequest;

        public DiskUploader(System.IO.Stream vmdkFileStream)
        {
            Invariant.IsNotNull(vmdkFileStream, "vmdkFileStream");
            // A zero length is refused here, which also keeps PercentLoaded from dividing by zero.
            Invariant.IsTrue(vmdkFileStream.Length > 0, "Invalid vmdkFileStream.Length value.");

            _vmdkFileStream = vmdkFileStream;
            _fileSize = vmdkFileStream.Length;
            LoadStartedEvent = new ManualResetEvent(false);
            LoadErrorEvent = new ManualResetEvent(false);
            LoadCompletedEvent = new ManualResetEvent(false);
        }

        public EventWaitHandle LoadStartedEvent { get; private set; }
        public EventWaitHandle LoadErrorEvent { get; private set; }
        public Exception LoadError { get; private set; }
        public EventWaitHandle LoadCompletedEvent { get; private set; }

        public int PercentLoaded
        {
            get
            {
                long bytesLoaded = Interlocked.Read(ref _bytesLoaded);
                // The multiplication comes before the division so integer math keeps precision:
                // for 3,000 of 12,000 bytes, 300,000 / 12,000 gives 25.
                return (int) (bytesLoaded*100/_fileSize);
            }
        }

        public void UploadVirtualDisk(string url)
        {
            if (!PrepareUpload(url))
            {
                LoadErrorEvent.Set();
                return;
            }

            LoadStartedEvent.Set();

            if (!RunUpload())
            {
                LoadErrorEvent.Set();
                return;
            }

            LoadCompletedEvent.Set();
        }

        public void Reset()
        {
            LoadStartedEvent.Reset();
            LoadCompletedEvent.Reset();
            LoadErrorEvent.Reset();
            Interlocked.Exchange(ref _bytesLoaded, 0);
            LoadError = null;
        }

        private bool PrepareUpload(string url)
        {
            try
            {
                _postRequest = (HttpWebRequest) WebRequest.Create(url);
                _postRequest.Proxy = null;
                _postRequest.Timeout = Timeout.Infinite;
                _postRequest.ReadWriteTimeout = (int) WriteTimeout.TotalMilliseconds;
                // With buffering off and ContentLength set to the file size, the body is sent as
                // it is written rather than being held in memory.
                _postRequest.AllowWriteStreamBuffering = false;

                _postRequest.Method = "POST";
                _postRequest.ContentType = "application/x-vnd.vmware-streamVmdk";
                _postRequest.ContentLength = _fileSize;

                _requestStream = _postRequest.GetRequestStream();
            }
            catch (Exception ex)
            {
                if (_requestStream != null)
                    _requestStream.Close();
                LoadError = ex;
                return false;
            }
            return true;
        }

        private bool RunUpload()
        {
            try
            {
                // Rewinding lets a second upload after Reset send the whole file again.
                _vmdkFileStream.Position = 0;

                while (true)
                {
                    int bytesRead = _vmdkFileStream.Read(_buffer, 0, _buffer.Length);
                    if (bytesRead == 0)
                        break;
                    _requestStream.Write(_buffer, 0, bytesRead);
                    // The counter is added to after each write, so progress counts the bytes
                    // already handed to the request stream.
                    Interlocked.Add(ref _bytesLoaded, bytesRead);
                }
            }
            catch (Exception ex)
            {
                LoadError = ex;
                return false;
            }
            finally
            {
                try
                {
                    // Closing the request stream ends the body before the response is requested.
                    _requestStream.Close();
                    // The host's answer frees the connection: unread, it stays taken, and with two per
                    // host a third upload to the host would wait for ever.
                    _postRequest.GetResponse().Close();
                }
                catch (WebException ex)
                {
                    // A host that refuses or fails the disk answers with an error status: its answer
                    // is closed as well, and the upload has failed unless it already had.
                    if (ex.Response != null)
                        ex.Response.Close();
                    if (LoadError == null)
                        LoadError = ex;
                }
            }

            // Returns true only when neither the copy nor the response step recorded an error.
            return LoadError == null;
        }
    }
}
