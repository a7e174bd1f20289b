/*
 * Caches built UI: one header control and a Hashtable of further controls that callers fill and
 * read; the class adds no entries itself.
 */
using System.Collections;
using System.Windows.Forms ;

namespace Oblafen.Licensing.KeyDiag
{
    /// <summary>
    /// UI CACHE
    /// </summary>
    public class KeyDiagLicenseTypeUICache
    {
        private Control _licenseHeaderUI = null;

        private Hashtable _productID_ToProductLicenseUI = null;

        public  KeyDiagLicenseTypeUICache()
        {
            // Starts empty rather than null so callers can add entries at once; the setter may
            // still replace it, even with null.
            _productID_ToProductLicenseUI = new Hashtable();
        }

        public Control LicenseHeaderUI
        {
            get{return _licenseHeaderUI;}
            set{_licenseHeaderUI = value;}
        }

        public Hashtable ProductID_ToProductLicenseUI
        {
            get{return _productID_ToProductLicenseUI;}
            set{_productID_ToProductLicenseUI = value;}
        }
    }

}
