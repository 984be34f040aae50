/*
 * Checks whether the current user's signing certificates can make SHA-2 signatures through
 * CryptoAPI, and rebinds the keys of those that can be repaired. On load it checks the OS version
 * and fills an owner-drawn list with valid signing certificates that have a private key.
 * GetBrushForCurrentCertificate gives each one a colour. That colour drives the list drawing, the
 * status line, the repair button and the set of certificates repairBtn_Click rewrites. Selecting
 * an entry refills the shared table dt, which backs the name/value grid. Other handlers run a raw
 * CryptoAPI acquire-and-hash probe, an elevated IE settings check, and two XML signing tests.
 * These log environment details to debug.txt, sign an embedded message, wrap it in an envelope
 * template and zip the results beside the executable.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using Selvadex.CDS.Common;
using Selvadex.EAI.Common;
using Ionic.Zip;

namespace SHA2Check
{
    public partial class MainForm : Form
    {
        #region Constants

        /// <summary>
        /// Searched for as UTF-16 text inside the 2.0 component's binary, to report whether the
        /// component contains this provider name. The string has 39 characters, so a match spans 78
        /// bytes.
        /// </summary>
        private const string MS_STRONG_CSP = "Microsoft Strong Cryptographic Provider";
        /// <summary>
        /// Used only as the destination when asking the default web proxy which proxy it would
        /// choose; no request is sent to it.
        /// </summary>
        private const string EMCS_URI = @"http://app.celnisprava.cz/emcs/klient/app.html";

        #endregion

        #region externals

        /// <summary>
        /// Win32 SendMessage. MainForm_Load uses it once to send a message to the IE-check button's
        /// window.
        /// </summary>
        [DllImport("user32", CharSet = CharSet.Auto, SetLastError = true)]
        private static extern int SendMessage(IntPtr hWnd, uint Msg, int wParam, IntPtr lParam);

        #endregion

        #region Variables

        /// <summary>
        /// Backing table for the name/value grid. SelectedIndexChanged clears it and refills it for
        /// each newly selected certificate, and a fresh DataView over it is bound each time.
        /// </summary>
        private DataTable dt;
        /// <summary>
        /// Root folder that CheckPrivateKeyFile searches for a key file named after a container. It
        /// is set once in the constructor.
        /// </summary>
        private readonly string PrivateKeyDirectory;

        #endregion

        #region Constructors

        public MainForm()
        {
            InitializeComponent();
            // Replaces the designer's title with one that also shows the product version and the
            // runtime version.
            Text = $@"Diagnostika certifikátů pro použití s SHA-2 (verze {Application.ProductVersion}, .NET verze {Environment.Version})";

            // Two string columns: SelectedIndexChanged writes the property label into dr[0] and
            // its value into dr[1].
            dt = new DataTable("MemoryTable");
            dt.Columns.Add("Název", typeof(string));
            dt.Columns.Add("Hodnota", typeof(string));

            // On Windows XP (version 5.1) the profile uses the localized application data folder
            // name, elsewhere AppData\Roaming. Both paths end in Microsoft\Crypto\RSA, and
            // CheckPrivateKeyFile searches all of its subfolders.
            PrivateKeyDirectory = Path.Combine(OSHelper.UserProfileFolder, WindowsXP() ? @"Data aplikací\Microsoft\Crypto\RSA\" : @"AppData\Roaming\Microsoft\Crypto\RSA\");
        }

        #endregion

        #region Methods

        /// <summary>
        /// Appends one line ending in CRLF to debug.txt beside the executable, creating the file
        /// when it is missing. The envelope tests delete the file first, so each run writes a fresh
        /// log.
        /// </summary>
        private void LogFile(string message)
        {
            File.AppendAllText(Path.GetDirectoryName(Application.ExecutablePath) + @"\debug.txt", message + "\r\n");
        }

        private void button1_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Returns the CSP container info of the certificate's private key. It returns null when
        /// there is no key, when the key does not implement ICspAsymmetricAlgorithm, or when
        /// reading it throws. Callers show null as 'unknown', and GetBrushForCurrentCertificate
        /// turns it into DarkGray.
        /// </summary>
        private CspKeyContainerInfo GetCSPInfo(X509Certificate2 cert)
        {
            try
            {
                if ((cert.HasPrivateKey) && (cert.PrivateKey != null) && typeof(ICspAsymmetricAlgorithm).IsAssignableFrom(cert.PrivateKey.GetType()))
                {
                    return (cert.PrivateKey as ICspAsymmetricAlgorithm).CspKeyContainerInfo;
                }

                return null;
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// Rebuilds the list from the current user's personal store. A certificate is kept when it
        /// has a private key, the present time is after NotBefore and no later than NotAfter, and a
        /// key usage extension has the NonRepudiation or DigitalSignature bit. Entries are sorted
        /// by subject name and wrapped in CertificateToList, whose ToString supplies the text that
        /// DrawItem paints.
        /// </summary>
        private void ReadCertificatesToList()
        {
            certificateList.Items.Clear();

            var usageflags = X509KeyUsageFlags.NonRepudiation | X509KeyUsageFlags.DigitalSignature;
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            // OpenExistingOnly opens the store without creating it when it does not exist.
            store.Open(OpenFlags.OpenExistingOnly);

            var certs = new List<X509Certificate2>();

            try
            {
                foreach (var c in store.Certificates)
                {
                    // Each certificate has its own try, so a certificate whose properties throw is
                    // skipped and the rest of the scan goes on.
                    try
                    {
                        if (c.HasPrivateKey && DateTime.Now > c.NotBefore && DateTime.Now <= c.NotAfter)
                        {
                            foreach (X509Extension ext in c.Extensions)
                            {
                                // The usage bits are ANDed with both flags, so either bit is
                                // enough. For example, DigitalSignature alone passes, while
                                // KeyEncipherment alone does not.
                                if (ext is X509KeyUsageExtension && (((X509KeyUsageExtension)ext).KeyUsages & usageflags) != 0)
                                {
                                    certs.Add(c);
                                }
                            }
                        }
                    }
                    catch { }
                }
            }
            catch { }
            store.Close();

            certificateList.Items.AddRange(certs.OrderBy(x => x.SubjectName.Name).Select(x => new CertificateToList(x) as object).ToArray());

            // Setting the first index raises SelectedIndexChanged, which fills the status line,
            // the repair button state and the grid for that certificate.
            if (certificateList.Items.Count > 0)
            {
                certificateList.SelectedIndex = 0;
            }
            else
            {
                MessageBox.Show("V úložišti certifikátů nebyl nalezen žádný platný kvalifikovaný certifikát s privátním klíčem!", "Informace", MessageBoxButtons.OK, MessageBoxIcon.Information);
                // With nothing to act on, repair, the XML test menu button and the CryptoAPI
                // simulation are disabled.
                repairBtn.Enabled = false;
                testButton.Enabled = false;
                cryptoAPIBtn.Enabled = false;
            }
        }

        /// <summary>
        /// True only on the NT platform with version 5.1. Any other major or minor number returns
        /// false.
        /// </summary>
        private bool WindowsXP()
        {
            if (Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                if (Environment.OSVersion.Version.Major != 5 || Environment.OSVersion.Version.Minor != 1)
                    return false;

                return true;
            }


            return false;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            string[] args = Environment.GetCommandLineArgs();
            if (args.Length > 1)
            {
                // args[0] is the executable, so args[1] is the first real argument. It is compared
                // ordinally and case-sensitively with the text that kontrolaIEbtn_Click passes
                // when it restarts the program.
                if (args[1].Equals("/REPAIRINSTALL", StringComparison.Ordinal))
                {
                    // Posted to the form's message queue, so the IE check runs on the UI thread
                    // after the form has loaded when the elevated copy is restarted with
                    // /REPAIRINSTALL.
                    BeginInvoke(new Action(() => { kontrolaIEbtn_Click(this, e); }));
                }
            }

            var cspver = new Version(FileVersionInfo.GetVersionInfo(Path.Combine(Environment.SystemDirectory, "crypt32.dll")).ProductVersion);

            // Rejects non-NT platforms, major versions below 5, and version 5.0. For example, 5.0
            // is rejected, 5.1 goes on to the XP service pack check, 5.2 is accepted, and 6.x
            // skips both branches.
            if (Environment.OSVersion.Platform != PlatformID.Win32NT || Environment.OSVersion.Version.Major < 5 || (Environment.OSVersion.Version.Major == 5 && Environment.OSVersion.Version.Minor == 0))
            {
                MessageBox.Show("Používáte nepodporovaný operační systém pro SHA-2!\r\nPodporované systémy jsou uvedeny v dokumentaci na webu Celní Správy.\r\nAplikace bude ukončena.", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Close();
            }
            else if (Environment.OSVersion.Platform == PlatformID.Win32NT && Environment.OSVersion.Version.Major == 5)
            {
                switch (Environment.OSVersion.Version.Minor)
                {
                    case 1:  // Windows XP
                        {
                            // The service pack string must end in "3", as in "Service Pack 3". An
                            // empty string, meaning no service pack, fails the test.
                            if (!Environment.OSVersion.ServicePack.EndsWith("3"))
                            {
                                MessageBox.Show($"Používáte operační systém Windows XP, ale vypadá to, že nemáte instalován Service Pack 3.\r\nAktuální verze OS je: {Environment.OSVersion.VersionString}\r\nPřesvědčte se, že je nainstalován Service Pack 3.\r\nAplikace bude ukončena.", "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                Close();
                            }
                            break;
                        }

                    // Version 5.2 is accepted with no further checks.
                    case 2:  // Windows Server 2003, 2003 R2
                        {
                            break;
                        }
                }
            }

            // The certificate list is filled after the OS checks.
            ReadCertificatesToList();

            // Applied only when the process runs without elevation, the same case in which
            // kontrolaIEbtn_Click may restart the program elevated. The button is switched to
            // system style before the message is sent to its handle.
            if (!UacHelper.IsProcessElevated)
            {
                kontrolaIEbtn.FlatStyle = FlatStyle.System;
                SendMessage(kontrolaIEbtn.Handle, 0x160c, 0, (IntPtr)1);
            }
        }

        /// <summary>
        /// True when at least one file anywhere under PrivateKeyDirectory has the given unique
        /// container name. The name is passed as the search pattern, so the match is by file name
        /// only.
        /// </summary>
        private bool CheckPrivateKeyFile(string uniqueContainerName)
        {
            var filecount = Directory.GetFiles(PrivateKeyDirectory, uniqueContainerName, SearchOption.AllDirectories);
            return filecount.Length > 0;
        }

        /// <summary>
        /// Classifies a certificate by its key's provider, checking in this order. No CSP info
        /// gives DarkGray. A non-Microsoft provider, or the Microsoft Base Smart Card provider,
        /// gives Gray. A key file not found on disk gives DarkOrange. A provider other than the
        /// enhanced one, or a type other than PROV_RSA_AES, gives Red, meaning repairable. Anything
        /// else gives Green. Callers compare the result with Equals against these Brushes members
        /// and cast it to SolidBrush, so only these members should be returned.
        /// </summary>
        private Brush GetBrushForCurrentCertificate(X509Certificate2 cert)
        {
            var keylength = cert.PublicKey.Key.KeySize;
            var signalg = cert.SignatureAlgorithm.FriendlyName.ToLower();

            var info = GetCSPInfo(cert);
            var cspname = info != null ? info.ProviderName : null;
            var csptype = info != null ? info.ProviderType : 0;

            // Case-insensitive substring tests. For example, "Microsoft Enhanced RSA and AES
            // Cryptographic Provider" contains "Microsoft" and is not the smart card provider, so
            // it is not treated as a vendor provider. A name without "Microsoft" is.
            var isVendorProvider = cspname != null && (cspname.IndexOf("Microsoft", StringComparison.OrdinalIgnoreCase) < 0 || cspname.IndexOf("Microsoft Base Smart Card Crypto Provider", StringComparison.OrdinalIgnoreCase) >= 0);
            // Matches only the exact name returned by RSAHelper.GetEnhancedCSPName, ignoring case.
            var cspok = cspname != null && cspname.Equals(RSAHelper.GetEnhancedCSPName(), StringComparison.OrdinalIgnoreCase);

            if (info != null)
            {
                if (isVendorProvider)
                {
                    return Brushes.Gray;
                }
                // Only Microsoft software providers reach this test. A missing file here means the
                // container file was not found under the profile's RSA folder.
                if (!CheckPrivateKeyFile(info.UniqueKeyContainerName))
                {
                    return Brushes.DarkOrange;
                }
                // Either condition alone makes the certificate red. For example, the enhanced
                // provider name with a type other than PROV_RSA_AES is still red.
                if (!cspok || csptype != CryptoAPI.PROV_RSA_AES)
                {
                    return Brushes.Red;
                }
                return Brushes.Green;
            }

            return Brushes.DarkGray;
        }

        /// <summary>
        /// Owner drawing. A selected row is filled with the certificate's colour and written in
        /// white, and an unselected row is white with text in that colour, so the colour shows
        /// either way.
        /// </summary>
        private void certificateList_DrawItem(object sender, DrawItemEventArgs e)
        {
            if (((ListBox)sender).Items.Count == 0)
                return;

            // e.Index indexes Items directly. Every item is a CertificateToList added by
            // ReadCertificatesToList.
            var cert = ((CertificateToList)((ListBox)sender).Items[e.Index]).Certificate;

            var cb = GetBrushForCurrentCertificate(cert);

            e.DrawBackground();
            e.Graphics.FillRectangle((e.State & DrawItemState.Selected) == DrawItemState.Selected ? cb : Brushes.White, e.Bounds);
            e.Graphics.DrawString(((ListBox)sender).Items[e.Index].ToString(), e.Font, (e.State & DrawItemState.Selected) == DrawItemState.Selected ? Brushes.White : cb, e.Bounds, StringFormat.GenericDefault);
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Updates the status line, the repair button and the details grid for the item at
        /// SelectedIndex, which is one item even when several are selected.
        /// </summary>
        private void certificateList_SelectedIndexChanged(object sender, EventArgs e)
        {
            var l = (ListBox)sender;

            // In multi-select mode, deselecting the last selected item leaves SelectedIndex at -1.
            if (l.Items.Count == 0 || l.SelectedIndex < 0) return;

            var cert = ((CertificateToList)l.Items[l.SelectedIndex]).Certificate;

            var cb = GetBrushForCurrentCertificate(cert);

            // The message is chosen by colour. Gray and DarkGray both fall through to the last
            // branch, 'cannot be repaired by this tool'.
            if (cb.Equals(Brushes.Red))
            {
                statusTxt.Text = "Tento certifikát lze opravit stisknutím tlačítka \"Opravit vybraný certifikát\".";
            }
            else if (cb.Equals(Brushes.Green))
            {
                statusTxt.Text = "Tento certifikát je v pořádku a lze ho použít pro SHA-2 podpis.";
            }
            else if (cb.Equals(Brushes.DarkOrange))
            {
                statusTxt.Text = "U tohoto certifikátu nelze nalézt privátní klíč. Nejedná se o certifikát na externím zařízení (čipová karta, USB,...)?";
            }
            else
            {
                statusTxt.Text = "Tento certifikát nelze tímto nástrojem opravit.";
            }
            // Reads the Color of the solid brush so the status text uses the same colour as the list
            // entry.
            statusTxt.ForeColor = ((SolidBrush)cb).Color;


            // Repair is enabled when any selected certificate is shown red, that is a Microsoft
            // provider with its key file on disk, but not the enhanced provider with type 24. The
            // same colour gates the write in repairBtn_Click.
            repairBtn.Enabled = l.SelectedItems.OfType<CertificateToList>().Any(x => GetBrushForCurrentCertificate(x.Certificate).Equals(Brushes.Red));

            // Clears only the rows. The columns set up in the constructor stay, and the grid keeps
            // its binding until a new view is assigned below.
            dt.Clear();

            try
            {
                // The private key's type is read directly. If PrivateKey is null or throws,
                // control goes to the outer empty catch and the grid stays cleared.
                if (typeof(ICspAsymmetricAlgorithm).IsAssignableFrom(cert.PrivateKey.GetType()))
                {
                    var cspinfo = GetCSPInfo(cert);
                    DataRow dr;

                    // Each row below has its own try. A property that throws shows "<chyba>" in
                    // its value cell, and the other rows are still added.
                    dr = dt.NewRow();
                    dr[0] = "Vydavatel certifikátu";
                    try
                    {
                        dr[1] = cert.Issuer;
                    }
                    catch
                    {
                        dr[1] = "<chyba>";
                    }
                    dt.Rows.Add(dr);

                    dr = dt.NewRow();
                    dr[0] = "Sériové číslo";
                    try
                    {
                        dr[1] = $"0x{cert.SerialNumber:XX}";
                    }
                    catch
                    {
                        dr[1] = "<chyba>";
                    }
                    dt.Rows.Add(dr);

                    dr = dt.NewRow();
                    dr[0] = "Název CSP";
                    try
                    {
                        dr[1] = cspinfo == null ? "nebylo možno zjistit" : cspinfo.ProviderName;
                    }
                    catch
                    {
                        dr[1] = "<chyba>";
                    }
                    dt.Rows.Add(dr);

                    dr = dt.NewRow();
                    dr[0] = "Typ CSP";
                    try
                    {
                        dr[1] = cspinfo == null ? "nebylo možno zjistit" : cspinfo.ProviderType.ToString();
                    }
                    catch
                    {
                        dr[1] = "<chyba>";
                    }
                    dt.Rows.Add(dr);

                    dr = dt.NewRow();
                    dr[0] = "Kontejner";
                    try
                    {
                        dr[1] = cspinfo == null ? "nebylo možno zjistit" : cspinfo.KeyContainerName == null ? "<null>" : cspinfo.KeyContainerName;
                    }
                    catch
                    {
                        dr[1] = "<chyba>";
                    }
                    dt.Rows.Add(dr);

                    // The unique-name row is added only when both names exist and differ. When
                    // they are equal, the container row already shows the value.
                    if ((cspinfo.KeyContainerName != null) && (cspinfo.UniqueKeyContainerName != null) && !cspinfo.KeyContainerName.Equals(cspinfo.UniqueKeyContainerName))
                    {
                        dr = dt.NewRow();
                        dr[0] = "Unikátní jméno";
                        try
                        {
                            dr[1] = cspinfo == null ? "nebylo možno zjistit" : cspinfo.UniqueKeyContainerName == null ? "<null>" : cspinfo.UniqueKeyContainerName;
                        }
                        catch
                        {
                            dr[1] = "<chyba>";
                        }
                        dt.Rows.Add(dr);
                    }

                    dr = dt.NewRow();
                    dr[0] = "HW zařízení";
                    try
                    {
                        dr[1] = cspinfo == null ? "nebylo možno zjistit" : cspinfo.HardwareDevice ? "Ano" : "Ne";
                    }
                    catch
                    {
                        dr[1] = "<chyba>";
                    }
                    dt.Rows.Add(dr);

                    dr = dt.NewRow();
                    dr[0] = "Lze odebrat";
                    try
                    {
                        dr[1] = cspinfo == null ? "nebylo možno zjistit" : cspinfo.Removable ? "Ano" : "Ne";
                    }
                    catch
                    {
                        dr[1] = "<chyba>";
                    }
                    dt.Rows.Add(dr);

                    dr = dt.NewRow();
                    dr[0] = "Exportovatelný";
                    try
                    {
                        // Only CryptographicException is caught for Exportable and Protected, and
                        // the cell then reads 'could not be determined'. Other exceptions go to
                        // the outer catch and end the table here.
                        dr[1] = cspinfo == null ? "nebylo možno zjistit" : cspinfo.Exportable ? "Ano" : "Ne";
                    }
                    catch (CryptographicException)
                    {
                        dr[1] = "nebylo možno zjistit";
                    }
                    dt.Rows.Add(dr);

                    dr = dt.NewRow();
                    dr[0] = "Silná ochrana klíče";
                    try
                    {
                        dr[1] = cspinfo == null ? "nebylo možno zjistit" : cspinfo.Protected ? "Ano" : "Ne";
                    }
                    catch (CryptographicException)
                    {
                        dr[1] = "nebylo možno zjistit";
                    }
                    dt.Rows.Add(dr);

                    dr = dt.NewRow();
                    dr[0] = "Podporované algoritmy";
                    try
                    {
                        // GetSupportedAlgorithms returns its error text as a string instead of
                        // throwing, so this cell shows either the algorithm names or that message.
                        dr[1] = GetSupportedAlgorithms(cert);
                    }
                    catch
                    {
                        dr[1] = "<chyba>";
                    }
                    dt.Rows.Add(dr);

                    // Rebinds the grid to a fresh view of dt. The first column is 120 px and the
                    // second gets the grid width minus 125. For example, at the designer width of
                    // 777 the second column is 652 px.
                    DataView dv = new DataView(dt);
                    dataGridView1.DataSource = dv;
                    dataGridView1.Columns[0].Width = 120;
                    dataGridView1.Columns[1].Width = dataGridView1.Width - 125;
                }
            }
            catch { }
        }

        private void failReasonBtn_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Asks for confirmation, then rebinds the private key of each selected red certificate to
        /// the enhanced provider. The certificate is written back to the personal store, and the
        /// list is reloaded so its colours show the new state.
        /// </summary>
        private void repairBtn_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Opravdu chcete opravit vybrané certifikáty?", "Potvrzení opravy certifikátu", MessageBoxButtons.YesNo) == DialogResult.No)
                return;

            RSAHelper rsah = new RSAHelper();

            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            // ReadWrite is needed so that store.Add below can save the changed key association.
            store.Open(OpenFlags.ReadWrite);

            foreach (CertificateToList sc in certificateList.SelectedItems)
            {
                // Looks the certificate up again in a store opened for writing. Like the list, the
                // thumbprint search does not check the chain (the false argument), and the result
                // is indexed directly.
                var cert = store.Certificates.Find(X509FindType.FindByThumbprint, sc.Certificate.Thumbprint, false)[0];

                // Only a certificate shown red is rebound; gray ones (smart card or vendor
                // provider) and the others are left as they are.
                if (!GetBrushForCurrentCertificate(sc.Certificate).Equals(Brushes.Red))
                    continue;

                // The provider name and type are checked again on the store copy before its key is
                // replaced. A certificate already on the enhanced provider with PROV_RSA_AES is
                // left untouched.
                if (!((RSACryptoServiceProvider)cert.PrivateKey).CspKeyContainerInfo.ProviderName.Equals(RSAHelper.GetEnhancedCSPName(), StringComparison.OrdinalIgnoreCase) ||
                    ((RSACryptoServiceProvider)cert.PrivateKey).CspKeyContainerInfo.ProviderType != CryptoAPI.PROV_RSA_AES)
                {
                    // The RSACryptoServiceProvider that RSAHelper opens on the enhanced provider
                    // is assigned to PrivateKey, which changes the key association of this
                    // certificate object. store.Add then saves that association in the store.
                    cert.PrivateKey = rsah.GetRSACryptoServiceProviderWithContext(cert, RSAHelper.GetEnhancedCSPName());
                    store.Add(cert);
                }
            }
            store.Close();

            // Reloading redraws the colours, resets the selection to the first entry and so
            // recomputes the repair button state.
            ReadCertificatesToList();
        }

        private void repairPFXBtn_Click(object sender, EventArgs e)
        {
            var f = new RepairPFX();
            // Modal, so the main form waits until the PFX repair dialog closes.
            f.ShowDialog(this);
        }

        private void certificateList_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            // The certificate viewer opens only when the double-click point lies inside the
            // selected item's rectangle. A double-click on empty list space does nothing.
            if (certificateList.SelectedIndex >= 0 && certificateList.GetItemRectangle(certificateList.SelectedIndex).Contains(e.Location))
            {
                X509Certificate2UI.DisplayCertificate(((CertificateToList)certificateList.Items[certificateList.SelectedIndex]).Certificate, Handle);
            }
        }

        private void certificateList_MouseClick(object sender, MouseEventArgs e)
        {

        }

        /// <summary>
        /// Lists the algorithm names reported by the provider of the list's selected certificate.
        /// The buffer is sized to one PROV_ENUMALGS and pinned, so its address stays fixed while
        /// CryptGetProvParam fills it and PtrToStructure copies each entry out. It is only called
        /// while a selection exists.
        /// </summary>
        private string GetSupportedAlgorithms(X509Certificate2 cert)
        {
            IntPtr provPtr = IntPtr.Zero;

            CryptoAPI.PROV_ENUMALGS enumalgs = new CryptoAPI.PROV_ENUMALGS();
            int size = System.Runtime.InteropServices.Marshal.SizeOf(enumalgs);
            byte[] data = new byte[size];
            GCHandle gch = GCHandle.Alloc(data, GCHandleType.Pinned);

            try
            {
                var info = GetCSPInfo(((CertificateToList)certificateList.Items[certificateList.SelectedIndex]).Certificate);

                // Flag 0 opens the existing key container with the container name, provider name
                // and type from its CSP info.
                if (CryptoAPI.CryptAcquireContext(ref provPtr, info.KeyContainerName, info.ProviderName, info.ProviderType, 0))
                {
                    string algs = string.Empty;
                    // CRYPT_FIRST returns the first entry, and each later CRYPT_NEXT call returns
                    // the next. The loop ends when a call returns false.
                    bool result = CryptoAPI.CryptGetProvParam(provPtr, CryptoAPI.PP_ENUMALGS, data, ref size, CryptoAPI.CRYPT_FIRST);
                    while (result)
                    {
                        enumalgs = (CryptoAPI.PROV_ENUMALGS)Marshal.PtrToStructure(gch.AddrOfPinnedObject(), typeof(CryptoAPI.PROV_ENUMALGS));
                        algs += (enumalgs.szName + ", ");
                        result = CryptoAPI.CryptGetProvParam(provPtr, CryptoAPI.PP_ENUMALGS, data, ref size, CryptoAPI.CRYPT_NEXT);
                    }
                    // The error code is read right after the failing call. ERROR_NO_MORE_ITEMS is
                    // the normal end of the list, and any other error replaces the list with its
                    // message.
                    int lastError = Marshal.GetLastWin32Error();

                    if (lastError > 0 && lastError != CryptoAPI.ERROR_NO_MORE_ITEMS)
                    {
                        return new Win32Exception().Message;
                    }

                    // Names are joined with ", " and the trailing two characters removed. For
                    // example, "A, B, " becomes "A, B", and an empty list gives "none".
                    return algs.Length > 0 ? algs.Remove(algs.Length - 2) : "none";
                }

                // Reached when CryptAcquireContext fails. The message comes from the last Win32
                // error.
                return new Win32Exception().Message;

            }
            catch (Exception ex)
            {
                return ex.Message;
            }
            finally
            {
                // The pinned handle and the provider context are freed on every path, including
                // early returns and exceptions.
                gch.Free();
                if (provPtr != IntPtr.Zero)
                    CryptoAPI.CryptReleaseContext(provPtr, 0);
            }
        }

        private void dataGridView1_Resize(object sender, EventArgs e)
        {
            // Guarded because the grid has no columns until the first selection binds the view. It
            // keeps the second column at the grid width minus 125.
            if (dataGridView1.Columns.Count > 1)
            {
                dataGridView1.Columns[1].Width = dataGridView1.Width - 125;
            }
        }

        /// <summary>
        /// Opens the user's personal store through CryptoAPI, lets the user pick a certificate and
        /// reads its key provider property. It tries to open the key container in up to three ways
        /// and, if one works, tries to create SHA-1, SHA-256, SHA-384 and SHA-512 hashes. The
        /// results go into one message box, and API failures are thrown as exceptions with the call
        /// named.
        /// </summary>
        private void cryptoAPIBtn_Click(object sender, EventArgs e)
        {
            IntPtr storePtr = CryptoAPI.CertOpenStore(CryptoAPI.CERT_STORE_PROV_SYSTEM, 0, IntPtr.Zero, CryptoAPI.CERT_SYSTEM_STORE_CURRENT_USER, "My");

            if (storePtr != IntPtr.Zero)
            {
                IntPtr certPtr = CryptoAPI.CryptUIDlgSelectCertificateFromStore(storePtr, IntPtr.Zero, "Výběr certifikátu", "Vyberte certifikát, u kterého chcete provést simulaci", 0, 0, IntPtr.Zero);

                if (certPtr != IntPtr.Zero)
                {
                    uint cbData = 0;
                    // Two-call pattern. The first call with a null buffer only sets cbData to the
                    // needed size, and the second call fills the buffer allocated to that size.
                    if (CryptoAPI.CertGetCertificateContextProperty(certPtr, CryptoAPI.CERT_KEY_PROV_INFO_PROP_ID, IntPtr.Zero, ref cbData))
                    {
                        IntPtr valuePtr = Marshal.AllocHGlobal(new IntPtr(cbData));
                        if (CryptoAPI.CertGetCertificateContextProperty(certPtr, CryptoAPI.CERT_KEY_PROV_INFO_PROP_ID, valuePtr, ref cbData))
                        {
                            try
                            {
                                CryptoAPI.CRYPT_KEY_PROV_INFO cryptKeyProvInfo = (CryptoAPI.CRYPT_KEY_PROV_INFO)Marshal.PtrToStructure(valuePtr, typeof(CryptoAPI.CRYPT_KEY_PROV_INFO));

                                string msg;
                                msg = $"Údaje z certifikátu: \n\nKontejner: {cryptKeyProvInfo.pwszContainerName}\nCSP: {cryptKeyProvInfo.pwszProvName} - typ {cryptKeyProvInfo.dwProvType}\n\n";

                                // CryptAcquireContext
                                bool acquireok;
                                IntPtr hProv = IntPtr.Zero;
                                int lasterr;

                                // First attempt uses the container, provider and type exactly as
                                // the certificate records them.
                                acquireok = CryptoAPI.CryptAcquireContext(ref hProv, cryptKeyProvInfo.pwszContainerName, cryptKeyProvInfo.pwszProvName, (int)cryptKeyProvInfo.dwProvType, 0);
                                // The error code is taken right after the call, before other calls
                                // can overwrite it. Zero means success.
                                lasterr = acquireok ? 0 : Marshal.GetLastWin32Error();

                                // The result word is 'úspěch', prefixed with 'ne' on failure. When
                                // an error was recorded, the hex code and its message follow.
                                msg += $"CryptAcquireContext s údaji z certifikátu\n\n{cryptKeyProvInfo.pwszContainerName}\n{cryptKeyProvInfo.pwszProvName} - {cryptKeyProvInfo.dwProvType}\n\n-{(acquireok ? String.Empty : "ne")}úspěch {(lasterr == 0 ? String.Empty : $"(0x{lasterr:X} - {new Win32Exception().Message})")}\n\n";


                                if (!acquireok)
                                {
                                    // Second attempt keeps the container but passes no provider
                                    // name, with type PROV_RSA_AES, so the system's default
                                    // provider for that type is used.
                                    acquireok = CryptoAPI.CryptAcquireContext(ref hProv, cryptKeyProvInfo.pwszContainerName, null, CryptoAPI.PROV_RSA_AES, 0);
                                    lasterr = acquireok ? 0 : Marshal.GetLastWin32Error();

                                    msg += $"CryptAcquireContext s kontejnerem \n\n{cryptKeyProvInfo.pwszContainerName}\n\na defaultním CSP pro typ 24 - {(acquireok ? String.Empty : "ne")}úspěch {(lasterr == 0 ? String.Empty : $"(0x{lasterr:X} - {new Win32Exception().Message})")}\n\n";

                                    if (!acquireok)
                                    {
                                        // Third attempt names MS_ENH_RSA_AES_PROV explicitly with
                                        // PROV_RSA_AES.
                                        acquireok = CryptoAPI.CryptAcquireContext(ref hProv, cryptKeyProvInfo.pwszContainerName, CryptoAPI.MS_ENH_RSA_AES_PROV, CryptoAPI.PROV_RSA_AES, 0);
                                        lasterr = acquireok ? 0 : Marshal.GetLastWin32Error();

                                        msg += $"CryptAcquireContext s kontejnerem\n\n{cryptKeyProvInfo.pwszContainerName}\n\na CSP\n\n{CryptoAPI.MS_ENH_RSA_AES_PROV} - 24\n\n- {(acquireok ? String.Empty : "ne")}úspěch {(lasterr == 0 ? String.Empty : $"(0x{lasterr:X} - {new Win32Exception().Message})")}\n\n";
                                    }
                                }

                                // The hash probes run only if one of the attempts opened the
                                // container. Each probe reuses hHash and records its own success
                                // or error.
                                if (acquireok)
                                {
                                    IntPtr hHash = IntPtr.Zero;

                                    acquireok = CryptoAPI.CryptCreateHash(hProv, CryptoAPI.CALG_SHA1, IntPtr.Zero, 0, ref hHash);
                                    lasterr = acquireok ? 0 : Marshal.GetLastWin32Error();
                                    msg += $"CryptCreateHash(SHA1)   {(acquireok ? String.Empty : "ne")}úspěch {(lasterr == 0 ? String.Empty : $"(0x{lasterr:X} - {new Win32Exception().Message})")}\n";

                                    acquireok = CryptoAPI.CryptCreateHash(hProv, CryptoAPI.CALG_SHA_256, IntPtr.Zero, 0, ref hHash);
                                    lasterr = acquireok ? 0 : Marshal.GetLastWin32Error();
                                    msg += $"CryptCreateHash(SHA256) {(acquireok ? String.Empty : "ne")}úspěch {(lasterr == 0 ? String.Empty : $"(0x{lasterr:X} - {new Win32Exception().Message})")}\n";

                                    acquireok = CryptoAPI.CryptCreateHash(hProv, CryptoAPI.CALG_SHA_384, IntPtr.Zero, 0, ref hHash);
                                    lasterr = acquireok ? 0 : Marshal.GetLastWin32Error();
                                    msg += $"CryptCreateHash(SHA384) {(acquireok ? String.Empty : "ne")}úspěch {(lasterr == 0 ? String.Empty : $"(0x{lasterr:X} - {new Win32Exception().Message})")}\n";

                                    acquireok = CryptoAPI.CryptCreateHash(hProv, CryptoAPI.CALG_SHA_512, IntPtr.Zero, 0, ref hHash);
                                    lasterr = acquireok ? 0 : Marshal.GetLastWin32Error();
                                    msg += $"CryptCreateHash(SHA512) {(acquireok ? String.Empty : "ne")}úspěch {(lasterr == 0 ? String.Empty : $"(0x{lasterr:X} - {new Win32Exception().Message})")}\n";
                                }

                                MessageBox.Show(msg, "Výsledek", MessageBoxButtons.OK, MessageBoxIcon.Information);

                                // The context is released only if it was acquired. A failed
                                // release throws.
                                if ((hProv != IntPtr.Zero) && !CryptoAPI.CryptReleaseContext(hProv, 0))
                                {
                                    throw new Exception("CryptReleaseContext\n\n" + new Win32Exception().Message);
                                }
                            }
                            catch (Exception ex)
                            {
                                // Any exception in the try block is rethrown with this prefix,
                                // including the release failure above. The finally still frees the
                                // property buffer.
                                throw new Exception("Marshal.PtrToStructure chyba\n\n" + ex.Message);
                            }
                            finally
                            {
                                Marshal.FreeHGlobal(valuePtr);
                            }
                        }
                        else
                        {
                            throw new Exception("CertGetCertificateContextProperty, 2. volání\n\n" + new Win32Exception().Message);
                        }
                    }
                    else
                    {
                        throw new Exception("CertGetCertificateContextProperty, 1. volání\n\n" + new Win32Exception().Message);
                    }
                    // Frees the certificate context returned by the dialog. If the dialog is
                    // cancelled, certPtr is zero and only the store is closed.
                    if (!CryptoAPI.CertFreeCertificateContext(certPtr))
                    {
                        throw new Exception("CertFreeCertificateContext\n\n" + new Win32Exception().Message);
                    }
                }
                CryptoAPI.CertCloseStore(storePtr, 0);
            }
            else
            {
                throw new Exception("CertOpenStore \r\n" + new Win32Exception().Message);
            }
        }

        private void kontrolaIEbtn_Click(object sender, EventArgs e)
        {
            // The check refuses to start while any process named iexplore is running.
            Process[] pname = Process.GetProcessesByName("iexplore");
            if (pname.Length > 0)
            {
                MessageBox.Show("Pro spuštění kontroly je nutné zavřít všechna okna Internet Exploreru!", "Detekován běžící Internet Explorer", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }

            // Elevation is requested only when the process is not elevated and UAC is on. With UAC
            // off, or when already elevated, the check dialog opens directly.
            if (!UacHelper.IsProcessElevated && UacHelper.IsUacEnabled)
            {
                {
                    if (MessageBox.Show("Tato část vyžaduje oprávnění správce počítače. Program se nyní restartuje s právy správce počítače.\n\nChcete pokračovat?", "Kontrola nastavení Internet Exploreru", MessageBoxButtons.YesNo, MessageBoxIcon.Warning, MessageBoxDefaultButton.Button2) == DialogResult.No)
                    {
                        return;
                    }
                    // Restarts elevated with /REPAIRINSTALL. MainForm_Load picks up that argument and
                    // reopens this check automatically, so the argument text must match the
                    // comparison there exactly (ordinal, case-sensitive).
                    UacHelper.ElevateProcess("/REPAIRINSTALL");
                    // The current instance returns here, so this copy of the program does not open
                    // the check.
                    return;
                }
            }

            var f = new KontrolaIE();
            f.ShowDialog(this);
        }

        /// <summary>
        /// Runs the 2.0 envelope signing test with the list's selected certificate. It hosts the
        /// signing ActiveX control at runtime, logs certificate, provider, OS, proxy and component
        /// details to debug.txt, and signs the embedded message with sha512. It wraps the signed
        /// XML in the 2.0 envelope template and zips the log and outputs beside the executable.
        /// </summary>
        private void tsmiECREnvelope20_Click(object sender, EventArgs e)
        {
            if (certificateList.SelectedIndex < 0) return;
            var cert = ((CertificateToList)certificateList.Items[certificateList.SelectedIndex]).Certificate;

            AxMelneTro.AxAlreLorXSignAX axAlreLorXSignAX1 = null;

            try
            {
                // The control's saved OcxState is read from the resources of type ax.
                System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ax));
                axAlreLorXSignAX1 = new AxMelneTro.AxAlreLorXSignAX();
                ((System.ComponentModel.ISupportInitialize)(axAlreLorXSignAX1)).BeginInit();
                axAlreLorXSignAX1.Enabled = true;
                axAlreLorXSignAX1.Location = new System.Drawing.Point(44, 77);
                axAlreLorXSignAX1.Name = "axAlreLorXSignAX";
                axAlreLorXSignAX1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("ocxState")));
                axAlreLorXSignAX1.Size = new System.Drawing.Size(100, 50);
                axAlreLorXSignAX1.TabIndex = 100;
                // The control is added to the form between BeginInit and EndInit. Any exception
                // while it is created lands in the catch and stops the test before any log is
                // written.
                this.Controls.Add(axAlreLorXSignAX1);
                ((System.ComponentModel.ISupportInitialize)(axAlreLorXSignAX1)).EndInit();
            }
            catch (Exception ex)
            {
                System.Windows.Forms.MessageBox.Show("Chyba\r\n\r\n" + ex.Message + "\r\n\r\npři inicializaci ActiveX komponenty.\r\nPřesvědčte se, že je komponenta pro podpis XML správně nainstalována!", "Chyba při inicializaci ActiveX komponenty", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            // Deleting the old log first makes LogFile start a new debug.txt for this run.
            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\debug.txt"))
            {
                File.Delete(Path.GetDirectoryName(Application.ExecutablePath) + @"\debug.txt");
            }
            LogFile("Application version: " + Application.ProductVersion);
            LogFile("Certificate subject: " + cert.Subject);
            LogFile("Certificate issuer: " + cert.Issuer);
            LogFile("Serial number: " + string.Format("0x{0:X}", cert.SerialNumber));

            try
            {
                // A certificate whose PrivateKey is null or throws goes to the catch below, which
                // logs a single error line in place of the provider details.
                if (typeof(ICspAsymmetricAlgorithm).IsAssignableFrom(cert.PrivateKey.GetType()))
                {
                    var cspinfo = GetCSPInfo(cert);
                    LogFile("CSPName: " + (cspinfo == null ? "unknown" : cspinfo.ProviderName));
                    LogFile("CSPType: " + (cspinfo == null ? "unknown" : cspinfo.ProviderType.ToString()));
                    try
                    {
                        LogFile("Container name: " + (cspinfo != null ? cspinfo.KeyContainerName ?? "<null>" : "unknown"));
                    }
                    catch (Exception ex)
                    {
                        LogFile("Container name: error " + ex.Message);
                    }
                    try
                    {
                        LogFile("Unique container name: " + (cspinfo != null ? cspinfo.UniqueKeyContainerName ?? "<null>" : "unknown"));
                    }
                    catch (Exception ex)
                    {
                        LogFile("Unique container name: error " + ex.Message);
                    }
                    if (cspinfo != null)
                    {
                        // Reads the provider's Image Path from the registry. A missing value gives
                        // an empty string, and the file version lines are skipped.
                        var cspfilename = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography\Defaults\Provider\" + cspinfo.ProviderName, @"Image Path", string.Empty);
                        if (!String.IsNullOrEmpty(cspfilename))
                        {
                            LogFile("CSP file name read: " + cspfilename);
                            // A path with a backslash has its environment variables expanded, as
                            // in "%SystemRoot%\system32\x.dll". A bare file name such as "x.dll"
                            // is placed in the System folder.
                            if (cspfilename.IndexOf('\\') >= 0)
                            {
                                cspfilename = Environment.ExpandEnvironmentVariables(cspfilename);
                            }
                            else
                            {
                                cspfilename = Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\" + cspfilename;
                            }
                            LogFile("CSP file name expanded: " + cspfilename);
                            var cspliblp = FileVersionInfo.GetVersionInfo(cspfilename);
                            LogFile("CSP product version: " + cspliblp.ProductVersion);
                            LogFile("CSP file version " + cspliblp.FileVersion);
                        }
                    }
                    LogFile("HW device: " + (cspinfo == null ? "unknown" : cspinfo.HardwareDevice ? "Yes" : "No"));
                    LogFile("Removable: " + (cspinfo == null ? "unknown" : cspinfo.Removable ? "Yes" : "No"));
                    try
                    {
                        LogFile("Exportable: " + (cspinfo == null ? "unknown" : cspinfo.Exportable ? "Yes" : "No"));
                    }
                    catch (CryptographicException)
                    {
                        LogFile("Exportable: permission denied");
                    }
                    try
                    {
                        LogFile("Protected: " + (cspinfo == null ? "unknown" : cspinfo.Protected ? "Yes" : "No"));
                    }
                    catch (CryptographicException)
                    {
                        LogFile("Protected: permission denied");
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile("Error reading certificate info: " + ex.Message.TrimEnd('\r', '\n'));
            }

            // Called outside the try, so an enumeration error is logged as the returned message
            // text.
            LogFile("Supported algorithms (by CSP): " + GetSupportedAlgorithms(cert));

            LogFile("OS version: " + Environment.OSVersion.VersionString);
            LogFile("OS system language: " + System.Globalization.CultureInfo.CurrentCulture.DisplayName);
            LogFile("OS user language: " + System.Globalization.CultureInfo.CurrentUICulture.DisplayName);

            // IE version
            LogFile("IE version: " + (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer", @"Version", "unknown"));

            // IE Proxy
            try
            {
                // Logs the proxy that would serve a request to EMCS_URI. When GetProxy returns the
                // destination itself, no proxy applies, and the log says not found.
                var wr = System.Net.WebRequest.Create(EMCS_URI) as System.Net.HttpWebRequest;

                var p = wr.Proxy;

                if ((p != null) && !p.GetProxy(wr.RequestUri).AbsoluteUri.Equals(EMCS_URI))
                {
                    LogFile("IE proxy: " + p.GetProxy(wr.RequestUri).AbsoluteUri);
                }
                else
                {
                    LogFile("IE proxy: not found");
                }
            }
            catch
            {
                LogFile("IE proxy: error");
            }

            // AX component path
            var axfilename = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_CLASSES_ROOT\TypeLib\{7B7CC7CF-E14C-4E84-9481-547A33B48DF2}\1.0\0\win32", string.Empty, string.Empty);
            // The path comes from the default value of the component's type library win32 key. An
            // empty value fails File.Exists below and is logged as missing.
            LogFile("Path to AX component: " + axfilename);
            if (File.Exists(axfilename))
            {
                try
                {
                    // AX component version
                    var versionInfo = FileVersionInfo.GetVersionInfo(axfilename);
                    LogFile("Version of component (file): " + versionInfo.FileVersion);
                    LogFile("Version of component (product): " + versionInfo.ProductVersion);

                    var fi = new FileInfo(axfilename);
                    LogFile("Size of file: " + fi.Length);

                    // Check if XSignAX is compatible with any CAPICOM functions
                    try
                    {
                        // Reading PreferredCSPName tests whether this build of the control exposes
                        // that property. Any exception counts as No.
                        var a = axAlreLorXSignAX1.PreferredCSPName;
                        LogFile("PreferredCSPName compatible: Yes");
                    }
                    catch
                    {
                        LogFile("PreferredCSPName compatible: No");
                    }

                    // Check if AX is compatible with SHA-2
                    try
                    {
                        // The whole file is read into memory for the name scan.
                        using (var fs1 = new FileStream(axfilename, FileMode.Open, FileAccess.Read))
                        {
                            var b = new byte[fi.Length];
                            fs1.Read(b, 0, b.Length);
                            bool found = false;
                            // Matches the constant as UTF-16LE text: character j is compared with
                            // byte i + 2j, so only the low byte of each character is checked. With
                            // 39 characters the match spans 78 bytes, and the loop bound keeps
                            // every index inside the array.
                            for (int i = 0; i < b.Length - (MS_STRONG_CSP.Length * 2); i++)
                            {
                                int j;
                                for (j = 0; j < MS_STRONG_CSP.Length; j++)
                                {
                                    if (b[i + j * 2] != MS_STRONG_CSP[j])
                                        break;
                                }
                                // A match is found only when the inner loop ran through every
                                // character without a break.
                                found = (j >= MS_STRONG_CSP.Length);
                                if (found) break;
                            }
                            LogFile("Read CSP from certificate compatible: " + (found ? "Yes" : "No"));
                            fs1.Close();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogFile("Failed to find 'Microsoft Strong Cryptographic Provider': " + ex.Message);
                    }

                    // Get AX component checksum
                    var sha1m = new System.Security.Cryptography.SHA1Managed();
                    try
                    {
                        using (var fs2 = new FileStream(axfilename, FileMode.Open, FileAccess.Read))
                        {
                            // SHA-1 of the whole file. BitConverter gives uppercase hex pairs
                            // joined by dashes, such as "AB-CD", and removing the dashes gives
                            // "ABCD".
                            LogFile("AX Component file SHA1 hash: " + BitConverter.ToString(sha1m.ComputeHash(fs2)).Replace("-", string.Empty));
                            fs2.Close();
                        }
                    }
                    finally
                    {
                        sha1m.Dispose();
                    }
                }
                catch (Exception ex)
                {
                    LogFile("Failed to read AX version: " + ex.Message);
                }
            }
            else
            {
                LogFile($"{axfilename} does not exist!");
            }

            // Crypt32 version
            try
            {
                var lp = FileVersionInfo.GetVersionInfo(Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\crypt32.dll");
                LogFile("Version of crypt32.dll (file): " + lp.FileVersion);
                LogFile("Version of crypt32.dll (product): " + lp.ProductVersion);
            }
            catch
            {
                LogFile("Failed to read crypt32 version!");
            }

            LogFile("Setting ActiveX properties");

            // The algorithm is set, then the certificate is chosen by thumbprint, so the control
            // signs with the same certificate as the list selection.
            axAlreLorXSignAX1.SigningAlgorithm = "sha512";
            LogFile("Setting ActiveX certificate");
            axAlreLorXSignAX1.SelectCertificateByThumbprint(cert.Thumbprint);

            LogFile("Executing sign");
            string msg;
            // The message to sign is an embedded resource. Its name must match the resource's
            // namespace-qualified name or the stream is null.
            using (var tr = new System.IO.StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("SHA2Check.xml.zprava.xml")))
            {
                msg = tr.ReadToEnd();
            }

            // The output files are written only when Sign returns true. Otherwise the zip holds
            // only the log.
            if (axAlreLorXSignAX1.Sign(msg))
            {
                string xmlfile = Path.GetDirectoryName(Application.ExecutablePath) + @"\message_signed.xml";

                LogFile("Saving signed XML to " + xmlfile);
                File.WriteAllText(xmlfile, axAlreLorXSignAX1.SignedXml);


                //
                // ECR obálka
                //

                xmlfile = Path.GetDirectoryName(Application.ExecutablePath) + @"\envelope_signed.xml";

                LogFile("Saving ECR envelope to " + xmlfile);

                var doc1 = new XmlDocument();
                // XmlResolver is null, so external resources are not resolved. PreserveWhitespace
                // keeps the signed text's whitespace unchanged when it is loaded and imported.
                doc1.XmlResolver = null;
                doc1.PreserveWhitespace = true;
                doc1.LoadXml(axAlreLorXSignAX1.SignedXml);

                var doc2 = new XmlDocument();
                doc2.XmlResolver = null;
                doc2.PreserveWhitespace = true;
                var nsmgr = new XmlNamespaceManager(doc2.NameTable);
                nsmgr.AddNamespace("ecr", "http://www.cs.mfcr.cz/schemas/EcrObalka/V_2.0");

                doc2.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("SHA2Check.xml.ecrobalka.xml"));

                // The Data element is found through the 2.0 namespace prefix. The signed
                // document's root is deep-imported into the template document and appended under
                // that element.
                var ecrObalka = (XmlElement)doc2.DocumentElement.SelectSingleNode("/ecr:EcrObalka/ecr:XmlZprava/ecr:Data", nsmgr);

                ecrObalka.AppendChild(doc2.ImportNode(doc1.DocumentElement, true));
                // Only the envelope is saved; the template resource itself is unchanged.
                doc2.Save(xmlfile);
            }

            LogFile("DONE!");

            // ZIP all files up
            var zipFile = Path.GetDirectoryName(Application.ExecutablePath) + @"\" + String.Format("{0:yyyy-MM-dd_HH-mm-ss.fff}", DateTime.Now) + ".zip";
            // The zip is named from the local time down to milliseconds. The empty archive
            // directory puts each file at the root of the archive.
            using (var zip = new ZipFile())
            {
                zip.AddFile(Path.GetDirectoryName(Application.ExecutablePath) + @"\debug.txt", String.Empty);

                if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\message_signed.xml"))
                {
                    zip.AddFile(Path.GetDirectoryName(Application.ExecutablePath) + @"\message_signed.xml", String.Empty);
                }

                if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\envelope_signed.xml"))
                {
                    zip.AddFile(Path.GetDirectoryName(Application.ExecutablePath) + @"\envelope_signed.xml", String.Empty);
                }

                // The zip is saved before the loose files are deleted. File.Delete does not throw
                // for a missing file, so these deletes also run when signing produced no XML.
                zip.Save(zipFile);

                File.Delete(Path.GetDirectoryName(Application.ExecutablePath) + @"\debug.txt");
                File.Delete(Path.GetDirectoryName(Application.ExecutablePath) + @"\message_signed.xml");
                File.Delete(Path.GetDirectoryName(Application.ExecutablePath) + @"\envelope_signed.xml");
            }

            MessageBox.Show("Byl vytvořen soubor\r\n" + zipFile + "\r\nTento soubor prosím odešlete pracovníkům CS.", "Informace", MessageBoxButtons.OK, MessageBoxIcon.Information);

            // The control is created anew on each run, so this run's one is taken off the form.
            Controls.Remove(axAlreLorXSignAX1);
            axAlreLorXSignAX1.Dispose();
        }

        /// <summary>
        /// Runs the same test for the 3.0 envelope through a COM object created from its CLSID. No
        /// control is placed on the form, and every member is reached by name through InvokeMember.
        /// The selected certificate feeds only the log, because SelectCertificate is called without
        /// a thumbprint.
        /// </summary>
        private void tsmiECREnvelope30_Click(object sender, EventArgs e)
        {
            if (certificateList.SelectedIndex < 0) return;
            var cert = ((CertificateToList)certificateList.Items[certificateList.SelectedIndex]).Certificate;

            object axAlreLorXSignAX = null;

            try
            {
                // Resolves the registered COM class from its CLSID and creates an instance. Any
                // failure stops the test before logging, with the installation hint.
                var type = Type.GetTypeFromCLSID(new Guid("9F848ED6-9BFB-4F75-8DB9-07DBE6711228"));
                axAlreLorXSignAX = Activator.CreateInstance(type);
            }
            catch (Exception ex)
            {
                MessageBox.Show("Chyba\r\n\r\n" + ex.Message + "\r\n\r\npři inicializaci ActiveX komponenty.\r\nPřesvědčte se, že je komponenta pro podpis XML správně nainstalována!", "Chyba při inicializaci ActiveX komponenty", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Error);
                return;
            }

            if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\debug.txt"))
            {
                File.Delete(Path.GetDirectoryName(Application.ExecutablePath) + @"\debug.txt");
            }
            LogFile("Application version: " + Application.ProductVersion);
            LogFile("Certificate subject: " + cert.Subject);
            LogFile("Certificate issuer: " + cert.Issuer);
            LogFile("Serial number: " + string.Format("0x{0:X}", cert.SerialNumber));

            try
            {
                if (typeof(ICspAsymmetricAlgorithm).IsAssignableFrom(cert.PrivateKey.GetType()))
                {
                    var cspinfo = GetCSPInfo(cert);
                    LogFile("CSPName: " + (cspinfo == null ? "unknown" : cspinfo.ProviderName));
                    LogFile("CSPType: " + (cspinfo == null ? "unknown" : cspinfo.ProviderType.ToString()));
                    try
                    {
                        LogFile("Container name: " + (cspinfo != null ? cspinfo.KeyContainerName ?? "<null>" : "unknown"));
                    }
                    catch (Exception ex)
                    {
                        LogFile("Container name: error " + ex.Message);
                    }
                    try
                    {
                        LogFile("Unique container name: " + (cspinfo != null ? cspinfo.UniqueKeyContainerName ?? "<null>" : "unknown"));
                    }
                    catch (Exception ex)
                    {
                        LogFile("Unique container name: error " + ex.Message);
                    }
                    if (cspinfo != null)
                    {
                        var cspfilename = (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Cryptography\Defaults\Provider\" + cspinfo.ProviderName, @"Image Path", string.Empty);
                        if (!String.IsNullOrEmpty(cspfilename))
                        {
                            LogFile("CSP file name read: " + cspfilename);
                            if (cspfilename.IndexOf('\\') >= 0)
                            {
                                cspfilename = Environment.ExpandEnvironmentVariables(cspfilename);
                            }
                            else
                            {
                                cspfilename = Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\" + cspfilename;
                            }
                            LogFile("CSP file name expanded: " + cspfilename);
                            var cspliblp = FileVersionInfo.GetVersionInfo(cspfilename);
                            LogFile("CSP product version: " + cspliblp.ProductVersion);
                            LogFile("CSP file version " + cspliblp.FileVersion);
                        }
                    }
                    LogFile("HW device: " + (cspinfo == null ? "unknown" : cspinfo.HardwareDevice ? "Yes" : "No"));
                    LogFile("Removable: " + (cspinfo == null ? "unknown" : cspinfo.Removable ? "Yes" : "No"));
                    try
                    {
                        LogFile("Exportable: " + (cspinfo == null ? "unknown" : cspinfo.Exportable ? "Yes" : "No"));
                    }
                    catch (CryptographicException)
                    {
                        LogFile("Exportable: permission denied");
                    }
                    try
                    {
                        LogFile("Protected: " + (cspinfo == null ? "unknown" : cspinfo.Protected ? "Yes" : "No"));
                    }
                    catch (CryptographicException)
                    {
                        LogFile("Protected: permission denied");
                    }
                }
            }
            catch (Exception ex)
            {
                LogFile("Error reading certificate info: " + ex.Message.TrimEnd('\r', '\n'));
            }

            LogFile("Supported algorithms (by CSP): " + GetSupportedAlgorithms(cert));

            LogFile("OS version: " + Environment.OSVersion.VersionString);
            LogFile("OS system language: " + System.Globalization.CultureInfo.CurrentCulture.DisplayName);
            LogFile("OS user language: " + System.Globalization.CultureInfo.CurrentUICulture.DisplayName);

            // IE version
            LogFile("IE version: " + (string)Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Internet Explorer", @"Version", "unknown"));

            // IE Proxy
            try
            {
                var wr = System.Net.WebRequest.Create(EMCS_URI) as System.Net.HttpWebRequest;
                var p = wr.Proxy;

                if ((p != null) && !p.GetProxy(wr.RequestUri).AbsoluteUri.Equals(EMCS_URI))
                {
                    LogFile("IE proxy: " + p.GetProxy(wr.RequestUri).AbsoluteUri);
                }
                else
                {
                    LogFile("IE proxy: not found");
                }
            }
            catch
            {
                LogFile("IE proxy: error");
            }

            // AX component path
            var axfilename = (String)Microsoft.Win32.Registry.GetValue(@"HKEY_CLASSES_ROOT\CLSID\{9F848ED6-9BFB-4F75-8DB9-07DBE6711228}\InprocServer32\1.0.0.0", @"CodeBase", String.Empty);
            // The path comes from the CodeBase value under the class's InprocServer32 version key.
            // A missing value is logged and the file checks are skipped.
            if (String.IsNullOrEmpty(axfilename))
            {
                LogFile("Path to AX component not found!");
            }
            else
            {
                if (axfilename.StartsWith(@"file:///"))
                {
                    axfilename = axfilename.Substring(8);
                }
                LogFile("Path to AX component: " + axfilename);
                if (File.Exists(axfilename))
                {
                    try
                    {
                        // AX component version
                        var versionInfo = FileVersionInfo.GetVersionInfo(axfilename);
                        LogFile("Version of component (file): " + versionInfo.FileVersion);
                        LogFile("Version of component (product): " + versionInfo.ProductVersion);

                        var fi = new FileInfo(axfilename);
                        LogFile("Size of file: " + fi.Length);

                        // Get AX component checksum
                        var sha1m = new System.Security.Cryptography.SHA1Managed();
                        try
                        {
                            using (var fs2 = new FileStream(axfilename, FileMode.Open, FileAccess.Read))
                            {
                                LogFile("AX Component file SHA1 hash: " + BitConverter.ToString(sha1m.ComputeHash(fs2)).Replace("-", string.Empty));
                                fs2.Close();
                            }
                        }
                        finally
                        {
                            sha1m.Dispose();
                        }
                    }
                    catch (Exception ex)
                    {
                        LogFile("Failed to read AX version: " + ex.Message);
                    }
                }
                else
                {
                    LogFile($"{axfilename} does not exist!");
                }
            }

            // Crypt32 version
            try
            {
                var lp = FileVersionInfo.GetVersionInfo(Environment.GetFolderPath(Environment.SpecialFolder.System) + @"\crypt32.dll");
                LogFile("Version of crypt32.dll (file): " + lp.FileVersion);
                LogFile("Version of crypt32.dll (product): " + lp.ProductVersion);
            }
            catch
            {
                LogFile("Failed to read crypt32 version!");
            }

            LogFile("Setting ActiveX properties");

            Type infoType = axAlreLorXSignAX.GetType();

            // Members are set and called by name on the runtime type of the COM object. A missing
            // member makes InvokeMember throw out of the handler.
            infoType.InvokeMember("SigningAlgorithm", BindingFlags.Public | BindingFlags.Instance | BindingFlags.SetProperty, null, axAlreLorXSignAX, new object[] { "sha512" });
            LogFile("Setting ActiveX certificate");
            // Called with no arguments, unlike the 2.0 test, which passes the list certificate's
            // thumbprint.
            infoType.InvokeMember("SelectCertificate", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, axAlreLorXSignAX, null);

            LogFile("Executing sign");
            string msg;
            using (var tr = new System.IO.StreamReader(Assembly.GetExecutingAssembly().GetManifestResourceStream("SHA2Check.xml.zprava.xml")))
            {
                msg = tr.ReadToEnd();
            }

            // Sign gets the message and true. The result counts only as a boxed Boolean true;
            // null, false or another type skips writing the output files.
            var result = infoType.InvokeMember("Sign", BindingFlags.Public | BindingFlags.Instance | BindingFlags.InvokeMethod, null, axAlreLorXSignAX, new object[] { msg, true });
            if ((result is Boolean) && ((Boolean)result))
            {
                string xmlfile = Path.GetDirectoryName(Application.ExecutablePath) + @"\message_signed.xml";

                LogFile("Saving signed XML to " + xmlfile);

                // The 'as string' cast gives null when SignedXml is not a string.
                string str = infoType.InvokeMember("SignedXml", BindingFlags.Public | BindingFlags.Instance | BindingFlags.GetProperty, null, axAlreLorXSignAX, null) as string;
                File.WriteAllText(xmlfile, str);


                //
                // ECR obálka
                //

                xmlfile = Path.GetDirectoryName(Application.ExecutablePath) + @"\envelope_signed.xml";

                LogFile("Saving ECR envelope to " + xmlfile);

                var doc1 = new XmlDocument();
                doc1.XmlResolver = null;
                doc1.PreserveWhitespace = true;
                doc1.LoadXml(str);

                var doc2 = new XmlDocument();
                doc2.XmlResolver = null;
                doc2.PreserveWhitespace = true;
                var nsmgr = new XmlNamespaceManager(doc2.NameTable);
                // The 3.0 namespace and the EcrEnvelope/XmlMessage/Data path differ from the 2.0
                // ones. If they do not match the template, SelectSingleNode returns null.
                nsmgr.AddNamespace("ecr", "http://www.cs.mfcr.cz/schemas/EcrEnvelope/V_3.0");

                doc2.Load(Assembly.GetExecutingAssembly().GetManifestResourceStream("SHA2Check.xml.ecrenvelope.xml"));

                var ecrObalka = (XmlElement)doc2.DocumentElement.SelectSingleNode("/ecr:EcrEnvelope/ecr:XmlMessage/ecr:Data", nsmgr);

                ecrObalka.AppendChild(doc2.ImportNode(doc1.DocumentElement, true));
                doc2.Save(xmlfile);
            }

            LogFile("DONE!");

            // ZIP all files up
            var zipFile = Path.GetDirectoryName(Application.ExecutablePath) + @"\" + String.Format("{0:yyyy-MM-dd_HH-mm-ss.fff}", DateTime.Now) + ".zip";
            using (var zip = new ZipFile())
            {
                zip.AddFile(Path.GetDirectoryName(Application.ExecutablePath) + @"\debug.txt", String.Empty);

                if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\message_signed.xml"))
                {
                    zip.AddFile(Path.GetDirectoryName(Application.ExecutablePath) + @"\message_signed.xml", String.Empty);
                }

                if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + @"\envelope_signed.xml"))
                {
                    zip.AddFile(Path.GetDirectoryName(Application.ExecutablePath) + @"\envelope_signed.xml", String.Empty);
                }

                zip.Save(zipFile);

                File.Delete(Path.GetDirectoryName(Application.ExecutablePath) + @"\debug.txt");
                File.Delete(Path.GetDirectoryName(Application.ExecutablePath) + @"\message_signed.xml");
                File.Delete(Path.GetDirectoryName(Application.ExecutablePath) + @"\envelope_signed.xml");
            }

            // Unlike the 2.0 test, nothing was added to the form, so there is no control to remove
            // or dispose.
            MessageBox.Show("Byl vytvořen soubor\r\n" + zipFile + "\r\nTento soubor prosím odešlete pracovníkům CS.", "Informace", MessageBoxButtons.OK, MessageBoxIcon.Information);
        }

        #endregion
    }
}
