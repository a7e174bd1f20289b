/*
 * Paginates a list of container controls onto printed pages, each container holding data grids
 * whose DataTable rows are drawn as a name column and a value column. OnBeginPrint checks that
 * Controls is set and creates the fonts, OnPrintPage is raised once per page and draws as much as
 * fits, and OnEndPrint disposes the fonts. The three index fields carry the position reached from
 * one page to the next, and _firstPage triggers a single width measurement before the first page
 * is drawn.
 */
using System;
using System.Collections;
using System.Drawing;
using Oblafen.Utilities;
using System.Drawing.Printing;
using System.Windows.Forms;
using System.Data;

namespace Oblafen.Licensing.KeyDiag
{
	/// <summary>
	/// Class which handles the printing of the data, and the printing interacting with the
	/// user(selection of printer, print dialog boxes, etc).
	/// </summary>
    public class KeyDiagPrintDocument : PrintDocument
    {
        /// <summary>
        /// Horizontal gap, in page units, between the end of the name column and the start of the
        /// value column; it is also reserved when the name column is narrowed to fit.
        /// </summary>
        private const int SPACEBRAKE = 50 ;

        private IList _userControls = null;
        /// <summary>
        /// True until the first page of a job is laid out; set back to true once every row is
        /// printed, so the next job measures again.
        /// </summary>
        private bool _firstPage = true;
        private float _itemMaxNameLength = 0;
        private float _itemMaxValueLength = 0;
        /// <summary>
        /// Position reached so far: container, grid within it and row within that grid; each page
        /// resumes from these values instead of starting over.
        /// </summary>
        private int _currentUsrCtrlIndex = 0;
        private int _currentGridCtrlIndex = 0;
        private int _currentRowIndex = 0;
        /// <summary>
        /// Created in OnBeginPrint and disposed in OnEndPrint, so they are valid only while a print
        /// job runs.
        /// </summary>
        private Font _captionFont;
        private Font _itemFont;
        private Font _optionCaptionFont;
        private Font _optionGroupCaptionFont;

        #region Initialization

        /// <summary>
        /// Constructor
        /// </summary>
        public KeyDiagPrintDocument() : base()
        {
        }
        
        /// <summary>
		/// Controls to be printed
		/// </summary>
		public IList Controls
		{
			get { return _userControls; }
			set { _userControls = value; }
	    }

        #endregion


        #region Printing

