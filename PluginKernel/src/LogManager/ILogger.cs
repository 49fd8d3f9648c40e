/*
 * Plug-in logging contract with plain-message levels and access to the underlying Serilog logger.
 */
using System;

namespace LogManager
{
    public interface ILogger
    {
        void Info(string message);

        void Warning(string message);

        void Error(string message);

        void Error(Exception exception, string message);

        Serilog.ILogger GetSerilogLogger();
    }
}
