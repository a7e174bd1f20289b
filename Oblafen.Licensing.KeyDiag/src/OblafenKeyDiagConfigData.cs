using System;
using System.Xml.Serialization;
using System.Windows.Forms;

using Oblafen.Licensing.KeyDiag.KeyDiagDataProtection;
using Oblafen.Utilities;


namespace Oblafen.Licensing.KeyDiag
{
    /// <summary>
    /// Class represents the Product Config Data that can be serialized into a disk file that defines the 
    /// layout of the controls used to display information from decrypted keys.
    /// </summary>
    public class OblafenKeyDiagConfigData
    {
        // Child Objects. Contains information describing layout/contents of controls for  key diagnostics UI
        private KeyDiagHeaderConfigData _headerConfigData = null;
        private KeyDiagOblafenProduct[] _keyDiagProducts = null;

		public OblafenKeyDiagConfigData()
		{
		}
        
        /// <summary>
        /// The property KeyDiagHeaderConfigData will be useful if there is a section of the Oblafen Licensing 
        /// Key Diagnostics UI that is always applied irrespective of Product in the key(header section)
        /// like Asset info, Key info, Edition Info of a key. 
        /// </summary>
        [XmlElementAttribute()]    
        public KeyDiagHeaderConfigData HeaderConfigData
        {
            get { return _headerConfigData; }
            set { _headerConfigData = value; }
        }
        
        /// <summary>
        /// The property PoductConfigData will be used if Layout information of the Oblafen Key Diagnostics UI
        /// is dependant on type of the Oblafen Key.
        /// </summary>
        [XmlArray(ElementName="KeyDiagOblafenProducts", IsNullable = true)]    
        public KeyDiagOblafenProduct[] ProductConfigData
        {
            get { return _keyDiagProducts; }
            set { _keyDiagProducts = value; }
        }
    }
    //-------------
    // OBLAFEN PRODUCT
    //-------------
    /// <summary>
    /// This class will be used to define key contents as well as the options(if any) that are 
    /// unique for a Oblafen Product
    /// </summary>
    public class KeyDiagOblafenProduct
    {
        // Child Objects. Contains information describing layout/contents of controls for key diagnostics UI
        private KeyDiagConfigItem[] _keyDiagProductItems = null;
        private KeyDiagEnumItem[] _keyDiagEnums = null;
        private KeyDiagOptionsData[] _keyDiagOptions = null;
        // Attribute properties
        private string _name;
        private int _productID;
        private int _masksize;

		public KeyDiagOblafenProduct()
		{
		}

        public KeyDiagConfigItem[] KeyDiagProductItems
        {
            get{return _keyDiagProductItems;}
            set{_keyDiagProductItems = value;}
        }

        public KeyDiagEnumItem[] KeyDiagEnumConfigItems
        {
            get{return _keyDiagEnums;}
            set{_keyDiagEnums = value;}
        }

        public KeyDiagOptionsData[] KeyDiagProductOptions
        {
            get{return _keyDiagOptions;}
            set{_keyDiagOptions = value;}
        }

        [XmlAttribute("name")]
        public string Name
        {
            get{return _name;}
            set{_name = value;}
        }

        [XmlAttribute("productid")]
        public int ProductID
        {
            get{return _productID;}
            set{_productID = value;}
        }
        [XmlAttribute("masksize")]
        public int MaskSize
        {
            get{return _masksize;}
            set{_masksize= value;}
        }
    }    
    //---------
    // KEY ITEM
    //---------
    /// <summary>
    /// This class wil be used to define the individual(composite) key information items that needs to diaplayed 
    /// for a Key type and hence be part of LayoutItems collection (KeyDiagHeaderConfigData) or KeyDiagProductItems
    /// collection(KeyDiagOblafenProduct)
    /// </summary>
    public class KeyDiagConfigItem
    {
		public KeyDiagConfigItem()
		{
		}

        #region ConfigItem Properties
        private string _name;
        [XmlAttribute("name")]
        public string Name
        {
            get{return _name;}
            set{_name = value;}
        }
        private string _itemtype;
        [XmlAttribute("type")]
        public string ItemType
        {
            get{return _itemtype;}
            set{_itemtype = value;}
        }
        private int _itemsize = 0;
        [XmlAttribute("size")]
        public int ItemSize
        {
            get{return _itemsize;}
            set{_itemsize = value;}
        }
        private int _offset = 0;
        [XmlAttribute("offset")]
        public int Offset
        {
            get{return _offset;}
            set{_offset = value;}
        }
        private float _multiplier = Constants.DEFAULT_MULTIPLIER;
        [XmlAttribute("multiplier")]
        public float Multiplier
        {
            get{return _multiplier;}
            set{_multiplier = value;}
        }
        private int _unlimited = Constants.DEFAULT_UNLIMITED;
        [XmlAttribute("unlimited")]
        public int Unlimited
        {
            get{return _unlimited;}
            set{_unlimited = value;}
        }
        private int _hideifzero = 0;
        [XmlAttribute("hideifzero")]
        public int HideIfZero
        {
            get{return _hideifzero;}
            set{_hideifzero = value;}
        }
        #endregion
    }
    //-------------
    // KEY ENUM ITEM
    //-------------
    /// <summary>
    /// This class wil be used to define the individual key enum item
    /// </summary>
    public class KeyDiagEnumItem
    {
        private EnumPair[] _enumPairs = null;
		public KeyDiagEnumItem()
		{
		}

