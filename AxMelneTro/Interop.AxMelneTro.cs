/*
 * Hosts a COM ActiveX control, identified by its class ID, as a Windows Forms control and forwards
 * each wrapper property and method to the control's dispatch interface. AxHost drives the
 * lifecycle through the overrides at the end of the class: AttachInterfaces stores the control's
 * interface in ocx, CreateSink connects an event receiver to the control's event connection point,
 * and DetachSink disconnects it. Every public member checks ocx first and throws
 * InvalidActiveXStateException while it is null, so callers must wait until the control has been
 * created. The designer does not persist any of the property values, so they must be set from code
 * at run time.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace AxMelneTro {
    
    
    /// <summary>
    /// The class ID in this attribute and the string passed to the base constructor are the same
    /// value, and AxHost creates the underlying control from it, so the two must change together.
    /// </summary>
    [System.ComponentModel.DesignTimeVisible(true)]
    [AxHost.Clsid("{d39fccd2-5187-4272-bc9c-3abdf0d4660f}")]
    public class AxAlreLorXSignAX : AxHost {
        
        /// <summary>
        /// Typed dispatch interface of the created control; it is null until AttachInterfaces
        /// succeeds, which is why each member below tests it before calling through.
        /// </summary>
        private MelneTro._DAlreLorXSignAX ocx;
        
        /// <summary>
        /// Receiver object handed to the control's event connection point in CreateSink.
        /// </summary>
        private AxAlreLorXSignAXEventMulticaster eventMulticaster;
        
        /// <summary>
        /// Handle for the event connection made in CreateSink; DetachSink needs it to disconnect.
        /// </summary>
        private AxHost.ConnectionPointCookie cookie;
        
        public AxAlreLorXSignAX() : 
                base("d39fccd2-5187-4272-bc9c-3abdf0d4660f") {
            // Lets AxHost offer an About command that calls AboutBox below, which in turn throws
            // if ocx is not set yet.
            SetAboutBoxDelegate(new AboutBoxDelegate(this.AboutBox));
        }
        
        /// <summary>
        /// Hidden stops the designer from writing this value into generated form code, and DispId
        /// links the member to dispatch ID 5 on the control.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(5)]
        public virtual string SignedXml {
            get {
                // Neither accessor caches anything in the wrapper, so each read goes to the
                // control and reflects its current value.
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("SignedXml", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SignedXml;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("SignedXml", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.SignedXml = value;
            }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(6)]
        public virtual string Signature {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Signature", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.Signature;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("Signature", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.Signature = value;
            }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(7)]
        public virtual string SignatureWithoutKeyInfo {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("SignatureWithoutKeyInfo", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SignatureWithoutKeyInfo;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("SignatureWithoutKeyInfo", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.SignatureWithoutKeyInfo = value;
            }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(8)]
        public virtual bool IsCertificateSelected {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("IsCertificateSelected", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.IsCertificateSelected;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("IsCertificateSelected", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.IsCertificateSelected = value;
            }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(12)]
        public virtual string SigningAlgorithm {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("SigningAlgorithm", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.SigningAlgorithm;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("SigningAlgorithm", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.SigningAlgorithm = value;
            }
        }
        
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(13)]
        public virtual string PreferredCSPName {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("PreferredCSPName", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.PreferredCSPName;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("PreferredCSPName", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.PreferredCSPName = value;
            }
        }
        
        /// <summary>
        /// The value crosses to the control as a 16-bit short without conversion, so only values in
        /// the short range can be set or returned.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [DispId(14)]
        public virtual short PreferredCSPType {
            get {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("PreferredCSPType", AxHost.ActiveXInvokeKind.PropertyGet);
                }
                return this.ocx.PreferredCSPType;
            }
            set {
                if ((this.ocx == null)) {
                    throw new AxHost.InvalidActiveXStateException("PreferredCSPType", AxHost.ActiveXInvokeKind.PropertySet);
                }
                this.ocx.PreferredCSPType = value;
            }
        }
        
        public virtual void AboutBox() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("AboutBox", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            this.ocx.AboutBox();
        }
        
        /// <summary>
        /// Passes testPrm through unchanged and returns the control's bool result; the wrapper adds
        /// no checks, so null or empty strings reach the control as given.
        /// </summary>
        public virtual bool Test(string testPrm) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("Test", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool _retval = this.ocx.Test(testPrm);
            return _retval;
        }
        
        public virtual bool SelectCertificate() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SelectCertificate", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool _retval = this.ocx.SelectCertificate();
            return _retval;
        }
        
        /// <summary>
        /// The thumbprint string is forwarded as is, with no formatting or trimming done here.
        /// </summary>
        public virtual bool SelectCertificateByThumbprint(string thumbprint) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SelectCertificateByThumbprint", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool _retval = this.ocx.SelectCertificateByThumbprint(thumbprint);
            return _retval;
        }
        
        /// <summary>
        /// The wrapper returns whatever bool the control reports; any output it produces must be
        /// read afterwards from the control's properties.
        /// </summary>
        public virtual bool Sign(string xmlString) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("Sign", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool _retval = this.ocx.Sign(xmlString);
            return _retval;
        }
        
        /// <summary>
        /// Both arguments go to the control in this order, unchanged.
        /// </summary>
        public virtual bool SignURI(string xmlString, string uRI) {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("SignURI", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            bool _retval = this.ocx.SignURI(xmlString, uRI);
            return _retval;
        }
        
        /// <summary>
        /// Returns the control's string directly, without parsing it.
        /// </summary>
        public virtual string GetCertificatesList() {
            if ((this.ocx == null)) {
                throw new AxHost.InvalidActiveXStateException("GetCertificatesList", AxHost.ActiveXInvokeKind.MethodInvoke);
            }
            string _retval = this.ocx.GetCertificatesList();
            return _retval;
        }
        
        /// <summary>
        /// Relies on ocx from AttachInterfaces; if building the receiver or connecting fails, the
        /// exception is swallowed and cookie is not assigned, so the control keeps working but
        /// delivers no events.
        /// </summary>
        protected override void CreateSink() {
            // Create a new Sink to handle the events from the ActiveX control.
            try {
                this.eventMulticaster = new AxAlreLorXSignAXEventMulticaster(this);
                this.cookie = new AxHost.ConnectionPointCookie(this.ocx, this.eventMulticaster, typeof(MelneTro._DAlreLorXSignAXEvents));
            }
            catch (System.Exception ) {
            }
        }
        
        /// <summary>
        /// When CreateSink never assigned cookie, this call throws and the catch absorbs it, so
        /// teardown carries on.
        /// </summary>
        protected override void DetachSink() {
            // Disconnect the Sink.
            try {
                this.cookie.Disconnect();
            }
            catch (System.Exception ) {
            }
        }
        
        protected override void AttachInterfaces() {
            // Attach the interface.
            try {
                // The cast fails if the COM object does not implement the dispatch interface; the
                // catch then leaves ocx null, and every property and method throws
                // InvalidActiveXStateException.
                this.ocx = ((MelneTro._DAlreLorXSignAX)(this.GetOcx()));
            }
            catch (System.Exception ) {
            }
        }
    }
    
    /// <summary>
    /// Receives events from the control's _DAlreLorXSignAXEvents connection point. ClassInterface
    /// None keeps the runtime from exposing a generated class interface, so COM sees only the event
    /// interface it implements. The interface declares no handlers here, so nothing is raised on
    /// the host.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    public class AxAlreLorXSignAXEventMulticaster : MelneTro._DAlreLorXSignAXEvents {
        
        private AxAlreLorXSignAX parent;
        
        /// <summary>
        /// A new receiver is built on each CreateSink call and keeps a reference to the wrapper
        /// that owns the connection.
        /// </summary>
        public AxAlreLorXSignAXEventMulticaster(AxAlreLorXSignAX parent) {
            this.parent = parent;
        }
    }
}
