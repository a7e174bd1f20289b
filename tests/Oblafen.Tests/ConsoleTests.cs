using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace Oblafen.Tests
{
    public class ConsoleTests
    {
        [Fact]
        public void StartShowsTheInstalledKeyHeaderAndEachProduct()
        {
            using (var host = new ConsoleHost())
            {
                Form form = host.CreateMainForm();
                var grids = ConsoleHost.Grids(ConsoleHost.Find(form, "Pnl_LicenseContainer"));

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
                Assert.Equal(new[] { "Dispatch Server", "Field Agent", "Report Studio" }, buttons.Select(b => b.Text).OrderBy(t => t));
                Assert.All(buttons, b => Assert.NotNull(b.Image));
            }
        }

        [Fact]
        public void StartWithoutAnInstalledKeyShowsNoValidKey()
        {
            using (var host = new ConsoleHost(keyFile: null))
            {
                Form form = host.CreateMainForm();

                Assert.Equal(new[] { "No valid license key was found on this machine." }, host.Messages);
                Assert.Empty(ConsoleHost.Find(form, "Pnl_ProductBtnContainer").Controls);
            }
        }
    }
}
