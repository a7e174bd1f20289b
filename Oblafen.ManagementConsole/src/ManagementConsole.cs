/*
 * Defines the console's coded exception type and a single shared access point for the assembly's
 * localized strings and embedded files. A coded exception builds its message from an error number
 * and arguments through the shared formatter, then stores the severity and code. The Resource
 * instance is created once, is reached through ResManager, and reads strings from the assembly's
 * resource set. When a string key is missing, the single-key indexer throws the coded exception
 * with ErrorFailedToFindResource.
 */
using System;
using System.IO;
using System.Reflection;

using Oblafen.Utilities;

namespace Oblafen.ManagementConsole
{
    #region class OblafenConsoleException

    [Serializable]
    public class OblafenConsoleException : OblafenException
    {
        /// <summary>
        /// Callers pass these codes as errorCode, and each value must stay distinct from the
        /// others; the Resource indexer raises ErrorFailedToFindResource when a key has no string.
        /// </summary>
        public const int ErrorFailedToReadConfigSection = 1;
        public const int ErrorFailedToLoadMCLayoutConfig = 2;
        public const int ErrorMCLayoutConfigNotFound = 3;
        public const int ErrorFailedToSaveFormSettings = 4;
        public const int ErrorFailedToInvokeMethodInPlugin = 5;
        public const int ErrorFailedToFindResource = 6;
        public const int ErrorFailedToCreateAboutDialogBox = 7;

        /// <summary>
        /// Initializes a new instance of the <see cref="OblafenConsoleException"/> class
        /// that represents a Oblafen-specific base exception.
        /// </summary>
        /// <param name="severity">Severity of exception.  Valid values are defined by <see cref="OblafenExceptionSeverity"/> an enum in the <see cref="OblafenException"/> object.  This setting
        /// is used in the Catch block of the exception routine to determine how to handle the exception.</param>
        /// <param name="errorCode">The numeric error code, one of the constants defined by this class.</param>
        /// <param name="innerException">The causing exception, if known (null otherwise).</param>
        /// <param name="args">arguments for the error message (In .Net format <c>{0}, {1}, etc.</c>).  Use <c>null</c> if there are no arguments.</param>
        public OblafenConsoleException(OblafenExceptionSeverity severity, int errorCode, Exception innerException, params object[] args)
            : base(ErrMsg(errorCode, args), innerException)
        {
            // The base constructor has already run with the message from ErrMsg before these
            // inherited properties are set; the other constructors leave Severity and ErrorCode at
            // whatever values the base type gives them.
            this.Severity = severity;
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OblafenConsoleException" /> class.
        /// </summary>
        public OblafenConsoleException()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OblafenConsoleException" /> class with a specified error message.
        /// </summary>
        /// <param name="message">The message that describes the error.</param>
        public OblafenConsoleException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OblafenConsoleException" /> class
        /// with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="message">The error message that explains the reason for the exception.</param>
        /// <param name="innerException">The exception that is the cause of the current exception,
        ///  or a <see langword="null" /> reference (Nothing in Visual Basic) if no inner exception is specified.</param>
        public OblafenConsoleException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="OblafenConsoleException" /> class with serialized data.
        /// </summary>
        /// <param name="info">The <see cref="SerializationInfo" />
        ///     object that holds the serialized object data.</param>
        /// <param name="context">The <see cref="StreamingContext" />
        ///     object that contains the contextual information about the source or destination.</param>
        protected OblafenConsoleException(System.Runtime.Serialization.SerializationInfo info,
            System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }


        /// <summary>
        /// Builds an Error message string from a standardized exception format, which includes
        /// the assembly name, exception class, and specific errorCode with optional inserted
        /// arguments from the thrown exception.
        /// </summary>
        /// <param name="errorCode"></param>
        /// <param name="args">This parameter can be <see langword="null" /> or empty indicating there are
        ///     nop extra arguments to be inserted into the text string.</param>
        /// <returns></returns>
        private static string ErrMsg(int errorCode, params object[] args)
        {
            // ErrMsg is static because it must run inside the base-constructor call, before any
            // instance exists, so the module name and type are fixed here rather than taken from
            // the instance. For example, ErrorFailedToFindResource with args {"SaveMenu"} passes
            // that key through for insertion into the message; args may be null or empty.
            return OblafenException.FormatErrorString(
                "Oblafen.ManagementConsole.ManagementConsole",
                typeof(OblafenConsoleException),
                errorCode,
                args);
        }
    }

