/*
 * Declares the IObjectSafety COM interface by its fixed GUID. With PreserveSig, both methods hand
 * back their HRESULT as an int for callers to compare with S_OK, instead of throwing.
 */
using System;
using System.Runtime.InteropServices;

namespace TORVEBEX
{
    /// <summary>
    /// IObjectSafety：浏览器询问控件是否可安全地脚本化和初始化
    /// </summary>
    [ComImport]
    [Guid("CB5BDC81-93C1-11CF-8F20-00805F2CD064")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface AxMyControl
    {
        [PreserveSig]
        int GetInterfaceSafetyOptions(ref Guid riid, ref int pdwSupportedOptions, ref int pdwEnabledOptions);

        [PreserveSig]
        int SetInterfaceSafetyOptions(ref Guid riid, int dwOptionSetMask, int dwEnabledOptions);
    }
}
