/*
 * Defines one exception type whose main constructor turns a numeric error code and format
 * arguments into message text, then stores the code and a severity on the base-class properties.
 * The other constructors pass straight through to the base and leave code and severity unset. A
 * protected serialization constructor goes with the Serializable attribute so instances can be
 * serialized and rebuilt.
 */
namespace Oblafen.Licensing.KeyDiag
{
    using System;
    using System.Runtime.Serialization;
    using Oblafen.Utilities;

    [Serializable]
    public class KeyDiagException : OblafenException
    {
        /// <summary>
        /// Codes run without gaps from 1 upward, and each value is handed unchanged to the message
        /// lookup, so renumbering one changes which text it resolves.
        /// </summary>
        public const int ErrorFailedToInitializeConfigReader = 1;
        public const int ErrorInvalidXmlAttributeValue = 2;
        public const int ErrorFailedToFindRootElement = 3;
        public const int ErrorFailedToFindFile = 4;
        public const int ErrorFailedToReadHeaderConfigData = 5;
        public const int ErrorFailedToFindFolder = 6;
        public const int ErrorFailedToReadProductKeyDefinition = 7;
        public const int ErrorFailedToFindEnumeration = 8;
        public const int ErrorFailedToValidateXmlSchema = 9;
        public const int ErrorUndefinedKeyFieldType = 10;
        public const int ErrorFailedToParseConfigurationData = 11;
        public const int ErrorFailedToParseConfigEnumItems = 12;
        public const int ErrorFailedToParseProductConfigOptions = 13;
        public const int ErrorFailedToCreateKeyDiagHeaderDisplayInfo = 14;
        public const int ErrorFailedToCreateProductKeyDisplayInfo = 15;
        public const int ErrorFailedToReadLicenseInfoForAnyProduct = 16;
        public const int ErrorMemberVariableNotInitialized = 17;
        public const int ErrorFailedToCalculateGridWidth = 18;
        public const int ErrorFailedToCreateGridObject = 19;
        public const int ErrorFailedToFindResource = 20;
        public const int ErrorInvalidArgument = 21;
        public const int ErrorFailedToCreateProductButton = 22;
        public const int ErrorFailedToPrintLicenseReport = 23;
        public const int ErrorFailedToSaveLicenseReport = 24;
        public const int ErrorFailedToGetTableForLicenseWithNoConfiguration = 25;
        public const int ErrorUtilityMethodFailure = 26;
        public const int ErrorFailedToLocalizeLicenseHeader = 27;
        public const int ErrorFailedToLocalizeProductLicense = 28;
        public const int ErrorFailedToLocalizeLicenseItem = 29;
        public const int ErrorFailedToInstantiateKeyDiagDisplayInfo = 30;
        public const int ErrorFailedToCacheLicenseType = 31;
        public const int ErrorFailedToGetLicenseTypeFromCache = 32;
        public const int ErrorFailedToTransformIntoHtml = 33;
        public const int ErrorFailedToBuildXmlDocumentFromGrid = 34;
        public const int ErrorPrintDocumentIsNotInitialized = 35;
        public const int ErrorFailedNoLicenseKey = 36;
        public const int ErrorFailedLicenseService = 37;

        public KeyDiagException()
        {
        }

        public KeyDiagException(string message) : base(message)
        {
        }

        public KeyDiagException(string message, Exception innerException) : base(message, innerException)
        {
        }

        /// <summary>
        /// Deserialization calls this constructor; because it only forwards to the base, all state
        /// lives in the base class.
        /// </summary>
        protected KeyDiagException(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// The message comes from static ErrMsg inside the base-constructor call, because instance
        /// members aren't available yet; Severity and ErrorCode are set only after the base
        /// constructor returns.
        /// </summary>
        public KeyDiagException(OblafenExceptionSeverity severity, int errorCode, Exception innerException, params object[] args) : base(ErrMsg(errorCode, args), innerException)
        {
            base.Severity = severity;
            base.ErrorCode = errorCode;
        }

        private static string ErrMsg(int errorCode, params object[] args)
        {
            // Hands the resource base name and this type to the base helper, together with the
            // code and args, to build the message text.
            return FormatErrorString("Oblafen.Licensing.KeyDiag.KeyDiagResources", typeof(KeyDiagException), errorCode, args);
        }
    }

