/*
 * Loads all skins from a Themes.config file into a dictionary keyed by application type, and
 * caches the collection per language with a dependency on the file that was read. The constructor
 * does the parsing: each non-comment group under Themes becomes one list, each non-comment child
 * becomes a Theme, and UserGroup and Rows children fill its allowed groups and cell rows.
 * SetDefaultTheme and UpdateTheme edit the system-level Themes.config and save it without touching
 * the loaded dictionary. Lookups go through the indexers, GetTheme, GetDefaultTheme and the
 * remembered SpacesTheme and ClubTheme lists.
 */
using System;
using System.Collections.Generic;

using System.Xml;
using System.IO;
using System.ComponentModel;
using System.Reflection;
using System.Web.Caching;
using System.Web;

namespace Spaces
{
    public class Themes
    {

        private Dictionary<ApplicationType, List<Theme>> themeList;

        public Dictionary<ApplicationType, List<Theme>> ThemeList
        {
            get { return themeList; }
        }

        #region style AppType

        /// <summary>
        /// Maps a group's Type attribute to an application type, ignoring case. "Club" gives Club,
        /// "spaces" gives Spaces, and null or any other text gives All.
        /// </summary>
        private ApplicationType GetApplicationType(string str)
        {
            ApplicationType appType = ApplicationType.All;
            if (str == null)
                return appType;
            switch (str.ToLower())
            {
                case "spaces":
                    appType = ApplicationType.Spaces;
                    break;
                case "club":
                    appType = ApplicationType.Club;
                    break;
                default:
                    appType = ApplicationType.All;
                    break;
            }
            return appType;
        }

        #endregion
        /// <summary>
        /// 所属语言
        /// </summary>
        public string Language
        {
            get { return language; }
            set { language = value; }
        }

        private string language;

        private HttpContext Context = HttpContext.Current;
        private string themesXmlFile = "Themes.config";


        private List<Theme> spacesTheme=null;

        private List<Theme> clubTheme=null;


        /// <summary>
        /// Initializes a new instance of the Themes class.
        /// </summary>
        public Themes(string _language)
        {
            language = _language;
            themeList=new Dictionary<ApplicationType,List<Theme>>();
            string key = IFCache.KeyWords.GetThemesKey(language);

            Config config = Config.GetConfig();
            string dataFilePath;
            // Path to the system-level file. It is used directly when no language is set, and as
            // the fallback when the language file doesn't exist.
            string lang = HttpContext.Current.Server.MapPath(Globals.SystemFilePath + "/" + themesXmlFile);
            
            if (string.IsNullOrEmpty(language))
            {
                dataFilePath=lang;
            }
            else
            {
                // Builds the language file path from the mapped language folder, the language and
                // the file name; for example, language en yields <folder>\en\Themes.config.
                dataFilePath = string.Format("{0}\\{1}\\{2}",
                HttpContext.Current.Server.MapPath(Globals.LanguageFilePath),
                language,
                themesXmlFile);

                if (!File.Exists(dataFilePath))
                    dataFilePath = lang;
            }

            XmlDocument doc = new XmlDocument();
            doc.Load(dataFilePath);

            XmlNode root = doc.SelectSingleNode("Themes");

            string strAttributeValue=null;

            List<Theme> listThemes;
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Comment)
                {
                    continue;
                }
               
                // Every group needs a Type attribute; without one, this lookup throws.
                strAttributeValue = node.Attributes["Type"].Value;

                listThemes = new List<Theme>();
                // Dictionary.Add throws on a second group of the same type. Since all unknown Type
                // values map to All, two unrecognised groups also collide.
                this.themeList.Add(GetApplicationType(strAttributeValue), listThemes);

