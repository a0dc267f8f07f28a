using System.Globalization;
using System.Threading;
using System.Windows.Forms;

namespace NETCommon.UI.Controls
{
    /// <summary>
    /// A combo box of the languages the program has text for: English (en-US) and German (de-DE).
    /// Its items are CultureInfo objects shown by their NativeName.
    /// </summary>
    public class LanguageComboBox : ComboBox
    {
        #region Fields

        private static readonly string[] offeredCultures = { "en-US", "de-DE" };

        #endregion

        #region Public methods

        /// <summary>
        /// Fills the items with the offered cultures and selects the current one (see GetCurrent).
        /// </summary>
        public void Init()
        {
            BeginUpdate();
            Items.Clear();
            DisplayMember = "NativeName";
            foreach (string name in offeredCultures)
                Items.Add(new CultureInfo(name));
            EndUpdate();
            SelectedItem = GetCurrent();
        }

        /// <summary>
        /// The item (the very CultureInfo object in Items) whose language is that of the thread's
        /// current UI culture; the English item when none matches; null before Init.
        /// </summary>
        public CultureInfo GetCurrent()
        {
            if (Items.Count == 0)
                return null;
            string language = Thread.CurrentThread.CurrentUICulture.TwoLetterISOLanguageName;
            foreach (object item in Items)
            {
                CultureInfo culture = item as CultureInfo;
                if (culture != null && culture.TwoLetterISOLanguageName == language)
                    return culture;
            }
            return (CultureInfo)Items[0];
        }

        #endregion
    }
}
