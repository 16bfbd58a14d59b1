/*
 * Streams the first .vmdk entry of a tar-format OVA file to a URL as the body of one HTTP POST. It
 * signals start, failure or completion through manual-reset events. UploadVirtualDisk first runs
 * PrepareUpload, which opens the file, finds the entry and opens the request stream. It then runs
 * RunUpload, which copies the entry and reads the reply. The file stream, tar reader and request
 * are kept in fields between those two steps. Its object parameter fits ParameterizedThreadStart,
 * so one thread can upload while another polls PercentLoaded.
 */
namespace EVVIVO.ObleTro.Deployment
{
	#region Using Directives

	using System;
	using System.IO;
	using System.Net;
	using System.Threading;

	using EVVIVO.ObleTro.Common;

	using tar_cs;

	#endregion

	public class DiskUploader
	{
		#region Constants and Fields

		private const string VmdkExtention = ".vmdk";

		/// <summary>
		/// 1,200,000 ms, that is 20 minutes.
		/// </summary>
		private const int RequestTimeout = 1200000;

		private readonly string _ovaPath;

		private long _fileSize;

		/// <summary>
		/// Written by the uploading thread and read by PercentLoaded, hence the Interlocked calls.
		/// </summary>
		private long _bytesLoaded;

		private Stream _ovaStream;

		private TarReader _vmdkReader;

		private Stream _requestStream;

		private HttpWebRequest _postRequest;

		#endregion

		#region Constructors and Destructors

		public DiskUploader(string ovaPath)
		{
			this._ovaPath = ovaPath;

			this.LoadStartedEvent = new ManualResetEvent(false);
			this.LoadErrorEvent = new ManualResetEvent(false);
			this.LoadCompletedEvent = new ManualResetEvent(false);
		}

		#endregion

		#region Public Properties

		public EventWaitHandle LoadStartedEvent { get; private set; }

		public EventWaitHandle LoadErrorEvent { get; private set; }

		public Exception LoadError { get; private set; }

		public EventWaitHandle LoadCompletedEvent { get; private set; }

		public int PercentLoaded
		{
			get
			{
				var bytesLoaded = Interlocked.Read(ref this._bytesLoaded);
				// For 512 of 2048 bytes sent, 512 / 2048f * 100 rounds to 25.
				return (int)Math.Round(bytesLoaded / (float)this._fileSize * 100);
			}
		}

		#endregion

		#region Public Methods and Operators

		public void UploadVirtualDisk(object url)
		{
			// The cast is outside any try, so a url that is not a string throws to the caller
			// without setting LoadErrorEvent.
			if (!this.PrepareUpload((string)url))
			{
				this.LoadErrorEvent.Set();
				return;
			}

			this.LoadStartedEvent.Set();

			if (!this.RunUpload())
			{
				this.LoadErrorEvent.Set();
				return;
			}

			this.LoadCompletedEvent.Set();
		}

		/// <summary>
		/// Clears the events, the byte counter and the error so the same instance can run another
		/// upload.
		/// </summary>
		public void Reset()
		{
			this.LoadStartedEvent.Reset();
			this.LoadCompletedEvent.Reset();
			this.LoadErrorEvent.Reset();

			Interlocked.Exchange(ref this._bytesLoaded, 0);

			this.LoadError = null;
		}

		#endregion

		#region Methods

		private bool PrepareUpload(string url)
		{
			try
			{
				this._ovaStream = File.OpenRead(this._ovaPath);
				this._vmdkReader = new TarReader(this._ovaStream);

				using (var buff = new MemoryStream())
				{
					// Entries before the disk are read into a throwaway buffer so the reader moves
					// past their data.
					while (this._vmdkReader.MoveNext(false))
					{
						if (this._vmdkReader.FileInfo.FileName.EndsWith(VmdkExtention))
						{
							break;
						}

						this._vmdkReader.Read(buff);
					}
				}

				// Also reached when the entries run out; a last name without .vmdk becomes an
				// error in the catch below.
				if (!this._vmdkReader.FileInfo.FileName.EndsWith(VmdkExtention))
				{
					throw new VCenterException();
				}

				this._fileSize = this._vmdkReader.FileInfo.SizeInBytes;

				this._postRequest = (HttpWebRequest)WebRequest.Create(url);
				this._postRequest.Proxy = null;
				this._postRequest.Timeout = RequestTimeout;
				// With buffering off, the set ContentLength lets the body stream straight to the
				// connection instead of collecting in memory.
				this._postRequest.AllowWriteStreamBuffering = false;

				this._postRequest.Method = "POST";
				this._postRequest.ContentType = "application/x-vnd.vmware-streamVmdk";
				this._postRequest.ContentLength = this._fileSize;

				this._requestStream = this._postRequest.GetRequestStream();
			}
			catch (Exception ex)
			{
				if (this._ovaStream != null)
				{
					this._ovaStream.Close();
				}

				if (this._requestStream != null)
				{
					this._requestStream.Close();
				}

				this.LoadError = ex;
				return false;
			}

			return true;
		}

		private bool RunUpload()
		{
			byte[] buff;
			try
			{
				int bytesRead;

				// Read returns -1 once the entry is exhausted; each chunk is counted after it is
				// written.
				while ((bytesRead = this._vmdkReader.Read(out buff)) != -1)
				{
					this._requestStream.Write(buff, 0, bytesRead);
					Interlocked.Add(ref this._bytesLoaded, bytesRead);
				}
			}
			catch (Exception ex)
			{
				this.LoadError = ex;
				return false;
			}
			finally
			{
				// Runs on success and failure alike, so the file is always closed.
				this._ovaStream.Close();
				try
				{
					this._requestStream.Close();
					// The host's answer tells whether it took the disk, and reading it frees the
					// connection.
					this._postRequest.GetResponse().Close();
				}
				catch (WebException ex)
				{
					// A host that refuses or fails the disk answers with an error: its answer is
					// closed as well, and the upload has failed unless it already had.
					if (ex.Response != null)
					{
						ex.Response.Close();
					}

					if (this.LoadError == null)
					{
						this.LoadError = ex;
					}
				}
			}

			return this.LoadError == null;
		}

		#endregion
	}
}
