/*
 * Keeps one set of conversion settings (render DPI, palette weight, page format, TIFF compression,
 * input handling and archiving options) and stores each set as an XML file named after the profile
 * in a profiles folder under the common application data folder. SaveXML writes every field as an
 * attribute of a single "settings" root element, and LoadXML reads them back; the file-level
 * methods build a path from the profile name and then call one of these two. GetProfiles first
 * makes sure Default.xml exists, then loads every XML file in the folder into its own new
 * instance. Instances are mutable, and FromFile, Load and CopyProfile overwrite the calling
 * instance's fields from disk.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;

namespace CM_PDF2CADDYTIFF
{
    public class ConverterProfile
    {
        /// <summary>
        /// Root of every path in this class. It is resolved once, when the type is first used, so
        /// profilesFolder and the default archive folder both sit under it.
        /// </summary>
        static string appData = Path.Combine(NETCommon.Shell.Folders.GetCommonAppDataFolder(), "PDF2TIFF");
        #region Folders
        /// <summary>
        /// Public and not readonly. Every method below builds its paths from the current value at
        /// call time, so reassigning it redirects all later profile reads and writes.
        /// </summary>
        public static string profilesFolder = Path.Combine(appData, "Profiles");
        #endregion

        #region Settings
        /// <summary>
        /// These strings are the XML attribute names used by both SaveXML and LoadXML. Existing
        /// profile files load correctly only while the strings stay unchanged, because LoadXML
        /// skips any attribute it cannot find and keeps the field's default.
        /// </summary>
        const string strConversionPdf2ImageDpi = "conversionPdf2ImageDpi";
        const string strPaletteWeight = "palleteWeight";
        const string strPageFormat = "pageFormat";
        const string strTiffCompression = "tiffCompresion";
        const string strDeleteInput = "deleteInput";

        const string strArchiveInput = "archiveInput";
        const string strArchiveFolder = "archiveFolder";

        const string strMakeSubfolderEachFile = "makeSubfolderEachFile";
        const string strSmallerFiles = "smallerFiles";

        const string strBetterQuality = "betterQuality";

        const string strName = "name";
        const string strIsDefault = "isDefault";

        /// <summary>
        /// These defaults are what a new profile holds and what LoadXML keeps for any attribute
        /// missing from a file. For example, a file with only conversionPdf2ImageDpi="200" yields
        /// 200 DPI, palette weight 12, A4 and CCITT4.
        /// </summary>
        string name = "";
        int conversionPdf2ImageDpi = 300;
        int paletteWeight = 12;
        string pageFormat = "A4";
        GdPicture9.TiffCompression tiffCompression = GdPicture9.TiffCompression.TiffCompressionCCITT4;
        bool deleteInput = true;

        bool archiveInput = false;
        /// <summary>
        /// Default archive location. The constructor creates this folder, not whatever
        /// ArchiveFolder is later loaded from a file.
        /// </summary>
        string archiveFolder = Path.Combine(appData, "Archive");

        bool makeSubfolderEachFile = true;
        bool smallerFiles = false;

        bool betterQuality = true;

        /// <summary>
        /// Set to true in the file that CreateDefaultProfile writes; CopyProfile sets it to false
        /// on the copy.
        /// </summary>
        bool isDefault = false;
        #endregion

        #region Properties
        public string Name { get => name; set => name = value; }
        public int ConversionPdf2ImageDpi { get => conversionPdf2ImageDpi; set => conversionPdf2ImageDpi = value; }
        public int PaletteWeight { get => paletteWeight; set => paletteWeight = value; }
        public string PageFormat { get => pageFormat; set => pageFormat = value; }
        public GdPicture9.TiffCompression TiffCompression { get => tiffCompression; set => tiffCompression = value; }
        public bool DeleteInput { get => deleteInput; set => deleteInput = value; }

        public bool ArchiveInput { get => archiveInput; set => archiveInput = value; }
        public string ArchiveFolder { get => archiveFolder; set => archiveFolder = value; }
        public bool MakeSubfolderEachFile { get => makeSubfolderEachFile; set => makeSubfolderEachFile = value; }
        public bool BetterQuality { get => betterQuality; set => betterQuality = value; }
        public bool SmallerFiles { get => smallerFiles; set => smallerFiles = value; }
        public bool IsDefault { get => isDefault; set => isDefault = value; }
        #endregion

        #region Constructor
        /// <summary>
        /// This runs before any load, so it checks the default archive path under appData. Every
        /// instance, including each one GetProfiles creates, may create that directory as a side
        /// effect.
        /// </summary>
        public ConverterProfile()
        {
            if (!Directory.Exists(archiveFolder))
            {
                Directory.CreateDirectory(archiveFolder);
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Returns true only when it writes a new Default.xml. If that file already exists,
        /// whatever its contents, it is left untouched and false is returned. The written file
        /// holds the field defaults plus isDefault true and name "Default".
        /// </summary>
        public static bool CreateDefaultProfile()
        {
            string filePath = Path.Combine(profilesFolder, "Default.xml");

            //Create folder if not found
            if (!Directory.Exists(profilesFolder))
            {
                try { Directory.CreateDirectory(profilesFolder); }
                catch (Exception ex) { throw ex; }
            }

            //exit if exists
            if (File.Exists(filePath)) { return false; }
            else
            {
                XmlDocument xd = new XmlDocument();
                XmlElement settings = xd.CreateElement("settings");

                ConverterProfile cp = new ConverterProfile();
                cp.isDefault = true;
                cp.Name = "Default";
                cp.SaveXML(xd, settings);

                xd.Save(filePath);

                return true;
            }
        }

        /// <summary>
        /// Returns the path only. It neither checks nor creates the file; CreateDefaultProfile or
        /// GetProfiles does that.
        /// </summary>
        public static string GetDefaultPath()
        {
            return Path.Combine(profilesFolder, "Default.xml");
        }

        /// <summary>
        /// The order follows Directory.GetFiles, which promises no order. A deleted Default.xml
        /// reappears here, because CreateDefaultProfile recreates it on every call.
        /// </summary>
        public static ConverterProfile[] GetProfiles()
        {
            // This call also creates the profiles folder, so once it returns normally the else
            // branch below is the one that runs.
            CreateDefaultProfile();

            List<ConverterProfile> list = new List<ConverterProfile>();

            //Create folder if not found
            if (!Directory.Exists(profilesFolder))
            {
                try { Directory.CreateDirectory(profilesFolder); }
                catch (Exception ex) { throw ex; }
            }
            else
            {
                string[] files = Directory.GetFiles(profilesFolder, "*.xml");
                foreach (string file in files)
                {
                    ConverterProfile cp = new ConverterProfile();
                    // FromFile throws on a missing or malformed file, so one bad XML file in the
                    // folder makes the whole call fail.
                    cp.FromFile(Path.GetFileNameWithoutExtension(file));
                    // The file name overrides the stored name attribute. For example, Scans.xml
                    // containing name="Old" is listed as "Scans".
                    cp.Name = Path.GetFileNameWithoutExtension(file);
                    list.Add(cp);
                }
            }

            return list.ToArray();
        }

        /// <summary>
        /// Overwrites only the fields whose attributes exist in the file. XmlDocument.Load throws
        /// when the file is missing, whereas Load returns false.
        /// </summary>
        public virtual void FromFile(string profileName)
        {
            string filePath = Path.Combine(profilesFolder, profileName + ".xml");
            XmlDocument xd = new XmlDocument();
            xd.Load(filePath);
            LoadXML(xd.DocumentElement);
        }

        /// <summary>
        /// Writes this instance's current settings into the new file, including its own name and
        /// isDefault values rather than profileName. If the file already exists, nothing is written
        /// and false is returned.
        /// </summary>
        public bool CreateProfile(string profileName)
        {
            string filePath = Path.Combine(profilesFolder, profileName + ".xml");

            //Create folder if not found
            if (!Directory.Exists(profilesFolder))
            {
                try { Directory.CreateDirectory(profilesFolder); }
                catch (Exception ex) { throw ex; }
            }
            //exit if already exists
            else if (File.Exists(filePath)) { return false; }

            XmlDocument xd = new XmlDocument();
            XmlElement settings = xd.CreateElement("settings");
            SaveXML(xd, settings);

            xd.Save(filePath);

            return true;
        }

        /// <summary>
        /// Removes the file only and leaves this instance's fields alone. If the profiles folder
        /// was missing, it is created and File.Delete still runs; File.Delete ignores absent files,
        /// so true is returned.
        /// </summary>
        public bool DeleteProfile(string profileName)
        {
            string filePath = Path.Combine(profilesFolder, profileName + ".xml");

            //Create folder if not found
            if (!Directory.Exists(profilesFolder))
            {
                try { Directory.CreateDirectory(profilesFolder); }
                catch (Exception ex) { throw ex; }
            }
            else if (!File.Exists(filePath))
            {
                return false;
            }

            File.Delete(filePath);

            return true;
        }
        /// <summary>
        /// On success this instance ends up holding the copied profile's settings, because the copy
        /// is loaded into it before being rewritten.
        /// </summary>
        public bool CopyProfile(string oldProfileName, string newProfileName)
        {
            string oldFilePath = Path.Combine(profilesFolder, oldProfileName + ".xml");
            string newFilePath = Path.Combine(profilesFolder, newProfileName + ".xml");

            //Create folder if not found
            if (!Directory.Exists(profilesFolder))
            {
                try { Directory.CreateDirectory(profilesFolder); }
                catch (Exception ex) { throw ex; }
            }
            //exit if not found
            else if (!File.Exists(oldFilePath))
            {
                return false;
            }

            //add -1 if file already exists
            if (File.Exists(newFilePath))
            {
                // Only one suffix is tried. If both Scan.xml and Scan-1.xml exist, File.Copy below
                // throws because overwrite is false.
                newFilePath = Path.Combine(profilesFolder, newProfileName + "-1.xml");
            }


            File.Copy(oldFilePath, newFilePath, false);

            //+-- Force new profile to be NOT default
            FromFile(Path.GetFileNameWithoutExtension(newFilePath));
            // The copy has just been loaded into this instance. It is now rewritten with isDefault
            // false and a name taken from the actual file name, such as "Scan-1", and the fresh
            // document replaces the copied bytes.
            isDefault = false;
            name = Path.GetFileNameWithoutExtension(newFilePath);
            XmlDocument xd = new XmlDocument();
            // xd.DocumentElement is null on an empty document; SaveXML creates the root element
            // itself.
            SaveXML(xd, xd.DocumentElement);
            xd.Save(newFilePath);
            //+--


            return true;
        }
        /// <summary>
        /// Moves the file only; the name and isDefault attributes inside it are kept. Renaming
        /// Default.xml leaves isDefault true in the renamed file, and the next GetProfiles call
        /// writes a new Default.xml.
        /// </summary>
        public bool RenameProfile(string oldProfileName, string newProfileName)
        {
            string oldFilePath = profilesFolder + "/" + oldProfileName + ".xml";
            string newFilePath = profilesFolder + "/" + newProfileName + ".xml";

            //Create folder if not found
            if (!Directory.Exists(profilesFolder))
            {
                try { Directory.CreateDirectory(profilesFolder); }
                catch (Exception ex) { throw ex; }
            }
            //exit if not found
            else if (!File.Exists(oldFilePath))
            {
                return false;
            }

            //add -1 if file already exists
            if (File.Exists(newFilePath))
            {
                // The same single "-1" retry as in CopyProfile; File.Move throws if that name is
                // taken too.
                newFilePath = profilesFolder + "/" + newProfileName + "-1.xml";
            }

            File.Move(oldFilePath, newFilePath);

            return true;
        }

        /// <summary>
        /// Does not overwrite: if the file already exists, it is left as it is and false is
        /// returned.
        /// </summary>
        public bool Save(string profileName)
        {
            string filePath = profilesFolder + "/" + profileName + ".xml";

            //Create folder if not found
            if (!Directory.Exists(profilesFolder))
            {
                try { Directory.CreateDirectory(profilesFolder); }
                catch (Exception ex) { throw ex; }
            }
            //exit if already exists
            else if (File.Exists(filePath))
            {
                return false;
            }

            XmlDocument xd = new XmlDocument();

            SaveXML(xd, xd.DocumentElement);

            xd.Save(filePath);

            return true;
        }

        /// <summary>
        /// Works like FromFile but returns false for a missing file when the folder exists. Fields
        /// absent from the file keep their current values, which may come from an earlier load.
        /// </summary>
        public bool Load(string profileName)
        {
            string filePath = profilesFolder + "/" + profileName + ".xml";

            //Create folder if not found
            if (!Directory.Exists(profilesFolder))
            {
                try { Directory.CreateDirectory(profilesFolder); }
                catch (Exception ex) { throw (ex); }
            }
            //exit if not found
            else if (!File.Exists(filePath)) { return false; }

            XmlDocument xd = new XmlDocument();
            xd.Load(filePath);

            LoadXML(xd.DocumentElement);

            return true;
        }

        /// <summary>
        /// The settings argument is replaced by a new "settings" element appended as xd's root
        /// before it is used, so callers may pass null. xd must not already have a root element,
        /// since an XmlDocument holds only one. Booleans are written as "True"/"False" and the
        /// compression as its enum member name.
        /// </summary>
        public void SaveXML(XmlDocument xd, XmlElement settings)
        {
            settings = xd.CreateElement("settings");
            xd.AppendChild(settings);

            XmlAttribute attr = xd.CreateAttribute(strConversionPdf2ImageDpi);
            attr.Value = conversionPdf2ImageDpi.ToString();
            settings.Attributes.Append(attr);

            attr = xd.CreateAttribute(strPaletteWeight);
            attr.Value = paletteWeight.ToString();
            settings.Attributes.Append(attr);

            attr = xd.CreateAttribute(strPageFormat);
            attr.Value = pageFormat;
            settings.Attributes.Append(attr);

            attr = xd.CreateAttribute(strTiffCompression);
            attr.Value = tiffCompression.ToString();
            settings.Attributes.Append(attr);
            settings.Attributes.Append(attr);

            attr = xd.CreateAttribute(strDeleteInput);
            attr.Value = deleteInput.ToString();
            settings.Attributes.Append(attr);

            attr = xd.CreateAttribute(strArchiveInput);
            attr.Value = archiveInput.ToString();
            settings.Attributes.Append(attr);

            attr = xd.CreateAttribute(strArchiveFolder);
            attr.Value = archiveFolder;
            settings.Attributes.Append(attr);

            attr = xd.CreateAttribute(strMakeSubfolderEachFile);
            attr.Value = makeSubfolderEachFile.ToString();
            settings.Attributes.Append(attr);

            attr = xd.CreateAttribute(strBetterQuality);
            attr.Value = betterQuality.ToString();
            settings.Attributes.Append(attr);

            attr = xd.CreateAttribute(strSmallerFiles);
            attr.Value = smallerFiles.ToString();
            settings.Attributes.Append(attr);

            attr = xd.CreateAttribute(strIsDefault);
            attr.Value = isDefault.ToString();
            settings.Attributes.Append(attr);

            attr = xd.CreateAttribute(strName);
            attr.Value = name;
            settings.Attributes.Append(attr);
        }

        /// <summary>
        /// Each attribute is optional and is applied in turn. int.Parse and bool.Parse throw on bad
        /// text, and any fields set before the failing attribute stay changed. bool.Parse ignores
        /// case, so "true" and "True" both load.
        /// </summary>
        public void LoadXML(XmlElement settings)
        {
            if (settings.HasAttribute(strConversionPdf2ImageDpi))
            {
                conversionPdf2ImageDpi = int.Parse(settings.Attributes[strConversionPdf2ImageDpi].Value);
            }

            if (settings.HasAttribute(strPaletteWeight))
            {
                paletteWeight = int.Parse(settings.Attributes[strPaletteWeight].Value);
            }

            if (settings.HasAttribute(strPageFormat))
            {
                pageFormat = settings.Attributes[strPageFormat].Value;
            }

            if (settings.HasAttribute(strTiffCompression))
            {
                // Any compression name the SDK knows is read back. An unknown name leaves the
                // current field value in place.
                GdPicture9.TiffCompression compression;
                if (Enum.TryParse(settings.Attributes[strTiffCompression].Value, out compression))
                    tiffCompression = compression;
            }

            if (settings.HasAttribute(strDeleteInput))
            {
                deleteInput = bool.Parse(settings.Attributes[strDeleteInput].Value);
            }

            if (settings.HasAttribute(strArchiveInput))
            {
                archiveInput = bool.Parse(settings.Attributes[strArchiveInput].Value);
            }

            if (settings.HasAttribute(strArchiveFolder))
            {
                archiveFolder = settings.Attributes[strArchiveFolder].Value;
            }

            if (settings.HasAttribute(strMakeSubfolderEachFile))
            {
                makeSubfolderEachFile = bool.Parse(settings.Attributes[strMakeSubfolderEachFile].Value);
            }

            if (settings.HasAttribute(strIsDefault))
            {
                isDefault = bool.Parse(settings.Attributes[strIsDefault].Value);
            }

            if (settings.HasAttribute(strSmallerFiles))
            {
                smallerFiles = bool.Parse(settings.Attributes[strSmallerFiles].Value);
            }

            if (settings.HasAttribute(strBetterQuality))
            {
                betterQuality = bool.Parse(settings.Attributes[strBetterQuality].Value);
            }

            if (settings.HasAttribute(strName))
            {
                name = settings.Attributes[strName].Value;
            }
        }
        #endregion
    }
}
