/*
 * Builds read-only two-column WinForms grids of name and value rows, and measures text so the
 * grids can share column widths. CalculateGridWidth walks each license type's header table and
 * each product's item, enum and option-group tables. For every table it calls
 * CalculateGridColumnWidth, which raises two running-maximum width fields. The caller passes the
 * resulting widths back into the GetDataGridObject methods. Those methods build the grid through
 * CreateDataGridObject, then set fonts and a row height measured against the parent control.
 * Failures other than KeyDiagException are wrapped in KeyDiagException with a grid error code.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using Oblafen.Utilities;

namespace Oblafen.Licensing.KeyDiag
{
    /// <summary>
    /// Creates and sizes the data grids used to display key information.
    /// </summary>
    internal class DataGridObjectHelper
    {
        #region Private Members and Constants

        /// <summary>
        /// Factor applied to each measured column width when the grid is built, for example
        /// (int)(200 * 1.1f) = 220.
        /// </summary>
        private const float COLUMN_WIDTH_PADDING = 1.1f;
        /// <summary>
        /// Widest measured name text in pixels, truncated. It starts at 0, is only raised by
        /// CalculateGridColumnWidth, and is never reset, so it keeps growing across calls on the
        /// same helper.
        /// </summary>
        private int _productItemNamesWidth;
        private int _productItemValuesWidth;

        /// <summary>
        /// Source of the Graphics used for measuring text and the reference used to turn a font
        /// into a pixel height.
        /// </summary>
        private Control _parentControl = null;

        #endregion

        #region Constructor

        /// <summary>
        /// Constructor
        /// </summary>
        public DataGridObjectHelper(Control keyDiagView)
        {
            // A null control is rejected here, so every later CreateGraphics and font-height call
            // has a control to work with.
            if (keyDiagView != null)
            {
                _parentControl = keyDiagView;
            }
            else
            {
                throw new ArgumentNullException("keyDiagView", Resource.ResManager["RES_INITIALIZING_CONTROL_NULL"]);
            }
        }
        #endregion

        #region Public functions.

        /// <summary>
        /// Gets a data grid for viewing.
        /// </summary>
        public DataGrid GetDataGridObject(string captionText, int productItemNamesWidth, int productItemValuesWidth)
        {
            DataGrid dataGridObject = null;
            try
            {
                // Builds the styled two-column grid with padded column widths; this method then
                // only adjusts caption, fonts and row height.
                dataGridObject = CreateDataGridObject(captionText, productItemNamesWidth, productItemValuesWidth);
                
                //Setting up the caption font
                dataGridObject.ParentRowsVisible = true;
                // Both fonts replace the grid's defaults after creation. ParentRowsVisible was set
                // to false in CreateDataGridObject and is turned back on only in this variant.
                dataGridObject.CaptionFont = new Font(Resource.ResManager["RES_FONT_NAME_DEFAULT"], Constants.FONT_SIZE_CAPTION, FontStyle.Bold);
                dataGridObject.Font = new Font(Resource.ResManager["RES_FONT_NAME_DEFAULT"], Constants.FONT_SIZE_DEFAULT);
                // Row height comes from the actual pixel height of the body font on the parent
                // control. It is set on the grid and also on the table style that
                // CreateDataGridObject registered under DEFAULT_TABLE_NAME.
                int fontHeight = Utility.GetFontHeightInPixels(_parentControl, dataGridObject.Font);
                dataGridObject.PreferredRowHeight = fontHeight;
                dataGridObject.TableStyles[Constants.DEFAULT_TABLE_NAME].PreferredRowHeight = fontHeight;
            }
            catch (KeyDiagException)
            {
                // A KeyDiagException from CreateDataGridObject already carries
                // CREATING_GRID_OBJECT, so it is rethrown as is rather than wrapped a second time.
                throw;
            }
            catch (Exception e)
            {
                // Any other failure, such as a missing resource string or font, becomes a
                // KeyDiagException with the grid-creation code and the original as inner
                // exception.
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptions.CREATING_GRID_OBJECT, e);
            }

            return dataGridObject;
        }

        /// <summary>
        /// Styles a grid by caption. A caption equal to the RES_OPTIONS resource gets the larger
        /// options caption font and the name "Options". Any other caption, including null, gets the
        /// default-size bold caption and the name "OptionGroupName". Unlike GetDataGridObject,
        /// parent rows stay hidden.
        /// </summary>
        public DataGrid GetDataGridObjectForOptions(string captionText, int productItemNamesWidth, int productItemValuesWidth)
        {
            DataGrid dataGridObject = null;
            try
            {
                dataGridObject = CreateDataGridObject(captionText, productItemNamesWidth, productItemValuesWidth);

                //Setting up the caption font
                
                if (captionText == Resource.ResManager["RES_OPTIONS"])
                {
                    dataGridObject.CaptionFont = new Font(Resource.ResManager["RES_FONT_NAME_DEFAULT"], Constants.FONT_SIZE_CAPTION_OPTIONS, FontStyle.Bold);
                    dataGridObject.Font = new Font(Resource.ResManager["RES_FONT_NAME_DEFAULT"], Constants.FONT_SIZE_DEFAULT);
                    dataGridObject.Name = "Options";
                }
                else
                {
                    dataGridObject.CaptionFont = new Font(Resource.ResManager["RES_FONT_NAME_DEFAULT"], Constants.FONT_SIZE_DEFAULT, FontStyle.Bold);
                    dataGridObject.Font = new Font(Resource.ResManager["RES_FONT_NAME_DEFAULT"], Constants.FONT_SIZE_DEFAULT);
                    dataGridObject.Name = "OptionGroupName";
                    // Only a null caption hides the caption bar; an empty string still leaves an
                    // empty caption bar visible.
                    if (captionText == null)
                    {
                        dataGridObject.CaptionVisible = false;
                    }
                }
                // The row height is measured from the body font, which is the same default size in
                // both branches.
                int fontHeight = Utility.GetFontHeightInPixels(_parentControl, dataGridObject.Font);
                dataGridObject.PreferredRowHeight = fontHeight;
                dataGridObject.TableStyles[Constants.DEFAULT_TABLE_NAME].PreferredRowHeight = fontHeight;
            }
            catch (KeyDiagException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptions.CREATING_GRID_OBJECT, e);
            }

            return dataGridObject;
        }

        /// <summary>
        /// Always applies the group styling, whatever the caption. It matches the non-options
        /// branch of GetDataGridObjectForOptions.
        /// </summary>
        public DataGrid GetDataGridObjectForOptionGroup(string captionText, int productItemNamesWidth, int productItemValuesWidth)
        {
            DataGrid dataGridObject = null;
            try
            {
                dataGridObject = CreateDataGridObject(captionText, productItemNamesWidth, productItemValuesWidth);

                //Setting up the caption font
                
                    dataGridObject.CaptionFont = new Font(Resource.ResManager["RES_FONT_NAME_DEFAULT"], Constants.FONT_SIZE_DEFAULT, FontStyle.Bold);
                    dataGridObject.Font = new Font(Resource.ResManager["RES_FONT_NAME_DEFAULT"], Constants.FONT_SIZE_DEFAULT);
                    dataGridObject.Name = "OptionGroupName";
                    if (captionText == null)
                    {
                        dataGridObject.CaptionVisible = false;
                    }
                
                int fontHeight = Utility.GetFontHeightInPixels(_parentControl, dataGridObject.Font);
                dataGridObject.PreferredRowHeight = fontHeight;
                dataGridObject.TableStyles[Constants.DEFAULT_TABLE_NAME].PreferredRowHeight = fontHeight;
            }
            catch (KeyDiagException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptions.CREATING_GRID_OBJECT, e);
            }

            return dataGridObject;
        }
        /// <summary>
        /// Returns the widest name and value text, in pixels, found across every table reachable
        /// from the display info. Because the maxima are instance fields, the result also covers
        /// earlier calls on this helper.
        /// </summary>
        public void CalculateGridWidth (OblafenKeyDiagDisplayInfo keyDefinitionDisplayInfo, Font fontObj, out int productItemNamesWidth, out int productItemValuesWidth)
        {
            productItemNamesWidth = 0;
            productItemValuesWidth = 0 ;
            try
            {
                if (_parentControl == null)
                {
                    throw new KeyDiagException(OblafenExceptionSeverity.Failure,
                        (int)KeyDiagExceptions.UTILITY_PROPERTY_UNINITIALIZED_EXCEPTION, null, this.GetType().ToString(), "_parentControl");
                }

                // Each table is measured with one Graphics object from the parent control. The
                // finally block disposes it even when a measurement throws.
                Graphics graphicsObj = _parentControl.CreateGraphics();
                try
                {
                    IDictionary licenseDisplayInfoList = keyDefinitionDisplayInfo.KeyDiagLicenseDisplayInfo;

                    foreach (DictionaryEntry licenseDisplayInfoEntry in licenseDisplayInfoList)
                    {
                        // Each dictionary value is cast to KeyDiagLicenseTypeDisplayInfo. A value
                        // of another type throws InvalidCastException, which is wrapped as
                        // CALCULATING_GRID_WIDTH.
                        DataTable keyHeaderTable = ((KeyDiagLicenseTypeDisplayInfo)licenseDisplayInfoEntry.Value).LicenseHeaderDisplayData;
                        CalculateGridColumnWidth(graphicsObj, keyHeaderTable, fontObj);
                        Hashtable productDisplayInfoList = ((KeyDiagLicenseTypeDisplayInfo)licenseDisplayInfoEntry.Value).ProductLicenseDisplayData;
                        foreach (DictionaryEntry productDisplayInfoEntry in productDisplayInfoList)
                        {
                            KeyDiagProductDisplay displayInfo = (KeyDiagProductDisplay)productDisplayInfoEntry.Value;
                            DataTable productFieldTable = displayInfo.ProductItems;
                            // ProductItems goes in without a null check, because
                            // CalculateGridColumnWidth skips a null table itself.
                            CalculateGridColumnWidth(graphicsObj, productFieldTable, fontObj);
                            DataTable productEnumTable = displayInfo.ProductEnums;
                            if (productEnumTable != null)
                            {
                                CalculateGridColumnWidth(graphicsObj, productEnumTable, fontObj);
                            }
                            ICollection optionsDisplayList = displayInfo.ProductOptions;
                            // A null options list must be skipped here, because foreach over null
                            // throws NullReferenceException.
                            if (optionsDisplayList != null)
                            {
                                // The foreach casts each element to KeyDiagOptionDisplay, and each
                                // group's GroupOptions table is measured.
                                foreach (KeyDiagOptionDisplay optionDisplayInfo in optionsDisplayList)
                                {
                                    CalculateGridColumnWidth(graphicsObj, optionDisplayInfo.GroupOptions, fontObj);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (graphicsObj != null)
                    {
                        graphicsObj.Dispose();
                    }

                }
                // Example: one call finds a widest name of 120 px and a later call on the same
                // helper finds 90 px; the later call still returns 120.
                productItemNamesWidth = _productItemNamesWidth;
                productItemValuesWidth = _productItemValuesWidth;
            }
            catch (KeyDiagException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptions.CALCULATING_GRID_WIDTH, e);
            }

        }
        
        /// <summary>
        /// Does the same walk and the same measuring for the update display info type; only the
        /// parameter type differs. A change to one overload's traversal has to be made in the other
        /// to keep widths consistent.
        /// </summary>
        public void CalculateGridWidth(OblafenKeyDiagUpdateDisplayInfo keyDefinitionDisplayInfo, Font fontObj, out int productItemNamesWidth, out int productItemValuesWidth)
        {
            productItemNamesWidth = 0;
            productItemValuesWidth = 0;
            try
            {
                if (_parentControl == null)
                {
                    throw new KeyDiagException(OblafenExceptionSeverity.Failure,
                        (int)KeyDiagExceptions.UTILITY_PROPERTY_UNINITIALIZED_EXCEPTION, null, this.GetType().ToString(), "_parentControl");
                }

                Graphics graphicsObj = _parentControl.CreateGraphics();
                try
                {
                    IDictionary licenseDisplayInfoList = keyDefinitionDisplayInfo.KeyDiagLicenseDisplayInfo;

                    foreach (DictionaryEntry licenseDisplayInfoEntry in licenseDisplayInfoList)
                    {
                        DataTable keyHeaderTable = ((KeyDiagLicenseTypeDisplayInfo)licenseDisplayInfoEntry.Value).LicenseHeaderDisplayData;
                        CalculateGridColumnWidth(graphicsObj, keyHeaderTable, fontObj);
                        Hashtable productDisplayInfoList = ((KeyDiagLicenseTypeDisplayInfo)licenseDisplayInfoEntry.Value).ProductLicenseDisplayData;
                        foreach (DictionaryEntry productDisplayInfoEntry in productDisplayInfoList)
                        {
                            KeyDiagProductDisplay displayInfo = (KeyDiagProductDisplay)productDisplayInfoEntry.Value;
                            DataTable productFieldTable = displayInfo.ProductItems;
                            CalculateGridColumnWidth(graphicsObj, productFieldTable, fontObj);
                            DataTable productEnumTable = displayInfo.ProductEnums;
                            if (productEnumTable != null)
                            {
                                CalculateGridColumnWidth(graphicsObj, productEnumTable, fontObj);
                            }
                            ICollection optionsDisplayList = displayInfo.ProductOptions;
                            if (optionsDisplayList != null)
                            {
                                foreach (KeyDiagOptionDisplay optionDisplayInfo in optionsDisplayList)
                                {
                                    CalculateGridColumnWidth(graphicsObj, optionDisplayInfo.GroupOptions, fontObj);
                                }
                            }
                        }
                    }
                }
                finally
                {
                    if (graphicsObj != null)
                    {
                        graphicsObj.Dispose();
                    }

                }
                productItemNamesWidth = _productItemNamesWidth;
                productItemValuesWidth = _productItemValuesWidth;
            }
            catch (KeyDiagException)
            {
                throw;
            }
            catch (Exception e)
            {
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptions.CALCULATING_GRID_WIDTH, e);
            }
        }

        #endregion

        #region Private Functions

        /// <summary>
        /// Creates a Datagrid for viewing the key information.
        /// </summary>
        private DataGrid CreateDataGridObject(string captionText, int productItemNamesWidth, int productItemValuesWidth)
        {
            DataGrid dataGridObject = null;
            try
            {
                // Each call builds a fresh grid and table style, so grids never share a style
                // object.
                dataGridObject = new System.Windows.Forms.DataGrid();

                //Creating the tablestyle
                DataGridTableStyle defaultTableStyle = new DataGridTableStyle();

                //Create Column Styles.
                DataGridColumnStyle entityColumnStyle = new DataGridTextBoxColumn();
                // Text-box column bound to ITEM_NAME_COLUMN. A bound DataTable must use this
                // column name, and DEFAULT_TABLE_NAME as its table name, for this style and its
                // widths to apply.
                entityColumnStyle.MappingName = Constants.ITEM_NAME_COLUMN;

                // The name column is added first, so names are shown to the left of values.
                defaultTableStyle.GridColumnStyles.Add(entityColumnStyle);

                DataGridColumnStyle valueColumnStyle = new DataGridTextBoxColumn();
                valueColumnStyle.MappingName = Constants.ITEM_VALUE_COLUMN;

                defaultTableStyle.GridColumnStyles.Add(valueColumnStyle);
                
                // Setting TableStyle Properties
                defaultTableStyle.MappingName = Constants.DEFAULT_TABLE_NAME;
                // Alternate rows take CUSTOM_HTML_COLOR, parsed by ColorTranslator. Header colours
                // match SYSTEM_COLOR, and the column and row headers are hidden below as well.
                defaultTableStyle.AlternatingBackColor = ColorTranslator.FromHtml(Constants.CUSTOM_HTML_COLOR);
                defaultTableStyle.BackColor = Constants.SYSTEM_COLOR;
                defaultTableStyle.ColumnHeadersVisible = false;
                defaultTableStyle.ForeColor = Color.Black;
                defaultTableStyle.GridLineColor = Color.DimGray;
                defaultTableStyle.GridLineStyle = DataGridLineStyle.None;
                defaultTableStyle.HeaderBackColor = Constants.SYSTEM_COLOR;
                defaultTableStyle.HeaderForeColor = Constants.SYSTEM_COLOR;
                defaultTableStyle.ReadOnly = true;
                defaultTableStyle.RowHeadersVisible = false;


                //Add the new Table style into the collection
                dataGridObject.TableStyles.Clear();
                // TableStyles is cleared just before this, so this style is the only one. The
                // DEFAULT_TABLE_NAME lookups below and in the public methods then find this style.
                dataGridObject.TableStyles.Add(defaultTableStyle);

                //Configure Datagrid object.
                dataGridObject.AlternatingBackColor = ColorTranslator.FromHtml(Constants.CUSTOM_HTML_COLOR);
                dataGridObject.BackColor = Constants.SYSTEM_COLOR;
                dataGridObject.BackgroundColor = Constants.SYSTEM_COLOR;
                dataGridObject.BorderStyle = BorderStyle.None;
                dataGridObject.CaptionBackColor = Constants.SYSTEM_COLOR;
                // GetDataGridObject sets this back to true after creation.
                dataGridObject.ParentRowsVisible = false;
                dataGridObject.CaptionForeColor = Color.MidnightBlue;
                // captionText may be null; GetDataGridObjectForOptions and
                // GetDataGridObjectForOptionGroup then hide the caption.
                dataGridObject.CaptionText = captionText;
                dataGridObject.ColumnHeadersVisible = false;
                dataGridObject.DataMember = "";
                dataGridObject.FlatMode = true;
                dataGridObject.ForeColor = Color.Black;
                dataGridObject.GridLineColor = Color.DimGray;
                dataGridObject.GridLineStyle = DataGridLineStyle.None;
                dataGridObject.HeaderBackColor = Constants.SYSTEM_COLOR;
                dataGridObject.HeaderForeColor = Constants.SYSTEM_COLOR;
                dataGridObject.ParentRowsBackColor = Constants.SYSTEM_COLOR;
                dataGridObject.ParentRowsForeColor = Constants.SYSTEM_COLOR;
                dataGridObject.ReadOnly = true;
                dataGridObject.RowHeadersVisible = false;

                //Adjusting the size of each column to fit as per the dataset.
                dataGridObject.TableStyles[Constants.DEFAULT_TABLE_NAME].GridColumnStyles[Constants.ITEM_NAME_COLUMN].Width = (int)(productItemNamesWidth * COLUMN_WIDTH_PADDING);
                dataGridObject.TableStyles[Constants.DEFAULT_TABLE_NAME].GridColumnStyles[Constants.ITEM_VALUE_COLUMN].Width = (int)(productItemValuesWidth * COLUMN_WIDTH_PADDING);

                // The grid's width is the sum of the two padded columns, 220 + 165 = 385 in the
                // example. Border and row headers are off, so no other element adds width.
                dataGridObject.Width = (dataGridObject.TableStyles[Constants.DEFAULT_TABLE_NAME].GridColumnStyles[Constants.ITEM_NAME_COLUMN].Width + dataGridObject.TableStyles[Constants.DEFAULT_TABLE_NAME].GridColumnStyles[Constants.ITEM_VALUE_COLUMN].Width);
            }
            catch (Exception e)
            {
                // Every failure while building, including bad colour text in CUSTOM_HTML_COLOR, is
                // reported as CREATING_GRID_OBJECT.
                throw new KeyDiagException(OblafenExceptionSeverity.Failure, (int)KeyDiagExceptions.CREATING_GRID_OBJECT, e);
            }
            return dataGridObject;

        }

        /// <summary>
        /// Computes width based on the display string.
        /// </summary>
        private void CalculateGridColumnWidth(Graphics graphicsObj, DataTable keyFieldTable, Font fontObj)
        {
            // A null table adds nothing. Every row's name and value cells are cast to string, so a
            // DBNull or non-string cell throws InvalidCastException, which the callers wrap.
            if (keyFieldTable != null)
            {
                SizeF stringSize;
                foreach (DataRow fieldRow in keyFieldTable.Rows)
                {
                    // MeasureString returns a float width that is truncated when stored. For
                    // example, 120.7 stores 120, and a later 120.5 still counts as wider because
                    // the comparison uses the float.
                    stringSize = graphicsObj.MeasureString((string)fieldRow[Constants.ITEM_NAME_COLUMN], fontObj);
                    if (stringSize.Width > _productItemNamesWidth)
                    {
                        _productItemNamesWidth = (int)(stringSize.Width);
                    }
                    stringSize = graphicsObj.MeasureString((string)fieldRow[Constants.ITEM_VALUE_COLUMN], fontObj);
                    if (stringSize.Width > _productItemValuesWidth)
                    {
                        _productItemValuesWidth = (int)(stringSize.Width);
                    }
                }
            }
        }
        #endregion
    }
}
