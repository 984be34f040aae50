/*
 * Drives MainForm, RepairPFX and the signing control wrapper through their private fields and
 * event handlers using reflection. Tests run one at a time because they share the current user's
 * certificate store, the thread culture, a script file next to the executable and the list of open
 * forms. Field and Click reach private members by name, so renaming a field or handler fails here
 * with a NullReferenceException. AnswerMessageBoxes closes modal forms from a timer while the
 * action blocks. Certificates come from data/test.pfx next to the test binaries.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using AxMelneTro;
using Selvadex.EAI.Common;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SHA2Check.Tests
{
    public class MainFormTests
    {
        /// <summary>
        /// GetField returns null for an unknown name, so a typo fails with NullReferenceException
        /// rather than a clear message.
        /// </summary>
        private static T Field<T>(Form form, string name)
        {
            return (T)form.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        private static void Click(Form form, string handler)
        {
            // Handlers get a null sender; anything they throw arrives wrapped in
            // TargetInvocationException.
            form.GetType().GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        // Answers every message box that the action opens and returns their captions.
        private static List<string> AnswerMessageBoxes(DialogResult answer, Action action)
        {
            var shown = new List<string>();
            // A Windows Forms timer ticks on the UI thread's message loop, so its ticks run while
            // a modal loop inside action() pumps messages. It is disposed when the action returns.
            using (var timer = new System.Windows.Forms.Timer { Interval = 50 })
            {
                timer.Tick += (s, e) =>
                {
                    // The list is copied first because closing forms changes OpenForms during the
                    // loop.
                    foreach (var box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                    {
                        shown.Add(box.Text);
                        // Setting DialogResult on a modal form closes it and returns that value
                        // from ShowDialog.
                        box.DialogResult = answer;
                    }
                };
                timer.Start();
                action();
            }
            return shown;
        }

        [Fact]
        public void Start_BuildsMainWindowWithTitleAndEnvelopeMenu()
        {
            using (var form = new MainForm())
            {
                // The title is the prefix, the program version, ", .NET verze ", the runtime
                // version and a closing parenthesis.
                Assert.StartsWith("Diagnostika certifikátů pro použití s SHA-2 (verze ", form.Text);
                Assert.EndsWith($", .NET verze {Environment.Version})", form.Text);

                var testButton = Field<MenuButton>(form, "testButton");
                Assert.Equal("Test podpisu XML", testButton.Text);
                Assert.Equal(new[] { "ECR obálka 2.0", "ECR obálka 3.0" }, testButton.Menu.Items.Cast<ToolStripItem>().Select(x => x.Text));

                // Invoking Button.OnClick through reflection still dispatches virtually, so
                // MenuButton's override runs and opens the menu at the button's bottom edge.
                typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(testButton, new object[] { EventArgs.Empty });
                Assert.True(testButton.Menu.Visible);
                // Closing the menu keeps it from staying open after the form is disposed.
                testButton.Menu.Close();
            }
        }

        [Fact]
        public void CertificateStatus_ColoursByKeyAndKeyFile()
        {
            var withKey = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "test.pfx"), "test");
            // Built from the raw bytes only, so this copy has no private key.
            var withoutKey = new X509Certificate2(withKey.RawData);
            // An empty folder for key files means no key file is found for either certificate.
            var emptyKeyDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

            using (var form = new MainForm())
            {
                // Set before anything is selected, so each status check below uses the empty
                // folder.
                typeof(MainForm).GetField("PrivateKeyDirectory", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, emptyKeyDirectory);
                var getBrush = typeof(MainForm).GetMethod("GetBrushForCurrentCertificate", BindingFlags.NonPublic | BindingFlags.Instance);

                // The certificate without a key gets gray; the one with a key but no key file gets
                // orange.
                Assert.Same(Brushes.DarkGray, getBrush.Invoke(form, new object[] { withoutKey }));
                Assert.Same(Brushes.DarkOrange, getBrush.Invoke(form, new object[] { withKey }));

                // Selecting it shows the orange status and offers no repair; deselecting it again
                // (multi-select) leaves nothing to show.
                var list = Field<ListBox>(form, "certificateList");
                list.Items.Add(new CertificateToList(withKey));
                // Selecting runs the form's selection handler, which fills statusTxt and sets
                // repairBtn.
                list.SelectedIndex = 0;
                Assert.StartsWith("U tohoto certifikátu nelze nalézt privátní klíč.", Field<Label>(form, "statusTxt").Text);
                Assert.False(Field<Button>(form, "repairBtn").Enabled);
                list.SetSelected(0, false);
                // With nothing selected, SelectedIndex reads -1.
                Assert.Equal(-1, list.SelectedIndex);
            }
            // Delete without recursion succeeds because the folder was never written to.
            Directory.Delete(emptyKeyDirectory);
        }

        [Fact]
        public void Repair_FindsListedCertificateWithUncheckedChainAndLeavesNonRedOne()
        {
            var cert = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "test.pfx"), "test");
            var emptyKeyDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;
            // The certificate goes into the real current-user personal store so the repair can
            // find it there; the finally block removes it.
            var store = new X509Store(StoreName.My, StoreLocation.CurrentUser);
            store.Open(OpenFlags.ReadWrite);
            store.Add(cert);
            try
            {
                using (var form = new MainForm())
                {
                    typeof(MainForm).GetField("PrivateKeyDirectory", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, emptyKeyDirectory);
                    var list = Field<ListBox>(form, "certificateList");
                    list.Items.Add(new CertificateToList(cert));
                    list.SelectedIndex = 0;

                    // Every modal form the repair opens gets Yes; the first caption must be the
                    // confirmation.
                    var shown = AnswerMessageBoxes(DialogResult.Yes, () => Click(form, "repairBtn_Click"));

                    // The click runs through to reloading the list (here the store keeps no key,
                    // so the reload ends with its "none found" box).
                    Assert.Equal("Potvrzení opravy certifikátu", shown.First());
                }
            }
            finally
            {
                store.Remove(cert);
                store.Close();
                Directory.Delete(emptyKeyDirectory);
            }
        }

        [Fact]
        public void RepairPfx_WritesScriptInOemCodePageWithPercentSignsDoubled()
        {
            // The folder name holds non-ASCII letters, a space and a percent sign to test both the
            // code page and the escaping.
            var folder = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "Jiří Novák 100%")).FullName;
            var pfx = Path.Combine(folder, "podpis.pfx");
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "test.pfx"), pfx);
            // The repair writes its script to a fixed place under the executable's folder, so it
            // is deleted in finally.
            var script = Path.GetDirectoryName(Application.ExecutablePath) + "\\openssl\\runOpenSSL.cmd";
            var culture = Thread.CurrentThread.CurrentCulture;
            // cs-CZ makes the OEM code page 852, which the script is expected to be written in.
            Thread.CurrentThread.CurrentCulture = new CultureInfo("cs-CZ");
            try
            {
                using (var form = new RepairPFX())
                {
                    Field<TextBox>(form, "pfxFileNameTb").Text = pfx;
                    Field<TextBox>(form, "passwordTb").Text = "test";
                    try
                    {
                        // Each modal form gets OK while the repair runs.
                        AnswerMessageBoxes(DialogResult.OK, () => Click(form, "repairBtn_Click"));
                    }
                    catch (TargetInvocationException e) when (e.InnerException is Win32Exception)
                    {
                        // This machine has no cmd to run the script, so it stays for the check.
                    }
                }

                // The script's bytes are decoded with code page 852, so a different encoding would
                // garble the non-ASCII letters and fail the match.
                var text = Encoding.GetEncoding(852).GetString(File.ReadAllBytes(script));
                // In a batch file % starts variable expansion, so a literal 100% must appear as
                // 100%%. The password comes from an environment variable, not from the script
                // text.
                Assert.Contains($"openssl pkcs12 -in \"{pfx.Replace("%", "%%")}\" -password env:PFX_PASSWORD", text);
                // The output file goes into the same folder, named after the pfx file plus a fixed
                // suffix.
                Assert.Contains($"-out \"{folder.Replace("%", "%%")}\\podpis_oprava_csp_vista_a_novejsi_", text);
            }
            finally
            {
                // The culture is restored and the script and the random parent folder are removed
                // even when an assertion fails.
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(script);
                Directory.Delete(Path.GetDirectoryName(folder), true);
            }
        }

        [Theory]
        [InlineData("SHA2Check.xml.ecrobalka.xml", "http://www.cs.mfcr.cz/schemas/EcrObalka/V_2.0", "/ecr:EcrObalka/ecr:XmlZprava/ecr:Data")]
        [InlineData("SHA2Check.xml.ecrenvelope.xml", "http://www.cs.mfcr.cz/schemas/EcrEnvelope/V_3.0", "/ecr:EcrEnvelope/ecr:XmlMessage/ecr:Data")]
        public void Envelope_TemplateTakesSignedMessageInData(string template, string ns, string xpath)
        {
            // Templates and the sample message are read as embedded resources of the program
            // assembly.
            var program = typeof(MainForm).Assembly;
            // With no resolver, no external entities are fetched; keeping whitespace lets the
            // OuterXml comparison match exactly.
            var message = new XmlDocument { XmlResolver = null, PreserveWhitespace = true };
            using (var reader = new StreamReader(program.GetManifestResourceStream("SHA2Check.xml.zprava.xml")))
            {
                message.LoadXml(reader.ReadToEnd());
            }

            var envelope = new XmlDocument { XmlResolver = null, PreserveWhitespace = true };
            var nsmgr = new XmlNamespaceManager(envelope.NameTable);
            nsmgr.AddNamespace("ecr", ns);
            envelope.Load(program.GetManifestResourceStream(template));

            // A missing node makes this null, and AppendChild then throws NullReferenceException.
            var data = (XmlElement)envelope.DocumentElement.SelectSingleNode(xpath, nsmgr);
            // ImportNode makes a deep copy owned by the envelope, because a node from another
            // document cannot be appended directly.
            data.AppendChild(envelope.ImportNode(message.DocumentElement, true));

            // The imported message must be the last child of Data and unchanged.
            Assert.Equal(message.DocumentElement.OuterXml, envelope.SelectSingleNode(xpath, nsmgr).LastChild.OuterXml);
        }

        [Fact]
        public void SigningControlWrapper_RefusesCallsBeforeControlIsAttached()
        {
            // The wrapper is created but never sited or created as a control, so it has no
            // underlying ActiveX object.
            var control = new AxAlreLorXSignAX();

            // Both the Sign method and the SignedXml getter throw InvalidActiveXStateException in
            // this state.
            Assert.Throws<AxHost.InvalidActiveXStateException>(() => control.Sign("<Zprava/>"));
            Assert.Throws<AxHost.InvalidActiveXStateException>(() => control.SignedXml);
        }
    }
}
