using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NETCommon.UI.Controls
{
    /// <summary>
    /// A panel with a header strip: HeaderText is drawn in white bold on a dark blue bar across
    /// the top. The strip is taken off the DisplayRectangle, so docked and anchored children are
    /// laid out below it whatever the Padding is.
    /// </summary>
    public class Panel : System.Windows.Forms.Panel
    {
        #region Fields

        /// <summary>
        /// Height of the header strip in pixels.
        /// </summary>
        internal const int HeaderHeight = 24;

        private static readonly Color headerTop = Color.FromArgb(74, 110, 160);
        private static readonly Color headerBottom = Color.FromArgb(38, 64, 110);

        private string headerText = "";

        #endregion

        #region Constructor

        public Panel()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint, true);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Text of the header strip.
        /// </summary>
        [DefaultValue("")]
        public string HeaderText
        {
            get { return headerText; }
            set
            {
                headerText = value ?? "";
                Invalidate(new Rectangle(0, 0, Width, HeaderHeight));
            }
        }

        /// <summary>
        /// The client area below the header strip.
        /// </summary>
        public override Rectangle DisplayRectangle
        {
            get
            {
                Rectangle r = base.DisplayRectangle;
                r.Y += HeaderHeight;
                r.Height = Math.Max(0, r.Height - HeaderHeight);
                return r;
            }
        }

        #endregion

        #region Painting

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Rectangle strip = new Rectangle(0, 0, ClientSize.Width, HeaderHeight);
            if (strip.Width <= 0)
                return;
            using (var brush = new LinearGradientBrush(strip, headerTop, headerBottom, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(brush, strip);
            }
            using (Font font = new Font(Font, FontStyle.Bold))
            {
                Rectangle textRect = new Rectangle(6, 0, strip.Width - 12, strip.Height);
                TextRenderer.DrawText(e.Graphics, headerText, font, textRect, Color.White,
                    TextFormatFlags.Left | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.SingleLine);
            }
        }

        protected override void OnFontChanged(EventArgs e)
        {
            base.OnFontChanged(e);
            Invalidate();
        }

        #endregion
    }
}