        #region KeyEnumItem Properties
        private string _name;
        [XmlAttribute("name")]
        public string EnumName
        {
            get{return _name;}
            set{_name = value;}
        }
        private int _size = 0;
        [XmlAttribute("size")]
        public int EnumItemSize
        {
            get{return _size;}
            set{_size = value;}
        }
        private int _offset = 0;
        [XmlAttribute("offset")]
        public int EnumItemOffset
        {
            get{return _offset;}
            set{_offset = value;}
        }
        public EnumPair[] EnumPairs
        {
            get{return _enumPairs;}
            set{_enumPairs = value;}
        }
        #endregion     
    }
    
    /// <summary>
    /// This class wil be used to store the "EnumName/EnumValue" pair i.e collection of all the forseeable element 
    /// of enum types(if any)
    /// </summary>
    public class EnumPair
    {
        private string _enumName;
        private int _enumValue= 0;
		public EnumPair()
		{
		}

        [XmlAttribute("name")]
        public string EnumName
        {
            get{return _enumName;}
            set{_enumName = value;}
        }

        [XmlAttribute("value")]
        public int EnumValue
        {
            get{return _enumValue;}
            set{_enumValue = value;}
        }
    }
    //--------------------
    // KEY PRODUCT OPTIONS
    //--------------------
    /// <summary>
    /// This class is responsible for storing options(if any) that one needs to diplay for 
    /// an individual type of Oblafen Key
    /// </summary>
    public class KeyDiagOptionsData
    {
        private KeyDiagOptionItem[] _keyDiagOptionItems = null;
		public KeyDiagOptionsData()
		{
		}

        #region "KeyOptionsData Properties"
        private int _numOfBytes;
        [XmlAttribute("num_of_bytes")]
        public int NumOfBytes
        {
            get{return _numOfBytes;}
            set{_numOfBytes = value;}
        }
        private int _offset = 0;
        [XmlAttribute("offset")]
        public int Offset
        {
            get{return _offset;}
            set{_offset = value;}
        }
        private string _name;
        [XmlAttribute("name")]
        public string Name
        {
            get{return _name;}
            set{_name = value;}
        }
       
        private int _show_all = 0;
        [XmlAttribute("show_all")]
        public int ShowAll
        {
            get{return _show_all;}
            set{_show_all = value;}
        }
       
        public KeyDiagOptionItem[] OptionItems
        {
            get{return _keyDiagOptionItems;}
            set{_keyDiagOptionItems = value;}
        }
        #endregion
    }

    /// <summary>
    /// Class that encapsulates POTENTIAL(since depends upon whether 'KeyDiagOptionData::ShowAll' is 0 or 1) 
    /// enabled KEY OPTIONS(if any) held by a certain Oblafen Product Key and the position of bit in bitfield.
    /// </summary>
    public class KeyDiagOptionItem
    {
		public KeyDiagOptionItem()
		{
		}

        #region KeyOptions Properties
        private string _optionName;
        [XmlAttribute("name")]
        public string OptionName
        {
            get{return _optionName;}
            set{_optionName = value;}
        }
        private int _bitOffset;
        [XmlAttribute("bitoffset")]
        public int BitOffset
        {
            get{return _bitOffset;}
            set{_bitOffset =  value;}
        }
        #endregion
    }

    
    //------
    // HEADER
    //------
    /// <summary>
    /// This class is responsible for storing the key items and enum items that make up the header
    /// section of the key, irrespective of the product in the key.
    /// </summary>
    public class KeyDiagHeaderConfigData
    {
        private KeyDiagConfigItem[] _headerItems = null;
        private KeyDiagEnumItem[] _keyDiagHeaderEnums = null;

		public KeyDiagHeaderConfigData()
		{
		}

        public KeyDiagConfigItem[] HeaderItems
        {
            get{return _headerItems;}
            set{_headerItems = value;}
        }
        
        public KeyDiagEnumItem[] KeyDiagEnumConfigItems
        {
            get{return _keyDiagHeaderEnums;}
            set{_keyDiagHeaderEnums = value;}
        }
    }
}
