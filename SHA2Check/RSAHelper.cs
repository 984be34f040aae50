using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Security;
using System.Runtime.ConstrainedExecution;
using Selvadex.EAI.Common;

/// <summary>
/// Wraps the certificate's key container in an RSA provider bound to a chosen CSP, so signing can
/// go through a provider that supports SHA-2 while the key container stays the same.
/// </summary>
class RSAHelper
{
    public static string _providerName = "Microsoft Enhanced RSA and AES Cryptographic Provider";
    public static string _providerNameXP = "Microsoft Enhanced RSA and AES Cryptographic Provider (Prototype)";

    [DllImport("crypt32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    internal static extern SafeCertContextHandle CertDuplicateCertificateContext([In] IntPtr pCertContext);

    [DllImport("crypt32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern bool CertGetCertificateContextProperty([In] SafeCertContextHandle pCertContext,
        [In] uint dwPropId,
        [In, Out] SafeLocalAllocHandle pvData,
        [In, Out] ref uint pcbData);

    [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
    private static extern SafeLocalAllocHandle LocalAlloc([In] uint uFlags,
        [In] IntPtr sizetdwBytes);

    /// <summary>
    /// Gets a RSACryptoServiceProvider that uses the specified CSP.
    /// The key container comes from the certificate and the PrivateKey store.
    /// </summary>
    /// <param name="xCert">The certificate to use</param>
    /// <param name="provName">The name of the CSP to use</param>
    /// <returns>a specified RSACryptoServiceProvider</returns>
    public RSACryptoServiceProvider GetRSACryptoServiceProviderWithContext(X509Certificate2 xCert, string provName)
    {
        CspParameters cspParams = new CspParameters();
        // Fails when the certificate has no key provider property, for example when it has no
        // private key. The error thrown comes from the last Win32 call.
        if (!GetPrivateKeyInfo(GetCertContext(xCert), ref cspParams))
        {
            throw new CryptographicException(Marshal.GetLastWin32Error());
        }
        {
            cspParams.ProviderName = provName;
            // Only the two AES provider names get type 24; any other name falls back to type 1, so
            // a new provider name must be added here or it gets the wrong type.
            if (provName == _providerName || provName == _providerNameXP)
                cspParams.ProviderType = CryptoAPI.PROV_RSA_AES;
            else
                cspParams.ProviderType = 1; //PROV_RSA_FULL;
        }
        // The permission asks only to open the container and sign with it; the Demand throws a
        // SecurityException if the caller lacks that grant.
        KeyContainerPermission kcp = new KeyContainerPermission(KeyContainerPermissionFlags.NoFlags);
        KeyContainerPermissionAccessEntry kcpAccess = new KeyContainerPermissionAccessEntry(cspParams,
            KeyContainerPermissionFlags.Open |
            KeyContainerPermissionFlags.Sign);
        kcp.AccessEntries.Add(kcpAccess);
        kcp.Demand();

        // Constructed after the ProviderName and ProviderType overrides, so it opens the
        // certificate's container through the chosen provider rather than the one recorded with
        // the certificate.
        RSACryptoServiceProvider rsaProvider = new RSACryptoServiceProvider(cspParams);
        
        return rsaProvider;
    }

    /// <summary>
    /// get default CSP name for certificate according to OS (XP or higher)
    /// </summary>
    public static string GetEnhancedCSPName()
    {
        string provName = _providerName;
        if (Environment.OSVersion.Platform == PlatformID.Win32NT)
        {//XP je Win32NT (vsechny nt jsou tady)
            // The Prototype name is chosen only when the OS is 5.1 and the CLR major version is 2.
            // Under a version 4 runtime the check never matches, so the standard name is returned.
            if (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor == 1 && Environment.Version.Major == 2)
                provName = _providerNameXP;
        }
        return provName;
    }

    /// <summary>
    /// Wraps the CertDuplicateCertificateContext function in the Microsoft CryptoApi function and
    /// returns a SafeCertContextHandle class.
    /// </summary>
    /// <param name="pCertContext">a pointer to the certificate context to duplicate</param>
    /// <returns>SafeCertContextHandle</returns>
    private static SafeCertContextHandle CertDuplicateCertificateContext2([In] IntPtr pCertContext)
    {
        // A null context pointer gives an invalid handle instead of calling into crypt32.
        if (pCertContext == IntPtr.Zero)
        {
            return SafeCertContextHandle.InvalidHandle;
        }

        return CertDuplicateCertificateContext(pCertContext);
    }


    /// <summary>
    /// retrieves a safe certificate context handle for .NET objects
    /// </summary>
    private static SafeCertContextHandle GetCertContext(X509Certificate2 certificate)
    {
        // The duplicate holds its own reference on the context and is freed by the safe handle.
        // KeepAlive keeps the certificate reachable until the handle has been read and duplicated.
        SafeCertContextHandle safeCertContext = CertDuplicateCertificateContext2(certificate.Handle);
        // To prevent certificate from getting GCed
        GC.KeepAlive(certificate);
        return safeCertContext;
    }


    /// <summary>
    ///  retrieves provider handle for certificate
    /// </summary>
    private static bool GetPrivateKeyInfo(SafeCertContextHandle safeCertContext,
        ref CspParameters parameters)
    {
        // Figure out how big of a buffer we'll need.
        SafeLocalAllocHandle nativeData = SafeLocalAllocHandle.InvalidHandle;

        // The first call passes an invalid, zero buffer with size 0, so it only reports the size
        // needed in cbData.
        uint cbData = 0;

        if (!CertGetCertificateContextProperty(
            safeCertContext, CryptoAPI.CERT_KEY_PROV_INFO_PROP_ID,
            nativeData, ref cbData))
        {
            // CRYPT_E_NOT_FOUND means the certificate has no key provider info. It is reported as
            // false, and every other failure throws.
            if (Marshal.GetLastWin32Error() == -2146885628) //CRYPT_E_NOT_FOUND
            {
                return false;
            }

            throw new CryptographicException(Marshal.GetLastWin32Error());
        }

        // LocalAlloc2 throws OutOfMemoryException rather than returning an invalid handle, so the
        // second call always gets a real buffer.
        nativeData = LocalAlloc2(0, new IntPtr(cbData));

        // The second call fills the buffer and may update cbData to the actual size used.
        if (!CertGetCertificateContextProperty(
         safeCertContext, CryptoAPI.CERT_KEY_PROV_INFO_PROP_ID,
         nativeData, ref cbData))
        {
            if (Marshal.GetLastWin32Error() == -2146885628) //CRYPT_E_NOT_FOUND
            {
                return false;
            }

            throw new CryptographicException(Marshal.GetLastWin32Error());
        }

        // Marshal the managed object from the native data.
        CRYPT_KEY_PROV_INFO info = (CRYPT_KEY_PROV_INFO)
            Marshal.PtrToStructure(nativeData.DangerousGetHandle(), typeof(CRYPT_KEY_PROV_INFO));

        // Assign the buffer context.
        parameters.ProviderName = info.pwszProvName;
        parameters.KeyContainerName = info.pwszContainerName;
        parameters.ProviderType = (int)info.dwProvType;
        parameters.KeyNumber = (int)info.dwKeySpec;
        // Flag value 32 is the only flag carried over; every other dwFlags bit is dropped.
        parameters.Flags = (info.dwFlags & 32) == 32 ? //CRYPT_MACHINE_KEYSET
            CspProviderFlags.UseMachineKeyStore : 0;

        nativeData.Dispose();

        return true;
    }

    private static SafeLocalAllocHandle LocalAlloc2(uint uFlags, IntPtr sizetdwBytes)
    {
        SafeLocalAllocHandle allocHandle = LocalAlloc(uFlags, sizetdwBytes);

        if (allocHandle == null || allocHandle.IsInvalid)
        {
            throw new OutOfMemoryException();
        }

        return allocHandle;
    }

     /// <summary>
     /// Field order and Unicode marshalling must match the native struct exactly, because
     /// PtrToStructure reads it straight out of the buffer.
     /// </summary>
     [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    private struct CRYPT_KEY_PROV_INFO
    {
        internal string pwszContainerName;
        internal string pwszProvName;
        internal uint dwProvType;
        internal uint dwFlags;
        internal uint cProvParam;
        internal IntPtr rgProvParam;
        internal uint dwKeySpec;
    }
}

/// <summary>
/// SafeHandleZeroOrMinusOneIsInvalid is a replacement for the SafeHandle class found
/// in Microsoft .NET 2.0 Whidbey
///
/// This class implements a CriticalFinalizerObject which provides a guarantee that
/// its ReleaseHandle method will be called. Concrete implementations must implement
/// ReleaseHandle and should put the code that does resource cleanup in it.
/// </summary>
[SecurityPermission(SecurityAction.LinkDemand, UnmanagedCode = true),
SecurityPermission(SecurityAction.InheritanceDemand, UnmanagedCode = true)]
public abstract class SafeHandleZeroOrMinusOneIsInvalid : SafeHandle
{
    /// <summary>
    /// Initializes a new instance of the SafeHandleZeroOrMinusOneIsInvalid class.
    /// Called by the implicit default constructor, or from a constructor
    /// of a subclass.
    /// </summary>
    /// <param name="ownsHandle">specifies whether or not the handle is owned by the
    /// safe handle</param>
    [ReliabilityContract(Consistency.WillNotCorruptState, Cer.MayFail)]
    protected SafeHandleZeroOrMinusOneIsInvalid(bool ownsHandle) :
        base(IntPtr.Zero, ownsHandle)
    {
    }

    /// <summary>
    /// Gets a value indicating whether the handle is valid
    /// </summary>
    public override bool IsInvalid
    {
        get
        {
            // Both zero and -1 count as invalid, since native APIs return either one to signal
            // failure.
            return handle == IntPtr.Zero || handle == new IntPtr(-1);
        }
    }
}


internal sealed class SafeLocalAllocHandle : SafeHandleZeroOrMinusOneIsInvalid
{
    [DllImport("kernel32.dll", SetLastError = true),
    ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success),
    SuppressUnmanagedCodeSecurity]
    private static extern IntPtr LocalFree(IntPtr handle);

    private SafeLocalAllocHandle() :
        base(true)
    {
    }

    internal SafeLocalAllocHandle(IntPtr handle)
        : base(true)
    {
        SetHandle(handle);
    }

    protected override bool ReleaseHandle()
    {
        // LocalFree returns zero on success, so a non-zero result reports that the release failed.
        return (LocalFree(handle) == IntPtr.Zero);
    }

    internal static SafeLocalAllocHandle InvalidHandle
    {
        // A zero handle is already invalid, so disposing it never calls LocalFree.
        get { return new SafeLocalAllocHandle(IntPtr.Zero); }
    }
}


internal sealed class SafeCertContextHandle : SafeHandleZeroOrMinusOneIsInvalid
{
    [DllImport("crypt32.dll", SetLastError = true),
     ReliabilityContract(Consistency.WillNotCorruptState, Cer.Success),
     SuppressUnmanagedCodeSecurity]
    private static extern bool CertFreeCertificateContext(IntPtr pCertContext);

    #region Constructors

    private SafeCertContextHandle() :
        base(true)
    {
    }


    internal SafeCertContextHandle(IntPtr handle) : base(true)
    {
        SetHandle(handle);
    }

    #endregion


    protected override bool ReleaseHandle()
    {
        return CertFreeCertificateContext(handle);
    }


    internal static SafeCertContextHandle InvalidHandle
    {
        get { return new SafeCertContextHandle(IntPtr.Zero); }
    }
}