                foreach (XmlNode node2 in node.ChildNodes)
                {
                    if (node2.NodeType == XmlNodeType.Comment)
                    {
                        continue;
                    }
                    Theme the = new Theme();
                    listThemes.Add(the);

                    // The name, dynamic, style and defaultLayout attributes and the Description
                    // element are required. Title falls back to the name, outlineMap to an empty
                    // string, and default to false.
                    the.Name = node2.Attributes["name"].Value;
                    // The loader reads the "Title" attribute, which UpdateTheme also writes.
                    the.Title = node2.Attributes["Title"] == null ? the.Name : node2.Attributes["Title"].Value;
                    the.Dynamic = Convert.ToBoolean(node2.Attributes["dynamic"].Value);

                    the.OutlineMap = node2.Attributes["outlineMap"] == null ? string.Empty : node2.Attributes["outlineMap"].Value;
                    the.Style = node2.Attributes["style"].Value;
                    the.Layout = node2.Attributes["defaultLayout"].Value;

                    the.Description = node2["Description"].InnerText;
                    the.IsDefault = false;
                    if (node2.Attributes["default"] != null)
                    {
                        the.IsDefault = Convert.ToBoolean(node2.Attributes["default"].Value);
                    }
                    foreach (XmlNode n in node2.ChildNodes)
                    {
                        // Child names are compared in lower case, so UserGroup and usergroup both
                        // fill the allowed groups.
                        string name = n.Name.ToLower();
                        if (name == "usergroup")
                        {
                            getAllowGroups(n, the);
                        }
                        if (name == "rows")
                        {
                            FillThemeRows(n, the);
                        }
                    }              
                }
            }
            CacheDependency dp = new CacheDependency(dataFilePath);

