using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace AppConfig
{
    /// <summary>
    /// Base of an application's settings: the derived class declares its sections and their
    /// properties with defaults in InitConfig, which the constructor runs. Load and Save read and
    /// write them as XML:
    /// &lt;Configuration application="..."&gt;&lt;Section name="..." required="..." description="..."&gt;
    /// &lt;Property name="..."&gt;value&lt;/Property&gt;...&lt;/Section&gt;&lt;/Configuration&gt;.
    /// Load keeps the current value of every section or key missing from the file and ignores
    /// the ones nobody declared.
    /// </summary>
    public abstract class ConfigFile
    {
        #region Fields

        private List<ConfigSection> sections = new List<ConfigSection>();

        #endregion

        #region Constructor

        /// <summary>
        /// Runs the virtual InitConfig, so the derived class's InitConfig runs before the derived
        /// constructor body.
        /// </summary>
        protected ConfigFile()
        {
            InitConfig();
        }

        #endregion

        #region Protected members

        /// <summary>
        /// Written in the file's root element for the reader; Load does not check it.
        /// </summary>
        protected virtual string ApplicationName
        {
            get { return ""; }
        }

        /// <summary>
        /// Declares the sections and properties. The base starts from no sections.
        /// </summary>
        protected virtual void InitConfig()
        {
            sections.Clear();
        }

        /// <summary>
        /// Adds a section. required marks a section the application cannot work without; it is
        /// recorded in the file with the description and changes nothing in Load or Save. Adding a
        /// name twice returns the section already added.
        /// </summary>
        protected ConfigSection AddSection(string name, bool required, string description)
        {
            foreach (ConfigSection existing in sections)
            {
                if (existing.Name == name)
                    return existing;
            }
            ConfigSection section = new ConfigSection(name, required, description);
            sections.Add(section);
            return section;
        }

        #endregion

        #region Public methods

        /// <summary>
        /// Reads the values from an XML file written by Save. A value that does not convert to its
        /// property's type keeps the current value. A missing or malformed file throws.
        /// </summary>
        public virtual void Load(string filePath)
        {
            XmlDocument doc = new XmlDocument();
            using (FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
            {
                doc.Load(fs);
            }

            foreach (XmlNode sectionNode in doc.DocumentElement.SelectNodes("Section"))
            {
                XmlElement sectionElement = sectionNode as XmlElement;
                if (sectionElement == null)
                    continue;
                ConfigSection section = null;
                foreach (ConfigSection s in sections)
                {
                    if (s.Name == sectionElement.GetAttribute("name"))
                        section = s;
                }
                if (section == null)
                    continue;

                foreach (XmlNode propertyNode in sectionElement.SelectNodes("Property"))
                {
                    XmlElement propertyElement = propertyNode as XmlElement;
                    if (propertyElement == null)
                        continue;
                    ConfigProperty property = section.Find(propertyElement.GetAttribute("name"));
                    if (property != null)
                        property.TryParse(propertyElement.InnerText);
                }
            }
        }

        /// <summary>
        /// Writes every section and property to an XML file, creating its folder if missing. The
        /// file is written beside the target and then moved over it, so a reader in another
        /// process never sees half a file.
        /// </summary>
        public virtual void Save(string filePath)
        {
            XmlDocument doc = new XmlDocument();
            doc.AppendChild(doc.CreateXmlDeclaration("1.0", "utf-8", null));
            XmlElement root = doc.CreateElement("Configuration");
            root.SetAttribute("application", ApplicationName ?? "");
            doc.AppendChild(root);

            foreach (ConfigSection section in sections)
            {
                XmlElement sectionElement = doc.CreateElement("Section");
                sectionElement.SetAttribute("name", section.Name);
                sectionElement.SetAttribute("required", section.Required ? "true" : "false");
                sectionElement.SetAttribute("description", section.Description ?? "");
                root.AppendChild(sectionElement);

                foreach (ConfigProperty property in section.Properties)
                {
                    XmlElement propertyElement = doc.CreateElement("Property");
                    propertyElement.SetAttribute("name", property.Name);
                    propertyElement.InnerText = property.Text;
                    sectionElement.AppendChild(propertyElement);
                }
            }

            string fullPath = Path.GetFullPath(filePath);
            string folder = Path.GetDirectoryName(fullPath);
            if (!string.IsNullOrEmpty(folder) && !Directory.Exists(folder))
                Directory.CreateDirectory(folder);

            string tempPath = fullPath + ".tmp";
            doc.Save(tempPath);
            if (File.Exists(fullPath))
                File.Replace(tempPath, fullPath, null);
            else
                File.Move(tempPath, fullPath);
        }

        #endregion
    }
}
