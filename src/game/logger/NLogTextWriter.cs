/*
 * Redirects console output into NLog under the logger name "System Console" at one fixed level, so
 * each finished line becomes a single log entry, while characters written one at a time are
 * buffered until a newline.
 */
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
        private readonly StringBuilder _buffer = new StringBuilder();

        public NLogTextWriter(LogLevel logLevel)
        {
            _logLevel = logLevel;
            _logger = NLog.LogManager.GetLogger("System Console");
        }

        public override void WriteLine(string text)
        {
            // Characters already buffered by Write(char) lead the entry.
            _logger.Log(_logLevel, _buffer.ToString() + text);
            _buffer.Clear();
        }

        public override void Write(char value)
        {
            if (value == '\n')
            {
                // Trimming '\r' lets a "\r\n" ending yield one clean entry.
                _logger.Log(_logLevel, _buffer.ToString().TrimEnd('\r'));
                _buffer.Clear();
            }
            else
            {
                _buffer.Append(value);
            }
        }

        public override Encoding Encoding
        {
            get => _encoding;
        }
    }
}
