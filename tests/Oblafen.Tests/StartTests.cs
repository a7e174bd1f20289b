/*
 * Starts the console through Main or MainForm with changed files and checks the dialog messages
 * and the files it writes. Main is private and static, so it is called by reflection with
 * command-line arguments. The /saveToXml switch exports the key summary without showing the
 * window. The other tests hide or replace configuration files through ConsoleHost, whose Dispose
 * puts them back, and then match the recorded dialog text against the expected message and
 * bracketed code. After Main quits on an error, ConsumeQuitMessage drains the pending quit so that
 * it can't end the next modal loop.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;
using System.Xml;
using Oblafen.ManagementConsole;
using Xunit;

namespace Oblafen.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Every plug-in configuration error message begins with this line and a newline.
        /// </summary>
        private const string GeneralStatement = "The license viewer could not complete the operation:";

        private static void RunMain(params string[] args)
        {
            // Main takes a string array, so args is wrapped as the single element of the argument
            // array.
            typeof(MainForm).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { args });
        }

        [Fact]
        public void SaveToXmlSwitchExportsTheKeyWithoutShowingTheWindow()
        {
            string export = Path.Combine(Path.GetTempPath(), "oblafen-export.xml");
            string defaultExport = Path.Combine(ConsoleHost.OutputDir, "OblafenLicenseExport.xml");
            File.Delete(export);
            // Both export files are deleted first, so any file that loads afterwards was written
            // by these runs.
            File.Delete(defaultExport);
            using (var host = new ConsoleHost())
            {
                RunMain("/saveToXml=" + export);
                // The plug-in caches its configuration once per process, so it is cleared before
                // the second run.
                ConsoleHost.ResetPlugin();
                // The switch name is matched without regard to case. An empty value writes
                // OblafenLicenseExport.xml to the output folder, which is also the working
                // directory here.
                RunMain("/SAVETOXML=");

                Assert.Empty(host.Messages);
                // Neither run left a visible MainForm.
                Assert.Empty(Application.OpenForms.OfType<MainForm>().Where(f => f.Visible));
            }
            foreach (string file in new[] { export, defaultExport })
            {
                var summary = new XmlDocument();
                summary.Load(file);
                // The header's values sit under LicenseSummary/KeyLicense as Name and Value pairs.
                // Each product's KeyLicense is found through its Header caption.
                Assert.Equal("OB-2026-0417", summary.SelectSingleNode("/LicenseSummary/KeyLicense/*[Name='License Serial Number']/Value").InnerText);
                Assert.Equal("250", summary.SelectSingleNode("//KeyLicense[Header/Caption='Dispatch Server']/*[Name='Maximum Users']/Value").InnerText);
            }
            File.Delete(defaultExport);
        }

        [Fact]
        public void ExpiredProductIsReportedOnceAndLeftOut()
        {
            using (var host = new ConsoleHost("expired.key"))
            {
                Form form = host.CreateMainForm();

                // The expired product gives one message, and it has neither a grid nor a button.
                Assert.Equal(new[] { "One or more product licenses have expired; they are not shown." }, host.Messages);
                var grids = ConsoleHost.Grids(ConsoleHost.Find(form, "Pnl_LicenseContainer"));
                Assert.DoesNotContain("Field Agent", grids.Keys);
                Assert.Contains("Report Studio", grids.Keys);
                Assert.DoesNotContain("Field Agent", ConsoleHost.Find(form, "Pnl_ProductBtnContainer").Controls.Cast<Control>().Select(b => b.Text));
            }
        }

        [Fact]
        public void EncryptedHeaderAndProductDefinitionAreReadLikePlainOnes()
        {
            using (var host = new ConsoleHost())
            {
                foreach (string file in new[] { "hdrcfg.xml", Path.Combine("ConfigFiles", "101.xml") })
                {
                    byte[] plain = File.ReadAllBytes(Path.Combine(ConsoleHost.OutputDir, file));
                    // The plain bytes are protected for the current user with no entropy and
                    // wrapped in an encryptedData root. DataProtection reads that shape back with
                    // the same scope and null entropy.
                    byte[] secret = ProtectedData.Protect(plain, null, DataProtectionScope.CurrentUser);
                    host.Replace(file, "<encryptedData>" + Convert.ToBase64String(secret) + "</encryptedData>");
                }

                Form form = host.CreateMainForm();

                // The encrypted files load with no message and give the same values as the plain
                // ones.
                Assert.Empty(host.Messages);
                var grids = ConsoleHost.Grids(ConsoleHost.Find(form, "Pnl_LicenseContainer"));
                Assert.Equal("OB-2026-0417", grids["License Key Information"]["License Serial Number"]);
                Assert.Equal("250", grids["Dispatch Server"]["Maximum Users"]);
            }
        }

        [Theory]
        [InlineData("hdrcfg.xml", null, "The header configuration file", "KeyDiagException:4]")]
        [InlineData("ConfigFiles", null, "The product key definition folder", "KeyDiagException:6]")]
        [InlineData("ConfigFiles/102.xml", "type=\"text\"", "The configuration PRODUCT_102 does not match its schema:", "KeyDiagException:9]")]
        public void ConfigErrorsShowTheCodedMessage(string file, string breakage, string message, string code)
        {
            using (var host = new ConsoleHost())
            {
                string path = Path.Combine(ConsoleHost.OutputDir, file);
                // With no breakage the file or folder is hidden. Otherwise every type="string" in
                // the file is replaced, so that it no longer matches its schema.
                if (breakage == null) host.Hide(file);
                else host.Replace(file, File.ReadAllText(path).Replace("type=\"string\"", breakage));

                host.CreateMainForm();

                // Single fails unless exactly one dialog showed. Its text must start with the
                // general line and contain both the detail and the bracketed code.
                string shown = Assert.Single(host.Messages);
                Assert.StartsWith(GeneralStatement + Environment.NewLine, shown);
                Assert.Contains(message, shown);
                Assert.Contains(code, shown);
            }
        }

        [Theory]
        [InlineData(false, "The configuration file {0}\\AppConfig.xml was not found.", "ConsoleConfigException:4] ")]
        [InlineData(true, "The configuration does not match the schema {0}\\AppConfig.xsd:", "ConsoleConfigException:8] ")]
        public void AppConfigErrorsEndInTheConsoleConfigMessageChain(bool brokenSchema, string message, string code)
        {
            string dir = ConsoleHost.OutputDir;
            using (var host = new ConsoleHost())
            {
                if (brokenSchema)
                {
                    // maximized="yes" takes the place of "0", so the schema check of AppConfig.xml
                    // fails.
                    host.Replace("AppConfig.xml", File.ReadAllText(Path.Combine(dir, "AppConfig.xml")).Replace("maximized=\"0\"", "maximized=\"yes\""));
                }
                else host.Hide("AppConfig.xml");

                RunMain();
                // Main ended with Application.Exit, and the quit message it left is drained before
                // the next test.
                ConsumeQuitMessage();

                Assert.Equal(2, host.Messages.Count);
                // {0} is replaced by the output folder, because the messages name the files by
                // their full path.
                Assert.StartsWith(string.Format(message, dir), host.Messages[0]);
                Assert.EndsWith(code, host.Messages[0]);
                // The second message repeats the first, followed by a newline, a line of ten
                // dashes and another newline.
                Assert.Equal(host.Messages[0] + Environment.NewLine + "----------" + Environment.NewLine, host.Messages[1]);
            }
        }

        /// <summary>Main's Application.Exit leaves a quit message that would end the next modal loop at once.</summary>
        private static void ConsumeQuitMessage()
        {
            // A pending quit message ends this dialog's loop at once and is used up. Otherwise the
            // timer closes the form after 100 ms, so ShowDialog returns either way.
            using (var form = new Form())
            using (var timer = new System.Windows.Forms.Timer { Interval = 100 })
            {
                timer.Tick += (sender, e) => form.Close();
                timer.Start();
                form.ShowDialog();
            }
        }
    }
}
