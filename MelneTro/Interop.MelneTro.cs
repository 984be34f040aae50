/*
 * Declares managed COM interop types for an ActiveX control whose dispatch members pick a
 * certificate, sign XML strings and expose results as string properties. Managed calls go through
 * the _DAlreLorXSignAX dispatch interface, which AlreLorXSignAXClass implements; the CoClass
 * attribute lets callers write new AlreLorXSignAX() to create that class. On the event side, the
 * empty source interface is paired with an event provider. The provider finds the control's
 * connection point, and on Dispose or Finalize it unadvises each stored sink helper's cookie
 * before releasing the connection point.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Security;
using System.Collections;

namespace MelneTro
{
    /// <summary>
    /// Sink object for the event source interface. That interface declares no members, so the class
    /// carries only the cookie that identifies its subscription.
    /// </summary>
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    [ClassInterface(ClassInterfaceType.None)]
    public sealed class _DAlreLorXSignAXEvents_SinkHelper : _DAlreLorXSignAXEvents
    {
        /// <summary>
        /// Cookie that Finalize passes to IConnectionPoint.Unadvise; it stays zero until something
        /// sets it.
        /// </summary>
        public int m_dwCookie;
        
        internal _DAlreLorXSignAXEvents_SinkHelper()
        {
            this.m_dwCookie = 0;
        }
    }
    
    
    internal sealed partial class _DAlreLorXSignAXEvents_EventProvider : _DAlreLorXSignAXEvents_Event, System.IDisposable
    {
        /// <summary>
        /// Container cast from the object given to the constructor; Init queries it for the
        /// connection point.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPointContainer m_ConnectionPointContainer;
        /// <summary>
        /// Sink helpers whose cookies Finalize unadvises. Init creates the list and sets the
        /// connection point in the same call, so Finalize reaches the list only once both exist.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        /// <summary>
        /// Connection point for the event interface. It is null before Init and after Finalize has
        /// released it.
        /// </summary>
        private System.Runtime.InteropServices.ComTypes.IConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// Looks up the connection point for the event interface's IID and starts an empty sink
        /// list. It must run before any sink is recorded or released.
        /// </summary>
        private void Init()
        {
            System.Runtime.InteropServices.ComTypes.IConnectionPoint tempConnectionPoint = null;
            // IID of the event source interface as raw bytes, passed by ref because
            // FindConnectionPoint takes it that way.
            System.Guid tempGuid = new Guid(new byte[] { 137, 73, 138, 236, 124, 26, 102, 75, 158, 147, 168, 89, 200, 123, 129, 99 });
            // If the container has no such connection point, the COM failure surfaces as an
            // exception, which leaves both fields unset.
            this.m_ConnectionPointContainer.FindConnectionPoint(ref tempGuid, out tempConnectionPoint);
            this.m_ConnectionPoint = tempConnectionPoint;
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Takes the COM object that raises events; looking up the connection point is left to
        /// Init.
        /// </summary>
        public
        _DAlreLorXSignAXEvents_EventProvider(object container)
        {
            // The explicit cast throws InvalidCastException if the object does not implement
            // IConnectionPointContainer.
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.ComTypes.IConnectionPointContainer)(container));
        }
        
        /// <summary>
        /// A second call returns early inside Finalize, because the first call nulls the connection
        /// point.
        /// </summary>
        public void Dispose()
        {
            this.Finalize();
            System.GC.SuppressFinalize(this);
        }
    }
    
    
    internal sealed partial class _DAlreLorXSignAXEvents_EventProvider
    {
        /// <summary>
        /// Unadvises every sink helper's cookie and releases the connection point. Before Init has
        /// run the connection point is null and there is nothing to undo.
        /// </summary>
        public void Finalize()
        {
            if (this.m_ConnectionPoint == null)
            {
                return;
            }
            // Every cookie is unadvised before the connection point is released, since Unadvise
            // needs the connection point still alive.
            foreach (_DAlreLorXSignAXEvents_SinkHelper sinkHelper in this.m_aEventSinkHelpers)
            {
                this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
            }
            // Drops the wrapper's reference to the connection point. Nulling the field afterwards
            // makes any later call stop at the null check.
            Marshal.ReleaseComObject(this.m_ConnectionPoint);
            this.m_ConnectionPoint = null;
        }
    }
    
    
    /// <summary>
    /// The control's event source interface. Its IID is the one whose bytes
    /// _DAlreLorXSignAXEvents_EventProvider.Init holds. It declares no handlers.
    /// </summary>
    [ComImport()]
    [Guid("EC8A4989-1A7C-4B66-9E93-A859C87B8163")]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FHidden | TypeLibTypeFlags.FDispatchable)]
    public interface _DAlreLorXSignAXEvents
    {
    }
    
    
    /// <summary>
    /// Managed-side event interface, hidden from COM. The attribute pairs the source interface with
    /// the provider type that performs event hookup for it. It declares no events.
    /// </summary>
    [ComVisible(false)]
    [ComEventInterface(typeof(_DAlreLorXSignAXEvents), typeof(_DAlreLorXSignAXEvents_EventProvider))]
    [TypeLibType(TypeLibTypeFlags.FHidden)]
    public interface _DAlreLorXSignAXEvents_Event
    {
    }
    
    
    /// <summary>
    /// The coclass interface of AlreLorXSignAXClass.
    /// </summary>
    [ComImport()]
    [Guid("E46CB22D-ED3E-4C1F-97DA-9314A6339CEF")]
    [CoClass(typeof(AlreLorXSignAXClass))]
    public interface AlreLorXSignAX : _DAlreLorXSignAX, _DAlreLorXSignAXEvents_Event
    {
    }
    
    
    /// <summary>
    /// Creatable, licensed control class that redeclares the dispatch members with the same DispIds
    /// as _DAlreLorXSignAX, so the two must be edited together. ComSourceInterfaces names the event
    /// interface in its null-separated, double-null-terminated list form.
    /// </summary>
    [ComImport()]
    [Guid("D39FCCD2-5187-4272-BC9C-3ABDF0D4660F")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComSourceInterfaces("MelneTro._DAlreLorXSignAXEvents\0\0")]
    [TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FLicensed | TypeLibTypeFlags.FControl)]
    public class AlreLorXSignAXClass : _DAlreLorXSignAX, AlreLorXSignAX, _DAlreLorXSignAXEvents_Event
    {
        /// <summary>
        /// -552 is the standard OLE dispatch id for showing a control's about box.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-552)]
        [PreserveSig()]
        public virtual extern void AboutBox();
        /// <summary>
        /// String parameters here cross as BSTRs: the marshaler allocates a COM string for each
        /// call and frees it once the call returns.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        [PreserveSig()]
        public virtual extern bool Test([MarshalAs(UnmanagedType.BStr)] string TestPrm);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        [PreserveSig()]
        public virtual extern bool SelectCertificate();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [PreserveSig()]
        public virtual extern bool SelectCertificateByThumbprint([MarshalAs(UnmanagedType.BStr)] string Thumbprint);
        /// <summary>
        /// Takes the XML as one BSTR and returns only a bool, so any signed text must be read back
        /// through the properties below.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        [PreserveSig()]
        public virtual extern bool Sign([MarshalAs(UnmanagedType.BStr)] string XmlString);
        /// <summary>
        /// DispId 9 follows 4 because ids 5 through 8 belong to properties. Dispatch calls match
        /// members by id, not by declaration order.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        [PreserveSig()]
        public virtual extern bool SignURI([MarshalAs(UnmanagedType.BStr)] string XmlString, [MarshalAs(UnmanagedType.BStr)] string URI);
        /// <summary>
        /// The returned BSTR is converted into a managed string, and the native copy is freed by
        /// the marshaler.
        /// </summary>
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        [PreserveSig()]
        [return: MarshalAs(UnmanagedType.BStr)]
        public virtual extern string GetCertificatesList();
        /// <summary>
        /// Getter and setter share DispId 5. A read and a write are told apart by the invoke kind
        /// (property get or put), not by the id.
        /// </summary>
        [DispId(5)]
        public virtual extern string SignedXml
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [DispId(6)]
        public virtual extern string Signature
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [DispId(7)]
        public virtual extern string SignatureWithoutKeyInfo
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        /// <summary>
        /// The only bool property; unlike the string properties, it carries no BStr conversion on
        /// either accessor.
        /// </summary>
        [DispId(8)]
        public virtual extern bool IsCertificateSelected
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
        /// <summary>
        /// Ids jump from 10 to 12; no declared member uses 11.
        /// </summary>
        [DispId(12)]
        public virtual extern string SigningAlgorithm
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [DispId(13)]
        public virtual extern string PreferredCSPName
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        /// <summary>
        /// A short maps to a 16-bit COM integer, so values outside -32768 to 32767 cannot be
        /// stored.
        /// </summary>
        [DispId(14)]
        public virtual extern short PreferredCSPType
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
    }
    
    
    /// <summary>
    /// IDispatch-only interface implemented by the coclass. Every call is late-bound through Invoke
    /// using the DispIds below, so changing an id breaks the call even if the name stays the same.
    /// It shares its GUID with AlreLorXSignAX.
    /// </summary>
    [ComImport()]
    [InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    [TypeLibType(TypeLibTypeFlags.FDispatchable)]
    [Guid("E46CB22D-ED3E-4C1F-97DA-9314A6339CEF")]
    public interface _DAlreLorXSignAX
    {
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(-552)]
        [PreserveSig()]
        void AboutBox();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(1)]
        [PreserveSig()]
        bool Test([MarshalAs(UnmanagedType.BStr)] string TestPrm);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(2)]
        [PreserveSig()]
        bool SelectCertificate();
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(3)]
        [PreserveSig()]
        bool SelectCertificateByThumbprint([MarshalAs(UnmanagedType.BStr)] string Thumbprint);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(4)]
        [PreserveSig()]
        bool Sign([MarshalAs(UnmanagedType.BStr)] string XmlString);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(9)]
        [PreserveSig()]
        bool SignURI([MarshalAs(UnmanagedType.BStr)] string XmlString, [MarshalAs(UnmanagedType.BStr)] string URI);
        [MethodImpl(MethodImplOptions.InternalCall)]
        [DispId(10)]
        [PreserveSig()]
        [return: MarshalAs(UnmanagedType.BStr)]
        string GetCertificatesList();
        [DispId(5)]
        string SignedXml
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [DispId(6)]
        string Signature
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [DispId(7)]
        string SignatureWithoutKeyInfo
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [DispId(8)]
        bool IsCertificateSelected
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
        [DispId(12)]
        string SigningAlgorithm
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [DispId(13)]
        string PreferredCSPName
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            [param: MarshalAs(UnmanagedType.BStr)]
            set;
        }
        [DispId(14)]
        short PreferredCSPType
        {
            [MethodImpl(MethodImplOptions.InternalCall)]
            get;
            [MethodImpl(MethodImplOptions.InternalCall)]
            set;
        }
    }
}
