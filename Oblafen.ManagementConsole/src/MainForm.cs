/*
 * Hosts a license diagnostics plug-in control inside a form and either shows it or, from the
 * command line, exports its data to XML without a message loop. The constructor reads the layout
 * configuration, loads the plug-in assembly, creates its default control type and finds its
 * ButtonHandler method by reflection. Save, Print and Summary clicks are forwarded to that method
 * with the clicked button. Compare also toggles the other three buttons on and off. The form's
 * size and position are read from the configuration on Load and written back on Closing.
 */
using System;
using System.IO;
using System.Drawing;
using System.Reflection;
using System.ComponentModel;
using System.Windows.Forms;
using Oblafen.ManagementConsole.ConfigLoader;
using Oblafen.Licensing.KeyDiag;
using Oblafen.Utilities;

namespace Oblafen.ManagementConsole
{
	/// <summary>
	/// Main window. It owns the plug-in control and the shared configuration object that both the
	/// constructor and the form events use.
	/// </summary>
	public class MainForm : System.Windows.Forms.Form
	{
		#region Fields 

		/// <summary>
		/// Configuration .xml file imported from the satandard exe config launcher dir.
		/// </summary>
		const string CONFIGFILE_NAME = "AppConfig.xml";

		/// <summary>
		/// Configuration schema .xsd file imported from the  exe config launcher dir.
		/// </summary>
		const string CONFIGFILE_SCHEMA_NAME = "AppConfig.xsd";

		/// <summary>
		/// Constant Variable Console Plugin name.
		/// </summary>
		const string PLUGIN_NAME = "KeyDiagnostics";
		
		// Default Button handler Name 
		/// <summary>
		/// Constant button handler name.
		/// </summary>
		const string BUTTON_HANDLER = "ButtonHandler";
		
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		private System.Windows.Forms.Panel pnlPluginContainer;
		//Usercontrol loaded as the Console Plugin .
		private System.Windows.Forms.UserControl _ucPlugin = null;
		//Utility Values 
		private System.Windows.Forms.ToolBar TlbrMain;
		private System.Windows.Forms.Button Btn_Save;
		private System.Windows.Forms.Button Btn_Print;
		private System.Windows.Forms.Button Btn_Summary;
		private System.Windows.Forms.Button Btn_Compare;
		/// <summary>
		/// Looked up once in the constructor and invoked on every forwarded button click.
		/// </summary>
		private System.Reflection.MethodInfo _methodInfo = null;
		private System.Reflection.BindingFlags _bindingFlags;
		private System.Windows.Forms.LinkLabel lnklblAbout;
		//Config Loader object loads and reads the xml .
		private Oblafen.ManagementConsole.ConfigLoader.MCLayoutConfiguration _appConfig = null;

		#endregion Fields

		#region Methods 

		/// <summary>
		/// Method Mainform constructor initialze delegates use for GUI Click events 
		/// and call the Configuration loader for loading and reading the config file.
		/// </summary>
		public MainForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			try
			{
				// The handlers read _appConfig, which is assigned below but before the form can be
				// shown or closed.
				this.Load += new EventHandler(MainForm_Load);
				this.Closing +=new CancelEventHandler(this.MainForm_Closing);
				InitializeButtonHandler();
				
				// Configuration loader accepts the config file name and
				// the config .xsd file name as its arguments. 
				string executableDir = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location) + @"\";
				// Both paths use the folder of this executable, so the XML and XSD are found
				// whatever directory the tool is started from.
				_appConfig = new MCLayoutConfiguration(executableDir + CONFIGFILE_NAME, executableDir + CONFIGFILE_SCHEMA_NAME);
				Assembly pluginAssembly = _appConfig.LoadModule(PLUGIN_NAME);

				// Load the plugin and add it to the plugin container .
				IPluginConfigInfo pluginInfo = _appConfig[PLUGIN_NAME];
				// The configured default type name is resolved inside the loaded assembly. The
				// cast below requires the type to derive from UserControl.
				Type  pluginType = pluginAssembly.GetType( pluginInfo.DefaultTypeName );
				_ucPlugin = (UserControl)Activator.CreateInstance( pluginType );
				
