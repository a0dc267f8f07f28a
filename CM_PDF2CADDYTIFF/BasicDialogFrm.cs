/*
 * Base modal dialog whose OK and Cancel buttons call virtual hooks; the dialog result is set only
 * when the hook returns true, so a subclass can keep the dialog open by returning false.
 */
namespace CM_PDF2CADDYTIFF
{
    using System;
    using System.Windows.Forms;

    public partial class BasicDialogFrm : Form
    {

        public BasicDialogFrm()
        {
            InitializeComponent();
        }


        private void btnOK_Click(object sender, EventArgs e)
        {
            if (this.OnOK())
            {
                this.DialogResult = DialogResult.OK;
            }

        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            if (this.OnCancel())
            {
                this.DialogResult = DialogResult.Cancel;
            }

        }

        /// <summary>
        /// Default accepts at once; subclasses override it to validate and save first.
        /// </summary>
        protected virtual bool OnOK()
        {
            return true;
        }

        protected virtual bool OnCancel()
        {
            return true;
        }
    }
}
