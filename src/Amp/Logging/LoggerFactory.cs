/*
 * Creates a new ConsoleLogger on each call, named after the given string or the type's short name.
 */
using Amp.Logging.Loggers;

namespace Amp.Logging
{
    public static class LoggerFactory
    {
        public static ILogger GetLogger<T>()
        {
            return GetLogger(typeof(T).Name);
        }

        public static ILogger GetLogger(string name)
        {
            return new ConsoleLogger(name);
        }
    }
}
