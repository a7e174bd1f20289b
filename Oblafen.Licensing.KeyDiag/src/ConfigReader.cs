/*
 * Loads the licensing configuration once per process: a header file named hdrcfg.xml next to the
 * assembly, and every .xml file in the ConfigFiles subfolder. Each file is loaded into an
 * XmlDocument. If its root is an encryptedData element, it is first passed through
 * DataProtection.Read. The expected root element is then validated against an XSD embedded as a
 * resource and deserialized with XmlSerializer. The private constructor does all of this, so
 * Instance() either returns a fully loaded object or throws a KeyDiagException whose code names
 * the stage that failed.
 */
using System;
using System.Collections;
using System.Reflection;
using System.Globalization;
using System.IO;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using Oblafen.Licensing.KeyDiag.KeyDiagDataProtection;
using Oblafen.Utilities;

namespace Oblafen.Licensing.KeyDiag
{
    /// <summary>
    /// Reads, validates and creates Key definition and Header Configuration objects from the configuration files .
    /// </summary>
    internal class ConfigReader
    {

        #region Private Data Members and Constants.

        /// <summary>
        /// Looked up directly in the assembly directory, not in the ConfigFiles folder.
        /// </summary>
        private const string CONFIG_HEADER_FILE = "hdrcfg.xml";
        /// <summary>
        /// Starts with a backslash because it is appended straight to the assembly path with no
        /// separator added.
        /// </summary>
        private const string PRODUCT_KEY_DEFINITION_FOLDER = @"\ConfigFiles";
        /// <summary>
        /// Schema names are resource-name suffixes, not file paths; ValidateSchema prefixes them
        /// with the class namespace.
        /// </summary>
        private const string HEADER_CONFIG_SCHEMA = @"hdrcfg.xsd";
        private const string PRODUCT_CONFIG_SCHEMA = @"pkdcfg.xsd";

        /// <summary>
        /// Set only after a constructor call completes, so if construction throws it stays null and
        /// the next Instance() call tries the whole load again.
        /// </summary>
        private static ConfigReader _configReader = null;

        /// <summary>
        /// Maps each product's ProductID to its deserialized KeyDiagOblafenProduct.
        /// </summary>
        private Hashtable _productKeyDefinitions = null;

        private KeyDiagHeaderConfigData _headerConfigData = null;

        /// <summary>
        /// Set to false by ValidationCallBack when the validating reader reports a problem;
        /// ValidateSchema checks it after its read loop.
        /// </summary>
        private bool _isValidDocument = true;

        /// <summary>
        /// Validation messages, one per line, collected by ValidationCallBack and passed into the
        /// schema-mismatch exception.
        /// </summary>
        private string _schemaErrors;
        #endregion

        #region Public Functions.

        /// <summary>
        /// Creates an object of the ConfigReader type and stores it locally if 
        /// the object is not already availbale. Otherwise, returns the Object available.
        /// </summary>
        /// <returns>ConfigReader object</returns>
        public static ConfigReader Instance()
        {
            try
            {
                // The first call does all the file reading and validation through the constructor;
                // later calls return the cached object.
                if (_configReader == null)
                {
                    _configReader = new ConfigReader();
                }
                return _configReader;
            }
            catch (KeyDiagException)
            {
                throw;
            }
            catch (Exception e)
            {
                // Exceptions that are not KeyDiagException are wrapped with the
                // CREATING_CONFIGURATIONREADER code; KeyDiagExceptions pass through unchanged
                // above.
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptions.CREATING_CONFIGURATIONREADER, e);
            }
        }
        #endregion

        #region Public Properties

        /// <summary>
        /// Empty, not null, when the ConfigFiles folder holds no .xml files.
        /// </summary>
        public Hashtable ProductKeyDefinitions
        {
            get { return _productKeyDefinitions; }
        }

        public KeyDiagHeaderConfigData HeaderConfigData
        {
            get { return _headerConfigData; }
        }

        #endregion

        #region Private Functions.

        /// <summary>
        /// Class Constructor which initalizes the local variables with valid data.
        /// </summary>
        private ConfigReader()
        {
            try
            {
                // The header is loaded first, so a missing or invalid header stops construction
                // before any product file is read.
                _headerConfigData = GetHeaderConfigData();
                _productKeyDefinitions = GetProductKeyDefinitions();

            }
            catch (KeyDiagException)
            {
                throw;
            }
        }

