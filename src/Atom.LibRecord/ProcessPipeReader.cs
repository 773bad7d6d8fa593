/*
 * Runs an external program and streams its standard output into a PipeWriter until output ends,
 * cancellation or an error. The executable path comes from the constructor and the arguments from
 * Arguments(). Any line the program writes to standard error kills the process. On failure the
 * process is killed if it is still running, and the writer is completed with the exception so the
 * pipe's reader sees the same failure. The exception is then rethrown. On success the writer is
 * completed normally.
 */
using Atom.LibRecord.Models.Persistence;
using Atom.LibRecord.Storage;
using Atom.LibRecord.RecordReader;
using Microsoft.Extensions.Logging;
using System;
using System.Diagnostics;
using System.IO.Pipelines;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Atom.LibRecord.Exceptions;

internal sealed partial class ProcessPipeReader : IRecordReader
{
    private readonly StreamEntity _stream;
    private readonly string _filePath;
    private readonly ILogger<ProcessPipeReader> _logger;

    public ProcessPipeReader(StreamEntity stream, string filePath, ILogger<ProcessPipeReader> logger)
    {
        _logger = logger;
        _stream = stream;
        _filePath = filePath;
    }

    public async Task ExecuteAsync(PipeWriter writer, CancellationToken cancellationToken)
    {
        using var process = new Process();

        var spawned = false;

        try
        {
            try
            {
                var fileName = _filePath;

                // When the given path does not exist, only the bare file name is passed on, so
                // Process.Start resolves it by name rather than by that path.
                if (!System.IO.File.Exists(fileName))
                {
                    fileName = System.IO.Path.GetFileName(fileName);
                }

                process.StartInfo = new ProcessStartInfo(fileName, Arguments())
                {
                    UseShellExecute = false,
                    RedirectStandardOutput = true,
                    RedirectStandardError = true,
                    RedirectStandardInput = true,
                    StandardErrorEncoding = Encoding.UTF8
                };

                process.EnableRaisingEvents = true;
                // Any non-null stderr line is treated as fatal and kills the process. A null Data
                // only marks the end of the error stream and is ignored.
                process.ErrorDataReceived += (_, e) =>
                {
                    if (e.Data == null)
                        return;
                    try
                    {
                        // Kill throws InvalidOperationException when the process is already gone,
                        // which is swallowed here.
                        process.Kill();
                    }
                    catch (InvalidOperationException)
                    {
                    }
                };
                process.Exited += (_, __) => process.Kill();

                process.Start();
                // Set only after Start succeeds, so the outer catch calls HasExited and Kill only
                // on a process that was actually started.
                spawned = true;

                process.BeginErrorReadLine();
            }
            catch (Exception ex)
            {
                // After logging, the rethrow reaches the outer catch, which completes the writer
                // with this error.
                _logger.LogError("Error starting capture {@ex}", ex);
                throw;
            }

            await CopyToAsync(process, writer, cancellationToken).ConfigureAwait(false);
            await writer.CompleteAsync().ConfigureAwait(false);
        }
        catch (Exception ex)
        {
            if (ex is OperationCanceledException)
                _logger.LogTrace("Recording stopped");
            else if (ex is ReaderClosedException)
                _logger.LogTrace("Reader closed");
            else
                _logger.LogDebug("Reader exception: ");

            // Killing here stops the child from outliving a cancelled or failed read.
            if (spawned && !process.HasExited)
            {
                process.Kill();
            }
            // Completing with the exception passes the failure to whoever reads the pipe. The
            // rethrow then passes it to the caller too.
            await writer.CompleteAsync(ex).ConfigureAwait(false);
            throw;
        }
    }


    /// <summary>
    /// Copies the process's stdout into the pipe. While the copy runs, cancellation also triggers
    /// CancelRequested on the process, and disposing the registration at the end unhooks it.
    /// </summary>
    private async ValueTask CopyToAsync(Process process, PipeWriter writer, CancellationToken cancellationToken)
    {
        var stream = process.StandardOutput.BaseStream;
        using var register = cancellationToken.Register(() => CancelRequested(process));

        // Returns when stdout reaches end of stream. It throws OperationCanceledException when the
        // token is cancelled during the copy.
        await stream.CopyToAsync(writer, cancellationToken).ConfigureAwait(false);
        // If output ended and the process has exited without a cancellation, the end is reported
        // as ReaderClosedException rather than as normal completion. If stdout ends while
        // HasExited is still false, the method returns normally, and the caller completes the
        // writer without an error.
        if (!cancellationToken.IsCancellationRequested && process.HasExited)
        {
            throw new ReaderClosedException();
        }
    }
}
