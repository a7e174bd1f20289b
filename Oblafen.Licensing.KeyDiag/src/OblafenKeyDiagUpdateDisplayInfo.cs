/*
 * Builds the tables a license viewer shows for each licensed product, using key data returned by
 * an interop call and grouping products by the license type read from each key. The private
 * constructor reads header and product definitions from ConfigReader.
 * CreateKeyDiagLicenseUpdateDisplayInfo then walks the numerically named XML files in ConfigFiles
 * beside the assembly and fetches each product's key into one shared buffer. It parses the buffer
 * with the header definitions from offset 0 and the product definitions from offset 34, producing
 * two-column ItemName/ItemValue DataTables. Header tables are cached once per license type in
 * _licenseDisplayInfo, and each product is recorded under its type there and in
 * _productIDToLicenseTypeMap, which the int indexer reads.
 */
namespace Oblafen.Licensing.KeyDiag
{
	using System;
    using System.Collections;
    using System.Windows.Forms;
    using System.IO;
	using System.Data;
    using System.Text;
    using Oblafen.Utilities;
    using Oblafen.Licensing.KeyDiag.KeyDiagInterop;

	internal class OblafenKeyDiagUpdateDisplayInfo
	{
        // License Interop Related Constants
        private const string PRODUCT_KEY_DEFINITION_FOLDER  = "\\ConfigFiles";

		private const string CONFIG_SECTION_NAME		    = "KeyDiagConfigFile";
        private const string KEY_CONFIG_FOLDER              = "\\ConfigFiles";

        private const string ITEM_NAME_COLUMN               = "Item Name";
        private const string ITEM_VALUE_COLUMN              = "Item Value";

        /// <summary>
        /// Byte length of the key header: product item offsets are relative to it, so a product
        /// item with Offset 2 is read from buffer index 36, while header items are read from index
        /// 0.
        /// </summary>
        private const int HEADER_SIZE = 34;
        /// <summary>
        /// Size of the buffer the interop call fills; a configured offset that reads past these 496
        /// bytes makes the read throw, and the parser wraps that as a KeyDiagException.
        /// </summary>
        private const int MAX_PRODUCTKEY_SIZE = 496;
		/// <summary>
		/// Added to the single year byte of a date item, so a stored year byte of n becomes 2000 +
		/// n, which limits expressible years to 2000 through 2255.
		/// </summary>
		private const int MILLENIUM         = 2000;
        

        /// <summary>
        /// Holds the instance most recently built by Instance.
        /// </summary>
        private static OblafenKeyDiagUpdateDisplayInfo _keyDiagDisplayInfo = null; 

        /// Main DIC that maps License Type (Key Header) to Hashtable that has product ids to product key info
        //This DictionaryName is there to allow future extensions to this DIC to maintain other properties, not product name directly
        //The DIC is on LicenseType and the conent is the product 
        //e.g
		// License Type -> Hashtable
        //                          Hashtable maps product ids to ->product key info
                                            
        private IDictionary _licenseDisplayInfo=null;

        //DIC is product ID to LicenseType. The LicenseType shoudl be then used to look up the display info
        private IDictionary _productIDToLicenseTypeMap = null;