        /// <summary>
        /// Loads and validates the Header Configuration file.
        /// </summary>
        private KeyDiagHeaderConfigData GetHeaderConfigData()
        {

            //Find the Header Configuration file in the executable directory.
            string keyConfigurationHeaderFileFullName = null;
            KeyDiagHeaderConfigData headerConfigData = null;
            try
            {
                // Open Header Configuration xml file to read
                string confFilePath = Utility.GetCurrentAssemblyPath();
                // The header path is the directory returned by Utility.GetCurrentAssemblyPath with
                // a backslash and hdrcfg.xml appended.
                FileInfo hdrConfigFileInfo = new FileInfo(confFilePath + @"\" + CONFIG_HEADER_FILE);

                if (hdrConfigFileInfo.Exists)
                {
                    XmlSerializer serializer = new XmlSerializer(typeof(KeyDiagHeaderConfigData));
                    keyConfigurationHeaderFileFullName = hdrConfigFileInfo.FullName;

                    XmlDocument hdrConfFile = new XmlDocument();
                    // With a null resolver, loading does not fetch external DTDs or entities that
                    // the file refers to.
                    hdrConfFile.XmlResolver = null;
                    using (FileStream fsOpen = new FileStream(keyConfigurationHeaderFileFullName, FileMode.Open, FileAccess.Read))
                    {
                        hdrConfFile.Load(fsOpen);
                    }
                    XmlNode headerConfigurationNode = null;
                    // A root encryptedData element marks a protected file; any other root is
                    // treated as plain XML and validated as it is.
                    XmlNode encryptedHeaderNode = hdrConfFile.SelectSingleNode("/encryptedData");
                    if (encryptedHeaderNode != null)
                    {
                        DataProtection dataProtectionObject = new DataProtection();
                        dataProtectionObject.Init(null);
                        // The document returned by Read, not the encrypted one, is the one that
                        // gets validated and deserialized.
                        XmlDocument headerFileDocument = dataProtectionObject.Read(encryptedHeaderNode);
                        headerConfigurationNode = ValidateKeyHeaderFile(headerFileDocument);
                    }
                    else
                    {
                        headerConfigurationNode = ValidateKeyHeaderFile(hdrConfFile);
                    }

                    // Deserializes from the validated node's OuterXml, so only the
                    // KeyDiagHeaderConfigData element and its content are used.
                    headerConfigData = (KeyDiagHeaderConfigData)serializer.Deserialize(new StringReader(headerConfigurationNode.OuterXml));
                }
                else
                {
                    // Reports the missing file by its full path; the first catch below rethrows
                    // this exception unchanged.
                    throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptions.HEADER_CONFIG_FILE_NOT_FOUND, null, hdrConfigFileInfo.FullName);
                }
                return headerConfigData;
            }
            catch (KeyDiagException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptions.LOADING_HEADER_INFORMATION, e);
            }

        }

        /// <summary>
        /// Loads and validates the product key configuration files.
        /// </summary>
        private Hashtable GetProductKeyDefinitions()
        {
            string keyConfigurationFileFullName = null;
            try
            {
                string confFilePath = Utility.GetCurrentAssemblyPath() + PRODUCT_KEY_DEFINITION_FOLDER;
                DirectoryInfo dirInfo = new DirectoryInfo(confFilePath);

                if (!dirInfo.Exists)
                {
                    // Thrown outside the inner try, so the outer catch rethrows it as it is
                    // instead of wrapping it with a file name.
                    throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptions.PRODUCT_KEY_DIRECTORY_MISSING, null, confFilePath);
                }

                // GetFiles lists only the top level of the folder; subfolders are not searched.
                FileInfo[] keyConfigFiles = dirInfo.GetFiles();
                Hashtable productKeyDefinitions = new Hashtable();
                XmlSerializer serializer = new XmlSerializer(typeof(KeyDiagOblafenProduct));
                try
                {
                    foreach (FileInfo keyConfigFile in keyConfigFiles)
                    {
                        // Get Product Key Definition files and Load the objects.
                        if (".XML" == keyConfigFile.Extension.ToUpper(CultureInfo.InvariantCulture))
                        {

                            // Recorded before the file is opened so the inner catch can name the
                            // file that failed.
                            keyConfigurationFileFullName = keyConfigFile.FullName;

                            XmlDocument productXmlDoc = new XmlDocument();
                            productXmlDoc.XmlResolver = null;
                            using (FileStream fsOpen = new FileStream(keyConfigurationFileFullName, FileMode.Open, FileAccess.Read))
                            {
                                productXmlDoc.Load(fsOpen);
                            }
                            
                            XmlNode productKeyDefinitionNode = null;
                            XmlNode encryptedProductKeyNode = productXmlDoc.SelectSingleNode("/encryptedData");
                            if (encryptedProductKeyNode!= null)
                            {
                                DataProtection dataProtectionObject = new DataProtection();
                                dataProtectionObject.Init(null);
                                XmlDocument productKeyDocument = dataProtectionObject.Read(encryptedProductKeyNode);
                                productKeyDefinitionNode = ValidateKeyConfigFile(productKeyDocument);
                            }
                            else
                            {
                                productKeyDefinitionNode = ValidateKeyConfigFile(productXmlDoc);
                            }
                            
                            KeyDiagOblafenProduct productDefinition = (KeyDiagOblafenProduct)serializer.Deserialize(new StringReader(productKeyDefinitionNode.OuterXml));
                            // Hashtable.Add throws on a repeated ProductID, so two files defining
                            // the same product stop the load at the second one.
                            productKeyDefinitions.Add(productDefinition.ProductID, productDefinition);
                        }
                    }
                }
                catch (Exception e)
                {
                    // Every failure inside the loop, including KeyDiagExceptions from validation,
                    // is wrapped here with the current file name; products already added are
                    // discarded along with the table.
                    throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptions.LOADING_PRODUCT_KEY_INFORMATION, e, keyConfigurationFileFullName);
                }
                return productKeyDefinitions;
            }
            catch (KeyDiagException)
            {
                throw;
            }
            catch (Exception e)
            {

                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptions.LOADING_PRODUCT_KEY_INFORMATION, e);
            }

        }
        /// <summary>
        /// Validates the Key Headers Configuration file with the Schema.
        /// </summary>
        private XmlNode ValidateKeyHeaderFile(XmlDocument xmlConfigDoc)
        {
            // The root must be KeyDiagHeaderConfigData; a document with any other root fails
            // before schema validation.
            XmlNode headerConfigurationNode = xmlConfigDoc.SelectSingleNode("/KeyDiagHeaderConfigData");
            if (headerConfigurationNode != null)
            {
                ValidateSchema(headerConfigurationNode, HEADER_CONFIG_SCHEMA);
            }
            else
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptions.INVALID_HEADER_CONFIG_FILE, null, xmlConfigDoc.Name);
            }
            return headerConfigurationNode;
        }

        /// <summary>
        /// Validates the Oblafen Product Configuration file with the Schema.
        /// </summary>
        private XmlNode ValidateKeyConfigFile(XmlDocument xmlConfigDoc)
        {
            // Same pattern as ValidateKeyHeaderFile, except the root must be KeyDiagOblafenProduct
            // and the product schema is used.
            XmlNode productKeyDefinitionNode = xmlConfigDoc.SelectSingleNode("/KeyDiagOblafenProduct");
            if (productKeyDefinitionNode != null)
            {
                ValidateSchema(productKeyDefinitionNode, PRODUCT_CONFIG_SCHEMA);
            }
            else
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptions.INVALID_HEADER_CONFIG_FILE, null, xmlConfigDoc.Name);
            }
            return productKeyDefinitionNode;
        }

        /// <summary>
        /// Common validation function to validate configuration files.
        /// </summary>
        /// <param name="schemaName"> Schema name that should be used for validation.</param>
        private void ValidateSchema(XmlNode section, string schemaName)
        {
            XmlValidatingReader schemaReader = null;
            Stream schemaStream = null;
            StreamReader schemaStreamReader = null;
            try
            {
                // Reads a new reader over the section's OuterXml, so only that element is checked,
                // apart from the rest of its document.
                schemaReader = new XmlValidatingReader(new XmlTextReader(new StringReader(section.OuterXml)));
                schemaReader.ValidationType = ValidationType.Schema;
                
                //Configuration file schemas are embedded in the dll.
                schemaStream = Assembly.GetExecutingAssembly().GetManifestResourceStream(this.GetType().Namespace + "." + schemaName);
                schemaStreamReader = new StreamReader(schemaStream);
                schemaReader.Schemas.Add(XmlSchema.Read(new XmlTextReader(schemaStreamReader), null));
                // Because a handler is attached, schema errors go to ValidationCallBack instead of
                // being thrown, so reading continues and every message is collected.
                schemaReader.ValidationEventHandler += new ValidationEventHandler(ValidationCallBack);
                
                //The Validation happens here.
                while (schemaReader.Read()) 
                {
                    // do nothin just fire the validation
                }
                
                // Errors are raised as one exception after the whole section has been read, naming
                // the section by its name attribute when it has one.
                if (!_isValidDocument)
                {
                    if (section.Attributes["name"] != null)
                    {
                        throw new KeyDiagException(OblafenExceptionSeverity.Failure,
                            (int)KeyDiagExceptions.XML_SCHEMA_NOT_MATCH, null, section.Attributes["name"].Value, _schemaErrors);
                    }
                    else
                    {
                        throw new KeyDiagException(OblafenExceptionSeverity.Failure,
                            (int)KeyDiagExceptions.XML_SCHEMA_NOT_MATCH, null, null, _schemaErrors);
                    }
                }
            }
            finally
            {
                // Closing in the finally releases the readers and the schema resource stream
                // whether validation passes or throws.
                if (schemaReader != null)
                {
                    schemaReader.Close();
                }
                if (schemaStream != null)
                {
                    schemaStream.Close();
                }
                if (schemaStreamReader != null)
                {
                    schemaStreamReader.Close();
                }
            }
            
        }

        /// <summary>
        /// Validation call back to gather schema validation errors.
        /// </summary>
        private void ValidationCallBack(object sender, ValidationEventArgs args)
        {
            _isValidDocument = false;
            // Appends instead of replacing, so the exception text lists each message on its own
            // line.
            _schemaErrors +=  args.Message + Environment.NewLine;
        }

        #endregion
    }
}
