/*
 * Defines an abstract base exception that carries an error code and a severity. The main
 * constructor builds its message from a resource string looked up by the key type name plus a
 * three-digit code, then fills in the arguments. If the lookup or formatting fails, the failure is
 * logged as severe and a fallback message that lists the arguments is used. Message adds the type
 * name and code. The code and severity survive serialization through GetObjectData and the
 * serialization constructor.
 */
using System;
using System.Runtime.Serialization;
using System.Reflection;
using System.Resources;
using System.Globalization;
using System.Text;

namespace Oblafen.Utilities
{
    /// <summary>
    /// Driver exception specifying the severity of the exception.
    /// </summary>
    [Serializable()]
    public abstract class OblafenException : System.ApplicationException
    {
        #region Static Members
        /// <summary>
        /// A single logger shared by all instances, used only when building a message fails.
        /// </summary>
        static OblafenLogger _logger = new OblafenLogger(typeof(OblafenException).FullName);

        /// <summary>
        /// Formats the error string.
        /// </summary>
        protected static string FormatErrorString(string resourceBaseFile, Type myType, int errorCode, params object[] args)
        {
            ResourceManager rm;
            // Example: type Foo with code 7 gives the key "Foo007"; codes above 999 simply grow
            // wider.
            string key = myType.Name + errorCode.ToString("D3", CultureInfo.InvariantCulture);
            string msg = null;
            try
            {
                // We need the ResourceManager in the same assembly as the exception type.
                rm = new ResourceManager(resourceBaseFile, myType.Assembly);
                msg = rm.GetString(key);
                if (msg == null)
                {
                    // Thrown so a missing resource takes the same fallback path as any other
                    // failure.
                    throw new ArgumentException("Cannot find resource named '" + key + "' in '" + resourceBaseFile + "'");
                }
                // Too few arguments for the template's placeholders raises FormatException, which
                // the catch below handles.
                return String.Format(CultureInfo.CurrentCulture, msg, args);
            }
            catch (Exception ex)
            {
                string m = String.Format(CultureInfo.InvariantCulture, "Error formatting exception {0}, error code {1}.",
                    myType.FullName, errorCode);
                _logger.Severe(m, ex);

                // include all arguments provided as a fallback
                var sb = new StringBuilder((msg == null) ? key : msg);
                for (int i = 0; i < args.Length; i++)
                {
                    sb.Append(" (").Append(i).Append("=").Append(args[i]).Append(")");
                }
                return sb.ToString();
            }
        }
        private static string ErrMsg(int errorCode, params object[] args)
        {
            // Passes typeof(OblafenException), not the derived type, so every key starts with
            // "OblafenException" and the resources are looked up in this class's assembly.
            return FormatErrorString("Oblafen.Util.UtilResources", typeof(OblafenException), errorCode, args);
        }
        #endregion

        #region Data Members
        /// <summary>
        /// Holds exception severity
        /// </summary>
        OblafenExceptionSeverity _severity = OblafenExceptionSeverity.Information;
        /// <summary>
        /// Stays 0 for every constructor except the coded one and the serialization one.
        /// </summary>
        private int _errorCode;
        #endregion

        #region Constructors
        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="severity">Exception severity</param>
        /// <param name="errorCode">Driver error code.</param>
        /// <param name="args">Additional params for the exception.</param>
        /// <param name="innerException">Inner exception.</param>
        protected OblafenException(OblafenExceptionSeverity severity, int errorCode, Exception innerException,
           params object[] args)
            : base(ErrMsg(errorCode, args), innerException)
        {
            // Set after the base constructor has already fixed the message.
            this.Severity = severity;
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// The message-only constructors leave severity at Information and the code at 0.
        /// </summary>
        protected OblafenException()
        {
        }

        protected OblafenException(string message)
            : base(message)
        {
        }

        protected OblafenException(string message, System.Exception innerException)
            : base(message, innerException)
        {
        }

        protected OblafenException(SerializationInfo info, StreamingContext context)
            : base(info, context)
        {
            // These names must match those written in GetObjectData, or deserialization fails.
            this._errorCode = info.GetInt32("oblafenErrorCode");
            this._severity = (OblafenExceptionSeverity)info.GetInt32("oblafenSeverity");
        }
        #endregion

        #region Properties
        /// <summary>
        /// Returns a message with class type name and error code.
        /// </summary>
        public override string Message
        {
            // Example: "Disk full [Ns.MyError:12] ", with a trailing space; a plain-message
            // exception shows code 0.
            get { return base.Message + " [" + this.GetType().FullName + ":" + this.ErrorCode + "] "; }
        }
        /// <summary>
        /// Error code, defined per exception class.
        /// </summary>
        public int ErrorCode
        {
            get { return this._errorCode; }
            set { this._errorCode = value; }
        }
        /// <summary>
        /// Exception Severity
        /// </summary>
        public OblafenExceptionSeverity Severity
        {
            get { return this._severity; }
            set { this._severity = value; }
        }
        #endregion

        #region Public Methods
        public static String NotSupportedMessage(MethodBase method)
        {
            // Gives, for example, "Ns.Type..ctor" for a constructor, because the name of a
            // constructor method is ".ctor".
            return method.DeclaringType.FullName + "." + method.Name;
        }
        #endregion

        #region GetObjectData
        public override void GetObjectData(SerializationInfo info, StreamingContext context)
        {
            info.AddValue("oblafenErrorCode", this._errorCode);
            info.AddValue("oblafenSeverity", (int)this._severity);
            // The base call adds the standard exception fields after the two custom values.
            base.GetObjectData(info, context);
        }
        #endregion
    }

    /// <summary>
    /// Exception severity's
    /// </summary>
    public enum OblafenExceptionSeverity
    {
        /// <summary>
        /// Information
        /// </summary>
        Information,
        /// <summary>
        /// Warning
        /// </summary>
        Warning,
        /// <summary>
        /// Failure
        /// </summary>
        Failure
    };
}
