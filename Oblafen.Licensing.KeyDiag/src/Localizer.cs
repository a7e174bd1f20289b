/*
 * Replaces display names in the key layout configuration with their localized text for the current
 * culture, editing the objects in place. The header pass reads strings embedded in this assembly,
 * while the product pass opens a file-based resource set per product, named after its product ID,
 * in a Resources folder beside the assembly. Both passes share private helpers that use each
 * current name as a resource key and keep the name when no string is found, and every failure
 * surfaces as a KeyDiagException.
 */
using System;
using System.Text;
using System.Data;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Globalization;

using Oblafen.Licensing.KeyDiag.KeyDiagDataProtection ;
using Oblafen.Utilities;

namespace Oblafen.Licensing.KeyDiag
{
    internal class Localizer
    {
        /// <summary>
        /// Prefix of the embedded resource name; the header strings come from NAMESPACE +
        /// ".KeyDiagResources".
        /// </summary>
        const string NAMESPACE = "Oblafen.Licensing.KeyDiag";
		private Localizer()
		{
		}

        /// <summary>
        /// Used by Oblafen Key Diagnostics to localize the "Displayed inforamtion" of the header
        /// part of the Oblafen License Key.
        /// </summary>
        /// <param name="headerConfigData">OblafenKeyDiagConfigData representing Configuration information for the
        /// Header part of the Oblafen License Key</param>
        public static void LocalizeKeyHeader(KeyDiagHeaderConfigData headerConfigData)
        {
            try
            {
                System.Resources.ResourceManager rManager = new ResourceManager(
                    NAMESPACE + ".KeyDiagResources",
                    Assembly.GetExecutingAssembly()
                    );
                // Localize the KeyInfo Section
                LocalizeKeyConfigItems(headerConfigData.HeaderItems, rManager);
                
                // Localize the enum items
                if (headerConfigData.KeyDiagEnumConfigItems != null)
                {
                    // Enum items are optional in the header, so a null array is skipped;
                    // HeaderItems has no such check, and a null array there surfaces as the header
                    // failure below.
                    LocalizeKeyEnumItems(headerConfigData.KeyDiagEnumConfigItems, rManager);
                }
            }
            catch (KeyDiagException)
            {
                // Errors already wrapped by a helper pass through unchanged so their item name is
                // kept; anything else becomes a header localization failure.
                throw;
            }
            catch (Exception e)
            {
                throw new KeyDiagException(
                    OblafenExceptionSeverity.Failure,
                    KeyDiagException.ErrorFailedToLocalizeLicenseHeader,
                    e
                    );
            }
        }


        /// <summary>
        /// Used by Oblafen Key Diagnostics to localize the "Displayed inforamtion" as well as "Product Options" of
        /// the Oblafen Product specified.
        /// </summary>
        /// <param name="productKeyDefinitions">HashTable representing the collection of KeyDiagOblafenProduct, 
        /// that describes the Configuration information </param>
        public static void LocalizeProductKeyItemNames(IDictionary productKeyDefinitions)
        {
            string localizedString = null;
            KeyDiagOblafenProduct keyDiagProduct = null;

            try
            {
                foreach (DictionaryEntry productDE in productKeyDefinitions)
                {
                    // Set before any lookup so that a failure for this product reports its ID; it
                    // stays null only when the failure happens before the first entry is cast.
                    keyDiagProduct = (KeyDiagOblafenProduct)productDE.Value;
                    
                    // For product ID 12 the manager reads 12.resources, or a culture-specific file
                    // such as 12.fr.resources, from the Resources folder next to the assembly.
                    string localizableFileBaseName = keyDiagProduct.ProductID.ToString();
                    string localizableFilePath = Utility.GetCurrentAssemblyPath() + "\\Resources";
                    ResourceManager resMgr = ResourceManager.CreateFileBasedResourceManager(
                        localizableFileBaseName,
                        localizableFilePath,
                        null
                        );
              
                    // The current name is the lookup key; a missing key yields null and the
                    // configured name is kept.
                    localizedString = resMgr.GetString(keyDiagProduct.Name, CultureInfo.CurrentCulture);
                    if (localizedString != null)
                    {
                        keyDiagProduct.Name = localizedString ;
                    }

                    // Localize the productItems
                    LocalizeKeyConfigItems(keyDiagProduct.KeyDiagProductItems, resMgr); 
                    
                    // Enum items and options are optional per product and skipped when null,
                    // unlike the product items, where a null array fails.
                    KeyDiagEnumItem [] productEnumItems = keyDiagProduct.KeyDiagEnumConfigItems ;
                    if (productEnumItems != null)
                    {
                        LocalizeKeyEnumItems(productEnumItems, resMgr);
                    }

                    KeyDiagOptionsData [] productOptions = keyDiagProduct.KeyDiagProductOptions ;
                    if (productOptions != null)
                    {
                        LocalizeKeyOptionItems(productOptions, resMgr);
                    }
                    // Closes this product's resource files before the next product opens its own.
                    resMgr.ReleaseAllResources();
                }
            }
            catch (KeyDiagException)
            {
                throw;
            }
            catch (Exception e)
            {
                // The product ID, when known, travels with the error; KeyDiagExceptions from the
                // helpers are rethrown above without it.
                throw new KeyDiagException(
                    OblafenExceptionSeverity.Failure,
                    KeyDiagException.ErrorFailedToLocalizeProductLicense,
                    e,
                    keyDiagProduct == null ? null : (object)keyDiagProduct.ProductID
                    );
            }
        }

