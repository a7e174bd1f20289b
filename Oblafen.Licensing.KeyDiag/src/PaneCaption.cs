/*
 * Draws a caption strip: a vertical two-colour gradient with one line of text on top. Every
 * property setter stores its value and calls Invalidate, so the change shows on the next paint.
 * OnPaint uses the system active-caption colours only while AllowActive is set and the parent
 * holds focus; otherwise it uses the two configurable colours. No handler here reacts to focus
 * changes, so the colour switches only when the strip is next repainted.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Text;
using System.Windows.Forms;

namespace IssueVision
{
    /// <summary>
    /// Caption bar drawn at the top of a pane: its text over a gradient of two colours.
    /// </summary>
    public class PaneCaption : UserControl
    {
        private string _caption = "";
        private bool _allowActive = true;
        private bool _antiAlias = true;
        private Color _inactiveGradientHighColor = Color.FromArgb(175, 200, 245);
        private Color _inactiveGradientLowColor = Color.FromArgb(3, 55, 145);

        public PaneCaption()
        {
            // UserPaint with AllPaintingInWmPaint makes OnPaint draw everything without a separate
            // background erase, and DoubleBuffer stops flicker. ResizeRedraw repaints on every
            // resize so the gradient spans the new size.
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint |
                ControlStyles.DoubleBuffer | ControlStyles.ResizeRedraw, true);
            Height = 26;
            // Keeps the inherited font family but makes it 11 point bold.
            Font = new Font(Font.FontFamily, 11, FontStyle.Bold);
            ForeColor = Color.White;
        }

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; Invalidate(); }
        }

        /// <summary>
        /// When set, the caption is drawn in the system's active caption colours while the pane has the focus.
        /// </summary>
        public bool AllowActive
        {
            get { return _allowActive; }
            set { _allowActive = value; Invalidate(); }
        }

        public bool AntiAlias
        {
            get { return _antiAlias; }
            set { _antiAlias = value; Invalidate(); }
        }

        public Color InactiveGradientHighColor
        {
            get { return _inactiveGradientHighColor; }
            set { _inactiveGradientHighColor = value; Invalidate(); }
        }

        public Color InactiveGradientLowColor
        {
            get { return _inactiveGradientLowColor; }
            set { _inactiveGradientLowColor = value; Invalidate(); }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            // LinearGradientBrush throws on an empty rectangle, so a control of zero width or
            // height draws nothing.
            if (Width <= 0 || Height <= 0)
            {
                return;
            }
            // Without a parent there is no focus to test, so the strip is drawn with the inactive
            // colours.
            bool active = _allowActive && Parent != null && Parent.ContainsFocus;
            Color high = active ? SystemColors.GradientActiveCaption : _inactiveGradientHighColor;
            Color low = active ? SystemColors.ActiveCaption : _inactiveGradientLowColor;
            using (LinearGradientBrush brush = new LinearGradientBrush(ClientRectangle, high, low, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(brush, ClientRectangle);
            }
            e.Graphics.TextRenderingHint = _antiAlias ? TextRenderingHint.AntiAlias : TextRenderingHint.SystemDefault;
            using (StringFormat format = new StringFormat())
            using (Brush textBrush = new SolidBrush(ForeColor))
            {
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                format.FormatFlags = StringFormatFlags.NoWrap;
                // Text starts 4 px from the left edge, is centred vertically, stays on one line
                // and is cut with an ellipsis when too long.
                e.Graphics.DrawString(_caption, Font, textBrush, new RectangleF(4, 0, Width - 4, Height), format);
            }
        }
    }
}