    /// <summary>
    /// Error codes of the configuration reader and the grid helper, named after the
    /// KeyDiagException codes whose messages they pick.
    /// </summary>
    public enum KeyDiagExceptions
    {
        CREATING_CONFIGURATIONREADER = KeyDiagException.ErrorFailedToInitializeConfigReader,
        INVALID_HEADER_CONFIG_FILE = KeyDiagException.ErrorFailedToFindRootElement,
        HEADER_CONFIG_FILE_NOT_FOUND = KeyDiagException.ErrorFailedToFindFile,
        LOADING_HEADER_INFORMATION = KeyDiagException.ErrorFailedToReadHeaderConfigData,
        PRODUCT_KEY_DIRECTORY_MISSING = KeyDiagException.ErrorFailedToFindFolder,
        LOADING_PRODUCT_KEY_INFORMATION = KeyDiagException.ErrorFailedToReadProductKeyDefinition,
        XML_SCHEMA_NOT_MATCH = KeyDiagException.ErrorFailedToValidateXmlSchema,
        UTILITY_PROPERTY_UNINITIALIZED_EXCEPTION = KeyDiagException.ErrorMemberVariableNotInitialized,
        CALCULATING_GRID_WIDTH = KeyDiagException.ErrorFailedToCalculateGridWidth,
        CREATING_GRID_OBJECT = KeyDiagException.ErrorFailedToCreateGridObject
    }

    /// <summary>
    /// Error codes of the key display information, the same numbers that the update display
    /// information throws at the matching places.
    /// </summary>
    public enum KeyDiagExceptionCode
    {
        KeyDiag_GeneralError = KeyDiagException.ErrorFailedToReadHeaderConfigData,
        KeyDiag_ProductConfigurationDefinitionsNotStored = KeyDiagException.ErrorFailedToReadLicenseInfoForAnyProduct,
        KeyDiag_KeyDisplayConstructionError = KeyDiagException.ErrorFailedToInstantiateKeyDiagDisplayInfo,
        KeyDiag_ConfigurationDirectoryNotfound = KeyDiagException.ErrorFailedToFindFolder,
        KeyDiag_LicenseConfigDisplayDefNotFound = KeyDiagException.ErrorFailedToCreateProductKeyDisplayInfo,
        KeyDiag_LicenseDisplayInfoNotAdded = KeyDiagException.ErrorFailedToGetLicenseTypeFromCache,
        KeyDiag_GetLicenseTypeInfoError = KeyDiagException.ErrorFailedToCacheLicenseType,
        KeyDiag_CreatingTableError = KeyDiagException.ErrorFailedToGetTableForLicenseWithNoConfiguration,
        KeyDiag_LicenseTypeDisplayInfoNotFound = KeyDiagException.ErrorFailedToCreateKeyDiagHeaderDisplayInfo,
        KeyDiag_LicenseConfigDataItemParseError = KeyDiagException.ErrorUndefinedKeyFieldType,
        KeyDiag_ParsingConfigDataError = KeyDiagException.ErrorFailedToParseConfigurationData,
        KeyDiag_ParsingConfigEnumItemsError = KeyDiagException.ErrorFailedToParseConfigEnumItems,
        KeyDiag_ConfigOptionsParsingError = KeyDiagException.ErrorFailedToParseProductConfigOptions
    }

    /// <summary>
    /// Status codes that the licensing module returns for a product's key.
    /// </summary>
    public enum KeyDiagStatus
    {
        KeyDiag_StatusSuccess = Constants.CCFLIC_OK,
        KeyDiag_StatusPKFile = Constants.CCFLIC_WAIT,
        KeyDiag_StatusNoValidPK = Constants.CCFLIC_NO_LIC,
        KeyDiag_StatusBadLib = Constants.CCFLIC_NO_KEY,
        KeyDiag_StatusNoProductKey = Constants.CCFLIC_NO_PRODUCT,
        KeyDiag_StatusExpired = Constants.CCFLIC_ERR_LIC_EXPIRED,
        KeyDiag_StatusWrongPK = Constants.CCFLIC_SERVICE_ERROR
    }

    /// <summary>
    /// Error codes of the view.
    /// </summary>
    public sealed class KeyDiagMessage
    {
        private KeyDiagMessage()
        {
        }

        public const int ProductButtonDisplayPosition = KeyDiagException.ErrorFailedToCreateProductButton;
        public const int KeyDiagDisplayPosition = KeyDiagException.ErrorFailedToCreateProductKeyDisplayInfo;
    }
}
