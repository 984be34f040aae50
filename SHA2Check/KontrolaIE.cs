/*
 * Reads the security settings of every zone through the URL zone manager COM object and shows them
 * in the grid without changing anything. The manager is created first, and if that fails a message
 * box is shown and the grid stays empty. Each zone gets one row with its current template level
 * and one row per action with that action's policy, so the table has zones × (1 + actions) rows.
 * Failed reads become Unknown rather than stopping the loop. The native buffer and the COM object
 * are released in a finally block before the table is bound.
 */
using System;
using System.Data;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SHA2Check
{
    /// <summary>
    /// Formulář pro kontrolu nastavení zón zabezpečení Internet Exploreru
    /// </summary>
    public partial class KontrolaIE : Form
    {
        /// <summary>
        /// HRESULT success value, compared exactly, so any other return, including S_FALSE (1),
        /// counts as a failed read below.
        /// </summary>
        private const int S_OK = 0;

        /// <summary>
        /// IntPtr.Zero as the service provider and 0 for the reserved argument are passed on every
        /// call.
        /// </summary>
        [DllImport("urlmon.dll")]
        private static extern int CoInternetCreateZoneManager(IntPtr pSP, out IInternetZoneManager ppZM, uint dwReserved);

        /// <summary>
        /// Konstruktor
        /// </summary>
        public KontrolaIE()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Načte úroveň zabezpečení a nastavení akcí každé zóny do tabulky. Nic se nemění.
        /// </summary>
        private void KontrolaIE_Load(object sender, EventArgs e)
        {
            IInternetZoneManager zoneManager;
            try
            {
                // ThrowExceptionForHR turns a failing HRESULT into an exception, so one catch
                // covers both a failed HRESULT and a marshalling error.
                Marshal.ThrowExceptionForHR(CoInternetCreateZoneManager(IntPtr.Zero, out zoneManager, 0));
            }
            catch (Exception ex)
            {
                MessageBox.Show("Chyba\r\n\r\n" + ex.Message + "\r\n\r\npři načítání nastavení zón Internet Exploreru.", "Chyba při kontrole nastavení IE", MessageBoxButtons.OK, MessageBoxIcon.Error);
                // Returning here leaves the grid unbound; nothing is allocated yet, so nothing
                // needs freeing.
                return;
            }

            // All three columns are strings, so enum values are shown by their names.
            var dt = new DataTable("MemoryTable");
            dt.Columns.Add("Zóna", typeof(string));
            dt.Columns.Add("Nastavení", typeof(string));
            dt.Columns.Add("Hodnota", typeof(string));

            // GetZoneActionPolicy writes one DWORD policy into this buffer.
            IntPtr policy = Marshal.AllocHGlobal(4);
            // The finally block frees the buffer and releases the manager even when a call throws
            // partway through the loops.
            try
            {
                foreach (UrlZone zone in Enum.GetValues(typeof(UrlZone)))
                {
                    // Size is filled in before the call so the callee knows how large the
                    // structure it writes into is.
                    var attributes = new ZoneAttributes { Size = (uint)Marshal.SizeOf(typeof(ZoneAttributes)) };
                    var attributesOk = zoneManager.GetZoneAttributes((uint)zone, ref attributes) == S_OK;
                    // When the attributes cannot be read, the enum name stands in for the display
                    // name.
                    var zoneName = attributesOk ? attributes.DisplayName : zone.ToString();
                    // A level with no URLTEMPLATE member prints as its number, because
                    // Enum.ToString falls back to the numeric value.
                    dt.Rows.Add(zoneName, "Úroveň zabezpečení", attributesOk ? ((URLTEMPLATE)attributes.TemplateCurrentLevel).ToString() : UrlActionValue.Unknown.ToString());

                    foreach (UrlAction action in Enum.GetValues(typeof(UrlAction)))
                    {
                        // The buffer is read only after S_OK; otherwise it may still hold the
                        // previous action's value. Policies with no UrlActionValue member print as
                        // numbers.
                        var value = zoneManager.GetZoneActionPolicy((uint)zone, (uint)action, policy, 4, (uint)UrlZoneReg.Default) == S_OK ? (UrlActionValue)Marshal.ReadInt32(policy) : UrlActionValue.Unknown;
                        dt.Rows.Add(zoneName, action.ToString(), value.ToString());
                    }
                }
            }
            finally
            {
                Marshal.FreeHGlobal(policy);
                // Drops the runtime wrapper's reference to the COM object.
                Marshal.ReleaseComObject(zoneManager);
            }

            // The DataTable is bound through a DataView.
            dataGridView1.DataSource = new DataView(dt);
        }
    }
}
