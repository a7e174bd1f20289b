/*
 * Loads an XML application configuration file, checks its root element against an XSD schema file,
 * deserializes it with XmlSerializer into ApplicationConfiguration, and indexes the plugin entries
 * by name in a Hashtable. The MCLayoutConfiguration constructor does the first load; LoadModule
 * and the indexer then read plugins from that cache, and LoadModule loads the assembly from a path
 * relative to the application base directory. SaveFormSettings reloads and revalidates the file,
 * replaces the main form settings and rewrites the whole file. Errors that are not already
 * ConsoleConfigException are wrapped in one with Warning severity.
 */
using System;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;
using System.Reflection;
using System.Collections;
using Oblafen.Utilities;

namespace Oblafen.ManagementConsole.ConfigLoader {

    #region ApplicationConfiguration
    /// <summary>
    /// Root object for XmlSerializer; its default element name, ApplicationConfiguration, is the
    /// same root that GetAppConfigurationData selects with the path /ApplicationConfiguration.
    /// </summary>
    public class ApplicationConfiguration {

        private PluginModuleData[] _pluginModuleData = null;
        private FormSettings _mainFormSettings = null;

        public ApplicationConfiguration(){}

        public PluginModuleData[] PluginModules {
            get {
                return _pluginModuleData;
            }
            set {
                _pluginModuleData = value;
            }
        }

        public FormSettings MainFormSettings {
            get {
                return _mainFormSettings;
            }
            set
            {
                _mainFormSettings = value;
            }
        }
    }
    #endregion

    #region PluginModuleData
    /// <summary>
    /// One plugin entry read from the name, location and defaulttype attributes; Name becomes the
    /// cache key, so two entries with the same name make Hashtable.Add throw while loading.
    /// </summary>
    public class PluginModuleData:IPluginConfigInfo {

        private string _pluginName = null;
        private string _pluginLocation = null;
        private string _defaultTypeName = null;

        public PluginModuleData(){}

        [XmlAttribute("name")]
        public string Name {
            get {
                return _pluginName;
            }
            set {
                _pluginName = value;
            }
        }

        [XmlAttribute("location")]
        public string Location {
            get {
                return _pluginLocation;
            }
            set {
                _pluginLocation = value;
            }
        }

        [XmlAttribute("defaulttype")]
        public string DefaultTypeName {
            get {
                return _defaultTypeName;
            }
            set {
                _defaultTypeName = value;
            }
        }
    }
    #endregion

    #region FormSettings
    /// <summary>
    /// Main window placement kept as XML attributes; an attribute missing from the file leaves its
    /// field at 0.
    /// </summary>
    public class FormSettings:IFormSettings {

        private int _xcoord = 0;
        private int _ycoord = 0;
        private int _width = 0;
        private int _height = 0;
        private int _maximized = 0;

        public FormSettings() {}

        [XmlAttribute("xcoord")]
        public int XCoord {
            get {
                return _xcoord;
            }
            set {
                _xcoord = value;
            }
        }

        [XmlAttribute("ycoord")]
        public int YCoord {
            get {
                return _ycoord;
            }
            set {
                _ycoord = value;
            }
        }

        [XmlAttribute("width")]
        public int Width {
            get {
                return this._width;
            }
            set {
                this._width = value;
            }
        }

        [XmlAttribute("height")]
        public int Height {
            get {
                return _height;
            }
            set {
                _height = value;
            }
        }

        [XmlAttribute("maximized")]
        public int Maximized {
            get {
                return this._maximized;
            }
            set {
                this._maximized = value;
            }
        }

    }
    #endregion

    #region Public Interfaces
    public interface IFormSettings {
        int XCoord {
            get;
            set;
        }
        int YCoord {
            get;
            set;
        }
        int Width {
            get;
            set;
        }
        int Height {
            get;
            set;
        }
        int Maximized {
            get;
            set;
        }
    }

    public interface IPluginConfigInfo {
        string Name { get; set; }
        string Location { get; set; }
        string DefaultTypeName { get; set; }
    }

    #endregion

    #region MCLayoutConfiguration.cs
    public class MCLayoutConfiguration {

        #region Local variables

