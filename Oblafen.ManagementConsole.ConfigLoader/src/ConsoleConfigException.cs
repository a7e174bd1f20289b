/*
 * Defines a serializable exception whose main constructor turns a numeric code and format
 * arguments into a message through the static ErrMsg helper, then records the severity and code on
 * the instance. The other constructors take a message directly and leave Severity and ErrorCode
 * unset.
 */
using System;
using System.Runtime.Serialization;
using Oblafen.Utilities;
namespace Oblafen.ManagementConsole.ConfigLoader
{
    [Serializable]
    public class ConsoleConfigException : OblafenException
    {    
        /// <summary>
        /// Distinct codes from 1 to 11; callers pass one of these as errorCode to the main
        /// constructor, which forwards it to ErrMsg.
        /// </summary>
        public const int ErrorFailedToReadConfigSection     =  1;
        public const int ErrorInvalidXmlAttributeValue      =  2;
        public const int ErrorFailedToInstantiateMCLayoutConfig =  3;
        public const int ErrorConfigLoaderFailedToFindFile  =  4;
        public const int ErrorConfigLoaderArgumentsCannotBeNull             = 5;
        public const int ErrorFailedToFindRootElement			= 6;
        public const int ErrorPluginConfigInfoNotFound              = 7;        
        public const int ErrorFailedToValidateXmlSchema             = 8;
        public const int ErrorFailedToGetAppConfigurationData              = 9;
        public const int ErrorFailedToSaveFormSettings              = 10;
        public const int ErrorFailedToLoadModule                    = 11;
        /// <summary>
        /// ErrMsg must be static because it runs inside the base-constructor call, before the
        /// instance exists.
        /// </summary>
        public ConsoleConfigException(OblafenExceptionSeverity severity, int errorCode, Exception innerException, params object[] args)
			: base(ErrMsg(errorCode, args), innerException)
		{
			this.Severity = severity;
			this.ErrorCode = errorCode;
		}
        public ConsoleConfigException()
		: base()
	    {
	    }

        public ConsoleConfigException(string message)
		: base(message)
	    {
	    }

        public ConsoleConfigException(string message, Exception innerException)
		: base(message, innerException)
	    {
	    } 

        /// <summary>
        /// Used by the runtime when a serialized instance is rebuilt.
        /// </summary>
        protected ConsoleConfigException(SerializationInfo info, StreamingContext context)
		: base(info, context)
	    {
	    }
        private static string ErrMsg(int errorCode, params object[] args)
		{
			// Hands the fixed name string, this type, the code and args to the inherited
			// FormatErrorString, whose result becomes the exception message.
			return FormatErrorString("Oblafen.ManagementConsole.ConfigLoader.ConsoleConfigLoader", typeof(ConsoleConfigException), errorCode, args);
		}

    }
}
