/*
 * Logging contract with error, info and debug levels, implemented by ConsoleLogger.
 */
using System;

namespace Amp.Logging
{
    public interface ILogger
    {
        void Error(string message);

        void Error(Exception exception, string message);

        void Info(string message);

        void Debug(string message);
    }
}