            // Caches under the language-specific key, but the dependency is on the file actually
            // loaded, which may be the system fallback.
            IFCache.Max(key, this, dp);
        }

        /// <summary>
        /// Marks one theme as default within a single application type. It sets default="true" on
        /// the exactly matching name and removes the attribute from every other theme of that type.
        /// If no name matches, that type ends with no default. Always edits the system-level file,
        /// never a language file.
        /// </summary>
        public void SetDefaultTheme(ApplicationType appType, string name)
        {
            string dataFilePath = HttpContext.Current.Server.MapPath(Globals.SystemFilePath + "/" + themesXmlFile);
            XmlDocument doc = new XmlDocument();
            doc.Load(dataFilePath);

            XmlNode root = doc.SelectSingleNode("Themes");
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Comment)
                {
                    continue;
                }
                ApplicationType currentType = GetApplicationType(node.Attributes["Type"].Value);
                foreach (XmlNode node2 in node.ChildNodes)
                {
                    if (node2.NodeType == XmlNodeType.Comment)
                    {
                        continue;
                    }
                    string themeName = node2.Attributes["name"].Value;
                    if (appType == currentType)
                    {
                        if (themeName == name)
                        {
                            setAttribute(doc, node2, "default", "true");
                        }
                        else
                        {
                            node2.Attributes.RemoveNamedItem("default");
                        }
                    }
                }

            }
            doc.Save(dataFilePath);
        }

        /// <summary>
        /// Writes a theme's settings back to the system-level file, matching by exact name within
        /// the given application type. The Title, dynamic, outlineMap, style and defaultLayout
        /// attributes and the Description text are overwritten; UserGroup and default are left as
        /// they are.
        /// </summary>
        public void UpdateTheme(Theme the, ApplicationType appType)
        {
            string dataFilePath = HttpContext.Current.Server.MapPath(Globals.SystemFilePath + "/" + themesXmlFile);
            XmlDocument doc = new XmlDocument();
            doc.Load(dataFilePath);

            XmlNode root = doc.SelectSingleNode("Themes");
            foreach (XmlNode node in root.ChildNodes)
            {
                if (node.NodeType == XmlNodeType.Comment)
                {
                    continue;
                }
                ApplicationType currentType = GetApplicationType(node.Attributes["Type"].Value);
                foreach (XmlNode node2 in node.ChildNodes)
                {
                    if (node2.NodeType == XmlNodeType.Comment)
                    {
                        continue;
                    }
                    string themeName = node2.Attributes["name"].Value;
                    if (appType == currentType)
                    {
                        if (themeName == the.Name)
                        {
                            setAttribute(doc, node2, "Title", the.Title);
                            setAttribute(doc, node2, "dynamic", the.Dynamic ? "true" : "false");
                            setAttribute(doc, node2, "outlineMap", the.OutlineMap);
                            setAttribute(doc, node2, "style", the.Style);
                            setAttribute(doc, node2, "defaultLayout", the.Layout);
                            node2["Description"].InnerText = the.Description;

                            XmlNode rows = node2.SelectSingleNode("Rows");
                            // RemoveAll clears the Rows element's children and attributes. Each
                            // ThemeRow is then written as a Row with a move flag and one Module
                            // element per cell, adding the parameter attribute only when it is
                            // non-empty.
                            rows.RemoveAll();
                            foreach(ThemeRow row in the.Rows){
                                XmlElement rowEm = doc.CreateElement("Row");
                                setAttribute(doc, rowEm, "move", row.EnableDynamic ? "true" : "false");
                                foreach (ThemeCell cell in row.Cells)
                                {
                                    XmlElement cellEm = doc.CreateElement("Module");
                                    if (!string.IsNullOrEmpty(cell.Parameter)){
                                        cellEm.SetAttribute("parameter", cell.Parameter);
                                    }
                                    cellEm.InnerText = cell.ModuleName;
                                    rowEm.AppendChild(cellEm);
                                }
                                rows.AppendChild(rowEm);
                            }
                        }
                    }
                }

            }
            doc.Save(dataFilePath);
        }

        /// <summary>
        /// Updates or adds a named value. XmlAttributeCollection.Append replaces an existing
        /// attribute of the same name instead of adding a duplicate.
        /// </summary>
        private void setAttribute(XmlDocument doc, XmlNode n, string name, string value)
        {
            if (n[name] != null)
            {
                n[name].Value = value;
            }
            else
            {
                XmlAttribute att = doc.CreateAttribute(string.Empty, name, null);
                att.Value = value;
                n.Attributes.Append(att);
            }
        }



        public List<Theme> this[ApplicationType type]
        {
            // The dictionary indexer throws KeyNotFoundException for a type with no group in the
            // file.
            get { return ThemeList[type]; }
        }

        public Theme this[ApplicationType type, string name]
        {
            get
            {
                return GetTheme(type,name);
            }
        }

        public Theme GetTheme(ApplicationType type, string name)
        {
            Theme result = null;
            List<Theme> list = themeList[type];
            if (list == null)
                return result;
            foreach (Theme the in list)
            {
                // Matching ignores surrounding spaces and case, so " Blue " finds a theme named
                // blue. The first match wins, and no match returns null.
                if (the.Name.Trim().ToLower() == name.Trim().ToLower())
                    return the;
            }
            return result;
        }
        


        private void FillThemeRows(XmlNode node, Theme th)
        {
            foreach (XmlNode n in node.ChildNodes)
            {
                // Each Row child must carry a move attribute. Each of its children becomes a cell
                // whose text is the module name and whose parameter defaults to empty.
                bool move = Convert.ToBoolean(n.Attributes["move"].Value);
                ThemeRow row = new ThemeRow(move);
                th.Rows.Add(row);

                foreach (XmlNode cell in n.ChildNodes)
                {
                    ThemeCell tcell = new ThemeCell();

                    tcell.ModuleName = cell.InnerText;
                    tcell.Parameter = cell.Attributes["parameter"] == null ? string.Empty : cell.Attributes["parameter"].Value;
                    row.Add(tcell);
                }
            }
        }

        private void getAllowGroups(XmlNode node, Theme th)
        {
            foreach (XmlNode n in node.ChildNodes)
            {
                // Each child's text must parse as an integer group ID, or Convert.ToInt32 throws.
                int userGroup = Convert.ToInt32(n.InnerText);
                th.AllowGroup.Add(userGroup);
            }
        }

        public List<Theme> SpacesTheme
        {
            get
            {
                // Remembers the list reference on first read; it is the same list object stored in
                // ThemeList.
                if (spacesTheme == null)
                    spacesTheme=this[ApplicationType.Spaces];
                return spacesTheme;
            }
        }

        public List<Theme> ClubTheme
        {
            get
            {
                if (clubTheme == null)
                    clubTheme=this[ApplicationType.Club];
                return clubTheme;
            }
        }

        public Theme GetDefaultTheme(ApplicationType type)
        {
            // Returns the first theme flagged default, or null if the type has none.
            foreach (Theme t in ThemeList[type])
            {
                if (t.IsDefault)
                {
                    return t;
                }
            }
            return null;
        }

        public Theme FindSpacesTheme(string name)
        {
            return this[ApplicationType.Spaces, name];
        }
    }
}
