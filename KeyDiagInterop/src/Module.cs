/*
 * Declares four native functions, each in its own library, for use from unsafe C#; main returns 0
 * and calls none of them. All four use the Cdecl calling convention. SetLastError lets
 * Marshal.GetLastWin32Error read the native error code after a call.
 */
using System.Runtime.InteropServices;
using System.Security;

internal class Module
{
    /// <summary>
    /// SuppressUnmanagedCodeSecurity skips the runtime's stack-walk permission check on each call
    /// to this entry point.
    /// </summary>
    [SuppressUnmanagedCodeSecurityAttribute]
    [DllImport("flviewer.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true, PreserveSig = true)]
    public static unsafe extern int CCFlicViewerQuickProductGetMask(int productId, sbyte * mask, int size);

    [SuppressUnmanagedCodeSecurityAttribute]
    [DllImport("flser32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true, PreserveSig = true)]
    public static unsafe extern int CCFlicSWProductGetMask(int productId, sbyte * mask, int size);

    [SuppressUnmanagedCodeSecurityAttribute]
    [DllImport("flquickh.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true, PreserveSig = true)]
    public static unsafe extern int CCFlicQuickGetHeader(sbyte * header);

    [SuppressUnmanagedCodeSecurityAttribute]
    [DllImport("Flic.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true, PreserveSig = true)]
    public static extern int CCFLicVerifyLicense(int p0);

    public static int main()
    {
        return 0;
    }
}
