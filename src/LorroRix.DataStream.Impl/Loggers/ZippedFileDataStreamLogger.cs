/*
 * Copies an existing file into a subfolder under a root directory fixed at construction, creating
 * that subfolder when it is absent. Any exception raised during the copy is caught, so callers see
 * no failure.
 */
using LorroRix.IService.DataStream;
using System;
using System.IO;

namespace LorroRix.DataStream.Impl.Loggers
{
    public class ZippedFileDataStreamLogger : IDataStreamLogger
    {
        private string _logDirectoryPath;

        public ZippedFileDataStreamLogger(string logPath)
        {
            _logDirectoryPath = logPath;
        }

        public void LogDataStream(DateTime receiveDatetime, string data)
        {
        }

        public void LogDataStream(DateTime receiveDatetime, string logDirectory, string fileToLog)
        {
            try
            {
                // A blank path or one naming no existing file ends the call with nothing copied.
                if (string.IsNullOrWhiteSpace(fileToLog) || !File.Exists(fileToLog))
                {
                    return;
                }

                // A null subfolder becomes empty, so Path.Combine returns the root itself: root
                // "logs" with null gives "logs".
                logDirectory = logDirectory ?? string.Empty;

                string directory = Path.Combine(_logDirectoryPath, logDirectory);
                if (!Directory.Exists(directory))
                {
                    Directory.CreateDirectory(directory);
                }

                string filename = Path.GetFileName(fileToLog);
                // Only the source file name is kept, so "in/a.csv" with subfolder "x" lands at
                // "logs/x/a.csv".
                directory = Path.Combine(directory, filename);

                // Passing true replaces an earlier copy of the same name.
                File.Copy(fileToLog, directory, true);
            }
            catch (Exception)
            {

            }
        }

        public void Flush()
        {
            
        }
    }
}
