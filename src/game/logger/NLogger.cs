/*
 * Adapts the game's Logger interface onto a single NLog logger. It offers one method per level
 * (Trace, Debug, Info, Warn, Error) for each shape of call: plain text, a format string with one
 * to nine values, and an exception alone, with text, or with text and one to three values. Every
 * method forwards straight to the NLog method of the same level with the arguments in the same
 * order, so filtering, formatting and output all happen inside NLog. Instances come from
 * NLogManager.GetLogger, and the levels they write at are governed by the NLog rules that
 * NLogManager's SetTo* methods rewrite.
 */
using NLog;

namespace game.logger
{
    /// <summary>
    /// Implementation of the Game Logger system.
    /// This logger using NLog
    /// </summary>
    public class NLogger : Logger
    {
        /// <summary>
        /// Resolved once at construction and used for every call. It is never reassigned, so an
        /// NLogger stays bound to the name it was created with. Level changes still reach it
        /// because NLogManager.SetLevel ends with ReconfigExistingLoggers, which updates loggers
        /// already handed out.
        /// </summary>
        private NLog.Logger _logger;

        /// <summary>
        /// Internal, so code outside this assembly gets instances through NLogManager.GetLogger.
        /// The name picks the NLog logger and therefore which configuration rules match it;
        /// GetLogger(Type) passes only type.Name, so two types with the same short name in
        /// different namespaces share one NLog logger name.
        /// </summary>
        internal NLogger(string name)
        {
            _logger = NLog.LogManager.GetLogger(name);
        }


