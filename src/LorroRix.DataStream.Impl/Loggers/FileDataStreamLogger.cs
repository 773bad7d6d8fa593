using NLog;
using NLog.Config;
using NLog.Targets;
using NLog.Targets.Wrappers;

using LorroRix.IService.DataStream;

using System;
using System.Text;

namespace LorroRix.DataStream.Impl.Loggers;

public class FileDataStreamLogger : IDataStreamLogger
{
    private string _logFilePath;
    private Logger _logger;

    /// <summary>
    /// One NLog target per typeName. A second logger with the same typeName reuses that target and
    /// repoints its file, so earlier instances also write to the new path.
    /// </summary>
    public FileDataStreamLogger(string logPath, string typeName)
    {
        this._logFilePath = logPath;

        // Configurer NLog
        string loggerName = typeName;

        // Assigning the configuration again below makes NLog reload it, which is how the new
        // target and rule take effect.
        LoggingConfiguration config = LogManager.Configuration ?? new LoggingConfiguration();
        var existingTarget = config.FindTargetByName(typeName);

        if (existingTarget == null)
        {
            // Configuration pour écrire dans un fichier spécifique
            var fileTarget = new FileTarget
            {
                CreateDirs = true,
                FileName = _logFilePath,
                Layout = "${longdate};${message}",
                KeepFileOpen = true,               // Garde le fichier ouvert
                OpenFileCacheTimeout = 30,         // Ferme le fichier après 30 sec d’inactivité
                Encoding = Encoding.UTF8
            };

            // The async wrapper queues writes, so Flush is needed before the file can be read back
            // complete.
            var asyncTarget = new AsyncTargetWrapper(fileTarget) { Name = typeName };

            config.AddTarget(asyncTarget);
            // This rule applies only to the logger named typeName at Info and above. LogDataStream
            // writes at Info, so it passes.
            var rule = new LoggingRule(loggerName, LogLevel.Info, asyncTarget);
            config.LoggingRules.Add(rule);

            LogManager.Configuration = config;
        }
        else
        {
            // Target exists → just update the file path
            if (existingTarget is AsyncTargetWrapper asyncWrapper &&
                asyncWrapper.WrappedTarget is FileTarget fileTarget)
            {
                fileTarget.FileName = _logFilePath;
            }
        }

        _logger = LogManager.GetLogger(loggerName);
    }

    public void LogDataStream(DateTime receiveDatetime, string data)
    {
        //We should log the original data
        if (!string.IsNullOrEmpty(data))
        {
            // Each line ends up with two timestamps: NLog's longdate for the write, then the
            // receive time, for example 2024-07-05 14:03:21.2500;payload.
            string log = receiveDatetime.ToString("yyyy-MM-dd HH:mm:ss.ffff") + ";" + data;

            _logger.Info(log);
        }
    }

    /// <summary>
    /// Use to add messageName variable to the logged data
    /// </summary>
    /// <param name="receiveDatetime"></param>
    /// <param name="messageName"></param>
    /// <param name="data"></param>
    public void LogDataStream(DateTime receiveDatetime, string messageName, string data)
    {
        //We should log the original data
        if (!string.IsNullOrEmpty(data))
        {
            string log = receiveDatetime.ToString("yyyy-MM-dd HH:mm:ss.ffff") + ";" + messageName + ";" + data;

            _logger.Info(log);
        }
    }

    public void Flush()
    {
        // Flushes every target of the factory, not only this logger's file.
        _logger?.Factory?.Flush();  // Forcer l’écriture dans le fichier
    }
}
