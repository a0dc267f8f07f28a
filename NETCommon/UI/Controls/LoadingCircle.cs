using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace NETCommon.UI.Controls
{
    /// <summary>
    /// A busy spinner: NumberSpoke spokes around the centre, from InnerCircleRadius to
    /// OuterCircleRadius, SpokeThickness wide. While Active, a timer moves the highlighted spoke
    /// one step every RotationSpeed milliseconds and the spokes behind it fade out. While not
    /// Active all spokes are drawn faded.
    /// </summary>
    public class LoadingCircle : Control
    {
        #region Fields

        private readonly Timer timer = new Timer();
        private Color color = Color.DarkGray;
        private int innerCircleRadius = 8;
        private int outerCircleRadius = 10;
        private int numberSpoke = 10;
        private int spokeThickness = 4;
        private int position = 0;

        #endregion

        #region Constructor

        public LoadingCircle()
        {
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint |
                ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor, true);
            timer.Interval = 100;
            timer.Tick += (s, e) =>
            {
                position = (position + 1) % numberSpoke;
                Invalidate();
            };
        }

        #endregion

        #region Properties

        /// <summary>
        /// Starts or stops the rotation.
        /// </summary>
        [DefaultValue(false)]
        public bool Active
        {
            get { return timer.Enabled; }
            set
            {
                timer.Enabled = value;
                Invalidate();
            }
        }

        /// <summary>
        /// Colour of the highlighted spoke; the others fade from it.
        /// </summary>
        public Color Color
        {
            get { return color; }
            set { color = value; Invalidate(); }
        }

        [DefaultValue(8)]
        public int InnerCircleRadius
        {
            get { return innerCircleRadius; }
            set { innerCircleRadius = Math.Max(0, value); Invalidate(); }
        }

        [DefaultValue(10)]
        public int OuterCircleRadius
        {
            get { return outerCircleRadius; }
            set { outerCircleRadius = Math.Max(0, value); Invalidate(); }
        }

        /// <summary>
        /// Number of spokes, at least 1.
        /// </summary>
        [DefaultValue(10)]
        public int NumberSpoke
        {
            get { return numberSpoke; }
            set
            {
                numberSpoke = Math.Max(1, value);
                position %= numberSpoke;
                Invalidate();
            }
        }

        /// <summary>
        /// Width of a spoke in pixels, at least 1.
        /// </summary>
        [DefaultValue(4)]
        public int SpokeThickness
        {
            get { return spokeThickness; }
            set { spokeThickness = Math.Max(1, value); Invalidate(); }
        }

        /// <summary>
        /// Milliseconds between two steps, at least 1.
        /// </summary>
        [DefaultValue(100)]
        public int RotationSpeed
        {
            get { return timer.Interval; }
            set { timer.Interval = Math.Max(1, value); }
        }

        #endregion

        #region Painting

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            PointF centre = new PointF(ClientSize.Width / 2f, ClientSize.Height / 2f);
            bool active = Active;

            for (int i = 0; i < numberSpoke; i++)
            {
                // Spoke i lies i steps clockwise from the top; the highlighted spoke is 'position'
                // and each step behind it is fainter.
                int behind = (position - i + numberSpoke) % numberSpoke;
                int alpha = active ? 255 - behind * 200 / numberSpoke : 55;
                double angle = 2 * Math.PI * i / numberSpoke - Math.PI / 2;
                float cos = (float)Math.Cos(angle);
                float sin = (float)Math.Sin(angle);
                using (Pen pen = new Pen(Color.FromArgb(alpha, color), spokeThickness))
                {
                    pen.StartCap = LineCap.Round;
                    pen.EndCap = LineCap.Round;
                    g.DrawLine(pen,
                        centre.X + innerCircleRadius * cos, centre.Y + innerCircleRadius * sin,
                        centre.X + outerCircleRadius * cos, centre.Y + outerCircleRadius * sin);
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }

        #endregion
    }
}
