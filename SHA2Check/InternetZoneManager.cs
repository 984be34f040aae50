using System;
using System.Runtime.InteropServices;
using System.Text;

/// <summary>
/// Layout and the fixed string lengths (260, 200, 260 characters) must match the native zone
/// attributes struct. Size should be set to the marshalled size before calling GetZoneAttributes.
/// </summary>
[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
public struct ZoneAttributes
{
    // Fields
    public uint Size;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string DisplayName;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 200)]
    public string Description;
    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
    public string IconPath;
    public uint TemplateMinLevel;
    public uint TemplateRecommended;
    public uint TemplateCurrentLevel;
    public uint Flags;
}

/// <summary>
/// IZoneManager predefined_urltemplate flags
/// </summary>
public enum URLTEMPLATE : int
{
    /// <summary>High security</summary>
    URLTEMPLATE_HIGH = 0x00012000,
    /// <summary>Medium security</summary>
    URLTEMPLATE_MEDIUM = 0x00011000,
    /// <summary>Medium-Low security</summary>
    URLTEMPLATE_MEDLOW = 0x00010500,
    /// <summary>Medium-High security</summary>
    URLTEMPLATE_MEDHIGH = 0x00011500,
    /// <summary>Low security</summary>
    URLTEMPLATE_LOW = 0x00010000,
    /// <summary>Custom security</summary>
    URLTEMPLATE_CUSTOM = 0,
    /// <summary>
    /// These mark the bounds of the predefined template range; the named levels above fall inside
    /// it.
    /// </summary>
    URLTEMPLATE_PREDEFINED_MIN = 0x00010000,
    URLTEMPLATE_PREDEFINED_MAX = 0x00020000
};

/// <summary>
/// Defines if URLAction is supported on IZoneManager
/// </summary>
public enum UrlAction : int
{
    ActiveScripting = 0x1400,
    ActiveScriptingMarkedSafe = 0x1405,
    ActiveXScriptletRun = 0x1209,
    DownloadSignedActiveX = 0x1001,
    DownloadUnsignedActiveX = 0x1004,
    FileDownload = 0x1803,
    ProtectedMode = 0x2500,
    RunActiveXControlsAndPlugins = 0x1200,
    AllowActiveXFiltering = 0x2702
}

/// <summary>
/// Defines predefined URLACTION policies of zone
/// </summary>
public enum UrlActionValue
{
    /// <summary>
    /// Unknown is not a native policy value; it marks that no value was read.
    /// </summary>
    Unknown = -1,
    Permitted = 0x00000000,
    Prompt = 0x00000001,
    ApprovedByAdmin = 0x00010000,
    Disabled = 0x00000003
}

/// <summary>
/// Predefined security zones
/// </summary>
public enum UrlZone : int
{
    LocalMachine = 0,
    Intranet = 1,
    Trusted = 2,
    Internet = 3,
    Untrusted = 4,
}

/// <summary>
/// Defines the registry lookup value for GetZoneCustomPolicy
/// </summary>
public enum UrlZoneReg : int
{
    Default = 0,
    LocalMachineKey = 1,
    CurrentUserKey = 2
}

/// <summary>
/// COM Interface for Internet zone settings
/// Based on C definition found at http://msdn.microsoft.com/en-us/library/ms537169(v=vs.85).aspx
/// WARNING: This interface gives many possibility to set every zones to your own misusage.
/// </summary>
[ComImportAttribute()]
[GuidAttribute("79eac9ef-baf9-11ce-8c82-00aa004ba90b")]
[InterfaceTypeAttribute(ComInterfaceType.InterfaceIsIUnknown)]
public interface IInternetZoneManager
{
    #region Zone management
    /// <summary>
    /// With PreserveSig each method returns its HRESULT instead of throwing, so callers must check
    /// it themselves.
    /// </summary>
    [PreserveSig]
    int GetZoneAttributes(uint dwZone, ref ZoneAttributes pZoneAttributes);

    [PreserveSig]
    int SetZoneAttributes(uint dwZone, ref ZoneAttributes pZoneAttributes);

    #endregion

    #region Custom Policies

    /// <summary>
    /// ppPolicy receives memory allocated by the callee and pcbPolicy its size; the caller has to
    /// free it.
    /// </summary>
    [PreserveSig]
    int GetZoneCustomPolicy(uint dwZone, ref Guid guidKey, out IntPtr ppPolicy, ref uint pcbPolicy, uint urlZoneReg);

    [PreserveSig]
    int SetZoneCustomPolicy(uint dwZone, ref Guid guidKey, IntPtr pPolicy, uint cbPolicy, uint urlZoneReg);

    [PreserveSig]
    int GetZoneActionPolicy(uint dwZone, uint dwAction, IntPtr pPolicy, uint cbPolicy, uint urlZoneReg);

    [PreserveSig]
    int SetZoneActionPolicy(uint dwZone, uint dwAction, IntPtr pPolicy, uint cbPolicy, uint urlZoneReg);

    #endregion
    [PreserveSig]
    int PromptAction(uint dwAction, HandleRef hwndParent, StringBuilder pwszUrl, StringBuilder pwszText, uint dwPromptFlags);
    [PreserveSig]
    int LogAction(uint dwAction, StringBuilder pwszUrl, StringBuilder pwszText, uint dwLogFlags);
    [PreserveSig]
    int CreateZoneEnumerator(ref uint pdwEnum, ref uint pdwCount, uint dwFlags);
    [PreserveSig]
    int GetZoneAt(uint dwEnum, uint dwIndex, ref uint pdwZone);
    [PreserveSig]
    int DestroyZoneEnumerator(uint dwEnum);
    [PreserveSig]
    int CopyTemplatePoliciesToZone(uint dwTemplate, uint dwZone, uint dwReserved);

}
