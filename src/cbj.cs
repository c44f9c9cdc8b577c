/*
 * Imports hs_state from the native JB8800.dll; it takes a port number and returns an int status.
 */
using System.Runtime.InteropServices;

namespace TORVEBEX
{
    /// <summary>
    /// 抄表机通讯状态
    /// </summary>
    public class cbj
    {
        [DllImport("JB8800.dll", PreserveSig = true, CharSet = System.Runtime.InteropServices.CharSet.Ansi)]
        public static extern int hs_state(int port);
    }
}