				// Filling the panel makes the plug-in resize with the window.
				_ucPlugin.Dock = System.Windows.Forms.DockStyle.Fill;
				this.pnlPluginContainer.Controls.Add( _ucPlugin );
				_bindingFlags = System.Reflection.BindingFlags.NonPublic 
								| System.Reflection.BindingFlags.Instance
								| System.Reflection.BindingFlags.Public;
				// The plug-in's ButtonHandler is called with a single argument, the clicked
				// button, so it must accept one parameter of a compatible type.
				_methodInfo = _ucPlugin.GetType().GetMethod(BUTTON_HANDLER, _bindingFlags);			
			}
			catch (Exception ex)
			{
				// The rethrow passes the error on to Main's catch, which reports the whole
				// inner-exception chain and exits.
				MessageBox.Show(ex.Message);
				throw ;//no need to add generic catch since main method will take care of this.
			}
		}
		/// <summary>
		/// Method Initializes Button handler and its Click parameter with delegate .
		/// </summary>
		private void InitializeButtonHandler()
		{
			this.Btn_Summary.Click += new EventHandler(BtnHandler);
			this.Btn_Save.Click += new EventHandler(BtnHandler);
			this.Btn_Print.Click += new EventHandler(BtnHandler);
			// Compare gets its own handler because it also switches the form between comparison
			// mode and normal mode.
			this.Btn_Compare.Click += new EventHandler(CompareBtnHandler);
		}
		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only the designer container is disposed here. The plug-in control is a child of the
			// panel and is disposed along with the form's controls in base.Dispose.
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MainForm));
			this.pnlPluginContainer = new System.Windows.Forms.Panel();
			this.TlbrMain = new System.Windows.Forms.ToolBar();
			this.Btn_Save = new System.Windows.Forms.Button();
			this.Btn_Print = new System.Windows.Forms.Button();
			this.Btn_Compare = new System.Windows.Forms.Button();
			this.Btn_Summary = new System.Windows.Forms.Button();
			this.lnklblAbout = new System.Windows.Forms.LinkLabel();
			this.SuspendLayout();
			// 
			// pnlPluginContainer
			// 
			this.pnlPluginContainer.AccessibleDescription = resources.GetString("pnlPluginContainer.AccessibleDescription");
			this.pnlPluginContainer.AccessibleName = resources.GetString("pnlPluginContainer.AccessibleName");
			this.pnlPluginContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("pnlPluginContainer.Anchor")));
			this.pnlPluginContainer.AutoScroll = ((bool)(resources.GetObject("pnlPluginContainer.AutoScroll")));
			this.pnlPluginContainer.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("pnlPluginContainer.AutoScrollMargin")));
			this.pnlPluginContainer.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("pnlPluginContainer.AutoScrollMinSize")));
			this.pnlPluginContainer.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("pnlPluginContainer.BackgroundImage")));
			this.pnlPluginContainer.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("pnlPluginContainer.Dock")));
			this.pnlPluginContainer.Enabled = ((bool)(resources.GetObject("pnlPluginContainer.Enabled")));
			this.pnlPluginContainer.Font = ((System.Drawing.Font)(resources.GetObject("pnlPluginContainer.Font")));
			this.pnlPluginContainer.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("pnlPluginContainer.ImeMode")));
			this.pnlPluginContainer.Location = ((System.Drawing.Point)(resources.GetObject("pnlPluginContainer.Location")));
			this.pnlPluginContainer.Name = "pnlPluginContainer";
			this.pnlPluginContainer.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("pnlPluginContainer.RightToLeft")));
			this.pnlPluginContainer.Size = ((System.Drawing.Size)(resources.GetObject("pnlPluginContainer.Size")));
			this.pnlPluginContainer.TabIndex = ((int)(resources.GetObject("pnlPluginContainer.TabIndex")));
			this.pnlPluginContainer.Text = resources.GetString("pnlPluginContainer.Text");
			this.pnlPluginContainer.Visible = ((bool)(resources.GetObject("pnlPluginContainer.Visible")));
			// 
			// TlbrMain
			// 
			this.TlbrMain.AccessibleDescription = resources.GetString("TlbrMain.AccessibleDescription");
			this.TlbrMain.AccessibleName = resources.GetString("TlbrMain.AccessibleName");
			this.TlbrMain.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("TlbrMain.Anchor")));
			this.TlbrMain.Appearance = ((System.Windows.Forms.ToolBarAppearance)(resources.GetObject("TlbrMain.Appearance")));
			this.TlbrMain.AutoSize = ((bool)(resources.GetObject("TlbrMain.AutoSize")));
			this.TlbrMain.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("TlbrMain.BackgroundImage")));
			this.TlbrMain.ButtonSize = ((System.Drawing.Size)(resources.GetObject("TlbrMain.ButtonSize")));
			this.TlbrMain.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("TlbrMain.Dock")));
			this.TlbrMain.DropDownArrows = ((bool)(resources.GetObject("TlbrMain.DropDownArrows")));
			this.TlbrMain.Enabled = ((bool)(resources.GetObject("TlbrMain.Enabled")));
			this.TlbrMain.Font = ((System.Drawing.Font)(resources.GetObject("TlbrMain.Font")));
			this.TlbrMain.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("TlbrMain.ImeMode")));
			this.TlbrMain.Location = ((System.Drawing.Point)(resources.GetObject("TlbrMain.Location")));
			this.TlbrMain.Name = "TlbrMain";
			this.TlbrMain.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("TlbrMain.RightToLeft")));
			this.TlbrMain.ShowToolTips = ((bool)(resources.GetObject("TlbrMain.ShowToolTips")));
			this.TlbrMain.Size = ((System.Drawing.Size)(resources.GetObject("TlbrMain.Size")));
			this.TlbrMain.TabIndex = ((int)(resources.GetObject("TlbrMain.TabIndex")));
			this.TlbrMain.TextAlign = ((System.Windows.Forms.ToolBarTextAlign)(resources.GetObject("TlbrMain.TextAlign")));
			this.TlbrMain.Visible = ((bool)(resources.GetObject("TlbrMain.Visible")));
			this.TlbrMain.Wrappable = ((bool)(resources.GetObject("TlbrMain.Wrappable")));
			// 
			// Btn_Save
			// 
			this.Btn_Save.AccessibleDescription = resources.GetString("Btn_Save.AccessibleDescription");
			this.Btn_Save.AccessibleName = resources.GetString("Btn_Save.AccessibleName");
			this.Btn_Save.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("Btn_Save.Anchor")));
			this.Btn_Save.BackColor = System.Drawing.Color.White;
			this.Btn_Save.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("Btn_Save.BackgroundImage")));
			this.Btn_Save.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("Btn_Save.Dock")));
			this.Btn_Save.Enabled = ((bool)(resources.GetObject("Btn_Save.Enabled")));
			this.Btn_Save.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("Btn_Save.FlatStyle")));
			this.Btn_Save.Font = ((System.Drawing.Font)(resources.GetObject("Btn_Save.Font")));
			this.Btn_Save.Image = ((System.Drawing.Image)(resources.GetObject("Btn_Save.Image")));
			this.Btn_Save.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("Btn_Save.ImageAlign")));
			this.Btn_Save.ImageIndex = ((int)(resources.GetObject("Btn_Save.ImageIndex")));
			this.Btn_Save.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("Btn_Save.ImeMode")));
			this.Btn_Save.Location = ((System.Drawing.Point)(resources.GetObject("Btn_Save.Location")));
			this.Btn_Save.Name = "Btn_Save";
			this.Btn_Save.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("Btn_Save.RightToLeft")));
			this.Btn_Save.Size = ((System.Drawing.Size)(resources.GetObject("Btn_Save.Size")));
			this.Btn_Save.TabIndex = ((int)(resources.GetObject("Btn_Save.TabIndex")));
			this.Btn_Save.Text = resources.GetString("Btn_Save.Text");
			this.Btn_Save.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("Btn_Save.TextAlign")));
			this.Btn_Save.Visible = ((bool)(resources.GetObject("Btn_Save.Visible")));
			// 
			// Btn_Print
			// 
			this.Btn_Print.AccessibleDescription = resources.GetString("Btn_Print.AccessibleDescription");
			this.Btn_Print.AccessibleName = resources.GetString("Btn_Print.AccessibleName");
			this.Btn_Print.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("Btn_Print.Anchor")));
			this.Btn_Print.BackColor = System.Drawing.Color.White;
			this.Btn_Print.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("Btn_Print.BackgroundImage")));
			this.Btn_Print.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("Btn_Print.Dock")));
			this.Btn_Print.Enabled = ((bool)(resources.GetObject("Btn_Print.Enabled")));
			this.Btn_Print.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("Btn_Print.FlatStyle")));
			this.Btn_Print.Font = ((System.Drawing.Font)(resources.GetObject("Btn_Print.Font")));
			this.Btn_Print.Image = ((System.Drawing.Image)(resources.GetObject("Btn_Print.Image")));
			this.Btn_Print.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("Btn_Print.ImageAlign")));
			this.Btn_Print.ImageIndex = ((int)(resources.GetObject("Btn_Print.ImageIndex")));
			this.Btn_Print.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("Btn_Print.ImeMode")));
			this.Btn_Print.Location = ((System.Drawing.Point)(resources.GetObject("Btn_Print.Location")));
			this.Btn_Print.Name = "Btn_Print";
			this.Btn_Print.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("Btn_Print.RightToLeft")));
			this.Btn_Print.Size = ((System.Drawing.Size)(resources.GetObject("Btn_Print.Size")));
			this.Btn_Print.TabIndex = ((int)(resources.GetObject("Btn_Print.TabIndex")));
			this.Btn_Print.Text = resources.GetString("Btn_Print.Text");
			this.Btn_Print.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("Btn_Print.TextAlign")));
			this.Btn_Print.Visible = ((bool)(resources.GetObject("Btn_Print.Visible")));
			// 
			// Btn_Compare
			// 
			this.Btn_Compare.AccessibleDescription = resources.GetString("Btn_Compare.AccessibleDescription");
			this.Btn_Compare.AccessibleName = resources.GetString("Btn_Compare.AccessibleName");
			this.Btn_Compare.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("Btn_Compare.Anchor")));
			this.Btn_Compare.BackColor = System.Drawing.Color.White;
			this.Btn_Compare.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("Btn_Compare.BackgroundImage")));
			this.Btn_Compare.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("Btn_Compare.Dock")));
			this.Btn_Compare.Enabled = ((bool)(resources.GetObject("Btn_Compare.Enabled")));
			this.Btn_Compare.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("Btn_Compare.FlatStyle")));
			this.Btn_Compare.Font = ((System.Drawing.Font)(resources.GetObject("Btn_Compare.Font")));
			this.Btn_Compare.Image = ((System.Drawing.Image)(resources.GetObject("Btn_Compare.Image")));
			this.Btn_Compare.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("Btn_Compare.ImageAlign")));
			this.Btn_Compare.ImageIndex = ((int)(resources.GetObject("Btn_Compare.ImageIndex")));
			this.Btn_Compare.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("Btn_Compare.ImeMode")));
			this.Btn_Compare.Location = ((System.Drawing.Point)(resources.GetObject("Btn_Compare.Location")));
			this.Btn_Compare.Name = "Btn_Compare";
			this.Btn_Compare.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("Btn_Compare.RightToLeft")));
			this.Btn_Compare.Size = ((System.Drawing.Size)(resources.GetObject("Btn_Compare.Size")));
			this.Btn_Compare.TabIndex = ((int)(resources.GetObject("Btn_Compare.TabIndex")));
			this.Btn_Compare.Text = resources.GetString("Btn_Compare.Text");
			this.Btn_Compare.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("Btn_Compare.TextAlign")));
			this.Btn_Compare.Visible = ((bool)(resources.GetObject("Btn_Compare.Visible")));
			// 
			// Btn_Summary
			// 
			this.Btn_Summary.AccessibleDescription = resources.GetString("Btn_Summary.AccessibleDescription");
			this.Btn_Summary.AccessibleName = resources.GetString("Btn_Summary.AccessibleName");
			this.Btn_Summary.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("Btn_Summary.Anchor")));
			this.Btn_Summary.BackColor = System.Drawing.Color.White;
			this.Btn_Summary.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("Btn_Summary.BackgroundImage")));
			this.Btn_Summary.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("Btn_Summary.Dock")));
			this.Btn_Summary.Enabled = ((bool)(resources.GetObject("Btn_Summary.Enabled")));
			this.Btn_Summary.FlatStyle = ((System.Windows.Forms.FlatStyle)(resources.GetObject("Btn_Summary.FlatStyle")));
			this.Btn_Summary.Font = ((System.Drawing.Font)(resources.GetObject("Btn_Summary.Font")));
			this.Btn_Summary.Image = ((System.Drawing.Image)(resources.GetObject("Btn_Summary.Image")));
			this.Btn_Summary.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("Btn_Summary.ImageAlign")));
			this.Btn_Summary.ImageIndex = ((int)(resources.GetObject("Btn_Summary.ImageIndex")));
			this.Btn_Summary.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("Btn_Summary.ImeMode")));
			this.Btn_Summary.Location = ((System.Drawing.Point)(resources.GetObject("Btn_Summary.Location")));
			this.Btn_Summary.Name = "Btn_Summary";
			this.Btn_Summary.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("Btn_Summary.RightToLeft")));
			this.Btn_Summary.Size = ((System.Drawing.Size)(resources.GetObject("Btn_Summary.Size")));
			this.Btn_Summary.TabIndex = ((int)(resources.GetObject("Btn_Summary.TabIndex")));
			this.Btn_Summary.Text = resources.GetString("Btn_Summary.Text");
			this.Btn_Summary.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("Btn_Summary.TextAlign")));
			this.Btn_Summary.Visible = ((bool)(resources.GetObject("Btn_Summary.Visible")));
			// 
			// lnklblAbout
			// 
			this.lnklblAbout.AccessibleDescription = resources.GetString("lnklblAbout.AccessibleDescription");
			this.lnklblAbout.AccessibleName = resources.GetString("lnklblAbout.AccessibleName");
			this.lnklblAbout.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("lnklblAbout.Anchor")));
			this.lnklblAbout.AutoSize = ((bool)(resources.GetObject("lnklblAbout.AutoSize")));
			this.lnklblAbout.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("lnklblAbout.Dock")));
			this.lnklblAbout.Enabled = ((bool)(resources.GetObject("lnklblAbout.Enabled")));
			this.lnklblAbout.Font = ((System.Drawing.Font)(resources.GetObject("lnklblAbout.Font")));
			this.lnklblAbout.Image = ((System.Drawing.Image)(resources.GetObject("lnklblAbout.Image")));
			this.lnklblAbout.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lnklblAbout.ImageAlign")));
			this.lnklblAbout.ImageIndex = ((int)(resources.GetObject("lnklblAbout.ImageIndex")));
			this.lnklblAbout.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("lnklblAbout.ImeMode")));
			this.lnklblAbout.LinkArea = ((System.Windows.Forms.LinkArea)(resources.GetObject("lnklblAbout.LinkArea")));
			this.lnklblAbout.LinkColor = System.Drawing.Color.Black;
			this.lnklblAbout.Location = ((System.Drawing.Point)(resources.GetObject("lnklblAbout.Location")));
			this.lnklblAbout.Name = "lnklblAbout";
			this.lnklblAbout.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("lnklblAbout.RightToLeft")));
			this.lnklblAbout.Size = ((System.Drawing.Size)(resources.GetObject("lnklblAbout.Size")));
			this.lnklblAbout.TabIndex = ((int)(resources.GetObject("lnklblAbout.TabIndex")));
			this.lnklblAbout.TabStop = true;
			this.lnklblAbout.Text = resources.GetString("lnklblAbout.Text");
			this.lnklblAbout.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("lnklblAbout.TextAlign")));
			this.lnklblAbout.Visible = ((bool)(resources.GetObject("lnklblAbout.Visible")));
			this.lnklblAbout.LinkClicked += new System.Windows.Forms.LinkLabelLinkClickedEventHandler(this.lnklblAbout_LinkClicked);
			// 
			// MainForm
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
			this.Controls.Add(this.lnklblAbout);
			this.Controls.Add(this.Btn_Compare);
			this.Controls.Add(this.Btn_Print);
			this.Controls.Add(this.Btn_Save);
			this.Controls.Add(this.Btn_Summary);
			this.Controls.Add(this.pnlPluginContainer);
			this.Controls.Add(this.TlbrMain);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
			this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
			this.Name = "MainForm";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
			this.Text = resources.GetString("$this.Text");
			this.ResumeLayout(false);

		}
		#endregion


		#endregion Methods 

		#region Main 

		/// <summary>
		/// The main entry point for the application.
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			string outputFile = "OblafenLicenseExport.xml";
			bool doExport = false;
			try
			{
				foreach (string argument in args)
				{
					// Only the uppercased copy is used for matching, so the switch is
					// case-insensitive while the file path keeps its original case.
					string argumentUppercase = argument.ToUpper();
					if (argumentUppercase.StartsWith ("/SAVETOXML=")) 
					{
						// Removes the 11-character switch prefix, so "/saveToXml=Out.xml" gives
						// "Out.xml". If the switch appears more than once, the last one wins.
						outputFile = argument.Remove(0,11);
						if (outputFile.Length == 0) 
						{
							// "/SAVETOXML=" with nothing after it still exports, using the default
							// file name.
							outputFile = "OblafenLicenseExport.xml";
						}
						doExport = true;
					}
				}

				// Registered before any form is shown, so exceptions thrown in UI event handlers,
				// such as the console exceptions from BtnHandler or MainForm_Closing, end up in
				// Application_ThreadException.
				Application.ThreadException += new System.Threading.ThreadExceptionEventHandler(Application_ThreadException);
				
				if (doExport)
				{
					// The form is constructed but never shown, so Load and Closing never fire and
					// the window settings are neither applied nor saved. A plug-in that is not a
					// KeyDiagView fails the cast and is reported by the catch below.
					MainForm mainForm = new MainForm();
					((KeyDiagView)mainForm._ucPlugin).SaveToFile (outputFile);
				}
				else
				{
					Application.Run(new MainForm());
				}
			}
			catch (Exception ex)
			{
				string ExceptionText = "";
				// Walks the error from the outer exception inward. An outer "A" wrapping an inner
				// "B" gives "A", dashes, "B", dashes, each on its own line.
				for (Exception e = ex; e != null; e = e.InnerException)
				{
					ExceptionText += e.Message + System.Environment.NewLine + "----------" + System.Environment.NewLine; 
				}
				MessageBox.Show (ExceptionText);
				Application.Exit ();
			}
		}

		#endregion Main 

		#region Event Handlers

		/// <summary>
		/// Method Gets Mainform Size and Location settings .
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainForm_Load(object sender, EventArgs e)
		{
			try
			{

				// Only Maximized equal to 1 restores the maximized state. Any other value falls
				// through to the size check.
				IFormSettings settings = _appConfig.FormSettings; 
				
				// if the mainform was last saved in maximized mode, use the maximized mode!
				if (1 == settings.Maximized)
				{
					this.WindowState = FormWindowState.Maximized;
				}
				else
				{
					// A height of zero or less means no usable size was saved, so the window opens
					// maximized instead of with an empty client area.
					if (0 >= settings.Height)
					{
						this.WindowState = FormWindowState.Maximized;
					}
					else
					{
						// The saved values are ClientSize, matching what MainForm_Closing records,
						// so the window borders are not counted twice.
						this.Location = new Point(settings.XCoord, settings.YCoord);
						this.ClientSize = new Size(settings.Width, settings.Height);
					}
				}
			}
			catch(Exception) //no need to add generic catch since main method will take care of this.
			{
				throw;
			}
		}
		/// <summary>
		/// Method for Saving Mainform setting .
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void MainForm_Closing(object sender, CancelEventArgs e)
		{
			try
			{
				Point location = this.Location;
				Size size = this.ClientSize;
				FormSettings settings = new FormSettings();
				settings.XCoord = location.X;
				settings.YCoord = location.Y;
				settings.Width = size.Width;
				settings.Height = size.Height;
				// Stored as 1 or 0 to match the test in MainForm_Load. When the window is
				// maximized, the saved bounds are the maximized ones, but the Load branch for 1
				// ignores them.
				settings.Maximized = (this.WindowState == FormWindowState.Maximized )? 
										1: 0;
				
				_appConfig.SaveFormSettings( settings ); 
			}
			catch(Exception exc) 
			{
				// Wraps the failure with ErrorFailedToSaveFormSettings and the config file name as
				// its argument. Under Application.Run it reaches Application_ThreadException, which
				// shows it and exits.
				throw new OblafenConsoleException (OblafenExceptionSeverity.Failure
					, OblafenConsoleException.ErrorFailedToSaveFormSettings
					, exc
					, new object[]{ CONFIGFILE_NAME});
			}
		}
		#endregion Event Handlers 

		/// <summary>
		/// Utility Method Displays Error/Excpetions/
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
		{
			string ExceptionText = "";
			// Builds the same chained message text as Main's catch.
			for (Exception errors = e.Exception; errors != null; errors = errors.InnerException)
			{
				ExceptionText += errors.Message + System.Environment.NewLine + "----------" + System.Environment.NewLine; 
			}
			MessageBox.Show (ExceptionText);
			Application.Exit ();
		}


		/// <summary>
		/// Button Click Event Handlers for Save button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Btn_Save_Click(object sender, System.EventArgs e)
		{
			BtnHandler(sender,e);
		}
		/// <summary>
		/// Button Click Event Handlers for Compare button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Btn_Compare_Click(object sender, System.EventArgs e)
		{
			BtnHandler(sender,e);
		}
		/// <summary>
		/// Button Click Event Handlers for Print Key button
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="e"></param>
		private void Btn_Print_Click(object sender, System.EventArgs e)
		{
			BtnHandler(sender,e);
		}
		/// <summary>
		///  Button Click Handler, passes the clicked button to the plugin's button handler.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="evArgs"></param>
		private void BtnHandler(Object sender,EventArgs evArgs)
		{
			object[] myButton;
			//Method to fetch method to be exucuted for button
			// Exucte the method 
			try
			{
				myButton = new object[1]; // object[] argument list having 1 argument
				myButton[0] = sender;     // sender object as parameter
				// The plug-in method receives the sender, so the plug-in decides which action to
				// run from the button it is given.
				_methodInfo.Invoke(_ucPlugin,myButton );
			}
			catch (Exception invokeError)
			{
				// ErrorFailedToInvokeMethodInPlugin with the method name as its argument. The
				// original error stays reachable as the inner exception.
				throw new OblafenConsoleException (OblafenExceptionSeverity.Failure
					, OblafenConsoleException.ErrorFailedToInvokeMethodInPlugin
					, invokeError
					, new object[]{_methodInfo.Name});
			}
		}

		/// <summary>
		/// Button Click Handler for Compare button.
		/// </summary>
		/// <param name="sender"></param>
		/// <param name="evArgs"></param>
		private void CompareBtnHandler(Object sender,EventArgs evArgs)
		{
			// Calling Mainhandler
			BtnHandler(sender,evArgs);
			
			// toggling settings for ToolBar bottons
			if (Btn_Compare.Text == "Compare")
			{
				// The button's caption is the only record of the mode. The plug-in handler has
				// already run and still saw the old caption. Entering comparison mode greys out
				// and disables the other three buttons.
				Btn_Compare.Text  = "Current Key";
				Btn_Save.BackColor = System.Drawing.Color.Gray;
				Btn_Save.Enabled = false;
				Btn_Summary.BackColor = System.Drawing.Color.Gray;
				Btn_Summary.Enabled = false;
				Btn_Print.BackColor = System.Drawing.Color.Gray;
				Btn_Print.Enabled = false;
			}
			else
			{
				// Leaving comparison mode restores the captions and colours set here and in
				// InitializeComponent.
				Btn_Compare.Text = "Compare";
				Btn_Save.BackColor = System.Drawing.Color.White;
				Btn_Save.Enabled = true;
				Btn_Summary.BackColor = System.Drawing.Color.White;
				Btn_Summary.Enabled = true;
				Btn_Print.BackColor = System.Drawing.Color.White;
				Btn_Print.Enabled = true;
			}
		}

		private void lnklblAbout_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
		{
			AboutDialogBox aboutDlg = null;

			try
			{
				// Errors from the dialog are shown here instead of reaching the thread exception
				// handler, so a failing about box does not close the application.
				aboutDlg = new AboutDialogBox();
				aboutDlg.ShowDialog();	
			}
			catch (Exception error)
			{
				string ExceptionText = "";
				for (Exception errors = error; errors != null; errors = errors.InnerException)
				{
					ExceptionText += errors.Message + System.Environment.NewLine + "----------" + System.Environment.NewLine; 
				}
				MessageBox.Show (ExceptionText);
				// The dialog is null if its constructor failed, so it is closed only when it was
				// actually created.
				if (aboutDlg != null)
				{
					aboutDlg.Close();
				}
			}
			finally
			{
				// A modal dialog is not disposed by closing it, so it is released here.
				if (aboutDlg != null)
				{
					aboutDlg.Dispose();
				}
			}
		}
	}
}
