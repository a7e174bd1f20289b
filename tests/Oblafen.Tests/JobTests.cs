/*
 * Exercises the toolbar and product buttons of a MainForm: filtering to one product, returning to
 * the summary, saving an HTML report, printing, comparing with an update key, the About dialog and
 * saving window settings on close. ConsoleHost's timer answers modal dialogs. Answer either
 * chooses a file or cancels, and any dialog it doesn't handle gets OK and is recorded in Messages.
 * PagePrinter derives from the console's print document and calls its begin, page and end handlers
 * itself, so each page can be checked pixel by pixel on a bitmap.
 */
using System;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Oblafen.Licensing.KeyDiag;
using Oblafen.ManagementConsole;
using Xunit;

namespace Oblafen.Tests
{
    public class JobTests
    {
        /// <summary>
        /// Looks only among the form's direct children, and returns null when none of them has the
        /// name.
        /// </summary>
        private static Button ToolbarButton(Form form, string name)
        {
            return (Button)form.Controls[name];
        }

        private static Control Container(Form form)
        {
            return ConsoleHost.Find(form, "Pnl_LicenseContainer");
        }

        [Fact]
        public void ProductButtonShowsTheHeaderAndThatProductAlone()
        {
            using (var host = new ConsoleHost())
            {
                Form form = host.CreateMainForm();
                // PerformClick raises Click only on a control that can be selected, so the form
                // must be visible first.
                form.Show();
                // Single throws unless exactly one product button carries this text.
                Button product = ConsoleHost.Find(form, "Pnl_ProductBtnContainer").Controls.OfType<Button>().Single(b => b.Text == "Report Studio");

                product.PerformClick();

                // The keys must come in this order: the header first, then the chosen product, its
                // Options grid and its Export Formats grid. No other product may appear.
                Assert.Equal(new[] { "License Key Information", "Report Studio", "Options", "Export Formats" }, ConsoleHost.Grids(Container(form)).Keys);
                // The chosen product's button is highlighted with the ActiveBorder colour.
                Assert.Equal(SystemColors.ActiveBorder, product.BackColor);
            }
        }

        [Fact]
        public void SummaryShowsEveryProductAgainAndClearsTheHighlight()
        {
            using (var host = new ConsoleHost())
            {
                Form form = host.CreateMainForm();
                form.Show();
                Button product = ConsoleHost.Find(form, "Pnl_ProductBtnContainer").Controls.OfType<Button>().Single(b => b.Text == "Field Agent");
                product.PerformClick();

                ToolbarButton(form, "Btn_Summary").PerformClick();

                // After Summary the container holds four children again, and the Dispatch Server
                // grid is back although the filter had left it out.
                Assert.Equal(4, Container(form).Controls.Count);
                Assert.Contains("Dispatch Server", ConsoleHost.Grids(Container(form)).Keys);
                // Summary also sets the highlighted button back to White.
                Assert.Equal(Color.White, product.BackColor);
            }
        }

        [Fact]
        public void SaveWritesTheShownReportAsAnHtmlPage()
        {
            string report = Path.Combine(Path.GetTempPath(), "oblafen-report.html");
            // The old report is deleted first, so a file that loads later must have been written
            // by this run.
            File.Delete(report);
            using (var host = new ConsoleHost())
            {
                Form form = host.CreateMainForm();
                form.Show();
                // The save dialog is answered by typing the report path and pressing Save.
                host.Answer = ConsoleHost.ChooseFile(report);

                ToolbarButton(form, "Btn_Save").PerformClick();

                // No other dialog showed, so saving raised no error.
                Assert.Empty(host.Messages);
            }
            var html = new XmlDocument();
            // The report is loaded after the host has closed its forms. XmlDocument accepts only
            // well-formed markup, so the HTML must also parse as XML.
            html.Load(report);
            Assert.Equal("html", html.DocumentElement.Name);
            var captions = html.SelectNodes("//table/caption").Cast<XmlNode>().Select(c => c.InnerText).ToList();
            Assert.Equal("License Key Information", captions[0]);
            Assert.Subset(captions.ToHashSet(), new[] { "Field Agent", "Report Studio", "Dispatch Server", "Options", "Export Formats", "Integrations" }.ToHashSet());
            // Rows are found by the text of their name cell, and the value is the second cell.
            XmlNode serial = html.SelectSingleNode("//tr[td='License Serial Number']");
            Assert.Equal("OB-2026-0417", serial.ChildNodes[1].InnerText);
            // The Key Format Version row carries a background colour, while the serial number row
            // has no bgcolor attribute at all.
            Assert.Equal("#e5ecf3", html.SelectSingleNode("//tr[td='Key Format Version']/@bgcolor").Value);
            Assert.Null(serial.Attributes["bgcolor"]);
        }

