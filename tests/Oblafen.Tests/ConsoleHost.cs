using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Oblafen.ManagementConsole;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Oblafen.Tests
{
    /// <summary>
    /// Runs the console as the program does, from the test output folder (which holds the build's
    /// output), with a sample key of stubs/ installed; answers and records the modal dialogs that show.
    /// </summary>
    internal sealed class ConsoleHost : IDisposable
    {
        public static readonly string OutputDir = Path.GetDirectoryName(typeof(ConsoleHost).Assembly.Location);
        private readonly string _previousDir = Environment.CurrentDirectory;
        private readonly Timer _timer = new Timer { Interval = 50 };
        private readonly List<Action> _restore = new List<Action>();

        public List<string> Messages { get; } = new List<string>();

        /// <summary>Answers a modal form before the default (OK); returns true when it handled it.</summary>
        public Func<Form, bool> Answer { get; set; }

        public ConsoleHost(string keyFile = "installed.key", string workingDir = null)
        {
            Environment.SetEnvironmentVariable("OBLAFEN_LICENSE_KEY", keyFile == null ? null : Path.Combine(OutputDir, "keys", keyFile));
            Environment.CurrentDirectory = workingDir ?? OutputDir;
            ResetPlugin();
            _timer.Tick += AnswerModalForms;
            _timer.Start();
        }

        /// <summary>The plug-in reads its configuration once a process; a test that changes it starts afresh.</summary>
        public static void ResetPlugin()
        {
            Assembly plugin = typeof(Oblafen.Licensing.KeyDiag.KeyDiagView).Assembly;
            plugin.GetType("Oblafen.Licensing.KeyDiag.ConfigReader")
                .GetField("_configReader", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
            plugin.GetType("Oblafen.Licensing.KeyDiag.OblafenKeyDiagDisplayInfo")
                .GetField("_keyDiagDisplayInfo", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }

        /// <summary>Moves a file of the output folder away for the test; Dispose puts it back.</summary>
        public void Hide(string relativePath)
        {
            string path = Path.Combine(OutputDir, relativePath), hidden = path + ".hidden";
            if (Directory.Exists(path)) { Directory.Move(path, hidden); _restore.Add(() => Directory.Move(hidden, path)); }
            else { File.Move(path, hidden); _restore.Add(() => File.Move(hidden, path)); }
        }

        /// <summary>Replaces a file of the output folder for the test; Dispose restores it.</summary>
        public void Replace(string relativePath, string content)
        {
            string path = Path.Combine(OutputDir, relativePath), saved = path + ".saved";
            File.Copy(path, saved, true);
            File.WriteAllText(path, content);
            _restore.Add(() => { File.Copy(saved, path, true); File.Delete(saved); });
        }

        public MainForm CreateMainForm()
        {
            return new MainForm();
        }

        public static Control Find(Control root, string name)
        {
            return root.Controls.Find(name, true).First();
        }

        /// <summary>Caption of each grid in the container, with its name and value rows.</summary>
        public static Dictionary<string, Dictionary<string, string>> Grids(Control container)
        {
            var grids = new Dictionary<string, Dictionary<string, string>>();
            foreach (Control shown in container.Controls)
            {
                foreach (DataGrid grid in shown.Controls.OfType<DataGrid>())
                {
                    var rows = new Dictionary<string, string>();
                    foreach (DataRow row in ((DataTable)grid.DataSource).Rows)
                    {
                        if ((string)row["ItemName"] != "") rows[(string)row["ItemName"]] = (string)row["ItemValue"];
                    }
                    grids[grid.CaptionText ?? shown.Name + " options"] = rows;
                }
            }
            return grids;
        }

        /// <summary>An Answer for a file dialog: types the file name and presses Open or Save.</summary>
        public static Func<Form, bool> ChooseFile(string path)
        {
            return form =>
            {
                ComboBox fileName = Descendants(form).OfType<ComboBox>().FirstOrDefault(c => c.DropDownStyle == ComboBoxStyle.DropDown);
                if (fileName == null) return false;
                fileName.Text = path;
                Descendants(form).OfType<Button>().First(b => b.Text == "Open" || b.Text == "Save").PerformClick();
                return true;
            };
        }

        public static IEnumerable<Control> Descendants(Control root)
        {
            foreach (Control child in root.Controls)
            {
                yield return child;
                foreach (Control grandChild in Descendants(child)) yield return grandChild;
            }
        }

        public static object Call(object target, string method, params object[] args)
        {
            Type type = target as Type ?? target.GetType();
            return type.GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static)
                .Invoke(target is Type ? null : target, args);
        }

        private void AnswerModalForms(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray())
            {
                if (!form.Modal || !form.Visible || (Answer != null && Answer(form))) continue;
                FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                Messages.Add(text != null ? (string)text.GetValue(form) : form.Text);
                form.DialogResult = DialogResult.OK;
            }
        }

        public void Dispose()
        {
            _timer.Stop();
            _timer.Dispose();
            foreach (Form form in Application.OpenForms.Cast<Form>().ToArray()) form.Dispose();
            _restore.Reverse();
            _restore.ForEach(restore => restore());
            Environment.CurrentDirectory = _previousDir;
            ResetPlugin();
        }
    }
}
