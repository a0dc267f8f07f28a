using System;
using System.Windows.Forms;

namespace NETCommon.UI.Utils
{
    /// <summary>
    /// Shows the wait cursor over a control for the life of a using block:
    /// <c>using (new WaitCursor(this)) { ... }</c>. Dispose gives the control back the cursor it
    /// had; a cursor that it only inherited from its parent is inherited again, so nested blocks
    /// over a control and its parent end with the normal cursor.
    /// </summary>
    public class WaitCursor : IDisposable
    {
        #region Fields

        private Control control;
        private Cursor previous;
        private bool inherited;

        #endregion

        #region Constructor

        public WaitCursor(Control control)
        {
            this.control = control;
            if (control == null)
                return;
            previous = control.Cursor;
            inherited = control.Parent != null && previous == control.Parent.Cursor;
            control.Cursor = Cursors.WaitCursor;
        }

        #endregion

        #region Public methods

        public void Dispose()
        {
            if (control != null && !control.IsDisposed)
            {
                if (inherited)
                    control.ResetCursor();
                else
                    control.Cursor = previous;
            }
            control = null;
        }

        #endregion
    }
}
