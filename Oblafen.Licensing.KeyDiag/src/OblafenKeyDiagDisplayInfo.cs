using System;
using System.Collections;
using System.IO;
using System.Windows.Forms;
using System.Xml.XPath;
using Oblafen.Utilities;
using System.Text;
using System.Globalization;
using System.Data;
using Oblafen.Licensing.KeyDiag.KeyDiagInterop;

namespace Oblafen.Licensing.KeyDiag
{
	/// <summary>
	/// Class to create data structures and parse key information based on
	/// Product and Key configuration information.
	/// </summary>
	class OblafenKeyDiagDisplayInfo
	{
		private const string PRODUCT_KEY_DEFINITION_FOLDER  = @"\ConfigFiles";
		private const string CONFIG_SECTION_NAME            = "KeyDiagConfigFile";
		private const string KEY_CONFIG_FOLDER              = @"\ConfigFiles";
 		private const string ITEM_NAME_COLUMN               = "Item Name";
		private const string ITEM_VALUE_COLUMN              = "Item Value";
		private const int    HEADER_SIZE                    = 34;
		private const int    MAX_PRODUCTKEY_SIZE            = 496;
		private const int    MILLENIUM                      = 2000;

		private IDictionary _licenseDisplayInfo = null;
		private IDictionary _productIDToLicenseTypeMap = null;
	
		/// <summary>
		/// private data member that maintains the single instance of
		/// the class
		/// </summary>
		private static OblafenKeyDiagDisplayInfo _keyDiagDisplayInfo = null;

        /// <summary>
        /// Creates instance of OblafenKeyDiagDisplayInfo and initializes the product licesnes
        /// display information(display information is a data structure containing product key 
        /// information in the order of appearance along with labels and data types required to 
        /// display the licensing information)
        /// </summary>
        private OblafenKeyDiagDisplayInfo()
        {
            try
            {
                _licenseDisplayInfo = new Hashtable();

                _productIDToLicenseTypeMap = new Hashtable();

                ConfigReader configReader = ConfigReader.Instance();

                KeyDiagHeaderConfigData keyHeaderConfigData = configReader.HeaderConfigData;

                if (keyHeaderConfigData == null)
                {
                    throw new KeyDiagException(
                                               OblafenExceptionSeverity.Failure,
                                               (int)KeyDiagExceptionCode.KeyDiag_GeneralError,
                                               null);
                }

                // localize the config header
                Localizer.LocalizeKeyHeader(keyHeaderConfigData);

                Hashtable productKeyDefinitions = configReader.ProductKeyDefinitions;

                if (productKeyDefinitions == null)
                {
                    throw new KeyDiagException(
                                               OblafenExceptionSeverity.Failure,
                                               (int)KeyDiagExceptionCode.KeyDiag_ProductConfigurationDefinitionsNotStored,
                                               null);
                }

                // localize the product config definitions
                Localizer.LocalizeProductKeyItemNames(productKeyDefinitions);

                this.CreateKeyDiagLicenseDisplayInfo(keyHeaderConfigData,
                                                     productKeyDefinitions);
            }
            catch (KeyDiagException)
            {
                // Just rethrow the KeyDiagException exception since the function which created this exception is added to  
                // stack trace(exception object will contain the stack trace)
                throw;
            }
            catch (Exception e)
            {
                throw new KeyDiagException(
                                            OblafenExceptionSeverity.Failure,
                                            (int)KeyDiagExceptionCode.KeyDiag_KeyDisplayConstructionError,
                                            e);
            }
        }