        [Fact]
        public void PrintDrawsTheShownKeyPageByPage()
        {
            using (var host = new ConsoleHost())
            {
                Form form = host.CreateMainForm();
                // The printer reads the container's controls straight from the form, without
                // showing it.
                var document = new PagePrinter { Controls = Container(form).Controls };
                // The same margin applies on every side. Item names are looked for in the first
                // 100 pixels inside it, and item values from 150 pixels on.
                const int left = 100;

                // A 600×500 page with a margin of 100 gives margin bounds at (100,100), 400 wide
                // and 300 high.
                document.PrintPages(new Size(600, 500), left);

                // The installed key needs more than two pages, and every page must hold both names
                // and values.
                Assert.True(document.Pages.Count > 2);
                Assert.All(document.Pages, page => Assert.True(PagePrinter.Inked(page, left, left + 100), "no item names"));
                Assert.All(document.Pages, page => Assert.True(PagePrinter.Inked(page, left + 150, page.Width), "no item values"));
            }

            // Products of one item each: a product that would begin below the page's end goes on the next page.
            var products = new System.Collections.Generic.List<Control>();
            // Twelve panels are built, each with one grid captioned "Product 1" to "Product 12"
            // that has one item row.
            for (int i = 1; i <= 12; i++)
            {
                var table = new DataTable();
                table.Columns.Add("ItemName");
                table.Columns.Add("ItemValue");
                table.Rows.Add("Maximum Users", i.ToString());
                var product = new Panel();
                product.Controls.Add(new DataGrid { CaptionText = "Product " + i, DataSource = table });
                products.Add(product);
            }
            var run = new PagePrinter { Controls = products };

            run.PrintPages(new Size(600, 500), 100);

            Assert.True(run.Pages.Count > 3);
            // The margin bounds end at y = 500 − 100 = 400, so nothing dark may appear from that
            // row down on any page.
            Assert.All(run.Pages, page => Assert.False(PagePrinter.Inked(page, 0, page.Width, 400), "drawn in the bottom margin"));
        }

        [Fact]
        public void CompareShowsTheUpdateKeyBesideTheCurrentKeyUntilCurrentKey()
        {
            using (var host = new ConsoleHost())
            {
                Form form = host.CreateMainForm();
                form.Show();
                Button compare = ToolbarButton(form, "Btn_Compare");
                // The update key has the installed key's serial number, so the comparison is
                // accepted.
                host.Answer = ConsoleHost.ChooseFile(Path.Combine(ConsoleHost.OutputDir, "keys", "update-same-serial.plic"));

                // The first click opens the file dialog, and Answer picks the update key, which is
                // shown in its own container.
                compare.PerformClick();

                Control update = ConsoleHost.Find(form, "Pnl_LicenseUpdateContainer");
                // The update key shows 2500 Field Devices against the installed 1200, which shows
                // that the two containers hold different keys.
                Assert.Equal("2500", ConsoleHost.Grids(update)["Field Agent"]["Field Devices"]);
                Assert.Equal("1200", ConsoleHost.Grids(Container(form))["Field Agent"]["Field Devices"]);
                Assert.Equal("Current Key", compare.Text);
                // While the keys are compared, the button reads Current Key and Save, Print and
                // Summary are disabled.
                Assert.All(new[] { "Btn_Save", "Btn_Print", "Btn_Summary" }, name => Assert.False(ToolbarButton(form, name).Enabled));

                // The second click ends the comparison. The update container is removed and the
                // button text and disabled buttons are restored.
                compare.PerformClick();

                Assert.Empty(form.Controls.Find("Pnl_LicenseUpdateContainer", true));
                Assert.Equal("Compare", compare.Text);
                Assert.All(new[] { "Btn_Save", "Btn_Print", "Btn_Summary" }, name => Assert.True(ToolbarButton(form, name).Enabled));
                Assert.Empty(host.Messages);
            }
        }

        [Theory]
        [InlineData("update-other-serial.plic", "The update file did not match the license key that was found.")]
        [InlineData(null, null)]
        public void CompareWithAnotherSerialOrCancelLeavesTheConsoleAsItWas(string updateKey, string message)
        {
            using (var host = new ConsoleHost())
            {
                Form form = host.CreateMainForm();
                form.Show();
                Button compare = ToolbarButton(form, "Btn_Compare");
                // With no update key, Answer cancels only the dialog whose title is Open. Any
                // other modal form still gets the default OK and is recorded.
                host.Answer = updateKey != null
                    ? ConsoleHost.ChooseFile(Path.Combine(ConsoleHost.OutputDir, "keys", updateKey))
                    : dialog => { if (dialog.Text != "Open") return false; dialog.DialogResult = DialogResult.Cancel; return true; };

                compare.PerformClick();

                // Another serial number gives exactly one mismatch message. Cancelling gives none.
                Assert.Equal(message == null ? new string[0] : new[] { message }, host.Messages);
                Assert.Equal("Compare", compare.Text);
                Assert.True(ToolbarButton(form, "Btn_Save").Enabled);
                Assert.Empty(form.Controls.Find("Pnl_LicenseUpdateContainer", true));
                // In both cases the product list is visible and the update container is absent, as
                // before the click.
                Assert.True(ConsoleHost.Find(form, "Pnl_ProductListContainer").Visible);
            }
        }

