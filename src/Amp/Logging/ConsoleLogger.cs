/*
 * Writes each log entry to standard error as "[LEVEL] name: message". Newlines are turned into
 * spaces so each entry stays on one line.
 */
using System;

namespace Amp.Logging.Loggers
{
    public class ConsoleLogger : ILogger
    {
        private readonly string _name;

        public ConsoleLogger(string name)
        {
            _name = name;
        }

        public void Error(string message) => Write("ERROR", message);

        public void Error(Exception exception, string message)
        {
            // Appends the exception's type and message but not its stack trace.
            Write("ERROR", exception == null ? message : $"{message} {exception.GetType().Name}: {exception.Message}");
        }

        public void Info(string message) => Write("INFO", message);

        public void Debug(string message) => Write("DEBUG", message);

        private void Write(string level, string message)
        {
            Console.Error.WriteLine($"[{level}] {_name}: {message?.Replace(Environment.NewLine, " ")}");
        }
    }
}
