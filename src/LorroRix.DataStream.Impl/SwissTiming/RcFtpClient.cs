/*
 * Puts FTP (FluentFTP) and SFTP (SSH.NET) behind one IClientFtp contract so callers can connect,
 * list remote files, download them and disconnect without knowing the protocol. RcFtpClientFactory
 * picks the implementation from SwissTimingConfig.UseSFTPProtocol. Each client builds its one
 * underlying connection object in its constructor, and callers must call Connect before listing or
 * downloading. DisconnectStream and Dispose both release that object and set the field to null,
 * after which the instance has no connection left to reuse.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Text.Json;
using Atom.Core;
using Newtonsoft.Json;
using Renci.SshNet.Common;
using Formatting = Newtonsoft.Json.Formatting;
using FluentFTP;
using Renci.SshNet;
using LorroRix.ObjectData.DataStream;

namespace LorroRix.DataStream.Impl.SwissTiming
{
    internal class RcFtpClient : IClientFtp
    {
        /// <summary>
        /// Built once in the constructor and set to null by DisconnectStream or Dispose, so
        /// IsConnected reports false afterwards.
        /// </summary>
        private AsyncFtpClient _ftpClient;
        public RcFtpClient(string ftpServerHostName, string ftpUserName, string ftpUserPassword, int ftpServerPortNumber)
        {
            this.FtpServerHostName = ftpServerHostName;
            this.FtpUserName = ftpUserName;
            this.FtpServerPortNumber = ftpServerPortNumber;
            // The password goes straight to the client and is not kept as a property, unlike host,
            // user and port; binary downloads keep file bytes unchanged.
            _ftpClient = new AsyncFtpClient(ftpServerHostName, ftpUserName, ftpUserPassword, ftpServerPortNumber, new FtpConfig
            {
                SocketKeepAlive = true,
                DownloadDataType = FtpDataType.Binary,
                DataConnectionType = FtpDataConnectionType.PASV  // PASV (standaard in de meeste tools)
            });
        }
        

        public int FtpServerPortNumber { get; }

        public string FtpServerHostName { get; }

        public string FtpUserName { get; }

        /// <summary>
        /// Falls back to false instead of throwing once the client has been released.
        /// </summary>
        public bool IsConnected => _ftpClient?.IsConnected??false;

        /// <summary>
        /// Blocks the calling thread until the async connect completes.
        /// </summary>
        public void Connect() => _ftpClient.Connect().GetAwaiter().GetResult();

        /// <summary>
        /// The field is cleared in finally even when an error occurs, so a second call skips the
        /// block and returns Ok.
        /// </summary>
        public Result DisconnectStream()       
        {
            if (_ftpClient != null)
            {
                try
                {
                    _ftpClient.Disconnect();
                    _ftpClient.Dispose();
                }
                catch (Exception ex)
                {
                    return Result.Fail("Disconnect error : " + ex.Message);
                }
                finally { _ftpClient = null; }
            }
            
            return Result.Ok();
        }

        /// <summary>
        /// Unlike DisconnectStream, exceptions from Disconnect propagate here, and the field is
        /// cleared only if both calls succeed.
        /// </summary>
        public void Dispose()
        {
            _ftpClient?.Disconnect();
            _ftpClient?.Dispose();
            _ftpClient = null;
        }

        public async Task<Result> DownloadFileAsync(string localPath, string remotePath, CancellationToken cancellationToken = default)
        {
            // FtpLocalExists.Resume continues an existing local file instead of overwriting it,
            // and nothing is verified afterwards. Any status other than Success, for example
            // Skipped, becomes a failure whose message is the enum name.
            var result = await _ftpClient.DownloadFile(localPath, remotePath, FtpLocalExists.Resume, FtpVerify.None, null, cancellationToken);
            if(result != FtpStatus.Success)
            {
                return Result.Fail(result.ToString());
            }
            return Result.Ok();
        }

        public async Task<IEnumerable<FileItem>> GetFileItemsAsync(string path, string fileFilter = null, CancellationToken token = default)
        {
            path = !string.IsNullOrWhiteSpace(fileFilter) ? path + fileFilter : path;
            var files = await _ftpClient.GetListing(path, token);
            return files?.Select(x => new FileItem(x.Name, x.FullName))?.ToArray();
        }

    }

    internal class RcFtpClientFactory
    {
        /// <summary>
        /// Returns null for a missing config, so callers must check the result before use.
        /// </summary>
        public static IClientFtp CreateClientFtp(SwissTimingConfig config)
        {
            if (config == null)
            {
                return null;
            }

            if (config.UseSFTPProtocol)
            {
                return new RcSFtpClient(config.FtpServerHostName, config.FtpUserName, config.FtpUserPassword, config.FtpServerPortNumber);
            }

            return new RcFtpClient(config.FtpServerHostName, config.FtpUserName, config.FtpUserPassword, config.FtpServerPortNumber);
        }
    }

    internal class RcSFtpClient : IClientFtp
    {
        /// <summary>
        /// Static, so all RcSFtpClient instances in the process share it. It is keyed by
        /// "host:port" and holds the base64 host key first seen for that endpoint.
        /// </summary>
        private static readonly ConcurrentDictionary<string, string> KnownHostKeys = new ConcurrentDictionary<string, string>();

        private SftpClient _ftpClient;
        public RcSFtpClient(string ftpServerHostName, string ftpUserName, string ftpUserPassword, int ftpServerPortNumber)
        {
            this.FtpServerHostName = ftpServerHostName;
            this.FtpUserName = ftpUserName;
            this.FtpServerPortNumber = ftpServerPortNumber;

            var authenticationMethod = new PasswordAuthenticationMethod(ftpUserName, ftpUserPassword);
            ConnectionInfo connectionInfo = new ConnectionInfo(ftpServerHostName, ftpServerPortNumber, ftpUserName, authenticationMethod);
            _ftpClient = new SftpClient(connectionInfo);
            _ftpClient.KeepAliveInterval = TimeSpan.FromSeconds(60);
            // Registered before Connect so the handshake's host key reaches
            // FtpClientHostKeyReceived.
            _ftpClient.HostKeyReceived += FtpClientHostKeyReceived;            
        }


        public int FtpServerPortNumber { get; }

        public string FtpServerHostName { get; }

        public string FtpUserName { get; }

        public bool IsConnected => _ftpClient?.IsConnected ?? false;

        /// <summary>
        /// Synchronous; the host-key check runs inside this call.
        /// </summary>
        public void Connect() => _ftpClient.Connect();

        public Result DisconnectStream()
        {
            if (_ftpClient != null)
            {
                try
                {
                    _ftpClient.Disconnect();
                    _ftpClient.Dispose();
                }
                catch (Exception ex)
                {
                    return Result.Fail("Disconnect error : " + ex.Message);                    
                }
                finally { _ftpClient = null; }
            }
           
            return Result.Ok();
        }

        public void Dispose()
        {
            _ftpClient?.Disconnect();
            _ftpClient?.Dispose();
            _ftpClient = null;
        }

        public async Task<Result> DownloadFileAsync(string localPath, string remotePath, CancellationToken cancellationToken = default)
        {
            try
            {
                var dirPath = Path.GetDirectoryName(localPath);
                // The token is passed only to this existence check, not to the download below. A
                // bare file name yields an empty directory, and creation is skipped.
                if (!string.IsNullOrWhiteSpace(dirPath) && !await Task.Run(() => Directory.Exists(dirPath), cancellationToken))
                {
                    Directory.CreateDirectory(dirPath);
                }
            }
            catch (Exception ex)
            {
                // Unlike the download failure below, this message includes the full exception
                // text, not just its message.
                return Result.Fail($"Error while creating directories. {ex}");
            }
            

            try
            {
                // Runs the blocking SSH.NET download on a thread-pool thread. FileMode.Create
                // truncates any existing local file, unlike the FTP client's resume.
                await Task.Run(() =>
                {
                    using FileStream localFile = new FileStream(localPath, FileMode.Create, FileAccess.Write);
                    _ftpClient.DownloadFile(remotePath, localFile);
                });

                return Result.Ok();
            }
            catch (Exception ex)
            {
                return Result.Fail("Error while downloading file: " + ex.Message);
            }
        }

        public async Task<IEnumerable<FileItem>> GetFileItemsAsync(string path, string fileFilter = null, CancellationToken token = default)
        {
            // ListDirectory is synchronous, so it is wrapped in Task.Run; the token is not passed
            // to it.
            var files = await Task.Run(() => _ftpClient.ListDirectory(path));
            // Here the filter is a case-insensitive name prefix applied locally, so "res" matches
            // "Results.xml". The FTP client instead sends its filter to the server as part of the
            // path.
            return !string.IsNullOrWhiteSpace(fileFilter)
                ? files?.Where(x => x.Name.StartsWith(fileFilter, StringComparison.InvariantCultureIgnoreCase))?.Select(x => new FileItem(x.Name, x.FullName))?.ToArray()
                : files?.Select(x => new FileItem(x.Name, x.FullName))?.ToArray();
        }

        /// <summary>
        /// On the first connection to a host:port, the received key is stored and accepted. Later
        /// connections, from any instance, get CanTrust only when their key equals the stored one.
        /// </summary>
        private void FtpClientHostKeyReceived(object sender, HostKeyEventArgs e)
        {
            if (e != null)
            {
                var hostKey = Convert.ToBase64String(e.HostKey ?? Array.Empty<byte>());
                var knownKey = KnownHostKeys.GetOrAdd($"{FtpServerHostName}:{FtpServerPortNumber}", hostKey);
                e.CanTrust = knownKey == hostKey;
            }
        }

    }
}
