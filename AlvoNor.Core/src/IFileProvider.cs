/*
 * Declares members for keeping files in a local directory matched with a remote one, using
 * per-path checksums to decide on downloads and an asynchronous download that reports through a
 * callback.
 */
using System;

namespace AlvoNor.Core
{
    public interface IFileProvider
    {
        string RemoteDirectory { get; }
        string LocalDirectory { get; }

        PathWithCheckSum[] FileData { get; }

        System.Threading.Tasks.Task RefreshFileData();

        string GetFullPath(string path);

        byte[] GetCheckSum(string localPath);

        PathWithCheckSum GetPathWithCheckSum(string path);

        bool NeedsToDownloadFile(string path, byte[] checkSumOfFileOnServer);

        void DownloadFileAsync(string path, Action<string, bool> onDownloaded);

        bool IsDownloadingFiles();

        System.Threading.Tasks.Task<PathWithCheckSum[]> GetFileDataFromServer();
    }
}
