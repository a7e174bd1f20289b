/*
 * Forwards a product ID to the native licensing module and returns its status code.
 */
namespace Oblafen.Licensing.KeyDiag.KeyDiagInterop 
{ 
    public class KeyDiagAccess 
    { 
        public static int VerifyLicense(int Product_ID) 
        { int retval = 0; 

            //Verify License/Key Installation File Exists 
            retval = Module.CCFLicVerifyLicense(Product_ID); 
            return retval; 
        } 

        /// <summary>
        /// Reads the installed key's mask for a product into the buffer; returns the native status.
        /// </summary>
        public static unsafe int GetProductMask(int productId, byte[] buffer, int size)
        {
            fixed (byte* mask = buffer)
            {
                return Module.CCFlicViewerQuickProductGetMask(productId, (sbyte*)mask, size);
            }
        }

        /// <summary>
        /// Reads the update key file's mask for a product into the buffer; returns the native status.
        /// </summary>
        public static unsafe int GetSWProductMask(int productId, byte[] buffer, int size)
        {
            fixed (byte* mask = buffer)
            {
                return Module.CCFlicSWProductGetMask(productId, (sbyte*)mask, size);
            }
        }
    } 
} 
