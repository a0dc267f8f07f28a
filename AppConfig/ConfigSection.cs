using System;
using System.Collections.Generic;

namespace AppConfig
{
    /// <summary>
    /// A named group of settings. Properties keep the order in which they were added, and that is
    /// the order in which they are saved.
    /// </summary>
    public class ConfigSection
    {
        #region Fields

        private string name;
        private bool required;
        private string description;
        private List<ConfigProperty> properties = new List<ConfigProperty>();

        #endregion

        #region Constructor

        internal ConfigSection(string name, bool required, string description)
        {
            this.name = name;
            this.required = required;
            this.description = description;
        }

        #endregion

        #region Properties

        internal string Name { get { return name; } }
        internal bool Required { get { return required; } }
        internal string Description { get { return description; } }
        internal List<ConfigProperty> Properties { get { return properties; } }

        /// <summary>
        /// The property added under this name (case-sensitive). An unknown name throws
        /// ArgumentException.
        /// </summary>
        public ConfigProperty this[string name]
        {
            get
            {
                ConfigProperty property = Find(name);
                if (property == null)
                    throw new ArgumentException("Unknown property '" + name + "' in section '" + this.name + "'.", "name");
                return property;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Adds a setting of type bool, int or string with its default value. Adding a name twice
        /// replaces the first one.
        /// </summary>
        public ConfigProperty AddProperty(string name, Type type, object defaultValue)
        {
            ConfigProperty property = new ConfigProperty(name, type, defaultValue);
            ConfigProperty old = Find(name);
            if (old != null)
                properties[properties.IndexOf(old)] = property;
            else
                properties.Add(property);
            return property;
        }

        internal ConfigProperty Find(string name)
        {
            foreach (ConfigProperty property in properties)
            {
                if (property.Name == name)
                    return property;
            }
            return null;
        }

        #endregion
    }
}