        #region Private Methods

        private static void LocalizeKeyConfigItems(KeyDiagConfigItem [] keyConfigItems, ResourceManager resMgr)
        {
            string localizedString = null;
            // A null array throws here, outside the per-item try, so the caller's handler reports
            // it; each item failure names the item.
            foreach (KeyDiagConfigItem keyItem in keyConfigItems)
            {
                try
                {
                    
                    // Names are overwritten in place, so a second pass would use the localized
                    // text as the lookup keys.
                    localizedString = resMgr.GetString(keyItem.Name, CultureInfo.CurrentCulture);
                    if (localizedString != null)
                    {
                        keyItem.Name = localizedString;
                    }
                }
                catch (Exception e)
                {
                    throw new KeyDiagException(
                        OblafenExceptionSeverity.Failure,
                        KeyDiagException.ErrorFailedToLocalizeLicenseItem,
                        e,
                        keyItem.Name
                        );
                }
            }
        }

        private static void LocalizeKeyOptionItems(KeyDiagOptionsData [] productOptions, ResourceManager resMgr)
        {
            string localizedString = null ;
            foreach (KeyDiagOptionsData keyOption in productOptions)
            {
                try
                {
                    // A group may have no name; it is skipped because GetString rejects a null
                    // key, while its option items are still localized.
                    if (keyOption.Name != null)
                    {
                        localizedString = resMgr.GetString(keyOption.Name, CultureInfo.CurrentCulture);
                        if (localizedString != null)
                        {
                            keyOption.Name = localizedString;
                        }
                    }
                    // Failures for a single option item are wrapped with that item's name; the
                    // outer KeyDiagException handler rethrows them as they are, so only other
                    // failures, such as a null OptionItems array, are reported under the group
                    // name.
                    foreach (KeyDiagOptionItem keyOptionItem in keyOption.OptionItems)
                    {
                        try
                        {
                            localizedString = resMgr.GetString(keyOptionItem.OptionName, CultureInfo.CurrentCulture);
                            if (localizedString != null)
                            {
                                keyOptionItem.OptionName = localizedString;
                            }
                        }
                        catch (Exception e)
                        {
                            throw new KeyDiagException(
                                OblafenExceptionSeverity.Failure,
                                KeyDiagException.ErrorFailedToLocalizeLicenseItem,
                                e,
                                keyOptionItem.OptionName
                                );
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
                        KeyDiagException.ErrorFailedToLocalizeLicenseItem,
                        e,
                        keyOption.Name
                        );
                }
            }   
        }
        
        private static void LocalizeKeyEnumItems(KeyDiagEnumItem [] productEnumItems, ResourceManager resMgr)
        {
            string localizedString = null;
            foreach (KeyDiagEnumItem keyEnum in productEnumItems)
            {
                try
                {
                    
                    // Same lookup as for config items, applied to each enum's display name; the
                    // names inside EnumPairs are not localized here.
                    localizedString = resMgr.GetString(keyEnum.EnumName, CultureInfo.CurrentCulture);
                    if (localizedString != null)
                    {
                        keyEnum.EnumName = localizedString;
                    }
                }
                catch (Exception e)
                {
                    throw new KeyDiagException(
                        OblafenExceptionSeverity.Failure,
                        KeyDiagException.ErrorFailedToLocalizeLicenseItem,
                        e,
                        keyEnum.EnumName
                        );
                }
            }
        }

        #endregion
    }
}
