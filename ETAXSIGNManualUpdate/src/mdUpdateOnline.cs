/*
 * Declares four WinINet functions for reading a URL: InternetOpen starts a session,
 * InternetOpenUrl opens a URL on it, InternetReadFile reads into a string buffer, and
 * InternetCloseHandle releases a handle. The ANSI entry points are used, with strings passed by
 * reference as VB-style buffers.
 */
using System.Runtime.InteropServices;

namespace ETAXSIGNManualUpdate
{
    /// <summary>
    /// WinINet declarations used by frmUpdateTeamview.CopyURLToFile1.
    /// </summary>
    sealed class mdUpdateOnline
    {
        [DllImport("wininet.dll", EntryPoint = "InternetOpenA", CharSet = CharSet.Ansi)]
        public static extern long InternetOpen([MarshalAs(UnmanagedType.VBByRefStr)] ref string sAgent, long lAccessType, [MarshalAs(UnmanagedType.VBByRefStr)] ref string sProxyName, [MarshalAs(UnmanagedType.VBByRefStr)] ref string sProxyBypass, long lFlags);

        [DllImport("wininet.dll", EntryPoint = "InternetOpenUrlA", CharSet = CharSet.Ansi)]
        public static extern long InternetOpenUrl(long hInternetSession, [MarshalAs(UnmanagedType.VBByRefStr)] ref string sUrl, [MarshalAs(UnmanagedType.VBByRefStr)] ref string sHeaders, long lHeadersLength, long lFlags, long lContext);

        /// <summary>
        /// The caller sizes sBuffer and lNumBytesToRead; lNumberOfBytesRead receives the number of
        /// bytes placed in the buffer.
        /// </summary>
        [DllImport("wininet.dll", CharSet = CharSet.Ansi)]
        public static extern int InternetReadFile(long hFile, [MarshalAs(UnmanagedType.VBByRefStr)] ref string sBuffer, long lNumBytesToRead, ref long lNumberOfBytesRead);

        [DllImport("wininet.dll")]
        public static extern short InternetCloseHandle(long hInet);
    }
}
