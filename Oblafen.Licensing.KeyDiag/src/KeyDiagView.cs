#region Using Directves

using System;
using System.Xml;
using System.IO;
using System.Data;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Printing;
using System.Collections;
using System.Collections.Generic;
using Oblafen.Utilities;
using IssueVision;

#endregion

namespace Oblafen.Licensing.KeyDiag
{
    /// <summary>
    /// The View class(similar to a concept of MVC model) for Oblafen KeyDiag. This view
    /// class is responsible for creating the UI for Oblafen KeyDiag made up of various controls.
    /// </summary>	
    /// 
    public class KeyDiagView : System.Windows.Forms.UserControl
    {
        #region private declarations
        /// <summary>
        /// Every header and product block built by the constructor, in display order. Btn_Summary
        /// and AddUpdatePanel pass this whole list to PositionKeyInformation to bring back the full
        /// view. It is filled once and never cleared, so the blocks stay alive while other views
        /// are shown.
        /// </summary>
        ArrayList _licenseControlsCache = null;
        /// <summary>
        /// Maps each license type key from KeyDiagLicenseDisplayInfo to a
        /// KeyDiagLicenseTypeUICache, which holds that type's header block and a
        /// product-key-to-block table. ButtonClickHandler finds the entry by the license type that
        /// the display info indexer returns, so both must use the same key values.
        /// </summary>
        Hashtable _licenseByTypeUICache = null;

        /// <summary>
        /// Holds only the header block built last, by the constructor or by AddUpdatePanel. The
        /// header for each license type is also kept in its cache entry, so overwriting this field
        /// loses nothing.
        /// </summary>
        UserControl _licenseHeaderCtrl = null;
        /// <summary>
        /// Product button that is highlighted now, or null while the full list is shown;
        /// Btn_Summary and AddUpdatePanel reset it to null.
        /// </summary>
        Button _selectedButton = null;

        /// <summary>
        /// Base directory for the product bitmaps in GetButtonObject; it is set in the constructor
        /// after InitializeKeyDiagView has run.
        /// </summary>
        readonly string _assemblyLocation = null;
        /// <summary>
        /// Left indent of every block in the license containers; it is also added to a grid's width
        /// to size the block around it.
        /// </summary>
        const int HORIZONTAL_OFFSET = 50;
        /// <summary>
        /// Top margin that PositionKeyInformation leaves above its first block, and extra height
        /// given to a lone option group grid.
        /// </summary>
        const int VERTICAL_PADDING = 2;
        const int VERTICAL_PADDING_FOR_OPTIONS = 1;
        /// <summary>
        /// X position of every product button inside the button panel.
        /// </summary>
        const int HORIZONTAL_BUTTON_OFFSET = 40;
        /// <summary>
        /// Y position of the first product button.
        /// </summary>
        const int VERTICAL_BUTTON_OFFSET = 10;
        const int VERTICAL_PADDING_FOR_BUTTONS = 20;
        /// <summary>
        /// Used as the button width and also as the vertical step between buttons, so with
        /// BUTTON_HEIGHT 80 each button has a 20-pixel gap below it (y = 10, 110, 210, ...).
        /// </summary>
        const int BUTTON_WIDTH = 100;
        const int BUTTON_HEIGHT = 80;
        /// <summary>
        /// Wrapped in separator characters so it can be placed straight between the assembly path
        /// and a file name.
        /// </summary>
        static readonly string IMAGES_DIRECTORY = Path.DirectorySeparatorChar + "Bitmaps" + Path.DirectorySeparatorChar;
        /// <summary>
        /// Fallback image used when there is no bitmap named after the product ID.
        /// </summary>
        const string IMAGES_DEFAULT = "sfcview.bmp";
        const string IMAGES_EXTENSION = ".bmp";
        /// <summary>
        /// File name of the XSL stylesheet embedded in the assembly; SaveCurrentLicenseInfo puts
        /// the namespace and a dot in front of it to get the resource name.
        /// </summary>
        const string XSL_FILESAVE = "KeyDiagXsl.xsl";
        const int FUDGE_FACTOR = 2;

        /// <summary>
        /// Panels created and docked in InitializeKeyDiagView: the product list on the left
        /// (caption over button panel), a fixed splitter, and the main license panel (caption over
        /// scrolling container) filling the rest; the update panel is docked right only in compare
        /// mode.
        /// </summary>
        PaneCaption Caption_ProductList;
        Splitter splitter1;
        PaneCaption Caption_ProductLicenseInfo;
        Panel Pnl_ProductBtnContainer;
        Panel Pnl_ProductListContainer;
        /// <summary>
        /// Holds the cached blocks. PositionKeyInformation clears and refills it, and save and
        /// print read whatever it holds at that moment.
        /// </summary>
        UserControl Pnl_LicenseContainer;
        Panel Pnl_MainLicensePanel;
        Panel Pnl_MainLicenseUpdatePanel;
        

        /// <summary>
        /// Font passed to CalculateGridWidth when grid widths are measured; it is created in
        /// InitializeKeyDiagView.
        /// </summary>
        Font _defaultFont = null;

        /// <summary>
        /// One print document for the lifetime of the view; PrintCurrentLicenseInfo gives it the
        /// current container controls before each print.
        /// </summary>
        KeyDiagPrintDocument _printDoc = new KeyDiagPrintDocument();
        #endregion

