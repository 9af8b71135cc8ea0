// Stand-in for the host service's logging library (Google.Play.Games.Logging): one line a message
// on standard error, with its level and the logging type's name.
using System;
using System.Diagnostics;
using System.Runtime.CompilerServices;

namespace Google.Play.Games.Logging
{
    public sealed class Logger
    {
        private readonly string _typeName;

        private Logger(string typeName)
        {
            _typeName = typeName;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Logger ForEnclosingType() =>
            new Logger(new StackFrame(1, false).GetMethod()?.DeclaringType?.Name);

        public void Debug(string message) => Write("DEBUG", message);

        public void Info(string message) => Write("INFO", message);

        public void Info(string message, string details) => Write("INFO", message + details);

        public void Warn(string message) => Write("WARN", message);

        public void Error(string message) => Write("ERROR", message);

        private void Write(string level, string message) =>
            Console.Error.WriteLine($"{level} {_typeName}: {message}");
    }
}
