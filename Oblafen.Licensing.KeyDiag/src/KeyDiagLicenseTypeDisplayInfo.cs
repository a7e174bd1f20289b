using System.Collections;
using System.Data;

namespace Oblafen.Licensing.KeyDiag
{
    /// <summary>
    /// Class represents the information that is to be populated in the Oblafen Key Diagnostics UI. A tree of
    /// DataTables(System.Data.DataTable) and HashTable(System.Collections.HashTable) will represent column headers
    /// and information content for each.
    /// </summary>
    public class KeyDiagLicenseTypeDisplayInfo
    {
        private DataTable _licenseHeaderDisplayData = null;
        private Hashtable _productLicenseDisplayData = null;

		public KeyDiagLicenseTypeDisplayInfo()
		{
		}

        /// <summary>
        /// DataTable that holds the composite key information that is expected to be Oblafen Product type 
        /// independant. Understand more by refering the KeyDiag.config for contents of 'HeaderConfigData' 
        /// tag inside the root tag 'KeyDiagConfigData'
        /// </summary>
        public DataTable LicenseHeaderDisplayData
        {
            get{return _licenseHeaderDisplayData;}
            set{_licenseHeaderDisplayData = value;}
        }
        
        /// <summary>
        /// This is a collection of KeyDiagProductDisplay's each of which has the modelled depiction of the 
        /// UI controls that are to be populate for the Oblafen Product Key Diagnostics UI. Here key is the ProductID 
        /// understand more by refering the KeyDiag.config for contents of 'ProductConfigData' 
        /// tag inside the root tag 'KeyDiagConfigData'
        /// </summary>
        public Hashtable ProductLicenseDisplayData
        {
            get{return _productLicenseDisplayData;}
            set{_productLicenseDisplayData= value;}
        }
    }
}
