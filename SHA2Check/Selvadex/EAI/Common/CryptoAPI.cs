/*
 * Holds constants, structures and P/Invoke signatures for three jobs: opening the current user's
 * system store, reading a certificate's key provider property or picking a certificate in a
 * dialog, and probing an AES-capable provider for hash algorithms. Handles returned here are owned
 * by the caller. Contexts come from CryptAcquireContext and go back through CryptReleaseContext,
 * stores from CertOpenStore go back through CertCloseStore, and certificate contexts through
 * CertFreeCertificateContext.
 */
using System;
using System.Runtime.InteropServices;

namespace Selvadex.EAI.Common
{
    /// <summary>
    /// CryptoAPI declarations used by the certificate checks. Every function sets the last Win32
    /// error, because the callers read it through Marshal.GetLastWin32Error or Win32Exception.
    /// </summary>
    internal static class CryptoAPI
    {
        // The system store provider is passed as a pointer-sized value, not as a string.
        public static readonly IntPtr CERT_STORE_PROV_SYSTEM = new IntPtr(10);
        /// <summary>
        /// Location flag for CertOpenStore with the system provider; the store name goes in pvPara.
        /// </summary>
        public const uint CERT_SYSTEM_STORE_CURRENT_USER = 0x10000;
        /// <summary>
        /// Property whose value is laid out as CRYPT_KEY_PROV_INFO.
        /// </summary>
        public const uint CERT_KEY_PROV_INFO_PROP_ID = 2;

        /// <summary>
        /// Enumeration starts with CRYPT_FIRST and continues with CRYPT_NEXT until the call fails
        /// with ERROR_NO_MORE_ITEMS as the last error.
        /// </summary>
        public const uint PP_ENUMALGS = 1;
        public const uint CRYPT_FIRST = 1;
        public const uint CRYPT_NEXT = 2;
        public const int ERROR_NO_MORE_ITEMS = 259;

        /// <summary>
        /// Provider type that goes with the provider name below in CryptAcquireContext.
        /// </summary>
        public const int PROV_RSA_AES = 24;
        public const string MS_ENH_RSA_AES_PROV = "Microsoft Enhanced RSA and AES Cryptographic Provider";

        /// <summary>
        /// Algorithm ids for CryptCreateHash; the call succeeds only when the acquired provider can
        /// hash with that algorithm.
        /// </summary>
        public const uint CALG_SHA1 = 0x8004;
        public const uint CALG_SHA_256 = 0x800c;
        public const uint CALG_SHA_384 = 0x800d;
        public const uint CALG_SHA_512 = 0x800e;

        /// <summary>
        /// Three uints plus the 20-character ANSI name held inline make this structure 32 bytes.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Ansi)]
        public struct PROV_ENUMALGS
        {
            public uint aiAlgid;
            public uint dwBitLen;
            public uint dwNameLen;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 20)]
            public string szName;
        }

        /// <summary>
        /// The string fields are marshalled as pointers to wide strings, so the structure matches
        /// the native buffer and can be read with PtrToStructure.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        public struct CRYPT_KEY_PROV_INFO
        {
            public string pwszContainerName;
            public string pwszProvName;
            public uint dwProvType;
            public uint dwFlags;
            public uint cProvParam;
            public IntPtr rgProvParam;
            public uint dwKeySpec;
        }

        [DllImport("crypt32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr CertOpenStore(IntPtr lpszStoreProvider, uint dwMsgAndCertEncodingType, IntPtr hCryptProv, uint dwFlags, string pvPara);

        [DllImport("crypt32.dll", SetLastError = true)]
        public static extern bool CertCloseStore(IntPtr hCertStore, uint dwFlags);

        /// <summary>
        /// With pvData as IntPtr.Zero the call returns the needed size in pcbData; a second call
        /// fills a buffer of that size.
        /// </summary>
        [DllImport("crypt32.dll", SetLastError = true)]
        public static extern bool CertGetCertificateContextProperty(IntPtr pCertContext, uint dwPropId, IntPtr pvData, ref uint pcbData);

        [DllImport("crypt32.dll", SetLastError = true)]
        public static extern bool CertFreeCertificateContext(IntPtr pCertContext);

        /// <summary>
        /// Returns IntPtr.Zero when nothing is chosen; a returned context must be freed with
        /// CertFreeCertificateContext.
        /// </summary>
        [DllImport("cryptui.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern IntPtr CryptUIDlgSelectCertificateFromStore(IntPtr hCertStore, IntPtr hwnd, string pwszTitle, string pwszDisplayString, uint dwDontUseColumn, uint dwFlags, IntPtr pvReserved);

        [DllImport("advapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        public static extern bool CryptAcquireContext(ref IntPtr phProv, string pszContainer, string pszProvider, int dwProvType, uint dwFlags);

        /// <summary>
        /// pdwDataLen goes in as the buffer size and comes back as the number of bytes written.
        /// </summary>
        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptGetProvParam(IntPtr hProv, uint dwParam, byte[] pbData, ref int pdwDataLen, uint dwFlags);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptCreateHash(IntPtr hProv, uint Algid, IntPtr hKey, uint dwFlags, ref IntPtr phHash);

        [DllImport("advapi32.dll", SetLastError = true)]
        public static extern bool CryptReleaseContext(IntPtr hProv, uint dwFlags);
    }
}