    #endregion

    #region class Resource

    /// <summary>
    /// Singleton for management console's resources manager.
    /// </summary>
    internal sealed class Resource
    {
        /// <summary>
        /// Assigned once by the static constructor and never replaced, so every caller of
        /// ResManager shares one ResourceManager.
        /// </summary>
        private static readonly Resource _resource;

        /// <summary>
        /// The runtime runs a static constructor once, before the type's first use, and makes other
        /// threads wait for it, so no extra locking is needed.
        /// </summary>
        static Resource()
        {
            _resource = new Resource();
        }

        public static Resource ResManager
        {
            get
            {
                return _resource;
            }
        }

        private System.Resources.ResourceManager _resourceManager = null;

        private Resource()
        {
            // The base name resolves to "Oblafen.ManagementConsole.ManagementConsole", and the
            // strings are read from the resource set of that name embedded in the assembly that
            // holds this class.
            _resourceManager = new System.Resources.ResourceManager(this.GetType().Namespace + ".ManagementConsole", Assembly.GetExecutingAssembly());
        }

        /// <summary>
        /// Indexer that returns the localized resource string corresponding to the specified
        /// <see cref="key"/>.
        /// </summary>
        /// <value>Returns a string corresponding to the <see cref="key"/>.</value>
        public string this[string key]
        {
            get
            {
                // GetString falls back from the current UI culture to its parents and then to the
                // neutral resources, and it returns null only when the key is found nowhere.
                string resString = this._resourceManager.GetString(key
                    , System.Globalization.CultureInfo.CurrentUICulture);

                if (resString == null)
                {
                    // The key is the only message argument, so the error text can name the missing
                    // entry; there is no inner exception because the lookup returned null without
                    // throwing.
                    throw new OblafenConsoleException(
                      OblafenExceptionSeverity.Failure, OblafenConsoleException.ErrorFailedToFindResource,
                      null, key);
                }

                return resString;
            }
        }

        /// <summary>
        /// Indexer that returns the localized resource string corresponding to the specified
        /// <see cref="key"/>.
        /// </summary>
        /// <value>Returns a string corresponding to the <see cref="key"/>.</value>
        /// <param name="par">Comma-separated list of parameters that need to be formatted into the 
        /// resource string defined by <see cref="key"/>'s corresponding value.</param>
        public string this[string key, params object[] par]
        {
            get
            {
                // Unlike the single-key indexer, this one has no null check: a missing key gives
                // string.Format a null format, which throws ArgumentNullException instead of the
                // coded exception. The lookup uses CurrentUICulture, the display language, and the
                // number and date formatting uses CurrentCulture. For example, the value "Saved {0} of {1}" with
                // par 3 and 5 yields "Saved 3 of 5".
                return string.Format(System.Globalization.CultureInfo.CurrentCulture, this._resourceManager.GetString(key
                    , System.Globalization.CultureInfo.CurrentUICulture), par);
            }
        }

        /// <summary>
        /// Returns a stream for the desired manifest resource name, or null if not found
        /// in this assembly.
        /// </summary>
        /// <param name="name">Full namespace qualified manifest resource name, e.g.,
        /// "Oblafen.ManagementConsole.help.htm".</param>
        /// <returns>Stream pointing to requested resource, or null if not found</returns>
        public Stream GetStream(string name)
        {
            // The name must match the full manifest name exactly, including case. A missing name
            // returns null rather than throwing, and the caller owns the returned stream and must
            // dispose it.
            return System.Reflection.Assembly.GetExecutingAssembly().GetManifestResourceStream(name);
        }
    }
    #endregion
}