		/// <summary>
		/// Both maps are created before anything else can throw. KeyDiagExceptions pass through
		/// unchanged so their specific codes survive, while any other failure, including one from
		/// ConfigReader or Localizer, is wrapped as KeyDisplayConstructionError.
		/// </summary>
		private OblafenKeyDiagUpdateDisplayInfo()
		{
            try
            {
                _licenseDisplayInfo = new Hashtable();
                _productIDToLicenseTypeMap=new Hashtable();
				
                // Build the internal strucutres from Config File


                ConfigReader configReader = ConfigReader.Instance();

                KeyDiagHeaderConfigData keyHeaderConfigData = configReader.HeaderConfigData;
                if( keyHeaderConfigData == null )
                {
                    throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptionCode.KeyDiag_GeneralError, null);
                }
                
                Localizer.LocalizeKeyHeader(keyHeaderConfigData);

                Hashtable productKeyDefinitions = configReader.ProductKeyDefinitions;
                if (productKeyDefinitions == null)
                {
                    throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptionCode.KeyDiag_ProductConfigurationDefinitionsNotStored, null);
                }
                CreateKeyDiagLicenseUpdateDisplayInfo(keyHeaderConfigData, productKeyDefinitions);
            }
            catch (KeyDiagException)
            {                
                throw;
            }
            catch (Exception ex)
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptionCode.KeyDiag_KeyDisplayConstructionError, ex);
            }
		}

        /// <summary>
        /// Each call runs the constructor again, rescanning the files and calling the interop layer
        /// anew, and replaces the static field; the catch only rethrows, so construction errors
        /// reach the caller as thrown.
        /// </summary>
        public static OblafenKeyDiagUpdateDisplayInfo Instance()
        {
           
            try
            {
                _keyDiagDisplayInfo = new OblafenKeyDiagUpdateDisplayInfo();
                return _keyDiagDisplayInfo;
            }
            catch (Exception)
            {
                throw;
            }
        }

        
        /// Build License Display info
        public IDictionary KeyDiagLicenseDisplayInfo
        {
            get
            {
                return _licenseDisplayInfo;
            }
        }

        /// <summary>
        /// Returns the license type recorded for a product ID, which is the key to use with
        /// KeyDiagLicenseDisplayInfo. An ID that was never added gives null from the Hashtable, and
        /// the unboxing cast then throws a NullReferenceException.
        /// </summary>
        public int this[int productID]
        {
            get
            {

                return (int)(_productIDToLicenseTypeMap[productID]);
            }
        }

        /// <summary>
        /// Exceptions other than KeyDiagException raised anywhere in the loop are wrapped with the
        /// code LicenseConfigDisplayDefNotFound, the same code used when a product's item table
        /// comes out empty.
        /// </summary>
        private void CreateKeyDiagLicenseUpdateDisplayInfo(KeyDiagHeaderConfigData keyHeaderConfigData, IDictionary productKeyDefinitions)
        {
            KeyDiagLicenseTypeDisplayInfo licenseTypeDisplayInfoObj = null;

            Hashtable productDataGridObjectMap = null;
            byte[] keyInfoBuffer = null;
            int licenseType = 0;
            try
            {
                // One buffer serves every product file, so each key must be fully parsed,
                // including the header cache entry for a new license type, before the next
                // GetSWProductMask call overwrites it.
                keyInfoBuffer = new byte[MAX_PRODUCTKEY_SIZE];
				// Product files are looked up in ConfigFiles under the directory of the executing
				// assembly; a missing directory throws ConfigurationDirectoryNotfound carrying
				// that path.
				string defDir = Utility.GetCurrentAssemblyPath()+PRODUCT_KEY_DEFINITION_FOLDER;
				DirectoryInfo dir = new DirectoryInfo(defDir);

				if( false == dir.Exists )
				{
                    throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptionCode.KeyDiag_ConfigurationDirectoryNotfound, null, defDir);
				}
                FileInfo[] configFiles = dir.GetFiles();

                // Keeps the expired warning to at most one box per build, however many products
                // return 300.
                bool expiredDisplayed = false;

				foreach (FileInfo fileInfo in configFiles)
				{
                    // A result of 0 means the file name is not a product ID, so the file is
                    // ignored.
                    int productID = IsFileNameValidType(fileInfo, defDir);
                    if (productID == 0)
                    {
                        continue;
                    };

                    DataTable productConfigItems = null;
                    KeyDiagOptionDisplay keyDiagOptions = null;

                    //Collection of KeyDiagOptions display; size depends on total # of options
                    ArrayList keyDiagOptionList = null;

                    DataTable productEnumItems = null;
                    //Call Interop to build Product key title and retrieve buffer

                    int returnCode = KeyDiagInterop.KeyDiagAccess.GetSWProductMask(productID, keyInfoBuffer, MAX_PRODUCTKEY_SIZE);
                    string message;
                    // The return code decides this product's fate: 0 and 300 go on to parsing, and
                    // 6 skips the product silently. Codes 3, 4, 5, 500 and any other value show a
                    // warning and return from the whole build, so later files are never read,
                    // while products already added stay in both maps.
                    switch (returnCode)
                    {
                        case 6:
                            continue;

                        case 300:
                        {
                            // The box appears only if this product also has a definition; an
                            // undefined expired product is still added below with expired set, but
                            // without the warning.
                            if (!expiredDisplayed)
                            {
                                KeyDiagOblafenProduct expiredProduct = (KeyDiagOblafenProduct)productKeyDefinitions[productID];
                                if (expiredProduct != null)
                                {
                                    message = String.Format(Resource.ResManager["RES_LICENSE_EXPIRED"], "");
                                    MessageBox.Show(message, Resource.ResManager["RES_LICENSE_VIEWER"], MessageBoxButtons.OK, MessageBoxIcon.Warning);
                                    expiredDisplayed = true;
                                }
                            }
                            break;
                        }

                        case 3:
                        case 4:
                        case 5: // Unknown Structural error
                            message = String.Format(Resource.ResManager["KeyDiagException036"]);
                            MessageBox.Show(message, Resource.ResManager["RES_LICENSE_VIEWER"], MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;

                        case 500: // Invalid Scratch Area
                            message = String.Format(Resource.ResManager["KeyDiagException037"]);
                            MessageBox.Show(message, Resource.ResManager["RES_LICENSE_VIEWER"], MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;

                        default: // Generic
                            message = String.Format(Resource.ResManager["RES_LICENSE_UNKNOWN_ERROR"], returnCode);
                            MessageBox.Show(message, Resource.ResManager["RES_LICENSE_VIEWER"], MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return;

                        case 0:
                            break;
                    }

                    // The license type is taken from the fetched key itself, not from the
                    // configuration file.
                    licenseType = GetLicenseType(keyInfoBuffer);

                    // Only the first product seen for a license type builds the header table, from
                    // that product's buffer; later products of the same type reuse it even if
                    // their header bytes differ.
                    if (_licenseDisplayInfo[licenseType] == null)
                    {
                        GetLicenseTypeInfoAndStoreInCache(keyHeaderConfigData, licenseType, keyInfoBuffer);
                    }
                                                
                    KeyDiagOblafenProduct product =(KeyDiagOblafenProduct) productKeyDefinitions[productID];
                    
                    // A product with a key but no definition still gets a one-row placeholder
                    // table, so every listed product has ProductItems.
                    if (product == null)
                    {
                        //This license type is not defined in the configuration file
                        productConfigItems = GetTableForLicenseWithNoConfiguration();
                    }
                    else
                    {
                        //Parse the keyinfoBuffer returned
                        KeyDiagConfigItem[] keyDiagProductItems = product.KeyDiagProductItems;
                        // An empty result is treated as a missing display definition and aborts
                        // the whole build, with the product ID in the exception.
                        productConfigItems = ParseConfigurationData(keyInfoBuffer, keyDiagProductItems, HEADER_SIZE);
                            
                        if (productConfigItems == null || productConfigItems.Rows.Count == 0)
                        {
                            throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptionCode.KeyDiag_LicenseConfigDisplayDefNotFound, null, productID);
                        }
                        // Enum rows for a product are kept in their own table, whereas the header
                        // path merges enum rows into the item table.
                        KeyDiagEnumItem[] keyDiagEnumItems = product.KeyDiagEnumConfigItems;
                        if(keyDiagEnumItems != null)
                        {
                           productEnumItems = ParseConfigEnumItems(keyInfoBuffer, keyDiagEnumItems, HEADER_SIZE);
                        }
                    
                        KeyDiagOptionsData[] keyDiagProductOptions = product.KeyDiagProductOptions;
                        if (keyDiagProductOptions != null)
                        {
                            keyDiagOptionList = new ArrayList();
                            foreach (KeyDiagOptionsData options in keyDiagProductOptions)
                            {
                                keyDiagOptions = ParseProductConfigOptions(options, keyInfoBuffer, HEADER_SIZE);
                                // Groups that produced no rows are dropped. keyDiagOptionList
                                // stays null when the product defines no option groups, but is an
                                // empty list when every group is dropped.
                                if (keyDiagOptions.GroupOptions.Rows.Count > 0)
                                {
                                    keyDiagOptionList.Add(keyDiagOptions);
                                }
                            }
                        }             

                    }

                    KeyDiagProductDisplay keyDiagProductDisplay = new KeyDiagProductDisplay();
                    keyDiagProductDisplay.ProductItems    = productConfigItems;
                    keyDiagProductDisplay.ProductEnums    = productEnumItems;
                    keyDiagProductDisplay.ProductOptions  = keyDiagOptionList;
                    

                    // Only code 300 marks the product as expired; code 0 leaves the flag false.
                    if (returnCode == 300)
                    {
                        keyDiagProductDisplay.expired = true;
                    }
                    else
                    {
                        keyDiagProductDisplay.expired = false;
                    }
                    
                    keyDiagProductDisplay.ProductID       = productID;
                    if (product == null) 
                    {
                        //it is an unknown product id, show it as unknown
                        string name = String.Format(Resource.ResManager["RES_PRODUCT_ID"], productID);
                        keyDiagProductDisplay.ProductName = name;
                    }
                    else 
                    {
                        keyDiagProductDisplay.ProductName     = product.Name;
                    }

                    licenseTypeDisplayInfoObj =  (KeyDiagLicenseTypeDisplayInfo)_licenseDisplayInfo[licenseType];
                    if(licenseTypeDisplayInfoObj == null)
                    {
                        //This should not happen since the license header data was get created for this license type
                        //before we got info about this product. Hence there must be header info available before hand
                        throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptionCode.KeyDiag_LicenseDisplayInfoNotAdded, null, licenseType);
                    }
                    // The per-type product map is created on the first product of this type and
                    // assigned back, so later products of the same type are added to the same
                    // Hashtable.
                    productDataGridObjectMap =  licenseTypeDisplayInfoObj.ProductLicenseDisplayData;
                    if(productDataGridObjectMap == null)
                    {
                        productDataGridObjectMap = new Hashtable();
                    }
                    //It is possible that a license type can have more than one product that it can be associated with, so
                    //Data Table repository per license type has to be created to hold those
                    productDataGridObjectMap.Add(productID, keyDiagProductDisplay);
                    licenseTypeDisplayInfoObj.ProductLicenseDisplayData = productDataGridObjectMap;

					// This Add and the Add into the per-type map both throw ArgumentException on a
					// product ID already seen. Two files such as 7.xml and 007.xml both parse to
					// 7, so the second one aborts the build, wrapped as
					// LicenseConfigDisplayDefNotFound.
					_productIDToLicenseTypeMap.Add(productID,licenseType);
                    					
                }
            }
            catch (KeyDiagException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptionCode.KeyDiag_LicenseConfigDisplayDefNotFound, ex);
            }
        }

        /// <summary>
        /// The license type is the byte at index 1 of the buffer, a value from 0 to 255, used as
        /// the key of _licenseDisplayInfo.
        /// </summary>
        private int GetLicenseType(byte[] keyInfoBuffer)
        {
            return keyInfoBuffer[1];
        }

        /// <summary>
        /// Parses the header items from buffer offset 0, appends any header enum rows with
        /// ImportRow, and stores the result under licenseType. A header with no rows throws
        /// LicenseTypeDisplayInfoNotFound. The caller invokes this only when no entry exists, since
        /// Add throws on an existing key.
        /// </summary>
        private void GetLicenseTypeInfoAndStoreInCache(KeyDiagHeaderConfigData keyHeaderConfigData, int licenseType, byte[] keyInfoBuffer)
        {
            KeyDiagLicenseTypeDisplayInfo keyDisplayInfoObj = null;
            
            try
            {
                int headerOffset = 0;
                KeyDiagConfigItem[] configItems = keyHeaderConfigData.HeaderItems;
                DataTable licenseTypeHeader = ParseConfigurationData(keyInfoBuffer, configItems , headerOffset);

                //If there are enumerated items to be parsed for this header
                KeyDiagEnumItem[] enumItemList = keyHeaderConfigData.KeyDiagEnumConfigItems;
                if (enumItemList != null)
                {

                    DataTable enumItemTable = ParseConfigEnumItems(keyInfoBuffer, enumItemList, headerOffset);
                    foreach(DataRow rowConfig in enumItemTable.Rows)
                    {
                        licenseTypeHeader.ImportRow(rowConfig);
                    } 
                }
					
                if( null == licenseTypeHeader ||  licenseTypeHeader.Rows.Count == 0)
                {
                    throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptionCode.KeyDiag_LicenseTypeDisplayInfoNotFound, null);						
                }

                keyDisplayInfoObj = new KeyDiagLicenseTypeDisplayInfo();
                keyDisplayInfoObj.LicenseHeaderDisplayData = licenseTypeHeader;
                _licenseDisplayInfo.Add(licenseType,keyDisplayInfoObj);
            }
            catch (KeyDiagException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptionCode.KeyDiag_GetLicenseTypeInfoError, ex, licenseType);
            }	
        }

        /// <summary>
        /// Builds the placeholder for a product with no definition: one row holding the
        /// no-configuration text with an empty value, in the same ItemName/ItemValue columns as the
        /// parsed tables.
        /// </summary>
        private DataTable GetTableForLicenseWithNoConfiguration()
        {
            DataTable productConfigItems = null;
            try
            {
                productConfigItems = new DataTable();
                DataColumn[] columns = new DataColumn[]{new DataColumn("ItemName"),new DataColumn("ItemValue")};
					
                productConfigItems.Columns.AddRange(columns);

                DataRow row = productConfigItems.NewRow();
                row["ItemName"] = Resource.ResManager["RES_NO_CONFIGINFO_FOUND"];
                row["ItemValue"] = "";
                productConfigItems.Rows.Add(row);
            }
            catch (Exception ex)
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptionCode.KeyDiag_CreatingTableError, ex);
            }
            return productConfigItems; 
        }
        /// <summary>
        /// Parses header items and merges header enum rows in the same way as
        /// GetLicenseTypeInfoAndStoreInCache, but returns the table without caching it or checking
        /// that it has rows.
        /// </summary>
        private DataTable CreateKeyDiagHeaderDisplayInfo(KeyDiagHeaderConfigData keyHeaderConfigData, byte[] keyInfoBuffer)
        {
            DataTable keydiagTable = null;
            int headerOffset = 0;
            try
            {
                KeyDiagConfigItem[] configItems = keyHeaderConfigData.HeaderItems;
                keydiagTable = ParseConfigurationData(keyInfoBuffer, configItems, headerOffset);

                //If there are enumerated items to be parsed for this header
                KeyDiagEnumItem[] enumItemList = keyHeaderConfigData.KeyDiagEnumConfigItems;
                if (enumItemList != null)
                {

                    DataTable enumItemTable = ParseConfigEnumItems(keyInfoBuffer, enumItemList, headerOffset);
                    foreach(DataRow rowConfig in enumItemTable.Rows)
                    {
                        //The keyDiagTable that is returned is used to bind the datagrid, add the enumerated items to ir
                        keydiagTable.ImportRow(rowConfig);
                    } 
                }
            }
            catch (Exception ex)
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptionCode.KeyDiag_LicenseTypeDisplayInfoNotFound, ex);
            }	
            return keydiagTable;
        }

        /// <summary>
        /// Turns each configuration item, in array order, into one ItemName/ItemValue row by
        /// reading bytes at headerSizeOffset + Offset and formatting them by ItemType. The foreach
        /// casts every element to KeyDiagConfigItem, so the Array must hold only that type. An
        /// unknown ItemType throws LicenseConfigDataItemParseError naming the item, and other
        /// failures such as reads past the buffer end are wrapped as ParsingConfigDataError.
        /// </summary>
        private DataTable ParseConfigurationData(byte[] keyDiagBuffer, Array keyDiagConfigInfo, int headerSizeOffset)
        {
            string configValue = null;
            DataTable parsedConfigData = null;
            //headerSizeOffset is typically "int" 34-byte header of diagnostics information
            try
            {
                parsedConfigData = new DataTable();
                DataColumn[] productConfigItems = new[]{new DataColumn("ItemName"),new DataColumn("ItemValue")};
			    parsedConfigData.Columns.AddRange(productConfigItems);
				
                ASCIIEncoding asciiEncode = new ASCIIEncoding();
                // Fixed-width string fields are padded, so trailing NUL bytes and spaces are
                // trimmed off.
                char[] splitChar = {'\0',' '};

                foreach (KeyDiagConfigItem keyDiagConfigItem in keyDiagConfigInfo)
                {
                    //although sequences of if-else-if statements can usually be eliminated in favor of polymorphism,
                    //this is a rare case in which the switch helps for readability
                    switch(keyDiagConfigItem.ItemType)
                    {
                    case "int":
                    {
                        uint keyValue = 0;
                        // Multi-byte integers are read by BitConverter in the machine's byte
                        // order; an ItemSize other than 1, 2 or 4 leaves keyValue at 0.
                        switch (keyDiagConfigItem.ItemSize)
                        {
                            case 1:
                                keyValue = Convert.ToByte(keyDiagBuffer[headerSizeOffset + keyDiagConfigItem.Offset]);
                                break;

                            case 2:
                                keyValue = BitConverter.ToUInt16(keyDiagBuffer, headerSizeOffset + keyDiagConfigItem.Offset);
                                break;

                            case 4:
                                keyValue = BitConverter.ToUInt32(keyDiagBuffer, headerSizeOffset + keyDiagConfigItem.Offset);
                                break;
                        }

                        // The unlimited text replaces the number only when the item defines an
                        // Unlimited marker other than Constants.DEFAULT_UNLIMITED and the raw
                        // value, cast to int, equals that marker; the comparison uses the raw
                        // value, before any multiplier.
                        if ((keyDiagConfigItem.Unlimited != Constants.DEFAULT_UNLIMITED) && ((int)keyValue == keyDiagConfigItem.Unlimited))
                        {
                            configValue = Resource.ResManager["RES_LICENSE_UNLIMITED"];
                        }
                        else
                        {
                            configValue = ProcessMultiplier(keyDiagConfigItem, keyValue);
                        }

                        // The continue moves on to the next item of the foreach, so no row is
                        // added. This needs HideIfZero of 1, a raw value of 0 and an Unlimited
                        // marker that is not 0.
                        if ((keyDiagConfigItem.HideIfZero == 1) && keyValue == 0 && keyDiagConfigItem.Unlimited != 0)
                        {
                            continue;
                        }
                        break;
                    }

                    case "float":
                    {
                        // Reads four bytes as a single-precision float and formats it with the
                        // current culture.
                        float keyValue = BitConverter.ToSingle(keyDiagBuffer, headerSizeOffset + keyDiagConfigItem.Offset);
                        configValue = keyValue.ToString();
                        break;
                    }

                    case "string":
                    {
                        // Decodes exactly ItemSize bytes as ASCII, starting at the item's offset.
                        string tempString = asciiEncode.GetString(keyDiagBuffer, headerSizeOffset + keyDiagConfigItem.Offset, keyDiagConfigItem.ItemSize);
                        configValue = tempString.TrimEnd(splitChar);
                        break;
                    }

                    case "date":
                    {
                        int keyValueDay = Convert.ToInt32(keyDiagBuffer[headerSizeOffset + keyDiagConfigItem.Offset]);
                        int keyValueMonth = Convert.ToInt32(keyDiagBuffer[headerSizeOffset + keyDiagConfigItem.Offset + 1]);
                        // A date occupies three consecutive bytes: day, then month, then the year
                        // counted from MILLENIUM.
                        int keyValueYear = MILLENIUM + Convert.ToInt32(keyDiagBuffer[headerSizeOffset + keyDiagConfigItem.Offset + 2]);

                        // A day and month of 0 mean no expiration, whatever the year byte holds.
                        if (keyValueDay == 0 && keyValueMonth == 0)
                        {
                            configValue = Resource.ResManager["RES_NOEXPIRATION"];
                        }
                        else
                        {
                            // Any other combination must be a real calendar date; a month byte of
                            // 13, for example, makes the DateTime constructor throw, and that is
                            // wrapped as ParsingConfigDataError.
                            DateTime dateLicenseExpires = new DateTime(keyValueYear, keyValueMonth, keyValueDay);
                            configValue = dateLicenseExpires.ToLongDateString();
                        }
                        break;
                    }
                        
                    default:
                    {
                        throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptionCode.KeyDiag_LicenseConfigDataItemParseError, null, keyDiagConfigItem.Name, keyDiagConfigItem.ItemType);
                    }

                    }
                    
                    DataRow row = parsedConfigData.NewRow();
                    row["ItemName"] = keyDiagConfigItem.Name;
                    row["ItemValue"] = configValue;
                    parsedConfigData.Rows.Add(row);
                }
            }
            catch (KeyDiagException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptionCode.KeyDiag_ParsingConfigDataError, ex);
            }
            return parsedConfigData;
        }

        /// <summary>
        /// Scales a raw integer by the item's multiplier and formats the result. A multiplier below
        /// 1 is used without a cast to uint. From 1 upward, both operands are uint, so a raw value
        /// of 5 with a multiplier of 10 gives "50".
        /// </summary>
        private string ProcessMultiplier(KeyDiagConfigItem configItem, uint keyValue)
        {
            string returnValue;

            if (configItem.Multiplier < 1)
            {
                returnValue = (keyValue * configItem.Multiplier).ToString();
            }
            else
            {
                keyValue = keyValue * (uint)configItem.Multiplier;
                returnValue = keyValue.ToString();
            }
            return returnValue;
        }

        /// <summary>
        /// Matches each enum item's raw field against its EnumPairs, and every matching pair adds a
        /// row, so duplicate values in EnumPairs give duplicate rows. With no match, a warning box
        /// is shown and a row with the unknown-value text is added, so each item yields at least
        /// one row. A null array gives an empty table.
        /// </summary>
        private DataTable ParseConfigEnumItems(byte[] keyInfoBuffer, KeyDiagEnumItem[] keyDiagEnumItems, int headerOffset)
        {
            uint bitValue = 0;
            DataTable parsedEnumItems = null;
            try
            {
                parsedEnumItems = new DataTable();
                parsedEnumItems.Columns.Add("ItemName");
                parsedEnumItems.Columns.Add("ItemValue");
			

                if (keyDiagEnumItems != null)
                {
                    foreach (KeyDiagEnumItem enumItem in keyDiagEnumItems)
                    {
                        switch (enumItem.EnumItemSize)
                        {
                            case 1:
                                bitValue = Convert.ToByte(keyInfoBuffer[headerOffset + enumItem.EnumItemOffset]);
                                break;

                            case 2:
                                bitValue = BitConverter.ToUInt16(keyInfoBuffer, headerOffset + enumItem.EnumItemOffset);
                                break;

                            case 3:
                                bitValue = BitConverter.ToUInt32(keyInfoBuffer, headerOffset + enumItem.EnumItemOffset);
                                break;
                        }

                        DataRow rowConfig = null;
                        foreach (EnumPair pair in enumItem.EnumPairs)
                        {
                            if (pair.EnumValue == bitValue)
                            {
                                rowConfig = parsedEnumItems.NewRow();
                                rowConfig["ItemName"] = enumItem.EnumName;
                                rowConfig["ItemValue"] = pair.EnumName;
                                parsedEnumItems.Rows.Add(rowConfig);
                            }
                        }

                       
                        if (rowConfig == null)
                        {
                            string appMessage = Resource.ResManager["RES_EXCEPTION_GENERAL_STATEMENT"];
                            string exceptionMessage = String.Format(Resource.ResManager["KeyDiagException008"], enumItem.EnumName, bitValue);
                            string dispMessage = appMessage + Environment.NewLine + exceptionMessage;

                            MessageBox.Show(exceptionMessage, Resource.ResManager["RES_LICENSE_VIEWER"], MessageBoxButtons.OK, MessageBoxIcon.Warning);

                            rowConfig = parsedEnumItems.NewRow();
                            rowConfig["ItemName"] = enumItem.EnumName;
                            rowConfig["ItemValue"] = Resource.ResManager["RES_LICENSE_VALUE_UNKNOWN"];
                            parsedEnumItems.Rows.Add(rowConfig);
                        }
                    }
                }
            }
            catch (KeyDiagException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptionCode.KeyDiag_ParsingConfigEnumItemsError, ex);
            }
            return parsedEnumItems;
        }

        /// <summary>
        /// Builds one option group's table from single bits. BitOffset counts bits from the group's
        /// Offset: for BitOffset 13 the byte index is 13 / 8 = 1 and the bit is 13 % 8 = 5. The
        /// value is therefore bit 5, counting from the least significant, of buffer[headerOffset +
        /// Offset + 1].
        /// </summary>
        private KeyDiagOptionDisplay ParseProductConfigOptions(KeyDiagOptionsData options, byte[] keyInfoBuffer, int headerOffset)
        {

            DataTable tempConfigTable = null;
            KeyDiagOptionDisplay optionConfig = null;
            
            try
            {
                optionConfig = new KeyDiagOptionDisplay();
                tempConfigTable = new DataTable();
                DataColumn[] columns = new DataColumn[]{new DataColumn("ItemName"),new DataColumn("ItemValue")};
					
                tempConfigTable.Columns.AddRange(columns);

                // A group without a name leaves OptionGroupName unassigned.
                if( options.Name != null)
                {
                    optionConfig.OptionGroupName = options.Name;
                }

                foreach( KeyDiagOptionItem option in options.OptionItems)
                {
                    int bitOffset   = option.BitOffset;
                    int offset          = bitOffset/8;
                    int bitNumber       = bitOffset%8;

                    byte retrievedByte = keyInfoBuffer[headerOffset+ options.Offset + offset];

                    int specificBit = ( retrievedByte >> bitNumber ) & 1;

                    string configValue = null;
                    // With ShowAll nonzero, every option gets a row reading enabled or disabled.
                    // With ShowAll 0, only set bits get an enabled row, so a group with no set
                    // bits comes back with an empty table, and the caller drops it.
                    if (options.ShowAll != 0)
                    {

                        if (Convert.ToBoolean(specificBit))
                        {
                            configValue = Resource.ResManager["RES_ENABLED"];
                        }
                        else
                        {
                            configValue = Resource.ResManager["RES_DISABLED"];
                        }
                    }
                    else
                    {
                        if (Convert.ToBoolean(specificBit) == false)
                        {

                            continue;
                        }
                        else
                        {
                            configValue = Resource.ResManager["RES_ENABLED"];
                        }
                    }
                    DataRow rowConfig = tempConfigTable.NewRow();
                    rowConfig["ItemName"] = option.OptionName;
                    rowConfig["ItemValue"] = configValue;
                    tempConfigTable.Rows.Add(rowConfig);
                }

                optionConfig.GroupOptions = tempConfigTable;
            }
            catch (Exception ex)
            {		        
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptionCode.KeyDiag_ConfigOptionsParsingError, ex);
            }
            return optionConfig;
        }

        /// <summary>
        /// Returns the product ID encoded in a configuration file name, or 0 to make the caller
        /// skip the file. Only files with a .xml extension, compared case-insensitively, are
        /// considered. The name must parse as a 16-bit integer: "123.xml" gives 123, while
        /// "abc.xml" and "40000.xml" fail to parse and give 0, as does "0.xml".
        /// </summary>
        private int IsFileNameValidType(FileInfo fileInfo, string configurationPath)
        {
            int productIdentifier = 0;
            // See if it is an XML file extension type and if the name is just the product id
            if (".XML" == fileInfo.Extension.ToUpper(System.Globalization.CultureInfo.InvariantCulture))
			{
                string fileName = Path.GetFileNameWithoutExtension(fileInfo.Name);
                fileName.Trim();
                try
                {
                    // A name such as "-5.xml" parses to -5, which is nonzero, so that file is not
                    // skipped.
                    productIdentifier = Convert.ToInt16(fileName);
                }
                catch (ArgumentException)
                {
                    productIdentifier = 0;
                }
                catch (FormatException)
                {
                    productIdentifier = 0;
                }
                catch (OverflowException)
                {
                    productIdentifier = 0;
                }
            }
            // we do a param search of all the .xml files lets filter to only the ones with the naming convention #####.xml. We
            // shouldnt error out if there are bad files
            
            return productIdentifier;
        }

	}
}
