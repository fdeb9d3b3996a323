/*
 * Keeps a local cache of files mirrored from a remote directory. It fetches the server's list of
 * paths with checksums, compares each against the SHA-256 of the local copy, and downloads the
 * files that differ. DownloadFileAsync registers one pending entry per URL and downloads into the
 * deployment temp directory. OnFileDownloadCompleted then moves the result into the local
 * directory and invokes every callback registered for that URL. The pending dictionary and the
 * queue of completed downloads are shared by these methods and guarded by locking on the hash
 * object; Dispose clears both and releases that object.
 */
namespace AlvoNor.Core
{
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Linq;
	using System.Runtime.CompilerServices;
	using System.Security.Cryptography;
	using System.Threading.Tasks;
	using LorsaRa.Common;
	using LorsaRa.Common.Collections;
	using LorsaRa.Common.Connections;
	using LorsaRa.Data;
	using LorsaRa.Products;
	using AlvoNor.Products;

	public class FileProvider : IFileProvider, IDisposable
	{
		public const string FileVersionsFileName = "Files.db";
		public const string DorretixCoilLicenceFileName = "myCoil.acd";

		/// <summary>
		/// Last fetched server list; null until passed in or refreshed, and replaced as a whole by
		/// RefreshFileData.
		/// </summary>
		private PathWithCheckSum[] _fileData;
		private string _remoteDirectory;
		private string _localDirectory;
		/// <summary>
		/// Also serves as the lock object for both download collections.
		/// </summary>
		private SHA256 _sha;
		/// <summary>
		/// Pending downloads keyed by full URL, each holding the relative path and the callbacks
		/// that receive (path, success).
		/// </summary>
		private Dictionary<string, Tuple<string, List<Action<string, bool>>>> _fileDownloadItems;
		/// <summary>
		/// Completions as (URL, success), queued only on the unit-test path and drained by
		/// IsDownloadingFiles.
		/// </summary>
		private HashSet<(string, bool)> _completedDownloads;

		public FileProvider(string localDirectory, string remoteDirectory, PathWithCheckSum[] fileData = null)
		{
			ValidationHelper.ValidateNonNullOrEmptyArgument(remoteDirectory, "removeDirectory");
			ValidationHelper.ValidateNonNullOrEmptyArgument(localDirectory, "localDirectory");

			_fileData = fileData;
			_localDirectory = localDirectory;
			_remoteDirectory = remoteDirectory;

			_fileDownloadItems = new Dictionary<string, Tuple<string, List<Action<string, bool>>>>();
			_completedDownloads = new HashSet<(string, bool)>();
			_sha = SHA256.Create();
		}

		public string RemoteDirectory => _remoteDirectory;
		public string LocalDirectory => _localDirectory;
		public PathWithCheckSum[] FileData => _fileData;

		/// <summary>
		/// Downloads the list file from the remote directory, reads it as compressed XML and
		/// returns its entries; any failure is logged and yields an empty array rather than an
		/// exception.
		/// </summary>
		public async Task<PathWithCheckSum[]> GetFileDataFromServer()
		{
			WebClientEx client = new WebClientEx();
			string url = Path.Combine(_remoteDirectory, FileVersionsFileName);

			try
			{
				byte[] bytes = await client.DownloadDataTaskAsync(url);

				XMLDataSourceBase xml = new CompressedXmlBuffer(bytes);
				// Registered before Query so the reader has the basic-type parsers in place when
				// it reads the entries.
				xml.Reader.Initializators.Add(
					(reader) => LorsaRa.Common.Helper.AddXMLBasicTypeDeserializators(reader.Version, reader.Activators, reader.XmlParsers));

				return xml.Query<PathWithCheckSum>().ToArray();
			}
			catch (Exception ex)
			{
				ApplicationLog.Instance.AddException(ex);
				return new PathWithCheckSum[0];
			}
		}

