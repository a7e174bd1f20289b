using System.Runtime.InteropServices;
using System.Security;

internal class Module
{
    [SuppressUnmanagedCodeSecurityAttribute]
    [DllImport("flviewer.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true, PreserveSig = true)]
    public static unsafe extern int CCFlicViewerQuickProductGetMask(int p0, sbyte * p1, int p2);

    [SuppressUnmanagedCodeSecurityAttribute]
    [DllImport("flser32.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true, PreserveSig = true)]
    public static unsafe extern int CCFlicSWProductGetMask(int p0, sbyte * p1, int p2);

    [SuppressUnmanagedCodeSecurityAttribute]
    [DllImport("flquickh.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true, PreserveSig = true)]
    public static unsafe extern int CCFlicQuickGetHeader(sbyte * p0);

    [SuppressUnmanagedCodeSecurityAttribute]
    [DllImport("Flic.dll", CallingConvention = CallingConvention.Cdecl, SetLastError = true, ExactSpelling = true, PreserveSig = true)]
    public static extern int CCFLicVerifyLicense(int p0);

    public static int main()
    {
        int f = 0;
        return 0;
    }
}
