/*
 * Declares an FTP client contract: connect, list the file items under a path with an optional
 * filter, download one remote file to a local path, and disconnect. Both async calls accept a
 * cancellation token that defaults to none.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Atom.Core;

namespace LorroRix.DataStream.Impl.SwissTiming
{
    internal interface IClientFtp : IDisposable
    {
        bool IsConnected { get; }

        void Connect();

        /// <summary>
        /// Returns a Result rather than throwing, so callers inspect it for the outcome.
        /// </summary>
        Result DisconnectStream();

        Task<Result> DownloadFileAsync(string localPath, string remotePath, CancellationToken token = default);

        Task<IEnumerable<FileItem>> GetFileItemsAsync(string path, string fileFilter = null, CancellationToken token = default);
    }
}
