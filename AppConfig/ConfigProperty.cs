using System;
using System.Globalization;

namespace AppConfig
{
    /// <summary>
    /// One setting of a section: a name, a type (bool, int or string) and a value of that type.
    /// The value is stored and converted culture-invariantly, so a file written under one culture
    /// reads back the same under any other.
    /// </summary>
    public class ConfigProperty
    {
        #region Fields

        private string name;
        private Type type;
        private object value;

        #endregion

        #region Constructor

        internal ConfigProperty(string name, Type type, object defaultValue)
        {
            this.name = name;
            this.type = type;
            this.value = Convert.ChangeType(defaultValue, type, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Properties

        internal string Name { get { return name; } }

        public bool BoolValue
        {
            get { return Convert.ToBoolean(value, CultureInfo.InvariantCulture); }
            set { SetValue(value); }
        }

        public int IntValue
        {
            get { return Convert.ToInt32(value, CultureInfo.InvariantCulture); }
            set { SetValue(value); }
        }

        public string StringValue
        {
            get { return Convert.ToString(value, CultureInfo.InvariantCulture); }
            set { SetValue(value); }
        }

        /// <summary>
        /// The value as written in the file: "true"/"false" for bool, invariant digits for int.
        /// </summary>
        internal string Text
        {
            get
            {
                if (value is bool)
                    return (bool)value ? "true" : "false";
                return Convert.ToString(value, CultureInfo.InvariantCulture);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Reads the value written by Text. Returns false and keeps the current value when the text
        /// does not convert to the property's type.
        /// </summary>
        internal bool TryParse(string text)
        {
            try
            {
                SetValue(text);
                return true;
            }
            catch
            {
                return false;
            }
        }

        private void SetValue(object newValue)
        {
            value = Convert.ChangeType(newValue, type, CultureInfo.InvariantCulture);
        }

        #endregion
    }
}