        /// <summary>
        /// Text is logged as is. NLog drops it unless a rule for this name enables trace, which
        /// stops being so after NLogManager.SetToDebug or any higher level, since SetLevel sets
        /// each rule's range from the chosen level up to Fatal.
        /// </summary>
        public void Trace(string log)
        {
            _logger.Trace(log);
        }
        public void Debug(string log)
        {
            _logger.Debug(log);
        }
        public void Info(string log)
        {
            _logger.Info(log);
        }
        public void Warn(string log)
        {
            _logger.Warn(log);
        }
        /// <summary>
        /// Error is the highest level offered here; SetToError still lets it through, and only
        /// SetToOff, which disables NLog logging entirely, silences it.
        /// </summary>
        public void Error(string log)
        {
            _logger.Error(log);
        }
        /// <summary>
        /// NLog checks whether the level is enabled before it formats, so a disabled level costs
        /// only the call and the evaluation of val0, not the string building.
        /// </summary>
        public void Trace(string log, object val0)
        {
            _logger.Trace(log, val0);
        }
        public void Debug(string log, object val0)
        {
            _logger.Debug(log, val0);
        }
        /// <summary>
        /// The text is a format with val0 filling {0}: Info("loaded {0} lights", 12) writes "loaded
        /// 12 lights". Because the parameter is object, a value type such as 12 is boxed at the
        /// call, even when the level turns out to be disabled.
        /// </summary>
        public void Info(string log, object val0)
        {
            _logger.Info(log, val0);
        }
        public void Warn(string log, object val0)
        {
            _logger.Warn(log, val0);
        }
        public void Error(string log, object val0)
        {
            _logger.Error(log, val0);
        }
        /// <summary>
        /// Values map to placeholders by position: Trace("{0} -&gt; {1}", a, b) puts a in {0} and b
        /// in {1}, and the order of val0 and val1 is kept exactly as given.
        /// </summary>
        public void Trace(string log, object val0, object val1)
        {
            _logger.Trace(log, val0, val1);
        }
        public void Debug(string log, object val0, object val1)
        {
            _logger.Debug(log, val0, val1);
        }
        public void Info(string log, object val0, object val1)
        {
            _logger.Info(log, val0, val1);
        }
        public void Warn(string log, object val0, object val1)
        {
            _logger.Warn(log, val0, val1);
        }
        public void Error(string log, object val0, object val1)
        {
            _logger.Error(log, val0, val1);
        }
        /// <summary>
        /// Three values fill {0} through {2}, as in Trace("{0},{1},{2}", x, y, z) for a position;
        /// nothing here checks that the format actually uses them.
        /// </summary>
        public void Trace(string log, object val0, object val1, object val2)
        {
            _logger.Trace(log, val0, val1, val2);
        }
        public void Debug(string log, object val0, object val1, object val2)
        {
            _logger.Debug(log, val0, val1, val2);
        }
        public void Info(string log, object val0, object val1, object val2)
        {
            _logger.Info(log, val0, val1, val2);
        }
        public void Warn(string log, object val0, object val1, object val2)
        {
            _logger.Warn(log, val0, val1, val2);
        }
        public void Error(string log, object val0, object val1, object val2)
        {
            _logger.Error(log, val0, val1, val2);
        }
        /// <summary>
        /// From four values on, each overload still forwards them one by one in the same order, so
        /// this behaves like the three-value form with an extra {3}.
        /// </summary>
        public void Trace(string log, object val0, object val1, object val2, object val3)
        {
            _logger.Trace(log, val0, val1, val2, val3);
        }
        public void Debug(string log, object val0, object val1, object val2, object val3)
        {
            _logger.Debug(log, val0, val1, val2, val3);
        }
        public void Info(string log, object val0, object val1, object val2, object val3)
        {
            _logger.Info(log, val0, val1, val2, val3);
        }
        public void Warn(string log, object val0, object val1, object val2, object val3)
        {
            _logger.Warn(log, val0, val1, val2, val3);
        }
        public void Error(string log, object val0, object val1, object val2, object val3)
        {
            _logger.Error(log, val0, val1, val2, val3);
        }
        public void Trace(string log, object val0, object val1, object val2, object val3, object val4)
        {
            _logger.Trace(log, val0, val1, val2, val3, val4);
        }
        public void Debug(string log, object val0, object val1, object val2, object val3, object val4)
        {
            _logger.Debug(log, val0, val1, val2, val3, val4);
        }
        public void Info(string log, object val0, object val1, object val2, object val3, object val4)
        {
            _logger.Info(log, val0, val1, val2, val3, val4);
        }
        public void Warn(string log, object val0, object val1, object val2, object val3, object val4)
        {
            _logger.Warn(log, val0, val1, val2, val3, val4);
        }
        public void Error(string log, object val0, object val1, object val2, object val3, object val4)
        {
            _logger.Error(log, val0, val1, val2, val3, val4);
        }
        /// <summary>
        /// Six values fill {0} through {5}. This class has no params form, so a caller with more
        /// than nine values must format the text itself or split the entry.
        /// </summary>
        public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5)
        {
            _logger.Trace(log, val0, val1, val2, val3, val4, val5);
        }
        public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5)
        {
            _logger.Debug(log, val0, val1, val2, val3, val4, val5);
        }
        public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5)
        {
            _logger.Info(log, val0, val1, val2, val3, val4, val5);
        }
        public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5)
        {
            _logger.Warn(log, val0, val1, val2, val3, val4, val5);
        }
        public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5)
        {
            _logger.Error(log, val0, val1, val2, val3, val4, val5);
        }
        public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6)
        {
            _logger.Trace(log, val0, val1, val2, val3, val4, val5, val6);
        }
        public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6)
        {
            _logger.Debug(log, val0, val1, val2, val3, val4, val5, val6);
        }
        public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6)
        {
            _logger.Info(log, val0, val1, val2, val3, val4, val5, val6);
        }
        public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6)
        {
            _logger.Warn(log, val0, val1, val2, val3, val4, val5, val6);
        }
        public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6)
        {
            _logger.Error(log, val0, val1, val2, val3, val4, val5, val6);
        }
        public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7)
        {
            _logger.Trace(log, val0, val1, val2, val3, val4, val5, val6, val7);
        }
        public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7)
        {
            _logger.Debug(log, val0, val1, val2, val3, val4, val5, val6, val7);
        }
        public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7)
        {
            _logger.Info(log, val0, val1, val2, val3, val4, val5, val6, val7);
        }
        public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7)
        {
            _logger.Warn(log, val0, val1, val2, val3, val4, val5, val6, val7);
        }
        public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7)
        {
            _logger.Error(log, val0, val1, val2, val3, val4, val5, val6, val7);
        }
        /// <summary>
        /// Nine values is the largest form, val0 to val8 filling {0} to {8}.
        /// </summary>
        public void Trace(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8)
        {
            _logger.Trace(log, val0, val1, val2, val3, val4, val5, val6, val7, val8);
        }
        public void Debug(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8)
        {
            _logger.Debug(log, val0, val1, val2, val3, val4, val5, val6, val7, val8);
        }
        public void Info(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8)
        {
            _logger.Info(log, val0, val1, val2, val3, val4, val5, val6, val7, val8);
        }
        public void Warn(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8)
        {
            _logger.Warn(log, val0, val1, val2, val3, val4, val5, val6, val7, val8);
        }
        public void Error(string log, object val0, object val1, object val2, object val3, object val4, object val5, object val6, object val7, object val8)
        {
            _logger.Error(log, val0, val1, val2, val3, val4, val5, val6, val7, val8);
        }

        /// <summary>
        /// Only the exception is passed, as NLog's single argument with no separate message text;
        /// how it is rendered is up to the NLog layout.
        /// </summary>
        public void Trace(System.Exception e)
        {
            _logger.Trace(e);
        }
        public void Debug(System.Exception e)
        {
            _logger.Debug(e);
        }
        public void Info(System.Exception e)
        {
            _logger.Info(e);
        }
        public void Warn(System.Exception e)
        {
            _logger.Warn(e);
        }
        public void Error(System.Exception e)
        {
            _logger.Error(e);
        }
        /// <summary>
        /// The exception comes first, matching NLog's own order: it is attached to the event as its
        /// exception and log becomes the message, so a layout using ${exception} can show the stack
        /// trace next to the text.
        /// </summary>
        public void Trace(System.Exception e, string log)
        {
            _logger.Trace(e, log);
        }
        public void Debug(System.Exception e, string log)
        {
            _logger.Debug(e, log);
        }
        public void Info(System.Exception e, string log)
        {
            _logger.Info(e, log);
        }
        public void Warn(System.Exception e, string log)
        {
            _logger.Warn(e, log);
        }
        public void Error(System.Exception e, string log)
        {
            _logger.Error(e, log);
        }
        /// <summary>
        /// log is a format filled by val0 while the exception stays attached separately: Warn(e,
        /// "failed to load {0}", path) puts the path into the message.
        /// </summary>
        public void Trace(System.Exception e, string log, object val0)
        {
            _logger.Trace(e, log, val0);
        }
        public void Debug(System.Exception e, string log, object val0)
        {
            _logger.Debug(e, log, val0);
        }
        public void Info(System.Exception e, string log, object val0)
        {
            _logger.Info(e, log, val0);
        }
        public void Warn(System.Exception e, string log, object val0)
        {
            _logger.Warn(e, log, val0);
        }
        public void Error(System.Exception e, string log, object val0)
        {
            _logger.Error(e, log, val0);
        }
        public void Trace(System.Exception e, string log, object val0, object val1)
        {
            _logger.Trace(e, log, val0, val1);
        }
        public void Debug(System.Exception e, string log, object val0, object val1)
        {
            _logger.Debug(e, log, val0, val1);
        }
        public void Info(System.Exception e, string log, object val0, object val1)
        {
            _logger.Info(e, log, val0, val1);
        }
        public void Warn(System.Exception e, string log, object val0, object val1)
        {
            _logger.Warn(e, log, val0, val1);
        }
        public void Error(System.Exception e, string log, object val0, object val1)
        {
            _logger.Error(e, log, val0, val1);
        }
        /// <summary>
        /// Three values is the largest exception form; with more, the caller must pre-format the
        /// text.
        /// </summary>
        public void Trace(System.Exception e, string log, object val0, object val1, object val2)
        {
            _logger.Trace(e, log, val0, val1, val2);
        }
        public void Debug(System.Exception e, string log, object val0, object val1, object val2)
        {
            _logger.Debug(e, log, val0, val1, val2);
        }
        public void Info(System.Exception e, string log, object val0, object val1, object val2)
        {
            _logger.Info(e, log, val0, val1, val2);
        }
        public void Warn(System.Exception e, string log, object val0, object val1, object val2)
        {
            _logger.Warn(e, log, val0, val1, val2);
        }
        public void Error(System.Exception e, string log, object val0, object val1, object val2)
        {
            _logger.Error(e, log, val0, val1, val2);
        }
    }
}
