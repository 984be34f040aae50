using System;
using System.Windows.Forms;
using System.IO;
using System.Diagnostics;

namespace SHA2Check
{
    /// <summary>
    /// Formulář pro opravu PFX souboru certifikátu (předělání CSP na Microsoft Enhanced RSA and AES Cryptographic Provider)
    /// </summary>
    public partial class RepairPFX : Form
    {
        /// <summary>
        /// Konstruktor
        /// </summary>
        public RepairPFX()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Zobrazit heslo
        /// </summary>
        private void showPasswordCb_CheckedChanged(object sender, EventArgs e)
        {
            //zobraz heslo
            passwordTb.PasswordChar = showPasswordCb.Checked ? '\0' : '*';
        }

        /// <summary>
        /// vyber PFX souboru
        /// </summary>
        private void readPfxFileBtn_Click(object sender, EventArgs e)
        {
            //dialog na výběr PFX souboru
            if (ofDialog.ShowDialog() == DialogResult.OK)
            {
                pfxFileNameTb.Text = ofDialog.FileName;
            }
        }

        /// <summary>
        /// Oprav PFX soubor
        /// </summary>
        private void repairBtn_Click(object sender, EventArgs e)
        {
            //kontrola zadání PFX souboru
            if (pfxFileNameTb.Text == "" || !File.Exists(pfxFileNameTb.Text))
            {
                MessageBox.Show("Nebyl zadán název souboru, nebo PFX soubor, který se má opravit, neexistuje!");
                pfxFileNameTb.Focus();
                return;
            }

            //kontrola hesla
            if (passwordTb.Text == "")
            {
                MessageBox.Show("Nebylo zadáno heslo k PFX souboru!");
                passwordTb.Focus();
                return;
            }

            //zjistit cestu, prostření k OpenSSL
            string batFileName = Path.GetDirectoryName(Application.ExecutablePath) + "\\openssl\\runOpenSSL.cmd";
            //zjistit název PFX souboru
            string pfxOutputFile = Path.GetDirectoryName(pfxFileNameTb.Text) + "\\" +
                Path.GetFileNameWithoutExtension(pfxFileNameTb.Text) + "_oprava_csp_" +
                (winVistaRB.Checked ? "vista_a_novejsi_" : "windows_xp_") + string.Format("{0:yyyy-MM-dd_HH-mm-ss.fff}", DateTime.Now) + ".pfx";

            //připravit Batch pro volání OpenSSL
            // The password is never written to the script; both openssl calls read it through
            // env:PFX_PASSWORD. The first call's unencrypted PEM output is piped straight into the
            // export call, so it is never saved to a file.
            string batParams = string.Format("@echo off\r\n" +
                    "openssl pkcs12 -in \"{0}\" -password env:PFX_PASSWORD -nodes|" +
                    "openssl pkcs12 -export -password env:PFX_PASSWORD -out \"{1}\" -CSP \"Microsoft Enhanced RSA and AES Cryptographic Provider{2}\""
                , pfxFileNameTb.Text.Replace("%", "%%"), pfxOutputFile.Replace("%", "%%"), winVistaRB.Checked?"":" (Prototype)");

            // The pause keeps the console open so openssl error messages can be read.
            if (leaveWindowOpenCb.Checked)
            {
                batParams += "\r\n" +
                        "echo Stisknete libovolnou klavesu pro ukonceni\r\n" +
                        " pause>nul";
            
            }

            // This overwrites runOpenSSL.cmd beside openssl each time; the process below runs it
            // by name from that working directory. cmd reads the script in the OEM code page, and
            // a percent sign in a path is doubled above so cmd does not expand it.
            File.WriteAllText(batFileName, batParams, System.Text.Encoding.GetEncoding(System.Globalization.CultureInfo.CurrentCulture.TextInfo.OEMCodePage));

            //konfigurace spuštění BAT souboru pro otevření OpenSSL
            ProcessStartInfo startInfo = new ProcessStartInfo("runOpenSSL.cmd")
            {
                WorkingDirectory = Path.GetDirectoryName(Application.ExecutablePath) + "\\openssl\\"
            };
            //heslo se předává přes proměnnou prostředí
            Environment.SetEnvironmentVariable("PFX_PASSWORD", passwordTb.Text);
            //spuštění
            Process process = Process.Start(startInfo);

            //čekání na ukončení zpracování a zavření
            process.WaitForExit();
            process.Dispose();
            // Cleared only after the script exits. If Process.Start throws, the variable stays set
            // in this process.
            Environment.SetEnvironmentVariable("PFX_PASSWORD", null);

            //označení v případě chyby
            FileInfo pfxFile = new FileInfo(pfxOutputFile);
            bool isError = false;
            // openssl may leave no output file at all, for example after a wrong password, or an
            // empty one.
            if (!pfxFile.Exists || pfxFile.Length == 0)
            {
                MessageBox.Show("Nastala chyba při opravě PFX souboru. Bylo zadáno správné heslo?" + (leaveWindowOpenCb.Checked ? "" : "\r\nZaškrtněte \"Nezavírat okno\" a zkuste opravu certifikátu spustit znovu."), "Chyba", MessageBoxButtons.OK, MessageBoxIcon.Error);
                //smazat neplatný soubor
                File.Delete(pfxOutputFile);
                isError = true;
            }

            if (!isError)
            {//informování o úspěchu, smazání dočasných souborů
                MessageBox.Show(string.Format("Opravený certifikát byl uložen do souboru {0}.\r\n"+
                    "\r\n"+
                    "Naimportujte certifikát do úložiště osobních certifikátů standardními prostředky a poté znovu spusťe tento program pro ověření správně nastaveného CSP v certifikátu.",pfxOutputFile) , "Informace", MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            //smaž dočasné BAT soubory
            File.Delete(batFileName);
        }
    }
}