        [Fact]
        public void AboutOpensTheAboutDialogAndOkClosesIt()
        {
            using (var host = new ConsoleHost())
            {
                Form form = host.CreateMainForm();
                string shown = null;
                // shown collects the text of every control in the About dialog before its OK
                // button is pressed.
                host.Answer = dialog =>
                {
                    if (!(dialog is AboutDialogBox)) return false;
                    shown = string.Join(" ", ConsoleHost.Descendants(dialog).Select(c => c.Text));
                    ConsoleHost.Descendants(dialog).OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                    return true;
                };

                // The link's click handler is private, so it is called by reflection with the link
                // as sender and null event arguments.
                ConsoleHost.Call(form, "lnklblAbout_LinkClicked", form.Controls["lnklblAbout"], null);

                Assert.Contains("Oblafen Management Console", shown);
                Assert.Contains("Version", shown);
                // Pressing OK closed the dialog, so no About form is still open.
                Assert.Empty(Application.OpenForms.OfType<AboutDialogBox>());
            }
        }

        [Fact]
        public void ClosingSavesTheWindowSettingsAndTheNextStartRestoresThem()
        {
            using (var host = new ConsoleHost())
            {
                // Writing the file back with its own text makes a saved copy, so that Dispose
                // restores the settings that closing the form will overwrite.
                host.Replace("AppConfig.xml", File.ReadAllText(Path.Combine(ConsoleHost.OutputDir, "AppConfig.xml")));
                Form form = host.CreateMainForm();
                form.Show();
                form.Location = new Point(40, 50);
                form.ClientSize = new Size(900, 600);

                // Closing writes the position, client size and maximized flag into
                // MainFormSettings.
                form.Close();

                var config = new XmlDocument();
                config.Load(Path.Combine(ConsoleHost.OutputDir, "AppConfig.xml"));
                XmlElement settings = (XmlElement)config.SelectSingleNode("/ApplicationConfiguration/MainFormSettings");
                // All five attributes are compared as text, and maximized is "0" for a normal
                // window.
                Assert.Equal(new[] { "40", "50", "900", "600", "0" },
                    new[] { "xcoord", "ycoord", "width", "height", "maximized" }.Select(settings.GetAttribute));

                // The configuration is cached once per process, so it is reset to make the next
                // form read the file that was just saved.
                ConsoleHost.ResetPlugin();
                Form next = host.CreateMainForm();
                next.Show();
                Assert.Equal(FormWindowState.Normal, next.WindowState);
                Assert.Equal(new Size(900, 600), next.ClientSize);
                // next isn't in a using block, so it is disposed here.
                next.Dispose();
            }
        }
    }

    /// <summary>
    /// Prints each page onto a bitmap. Mono's PrintDocument.Print needs an installed printer even with
    /// a custom PrintController, so this runs the document's own print events as Print does.
    /// </summary>
    internal sealed class PagePrinter : KeyDiagPrintDocument
    {
        public readonly System.Collections.Generic.List<Bitmap> Pages = new System.Collections.Generic.List<Bitmap>();

        /// <summary>
        /// Runs the document's events in the order Print uses: begin once, a page for as long as
        /// the last one asks for more, then end. The margin shrinks the page on each side, so a
        /// 600×500 page with margin 100 gives margin bounds of 400×300 at (100,100).
        /// </summary>
        public void PrintPages(Size paper, int margin)
        {
            var pageBounds = new Rectangle(Point.Empty, paper);
            Rectangle marginBounds = Rectangle.Inflate(pageBounds, -margin, -margin);
            OnBeginPrint(new PrintEventArgs());
            PrintPageEventArgs page;
            do
            {
                // Each page gets a new bitmap cleared to white, so Inked sees only what that page
                // drew.
                var bitmap = new Bitmap(paper.Width, paper.Height);
                Pages.Add(bitmap);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                {
                    graphics.Clear(Color.White);
                    // No PageSettings object is passed, and the handler reads the page and margin
                    // bounds from the event arguments.
                    page = new PrintPageEventArgs(graphics, marginBounds, pageBounds, null);
                    OnPrintPage(page);
                }
            } while (page.HasMorePages);
            OnEndPrint(new PrintEventArgs());
        }

        /// <summary>Whether anything dark was drawn between the two x positions, below fromY.</summary>
        public static bool Inked(Bitmap page, int fromX, int toX, int fromY = 0)
        {
            // The scan covers each column from fromX up to toX or the page width, whichever is
            // smaller, and each row from fromY to the bottom. A white pixel has brightness 1, and
            // any pixel below 0.5 counts as ink.
            for (int x = fromX; x < Math.Min(toX, page.Width); x++)
                for (int y = fromY; y < page.Height; y++)
                    if (page.GetPixel(x, y).GetBrightness() < 0.5f) return true;
            return false;
        }
    }
}
