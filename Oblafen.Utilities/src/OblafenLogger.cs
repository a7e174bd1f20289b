using System;
using System.Diagnostics;
using System.IO;

namespace Oblafen.Utilities
{
    /// <summary>
    /// Level paramter for <see cref="OblafenLogger.Log(OblafenLoggerLevel, string)"/>.
    /// Increasing values of severity indicate greater severity.
    /// </summary>
    public enum OblafenLoggerLevel
    {
        /// <summary>
        /// Indicates a critical error.
        /// </summary>
        /// <seealso cref="OblafenLogger.Severe(string)"/>
        /// <seealso cref="OblafenLogger.Severe(string, StackTrace)"/>
        /// <seealso cref="OblafenLogger.Severe(string, Exception)"/>
        Severe = 1000,

        /// <summary>
        /// Indicates a possible problem.
        /// </summary>
        /// <seealso cref="OblafenLogger.Warning(string)"/>
        /// <seealso cref="OblafenLogger.Warning(string, StackTrace)"/>
        /// <seealso cref="OblafenLogger.Warning(string, Exception)"/>
        Warning = 900,

        /// <summary>
        /// Indicates informational messages.
        /// </summary>
        /// <seealso cref="OblafenLogger.Info(string)"/>
        /// <seealso cref="OblafenLogger.Info(string, StackTrace)"/>
        /// <seealso cref="OblafenLogger.Info(string, Exception)"/>
        Info = 800
    }

    /// <summary>
    /// The <see cref="OblafenLogger"/> class implements a logging framework
    /// for simple tasks.
    /// </summary>
    public class OblafenLogger
    {
        private string _typeName;

        /// <summary>
        /// The default <see cref="System.IO.TextWriter"/> that may be assigned
        /// to <see cref="TextWriter"/>.
        /// By default, this property is set to <see cref="System.Console.Error"/>.
        /// </summary>
        public static readonly TextWriter DefaultWriter = Console.Error;

        private static TextWriter _textWriter = DefaultWriter;

        /// <summary>
        /// Called from constructor to initialize a new logger.
        /// </summary>
        /// <param name="typeName">Name of the type the logger reports for.</param>
        public OblafenLogger(string typeName)
        {
            this._typeName = typeName;
        }

        private void _writeLine(string msg)
        {
            if (TextWriter != null)
            {
                TextWriter.Write(msg);
                if (!msg.EndsWith(Environment.NewLine))
                {
                    TextWriter.WriteLine();
                }
            }
        }

        private void _log(OblafenLoggerLevel level, string msg, string exceptionMsg, string stackTraceMsg)
        {
            string levelString = (level == OblafenLoggerLevel.Severe) ? "SEVERE" :
                (level == OblafenLoggerLevel.Warning) ? "WARNING" :
                (level == OblafenLoggerLevel.Info) ? "INFO" :
                "LEVEL" + level;
            _writeLine(IsoFormat.Date(IsoFormatStyle.Readable) + " " + levelString + " " + this._typeName);
            _writeLine(msg);
            if (exceptionMsg != null)
            {
                _writeLine(exceptionMsg);
            }
            if (stackTraceMsg != null)
            {
                string trimmedTrace;
                if (stackTraceMsg.StartsWith(Environment.NewLine))
                {
                    trimmedTrace = stackTraceMsg.Substring(Environment.NewLine.Length);
                }
                else
                {
                    trimmedTrace = stackTraceMsg;
                }
                _writeLine(trimmedTrace);
            }
        }

        /// <summary>
        /// Specifies a text writer to receive the log output.
        /// By default, it is set to <see cref="Console.Error"/>.
        /// Set it to null to disable output.
        /// This is a global setting independent of any <see cref="OblafenLogger"/>
        /// instance.
        /// </summary>
        public static TextWriter TextWriter
        {
            get
            {
                return _textWriter;
            }
            set
            {
                _textWriter = value;
            }
        }

        /// <summary>
        /// Logs a message.
        /// </summary>
        /// <param name="level">Severity of the message.</param>
        /// <param name="msg">Message text.</param>
        /// <param name="stackTrace">Stack trace - not null.</param>
        public void Log(OblafenLoggerLevel level, string msg, StackTrace stackTrace)
        {
            _log(level, msg, null, stackTrace.ToString());
        }

        /// <summary>
        /// Logs a message.
        /// </summary>
        /// <param name="level">Severity of the message.</param>
        /// <param name="msg">Message text.</param>
        /// <param name="exception">Exception - may be null.</param>
        public void Log(OblafenLoggerLevel level, string msg, Exception exception)
        {
            string em = null;
            string st = null;
            if (exception != null)
            {
                em = exception.GetType().FullName + ": " + exception.Message;
                st = exception.StackTrace;
                for (Exception inner = exception.InnerException;
                    inner != null;
                    inner = inner.InnerException)
                {
                    st += Environment.NewLine + "... caused by " + inner.GetType().FullName + ": " + inner.Message +
                        Environment.NewLine + inner.StackTrace;
                }
            }
            this._log(level, msg, em, st);
        }

        /// <summary>
        /// Logs a message.
        /// </summary>
        /// <param name="level">Severity of the message.</param>
        /// <param name="msg">Message text.</param>
        public void Log(OblafenLoggerLevel level, string msg)
        {
            _log(level, msg, null, null);
        }

        /// <summary>
        /// Log an informational exception.
        /// </summary>
        /// <param name="msg">Message text.</param>
        /// <param name="exception">Exception instance.</param>
        public void Info(string msg, Exception exception)
        {
            Log(OblafenLoggerLevel.Info, msg, exception);
        }

        /// <summary>
        /// Log an informational stack trace.
        /// </summary>
        /// <param name="msg">Message text.</param>
        /// <param name="stackTrace">Stack trace.</param>
        public void Info(string msg, StackTrace stackTrace)
        {
            Log(OblafenLoggerLevel.Info, msg, stackTrace);
        }

        public void Info(string msg)
        {
            Log(OblafenLoggerLevel.Info, msg, (Exception)null);
        }

        /// <summary>
        /// Log a warning exception.
        /// </summary>
        /// <param name="msg">Message text.</param>
        /// <param name="exception">Exception instance.</param>
        public void Warning(string msg, Exception exception)
        {
            Log(OblafenLoggerLevel.Warning, msg, exception);
        }

        /// <summary>
        /// Log a warning stack trace.
        /// </summary>
        /// <param name="msg">Message text.</param>
        /// <param name="stackTrace">Stack trace.</param>
        public void Warning(string msg, StackTrace stackTrace)
        {
            Log(OblafenLoggerLevel.Warning, msg, stackTrace);
        }

        public void Warning(string msg)
        {
            Log(OblafenLoggerLevel.Warning, msg, (Exception)null);
        }

        /// <summary>
        /// Log a severe exception.
        /// </summary>
        /// <param name="msg">Message text.</param>
        /// <param name="exception">Exception instance.</param>
        public void Severe(string msg, Exception exception)
        {
            Log(OblafenLoggerLevel.Severe, msg, exception);
        }

        /// <summary>
        /// Log a severe stack trace.
        /// </summary>
        /// <param name="msg">Message text.</param>
        /// <param name="stackTrace">Stack trace.</param>
        public void Severe(string msg, StackTrace stackTrace)
        {
            Log(OblafenLoggerLevel.Severe, msg, stackTrace);
        }

        public void Severe(string msg)
        {
            Log(OblafenLoggerLevel.Severe, msg, (Exception)null);
        }


    }
}
