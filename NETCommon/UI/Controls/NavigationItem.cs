using System.Drawing;
using System.Windows.Forms;

namespace NETCommon.UI.Controls
{
    /// <summary>
    /// One entry of a NavigationControl: the text and image of its button and the control shown
    /// when it is chosen.
    /// </summary>
    public class NavigationItem
    {
        #region Constructor

        public NavigationItem(string text, Image image, Control control)
        {
            Text = text;
            Image = image;
            Control = control;
        }

        #endregion

        #region Properties

        public string Text { get; private set; }

        public Image Image { get; private set; }

        public Control Control { get; private set; }

        #endregion
    }
}