        /// <summary>
        /// Holds the validation messages gathered by ValidationCallBack, one per line, and is reset
        /// to null at the start of each ValidateSchema call.
        /// </summary>
        private string _schemaErrors;
        private string _configFileName = null;
        private string _configFileSchema = null;
        /// <summary>
        /// Shared between ValidateSchema and ValidationCallBack: set true before reading and
        /// cleared by the callback on the first schema error.
        /// </summary>
        private bool _isValidDocument = true;
        /// <summary>
        /// Maps plugin name to its PluginModuleData and is rebuilt on every call to
        /// GetAppConfigurationData.
        /// </summary>
        private Hashtable _appConfigCache = null;
        private ApplicationConfiguration _appConfig = null;

        #endregion

        public MCLayoutConfiguration(string configFileName, string configFileSchema)     {
            try {
                // The cache must exist before GetAppConfigurationData runs, because that method
                // clears and fills it.
                _appConfigCache = new Hashtable();
                _appConfig = GetAppConfigurationData(configFileName, configFileSchema);
                // The paths are stored only after a successful load; SaveFormSettings reuses them
                // to reread the same file.
                _configFileName = configFileName;
                _configFileSchema = configFileSchema;
            }
            catch (ConsoleConfigException) {
                throw;
            }
            catch (Exception ex) {
                throw new ConsoleConfigException(OblafenExceptionSeverity.Warning,
                    ConsoleConfigException.ErrorFailedToInstantiateMCLayoutConfig, ex);
            }
        }

