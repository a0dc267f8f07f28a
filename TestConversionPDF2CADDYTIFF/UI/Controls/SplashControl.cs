/*
 * Splash panel with a spinning circle and a status label. Each method calls Application.DoEvents,
 * so the change is painted while the caller keeps the UI thread busy.
 */
using System.Windows.Forms;
using IO = System.IO;

namespace TestConversionPDF2CADDYTIFF.UI.Controls
{
    public partial class SplashControl : UserControl
    {

        public SplashControl()
        {
            InitializeComponent();
        }

        public void Start()
        {
            this.loadingCircle.Active = true;
            Application.DoEvents();

        }

        public void Stop()
        {
            this.loadingCircle.Active = false;
            Application.DoEvents();

        }

        public void SetStatus(string text)
        {
            Application.DoEvents();
            lblStatusText.Text = text;
            Application.DoEvents();
        }
    }
}