        /// <summary>
        /// returns the instance of this class
        /// </summary>
        public static OblafenKeyDiagDisplayInfo Instance()
        {
            try
            {
                if (_keyDiagDisplayInfo == null)
                {
                    _keyDiagDisplayInfo = new OblafenKeyDiagDisplayInfo();
                }

                return _keyDiagDisplayInfo;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// property to get product license information display data stored in the IDictionary data structure
        /// which contains another hashtable object as a value(Refer to CreateKeyDiagLicenseDisplayInfo()
        /// method)
        /// </summary>
        public IDictionary KeyDiagLicenseDisplayInfo
        {
            get
            {
                return _licenseDisplayInfo ;
            }
        }

        /// <summary>
        /// indexer to get the license type for a given product id
        /// </summary>
        public int this[int productID]
        {
            get
            {
                return (int)_productIDToLicenseTypeMap[productID];
            }
        }

        /// <summary>
        /// create KeyDiagLicenseDisplayInfo data structure which contains the display infor for all
        /// the product keys available
        /// </summary>
        private void CreateKeyDiagLicenseDisplayInfo(KeyDiagHeaderConfigData keyHeaderConfigData,
                                                     IDictionary productKeyDefinitions)
        {
            KeyDiagLicenseTypeDisplayInfo keyDiagLicenseTypeDispInfo = null;

            byte[] keyInfoBuffer = null;

            int keyDiagStatus = 0;

            try
            {
                // allocate buffer to load product key
				keyInfoBuffer = new byte[MAX_PRODUCTKEY_SIZE];

                // base path for the key configuration file folder
                string keyConfigFileFolder = Utility.GetCurrentAssemblyPath() + KEY_CONFIG_FOLDER;

                DirectoryInfo keyConfigDir = new DirectoryInfo(keyConfigFileFolder);

                if (keyConfigDir.Exists == false)
                {
                    throw new KeyDiagException(
                                                OblafenExceptionSeverity.Failure,
                                                (int)KeyDiagExceptionCode.KeyDiag_ConfigurationDirectoryNotfound,
                                                null,
                                                keyConfigFileFolder);
                }

                FileInfo[] fileInfoArray = keyConfigDir.GetFiles();

                bool expLicFound = false;

                string msg;

                // read each key config file based on "<number>.XML" naming convention
                foreach(FileInfo fileInfo in fileInfoArray)
                {
                    int productID = this.IsFileNameValidType(fileInfo, keyConfigFileFolder);

                    if (productID != 0)
                    {
                        int myProdID = productID;

                        DataTable productKeysLicenseInfo = null;

                        KeyDiagOptionDisplay productConfigOption = null;

                        ArrayList productConfigOptionGroup =  null;

                        DataTable productConfigEnumItems = null;

                        // retrieve product key mask
                        keyDiagStatus = KeyDiagAccess.GetProductMask(myProdID, keyInfoBuffer, MAX_PRODUCTKEY_SIZE);

						switch (keyDiagStatus)
						{
							case (int)KeyDiagStatus.KeyDiag_StatusSuccess:
								break;
							case (int)KeyDiagStatus.KeyDiag_StatusNoProductKey:
								continue;
							case (int)KeyDiagStatus.KeyDiag_StatusPKFile:
							case (int)KeyDiagStatus.KeyDiag_StatusNoValidPK:
							case (int)KeyDiagStatus.KeyDiag_StatusBadLib:
								msg = String.Format(Resource.ResManager["KeyDiagException036"]);
								MessageBox.Show(msg, Resource.ResManager["RES_LICENSE_VIEWER"],
											    MessageBoxButtons.OK, MessageBoxIcon.Warning);
								return;
							case (int)KeyDiagStatus.KeyDiag_StatusWrongPK:
								msg = String.Format(Resource.ResManager["KeyDiagException037"]);
								MessageBox.Show(msg, Resource.ResManager["RES_LICENSE_VIEWER"],
											    MessageBoxButtons.OK, MessageBoxIcon.Warning);
								return;				
							case (int)KeyDiagStatus.KeyDiag_StatusExpired:
								if (expLicFound == false)
								{
                                    KeyDiagOblafenProduct oblafenProduct = (KeyDiagOblafenProduct)productKeyDefinitions[myProdID];
                                    
                                    if (oblafenProduct != null)
									{
										msg = String.Format(Resource.ResManager["RES_LICENSE_EXPIRED"],"");
										MessageBox.Show(msg, Resource.ResManager["RES_LICENSE_VIEWER"],
										    MessageBoxButtons.OK, MessageBoxIcon.Warning);
										expLicFound = true;
									}					
								}
								break;
							default:
								// Not a valid key
								msg = String.Format(Resource.ResManager["RES_LICENSE_UNKNOWN_ERROR"], keyDiagStatus);
								MessageBox.Show(msg, Resource.ResManager["RES_LICENSE_VIEWER"],
												MessageBoxButtons.OK, MessageBoxIcon.Warning);
								return;
						}

                        // get the license type of the product key
                        int licenseType = this.GetLicenseType(keyInfoBuffer);

                        // get header information for the license key
                        if (_licenseDisplayInfo[licenseType] == null)
                        {
                            this.GetLicenseTypeInfoAndStoreInCache(keyHeaderConfigData,
                                                                    licenseType,
                                                                    keyInfoBuffer);
                        }

                        KeyDiagOblafenProduct myProduct = (KeyDiagOblafenProduct)productKeyDefinitions[myProdID];

                        if (myProduct == null)
                        {
                            productKeysLicenseInfo = GetTableForLicenseWithNoConfiguration();
                        }
                        else
                        {
                            // parse the product configuration data
                            KeyDiagConfigItem[] keyDiagConfigInfo = myProduct.KeyDiagProductItems;

                            productKeysLicenseInfo = this.ParseConfigurationData(keyInfoBuffer,
                                                                                 keyDiagConfigInfo,
                                                                                 HEADER_SIZE);

                            if (productKeysLicenseInfo == null || productKeysLicenseInfo.Rows.Count == 0)
                            {
                                throw new KeyDiagException(
                                                            OblafenExceptionSeverity.Failure,
                                                            (int)KeyDiagExceptionCode.KeyDiag_LicenseConfigDisplayDefNotFound,
                                                            null,
                                                            myProdID);
                            }

                            KeyDiagEnumItem[] keyDiagEnumConfigInfo = myProduct.KeyDiagEnumConfigItems;

                            if (keyDiagEnumConfigInfo != null)
                            {
                                productConfigEnumItems = this.ParseConfigEnumItems(keyInfoBuffer,
                                                                                   keyDiagEnumConfigInfo,
                                                                                   HEADER_SIZE);
                            }

                            KeyDiagOptionsData[] keyDiagOptionsDef = myProduct.KeyDiagProductOptions;                            
                            if (keyDiagOptionsDef != null)
                            {
                                productConfigOptionGroup = new ArrayList();
                                foreach (KeyDiagOptionsData options in keyDiagOptionsDef)
                                {
                                    productConfigOption = this.ParseProductConfigOptions(options, 
                                        keyInfoBuffer, HEADER_SIZE);
                                    if (productConfigOption.GroupOptions.Rows.Count > 0)
                                        productConfigOptionGroup.Add(productConfigOption);
                                }                                
                            }
                        }

                        // store the display infor for this product
                        KeyDiagProductDisplay prodKeysInfo = new KeyDiagProductDisplay();

                        prodKeysInfo.ProductItems        = productKeysLicenseInfo;
                        prodKeysInfo.ProductEnums        = productConfigEnumItems;
                        prodKeysInfo.ProductOptions      = productConfigOptionGroup;

                        if (keyDiagStatus == (int)KeyDiagStatus.KeyDiag_StatusExpired)
						{
							prodKeysInfo.expired = true;
						}
						else
						{
							prodKeysInfo.expired = false;
						}

						prodKeysInfo.ProductID           = myProdID;

						if (myProduct == null)
						{
							string prdID = String.Format(Resource.ResManager["RES_PRODUCT_ID"], myProdID);
							prodKeysInfo.ProductName         = prdID;
						}
						else
							prodKeysInfo.ProductName         = myProduct.Name;

						Hashtable licenseSpecList = null;

						// store the configurable keys for this product
						keyDiagLicenseTypeDispInfo = (KeyDiagLicenseTypeDisplayInfo)_licenseDisplayInfo[licenseType];

						if (keyDiagLicenseTypeDispInfo == null)
						{
							throw new KeyDiagException(
                                                        OblafenExceptionSeverity.Failure,
                                                        (int)KeyDiagExceptionCode.KeyDiag_LicenseDisplayInfoNotAdded,
                                                        null,
                                                        licenseType);
						}

						licenseSpecList = keyDiagLicenseTypeDispInfo.ProductLicenseDisplayData;

                        if (licenseSpecList == null)
                        {
                            licenseSpecList = new Hashtable();
                        }

						licenseSpecList.Add(myProdID, prodKeysInfo);

						keyDiagLicenseTypeDispInfo.ProductLicenseDisplayData = licenseSpecList;

						_productIDToLicenseTypeMap.Add(myProdID, licenseType);

                    }//if (productID != 0)

                }//foreach (FileInfo fileInfo in fileInfoArray)
            }//try
            catch (KeyDiagException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new KeyDiagException(
                                        OblafenExceptionSeverity.Failure,
                                        (int)KeyDiagExceptionCode.KeyDiag_LicenseConfigDisplayDefNotFound,
                                        e);
            }

        }// method CreateKeyDiagLicenseDisplayInfo


        /// <summary>
        /// Returns the license type of the product key
        /// </summary>
        private int GetLicenseType(byte[] keyInfoBuffer)
        {
            return keyInfoBuffer[1];

        }// GetLicenseType(byte[] keyInfoBuffer)
 
 
        /// <summary>
        /// parses header information based on header configuration and stores it in the cache.
        /// </summary>
        private void GetLicenseTypeInfoAndStoreInCache(KeyDiagHeaderConfigData keyHeaderConfigData,
                                                          int licenseType,
                                                          byte[] keyInfoBuffer)
        {
            KeyDiagLicenseTypeDisplayInfo keyDiagLicenseTypeDispInfo = null;

            try
            {
                // set the offset to 0, since the header information doesn't contain offset field now
                int offset = 0;

                // get header information
                KeyDiagConfigItem[] keyDiagConfigInfo = keyHeaderConfigData.HeaderItems;

                DataTable headerInformation = this.ParseConfigurationData(keyInfoBuffer,
                                                                          keyDiagConfigInfo,
                                                                          offset);

                // parse the key header enumeration items and add it to the header information

                KeyDiagEnumItem[] keyDiagEnumConfigInfo = keyHeaderConfigData.KeyDiagEnumConfigItems;

                if (keyDiagEnumConfigInfo != null)
                {
                    DataTable keyInfoEnums = this.ParseConfigEnumItems(keyInfoBuffer,
                                                                        keyDiagEnumConfigInfo,
                                                                        offset);

                    // Add key info enums to the header information table
                    foreach (DataRow enumInfo in keyInfoEnums.Rows)
                    {
                        headerInformation.ImportRow(enumInfo);
                    }
                }

                if (headerInformation == null || headerInformation.Rows.Count == 0)
                {
                    throw new KeyDiagException(
                                                OblafenExceptionSeverity.Failure,
                                                (int)KeyDiagExceptionCode.KeyDiag_LicenseTypeDisplayInfoNotFound,
                                                null);


                }

                keyDiagLicenseTypeDispInfo = new KeyDiagLicenseTypeDisplayInfo();

                keyDiagLicenseTypeDispInfo.LicenseHeaderDisplayData = headerInformation;

                _licenseDisplayInfo.Add(licenseType, keyDiagLicenseTypeDispInfo);
            }
            catch (KeyDiagException)
            {
                // Just rethrow the KeyDiagException exception since the function which created this exception is added to  
                // stack trace(exception object will contain the stack trace)
                throw;
            }
            catch (Exception e)
            {
                throw new KeyDiagException(
                                            OblafenExceptionSeverity.Failure,
                                            (int)KeyDiagExceptionCode.KeyDiag_GetLicenseTypeInfoError,
                                            e,
                                            licenseType);
            }

        }// method GetLicenseTypeInfoAndStoreInCache

		private DataTable GetTableForLicenseWithNoConfiguration()
		{
			DataTable productKeysLicenseInfo = null;

			try
			{
				productKeysLicenseInfo = new DataTable();

				DataColumn[] columnArray = new DataColumn[] {
														new DataColumn("ItemName"),
														new DataColumn("ItemValue")
													};
				productKeysLicenseInfo.Columns.AddRange(columnArray);

				DataRow row = productKeysLicenseInfo.NewRow();

				row["ItemName"]  = Resource.ResManager["RES_NO_CONFIGINFO_FOUND"];
				row["ItemValue"] = "";

				productKeysLicenseInfo.Rows.Add(row);
			}
			catch (Exception e)
			{
				throw new KeyDiagException(
                                            OblafenExceptionSeverity.Failure,
                                            (int)KeyDiagExceptionCode.KeyDiag_CreatingTableError,
                                            e);
			}

			return productKeysLicenseInfo;
		}

		/// <summary>
		/// Create DataTable containing the header information
		/// info.
		/// </summary>
		private DataTable CreateKeyDiagHeaderDisplayInfo(KeyDiagHeaderConfigData keyHeaderConfigData, byte[] keyInfoBuffer)
		{
			DataTable headerInformation = null;
			int offset = 0;

			try
			{
				// get header information
				KeyDiagConfigItem[] keyDiagConfigInfo = keyHeaderConfigData.HeaderItems;

				headerInformation = this.ParseConfigurationData(keyInfoBuffer,
																keyDiagConfigInfo,
																offset);

				// parse the key header enumeration items and add
				// it to the header information
				KeyDiagEnumItem[] keyDiagEnumConfigInfo = keyHeaderConfigData.KeyDiagEnumConfigItems;

				if (keyDiagEnumConfigInfo != null)
				{
					DataTable keyInfoEnums = this.ParseConfigEnumItems(	keyInfoBuffer,
																		keyDiagEnumConfigInfo,
																		offset);

					// Add key info enums to the header information table
					foreach (DataRow enumInfo in keyInfoEnums.Rows)
					{
						headerInformation.ImportRow(enumInfo);
					}
				}
			}
			catch (Exception e)
			{
				throw new KeyDiagException(
        							OblafenExceptionSeverity.Failure,
        							(int)KeyDiagExceptionCode.KeyDiag_LicenseTypeDisplayInfoNotFound,
                                    e);

			}

			return headerInformation;
		}

		/// <summary>
		/// Creates a DataTable containing the name and the decoded value
		/// of each configured key item.
		/// </summary>
        /// <param name="keyDiagBuffer">Key information buffer.</param>
        /// <param name="keyDiagConfigInfo">Key diag configuration information.</param>
        /// <param name="headerSizeOffset">The offset into the keyDiagBuffer.</param>
		private DataTable ParseConfigurationData(byte[]  keyDiagBuffer,
                                                 Array  keyDiagConfigInfo,
                                                 int    headerSizeOffset)
		{
			string keyValue = null;
			DataTable keyInfo = null;

			try
			{
				keyInfo = new DataTable();

				DataColumn[] columnArray = new DataColumn[] {
																new DataColumn("ItemName"),
																new DataColumn("ItemValue")
															};
				keyInfo.Columns.AddRange(columnArray);

				// ASCII encoding to be used when reading ascii strings
				ASCIIEncoding encoding = new ASCIIEncoding();
				char[] charArray = {'\0',' '};

				// process number, string, date based keys
				foreach(KeyDiagConfigItem item in keyDiagConfigInfo)
				{
					switch (item.ItemType)
					{
						case "int":

							uint intValue = 0;

							switch (item.ItemSize)
							{
								case 1:
									intValue = Convert.ToByte(keyDiagBuffer[headerSizeOffset + item.Offset]);
									break;
								case 2:
									intValue = BitConverter.ToUInt16(keyDiagBuffer, headerSizeOffset + item.Offset);
									break;
								case 4:
									intValue = BitConverter.ToUInt32(keyDiagBuffer, headerSizeOffset + item.Offset);
									break;
							}

							if (item.Unlimited != Constants.DEFAULT_UNLIMITED && (int)intValue == item.Unlimited)
							{
								keyValue = Resource.ResManager["RES_LICENSE_UNLIMITED"];
							}
							else
							{
								keyValue = ProcessMultiplier(item, intValue);
							}

                            if ((item.HideIfZero == 1) &&
                                (intValue == 0) && (item.Unlimited != 0))
                            {
                                continue;   
                            }
							break;

						case "float":

							float floatValue = BitConverter.ToSingle(keyDiagBuffer, headerSizeOffset + item.Offset);

							keyValue = floatValue.ToString();

							break;

						case "string":
							string stringValue =
									encoding.GetString(
										keyDiagBuffer,
										headerSizeOffset + item.Offset,
										item.ItemSize);

							// remove nulls and spaces
							keyValue = stringValue.TrimEnd(charArray);

							break;

						case "date":

							int day = Convert.ToInt32(keyDiagBuffer[headerSizeOffset + item.Offset]);
                            int month = Convert.ToInt32(keyDiagBuffer[headerSizeOffset + item.Offset + 1]);
							int year = MILLENIUM + Convert.ToInt32(keyDiagBuffer[headerSizeOffset + item.Offset + 2]);

							if (day == 0 &&
                                month == 0)
							{
								keyValue = Resource.ResManager["RES_NOEXPIRATION"];
							}
							else
							{
								DateTime date = new DateTime(year, month, day);
								keyValue = date.ToLongDateString();
							}

							break;

                        default:
                            throw new KeyDiagException(
                                                       OblafenExceptionSeverity.Failure,
                                                       (int)KeyDiagExceptionCode.KeyDiag_LicenseConfigDataItemParseError,
                                                       null,
                                                       item.Name, item.ItemType);
					}//switch(item.ItemType)

					DataRow row		  = keyInfo.NewRow();
					row["ItemName"]  = item.Name;
					row["ItemValue"] = keyValue;

					keyInfo.Rows.Add(row);
				}//foreach(KeyDiagConfigItem item in keyDiagConfigInfo)
			}
			catch (KeyDiagException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new KeyDiagException(
        							OblafenExceptionSeverity.Failure,
        							(int)KeyDiagExceptionCode.KeyDiag_ParsingConfigDataError,
                                    e);


			}

			return keyInfo;
		}

		/// <summary>
		/// Process the multiplier as indicated in key definition
		/// </summary>
        /// <param name="configItem">Key diag configuration item.</param>
        /// <param name="keyValue">the key value being verified.</param>
		private string ProcessMultiplier(KeyDiagConfigItem configItem, uint keyValue)
		{
			String retValue;

			if (configItem.Multiplier < 1)
			{
				retValue = (keyValue * configItem.Multiplier).ToString();
			} 
			else
			{
				keyValue = keyValue * (uint)configItem.Multiplier;
				retValue = keyValue.ToString();
			}

			return retValue;
		} // ProcessMultiplier

		/// <summary>
		/// Parse each of the enumeration items and return a DataTable
		/// containing any enumeration items and their displayable enumeration pair.
		/// </summary>
        /// <param name="keyInfoBuffer">The key data buffer.</param>
        /// <param name="keyDiagEnumItems">The associated key enumeration items.</param>
        /// <param name="headerOffset">The offset after license configuration header</param>
        private DataTable ParseConfigEnumItems(byte[] keyInfoBuffer, KeyDiagEnumItem[] keyDiagEnumItems, int headerOffset)
		{
			uint enumValue = 0;
			DataTable enumInfo = null;	

			try
			{
				enumInfo = new DataTable();

				enumInfo.Columns.Add("ItemName");
				enumInfo.Columns.Add("ItemValue");
								
				if (keyDiagEnumItems != null)				
				{
					foreach (KeyDiagEnumItem keyDiagEnumItem in keyDiagEnumItems)
					{								
						switch (keyDiagEnumItem.EnumItemSize)
						{
							case 1:
								enumValue = Convert.ToByte(keyInfoBuffer[headerOffset + keyDiagEnumItem.EnumItemOffset]);
								break;
							case 2:
								enumValue = BitConverter.ToUInt16(keyInfoBuffer, headerOffset + keyDiagEnumItem.EnumItemOffset);
								break;
							case 3:
								enumValue = BitConverter.ToUInt32(keyInfoBuffer, headerOffset + keyDiagEnumItem.EnumItemOffset);
								break;
						}

						DataRow NameValuePair = null;

                        foreach (EnumPair enumPair in keyDiagEnumItem.EnumPairs)
						{
							if (enumPair.EnumValue == enumValue)
							{
								NameValuePair = enumInfo.NewRow();

								NameValuePair["ItemName"] = keyDiagEnumItem.EnumName;
								NameValuePair["ItemValue"] = enumPair.EnumName;

								enumInfo.Rows.Add(NameValuePair);
							}
						}

						if (NameValuePair == null)
						{
							string statement = Resource.ResManager["RES_EXCEPTION_GENERAL_STATEMENT"];

							string err = String.Format(
											Resource.ResManager["KeyDiagException008"],
											keyDiagEnumItem.EnumName,
											enumValue);

							statement = statement + Environment.NewLine + err;

							MessageBox.Show(err, Resource.ResManager["RES_LICENSE_VIEWER"], MessageBoxButtons.OK, MessageBoxIcon.Warning);
							
							NameValuePair = enumInfo.NewRow();

							NameValuePair["ItemName"] = keyDiagEnumItem.EnumName;
							NameValuePair["ItemValue"] = Resource.ResManager["RES_LICENSE_VALUE_UNKNOWN"];

							enumInfo.Rows.Add(NameValuePair);
						}
					}
				}
			}
			catch (KeyDiagException)
			{
				throw;
			}
			catch (Exception e)
			{
				throw new KeyDiagException(
        							OblafenExceptionSeverity.Failure,
        							(int)KeyDiagExceptionCode.KeyDiag_ParsingConfigEnumItemsError,
                                    e);

			}
			return enumInfo;
		}

        /// <summary>
        /// Iterates through configuration options for a given option group and retrieves
        /// OptionName field for each configuration option. If ShowAll attribute is false
        /// then it checks whether the value at offset = BitNumber is 1, in which case the
        /// OptionName is added to the DataTable else ignores the configuration option since
        /// it is not enabled. If the ShowAll attribute is true, then the OptionName is
        /// added to the DataTable no matter if the configuration option is enabled or not.
        /// </summary>
        /// <param name="keyInfoBuffer">Key data buffer.</param>
        /// <param name="options">Option configuration data.</param>
        /// <param name="headerOffset">The offset after license header.</param>
        private KeyDiagOptionDisplay ParseProductConfigOptions(KeyDiagOptionsData options, 
            byte[] keyInfoBuffer, int headerOffset)
        {
            DataTable displayOptions = null;
            KeyDiagOptionDisplay prodOption = null;

            try
            {
                prodOption = new KeyDiagOptionDisplay();
                displayOptions = new DataTable();

                DataColumn[] columnArray = new DataColumn[] {
                                                                new DataColumn("ItemName"),
                                                                new DataColumn("ItemValue")
                                                            };
                displayOptions.Columns.AddRange(columnArray);

                if (options.Name != null)
                       prodOption.OptionGroupName = options.Name;

                foreach (KeyDiagOptionItem option in options.OptionItems)
                {
                    int keyOffset = option.BitOffset;
                                        
                    int byteOffset = keyOffset / 8;
                    int bitOffset = keyOffset % 8;

                    byte keyByte = keyInfoBuffer[headerOffset + options.Offset + byteOffset];
                                        
                    int bitValue = (keyByte >> bitOffset) & 1;

                    string displayText = null;

                    if (options.ShowAll != 0)
                    {
                        displayText = Convert.ToBoolean(bitValue) ? 
                            Resource.ResManager["RES_ENABLED"] : Resource.ResManager["RES_DISABLED"];
                    }
                    else 
                    {
                        if (Convert.ToBoolean(bitValue))
                            displayText = Resource.ResManager["RES_ENABLED"];
                        else
                            continue;
                    }

                    DataRow row     = displayOptions.NewRow();
                    row["ItemName"]  = option.OptionName;
                    row["ItemValue"] = displayText;

                    displayOptions.Rows.Add(row);
                }

                prodOption.GroupOptions = displayOptions;

            }
            catch (Exception e)
            {
                throw new KeyDiagException(
                                            OblafenExceptionSeverity.Failure,
                                            (int)KeyDiagExceptionCode.KeyDiag_ConfigOptionsParsingError,
                                            e);
            }

            return prodOption;
        }


		/// <summary>
		/// Ensures only valid key/product configuration files are
		/// read in and parses available information.
        /// </summary>
        /// <param name="fileInfo">File information object.</param>
        /// <returns>Product ID after parsing.</returns>
        private int IsFileNameValidType(FileInfo fileInfo, string configurationPath)
        {
            int productIdentifier = 0;

            if (".XML" == fileInfo.Extension.ToUpper(CultureInfo.InvariantCulture))
            {
                string fileName = Path.GetFileNameWithoutExtension(fileInfo.Name);

                fileName.Trim();

                try
                {
                    productIdentifier = Convert.ToInt16(fileName);
                }
                catch (System.ArgumentException)
                {
                    productIdentifier = 0;
                }
                catch (System.FormatException)
                {
                    productIdentifier = 0;
                }

                catch (System.OverflowException)
                {
                    productIdentifier = 0;
                }
            }

            return productIdentifier;
        }

    }//class OblafenKeyDiagDisplayInfo
}//namespace Oblafen.Licensing.KeyDiag