        /// <summary>
        /// Looks the module up in the cache, throws ErrorPluginConfigInfoNotFound for an unknown
        /// name, and otherwise loads the assembly from Location joined to the base directory; if
        /// Location is an absolute path, Path.Combine returns it unchanged.
        /// </summary>
        public Assembly LoadModule(string moduleName)     {
            Assembly pluginAssembly = null;
            IPluginConfigInfo pluginInfo;
            try {
                pluginInfo = (IPluginConfigInfo)_appConfigCache[moduleName];
                if (pluginInfo == null)    {
                    throw new ConsoleConfigException(OblafenExceptionSeverity.Warning,
                        ConsoleConfigException.ErrorPluginConfigInfoNotFound, null, moduleName);
                }
                pluginAssembly = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, pluginInfo.Location));
            }
            catch (ConsoleConfigException) {
                throw;
            }
            catch (Exception ex) {
                throw new ConsoleConfigException(OblafenExceptionSeverity.Warning,
                    ConsoleConfigException.ErrorFailedToLoadModule, ex, moduleName);
            }
            return pluginAssembly;
        }

        /// <summary>
        /// Returns null for an unknown name, since Hashtable yields null for a missing key; a null
        /// name makes Hashtable throw ArgumentNullException.
        /// </summary>
        public IPluginConfigInfo this[string pluginModuleName] {
            get {
                return (IPluginConfigInfo)_appConfigCache[pluginModuleName];
            }
        }

        /// <summary>
        /// Validates the node's OuterXml rather than the file, so only the root element and its
        /// children are checked against the schema read from schemaName.
        /// </summary>
        private void ValidateSchema(XmlNode section, string schemaName) {
            XmlValidatingReader xmlreader = null;
            System.IO.StreamReader schemaFile = null;
            try {
                _isValidDocument = true;
                _schemaErrors = null;
                xmlreader = new XmlValidatingReader(new XmlTextReader(new System.IO.StringReader(section.OuterXml)));
                xmlreader.ValidationType = ValidationType.Schema;
                schemaFile = new System.IO.StreamReader(schemaName);
                xmlreader.Schemas.Add (XmlSchema.Read(new XmlTextReader(schemaFile), null));
                // Because the handler is attached, schema errors arrive as events instead of
                // exceptions, so every message in the section is gathered before the single
                // exception below is thrown.
                xmlreader.ValidationEventHandler += new ValidationEventHandler(this.ValidationCallBack);
                // Reading to the end is what runs the validation; the loop body has nothing to do.
                while (xmlreader.Read()) {}
                if (!_isValidDocument)
                    throw new ConsoleConfigException(OblafenExceptionSeverity.Warning,
                        ConsoleConfigException.ErrorFailedToValidateXmlSchema, null, schemaName, _schemaErrors);
            }
            finally {
                if (xmlreader != null)
                    xmlreader.Close();
                if (schemaFile != null)
                    schemaFile.Close();
            }

        }

        /// <summary>
        /// Records the failure and appends the message, so two errors give two lines in
        /// _schemaErrors.
        /// </summary>
        private void ValidationCallBack(object sender, ValidationEventArgs args) {
            _isValidDocument = false;
            _schemaErrors += args.Message + Environment.NewLine;
        }

        /// <summary>
        /// Reloads the file before writing, so other sections are taken from the current file,
        /// revalidated and re-cached, and only MainFormSettings is replaced.
        /// </summary>
        public void SaveFormSettings(IFormSettings formSettings) {
            try {
                _appConfig = GetAppConfigurationData(_configFileName, _configFileSchema);
                // FileMode.Truncate requires the file to exist and empties it as it opens, so the
                // serialized configuration replaces the old content entirely.
                using (FileStream fsWrite = new FileStream(_configFileName, FileMode.Truncate, FileAccess.Write)) {
                    XmlSerializer xSerializer = new XmlSerializer(typeof(ApplicationConfiguration));
                    // The cast needs the concrete FormSettings type; any other IFormSettings
                    // implementation throws InvalidCastException, which is wrapped as
                    // ErrorFailedToSaveFormSettings.
                    _appConfig.MainFormSettings = (FormSettings)formSettings;
                    xSerializer.Serialize(fsWrite, _appConfig);
                }
            }
            catch (ConsoleConfigException) {
                throw;
            }
            catch (Exception ex) {
                throw new ConsoleConfigException(OblafenExceptionSeverity.Warning,
                    ConsoleConfigException.ErrorFailedToSaveFormSettings, ex, _configFileName);
            }
        }

        /// <summary>
        /// Returns the deserialized configuration and refills _appConfigCache as a side effect; a
        /// null path or schema, a missing file or a missing root element each raise their own
        /// ConsoleConfigException code.
        /// </summary>
        private ApplicationConfiguration GetAppConfigurationData(string configFilePath, string configFileSchema) {
            ApplicationConfiguration appConfigData = null;
            FileInfo fileInfo;
            try {
                if (configFilePath == null || configFileSchema == null ) {
                    throw new ConsoleConfigException(OblafenExceptionSeverity.Warning,
                        ConsoleConfigException.ErrorConfigLoaderArgumentsCannotBeNull, null);
                }

                fileInfo = new FileInfo(configFilePath);
                if (fileInfo.Exists) {
                    XmlSerializer serializer = new XmlSerializer(typeof(ApplicationConfiguration));
                    string filename = fileInfo.FullName;
                    XmlDocument mainDoc = new XmlDocument();
                    // With no resolver, the document does not fetch external resources such as
                    // DTDs or entities while loading.
                    mainDoc.XmlResolver = null;
                    
                    using (FileStream fs = new FileStream(filename, FileMode.Open, FileAccess.Read)) {
                        mainDoc.Load(fs);
                        XmlNode node = mainDoc.SelectSingleNode("/ApplicationConfiguration");
                        if (node != null)
                            this.ValidateSchema(node, configFileSchema);
                        else
                            throw new ConsoleConfigException(OblafenExceptionSeverity.Warning,
                                 ConsoleConfigException.ErrorFailedToFindRootElement, null, configFilePath);
                            
                        // Deserializes the same root XML that was validated, so the file is parsed
                        // once into the XmlDocument and once more here.
                        appConfigData = (ApplicationConfiguration)serializer.Deserialize(new StringReader(node.OuterXml));
                        // Clearing happens only after validation and deserialization succeed, so a
                        // failed reload leaves the previous cache in place; if PluginModules comes
                        // back null, the loop throws and the error is wrapped as
                        // ErrorFailedToGetAppConfigurationData.
                        _appConfigCache.Clear();
                        foreach (IPluginConfigInfo item in appConfigData.PluginModules) {
                            _appConfigCache.Add(item.Name, item);
                        }
                    }
                }
                else
					throw new ConsoleConfigException(OblafenExceptionSeverity.Warning,
						ConsoleConfigException.ErrorConfigLoaderFailedToFindFile, null, configFilePath);
            }
            catch (ConsoleConfigException) {
                throw;
            }
            catch (Exception ex) {
                throw new ConsoleConfigException(OblafenExceptionSeverity.Warning,
                    ConsoleConfigException.ErrorFailedToGetAppConfigurationData, ex, configFilePath);
            }
            return appConfigData;
        }

        /// <summary>
        /// Returns the settings from the most recent load or save, or null if the file had no
        /// MainFormSettings element.
        /// </summary>
        public IFormSettings FormSettings {
            get {
                return _appConfig.MainFormSettings;
            }
        }
    }
    #endregion
}
