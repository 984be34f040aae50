/*
 * Lists the current user's personal certificates that have a private key, are within their
 * validity period and allow digital signature or non-repudiation. Each one is coloured by whether
 * its key provider suits SHA-2 signing, and the selected one's key container details are shown in
 * a grid. GetBrushForCurrentCertificate is the single classifier: its brush colours the list row,
 * sets the status text and enables the repair button. Repair re-binds the key to the provider
 * named by RSAHelper.GetEnhancedCSPName() and writes the certificate back to the store, then
 * reloads the list. Other buttons run an ActiveX signing test that zips a log and signed XML
 * beside the executable, run a raw CryptoAPI acquire-and-hash trial, or open the PFX repair and
 * browser settings dialogs. Load checks the OS version and then fills the list, and the shared
 * DataTable dt backs the grid.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Data;
using System.IO;
using System.Xml;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Diagnostics;
using System.Globalization;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;

using Selvadex.EAI.Common;
using Ionic.Zip;

namespace SHA2Check
{
	/// <summary>
	/// Main window. The list holds CertificateToList wrappers, and every handler reads the
	/// certificate back through the item at SelectedIndex, so handlers that do this need a selected
	/// row.
	/// </summary>
	public class Form1 : System.Windows.Forms.Form
	{
        /// <summary>
        /// Provider name searched for as UTF-16LE text inside the signing component's file in
        /// testButton_Click; its length sets both the match length and the end of the search
        /// window.
        /// </summary>
        const string MS_STRONG_CSP = "Microsoft Strong Cryptographic Provider";
        /// <summary>
        /// Address used only to create a web request whose Proxy is asked which route it would
        /// take. The request is never executed, so nothing is sent to it.
        /// </summary>
        const string EMCS_URI = "http://app.celnisprava.cz/emcs/klient/app.html";

        /// <summary>
        /// Two-column name/value table, created once in the constructor. It is cleared and refilled
        /// on each selection and shown through a DataView in dataGridView1.
        /// </summary>
        DataTable dt;
        private System.Windows.Forms.ListBox certificateList;
        private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Button button1;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label statusTxt;
		private System.Windows.Forms.Button failReasonBtn;
		private System.Windows.Forms.Button repairBtn;
		private System.Windows.Forms.Button repairPFXBtn;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private System.Windows.Forms.SaveFileDialog saveFileDialog1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
        private Label label4;
        private DataGridView dataGridView1;
        private Label label5;
        private Button testButton;
        private Button cryptoAPIBtn;
        private Button kontrolaIEbtn;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;



        /// <summary>
        /// Designer layout is built first; the caption and the detail table are then set up before
        /// Load runs.
        /// </summary>
        public Form1()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            // Replaces the designer's fixed caption with one that carries the assembly's product
            // version.
            this.Text = string.Format("Diagnostika certifikátů pro použití s SHA-2 (verze {0})", Application.ProductVersion);
            // Columns are added in this order because the selection handler fills rows by
            // position, with row[0] as the name and row[1] as the value.
            dt = new DataTable("MemoryTable");
            dt.Columns.Add("Název", typeof(string));
            dt.Columns.Add("Hodnota", typeof(string));
        }

        /// <summary>
        /// Each call opens debug.txt beside the executable, appends one CRLF-terminated line and
        /// closes the file, creating it if missing. Lines written before a later failure therefore
        /// stay on disk.
        /// </summary>
        void LogFile(string message)
        {
            System.IO.File.AppendAllText(Path.GetDirectoryName(Application.ExecutablePath)+@"\debug.txt", message + "\r\n");
        }


        /// <summary>
        /// The "Konec" button; closing the main form ends the application.
        /// </summary>
        private void button1_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// Shared by the row colouring, the detail grid, the test log and GetSupportedAlgorithms.
        /// The first three treat a null result as "could not be determined".
        /// </summary>
        private CspKeyContainerInfo GetCSPInfo(X509Certificate2 cert)
        {
            try
            {
                // Only keys that expose CspKeyContainerInfo through ICspAsymmetricAlgorithm yield
                // information; any other key, or any exception while reading it, gives null.
                if (cert.HasPrivateKey && cert.PrivateKey != null && typeof(ICspAsymmetricAlgorithm).IsAssignableFrom(cert.PrivateKey.GetType()))
                {
                    return ((ICspAsymmetricAlgorithm)cert.PrivateKey).CspKeyContainerInfo;
                }

                return null;
            }
            catch { return null; }

        }

        /// <summary>
        /// Called from Load and again after a repair. Rebuilding from the store is what refreshes
        /// the list after a key provider change.
        /// </summary>
        private void ReadCertificatesToList()
        {
            this.certificateList.Items.Clear();
            // A certificate is listed if its key-usage extension has either digital signature or
            // non-repudiation set; one bit is enough.
            X509KeyUsageFlags usage = X509KeyUsageFlags.DigitalSignature | X509KeyUsageFlags.NonRepudiation;

            // Current user's personal store, the same store repairBtn_Click opens for writing.
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            // OpenExistingOnly makes Open throw when the store is absent. This call sits before
            // the try, so such an exception leaves the method.
            store.Open(OpenFlags.OpenExistingOnly);
            try
            {

                // The inner catch is per certificate, so a certificate whose properties cannot be
                // read is skipped and the rest are still listed.
                foreach (X509Certificate2 cert in store.Certificates)
                {
                    try
                    {
                        if (cert.HasPrivateKey)
                        {
                            // NotBefore is exclusive and NotAfter inclusive here, so a certificate
                            // is not listed at the exact moment it becomes valid.
                            if (DateTime.Now > cert.NotBefore && DateTime.Now <= cert.NotAfter)
                            {
                                foreach (X509Extension ext in cert.Extensions)
                                {
                                    if (ext is X509KeyUsageExtension)
                                    {
                                        X509KeyUsageExtension keyUsage = (X509KeyUsageExtension)ext;
                                        
                                        if ((keyUsage.KeyUsages & usage) != 0)
                                        {
                                            
                                            // Adds one entry per key-usage extension that matches,
                                            // so a certificate with more than one such extension
                                            // is listed more than once.
                                            certificateList.Items.Add(new CertificateToList(cert));
                                        }
                                    }
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
            catch { }
            // Placed after the outer catch, so it is reached whether or not enumeration threw.
            store.Close();

            // Selecting the first item raises SelectedIndexChanged, which fills the detail grid;
            // with no certificates the form closes instead.
            if (this.certificateList.Items.Count>0)
                this.certificateList.SelectedIndex = 0;
            else
            {
                // Closing here, when called from Load, shuts the form before it is shown. After a
                // repair it ends the application if no certificate remains.
                MessageBox.Show("V úložišti certifikátů nebyl nalezen žádný platný kvalifikovaný certifikát s privátním klíčem!\r\nAplikace bude ukončena.", "Informace", MessageBoxButtons.OK, MessageBoxIcon.Information);
                this.Close();
            }
        }

        

        /// <summary>
        /// Runs before the form is first shown. Both OS checks only call Close, which does not end
        /// this method.
        /// </summary>
        private void Form1_Load(object sender, System.EventArgs e)
        {
            // The crypt32.dll product version is parsed with Version, which throws if the string
            // is not in dotted numeric form, and that exception leaves Load.
            Version version = new Version(FileVersionInfo.GetVersionInfo(Path.Combine(Environment.SystemDirectory, "crypt32.dll")).ProductVersion);
            // Rejects non-NT platforms and Windows 2000 (version 5.0); Windows XP (5.1) continues
            // only when its service pack string ends in "3".
            if (Environment.OSVersion.Platform != PlatformID.Win32NT || Environment.OSVersion.Version.Major < 5 || (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor == 0))
            {
                MessageBox.Show("Používáte nepodporovaný operační systém pro SHA-2!\r\nPodporované systémy jsou uvedeny v dokumentaci na webu Celní Správy.\r\nAplikace bude ukončena.", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                this.Close();
            }
            else if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == 5)
            {
                // pokud neodpovidaji OS a aktualizace, tak koncim aplikaci
                if (Environment.OSVersion.Version.Minor == 1 && !Environment.OSVersion.ServicePack.EndsWith("3"))
                {
                    MessageBox.Show(string.Format("Používáte operační systém Windows XP, ale vypadá to, že nemáte instalován Service Pack 3.\r\nAktuální verze OS je: {0}\r\nPřesvědčte se, že je nainstalován Service Pack 3.\r\nAplikace bude ukončena.", Environment.OSVersion.VersionString), "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    this.Close();
                }
            }
            // The list is read even after Close() was called for an unsupported system, so the
            // certificate check and its message box can still run before the form shuts.
            this.ReadCertificatesToList();
        }

        /// <summary>
        /// Classifies a certificate into one of four brushes: Green (right provider and type), Red
        /// (another Microsoft provider), Gray (non-Microsoft or smart-card provider) or DarkGray
        /// (no container info). Callers compare the result against the static Brushes instances, so
        /// any new colour must also be handled in the selection handler.
        /// </summary>
        private Brush GetBrushForCurrentCertificate(X509Certificate2 cert)
        {

            // zjistit kvality certifikatu
            int keySize = cert.PublicKey.Key.KeySize;
            string algo = cert.SignatureAlgorithm.FriendlyName.ToLower();
            CspKeyContainerInfo info = this.GetCSPInfo(cert);
            // cspName stays null and cspType 0 when no container info was read; both are used only
            // inside the info != null branch.
            string cspName = info != null ? info.ProviderName : null;
            int cspType = info != null ? info.ProviderType : 0;

            // DarkGray means no CSP container information could be read, for example a key that is
            // not ICspAsymmetricAlgorithm or one whose read threw inside GetCSPInfo.
            if (info != null)
            {
                // Substring tests with case ignored. The smart-card provider's name also contains
                // "Microsoft", so the second flag is needed to send it to gray rather than red.
                bool isMicrosoft = cspName.IndexOf("Microsoft", StringComparison.OrdinalIgnoreCase) >= 0;
                bool isSmartcard = cspName.IndexOf("Microsoft Base Smart Card Crypto Provider", StringComparison.OrdinalIgnoreCase) >= 0;

                // A provider whose name lacks "Microsoft", or the Microsoft smart-card provider,
                // is shown gray, and the status text reports such certificates as not repairable
                // here.
                if (!isMicrosoft || isSmartcard)
                    // CSP neni spravny
                    return Brushes.Gray;
                else
                {
                    // Green needs both the provider name and provider type 24 to match; a provider
                    // with the right name but another type still falls through to red.
                    if (cspName.Equals(RSAHelper.GetEnhancedCSPName(), StringComparison.OrdinalIgnoreCase) && cspType == CryptoAPI.PROV_RSA_AES)
                        return Brushes.Green;
                    else
                    {
                        return Brushes.Red;
                    }
                }
            }
            else
                return Brushes.DarkGray;
        }


		/// <summary>
		/// The designer sets DrawMode to OwnerDrawFixed, so this paints every row. The brush is
		/// recomputed on each paint, which reads the private key through GetCSPInfo every time.
		/// </summary>
		private void certificateList_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
            // Owner drawing can be asked for an empty list; without this check Items[e.Index]
            // would fail.
            if (((ListBox)sender).Items.Count == 0)
                return;
            // The row's certificate comes from the same CertificateToList item whose ToString()
            // supplies the drawn text below.
            X509Certificate2 cert = ((CertificateToList)((ListBox)sender).Items[e.Index]).Certificate;
            Brush certBrush = GetBrushForCurrentCertificate(cert);

			// The default background is drawn first, then overwritten by the filled rectangle, so
			// the row colour always comes from the brush logic.
			e.DrawBackground();
            // A selected row is filled with the status color and its text drawn in white; an
            // unselected row is drawn the other way round.
            e.Graphics.FillRectangle((e.State & DrawItemState.Selected) == DrawItemState.Selected ? certBrush : Brushes.White, e.Bounds);
            e.Graphics.DrawString(((ListBox)sender).Items[e.Index].ToString(), e.Font,
                (e.State & DrawItemState.Selected) == DrawItemState.Selected ? Brushes.White : certBrush, e.Bounds, StringFormat.GenericDefault);
            // Drawn last so the focus outline stays visible over the filled row.
            e.DrawFocusRectangle();
		}

		/// <summary>
		/// Fired when ReadCertificatesToList sets index 0 and on each user selection. It updates
		/// the status bar, the repair button and the detail grid from one classification.
		/// </summary>
		private void certificateList_SelectedIndexChanged(object sender, System.EventArgs e)
		{
            if (((ListBox)sender).Items.Count == 0)
                return;
            DataRow row;
            // SelectedIndex is used directly. The early return above covers only an empty list.
            X509Certificate2 selectedCert = ((CertificateToList)((ListBox)sender).Items[((ListBox)sender).SelectedIndex]).Certificate;
            Brush certBrush = this.GetBrushForCurrentCertificate(selectedCert);

            // The brush chosen by GetBrushForCurrentCertificate drives both the status text and
            // the repair button: only red certificates can be repaired.
            if (certBrush.Equals(Brushes.Red))
                this.statusTxt.Text = "Tento certifikát lze opravit stisknutím tlačítka \"Opravit vybraný certifikát\".";
            else if (certBrush.Equals(Brushes.Green))
                this.statusTxt.Text = "Tento certifikát je v pořádku a lze ho použít pro SHA-2 podpis.";
            else
                this.statusTxt.Text = "Tento certifikát nelze tímto nástrojem opravit.";

            // Every Brushes member is a SolidBrush, so the cast holds and the status text takes
            // the same colour as the row.
            this.statusTxt.ForeColor = ((SolidBrush)certBrush).Color;
            // This mirrors the red test above, so the repair button stays enabled only for
            // certificates whose provider is Microsoft but not the one returned by
            // RSAHelper.GetEnhancedCSPName() with type 24.
            this.repairBtn.Enabled = certBrush.Equals(Brushes.Red);

            // Clear drops the rows but keeps both columns. If the try below exits early, the grid
            // is left without rows.
            this.dt.Clear();
            try
            {

                // If the private key is null, GetType() throws and the catch below leaves the grid
                // empty.
                if (typeof(ICspAsymmetricAlgorithm).IsAssignableFrom(selectedCert.PrivateKey.GetType()))
                {
                    var info = this.GetCSPInfo(selectedCert);

                    // Every row follows the same pattern. A failing property read puts "<chyba>"
                    // into the value cell and the row is still added, so one unreadable field does
                    // not lose the others.
                    row = dt.NewRow();
                    row[0] = "Vydavatel certifikátu";
                    try { row[1] = (selectedCert.Issuer); } catch { row[1] = "<chyba>"; } dt.Rows.Add(row); 

                    row = dt.NewRow();
                    row[0] = "Sériové číslo";
                    // SerialNumber is already a hex string, and a string ignores format
                    // specifiers, so the cell shows that string with a 0x prefix.
                    try { row[1] = string.Format("0x{0:XX}", selectedCert.SerialNumber); } catch { row[1] = "<chyba>"; } dt.Rows.Add(row);

                    row = dt.NewRow();
                    row[0] = "Název CSP";
                    // Provider name and type come from the container info, the same values that
                    // GetBrushForCurrentCertificate used to pick the row colour.
                    try { row[1] = (info == null ? "nebylo možno zjistit" : info.ProviderName); } catch { row[1] = "<chyba>"; } dt.Rows.Add(row);

                    row = dt.NewRow();
                    row[0] = "Typ CSP";
                    try { row[1] = (info == null ? "nebylo možno zjistit" : info.ProviderType.ToString()); } catch { row[1] = "<chyba>"; } dt.Rows.Add(row);

                    row = dt.NewRow();
                    row[0] = "Kontejner";
                    try { row[1] = (info == null ? "nebylo možno zjistit" : (info.KeyContainerName == null ? "<null>" : info.KeyContainerName)); } catch { row[1] = "<chyba>"; } dt.Rows.Add(row);

                    // The unique container name row is added only when it differs from the plain
                    // container name, to avoid a duplicate row.
                    if (info.KeyContainerName != null && info.UniqueKeyContainerName != null && !info.KeyContainerName.Equals(info.UniqueKeyContainerName))
                    {
                        row = dt.NewRow();
                        row[0] = "Unikátní jméno";
                        try { row[1] = (info == null ? "nebylo možno zjistit" : (info.UniqueKeyContainerName == null ? "<null>" : info.UniqueKeyContainerName)); } catch { row[1] = "<chyba>"; } dt.Rows.Add(row);
                    }

                    row = dt.NewRow();
                    row[0] = "HW zařízení";
                    try { row[1] = (info == null ? "nebylo možno zjistit" : (info.HardwareDevice ? "Ano" : "Ne")); } catch { row[1] = "<chyba>"; } dt.Rows.Add(row);

                    row = dt.NewRow();
                    row[0] = "Lze odebrat";
                    try { row[1] = (info == null ? "nebylo možno zjistit" : (info.Removable ? "Ano" : "Ne")); } catch { row[1] = "<chyba>"; } dt.Rows.Add(row);

                    row = dt.NewRow();
                    row[0] = "Exportovatelný";
                    // Exportable and Protected catch only CryptographicException and show "could
                    // not be determined". Any other exception reaches the outer catch and stops
                    // the remaining rows.
                    try { row[1] = (info == null ? "nebylo možno zjistit" : (info.Exportable ? "Ano" : "Ne")); } catch (CryptographicException) { row[1] = "nebylo možno zjistit"; } dt.Rows.Add(row);

                    row = dt.NewRow();
                    row[0] = "Silná ochrana klíče";
                    try { row[1] = (info == null ? "nebylo možno zjistit" : (info.Protected ? "Ano" : "Ne")); } catch (CryptographicException) { row[1] = "nebylo možno zjistit"; } dt.Rows.Add(row);

                    row = dt.NewRow();
                    row[0] = "Podporované algoritmy";
                    // GetSupportedAlgorithms returns a string in every case, including error text,
                    // so this catch only covers a throw before that method's own try.
                    try { row[1] = GetSupportedAlgorithms(selectedCert); } catch { row[1] = "<chyba>"; } dt.Rows.Add(row);

                    // A new view is created on each selection. Binding regenerates the grid
                    // columns, so the widths must be set after DataSource is assigned.
                    DataView view = new DataView(dt);
                    dataGridView1.DataSource = view;
                    dataGridView1.Columns[0].Width = 120;
                    // The value column takes the remaining width, 5 pixels less than the grid
                    // minus the 120-pixel name column; the Resize handler keeps this in step.
                    dataGridView1.Columns[1].Width = dataGridView1.Width - 125;
                }
            }
            catch
            {
                return;
            }

		}

		private void failReasonBtn_Click(object sender, System.EventArgs e)
		{

		}

		/// <summary>
		/// Asks for confirmation first; answering No leaves the certificate and store untouched.
		/// </summary>
		private void repairBtn_Click(object sender, System.EventArgs e)
		{
			if (MessageBox.Show("Opravdu chcete opravit tento certifikát?", "Potvrzení opravy certifikátu", MessageBoxButtons.YesNo) == DialogResult.No)
				return;
			// The helper is used only to build a key object bound to the target provider for the
			// selected certificate.
			RSAHelper x = new RSAHelper();
            X509Store store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            // ReadWrite is required because store.Add below writes into this store.
            store.Open(OpenFlags.ReadWrite);
            // The certificate is found again by thumbprint in a store opened for writing, because
            // the repair assigns a new private key and writes the certificate back to this store.
            // Like the list, the search does not check the chain (the false argument).
            X509Certificate2 selectedCert = store.Certificates.Find(X509FindType.FindByThumbprint, ((CertificateToList)this.certificateList.Items[certificateList.SelectedIndex]).Certificate.Thumbprint, false)[0];
            // The key provider is replaced and the certificate written back only when the name or
            // type differs from the target provider with type 24.
            if (!((RSACryptoServiceProvider)selectedCert.PrivateKey).CspKeyContainerInfo.ProviderName.Equals(RSAHelper.GetEnhancedCSPName(), StringComparison.OrdinalIgnoreCase) ||
                ((RSACryptoServiceProvider)selectedCert.PrivateKey).CspKeyContainerInfo.ProviderType != CryptoAPI.PROV_RSA_AES)
            {
                // The new key object replaces the certificate's private key association. store.Add
                // then writes the certificate, with that association, into the store opened above.
                selectedCert.PrivateKey = x.GetRSACryptoServiceProviderWithContext(selectedCert, RSAHelper.GetEnhancedCSPName());
                store.Add(selectedCert);
            }
            // The store is closed whether or not a change was made.
            store.Close();

            // Reloading the list repaints each row with its new brush after the provider change.
            this.ReadCertificatesToList();
		}

		/// <summary>
		/// Modal dialog owned by this form; the main window waits until it closes.
		/// </summary>
		private void repairPFXBtn_Click(object sender, System.EventArgs e)
		{
            RepairPFX rp = new RepairPFX();
            rp.ShowDialog(this);
		}

        /// <summary>
        /// Opens the system certificate viewer for the selected row, parented to this window's
        /// handle.
        /// </summary>
        private void certificateList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // Double-clicking outside the selected row's rectangle, such as in empty list space,
            // does not open the certificate dialog.
            if (certificateList.SelectedIndex >= 0 && certificateList.GetItemRectangle(certificateList.SelectedIndex).Contains(e.Location))
            {
                X509Certificate2UI.DisplayCertificate(((CertificateToList)certificateList.Items[certificateList.SelectedIndex]).Certificate, Handle);
            }
            return;
        }

        /// <summary>
        /// Single clicks need no handling, since selection alone drives the detail grid.
        /// </summary>
        private void certificateList_MouseClick(object sender, MouseEventArgs e)
        {
            return;
        }

        /// <summary>
        /// Creates the signing ActiveX control at run time and writes a diagnostic log of the
        /// certificate, provider, OS, proxy and component. It then signs an embedded sample
        /// message, wraps the signed result in an envelope and packs everything into a time-stamped
        /// zip beside the executable.
        /// </summary>
        private void testButton_Click(object sender, EventArgs e)
        {
            // Needs a selected row; the certificate is taken before the control is created.
            X509Certificate2 certificate = ((CertificateToList)this.certificateList.Items[certificateList.SelectedIndex]).Certificate;

            AxMelneTro.AxAlreLorXSignAX ax = null;
            try
            {
                // The resource manager supplies the control's saved ocxState blob from this form's
                // resources.
                System.ComponentModel.ComponentResourceManager resources = new ComponentResourceManager(typeof(Form1));
                ax = new AxMelneTro.AxAlreLorXSignAX();
                ((System.ComponentModel.ISupportInitialize)(ax)).BeginInit();
                ax.Enabled = true;
                ax.Location = new System.Drawing.Point(44, 77);
                ax.Name = "axAlreLorXSignAX";
                ax.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("ocxState")));
                ax.Size = new System.Drawing.Size(100, 50);
                ax.TabIndex = 100;
                // The control is added to the form between BeginInit and EndInit so that it is
                // sited and created. Any failure here shows the error and ends the test before
                // debug.txt is touched.
                this.Controls.Add(ax);
                ((System.ComponentModel.ISupportInitialize)(ax)).EndInit();
            }
            catch (System.Exception errAXcreate)
            {
                MessageBox.Show("Chyba\r\n\r\n" + errAXcreate.Message + "\r\n\r\npři inicializaci ActiveX komponenty.\r\nPřesvědčte se, že je komponenta pro podpis XML správně nainstalována!", "Chyba při inicializaci ActiveX komponenty", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }


            // The log is appended, so any old debug.txt is removed first so the zip holds only
            // this run.
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\debug.txt"))
                File.Delete(Path.GetDirectoryName(Application.ExecutablePath) + @"\debug.txt");

            // From here on each step appends to debug.txt, which starts empty after the delete
            // above.
            LogFile("Application version: " + Application.ProductVersion);

            LogFile("Certificate subject: " + certificate.Subject);
            LogFile("Certificate issuer: " + certificate.Issuer);
            // As in the grid, the serial number string is logged unchanged after the 0x prefix.
            LogFile("Serial number: " + string.Format("0x{0:X}", certificate.SerialNumber));
            try
            {
                // A null private key makes GetType() throw, and the catch below logs the message
                // once instead of the key details.
                if (typeof(ICspAsymmetricAlgorithm).IsAssignableFrom(certificate.PrivateKey.GetType()))
                {

                    var info = this.GetCSPInfo(certificate);
                    LogFile("CSPName: " + (info == null ? "unknown" : info.ProviderName));
                    LogFile("CSPType: " + (info == null ? "unknown" : info.ProviderType.ToString()));
                    try { LogFile("Container name: " + (info == null ? "unknown" : (info.KeyContainerName == null ? "<null>" : info.KeyContainerName))); }
                    catch (Exception ex) { LogFile("Container name: error " + ex.Message); }
                    try { LogFile("Unique container name: " + (info == null ? "unknown" : (info.UniqueKeyContainerName == null ? "<null>" : info.UniqueKeyContainerName))); }
                    catch (Exception ex) { LogFile("Unique container name: error " + ex.Message); }
                    if (info != null)
                    {
                        // The provider's DLL path is read from its registry entry under
                        // Defaults\Provider, keyed by provider name; the third argument is
                        // returned when the value is absent.
                        string library = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography\Defaults\Provider\" + info.ProviderName, "Image Path", "");
                        if (library != "")
                        {
                            LogFile("CSP file name read: " + library);
                            // A value containing a backslash may hold variables such as
                            // %SystemRoot% and is expanded. A bare name such as x.dll is joined to
                            // the system folder, giving System32\x.dll.
                            if (library.IndexOf('\\') >= 0)
                                library = Environment.ExpandEnvironmentVariables(library);
                            else
                                library = Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\" + library;
                            LogFile("CSP file name expanded: " + library);
                            // Reads the version resource of the resolved provider DLL; a missing
                            // file throws into the outer catch.
                            FileVersionInfo ver = FileVersionInfo.GetVersionInfo(library);
                            LogFile("CSP product version: " + ver.ProductVersion);
                            LogFile("CSP file version " + ver.FileVersion);
                        }
                    }
                    LogFile("HW device: " + (info == null ? "unknown" : (info.HardwareDevice ? "Yes" : "No")));
                    LogFile("Removable: " + (info == null ? "unknown" : (info.Removable ? "Yes" : "No")));
                    try { LogFile("Exportable: " + (info == null ? "unknown" : (info.Exportable ? "Yes" : "No"))); }
                    catch (CryptographicException) { LogFile("Exportable: permission denied"); }
                    try { LogFile("Protected: " + (info == null ? "unknown" : (info.Protected ? "Yes" : "No"))); }
                    catch (CryptographicException) { LogFile("Protected: permission denied"); }
                }

            }
            catch (Exception err)
            {
                this.LogFile("Error reading certificate info: " + err.Message.TrimEnd('\r', '\n'));
            }

            // Called outside the try above, because GetSupportedAlgorithms reports its own errors
            // as its return value.
            LogFile("Supported algorithms (by CSP): " + GetSupportedAlgorithms(certificate));

            LogFile("OS version: " + Environment.OSVersion.VersionString);

            LogFile("OS system language: " + CultureInfo.CurrentCulture.DisplayName);
            LogFile("OS user language: " + CultureInfo.CurrentUICulture.DisplayName);
            // Logs the registry Version value, or "unknown" when that value is absent.
            LogFile("IE version: " + ((string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer", "Version", "unknown")));

            try
            {
                // Create only builds the request. Its Proxy comes from the system proxy settings
                // and is queried without sending anything.
                HttpWebRequest testRequest = (HttpWebRequest)System.Net.HttpWebRequest.Create(EMCS_URI);
                System.Net.IWebProxy p = testRequest.Proxy;
                // The proxy is logged only when GetProxy returns an address other than the target
                // itself; an equal address means the request would go direct.
                if (p != null && !p.GetProxy(testRequest.RequestUri).AbsoluteUri.Equals(EMCS_URI))
                {
                    LogFile("IE proxy: " + p.GetProxy(testRequest.RequestUri).AbsoluteUri);
                }
                else
                {
                    LogFile("IE proxy: not found");
                }
            }
            catch {
                LogFile("IE proxy: error");
            }

            // The component path is read from the registration of its type library for win32; an
            // empty path fails File.Exists and is logged as missing.
            string filePathRAW = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_CLASSES_ROOT\TypeLib\{7B7CC7CF-E14C-4E84-9481-547A33B48DF2}\1.0\0\win32", "", "");
            // Reads the default (empty-named) value of the win32 key under the component's
            // type-library registration, which holds the component file path.
            LogFile("Path to AX component: " + filePathRAW);
            
            // Every read inside this branch shares one outer catch, so a failure stops the later
            // probes, including the hash.
            if (File.Exists(filePathRAW))
            {
                try
                {
                    // File and product versions are read from the component's version resource.
                    FileVersionInfo ver = FileVersionInfo.GetVersionInfo(filePathRAW);
                    LogFile("Version of component (file): " + ver.FileVersion);
                    LogFile("Version of component (product): " + ver.ProductVersion);
                    FileInfo fi = new FileInfo(filePathRAW);
                    LogFile("Size of file: " + fi.Length);
                    try{
                        
                      // Reading PreferredCSPName only probes whether this component build exposes
                      // the property; any exception means it does not.
                      var param = ax.PreferredCSPName;
                      LogFile("PreferredCSPName compatible: Yes");
                    }
                    catch {
                      LogFile("PreferredCSPName compatible: No");
                    }

                    try
                    {
                        using (FileStream fs = new FileStream(filePathRAW, FileMode.Open, FileAccess.Read))
                        {
                            // The whole component file is read into memory in one array sized from
                            // FileInfo.Length, so the search runs over a single buffer.
                            byte[] bFile = new byte[fi.Length];
                            // A single Read call fills the buffer sized from the file length taken
                            // above.
                            fs.Read(bFile, 0, bFile.Length);

                            bool found = false;
                            // The last start index is bFile.Length - 2*MS_STRONG_CSP.Length - 1,
                            // so the comparison at i + j*2 never reads past the end of the file
                            // buffer; a match ending exactly at the final byte is not tested.
                            for(int i = 0; i < bFile.Length - MS_STRONG_CSP.Length*2; ++i)
                            {
                                int j;
                                for(j = 0; j < MS_STRONG_CSP.Length; ++j)
                                {
                                    // Matches the provider name stored as UTF-16LE: each character
                                    // is compared against every second byte, so the high byte of
                                    // each code unit is skipped and only names in the single-byte
                                    // range can match. For example, the name's 38 characters span
                                    // 76 bytes in the file.
                                    if (bFile[i + j*2] != MS_STRONG_CSP[j])
                                        break;
                                }
                                // j reaches the full name length only when the inner loop ran
                                // without breaking, which means every character matched at offset
                                // i.
                                found = j >= MS_STRONG_CSP.Length;
                                if (found)
                                    break;
                            }

                            LogFile("Read CSP from certificate compatible: " + (found ? "Yes" : "No"));

                            fs.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogFile("Failed to find 'Microsoft Strong Cryptographic Provider': " + ex.Message);
                    }

                    // BitConverter gives pairs such as "AB-CD-..." and Replace removes the dashes,
                    // so the log holds 40 hex digits for the 20-byte SHA-1.
                    using (SHA1Managed sha1 = new SHA1Managed())
                    {
                        // The file is opened again, separately from the search above, and hashed
                        // from the stream start.
                        using (FileStream fs = new FileStream(filePathRAW, FileMode.Open, FileAccess.Read))
                        {
                            LogFile("AX Component file SHA1 hash: " +  BitConverter.ToString(sha1.ComputeHash(fs)).Replace("-", ""));
                            fs.Close();
                        }
                    }
                }
                catch(Exception err)
                {
                    LogFile("Failed to read AX version: " + err.Message);
                }
            }
            else
            {
                LogFile(filePathRAW + " does not exist!");
            }

            try
            {
                // The system crypt32.dll versions are logged; a failure records only a fixed line.
                FileVersionInfo ver = FileVersionInfo.GetVersionInfo(Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\crypt32.dll");
                LogFile("Version of crypt32.dll (file): " + ver.FileVersion);
                LogFile("Version of crypt32.dll (product): " + ver.ProductVersion);
            }
            catch
            {
                LogFile("Failed to read crypt32 version!");
            }

            // The properties are set without a try, so an exception here or in Sign leaves the
            // handler and no zip is created.
            LogFile("Setting ActiveX properties");
            // The signing algorithm and certificate are set on the component before Sign is
            // called.
            ax.SigningAlgorithm = "sha512";
            LogFile("Setting ActiveX certificate");
            // Only the thumbprint is passed; the component looks up the certificate itself.
            ax.SelectCertificateByThumbprint(certificate.Thumbprint);

            LogFile("Executing sign");

            string xml;
            // The sample message is an embedded resource. A wrong resource name gives a null
            // stream, which StreamReader rejects.
            using (var testReader = new StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("SHA2Check.xml.zprava.xml")))
            {
                xml = testReader.ReadToEnd();
            }

            // The envelope is built only after a successful signature, so message_signed.xml and
            // envelope_signed.xml may be absent; the zip step checks for each file.
            if (ax.Sign(xml))
            {
                // WriteAllText overwrites any file left from an earlier run.
                string filePath = Path.GetDirectoryName(Application.ExecutablePath) + @"\message_signed.xml";
                LogFile("Saving signed XML to " + filePath);
                File.WriteAllText(filePath, ax.SignedXml);


                // vytvoreni a ulozeni ECR
                filePath = Path.GetDirectoryName(Application.ExecutablePath) + @"\envelope_signed.xml";
                LogFile("Saving ECR envelope to " + filePath);

                XmlDocument srcDoc = new XmlDocument();
                // With no resolver, loading the signed XML and the envelope template does not
                // fetch external resources.
                srcDoc.XmlResolver = null;
                // Whitespace is kept so the signed content is carried into the envelope unchanged.
                srcDoc.PreserveWhitespace = true;
                // The component's signed output string is parsed as the source document for the
                // import.
                srcDoc.LoadXml(ax.SignedXml);

                XmlDocument doc = new XmlDocument();
                doc.XmlResolver = null;
                doc.PreserveWhitespace = true;

                // The "ecr" prefix is bound for the XPath below; without it the unprefixed path
                // would not match the envelope's namespaced elements.
                XmlNamespaceManager manager = new XmlNamespaceManager(doc.NameTable);
                manager.AddNamespace("ecr", "http://www.cs.mfcr.cz/schemas/EcrObalka/V_2.0");

                // The envelope template is also an embedded resource, loaded with the same
                // whitespace and resolver settings as the signed document.
                doc.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("SHA2Check.xml.ecrobalka.xml"));
                // SelectSingleNode returns null when the template lacks this path, and AppendChild
                // on null then throws.
                XmlNode node = doc.DocumentElement.SelectSingleNode("/ecr:EcrObalka/ecr:XmlZprava/ecr:Data", manager);
                // The signed document element is imported into the envelope document and appended
                // under ecr:Data.
                node.AppendChild(doc.ImportNode(srcDoc.DocumentElement, true)); 

                // Save overwrites any earlier envelope file.
                doc.Save(filePath);
            }
            LogFile("DONE!");

            // The zip is named from local time down to milliseconds, for example
            // 2024-01-31_14-05-09.123.zip, so repeated runs do not overwrite each other.
            string zipName = Path.GetDirectoryName(Application.ExecutablePath) + @"\" + string.Format("{0:yyyy-MM-dd_HH-mm-ss.fff}", DateTime.Now) + ".zip";

            // The empty second argument to AddFile puts each file at the archive root, with no
            // folder.
            using (var zip = new ZipFile())
            {
                // debug.txt is added without a check because LogFile("DONE!") has just written it.
                zip.AddFile(Path.GetDirectoryName(Application.ExecutablePath) + @"\debug.txt", "");
                if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\message_signed.xml"))
                    zip.AddFile(Path.GetDirectoryName(Application.ExecutablePath) + @"\message_signed.xml", "");
                if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\envelope_signed.xml"))
                    zip.AddFile(Path.GetDirectoryName(Application.ExecutablePath) + @"\envelope_signed.xml", "");
                // The archive is written before the deletes below, so the source files still exist
                // while it is saved.
                zip.Save(zipName);
                // Temporary files are removed after the zip is saved so only the archive stays
                // beside the executable.
                File.Delete(Path.GetDirectoryName(Application.ExecutablePath) + @"\debug.txt");
                File.Delete(Path.GetDirectoryName(Application.ExecutablePath) + @"\message_signed.xml");
                File.Delete(Path.GetDirectoryName(Application.ExecutablePath) + @"\envelope_signed.xml");

            }

            // Tells the user the path of the new zip, built above from the executable folder and
            // the current time.
            MessageBox.Show("Byl vytvořen soubor\r\n" + zipName + "\r\nTento soubor prosím odešlete pracovníkúm CS.", "Informace", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        /// <summary>
        /// Returns the provider's algorithm names joined by ", ", so "A, " then "B, " ends as "A,
        /// B". It returns "none" for an empty list, and a system or exception message on failure.
        /// </summary>
        private string GetSupportedAlgorithms(X509Certificate2 cert) 
        {
            // Stays zero unless CryptAcquireContext succeeds, which the finally block uses to
            // decide on release.
            IntPtr hProv = IntPtr.Zero;

            CryptoAPI.PROV_ENUMALGS algo = new CryptoAPI.PROV_ENUMALGS();
            // Marshal.SizeOf gives the unmanaged structure size. The buffer of that size is pinned
            // so CryptGetProvParam can write into it and PtrToStructure can read from its fixed
            // address.
            int size = Marshal.SizeOf(algo);
            byte[] buf = new byte[size];
            GCHandle gch = GCHandle.Alloc(buf, GCHandleType.Pinned);

            try
            {
                // Queries the certificate currently selected in the list, not the cert argument;
                // info being null throws and returns that exception's message.
                var info = this.GetCSPInfo(((CertificateToList)this.certificateList.Items[certificateList.SelectedIndex]).Certificate);
                // Flags 0 opens the existing named container. On failure, Win32Exception() takes
                // its message from the last Win32 error.
                if (!CryptoAPI.CryptAcquireContext(ref hProv, info.KeyContainerName, info.ProviderName, info.ProviderType, 0))
                {
                    return new System.ComponentModel.Win32Exception().Message;
                }

                // Each name is appended with a trailing ", " that is trimmed once at the end.
                string supportedAlgo = "";
                // prvni alg
                bool moreData = CryptoAPI.CryptGetProvParam(hProv, CryptoAPI.PP_ENUMALGS, buf, ref size, CryptoAPI.CRYPT_FIRST);
                // The first call uses CRYPT_FIRST and each later one CRYPT_NEXT; size is passed by
                // ref and may be updated by each call.
                while (moreData)
                {
                    // Copies the structure out of the pinned buffer after each successful call,
                    // before the next call overwrites it.
                    algo = (CryptoAPI.PROV_ENUMALGS)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(CryptoAPI.PROV_ENUMALGS));
                    supportedAlgo += algo.szName + ", ";
                    moreData = CryptoAPI.CryptGetProvParam(hProv, CryptoAPI.PP_ENUMALGS, buf, ref size, CryptoAPI.CRYPT_NEXT);
                }
                // The loop ends when the enumeration reports no more data; only an error other
                // than ERROR_NO_MORE_ITEMS is reported as a failure.
                int winError = Marshal.GetLastWin32Error();
                if (winError > 0 && winError != CryptoAPI.ERROR_NO_MORE_ITEMS)
                {
                    return new System.ComponentModel.Win32Exception().Message;
                }
                else
                    return supportedAlgo.Length > 0 ? supportedAlgo.Remove(supportedAlgo.Length - 2) : "none";
            }
            catch (Exception ex)
            {
                // Exceptions, including the one raised when no container info exists, become the
                // return value rather than being thrown.
                return ex.Message;
            }
            finally
            {
                // The buffer stays pinned for the whole enumeration because the structure is read
                // from its pinned address after each call.
                gch.Free();
                // The context is released only when acquisition set the handle.
                if (hProv != IntPtr.Zero)
                    CryptoAPI.CryptReleaseContext(hProv, 0);
            }
        }

        /// <summary>
        /// Keeps the value column filling the grid after a resize, using the same width rule as the
        /// selection handler.
        /// </summary>
        private void dataGridView1_Resize(object sender, EventArgs e)
        {
            // Columns exist only after the first binding, so this check skips resizes before any
            // certificate was shown.
            if (dataGridView1.Columns.Count > 1)
                dataGridView1.Columns[1].Width = dataGridView1.Width - 125;
        }

        /// <summary>
        /// Lets the user pick any certificate from the personal store through the native picker. It
        /// then tries to open its key container and create SHA-1 and SHA-2 hashes, and reports each
        /// step's outcome in one message box.
        /// </summary>
        private void cryptoAPIBtn_Click(object sender, EventArgs e)
        {
            // Reused for every step, so after the hash block it reflects only the last hash
            // attempt.
            bool result = false;

            // Opens the current user's "My" system store through CryptoAPI directly, the same
            // store that X509Store reads elsewhere in this form.
            IntPtr hCertStore = CryptoAPI.CertOpenStore(CryptoAPI.CERT_STORE_PROV_SYSTEM, 0, IntPtr.Zero, CryptoAPI.CERT_SYSTEM_STORE_CURRENT_USER, "My");
            if (hCertStore != IntPtr.Zero)
            {
                // A zero result means the picker was cancelled, and then only the store is closed.
                IntPtr cert = CryptoAPI.CryptUIDlgSelectCertificateFromStore(hCertStore, IntPtr.Zero, "Výběr certifikátu", "Vyberte certifikát, u kterého chcete provést simulaci", 0, 0, IntPtr.Zero);
                if (cert != IntPtr.Zero)
                {

                    uint pcbData = 0;
                    // The first call with a null buffer only asks for the property size in
                    // pcbData; the second fills a buffer of that size.
                    if (CryptoAPI.CertGetCertificateContextProperty(cert, CryptoAPI.CERT_KEY_PROV_INFO_PROP_ID, IntPtr.Zero, ref pcbData))
                    {
                        // The buffer is sized from the first call's pcbData and is freed in the
                        // finally below.
                        IntPtr bufferPointer = Marshal.AllocHGlobal(new IntPtr(pcbData));
                        if (CryptoAPI.CertGetCertificateContextProperty(cert, CryptoAPI.CERT_KEY_PROV_INFO_PROP_ID, bufferPointer, ref pcbData))
                        {
                            try
                            {
                                // The key provider info property is laid out as a
                                // CRYPT_KEY_PROV_INFO, giving the container name, provider name
                                // and provider type.
                                var info = (CryptoAPI.CRYPT_KEY_PROV_INFO)Marshal.PtrToStructure(bufferPointer, typeof(CryptoAPI.CRYPT_KEY_PROV_INFO));
                                // The message starts with the values recorded on the certificate;
                                // each later step appends its own result.
                                string message = string.Format("Údaje z certifikátu: \n\nKontejner: {0}\nCSP: {1} - typ {2}\n\n", info.pwszContainerName, info.pwszProvName, info.dwProvType);

                                IntPtr provider = IntPtr.Zero;
                                // Acquiring is tried three ways: with the provider recorded on the
                                // certificate, then with the default provider of type 24, then
                                // with the named AES provider of type 24, each step only if the
                                // one before failed.
                                result = CryptoAPI.CryptAcquireContext(ref provider, info.pwszContainerName, info.pwszProvName, (int)info.dwProvType, 0);
                                // The error is captured at once because later calls, including
                                // Win32Exception() inside the format, may change the last error.
                                int error = result ? 0 : Marshal.GetLastWin32Error();
                                message += string.Format("CryptAcquireContext s údaji z certifikátu\n\n{0}\n{1} - {2}\n\n-{3}úspěch {4}\n\n", info.pwszContainerName, info.pwszProvName, info.dwProvType, result ? "" : "ne", (error == 0 ? "" : string.Format("(0x{0:X} - {1})", error, new System.ComponentModel.Win32Exception().Message)));
                                if (!result)
                                {
                                    // A null provider name with type 24 asks for that type's
                                    // default provider.
                                    result = CryptoAPI.CryptAcquireContext(ref provider, info.pwszContainerName, null, CryptoAPI.PROV_RSA_AES, 0);
                                    error = result ? 0 : Marshal.GetLastWin32Error();
                                    message += string.Format("CryptAcquireContext s kontejnerem \n\n{0}\n\na defaultním CSP pro typ 24 - {1}úspěch {2}\n\n", info.pwszContainerName, result ? "" : "ne", (error == 0 ? "" : string.Format("(0x{0:X} - {1})", error, new System.ComponentModel.Win32Exception().Message)));
                                }

                                if (!result)
                                {
                                    // The last attempt names CryptoAPI.MS_ENH_RSA_AES_PROV
                                    // explicitly with type 24.
                                    result = CryptoAPI.CryptAcquireContext(ref provider, info.pwszContainerName, CryptoAPI.MS_ENH_RSA_AES_PROV, CryptoAPI.PROV_RSA_AES, 0);
                                    error = result ? 0 : Marshal.GetLastWin32Error();
                                    message += string.Format("CryptAcquireContext s kontejnerem\n\n{0}\n\na CSP\n\n{1} - 24\n\n- {2}úspěch {3}\n\n", info.pwszContainerName, CryptoAPI.MS_ENH_RSA_AES_PROV, result ? "" : "ne", (error == 0 ? "" : string.Format("(0x{0:X} - {1})", error, new System.ComponentModel.Win32Exception().Message)));
                                }

                                // Hashes are tried only when one of the three acquisitions
                                // succeeded, all on the handle from the last successful acquire.
                                if (result)
                                {
                                    IntPtr hash = IntPtr.Zero;

                                    // Each hash is created on the same provider to show which SHA
                                    // variants the provider accepts; each result goes into the
                                    // message in turn.
                                    result = CryptoAPI.CryptCreateHash(provider, CryptoAPI.CALG_SHA1, IntPtr.Zero, 0, ref hash);
                                    error = result ? 0 : Marshal.GetLastWin32Error();
                                    message += string.Format("CryptCreateHash(SHA1)   {0}úspěch {1}\n", result ? "" : "ne", (error == 0 ? "" : string.Format("(0x{0:X} - {1})", error, new System.ComponentModel.Win32Exception().Message)));
                                    result = CryptoAPI.CryptCreateHash(provider, CryptoAPI.CALG_SHA_256, IntPtr.Zero, 0, ref hash);
                                    error = result ? 0 : Marshal.GetLastWin32Error();
                                    message += string.Format("CryptCreateHash(SHA256) {0}úspěch {1}\n", result ? "" : "ne", (error == 0 ? "" : string.Format("(0x{0:X} - {1})", error, new System.ComponentModel.Win32Exception().Message)));
                                    result = CryptoAPI.CryptCreateHash(provider, CryptoAPI.CALG_SHA_384, IntPtr.Zero, 0, ref hash);
                                    error = result ? 0 : Marshal.GetLastWin32Error();
                                    message += string.Format("CryptCreateHash(SHA384) {0}úspěch {1}\n", result ? "" : "ne", (error == 0 ? "" : string.Format("(0x{0:X} - {1})", error, new System.ComponentModel.Win32Exception().Message)));
                                    result = CryptoAPI.CryptCreateHash(provider, CryptoAPI.CALG_SHA_512, IntPtr.Zero, 0, ref hash);
                                    error = result ? 0 : Marshal.GetLastWin32Error();
                                    message += string.Format("CryptCreateHash(SHA512) {0}úspěch {1}\n", result ? "" : "ne", (error == 0 ? "" : string.Format("(0x{0:X} - {1})", error, new System.ComponentModel.Win32Exception().Message)));

                                }
                                // The message is shown once, with every step collected above,
                                // before the provider is released.
                                MessageBox.Show(message, "Výsledek", MessageBoxButtons.OK, MessageBoxIcon.Information);

                                // Release is attempted only when an acquire set the handle; a
                                // failed release throws.
                                if (provider != IntPtr.Zero)
                                {
                                    if (!CryptoAPI.CryptReleaseContext(provider, 0))
                                    {
                                        throw new Exception("CryptReleaseContext\n\n" + new System.ComponentModel.Win32Exception().Message);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception in this block, including a failed release, is
                                // rethrown with this label; the finally still frees the buffer.
                                throw new Exception("Marshal.PtrToStructure chyba\n\n" + ex.Message);
                            }
                            finally
                            {
                                // Frees the property buffer on every path through the try.
                                Marshal.FreeHGlobal(bufferPointer);
                            }
                        }
                        else
                        {
                            // Exceptions thrown here leave the click handler without freeing the
                            // certificate context or closing the store.
                            throw new Exception("CertGetCertificateContextProperty, 2. volání\n\n" + new System.ComponentModel.Win32Exception().Message);
                        }

                    }
                    else
                    {
                        throw new Exception("CertGetCertificateContextProperty, 1. volání\n\n" + new System.ComponentModel.Win32Exception().Message);
                    }

                    // The context returned by the picker is freed once the property has been
                    // handled.
                    if (!CryptoAPI.CertFreeCertificateContext(cert))
                    {
                        throw new Exception("CertFreeCertificateContext\n\n" + new System.ComponentModel.Win32Exception().Message);
                    }
                }

                // The store is closed only on this path, after a successful open.
                CryptoAPI.CertCloseStore(hCertStore, 0);
            }
            else
            {
                // Reports the open failure using the last Win32 error's message.
                throw new Exception("CertOpenStore \r\n" + new System.ComponentModel.Win32Exception().Message);
            }
        }

        /// <summary>
        /// Runs the browser settings check in a modal dialog once no iexplore process is running.
        /// </summary>
        private void kontrolaIEbtn_Click(object sender, EventArgs e)
        {
            // GetProcessesByName takes the process name without the .exe extension.
            System.Diagnostics.Process[] procs = System.Diagnostics.Process.GetProcessesByName("iexplore");
            // The IE check needs every Internet Explorer process closed first, so it stops when
            // any iexplore process is found.
            if (procs.Length > 0)
            {
                MessageBox.Show("Pro spuštění kontroly je nutné zavřít všechna okna Internet Exploreru!", "Detekován běžící Internet Explorer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Modal and owned by this form; the check runs entirely inside that dialog.
            KontrolaIE dialog = new KontrolaIE();
            dialog.ShowDialog(this);
        }
        #region Windows Form Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Designer components are released only on an explicit Dispose, not during
            // finalization.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            // The base class then releases the form's own window resources.
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.certificateList = new System.Windows.Forms.ListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.button1 = new System.Windows.Forms.Button();
            this.panel1 = new System.Windows.Forms.Panel();
            this.statusTxt = new System.Windows.Forms.Label();
            this.failReasonBtn = new System.Windows.Forms.Button();
            this.repairBtn = new System.Windows.Forms.Button();
            this.repairPFXBtn = new System.Windows.Forms.Button();
            this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
            this.saveFileDialog1 = new System.Windows.Forms.SaveFileDialog();
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.label4 = new System.Windows.Forms.Label();
            this.dataGridView1 = new System.Windows.Forms.DataGridView();
            this.label5 = new System.Windows.Forms.Label();
            this.testButton = new System.Windows.Forms.Button();
            this.cryptoAPIBtn = new System.Windows.Forms.Button();
            this.kontrolaIEbtn = new System.Windows.Forms.Button();
            this.panel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).BeginInit();
            this.SuspendLayout();
            // 
            // certificateList
            // 
            this.certificateList.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.certificateList.BackColor = System.Drawing.Color.White;
            this.certificateList.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
            this.certificateList.FormattingEnabled = true;
            this.certificateList.Location = new System.Drawing.Point(12, 25);
            this.certificateList.Name = "certificateList";
            this.certificateList.Size = new System.Drawing.Size(758, 173);
            this.certificateList.TabIndex = 0;
            this.certificateList.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.certificateList_MouseDoubleClick);
            this.certificateList.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.certificateList_DrawItem);
            this.certificateList.MouseClick += new System.Windows.Forms.MouseEventHandler(this.certificateList_MouseClick);
            this.certificateList.SelectedIndexChanged += new System.EventHandler(this.certificateList_SelectedIndexChanged);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 9);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(605, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "Seznam platných kvalifikovaných certifikátů v osobním úložišti, které mají privát"+
                "ní klíč (dvojklikem zobrazíte detaily certifikátu):";
            // 
            // button1
            // 
            this.button1.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.button1.Location = new System.Drawing.Point(695, 494);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 4;
            this.button1.Text = "Konec";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // panel1
            // 
            this.panel1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.panel1.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.panel1.Controls.Add(this.statusTxt);
            this.panel1.Location = new System.Drawing.Point(0, 523);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(782, 24);
            this.panel1.TabIndex = 5;
            // 
            // statusTxt
            // 
            this.statusTxt.AutoSize = true;
            this.statusTxt.Font = new System.Drawing.Font("Microsoft Sans Serif", 9F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.statusTxt.Location = new System.Drawing.Point(5, 2);
            this.statusTxt.Name = "statusTxt";
            this.statusTxt.Size = new System.Drawing.Size(0, 15);
            this.statusTxt.TabIndex = 0;
            // 
            // failReasonBtn
            // 
            this.failReasonBtn.Enabled = false;
            this.failReasonBtn.Location = new System.Drawing.Point(484, 41);
            this.failReasonBtn.Name = "failReasonBtn";
            this.failReasonBtn.Size = new System.Drawing.Size(187, 23);
            this.failReasonBtn.TabIndex = 6;
            this.failReasonBtn.Text = "Proč zvolený certifikát nelze použít?";
            this.failReasonBtn.UseVisualStyleBackColor = true;
            this.failReasonBtn.Visible = false;
            this.failReasonBtn.Click += new System.EventHandler(this.failReasonBtn_Click);
            // 
            // repairBtn
            // 
            this.repairBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.repairBtn.Enabled = false;
            this.repairBtn.Location = new System.Drawing.Point(15, 494);
            this.repairBtn.Name = "repairBtn";
            this.repairBtn.Size = new System.Drawing.Size(136, 23);
            this.repairBtn.TabIndex = 7;
            this.repairBtn.Text = "Opravit vybraný certifikát";
            this.repairBtn.UseVisualStyleBackColor = true;
            this.repairBtn.Click += new System.EventHandler(this.repairBtn_Click);
            // 
            // repairPFXBtn
            // 
            this.repairPFXBtn.Location = new System.Drawing.Point(519, 494);
            this.repairPFXBtn.Name = "repairPFXBtn";
            this.repairPFXBtn.Size = new System.Drawing.Size(169, 23);
            this.repairPFXBtn.TabIndex = 8;
            this.repairPFXBtn.Text = "Opravit certifikát v PFX souboru";
            this.repairPFXBtn.UseVisualStyleBackColor = true;
            this.repairPFXBtn.Click += new System.EventHandler(this.repairPFXBtn_Click);
            // 
            // openFileDialog1
            // 
            this.openFileDialog1.DefaultExt = "pfx";
            this.openFileDialog1.Filter = "Soubory certifikátů (*.pfx)|*.pfx|Všechny soubory (*.*)|*.*";
            this.openFileDialog1.Title = "Vyberte certifikát, který chcete opravit";
            // 
            // saveFileDialog1
            // 
            this.saveFileDialog1.DefaultExt = "pfx";
            this.saveFileDialog1.Filter = "Soubory certifikátů (*.pfx)|*.pfx|Všechny soubory (*.*)|*.*";
            this.saveFileDialog1.Title = "Zadejte jméno souboru pro uložení certifikátu";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label2.ForeColor = System.Drawing.Color.Red;
            this.label2.Location = new System.Drawing.Point(190, 46);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(141, 13);
            this.label2.TabIndex = 9;
            this.label2.Text = "Nelze použít pro SHA-2";
            this.label2.Visible = false;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label3.ForeColor = System.Drawing.Color.Orange;
            this.label3.Location = new System.Drawing.Point(335, 46);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(71, 13);
            this.label3.TabIndex = 10;
            this.label3.Text = "Opravitelný";
            this.label3.Visible = false;
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(238)));
            this.label4.ForeColor = System.Drawing.Color.Green;
            this.label4.Location = new System.Drawing.Point(412, 46);
            this.label4.Name = "label4";
            this.label4.Size = new System.Drawing.Size(66, 13);
            this.label4.TabIndex = 11;
            this.label4.Text = "V pořádku";
            this.label4.Visible = false;
            // 
            // dataGridView1
            // 
            this.dataGridView1.AllowUserToAddRows = false;
            this.dataGridView1.AllowUserToDeleteRows = false;
            this.dataGridView1.AllowUserToResizeRows = false;
            this.dataGridView1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.dataGridView1.AutoSizeRowsMode = System.Windows.Forms.DataGridViewAutoSizeRowsMode.AllCells;
            this.dataGridView1.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.dataGridView1.Location = new System.Drawing.Point(15, 217);
            this.dataGridView1.Name = "dataGridView1";
            this.dataGridView1.ReadOnly = true;
            this.dataGridView1.RowHeadersVisible = false;
            this.dataGridView1.SelectionMode = System.Windows.Forms.DataGridViewSelectionMode.CellSelect;
            this.dataGridView1.ShowEditingIcon = false;
            this.dataGridView1.Size = new System.Drawing.Size(755, 270);
            this.dataGridView1.TabIndex = 12;
            this.dataGridView1.Resize += new System.EventHandler(this.dataGridView1_Resize);
            // 
            // label5
            // 
            this.label5.AutoSize = true;
            this.label5.Location = new System.Drawing.Point(12, 201);
            this.label5.Name = "label5";
            this.label5.Size = new System.Drawing.Size(115, 13);
            this.label5.TabIndex = 13;
            this.label5.Text = "Informace o certifikátu:";
            // 
            // testButton
            // 
            this.testButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.testButton.Location = new System.Drawing.Point(158, 494);
            this.testButton.Name = "testButton";
            this.testButton.Size = new System.Drawing.Size(111, 23);
            this.testButton.TabIndex = 15;
            this.testButton.Text = "Test podpisu XML";
            this.testButton.UseVisualStyleBackColor = true;
            this.testButton.Click += new System.EventHandler(this.testButton_Click);
            // 
            // cryptoAPIBtn
            // 
            this.cryptoAPIBtn.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cryptoAPIBtn.Location = new System.Drawing.Point(276, 494);
            this.cryptoAPIBtn.Name = "cryptoAPIBtn";
            this.cryptoAPIBtn.Size = new System.Drawing.Size(108, 23);
            this.cryptoAPIBtn.TabIndex = 16;
            this.cryptoAPIBtn.Text = "Simulace XSign";
            this.cryptoAPIBtn.UseVisualStyleBackColor = true;
            this.cryptoAPIBtn.Click += new System.EventHandler(this.cryptoAPIBtn_Click);
            // 
            // kontrolaIEbtn
            // 
            this.kontrolaIEbtn.Location = new System.Drawing.Point(391, 494);
            this.kontrolaIEbtn.Name = "kontrolaIEbtn";
            this.kontrolaIEbtn.Size = new System.Drawing.Size(121, 23);
            this.kontrolaIEbtn.TabIndex = 17;
            this.kontrolaIEbtn.Text = "Kontrola nastavení IE";
            this.kontrolaIEbtn.UseVisualStyleBackColor = true;
            this.kontrolaIEbtn.Click += new System.EventHandler(this.kontrolaIEbtn_Click);
            // 
            // Form1
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(782, 547);
            this.Controls.Add(this.kontrolaIEbtn);
            this.Controls.Add(this.cryptoAPIBtn);
            this.Controls.Add(this.testButton);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.dataGridView1);
            this.Controls.Add(this.label4);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.repairPFXBtn);
            this.Controls.Add(this.repairBtn);
            this.Controls.Add(this.failReasonBtn);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.button1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.certificateList);
            this.Name = "Form1";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Diagnostika certifikátů pro použití s SHA-2";
            this.Load += new System.EventHandler(this.Form1_Load);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.dataGridView1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
    }
}