		/// <summary>
		/// Starts a background download of a path relative to the remote directory, or joins one
		/// already running for the same URL by only adding the callback. Paths that resolve outside
		/// the temp or local directory, and temp folders that cannot be created, are logged and
		/// dropped without calling the callback.
		/// </summary>
		public void DownloadFileAsync(string path, Action<string, bool> onDownloaded)
		{
			string url = Path.Combine(_remoteDirectory, path);

			lock (_sha)
			{
				Tuple<string, List<Action<string, bool>>> item;
				if (_fileDownloadItems.TryGetValue(url, out item))
				{
					if (onDownloaded != null)
					{
						item.Item2.Add(onDownloaded);
					}
					return;
				}

				string localTmpFilePath = Path.Combine(DeploymentManager.Instance.TempDirectory, path);
				if (!IsInsideDirectory(DeploymentManager.Instance.TempDirectory, localTmpFilePath)
					|| !IsInsideDirectory(_localDirectory, Path.Combine(_localDirectory, path)))
				{
					ApplicationLog.Instance.AddException(new ArgumentException("The file path is outside the target directory: " + path, nameof(path)));
					return;
				}

				string localTmpFileDir = Path.GetDirectoryName(localTmpFilePath);
				if (!Directory.Exists(localTmpFileDir))
				{
					try
					{
						Directory.CreateDirectory(localTmpFileDir);
					}
					catch (Exception ex)
					{
						ApplicationLog.Instance.AddException(ex);
						return;
					}
				}

				// Download from server...
				var webClient = DeploymentManager.Instance.CreateWebClient();
				webClient.DownloadFileCompleted += OnFileDownloadCompleted;

				var actions = new List<Action<string, bool>>();

				if (onDownloaded != null)
				{
					actions.Add(onDownloaded);
				}

				// Registered before the download starts so the completion handler, and any further
				// request for the same URL, finds the entry.
				_fileDownloadItems[url] = new Tuple<string, List<Action<string, bool>>>(path, actions);

				// The URL is passed as user state; OnFileDownloadCompleted uses it to look up this
				// entry.
				webClient.DownloadFileAsync(new Uri(url), localTmpFilePath, 3, url);
			}
		}

