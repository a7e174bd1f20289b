using System.Data;
using System.Collections;
using System.Collections.Generic;

namespace Oblafen.Licensing.KeyDiag
{
    /// <summary>
    /// Class represents the modelled depiction of the UI controls that are to be populate for the Oblafen 
    /// Product Key Diagnostics UI
    /// </summary>
    internal class KeyDiagProductDisplay
    {
        private DataTable _KeyDiagProductItems = null;
        private DataTable _KeyDiagProductEnums = null;
        private ICollection _KeyDiagProductOptions = null;
        private string _productName;
        public bool _productExpired = false;
        private int _productID;

             
        public KeyDiagProductDisplay()
        {
        }
        /// <summary>
        /// DataTable that holds the Oblafen product specific key information. Understand more by refering 
        /// the KeyDiag.config for contents of 'KeyDiagProductItems' collection.
        /// tags inside the root tag 'KeyDiagConfigData'
        /// </summary>
        public DataTable ProductItems
        {	
            get 
            {
                return _KeyDiagProductItems;
            }
            set 
            {
                _KeyDiagProductItems = value;
            }
        }
        
        /// <summary>
        /// DataTable that holds the Oblafen product specific enum information. Understand more by refering 
        /// the KeyDiag.config for contents of 'KeyDiagEnumConfigItems' collection.
        /// tags inside the root tag 'KeyDiagConfigData'
        /// </summary>
        public DataTable ProductEnums
        {	
            get 
            {
                return _KeyDiagProductEnums;
            }
            set 
            {
                _KeyDiagProductEnums = value;
            }
        }
        
        /// <summary>
        /// Collection of KeyDiagOptionDisplay's that holds the Oblafen product specific option information. 
        /// Understand more by refering the KeyDiag.config for contents of 'KeyDiagProductOptions' 
        /// collection.tags inside the root tag 'KeyDiagConfigData'
        /// </summary>
        public ICollection ProductOptions
        {	
            get 
            {
                return _KeyDiagProductOptions;
            }
            set 
            {
                _KeyDiagProductOptions = value;
            }
        }

        public string ProductName
        {
            get
            {
                return _productName ;
            }
            set
            {
                _productName = value;
            }
	    }
         
        public bool expired
        {
            get
            {
                return  _productExpired;
            }
            set
            {
                _productExpired = value;
            }
        }       

        public int ProductID
        {
            get
            {
                return _productID;
            }
            set
            {
                _productID = value;
            }
	    }
    }

    /// <summary>
    /// Class representing the options displayed in the Oblafen Key Diagnostics UI
    /// </summary>
    internal class KeyDiagOptionDisplay
    {
        private DataTable _groupOptions = null;
        private string _optionGroupName = null ;

		public KeyDiagOptionDisplay()
		{
		}

        /// <summary>
        /// DataTable that holds the Oblafen product specific option information. Understand more by refering 
        /// the KeyDiag.config for contents of 'KeyDiagProductOptions' collection.tags inside the root tag 
        /// 'KeyDiagConfigData'
        /// </summary>
        public DataTable GroupOptions
        {	
            get 
            {
                return _groupOptions;
            }
            set 
            {
                _groupOptions = value;
            }
        }

        /// <summary>
        /// Displayed option group name which is label for Oblafen key options of "LicenseOptions::NumOfBytes"
        /// i.e its attribute "num_of_bytes" is > 1
        /// </summary>
        public string OptionGroupName
        {	
            get 
            {
                return _optionGroupName;
            }
            set 
            {
                _optionGroupName = value;
            }
        }
    }
}
