using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Drawing;
using System.Windows.Forms;

namespace NETCommon.UI.Controls
{
    /// <summary>
    /// A navigation list on the left (a header strip with LeftHeaderText over one button per item,
    /// image and text) and, on the right, the control of the chosen item docked to fill, under a
    /// header strip with the item's text. Adding an item adds its button and its control (hidden);
    /// the first item added is chosen at once. Clicking a button chooses its item.
    /// </summary>
    public class NavigationControl : UserControl
    {
        #region Fields

        private const int ListWidth = 170;

        private readonly ObservableCollection<NavigationItem> items = new ObservableCollection<NavigationItem>();
        private readonly Panel leftPanel = new Panel();
        private readonly ToolStrip list = new ToolStrip();
        private readonly Panel contentPanel = new Panel();
        private NavigationItem selected;

        #endregion

        #region Constructor

        public NavigationControl()
        {
            list.Dock = DockStyle.Fill;
            list.GripStyle = ToolStripGripStyle.Hidden;
            list.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
            list.CanOverflow = false;
            list.ImageScalingSize = new Size(24, 24);
            list.Padding = new Padding(2, 4, 2, 2);

            leftPanel.Dock = DockStyle.Left;
            leftPanel.Width = ListWidth;
            leftPanel.Controls.Add(list);

            contentPanel.Dock = DockStyle.Fill;

            Controls.Add(contentPanel);
            Controls.Add(leftPanel);

            items.CollectionChanged += Items_CollectionChanged;
        }

        #endregion

        #region Properties

        /// <summary>
        /// The items, in the order of their buttons.
        /// </summary>
        public ObservableCollection<NavigationItem> Items { get { return items; } }

        /// <summary>
        /// Text of the header strip over the navigation list.
        /// </summary>
        public string LeftHeaderText
        {
            get { return leftPanel.HeaderText; }
            set { leftPanel.HeaderText = value; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Rebuilds the buttons and the hosted controls from Items and keeps a valid choice.
        /// </summary>
        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            list.SuspendLayout();
            list.Items.Clear();
            foreach (NavigationItem item in items)
            {
                NavigationItem current = item;
                ToolStripButton button = new ToolStripButton(item.Text, item.Image);
                button.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
                button.TextImageRelation = TextImageRelation.ImageBeforeText;
                button.ImageAlign = ContentAlignment.MiddleLeft;
                button.TextAlign = ContentAlignment.MiddleLeft;
                button.AutoSize = false;
                button.Size = new Size(ListWidth - 6, 34);
                button.Tag = item;
                button.Checked = item == selected;
                button.Click += (s, a) => { Choose(current); };
                list.Items.Add(button);
            }
            list.ResumeLayout();

            // Controls of removed items leave the content panel; those of new items join it hidden.
            for (int i = contentPanel.Controls.Count - 1; i >= 0; i--)
            {
                Control c = contentPanel.Controls[i];
                bool used = false;
                foreach (NavigationItem item in items)
                    if (item.Control == c) used = true;
                if (!used)
                    contentPanel.Controls.RemoveAt(i);
            }
            foreach (NavigationItem item in items)
            {
                if (item.Control != null && !contentPanel.Controls.Contains(item.Control))
                {
                    item.Control.Visible = false;
                    item.Control.Dock = DockStyle.Fill;
                    contentPanel.Controls.Add(item.Control);
                }
            }

            if (selected == null || !items.Contains(selected))
                Choose(items.Count > 0 ? items[0] : null);
        }

        /// <summary>
        /// Shows the item's control and hides the others; null shows nothing.
        /// </summary>
        private void Choose(NavigationItem item)
        {
            selected = item;
            contentPanel.HeaderText = item == null ? "" : item.Text;
            foreach (ToolStripItem button in list.Items)
            {
                ToolStripButton b = button as ToolStripButton;
                if (b != null)
                    b.Checked = b.Tag == item;
            }
            foreach (Control c in contentPanel.Controls)
            {
                bool show = item != null && c == item.Control;
                c.Visible = show;
                if (show)
                    c.BringToFront();
            }
        }

        #endregion
    }
}