		/// <summary>
		/// Resolves both paths to absolute form and checks for a case-insensitive prefix. The added
		/// trailing separator keeps siblings out: with base C:\cache, C:\cache2\a.txt fails while
		/// C:\cache\sub\a.txt passes, and ..\ segments are resolved before the check. An empty base
		/// means the current directory.
		/// </summary>
		private static bool IsInsideDirectory(string baseDirectory, string path)
		{
			string basePath = Path.GetFullPath(string.IsNullOrEmpty(baseDirectory) ? "." : baseDirectory);
			if (!basePath.EndsWith(Path.DirectorySeparatorChar))
			{
				basePath += Path.DirectorySeparatorChar;
			}

			string fullPath = Path.GetFullPath(path);
			return fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Empties the local directory: top-level files first, then for each subdirectory its
		/// direct files followed by a recursive delete whose failure is only logged.
		/// </summary>
		public void DeleteAllCachedFiles()
		{
			foreach (var filePath in Directory.GetFiles(_localDirectory))
			{
				DeploymentManager.TryDeleteFile(filePath);
			}

			foreach (var dirPath in Directory.GetDirectories(_localDirectory))
			{
				foreach(var filePath in Directory.GetFiles(dirPath))
				{
					DeploymentManager.TryDeleteFile(filePath);
				}
				try
				{
					Directory.Delete(dirPath, true);
				}
				catch (Exception ex)
				{
					ApplicationLog.Instance.AddException(ex);
				}
			}
		}

		/// <summary>
		/// Returns the SHA-256 of the file, or null when it cannot be opened or read; the error is
		/// logged.
		/// </summary>
		public byte[] GetCheckSum(string localPath)
		{
			ValidationHelper.ValidateNonNullOrEmptyArgument(localPath, "localPath");

			byte[] checkSum = null;
			try
			{
				using var fileStream = File.OpenRead(localPath);
				checkSum = _sha.ComputeHash(fileStream);
			}
			catch (Exception ex)
			{
				ApplicationLog.Instance.AddException(ex);
				checkSum = null;
			}

			return checkSum;
		}

		/// <summary>
		/// Relative paths are resolved under the local directory, e.g. Data\a.xml becomes the local
		/// directory plus Data\a.xml; rooted paths pass through unchanged.
		/// </summary>
		public string GetFullPath(string path)
		{
			if (!Path.IsPathRooted(path))
			{
				return Path.Combine(_localDirectory, path);
			}

			return path;
		}

		/// <summary>
		/// Polled to learn whether downloads are still pending; before answering it runs the
		/// callbacks of queued completions and empties the queue, so true means some URL is still
		/// registered.
		/// </summary>
		public bool IsDownloadingFiles()
		{
			// execute complete handlers in the ui thread
			lock (_sha)
			{
				foreach (var item in _completedDownloads)
				{
					Tuple<string, List<Action<string, bool>>> actions;
					if (_fileDownloadItems.TryGetValue(item.Item1, out actions))
					{
						// Removed before the callbacks, so a request for this URL made from a callback
						// starts a fresh download.
						_fileDownloadItems.Remove(item.Item1);

						// Fire Event...
						if (actions != null)
						{
							foreach (var action in actions.Item2)
							{
								action(actions.Item1, item.Item2);
							}
						}
					}
				}
				_completedDownloads.Clear();

				return _fileDownloadItems.Count > 0;
			}
		}
  
		/// <summary>
		/// A second call returns at the null check.
		/// </summary>
		public void Dispose()
		{
			if (_sha == null)
			{
				return;
			}

			lock (_sha)
			{
				_fileDownloadItems.Clear();
				_completedDownloads.Clear();
			}
			_sha.Dispose();
			_sha = null;
		}

		/// <summary>
		/// Returns true when the local file is missing or unreadable, false when the server gives
		/// no checksum, and otherwise true only if the two SHA-256 values differ.
		/// </summary>
		public bool NeedsToDownloadFile(string path, byte[] checkSumOfFileOnServer)
		{
			ValidationHelper.ValidateNonNullOrEmptyArgument(path, "localPath");
			path = GetFullPath(path);

			byte[] checkSum = null;
			
			try
			{
				using (var fileStream = File.OpenRead(path))
				{
					checkSum = _sha.ComputeHash(fileStream);
				}
			}
			catch(Exception ex)
			{
				ApplicationLog.Instance.AddException(ex);
				checkSum = null;
			}
			
			if ((checkSum == null) || (checkSum.Length == 0))
			{
				return true;
			}

			if (checkSumOfFileOnServer.IsNullOrEmpty())
			{
				return false;
			}

			return !PathWithCheckSum.CheckSumsAreEqual(checkSumOfFileOnServer, checkSum);
		}

		public async Task RefreshFileData()
		{
			try
			{
				// GetFileDataFromServer already logs errors and returns an empty array, so a
				// failed fetch leaves _fileData empty rather than unchanged.
				_fileData = await GetFileDataFromServer();
			}
			catch(Exception ex)
			{
				ApplicationLog.Instance.AddException(ex);
			}
		}

		public PathWithCheckSum GetPathWithCheckSum(string path)
		{
			return GetPathWithCheckSum(FileData, path);
		}
		/// <summary>
		/// Finds the first entry whose directory part and file name each equal those of path,
		/// ignoring case; e.g. data\PUMP.XML matches an entry Data\pump.xml. Returns null when no
		/// list is loaded or nothing matches.
		/// </summary>
		public static PathWithCheckSum GetPathWithCheckSum(PathWithCheckSum[] fileData, string path)
		{
			if (fileData != null)
			{
				return fileData.FirstOrDefault(
					f => string.Equals(Path.GetDirectoryName(f.Path), Path.GetDirectoryName(path), StringComparison.OrdinalIgnoreCase)
					&& string.Equals(Path.GetFileName(f.Path), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase));
			}

			return null;
		}

		/// <summary>
		/// Runs when a web client finishes; the client is unsubscribed and disposed first, since
		/// each download uses its own client.
		/// </summary>
		private void OnFileDownloadCompleted(object sender, System.ComponentModel.AsyncCompletedEventArgs e)
		{
			var webClient = sender as WebClientEx;
			var url = e.UserState as string;

			webClient.DownloadFileCompleted -= OnFileDownloadCompleted;
			webClient.Dispose();

			Tuple<string, List<Action<string, bool>>> item = null;

			// Dispose clears the hash object, so the lock target is read once here.
			var syncRoot = _sha;
			if (syncRoot == null)
			{
				return;
			}

			lock (syncRoot)
			{
				// Only URLs registered by DownloadFileAsync are handled; any other completion is
				// ignored.
				if (!_fileDownloadItems.TryGetValue(url, out item))
				{
					// Something went wrong... !?!
					return;
				}
			}

			// Cancellation and errors both count as failure.
			bool success = !e.Cancelled && (e.Error == null);

			if (success)
			{
				try
				{
					var localTmpFilePath = Path.Combine(DeploymentManager.Instance.TempDirectory, item.Item1);
					var localFilePath = Path.Combine(_localDirectory, item.Item1);

					var localFileDir = Path.GetDirectoryName(localFilePath);
					if (!Directory.Exists(localFileDir))
					{
						Directory.CreateDirectory(localFileDir);
					}

					// An existing copy is deleted first, since File.Move throws when the target
					// already exists.
					if (File.Exists(localFilePath))
					{
						File.Delete(localFilePath);
					}

					File.Move(localTmpFilePath, localFilePath);
				}
				catch (Exception ex)
				{
					ApplicationLog.Instance.AddException(ex);
					// A failed move is reported to the callbacks as failure.
					success = false;
				}
			}
			else
			{
				try
				{
					// Removes any partial temp file; errors here are ignored.
					File.Delete(Path.Combine(DeploymentManager.Instance.TempDirectory, item.Item1));
				}
				catch
				{
				}
			}

			// It is a workaround to support unit tests, which have no synchronization context (UIThread)
			if (ApplicationInfo.IsUnitTest)
			{
				// Queued for IsDownloadingFiles, which removes the entry and runs the callbacks
				// later.
				lock (syncRoot)
				{
					_completedDownloads.Add((url, success));
				}
			}
			else
			{
				// execute complete handlers in the ui thread
				lock (syncRoot)
				{
					// Removed before the callbacks, so a request for this URL made from a callback
					// starts a fresh download.
					_fileDownloadItems.Remove(url);

					// Fire Event...
					foreach (var action in item.Item2)
					{
						// Callbacks receive the relative path, not the URL, and run while the lock
						// is held.
						action(item.Item1, success);
					}
				}
			}
		}
	}
}
