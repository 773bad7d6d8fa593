/*
 * Sets up an NLog logger named after the given type name that writes Info and above to a file
 * through an async wrapper. The first call for a name adds a file target and a rule to the global
 * configuration; later calls for that name only point the existing file target at the new path.
 * Either way the logger is then fetched from LogManager by that name.
 */
using NLog;
using NLog.Config;
using System.Text;

namespace Atom.Office.AddIn.Logs
{
    public class AddInLoggerConfig 
    {
        private string _logFilePath;
        private Logger _logger;

        public AddInLoggerConfig(string logPath, string typeName)
        {
            _logFilePath = logPath;
            // Reuses any loaded configuration so targets added earlier for other names stay in
            // place.
            var loggingConfiguration = LogManager.Configuration ?? new LoggingConfiguration();
            var existingTarget = loggingConfiguration.FindTargetByName(typeName);
            if (existingTarget == null)
            {
                var fileTarget = new NLog.Targets.FileTarget()
                {
                    CreateDirs = true,
                    FileName = _logFilePath,
                    Layout = "${longdate} - ${level:uppercase=true} - ${callsite:className=true:fileName=false:includeSourcePath=false:methodName=true}: ${message}",
                    KeepFileOpen = true,
                    OpenFileCacheTimeout = 30,
                    Encoding = Encoding.UTF8
                };
                var wrapper = new NLog.Targets.Wrappers.AsyncTargetWrapper(fileTarget) { Name = typeName };
                loggingConfiguration.AddTarget(wrapper);
                // The rule's name pattern is the type name itself, so only the logger with exactly
                // that name is routed to this file.
                var loggingRule = new LoggingRule(typeName, LogLevel.Info, wrapper);
                loggingConfiguration.LoggingRules.Add(loggingRule);
                // Reassigning Configuration makes NLog apply the added target and rule.
                LogManager.Configuration = loggingConfiguration;
            }
            else
            {
                var existingTargetWrapper = existingTarget as NLog.Targets.Wrappers.AsyncTargetWrapper;
                if (existingTargetWrapper != null)
                {
                    var existingTargetWrapperFile = existingTargetWrapper.WrappedTarget as NLog.Targets.FileTarget;
                    if (existingTargetWrapperFile != null)
                    {
                        existingTargetWrapperFile.FileName = _logFilePath;
                    }
                }
            }
            _logger = LogManager.GetLogger(typeName);
        }
        
        public Logger Logger => _logger;
    }
}