        /// <summary>
        /// Prints the pages able to fit into the margins 
        /// </summary>
        /// <param name="ppea">The event args for print page</param>
        protected override void OnPrintPage(PrintPageEventArgs ppea)
        {
            base.OnPrintPage(ppea);
            try
            {
                Graphics gr = ppea.Graphics;
                RectangleF effectivePageBounds;
                // Not sure why in the second case the linewidth property of the boundingrect
                // is MarginBounds.width - (PageBounds.width - VisibleClipBounds.width);
                // but it was clear that this measurement was needed to center the printing 
                // in the page.
                if (gr.VisibleClipBounds.X < 0)
                {
                    effectivePageBounds = ppea.MarginBounds;
                }
                else if (gr.IsVisibleClipEmpty)
                {
                    // Mono's printer graphics reports no visible area and draws in points (1/72 inch),
                    // while the margins are in hundredths of an inch.
                    effectivePageBounds = new RectangleF(ppea.MarginBounds.X * 0.72f, ppea.MarginBounds.Y * 0.72f,
                        ppea.MarginBounds.Width * 0.72f, ppea.MarginBounds.Height * 0.72f);
                }
                else
                {
                    // Shifts the margins by half the unprintable border: with a page 850 wide and
                    // a visible clip 800 wide, the left edge moves 25 units left.
                    effectivePageBounds = new RectangleF(
                        ppea.MarginBounds.Left - (ppea.PageBounds.Width - gr.VisibleClipBounds.Width) / 2f,
                        ppea.MarginBounds.Top - (ppea.PageBounds.Height - gr.VisibleClipBounds.Height) / 2f,
                        ppea.MarginBounds.Width,
                        ppea.MarginBounds.Height
                        );
                }
                // Leaves two item lines free at the top and at the bottom; if an item line is 16
                // units high, Y moves down 32 and the height drops by 64.
                RectangleF innerEffectivePageBounds = RectangleF.Inflate(effectivePageBounds,
                    0, -2f * _itemFont.GetHeight(gr));

                if (_firstPage)
                {
                    _firstPage = false;
                    _itemMaxNameLength = 0;
                    _itemMaxValueLength = 0;
                    // Both maxima are running values, hence the reset just above; they are
                    // computed once per job, so every page uses the same column widths.
                    CalcMaxLengthForOutputStrings(ppea.Graphics, _userControls);
                    // Only the name column gives way: with an inner width of 650, widest value 300
                    // and widest name 400, 400 + 300 + 50 exceeds 650, so the name column becomes
                    // 650 - 350 = 300.
                    if (_itemMaxNameLength + _itemMaxValueLength + SPACEBRAKE > innerEffectivePageBounds.Width)
                    {
                        _itemMaxNameLength = innerEffectivePageBounds.Width - (_itemMaxValueLength + SPACEBRAKE);
                    }
                }
                float positionX = innerEffectivePageBounds.X;
                float positionY = innerEffectivePageBounds.Y;

                IList controls;
                // The loops resume from the saved indices; a return with HasMorePages set leaves
                // them pointing at the next grid or row to draw.
                while (_currentUsrCtrlIndex < _userControls.Count)
                {
                    // Each entry must be a Control whose children are all DataGrids bound to a
                    // DataTable with string ItemName and ItemValue columns; otherwise the casts
                    // below throw.
                    Control parentControl = (Control) _userControls[_currentUsrCtrlIndex];
                    controls = parentControl.Controls;
                    while (_currentGridCtrlIndex < controls.Count)
                    {
                        DataGrid dg = (DataGrid) controls[_currentGridCtrlIndex];
                        // Captions are drawn only when a grid starts; a grid continued from the
                        // previous page resumes with its next row and no caption.
                        if (_currentRowIndex == 0)
                        {
                            // A grid that would begin below the page's end goes on the next page,
                            // unless the page is still empty.
                            if (positionY >= innerEffectivePageBounds.Height && positionY > innerEffectivePageBounds.Y)
                            {
                                ppea.HasMorePages = true;
                                return;
                            }
                            // The grid name picks the caption style: Options gets a blank line and
                            // a 16-point caption, OptionGroupName a blank line and a 10-point bold
                            // caption only when its caption is visible, and any other grid a
                            // 20-point caption with space above, below and one more line.
                            if ("Options" == dg.Name)
                            {
                                positionY += _itemFont.GetHeight(gr); //Add a line.
                                gr.DrawString(dg.CaptionText, _optionCaptionFont, Brushes.Black, positionX, positionY);
                                positionY += _optionCaptionFont.GetHeight(gr);
                            }
                            else if ("OptionGroupName" == dg.Name)
                            {
                                if (dg.CaptionVisible == true)
                                {
                                    positionY += _itemFont.GetHeight(gr); //Add a line.
                                    gr.DrawString(dg.CaptionText, _optionGroupCaptionFont, Brushes.Black, positionX, positionY);
                                    positionY += _optionGroupCaptionFont.GetHeight(gr);
                                }
                            }
                            else
                            {
                                positionY += _captionFont.GetHeight(gr);
                                gr.DrawString(dg.CaptionText, _captionFont, Brushes.Black, positionX, positionY);
                                positionY += _captionFont.GetHeight(gr);
                                positionY += _itemFont.GetHeight(gr); //Add a line.
                            }
                        }
                        // Name cells are limited to the name column width and, where a visible
                        // area exists, to one line height, so a long name wraps within the column
                        // and anything past one line is clipped instead of overlapping the value
                        // or the next row.
                        RectangleF effectiveNameBounds = new RectangleF(
                            positionX,
                            positionY,
                            _itemMaxNameLength,
                            // No height limit where the graphics reports no visible area (Mono's
                            // printer graphics draws nothing in a bounded layout rectangle).
                            gr.IsVisibleClipEmpty ? 0 : _itemFont.GetHeight()
                            );

                        DataTable dataTable = (DataTable)dg.DataSource ;
                        while (_currentRowIndex < dataTable.Rows.Count)
                        {
                            DataRow dataRow = dataTable.Rows[_currentRowIndex];
                            string itemName = (string) dataRow["ItemName"];
                            string itemValue = (string) dataRow["ItemValue"];

                            gr.DrawString(itemName, _itemFont, Brushes.Black, effectiveNameBounds);
                            // Values start at a fixed x after the name column and the gap, so
                            // every value on the page lines up.
                            gr.DrawString(itemValue, _itemFont, Brushes.Black,
                                positionX + effectiveNameBounds.Width + SPACEBRAKE, positionY);

                            positionY += _itemFont.GetHeight(gr);
                            effectiveNameBounds.Y += _itemFont.GetHeight(gr);
                            
                            _currentRowIndex++;
                            // The row is counted before this check, so a break only happens when
                            // rows remain; a grid that ends exactly at the bottom falls through to
                            // the start-of-grid check, which opens the next page.
                            if (positionY >= innerEffectivePageBounds.Height &&
                                _currentRowIndex < dataTable.Rows.Count)
                            {
                                ppea.HasMorePages = true;
                                return;
                            }
                        }
                        // Moving on to the next grid or container clears the inner index, so only
                        // the outermost index needs resetting once everything is printed.
                        _currentRowIndex = 0;
                        _currentGridCtrlIndex++;
                    }
                    _currentGridCtrlIndex = 0;
                    _currentUsrCtrlIndex++;
                }
                // Reaching here means all rows are printed; HasMorePages stays false, and
                // resetting the state lets the same document print again from the start.
                _firstPage = true;
                _currentUsrCtrlIndex = 0;
            }
            catch(Exception)
            {
                throw;
            }
        }

