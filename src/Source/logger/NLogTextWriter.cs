using System.IO;
using System.Text;
using NLog;

namespace game.logger
{
    public class NLogTextWriter : TextWriter
    {
        private readonly LogLevel _logLevel;
        private readonly NLog.Logger _logger;
        private Encoding _encoding;

        public NLogTextWriter(LogLevel logLevel)
        {
            _logLevel = logLevel;
            _logger = NLog.LogManager.GetLogger("System Console");
        }

        public override void WriteLine(string text)
        {
            _logger.Log(_logLevel, text);
        }

        public override Encoding Encoding
        {
            get => _encoding;
        }
    }
}
