/*
 * Builds one Serilog logger lazily, at the first GetLogger, and hands out thin wrappers that tag
 * each entry with the caller's name. All wrappers share the same file sink, so every component
 * logs into one file.
 */
using System;
using System.IO;
using Serilog;
using Serilog.Core;

namespace LogManager
{
    /// <summary>
    /// Gives named loggers that all write to one Serilog file under the working directory.
    /// </summary>
    public static class LogDIController
    {
        /// <summary>
        /// The path is resolved from the current directory at the first call, not at load; shared:
        /// true lets other processes write the same file.
        /// </summary>
        private static readonly Lazy<Serilog.ILogger> Root = new Lazy<Serilog.ILogger>(() => new LoggerConfiguration()
            .MinimumLevel.Debug()
            .WriteTo.File(Path.Combine(Directory.GetCurrentDirectory(), "Logs", "SailPlayPlugin.log"),
                shared: true,
                outputTemplate: "{Timestamp:yyyy-MM-dd HH:mm:ss.fff} [{Level:u3}] {SourceContext}: {Message:lj}{NewLine}{Exception}")
            .CreateLogger());

        /// <summary>
        /// Each call makes a new wrapper; the name appears as {SourceContext} in the output
        /// template.
        /// </summary>
        public static ILogger GetLogger(string name) =>
            new Logger(Root.Value.ForContext(Constants.SourceContextPropertyName, name));

        private class Logger : ILogger
        {
            private readonly Serilog.ILogger logger;

            public Logger(Serilog.ILogger logger) => this.logger = logger;

            /// <summary>
            /// Messages go to Serilog as templates, so braces inside a message are read as property
            /// placeholders.
            /// </summary>
            public void Info(string message) => logger.Information(message);

            public void Warning(string message) => logger.Warning(message);

            public void Error(string message) => logger.Error(message);

            public void Error(Exception exception, string message) => logger.Error(exception, message);

            public Serilog.ILogger GetSerilogLogger() => logger;
        }
    }
}
