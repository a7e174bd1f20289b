/*
 * Forwards a product ID to the native licensing module and returns its status code.
 */
namespace KeyDiagInterop 
{ 
    public class KeyDiagAccess 
    { 
        public static int VerifyLicense(int Product_ID) 
        { int retval = 0; 

            //Verify License/Key Installation File Exists 
            retval = Module.CCFLicVerifyLicense(Product_ID); 
            return retval; 
        } 
    } 
} 
