using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NETCommon.UI.Forms
{
    /// <summary>
    /// Base of the application forms. While DrawGradientBackground is true the client area is
    /// painted with a light vertical gradient (white at the top to BackColor at the bottom);
    /// otherwise the normal background is painted.
    /// </summary>
    public class BaseForm : Form
    {
        #region Fields

        private bool drawGradientBackground = true;

        #endregion

        #region Constructor

        public BaseForm()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
        }

        #endregion

        #region Properties

        /// <summary>
        /// True (the default) paints the gradient background.
        /// </summary>
        [DefaultValue(true)]
        public bool DrawGradientBackground
        {
            get { return drawGradientBackground; }
            set
            {
                drawGradientBackground = value;
                Invalidate();
            }
        }

        #endregion

        #region Painting

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            Rectangle r = ClientRectangle;
            if (!drawGradientBackground || r.Width <= 0 || r.Height <= 0)
            {
                base.OnPaintBackground(e);
                return;
            }
            using (LinearGradientBrush brush = new LinearGradientBrush(r, Color.White, BackColor, LinearGradientMode.Vertical))
            {
                e.Graphics.FillRectangle(brush, r);
            }
        }

        #endregion
    }
}
