using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Windows.Forms;
using System.Xml;
using AxMelneTro;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SHA2Check.Tests
{
    public class MainFormTests
    {
        private static T Field<T>(MainForm form, string name)
        {
            return (T)typeof(MainForm).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
        }

        [Fact]
        public void Start_BuildsMainWindowWithTitleAndEnvelopeMenu()
        {
            using (var form = new MainForm())
            {
                Assert.StartsWith("Diagnostika certifikátů pro použití s SHA-2 (verze ", form.Text);
                Assert.EndsWith($", .NET verze {Environment.Version})", form.Text);

                var testButton = Field<MenuButton>(form, "testButton");
                Assert.Equal("Test podpisu XML", testButton.Text);
                Assert.Equal(new[] { "ECR obálka 2.0", "ECR obálka 3.0" }, testButton.Menu.Items.Cast<ToolStripItem>().Select(x => x.Text));

                typeof(Button).GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(testButton, new object[] { EventArgs.Empty });
                Assert.True(testButton.Menu.Visible);
                testButton.Menu.Close();
            }
        }

        [Fact]
        public void CertificateStatus_ColoursByKeyAndKeyFile()
        {
            var withKey = new X509Certificate2(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data", "test.pfx"), "test");
            var withoutKey = new X509Certificate2(withKey.RawData);
            var emptyKeyDirectory = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName())).FullName;

            using (var form = new MainForm())
            {
                typeof(MainForm).GetField("PrivateKeyDirectory", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, emptyKeyDirectory);
                var getBrush = typeof(MainForm).GetMethod("GetBrushForCurrentCertificate", BindingFlags.NonPublic | BindingFlags.Instance);

                Assert.Same(Brushes.DarkGray, getBrush.Invoke(form, new object[] { withoutKey }));
                Assert.Same(Brushes.DarkOrange, getBrush.Invoke(form, new object[] { withKey }));
            }
            Directory.Delete(emptyKeyDirectory);
        }

        [Theory]
        [InlineData("SHA2Check.xml.ecrobalka.xml", "http://www.cs.mfcr.cz/schemas/EcrObalka/V_2.0", "/ecr:EcrObalka/ecr:XmlZprava/ecr:Data")]
        [InlineData("SHA2Check.xml.ecrenvelope.xml", "http://www.cs.mfcr.cz/schemas/EcrEnvelope/V_3.0", "/ecr:EcrEnvelope/ecr:XmlMessage/ecr:Data")]
        public void Envelope_TemplateTakesSignedMessageInData(string template, string ns, string xpath)
        {
            var program = typeof(MainForm).Assembly;
            var message = new XmlDocument { XmlResolver = null, PreserveWhitespace = true };
            using (var reader = new StreamReader(program.GetManifestResourceStream("SHA2Check.xml.zprava.xml")))
            {
                message.LoadXml(reader.ReadToEnd());
            }

            var envelope = new XmlDocument { XmlResolver = null, PreserveWhitespace = true };
            var nsmgr = new XmlNamespaceManager(envelope.NameTable);
            nsmgr.AddNamespace("ecr", ns);
            envelope.Load(program.GetManifestResourceStream(template));

            var data = (XmlElement)envelope.DocumentElement.SelectSingleNode(xpath, nsmgr);
            data.AppendChild(envelope.ImportNode(message.DocumentElement, true));

            Assert.Equal(message.DocumentElement.OuterXml, envelope.SelectSingleNode(xpath, nsmgr).LastChild.OuterXml);
        }

        [Fact]
        public void SigningControlWrapper_RefusesCallsBeforeControlIsAttached()
        {
            var control = new AxAlreLorXSignAX();

            Assert.Throws<AxHost.InvalidActiveXStateException>(() => control.Sign("<Zprava/>"));
            Assert.Throws<AxHost.InvalidActiveXStateException>(() => control.SignedXml);
        }
    }
}
