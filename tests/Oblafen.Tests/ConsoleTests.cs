/*
 * Drives the console's main form through ConsoleHost and checks what it shows: the grids in the
 * license container, the product buttons and the dialog messages that were answered. Each test
 * builds a host, creates MainForm and reads each grid by its caption and item name. The host
 * points the key variable at a key file and clears the plug-in's cached configuration. One test
 * sets different UI and regional cultures to check which one resource strings use for numbers.
 * Another writes a patched copy of the installed key to check how item definitions treat special
 * values.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Oblafen.Licensing.KeyDiag;
using Oblafen.ManagementConsole;
using Xunit;

namespace Oblafen.Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void StartShowsTheInstalledKeyHeaderAndEachProduct()
        {
            // The working directory is the temp folder, not the output folder, so the form must
            // still find its files.
            using (var host = new ConsoleHost(workingDir: Path.GetTempPath()))
            {
                Form form = host.CreateMainForm();
                // Grids maps each grid's caption to its rows of name and value, and leaves out
                // rows whose name is empty.
                var grids = ConsoleHost.Grids(ConsoleHost.Find(form, "Pnl_LicenseContainer"));

                // No dialog showed while the form was built, so the installed key loaded without
                // any message.
                Assert.Empty(host.Messages);
                Assert.Equal("OB-2026-0417", grids["License Key Information"]["License Serial Number"]);
                Assert.Equal("Permanent", grids["License Key Information"]["License Type"]);
                Assert.Equal("250", grids["Dispatch Server"]["Maximum Users"]);
                Assert.Equal("20480", grids["Dispatch Server"]["Storage Quota (MB)"]);
                Assert.Equal("Clustered", grids["Dispatch Server"]["Deployment Mode"]);
                Assert.Equal("20", grids["Report Studio"]["Concurrent Reports"]);
                Assert.Equal("Enabled", grids["Export Formats"]["Archive Bundle"]);
                Assert.Equal("1200", grids["Field Agent"]["Field Devices"]);

                var buttons = ConsoleHost.Find(form, "Pnl_ProductBtnContainer").Controls.OfType<Button>().ToList();
                // The button order is not checked, because the texts are sorted before the
                // comparison.
                Assert.Equal(new[] { "Dispatch Server", "Field Agent", "Report Studio" }, buttons.Select(b => b.Text).OrderBy(t => t));
                Assert.All(buttons, b => Assert.NotNull(b.Image));
            }
        }

        [Fact]
        public void ResourceStringsComeInTheDisplayLanguageWithNumbersInTheRegionalFormat()
        {
            // Both cultures are saved here so that the finally block restores them for the tests
            // that run next.
            CultureInfo display = Thread.CurrentThread.CurrentUICulture, regional = Thread.CurrentThread.CurrentCulture;
            try
            {
                Thread.CurrentThread.CurrentUICulture = new CultureInfo("en-US");
                // Under de-DE, 1.5 is written as 1,5. A trailing " 1,5" therefore shows that the
                // argument was formatted with CurrentCulture while the UI culture is en-US.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                foreach (Type resource in new[] { typeof(MainForm).Assembly.GetType("Oblafen.ManagementConsole.Resource"),
                                                  typeof(KeyDiagView).Assembly.GetType("Oblafen.Licensing.KeyDiag.Resource") })
                {
                    // The resource classes are reached by reflection: the static ResManager
                    // property, then the indexer that takes a key and format arguments.
                    object manager = resource.GetProperty("ResManager").GetValue(null);
                    PropertyInfo formatted = resource.GetProperty("Item", new[] { typeof(string), typeof(object[]) });
                    // The key is chosen by the resource type's namespace, one per assembly.
                    string key = resource.Namespace == "Oblafen.ManagementConsole" ? "OblafenConsoleException005" : "RES_PRODUCT_ID";

                    // A trailing full stop is trimmed first, so the text may end with the number
                    // alone or with the number and a period.
                    Assert.EndsWith(" 1,5", ((string)formatted.GetValue(manager, new object[] { key, new object[] { 1.5 } })).TrimEnd('.'));
                }
            }
            finally
            {
                Thread.CurrentThread.CurrentUICulture = display;
                Thread.CurrentThread.CurrentCulture = regional;
            }
        }

        [Fact]
        public void StartWithoutAnInstalledKeyShowsNoValidKey()
        {
            // A null key file removes the key environment variable, so the console starts with no
            // key at all.
            using (var host = new ConsoleHost(keyFile: null))
            {
                Form form = host.CreateMainForm();

                // The only dialog is the no-key message, and no product button is created.
                Assert.Equal(new[] { "No valid license key was found on this machine." }, host.Messages);
                Assert.Empty(ConsoleHost.Find(form, "Pnl_ProductBtnContainer").Controls);
            }
        }

        [Fact]
        public void KeyValuesFollowTheRulesOfTheirItemDefinitions()
        {
            // The key line is "101 " followed by hex byte pairs separated by spaces, and they are
            // parsed into a byte array that can be patched.
            string line = File.ReadLines(Path.Combine(ConsoleHost.OutputDir, "keys", "installed.key")).First(l => l.StartsWith("101 "));
            byte[] key = line.Substring(4).Split(' ').Select(b => Convert.ToByte(b, 16)).ToArray();
            // Each patch writes at an offset from index 34. The trailing comments name the item
            // each patch targets and the rule it triggers.
            const int product = 34;
            key[product] = key[product + 1] = 0xff;                   // Maximum Users: its unlimited value
            key[product + 4] = 0;                                     // Remote Sites: hidden when zero
            key[product + 25] = key[product + 26] = 0;                // Maintenance Expires: none
            key[product + 28] = 7;                                    // Deployment Mode: no such value
            key[product + 29] = 0x04;                                 // options shown when enabled: Advanced Routing
            key[product + 30] = 0x00;                                 // Integrations, all shown: none enabled
            string keyFile = Path.Combine(Path.GetTempPath(), "oblafen-rules.key");
            // BitConverter joins the hex pairs with '-', and these become spaces, so the file
            // keeps the format of the installed key.
            File.WriteAllText(keyFile, "101 " + BitConverter.ToString(key).Replace('-', ' ') + Environment.NewLine);

            using (var host = new ConsoleHost(keyFile))
            {
                var grids = ConsoleHost.Grids(ConsoleHost.Find(host.CreateMainForm(), "Pnl_LicenseContainer"));

                var dispatch = grids["Dispatch Server"];
                Assert.Equal("Unlimited", dispatch["Maximum Users"]);
                Assert.False(dispatch.ContainsKey("Remote Sites"));
                Assert.Equal("No Expiration", dispatch["Maintenance Expires"]);
                Assert.Equal("Unknown", dispatch["Deployment Mode"]);
                // The undefined value shows as Unknown and raises exactly one message, which names
                // both the value and the item.
                Assert.Equal(new[] { "The value 7 of the enumeration Deployment Mode is not defined in the configuration." }, host.Messages);
                // The options grid has no caption, so Grids names it after its panel plus "
                // options". Only the one enabled option is listed.
                Assert.Equal(new[] { "Advanced Routing" }, grids["Dispatch Server options"].Keys);
                // Integrations lists all three of its items even when none is enabled, and each
                // shows as Disabled.
                Assert.Equal(new[] { "Disabled", "Disabled", "Disabled" }, grids["Integrations"].Values);
            }
        }
    }
}
