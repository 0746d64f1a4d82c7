// Stand-in for Infopulse.Common.Logging, the maker's own logging library, which is not served:
// only the members that the service calls; each message is written, with its level, as one console line.
using System;

namespace Infopulse.Common.Logging
{
    public enum LogLevel
    {
        All,
        Error
    }

    public static class Logger
    {
        public static void Log(LogLevel level, string message)
        {
            Console.WriteLine("{0} {1}", level, message);
        }
    }
}
