using System;
using NLog;

namespace game.logger
{
    /// <summary>
    /// Implementation of the Game LogManager system.
    /// This implementation uses NLog logging system.
    /// </summary>
    public class NLogManager : ILogManager
    {
        private NLog.Logger _testLogger;

        /// <summary>
        /// Instanciates a new NLogManager
        /// </summary>
        /// <param name="redirectConsole">If true all System.Out.Write* and System.Err.Write* will be redirected to NLog.</param>
        public NLogManager(bool redirectConsole = true)
        {
            if (redirectConsole)
            {
                Console.SetOut(new NLogTextWriter(LogLevel.Info));
                Console.SetError(new NLogTextWriter(LogLevel.Error));
            }
        }

        /// <summary>
        /// Return NLogger instance for given type
        /// </summary>
        public Logger GetLogger(Type type)
        {
            return GetLogger(type.Name);
        }

        /// <summary>
        /// Return NLogger instance for given name
        /// </summary>
        public Logger GetLogger(string name)
        {
            return new NLogger(name);
        }

        /// <summary>
        /// True if this logger is off.
        /// </summary>
        public bool IsOff
        {
            get
            {
                _testLogger ??= NLog.LogManager.GetLogger(typeof(NLogManager).Name);
                return !_testLogger.IsFatalEnabled;
            }
        }

        /// <summary>
        /// True if this logger is at the trace level
        /// </summary>
        public bool IsTrace
        {
            get
            {
                _testLogger ??= NLog.LogManager.GetLogger(typeof(NLogManager).Name);
                return _testLogger.IsTraceEnabled;
            }
        }

        /// <summary>
        /// True if this logger is at the debug level
        /// </summary>
        public bool IsDebug
        {
            get
            {
                _testLogger ??= NLog.LogManager.GetLogger(typeof(NLogManager).Name);
                return _testLogger.IsDebugEnabled;
            }
        }

        /// <summary>
        /// True if this logger is at the info level
        /// </summary>
        public bool IsInfo
        {
            get
            {
                _testLogger ??= NLog.LogManager.GetLogger(typeof(NLogManager).Name);
                return _testLogger.IsInfoEnabled;
            }
        }

        /// <summary>
        /// True if this logger is at the warn level
        /// </summary>
        public bool IsWarn
        {
            get
            {
                _testLogger ??= NLog.LogManager.GetLogger(typeof(NLogManager).Name);
                return _testLogger.IsWarnEnabled;
            }
        }

        /// <summary>
        /// True if this logger is the error level
        /// </summary>
        public bool IsError
        {
            get
            {
                _testLogger ??= NLog.LogManager.GetLogger(typeof(NLogManager).Name);
                return _testLogger.IsErrorEnabled;
            }
        }

        /// <summary>
        /// Set all loggers to TRACE level
        /// </summary>
        public void SetToTrace()
        {
            SetLevel(LogLevel.Trace);
        }

        /// <summary>
        /// Set all loggers to DEBUG level
        /// </summary>
        public void SetToDebug()
        {
            SetLevel(LogLevel.Debug);
        }

        /// <summary>
        /// Set all loggers to INFO level
        /// </summary>
        public void SetToInfo()
        {
            SetLevel(LogLevel.Info);
        }

        /// <summary>
        /// Set all loggers to WARN level
        /// </summary>
        public void SetToWarn()
        {
            SetLevel(LogLevel.Warn);
        }

        /// <summary>
        /// Set all loggers to ERROR level
        /// </summary>
        public void SetToError()
        {
            SetLevel(LogLevel.Error);
        }

        /// <summary>
        /// Set all loggers to OFF state, canceling all log entries.
        /// </summary>
        public void SetToOff()
        {
            SetLevel(LogLevel.Off);
        }

        private void SetLevel(LogLevel level)
        {
            if (level == LogLevel.Off)
            {
                NLog.LogManager.DisableLogging();
            }
            else
            {
                if (!NLog.LogManager.IsLoggingEnabled())
                    NLog.LogManager.EnableLogging();

                var rules = NLog.LogManager.Configuration.LoggingRules;
                foreach (var rule in rules)
                {
                    rule.SetLoggingLevels(level, LogLevel.Fatal);
                }
            }
            NLog.LogManager.ReconfigExistingLoggers();
        }
    }
}
