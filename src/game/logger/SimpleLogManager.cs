/*
 * Hands out named console loggers and holds the one process-wide threshold and clock they all
 * read. Each SimpleLogger checks the static LogLevel on every call and stamps its lines with the
 * stopwatch's elapsed time, so a Set call on any manager instance changes filtering for every
 * logger at once.
 */
using System;
using System.Diagnostics;

namespace game.logger
{
    public class SimpleLogManager : ILogManager
    {
        /// <summary>
        /// Threshold shared by all loggers. It starts at INFO, so Trace and Debug output stays
        /// hidden until SetToTrace or SetToDebug is called.
        /// </summary>
        public static SimpleLogger.LogLevel LogLevel = SimpleLogger.LogLevel.INFO;
        public static Stopwatch LoggerStopWatch;

        /// <summary>
        /// Starts the clock when the type is first used, so log timestamps count from that moment.
        /// </summary>
        static SimpleLogManager()
        {
            LoggerStopWatch = new Stopwatch();
            LoggerStopWatch.Start();
        }

        public Logger GetLogger(Type type)
        {
            // Uses the short type name without its namespace, so same-named types in different
            // namespaces print the same logger name.
            return GetLogger(type.Name);
        }

        public Logger GetLogger(String name)
        {
            // Returns a new instance on every call; nothing is cached.
            return new SimpleLogger(name);
        }

        public bool IsOff => LogLevel.Ordinal <= SimpleLogger.LogLevel.OFF.Ordinal;

        /// <summary>
        /// Compares the threshold's ordinal with the level's. With the threshold at INFO (3),
        /// IsDebug is false because 3 &lt;= 2 fails, while IsInfo, IsWarn and IsError are true.
        /// </summary>
        public bool IsTrace => !IsOff && LogLevel.Ordinal <= SimpleLogger.LogLevel.TRACE.Ordinal;

        public bool IsDebug => !IsOff && LogLevel.Ordinal <= SimpleLogger.LogLevel.DEBUG.Ordinal;

        public bool IsInfo => !IsOff && LogLevel.Ordinal <= SimpleLogger.LogLevel.INFO.Ordinal;

        public bool IsWarn => !IsOff && LogLevel.Ordinal <= SimpleLogger.LogLevel.WARN.Ordinal;

        public bool IsError => !IsOff && LogLevel.Ordinal <= SimpleLogger.LogLevel.ERROR.Ordinal;

        public void SetToTrace()
        {
            SetLevel(SimpleLogger.LogLevel.TRACE);
        }

        public void SetToDebug()
        {
            SetLevel(SimpleLogger.LogLevel.DEBUG);
        }

        public void SetToInfo()
        {
            SetLevel(SimpleLogger.LogLevel.INFO);
        }

        public void SetToWarn()
        {
            SetLevel(SimpleLogger.LogLevel.WARN);
        }

        public void SetToError()
        {
            SetLevel(SimpleLogger.LogLevel.ERROR);
        }

        public void SetToOff()
        {
            SetLevel(SimpleLogger.LogLevel.OFF);
        }

        private void SetLevel(SimpleLogger.LogLevel logLevel)
        {
            LogLevel = logLevel;
        }
    }
}