        #region constructor
        /// <summary>
        /// Constructor for Key Diag View 
        /// </summary>
        public KeyDiagView()
        {
            // Running top of the next block in the license container. It starts at 0 here, while
            // PositionKeyInformation starts at VERTICAL_PADDING.
            int yDisplayPos = 0;
            // Running top of the next product button in the button panel.
            int yButtonPos = VERTICAL_BUTTON_OFFSET;

            // Both widths are filled once by CalculateGridWidth and passed to every grid factory
            // call, so all grids share the same widths.
            int gridWidth = 0;
            int maxDataGridWidth = 0;
            
            // Any failure is shown in a message box and not rethrown, so the view stays with
            // whatever blocks were added before the failure.
            try
            {
                // Must run first, because it creates the caches, panels and font used below.
                InitializeKeyDiagView();
                this._assemblyLocation = Utility.GetCurrentAssemblyPath();
                // Singleton; ButtonClickHandler later asks the same instance for a product's
                // license type.
                OblafenKeyDiagDisplayInfo keyDiagDisplayInfo = OblafenKeyDiagDisplayInfo.Instance();

                DataGridObjectHelper helper = new DataGridObjectHelper(this);
                helper.CalculateGridWidth(keyDiagDisplayInfo, _defaultFont, out gridWidth, out maxDataGridWidth);
                IDictionary LicenseDisplayInfo = keyDiagDisplayInfo.KeyDiagLicenseDisplayInfo;

                // One pass per license type: a header block first, then a block for each
                // non-expired product of that type.
                foreach (DictionaryEntry currEntry in LicenseDisplayInfo)
                {
                    //add license header
                    DataTable licenseHeaderDisplayData = ((KeyDiagLicenseTypeDisplayInfo)currEntry.Value).LicenseHeaderDisplayData;
                    // The true flag adds a blank first row, so a header source with 3 rows gives a
                    // bound table of 4 rows.
                    DataTable tableToBind = GetDataTableToBind(licenseHeaderDisplayData, true);
                    
                    DataGrid licenseHeaderGrid = helper.GetDataGridObject(Resource.ResManager["RES_LICENSE_KEY_INFO"], gridWidth, maxDataGridWidth);                    
                    licenseHeaderGrid.SetDataBinding(tableToBind, "");                    

                    // Row height comes from the font height in pixels, not from
                    // PreferredRowHeight; with 4 rows, a 13-pixel row and a 15-pixel caption the
                    // grid is 4*13+15 = 67 pixels tall.
                    int rowHeight = Utility.GetFontHeightInPixels(this, licenseHeaderGrid.Font);
                    int captionHeight = Utility.GetFontHeightInPixels(this, licenseHeaderGrid.CaptionFont);
                    licenseHeaderGrid.Height = tableToBind.Rows.Count * rowHeight + captionHeight;
                    
                    licenseHeaderGrid.Location = new System.Drawing.Point(0, 0);
                    licenseHeaderGrid.Enabled = false; //added to disable user to edit the License Information

                    // Each grid is wrapped in its own UserControl so that the header and each
                    // product can be moved and re-added as single blocks.
                    _licenseHeaderCtrl = new UserControl();
                    _licenseHeaderCtrl.Name = "LicenseHeader";
                    _licenseHeaderCtrl.Controls.Add(licenseHeaderGrid);

                    // Two preferred row heights are added below the grid, which leave the gap
                    // before the next block.
                    _licenseHeaderCtrl.Size = new Size(licenseHeaderGrid.Width + HORIZONTAL_OFFSET, licenseHeaderGrid.Height + (licenseHeaderGrid.PreferredRowHeight * 2));
                    _licenseHeaderCtrl.Location = new System.Drawing.Point(HORIZONTAL_OFFSET, yDisplayPos);
                    _licenseHeaderCtrl.Enabled = false;     //Added to disable the User to edit the License Information
                    // The flat cache receives the header before its products, which gives the
                    // full-view order.
                    _licenseControlsCache.Add(_licenseHeaderCtrl);

                    Pnl_LicenseContainer.Controls.Add(_licenseHeaderCtrl);
                    // Keeps the container at the front of the z-order inside its parent panel.
                    Pnl_LicenseContainer.BringToFront();

                    // The entry is created the first time a license type key is seen; a Hashtable
                    // lookup of a missing key gives null.
                    KeyDiagLicenseTypeUICache licenseUI = (KeyDiagLicenseTypeUICache)_licenseByTypeUICache[currEntry.Key];
                    if (licenseUI == null)
                    {
                        licenseUI = new KeyDiagLicenseTypeUICache();
                        _licenseByTypeUICache.Add(currEntry.Key, licenseUI);
                    }

                    licenseUI.LicenseHeaderUI = _licenseHeaderCtrl;
                    // The next block starts right below this header, gap included.
                    yDisplayPos += _licenseHeaderCtrl.Height;

                    //add product information
                    Hashtable ProductLicenseDisplayData = ((KeyDiagLicenseTypeDisplayInfo)currEntry.Value).ProductLicenseDisplayData;
                    foreach (DictionaryEntry currProductEntry in ProductLicenseDisplayData)
                    {
                        KeyDiagProductDisplay productDisplay = (KeyDiagProductDisplay)currProductEntry.Value;
                        // Expired products get neither a block nor a button.
                        if (false == productDisplay.expired)
                        {
                            DataTable productItems = productDisplay.ProductItems;
                            DataTable tableToBindForProduct = GetDataTableToBind(productItems, true);

                            DataTable productEnums = productDisplay.ProductEnums;
                            // Enumeration rows are appended after the item rows in the same two
                            // columns, so they show as extra rows of the product grid.
                            if (null != productEnums)
                            {
                                foreach (DataRow dr in productEnums.Rows)
                                {
                                    DataRow row = tableToBindForProduct.NewRow();
                                    row["ItemName"] = dr["ItemName"];
                                    row["ItemValue"] = dr["ItemValue"];

                                    tableToBindForProduct.Rows.Add(row);
                                }
                            }

                            DataGrid grid = helper.GetDataGridObject(productDisplay.ProductName, gridWidth, maxDataGridWidth);
                            grid.SetDataBinding(tableToBindForProduct, "");
                            grid.Location = new System.Drawing.Point(0, 0);
                            
                            // Reuses the row and caption heights measured from the header grid, so
                            // item and enumeration rows are sized with the header grid's fonts.
                            grid.Height = tableToBindForProduct.Rows.Count * rowHeight + captionHeight;
                            grid.Enabled = false; //added to disable user to edit the License Information

                            UserControl productCtrl = new UserControl();
                            productCtrl.Name = productDisplay.ProductName;
                            productCtrl.Controls.Add(grid);

                            DataGrid productOptionsGrid = null;
                            int yProductBase = 0;
                            int optionRowHeight = 0;
                            int optionCaptionHeight = 0;

                            ICollection pdOptions = productDisplay.ProductOptions;
                            // The options area is built only when there is at least one option
                            // group; null and empty collections both skip it.
                            if (null != pdOptions && 0 < pdOptions.Count)
                            {
                                // Options start one row height below the item grid.
                                yProductBase = grid.Height + rowHeight;

                                // This empty table gives the RES_OPTIONS heading grid its columns
                                // but no rows, so the grid is only as tall as its caption.
                                DataTable dummyTableToBindForProductOpt = new DataTable("LicenseData");
                                
                                dummyTableToBindForProductOpt.Columns.Add("ItemName");
                                dummyTableToBindForProductOpt.Columns.Add("ItemValue");
                                
                                productOptionsGrid = helper.GetDataGridObjectForOptions(Resource.ResManager["RES_OPTIONS"], gridWidth, maxDataGridWidth);                                
                                optionRowHeight = Utility.GetFontHeightInPixels(this, productOptionsGrid.Font);
                                optionCaptionHeight = Utility.GetFontHeightInPixels(this, productOptionsGrid.CaptionFont);

                                productOptionsGrid.SetDataBinding(dummyTableToBindForProductOpt, "");

                                productOptionsGrid.Height = optionCaptionHeight;
                                productOptionsGrid.Location = new Point(0, yProductBase);
                                productOptionsGrid.Enabled = false; //added to disable user to edit the License Information

                                yProductBase += productOptionsGrid.Height;
                                productCtrl.Controls.Add(productOptionsGrid);

                                // Each option group becomes its own grid, stacked downward from
                                // yProductBase.
                                foreach (KeyDiagOptionDisplay option in pdOptions)
                                {
                                    // False here means no blank first row in option group tables,
                                    // unlike the header and item tables.
                                    DataTable tableForOption = GetDataTableToBind(option.GroupOptions, false);

                                    productOptionsGrid = helper.GetDataGridObjectForOptions(option.OptionGroupName, gridWidth, maxDataGridWidth);
                                    productOptionsGrid.SetDataBinding(tableForOption, "");

                                    optionRowHeight = Utility.GetFontHeightInPixels(this, productOptionsGrid.Font);
                                    optionCaptionHeight = Utility.GetFontHeightInPixels(this, productOptionsGrid.CaptionFont);

                                    // Height rules: with a caption and more than one group, (rows
                                    // + 1) * PreferredRowHeight + caption height (3 rows,
                                    // PreferredRowHeight 16 and caption 15 give 79); with a
                                    // caption and one group, rows * font height + caption height +
                                    // VERTICAL_PADDING; with no caption, rows * font height.
                                    if (true == productOptionsGrid.CaptionVisible)
                                    {
                                        if (pdOptions.Count > 1)
                                            productOptionsGrid.Height = (tableForOption.Rows.Count + 1) * productOptionsGrid.PreferredRowHeight + optionCaptionHeight;
                                        else
                                            productOptionsGrid.Height = tableForOption.Rows.Count * optionRowHeight + optionCaptionHeight + VERTICAL_PADDING;
                                    }
                                    else
                                        productOptionsGrid.Height = tableForOption.Rows.Count * optionRowHeight;

                                    productOptionsGrid.Location = new System.Drawing.Point(0, yProductBase);                                    
                                    productOptionsGrid.Enabled = false; //added to disable user to edit the License Information

                                    // After the loop, yProductBase is the bottom edge of the last
                                    // option grid, and the block height below is based on it.
                                    yProductBase += productOptionsGrid.Height;
                                    productCtrl.Controls.Add(productOptionsGrid);
                                }

                            }
                             productCtrl.Enabled = false; //added to disable user to edit the License Information
                            // Null and empty option collections both size the block from the item
                            // grid alone; otherwise the block reaches down to the last option
                            // grid. Both add two preferred row heights as a gap.
                            if (null == pdOptions)                            
                                productCtrl.Size = new Size(grid.Width + HORIZONTAL_OFFSET, grid.Height + (grid.PreferredRowHeight * 2));
                            else if (0 == pdOptions.Count)
                                productCtrl.Size = new Size(grid.Width + HORIZONTAL_OFFSET, grid.Height + (grid.PreferredRowHeight * 2));
                            else
                                productCtrl.Size = new Size(grid.Width + HORIZONTAL_OFFSET, yProductBase + (grid.PreferredRowHeight * 2));
                            productCtrl.Location = new System.Drawing.Point(HORIZONTAL_OFFSET, yDisplayPos);

                            yDisplayPos += productCtrl.Height;

                            Pnl_LicenseContainer.Controls.Add(productCtrl);
                            Pnl_LicenseContainer.BringToFront();

                            // Keyed by the ProductLicenseDisplayData key, while ButtonClickHandler
                            // looks blocks up by the button Tag, which holds ProductID; the lookup
                            // only works when the two values are equal.
                            Hashtable productLicenseUI = licenseUI.ProductID_ToProductLicenseUI;
                            productLicenseUI.Add(currProductEntry.Key, productCtrl);
                            _licenseControlsCache.Add(productCtrl);

                           
                            // The button takes the product block's name as Name and Text, and the
                            // product ID as Tag.
                            Button cmdBuild = GetButtonObject(productCtrl, productDisplay.ProductID);
                            cmdBuild.Location = new Point(HORIZONTAL_BUTTON_OFFSET, yButtonPos);
                            this.Pnl_ProductBtnContainer.Controls.Add(cmdBuild);
                            // Steps by BUTTON_WIDTH, which places buttons 100 pixels apart.
                            yButtonPos = yButtonPos + BUTTON_WIDTH;
                        }
                     }//to end product for loop
                }//to end for loop

                // Fixed width of 180 for the button panel; the caption and the list container are
                // set to match it.
                this.Pnl_ProductBtnContainer.Width = 180;
                this.Caption_ProductList.Width = this.Pnl_ProductBtnContainer.Width;
                this.Pnl_ProductListContainer.Width = this.Pnl_ProductBtnContainer.Width;
                
            }
            catch (Exception ex)
            {
                string message = Resource.ResManager["RES_EXCEPTION_GENERAL_STATEMENT"];
                string inner = Utility.GetExceptionMessage(ex);

                string strMessage = message + Environment.NewLine + inner;
                MessageBox.Show(strMessage, Resource.ResManager["RES_LICENSE_VIEWER"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                
            }
        }

        #endregion

        /// <summary>
        /// Method serves as one way to save the file to the disk of the controls that are on the Oblafen Key Diag
        /// application.
        /// </summary>
        /// <param name="filename">
        /// The name of the file in which to save to
        /// </param>
        public void SaveToFile(string filename)
        {
            // Writes the XML built from the controls now in the license container as it is, with
            // no stylesheet, unlike SaveCurrentLicenseInfo which writes HTML. Failures are shown
            // in a message box and not passed to the caller.
            try
            {
                XmlDocument doc = XmlHelper.GenerateXmlDom(this.Pnl_LicenseContainer);
                doc.Save(filename);
            }
            catch (Exception ex)
            {
                string message = Resource.ResManager["RES_FAILED_TO_SAVE_LICENSEREPORT"];
                string generalMsg = Resource.ResManager["RES_EXCEPTION_GENERAL_STATEMENT"];
                string inner = Utility.GetExceptionMessage(ex);

                message = message + Environment.NewLine + Environment.NewLine + generalMsg + Environment.NewLine + inner;
                MessageBox.Show(message, Resource.ResManager["RES_LICENSE_VIEWER"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }

        }

        #region private methods

        /// <summary>
        /// Copies the ItemName and ItemValue of every source row, in order, into a new two-column
        /// table named LicenseData, with an optional blank first row. AddUpdatePanel reads Rows[2],
        /// so with the blank row that index is the second source row. A null source throws
        /// KeyDiagException; other failures, such as a missing column or a value that is not a
        /// string (DBNull included, since the explicit string cast rejects it), are wrapped in one.
        /// </summary>
        private DataTable GetDataTableToBind(DataTable keyItemTable, bool setBlankRow)
        {
            DataTable dataTableToBind = null;
            try
            {
                if (null == keyItemTable)
                {
                    throw new KeyDiagException(OblafenExceptionSeverity.Failure, KeyDiagMessage.KeyDiagDisplayPosition, null);
                }

                dataTableToBind = new DataTable("LicenseData");
                dataTableToBind.Columns.Add("ItemName");
                dataTableToBind.Columns.Add("ItemValue");

                // The blank row shifts every source row down by one index.
                if (setBlankRow)
                {
                    DataRow newRow = dataTableToBind.NewRow();
                    newRow["ItemName"] = "";
                    newRow["ItemValue"] = "";
                    dataTableToBind.Rows.Add(newRow);
                }

                foreach (DataRow keyItemsDataRow in keyItemTable.Rows)
                {
                    DataRow newRow = dataTableToBind.NewRow();
                    newRow["ItemName"] = (string)keyItemsDataRow["ItemName"];
                    newRow["ItemValue"] = (string)keyItemsDataRow["ItemValue"];
                    dataTableToBind.Rows.Add(newRow);
                }
            }
            catch (KeyDiagException)
            {
                throw;
            }
            catch (Exception ex)
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, KeyDiagMessage.KeyDiagDisplayPosition, ex);
            }
            return dataTableToBind;
        }
        #endregion

        #region auto-generated UI code
        /// <summary>
        /// Disposes of the base class objects and additionally disposes any additional components.
        /// </summary>
        /// <param name="disposing">
        /// true if the objects are to be disposed, otherwise, false.
        /// </param>
		protected override void Dispose(bool disposing)
		{
			// Releases the component container if one exists; the base Dispose then disposes the
			// child controls.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}
		#region Component Designer generated code
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(KeyDiagView));
            this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
            this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.Name = "KeyDiagView";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
        }
		#endregion
        #endregion

        /// <summary>
        /// Creates the caches, the default font and every panel, and sets their docking, all under
        /// suspended layout. The constructor depends on all of these being ready. Exceptions go to
        /// the caller, and the constructor's catch shows them.
        /// </summary>
        private void InitializeKeyDiagView()
        {
            try
            {
                _defaultFont = new Font(Resource.ResManager["RES_FONT_NAME_DEFAULT"], Constants.FONT_SIZE_DEFAULT);

                this._licenseControlsCache = new ArrayList();
                this._licenseByTypeUICache = new Hashtable();

                this.Pnl_ProductListContainer = new System.Windows.Forms.Panel();
                this.Pnl_ProductBtnContainer = new System.Windows.Forms.Panel();
                this.Caption_ProductList = new IssueVision.PaneCaption();

                Pnl_MainLicensePanel = new System.Windows.Forms.Panel();
                Pnl_MainLicenseUpdatePanel = new System.Windows.Forms.Panel();
                this.splitter1 = new System.Windows.Forms.Splitter();
                this.Caption_ProductLicenseInfo = new IssueVision.PaneCaption();
                this.Pnl_LicenseContainer = new System.Windows.Forms.UserControl();
                
                // Layout is suspended so the docking settings below are applied once, at
                // ResumeLayout, and not after each change.
                this.Pnl_ProductListContainer.SuspendLayout();
                this.Pnl_MainLicensePanel.SuspendLayout();
                this.SuspendLayout();

                //
                // Pnl_ProductListContainer
                //

                this.Pnl_ProductListContainer.AutoScroll = false;
                // The button panel is added before the caption; docking handles the last-added
                // control first, so the caption takes the top strip and the button panel fills the
                // strip below it on the left.
                this.Pnl_ProductListContainer.Controls.Add(this.Pnl_ProductBtnContainer);
                this.Pnl_ProductListContainer.Controls.Add(this.Caption_ProductList);
                this.Pnl_ProductListContainer.Dock = System.Windows.Forms.DockStyle.Left;
                this.Pnl_ProductListContainer.Name = "Pnl_ProductListContainer";
                this.Pnl_ProductListContainer.Visible = true;

                //
                // Pnl_ProductBtnContainer
                //

                this.Pnl_ProductBtnContainer.AutoScroll = true;
                this.Pnl_ProductBtnContainer.BackColor = Oblafen.Licensing.KeyDiag.Constants.SYSTEM_COLOR;
                this.Pnl_ProductBtnContainer.Dock = System.Windows.Forms.DockStyle.Left;
                this.Pnl_ProductBtnContainer.Name = "Pnl_ProductBtnContainer";


                //
                // Caption_ProductList
                //
                this.Caption_ProductList.AllowActive = false;
                this.Caption_ProductList.AntiAlias = false;
                this.Caption_ProductList.Dock = System.Windows.Forms.DockStyle.Top;
                this.Caption_ProductList.Name = "Caption_ProductList";
                this.Caption_ProductList.Caption = Resource.ResManager["RES_OBLAFEN_PRODUCTS"];
                this.Caption_ProductList.Visible = true;


                //
                // splitter1
                //
                this.splitter1.BackColor = System.Drawing.SystemColors.Control;
                this.splitter1.Dock = System.Windows.Forms.DockStyle.Left;
                // The splitter is disabled, so it works only as a fixed 5-pixel divider and the
                // user cannot drag it.
                this.splitter1.Enabled = false;
                this.splitter1.Name = "splitter1";
                this.splitter1.Size = new System.Drawing.Size(5, 720);
                this.splitter1.TabStop = false;
                //
                // Caption_ProductLicenseInfo
                //
                this.Caption_ProductLicenseInfo.AllowActive = false;
                this.Caption_ProductLicenseInfo.AntiAlias = false;
                this.Caption_ProductLicenseInfo.Dock = System.Windows.Forms.DockStyle.Top;
                this.Caption_ProductLicenseInfo.Name = "Caption_ProductLicenseInfo";
                Caption_ProductLicenseInfo.Caption = Resource.ResManager["RES_OBLAFEN_LICENSE_KEY_TITLE"];
                Caption_ProductLicenseInfo.Visible = true;
                
                
                //
                // Pnl_LicenseContainer
                //
                this.Pnl_LicenseContainer.Dock = System.Windows.Forms.DockStyle.Fill;
                this.Pnl_LicenseContainer.Name = "Pnl_LicenseContainer";                
                this.Pnl_LicenseContainer.AutoScroll = true;
                this.Pnl_LicenseContainer.Enabled = true;
                //
                // Pnl_MainLicensePanel
                //
                this.Pnl_MainLicensePanel.Dock = System.Windows.Forms.DockStyle.Fill;
                this.Pnl_MainLicensePanel.Name = "Pnl_MainLicensePanel";
                // Same pattern as the product list: the fill container is added before its caption
                // so that the caption takes the top and the container fills the rest.
                this.Pnl_MainLicensePanel.Controls.Add(Pnl_LicenseContainer);
                this.Pnl_MainLicensePanel.Controls.Add(Caption_ProductLicenseInfo);
                //
                // Pnl_MainLicenseUpdatePanel
                //
                this.Pnl_MainLicenseUpdatePanel.SetBounds(HORIZONTAL_OFFSET, this.Top, this.Width / 2, BUTTON_WIDTH, BoundsSpecified.Width);
                this.Pnl_MainLicenseUpdatePanel.Dock = System.Windows.Forms.DockStyle.Right;

                this.BackColor = Oblafen.Licensing.KeyDiag.Constants.SYSTEM_COLOR;
                // The order of these Add calls decides how the docked panels are placed, because
                // docking works from the last-added control backward.
                this.Controls.Add(this.splitter1);
                this.Controls.Add(this.Pnl_MainLicensePanel);
                this.Controls.Add(this.Pnl_ProductListContainer);
                this.Name = "KeyDiagView";

                this.Pnl_ProductListContainer.ResumeLayout(false);
                this.Pnl_MainLicensePanel.ResumeLayout(false);
                this.ResumeLayout(false);



            }
            catch (System.Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Public dispatcher for the outer buttons, chosen by the Name of the clicked button; a
        /// name that matches no case is ignored. The sender must be a Button, or the cast throws.
        /// </summary>
        public void ButtonHandler(object sender)
        {
            Button button = (Button)sender;
            switch (button.Name)
            {
                // Shows the full view again: clears any product highlight and stacks every cached
                // block.
                case "Btn_Summary":
                    {
                        if (_selectedButton != null)
                        {
                            _selectedButton.BackColor = Oblafen.Licensing.KeyDiag.Constants.SYSTEM_COLOR;
                            _selectedButton.Update();
                            _selectedButton = null;
                        }

                        PositionKeyInformation(this.Pnl_LicenseContainer, _licenseControlsCache);
                        break;
                    }

                // Exports what the license container shows now as HTML.
                case "Btn_Save":
                    {
                        SaveCurrentLicenseInfo();
                        break;
                    }

                // Prints what the license container shows now.
                case "Btn_Print":
                    {
                        PrintCurrentLicenseInfo();
                        break;
                    }
                // The button texts "Compare" and "Current Key" serve as the mode switch. A button
                // whose text is "Compare" starts compare mode (file pick, then update panel); one
                // whose text is "Current Key" closes it. This method changes the text back to
                // "Current Key" only on cancel or failure.
                case "Btn_Compare":
                    {
                        // The buttons are looked for among the controls of this view's parent's
                        // parent, so this view must sit two levels below the control that holds
                        // them.
                        for (int i = 0; i <= (this.Parent.Parent.Controls.Count - 1); i = i + 1)
                        {
                            if (this.Parent.Parent.Controls[i] is Button)
                            {
                                if (this.Parent.Parent.Controls[i].Text == "Compare")
                                {
                                    OpenFileDialog tmp = new OpenFileDialog();
                                    tmp.InitialDirectory = @"C:\";
                                    // Offers key files with the .plic extension first and all
                                    // files second.
                                    tmp.Filter = @"Key Files (*.plic)|*.plic|All Files (*.*)|*.*||";

                                    // Show the Dialog.
                                    DialogResult result = tmp.ShowDialog();
                                    // On cancel the button text becomes "Current Key" and the
                                    // method returns right away, without looking at the remaining
                                    // controls.
                                    if (result == System.Windows.Forms.DialogResult.Cancel)
                                    {
                                        this.Parent.Parent.Controls[i].Text = "Current Key";
                                        return;
                                    }

                                    // Where the chosen path is stored depends on the OS major
                                    // version: below 6 (before Windows Vista) it goes to the
                                    // registry, otherwise to a text file. In both cases it is
                                    // stored before AddUpdatePanel reads the update display info.
                                    OperatingSystem osVersion = Environment.OSVersion;

                                    if (osVersion.Version.Major < 6)
                                    {
                                        // The subkey is opened writable, and created when it does
                                        // not exist, before the file path is stored as a named
                                        // value.
                                        Microsoft.Win32.RegistryKey ccfKey = Microsoft.Win32.Registry.ClassesRoot.OpenSubKey(".ccflic", true);
                                        if (ccfKey == null)
                                        {
                                            ccfKey = Microsoft.Win32.Registry.ClassesRoot.CreateSubKey(".ccflic");
                                        }
                                        ccfKey.SetValue("CCFLICSW", tmp.FileName);
                                        ccfKey.Close();
                                    }
                                    else
                                    {
                                        // The folder is created if needed, and StreamWriter
                                        // replaces any earlier UpdateFile.txt with just the path,
                                        // with no line break.
                                        DirectoryInfo info = new DirectoryInfo(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData));
                                        Directory.CreateDirectory(info.ToString() + "\\Oblafen\\Licensing");
                                        StreamWriter sw = new StreamWriter(info.ToString() + "\\Oblafen\\Licensing\\UpdateFile.txt");
                                        sw.Write(tmp.FileName);
                                        sw.Close();
                                    }

                                    // AddUpdatePanel returns false only when the serial numbers do
                                    // not match. The second call then removes and disposes the
                                    // partly built update panel and shows the product list again.
                                    if (!AddUpdatePanel(true))
                                    {
                                        AddUpdatePanel(false);
                                        this.Parent.Parent.Controls[i].Text = "Current Key";
                                    }
                                       
                                }
                                else if (this.Parent.Parent.Controls[i].Text == "Current Key")
                                {
                                    // Leaves compare mode: removes the update panel and shows the
                                    // product list again.
                                    AddUpdatePanel(false);
                                }

                            }

                        }

                        break;
                    }

                default:
                    {
                        break;
                    }
            }
        }

        /// <summary>
        /// Asks for an .htm or .html target and builds XML from the controls in the license
        /// container, so a single-product view exports only that product. It then turns the XML
        /// into HTML with the embedded stylesheet. Failures, and cancel, never reach the caller;
        /// failures are shown in a message box.
        /// </summary>
        private void SaveCurrentLicenseInfo()
        {
            try
            {
                SaveFileDialog dlg = new SaveFileDialog();

                dlg.Filter = Resource.ResManager["RES_FILTER_WEBPAGE"] + " (*.htm;*.html)|*.htm;*html";
                DialogResult result = dlg.ShowDialog();

                if (result == DialogResult.OK)
                {
                    XmlDocument doc = XmlHelper.GenerateXmlDom(this.Pnl_LicenseContainer);

                    // The resource name is "<namespace>.KeyDiagXsl.xsl", the name the build gives
                    // an embedded file that sits in the project root with the default namespace.
                    Stream Xslstream = Assembly.GetExecutingAssembly().GetManifestResourceStream(this.GetType().Namespace + "." + XSL_FILESAVE);

                    XmlHelper.TransformToHtml(Xslstream, doc, dlg.FileName);
                }
            }
            catch (Exception ex)
            {
                string message = Resource.ResManager["RES_FAILED_TO_SAVE_LICENSEREPORT"];
                string generalMsg = Resource.ResManager["RES_EXCEPTION_GENERAL_STATEMENT"];
                string inner = Utility.GetExceptionMessage(ex);

                message = message + Environment.NewLine + Environment.NewLine + generalMsg + Environment.NewLine + inner;
                MessageBox.Show(message, Resource.ResManager["RES_LICENSE_VIEWER"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// Gives the print document the live control collection, so what is printed matches what
        /// the container shows: the full view or a single product.
        /// </summary>
        private void PrintCurrentLicenseInfo()
        {
            try
            {
                _printDoc.Controls = this.Pnl_LicenseContainer.Controls;

                PrintDialog printDlg = new PrintDialog();
                printDlg.Document = _printDoc;

                DialogResult result = printDlg.ShowDialog();
                if (result == DialogResult.OK)
                {
                    _printDoc.Print();
                }
            }
            catch (Exception ex)
            {
                string message = Resource.ResManager["RES_FAILED_TO_PRINT_LICENSEREPORT"];
                string generalMsg = Resource.ResManager["RES_EXCEPTION_GENERAL_STATEMENT"];
                string inner = Utility.GetExceptionMessage(ex);

                message = message + Environment.NewLine + Environment.NewLine + generalMsg + Environment.NewLine + inner;
                MessageBox.Show(message, Resource.ResManager["RES_LICENSE_VIEWER"], MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        /// <summary>
        /// With true: hides the product list, clears any highlight and brings back the full current
        /// view, then builds a right-docked panel of update blocks from the update display info. It
        /// first checks that the license serial numbers match. It returns false only on a mismatch,
        /// and by then splitter2 is already in the update panel, which is why the caller then calls
        /// it with false. With false: removes the update panel, shows the list again and disposes
        /// the panel's children.
        /// </summary>
        private bool AddUpdatePanel(bool AddPanel)
        {
          
            if (AddPanel)
            {
                this.Pnl_ProductListContainer.Hide();

                if (_selectedButton != null)
                {
                    _selectedButton.BackColor = Oblafen.Licensing.KeyDiag.Constants.SYSTEM_COLOR;
                    _selectedButton.Update();
                    _selectedButton = null;
                }

                PositionKeyInformation(this.Pnl_LicenseContainer, _licenseControlsCache);

                Cursor.Current = Cursors.WaitCursor;

                int yDisplayPos = 0;
                int gridWidth = 0;
                int maxDataGridWidth = 0;

                // Width is reset to half of the view's current width each time compare mode
                // starts.
                this.Pnl_MainLicenseUpdatePanel.SetBounds(HORIZONTAL_OFFSET, this.Top, this.Width / 2, BUTTON_WIDTH, BoundsSpecified.Width);
                
                // A new container is made on each call; the false branch disposes it along with
                // the other children of the update panel.
                UserControl Pnl_LicenseUpdateContainer = new UserControl();
                
                PaneCaption Caption_ProductLicenseUpdateInfo = new IssueVision.PaneCaption();

                Caption_ProductLicenseUpdateInfo.Dock = System.Windows.Forms.DockStyle.Top;
                Caption_ProductLicenseUpdateInfo.Name = "Caption_ProductLicenseUpdateInfo";
                // Red caption colors mark the update panel.
                Caption_ProductLicenseUpdateInfo.InactiveGradientHighColor = System.Drawing.Color.FromArgb(255, 0, 0);
                Caption_ProductLicenseUpdateInfo.InactiveGradientLowColor = System.Drawing.Color.FromArgb(195, 0, 0);
                Caption_ProductLicenseUpdateInfo.Caption = "License Update Information";
                Caption_ProductLicenseUpdateInfo.Visible = true;

                //Panel container to add the License Panels
                Pnl_LicenseUpdateContainer.Dock = System.Windows.Forms.DockStyle.Fill;
                Pnl_LicenseUpdateContainer.Name = "Pnl_LicenseUpdateContainer";
                Pnl_LicenseUpdateContainer.AutoScroll = true;
                Pnl_LicenseUpdateContainer.Enabled = true;

                //Added to adjust the width of the new panel that is to display Update Messages

                Splitter splitter2 = new Splitter();
                splitter2.BackColor = System.Drawing.SystemColors.GrayText;
                splitter2.BackColor = System.Drawing.SystemColors.Control;
                splitter2.Dock = System.Windows.Forms.DockStyle.Left;
                splitter2.Enabled = false;
                splitter2.Name = "splitter2";
                splitter2.Size = new System.Drawing.Size(5, 720);
                splitter2.TabStop = false;
                Pnl_MainLicenseUpdatePanel.Controls.Add(splitter2);

                try
                {
                    // Both start as "0", so when neither table has a serial number row they still
                    // compare equal. loadedKey is read from the update display info and updateKey
                    // from the current one.
                    string loadedKey = "0";
                    string updateKey = "0";

                    // A second singleton, separate from the current display info, that provides
                    // the data shown in the update panel.
                    OblafenKeyDiagUpdateDisplayInfo keyDiagDisplayInfo = OblafenKeyDiagUpdateDisplayInfo.Instance();

                    DataGridObjectHelper helper = new DataGridObjectHelper(this);
                    helper.CalculateGridWidth(keyDiagDisplayInfo, _defaultFont, out gridWidth, out maxDataGridWidth);
                    IDictionary LicenseDisplayInfo = keyDiagDisplayInfo.KeyDiagLicenseDisplayInfo;

                    

                    foreach (DictionaryEntry currEntry in LicenseDisplayInfo)
                    {
                        //add license header
                        DataTable licenseHeaderDisplayData = ((KeyDiagLicenseTypeDisplayInfo)currEntry.Value).LicenseHeaderDisplayData;
                        DataTable tableToBind = GetDataTableToBind(licenseHeaderDisplayData, true);
                        // Third row of the bound table, which is the second source row because of
                        // the blank first row. A header with fewer than two source rows throws
                        // here, and the catch below reports it.
                        DataRow loadedRow = tableToBind.Rows[2];
                        bool FirstFoundLicenseSerialNum = false;
                        // The cells of the row are ItemName then ItemValue; after a cell equal to
                        // "License Serial Number" is found, the next string cell becomes the key.
                        // For example ["License Serial Number", "12345"] gives "12345". If the
                        // label is not found the earlier value is kept.
                        foreach (Object obj in loadedRow.ItemArray)
                        {
                            if (obj is String)
                            {
                                if (FirstFoundLicenseSerialNum == true)
                                {
                                    loadedKey = obj.ToString();
                                    break;
                                }
                                else
                                {
                                    if (obj.ToString() == "License Serial Number")
                                    {
                                        FirstFoundLicenseSerialNum = true;
                                    }
                                }
                            }
                        }

                        OblafenKeyDiagDisplayInfo keyDiagCurrentDisplayInfo = OblafenKeyDiagDisplayInfo.Instance();

                        IDictionary LicenseCurrentDisplayInfo = keyDiagCurrentDisplayInfo.KeyDiagLicenseDisplayInfo;
                        // The update serial is checked against the header of every license type in
                        // the current info, so a mismatch with any one of them ends the build.
                        foreach (DictionaryEntry currEntryCurrent in LicenseCurrentDisplayInfo)
                        {
                            //add license header
                            DataTable licenseHeaderCurrentDisplayData = ((KeyDiagLicenseTypeDisplayInfo)currEntryCurrent.Value).LicenseHeaderDisplayData;
                            DataTable tableToBindCurrent = GetDataTableToBind(licenseHeaderCurrentDisplayData, true);
                            DataRow updatedRow = tableToBindCurrent.Rows[2];
                            FirstFoundLicenseSerialNum = false;
                            foreach (Object obj in updatedRow.ItemArray)
                            {
                                if (obj is String)
                                {
                                    if (FirstFoundLicenseSerialNum == true)
                                    {
                                        updateKey = obj.ToString();
                                        break;
                                    }
                                    else
                                    {
                                        if (obj.ToString() == "License Serial Number")
                                        {
                                            FirstFoundLicenseSerialNum = true;
                                        }
                                    }
                                }
                            }
                            // The check is skipped when a file named OverrideSerialCheck.dll sits
                            // next to the executable and any of its lines, read as plain text, is
                            // exactly the marker text below.
                            bool skipKeyCheck = false;
                            // Uses the executable's folder, which can differ from
                            // _assemblyLocation used for bitmaps.
                            string AssemblyFilePath = System.IO.Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath);
                            AssemblyFilePath += @"\OverrideSerialCheck.dll";
                            if (System.IO.File.Exists(AssemblyFilePath))
                            {
                                // Create an instance of StreamReader to read from a file.
                                using (StreamReader sr = System.IO.File.OpenText(AssemblyFilePath))
                                {
                                    string s = "";
                                    while ((s = sr.ReadLine()) != null)
                                    {
                                        if (s.ToString() == "Bypass license serial number check")
                                        {
                                            skipKeyCheck = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            // Returns without resetting the cursor and leaves the partly built
                            // panel for the caller to remove.
                            if (!loadedKey.Equals(updateKey) && !skipKeyCheck)
                            {
                                MessageBox.Show("The update file did not match the license key that was found.");
                                return false;
                            }
                        }

                        // From here the build is the same as in the constructor, with red
                        // captions, but the update blocks are not added to either cache, so the
                        // summary and product buttons never show them.
                        DataGrid licenseHeaderGrid = helper.GetDataGridObject(Resource.ResManager["RES_LICENSE_KEY_INFO"], gridWidth, maxDataGridWidth);
                        licenseHeaderGrid.SetDataBinding(tableToBind, "");

                        int rowHeight = Utility.GetFontHeightInPixels(this, licenseHeaderGrid.Font);
                        int captionHeight = Utility.GetFontHeightInPixels(this, licenseHeaderGrid.CaptionFont);
                        licenseHeaderGrid.Height = tableToBind.Rows.Count * rowHeight + captionHeight;

                        licenseHeaderGrid.Location = new System.Drawing.Point(0, 0);
                        licenseHeaderGrid.Enabled = false; //added to disable user to edit the License Information

                        _licenseHeaderCtrl = new UserControl();
                        _licenseHeaderCtrl.Name = "LicenseHeader";
                        // Red caption text marks update grids apart from the current ones.
                        licenseHeaderGrid.CaptionForeColor = System.Drawing.Color.FromArgb(255, 0, 0);
                        _licenseHeaderCtrl.Controls.Add(licenseHeaderGrid);

                        _licenseHeaderCtrl.Size = new Size(licenseHeaderGrid.Width + HORIZONTAL_OFFSET, licenseHeaderGrid.Height + (licenseHeaderGrid.PreferredRowHeight * 2));
                        _licenseHeaderCtrl.Location = new System.Drawing.Point(HORIZONTAL_OFFSET, yDisplayPos);
                        _licenseHeaderCtrl.Enabled = false;     //Added to disable the User to edit the License Information

                        Pnl_LicenseUpdateContainer.Controls.Add(_licenseHeaderCtrl);

                        Pnl_LicenseUpdateContainer.BringToFront();


                        // The next update block starts below this header.
                        yDisplayPos += _licenseHeaderCtrl.Height;

                        //add product information
                        Hashtable ProductLicenseDisplayData = ((KeyDiagLicenseTypeDisplayInfo)currEntry.Value).ProductLicenseDisplayData;
                        foreach (DictionaryEntry currProductEntry in ProductLicenseDisplayData)
                        {
                            KeyDiagProductDisplay productDisplay = (KeyDiagProductDisplay)currProductEntry.Value;
                            // Expired update products are skipped here too.
                            if (false == productDisplay.expired)
                            {
                                DataTable productItems = productDisplay.ProductItems;
                                DataTable tableToBindForProduct = GetDataTableToBind(productItems, true);

                                DataTable productEnums = productDisplay.ProductEnums;
                                if (null != productEnums)
                                {
                                    foreach (DataRow dr in productEnums.Rows)
                                    {
                                        DataRow row = tableToBindForProduct.NewRow();
                                        row["ItemName"] = dr["ItemName"];
                                        row["ItemValue"] = dr["ItemValue"];

                                        tableToBindForProduct.Rows.Add(row);
                                    }
                                }

                                DataGrid grid = helper.GetDataGridObject(productDisplay.ProductName, gridWidth, maxDataGridWidth);
                                grid.SetDataBinding(tableToBindForProduct, "");
                                grid.Location = new System.Drawing.Point(0, 0);
                                grid.CaptionForeColor = System.Drawing.Color.FromArgb(255, 0, 0);

                                grid.Height = tableToBindForProduct.Rows.Count * rowHeight + captionHeight;
                                grid.Enabled = false; //added to disable user to edit the License Information

                                UserControl productCtrl = new UserControl();
                                productCtrl.Name = productDisplay.ProductName;
                                productCtrl.Controls.Add(grid);

                                DataGrid productOptionsGrid = null;
                                int yProductBase = 0;
                                int optionRowHeight = 0;
                                int optionCaptionHeight = 0;

                                ICollection pdOptions = productDisplay.ProductOptions;
                                if (null != pdOptions && 0 < pdOptions.Count)
                                {
                                    // Options start one row height below the item grid, as in the
                                    // constructor.
                                    yProductBase = grid.Height + rowHeight;

                                    DataTable dummyTableToBindForProductOpt = new DataTable("LicenseData");

                                    dummyTableToBindForProductOpt.Columns.Add("ItemName");
                                    dummyTableToBindForProductOpt.Columns.Add("ItemValue");

                                    productOptionsGrid = helper.GetDataGridObjectForOptions(Resource.ResManager["RES_OPTIONS"], gridWidth, maxDataGridWidth);
                                    optionRowHeight = Utility.GetFontHeightInPixels(this, productOptionsGrid.Font);
                                    optionCaptionHeight = Utility.GetFontHeightInPixels(this, productOptionsGrid.CaptionFont);

                                    productOptionsGrid.SetDataBinding(dummyTableToBindForProductOpt, "");

                                    productOptionsGrid.Height = optionCaptionHeight;
                                    productOptionsGrid.Location = new Point(0, yProductBase);
                                    productOptionsGrid.Enabled = false; //added to disable user to edit the License Information

                                    yProductBase += productOptionsGrid.Height;
                                    productOptionsGrid.CaptionForeColor = System.Drawing.Color.FromArgb(255, 0, 0);
                                    productCtrl.Controls.Add(productOptionsGrid);

                                    foreach (KeyDiagOptionDisplay option in pdOptions)
                                    {
                                        DataTable tableForOption = GetDataTableToBind(option.GroupOptions, false);

                                        productOptionsGrid = helper.GetDataGridObjectForOptions(option.OptionGroupName, gridWidth, maxDataGridWidth);
                                        productOptionsGrid.SetDataBinding(tableForOption, "");

                                        optionRowHeight = Utility.GetFontHeightInPixels(this, productOptionsGrid.Font);
                                        optionCaptionHeight = Utility.GetFontHeightInPixels(this, productOptionsGrid.CaptionFont);

                                        // Same height rules as the constructor: caption with
                                        // several groups, caption with one group, or no caption.
                                        if (true == productOptionsGrid.CaptionVisible)
                                        {
                                            if (pdOptions.Count > 1)
                                                productOptionsGrid.Height = (tableForOption.Rows.Count + 1) * productOptionsGrid.PreferredRowHeight + optionCaptionHeight;
                                            else
                                                productOptionsGrid.Height = tableForOption.Rows.Count * optionRowHeight + optionCaptionHeight + VERTICAL_PADDING;
                                        }
                                        else
                                            productOptionsGrid.Height = tableForOption.Rows.Count * optionRowHeight;

                                        productOptionsGrid.Location = new System.Drawing.Point(0, yProductBase);
                                        productOptionsGrid.Enabled = false; //added to disable user to edit the License Information

                                        yProductBase += productOptionsGrid.Height;
                                        productOptionsGrid.CaptionForeColor = System.Drawing.Color.FromArgb(255, 0, 0);
                                        productCtrl.Controls.Add(productOptionsGrid);
                                    }

                                }
                                productCtrl.Enabled = false; //added to disable user to edit the License Information
                                // Same block sizing as the constructor: null and empty options
                                // size from the item grid, otherwise from the last option grid.
                                if (null == pdOptions)
                                    productCtrl.Size = new Size(grid.Width + HORIZONTAL_OFFSET, grid.Height + (grid.PreferredRowHeight * 2));
                                else if (0 == pdOptions.Count)
                                    productCtrl.Size = new Size(grid.Width + HORIZONTAL_OFFSET, grid.Height + (grid.PreferredRowHeight * 2));
                                else
                                    productCtrl.Size = new Size(grid.Width + HORIZONTAL_OFFSET, yProductBase + (grid.PreferredRowHeight * 2));
                                productCtrl.Location = new System.Drawing.Point(HORIZONTAL_OFFSET, yDisplayPos);

                                yDisplayPos += productCtrl.Height;

                                Pnl_LicenseUpdateContainer.Controls.Add(productCtrl);

                                Pnl_LicenseUpdateContainer.BringToFront();
                                // These three Add calls sit inside the product loop, so the update
                                // panel is shown only if at least one non-expired update product
                                // exists. The container is added before the caption so that the
                                // caption takes the top.
                                this.Pnl_MainLicenseUpdatePanel.Controls.Add(Pnl_LicenseUpdateContainer);

                                this.Pnl_MainLicenseUpdatePanel.Controls.Add(Caption_ProductLicenseUpdateInfo);
                                
                                this.Controls.Add(this.Pnl_MainLicenseUpdatePanel);

                            }//if statement for not expired product
                        }//product entry for loop
                    }//outer for loop for LicenseDisplayData

                }//end try
                catch (Exception ex)
                {
                    string message = Resource.ResManager["RES_EXCEPTION_GENERAL_STATEMENT"];
                    string inner = Utility.GetExceptionMessage(ex);

                    string strMessage = message + Environment.NewLine + inner;
                    MessageBox.Show(strMessage, Resource.ResManager["RES_LICENSE_VIEWER"], MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                // Reached on every true-branch path except the mismatch return.
                Cursor.Current = Cursors.Default;
            }//if

            else
            {
                // Removing the panel from the view comes first, so its children are no longer on
                // screen while they are disposed below.
                this.Controls.Remove(this.Pnl_MainLicenseUpdatePanel);
                this.Pnl_ProductListContainer.Show();
                // The splitter, caption and containers are made anew on each compare, so the old
                // ones are disposed here; disposing a control also removes it from the panel.
                while (this.Pnl_MainLicenseUpdatePanel.Controls.Count > 0)
                {
                    this.Pnl_MainLicenseUpdatePanel.Controls[0].Dispose();
                }

            }//add and remove panel for update panel

            return true;
        }
        /// <summary>
        /// Creates a flat product button of BUTTON_WIDTH by BUTTON_HEIGHT that shows the bitmap for
        /// productID, or the default bitmap, above the product name. Any failure, including a
        /// missing default image, is wrapped in KeyDiagException with the product name.
        /// </summary>
        private Button GetButtonObject(Control userControl, int productID)
        {
            Button button;

            try
            {
                button = new Button();
                button.Size = new Size(BUTTON_WIDTH, BUTTON_HEIGHT);
                button.Name = userControl.Name;
                button.Text = userControl.Name;
                button.Tag = productID;
                button.FlatStyle = FlatStyle.Flat;

                string filename;
                // The product ID in decimal is the bitmap's file name, so product 12 is looked for
                // as <assembly path>\Bitmaps\12.bmp.
                string imageNumber = Convert.ToString(productID, 10);
                FileInfo fileInfo = new FileInfo(_assemblyLocation + IMAGES_DIRECTORY + imageNumber + IMAGES_EXTENSION);
                if (fileInfo.Exists)
                {
                    filename = _assemblyLocation + IMAGES_DIRECTORY + imageNumber + IMAGES_EXTENSION;
                }
                else
                {
                    filename = _assemblyLocation + IMAGES_DIRECTORY + IMAGES_DEFAULT;
                }

                Bitmap bmp = new Bitmap(filename);
                // The pixel at (1, 1) is taken as the background color and made transparent across
                // the whole image.
                Color c = bmp.GetPixel(1, 1);
                bmp.MakeTransparent(c);
                button.Image = bmp;
                button.ImageAlign = ContentAlignment.TopCenter;
                button.TextAlign = ContentAlignment.BottomCenter;
                button.BackColor = Oblafen.Licensing.KeyDiag.Constants.SYSTEM_COLOR;

                // Product buttons are wired to ButtonClickHandler, not to ButtonHandler.
                button.Click += new EventHandler(this.ButtonClickHandler);
            }
            catch (Exception ex)
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, KeyDiagMessage.ProductButtonDisplayPosition, ex, userControl.Name);
            }
            return button;
        }

        /// <summary>
        /// Highlights the clicked product button and shows only that product's license type header
        /// and product block. Clicking the highlighted button again returns early and leaves the
        /// view as it is; any other button first removes the old highlight.
        /// </summary>
        private void ButtonClickHandler(object sender, EventArgs e)
        {
            try
            {
                Button button = (Button)sender;
                // The color is set before the same-button check, so a repeated click only applies
                // the same highlight again.
                button.BackColor = System.Drawing.SystemColors.ActiveBorder;

                if (null != _selectedButton)
                {
                    if (object.ReferenceEquals(button, _selectedButton))
                        return;
                    else
                    {
                        _selectedButton.BackColor = Oblafen.Licensing.KeyDiag.Constants.SYSTEM_COLOR;
                        // Update repaints the old button at once.
                        _selectedButton.Update();
                    }
                }

                _selectedButton = button;

                OblafenKeyDiagDisplayInfo keyDiagDisplayInfo = OblafenKeyDiagDisplayInfo.Instance();
                // The display info indexer maps the product ID in Tag to its license type key,
                // which picks the cache entry filled by the constructor.
                int licenseType = keyDiagDisplayInfo[(int)button.Tag];

                KeyDiagLicenseTypeUICache licenseUI = (KeyDiagLicenseTypeUICache)_licenseByTypeUICache[licenseType];
                Control currProduct = (Control)licenseUI.ProductID_ToProductLicenseUI[button.Tag];

                ArrayList controls = new ArrayList();
                controls.Add(licenseUI.LicenseHeaderUI);
                controls.Add(currProduct);
                // Only two blocks are passed, so the container shows just the header at the top
                // and the product block under it.
                PositionKeyInformation(this.Pnl_LicenseContainer, controls);

            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Removes every control from the container and adds the given ones back in collection
        /// order, stacked from VERTICAL_PADDING at HORIZONTAL_OFFSET. With blocks 100 and 150 tall
        /// they land at y = 2 and y = 102. The cached blocks are only removed, not disposed, which
        /// is why later calls can add them again.
        /// </summary>
        private void PositionKeyInformation(Control containerCtrl, ICollection controls)
        {
            int yDisplayPos = VERTICAL_PADDING;
            try
            {
                containerCtrl.Controls.Clear();
                // Every item must be a Control; the foreach cast throws for anything else.
                foreach (Control crtCtrl in controls)
                {
                    crtCtrl.Location = new System.Drawing.Point(HORIZONTAL_OFFSET, yDisplayPos);

                    containerCtrl.Controls.Add(crtCtrl);
                    yDisplayPos += crtCtrl.Height;
                }
                // Puts the container at the front of its parent's z-order after refilling it.
                containerCtrl.BringToFront();
            }
            catch (Exception)
            {
                throw;
            }
        }

    }

}