        protected override void OnBeginPrint(PrintEventArgs ppea)
        {
            try
            {
                // Fails before the BeginPrint event is raised and before any font is created when
                // Controls was never assigned.
                if (_userControls == null)
                {
                    throw new KeyDiagException(
                        OblafenExceptionSeverity.Failure,
                        KeyDiagException.ErrorPrintDocumentIsNotInitialized,
                        null
                        );
                }
                base.OnBeginPrint(ppea);
                
                // Sizes are in points; the 10-point item font sets every line height and the
                // column widths measured on the first page.
                _captionFont = new Font(
                    "Verdana",
                    20,
                    FontStyle.Bold
                    );
                
                _itemFont = new Font(
                    "Verdana",
                    10,
                    FontStyle.Regular
                    );

                _optionCaptionFont = new Font(
                    "Verdana",
                    16,
                    FontStyle.Bold
                    );
                
                _optionGroupCaptionFont = new Font(
                    "Verdana",
                    10,
                    FontStyle.Bold
                    );
            }
            catch(Exception)
            {
                throw;
            }
        }

        protected override void OnEndPrint(PrintEventArgs ppea)
        {
            base.OnEndPrint(ppea);
            _captionFont.Dispose();
            _itemFont.Dispose();
            _optionCaptionFont.Dispose();
            _optionGroupCaptionFont.Dispose();

        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Method which will calculate the Maximum length needed for all the strings to be 
        /// Output from Actual Control Object i.e 'KeyDiagProductDisplay'
        /// </summary>
        /// <param name="graphicsObj">GraphicsObject which is need to print in Print Page</param>
        private void CalcMaxLengthForOutputStrings(Graphics graphicsObj, ICollection keyDiagControls)
        {
            // Walks the same containers, grids and rows that OnPrintPage draws, measuring each
            // name and value with the item font and keeping the widest of each; with no rows both
            // stay at zero.
            foreach (Control parentControl in keyDiagControls)
            {
                ICollection dgridCollection = parentControl.Controls;

                foreach (DataGrid dg in dgridCollection)
                {
                    DataTable dataTable = (DataTable)dg.DataSource;
                    foreach (DataRow dataRow in dataTable.Rows)
                    {
                        string itemName = (string)dataRow["ItemName"];
                        SizeF strMeasure = graphicsObj.MeasureString(itemName, _itemFont);

                        if (strMeasure.Width > _itemMaxNameLength)
                            _itemMaxNameLength = strMeasure.Width;

                        string itemValue = (string)dataRow["ItemValue"];
                        strMeasure = graphicsObj.MeasureString(itemValue, _itemFont);

                        if (strMeasure.Width > _itemMaxValueLength)
                            _itemMaxValueLength = strMeasure.Width;
                    }
 
                }
            }
   
        }

        #endregion
    }
}
