using System.Drawing;
using System.Windows.Forms;

namespace NETCommon.UI.Quick
{
    /// <summary>
    /// The "about" page: the product name in large bold type and its version below it.
    /// </summary>
    public class CommonAboutControl : UserControl
    {
        #region Constructor

        /// <summary>
        /// Shows productName and "Version " + version.
        /// </summary>
        public CommonAboutControl(string productName, string version)
        {
            Label lblVersion = new Label();
            lblVersion.AutoSize = true;
            lblVersion.Location = new Point(16, 56);
            lblVersion.Text = "Version " + version;

            Label lblProduct = new Label();
            lblProduct.AutoSize = true;
            lblProduct.Location = new Point(16, 16);
            lblProduct.Font = new Font(Font.FontFamily, 14f, FontStyle.Bold);
            lblProduct.Text = productName;

            Controls.Add(lblProduct);
            Controls.Add(lblVersion);
        }

        #endregion
    }
}
