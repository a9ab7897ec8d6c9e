/*
 * Loads module definitions from modules.config into one list per application type, using a
 * language-specific copy when one exists. The constructor then stores the instance through
 * IFCache.Max with a dependency on the file it read. Lookups search those lists by name, ignoring
 * case. The add, update and delete methods always rewrite the system copy of the file and drop
 * cached entries under the modules key prefix. Apart from AddModule, they do not change this
 * instance's lists.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Web;
using System.Web.Caching;

using System.Web.Configuration;
namespace Spaces
{
    /// <summary>
    /// XML文件读取模块设置类
    /// </summary>
    public class Modules
    {
        HttpContext Context = HttpContext.Current;

        private string moduleXmlFile = "modules.config";
        /// <summary>
        /// Starts empty in the constructor and grows only through AddModule. ModuleExists(string)
        /// and RemovieRef read it, while modules loaded from the file live in appModules.
        /// </summary>
        private List<Module> moduleList;

        private string language;
        /// <summary>
        /// Keyed by the mapped Type attribute of each Application element. Types absent from the
        /// file have no entry, so indexing them throws KeyNotFoundException.
        /// </summary>
        private Dictionary<ApplicationType, List<Module>> appModules = new Dictionary<ApplicationType, List<Module>>();

        /// <summary>
        /// 模块集合
        /// </summary>
        public List<Module> ModuleList
        {
            // Throws if the loaded file has no Spaces section.
            get { return appModules[ApplicationType.Spaces]; }
        }



        /// <summary>
        /// 获取指定名称的模块
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public Module GetModule(string name)
        {
          
            foreach (Module m in ModuleList)
            {
                // Compares with ToLower on both sides, so "Blog" matches "blog"; a null name
                // throws.
                if (m.Name.ToLower() == name.ToLower())
                    return m;
            }

            return null;
        }

        /// <summary>
        /// 获取Type类型的模块,若不存在返回空
        /// </summary>
        /// <param name="name">模块名称</param>
        /// <param name="type">模块类型</param>
        /// <returns></returns>
        public Module GetModule(string name, ApplicationType type)
        {

            // Searches only the list for the given type and throws if that type was not loaded.
            foreach (Module m in appModules[type])
            {
                if (m.Name.ToLower() == name.ToLower())
                    return m;
            }
            return null;
        }
        
        /// <summary>
        /// 删除指定名称的模块
        /// </summary>
        /// <param name="name"></param>
        public void DelelteModule(string name, ApplicationType type)
        {
            // Existence is checked against the list for the given type.
            if (GetModule(name, type) == null) return;

            // Here the cache is cleared before the file is written, unlike UpdateModule, which
            // clears it after saving.
            IFCache.RemoveByPrefix(IFCache.KeyWords.ModulesKey);

            string file = "/" + moduleXmlFile;
            // Edits target the system file even when the constructor read a language copy.
            string path = HttpContext.Current.Server.MapPath(Globals.SystemFilePath + file);
            XmlDocument xmlDoc = new XmlDocument();

            xmlDoc.Load(path);
            // Selects the section for the type, for example Modules/Application[@Type="Club"] for
            // Club.
            XmlNode node = xmlDoc.SelectSingleNode(string.Format("Modules/Application[@Type=\"{0}\"]",getTyleName(type)));

            foreach (XmlNode child in node.ChildNodes)
            {
                // Unlike GetModule, this match is exact and case-sensitive. Comment nodes are
                // skipped because they have no Name child.
                if (child.NodeType != XmlNodeType.Comment && child["Name"].InnerText == name)
                {
                    // Only the first match is removed, and the loop stops at once, so enumeration
                    // does not continue over the changed ChildNodes.
                    node.RemoveChild(child);
                    break;
                }
            }

            // appModules keeps the deleted module until a new instance is built from the file.
            xmlDoc.Save(path);
        }

        /// <summary>
        /// 修改指定模块
        /// </summary>
        /// <param name="m"></param>
        /// <returns></returns>
        public void UpdateModule(Module m, ApplicationType type)
        {


            // As with delete, existence is checked in the list for the given type.
            if (GetModule(m.Name, type) == null) return;

            string file = "/" + moduleXmlFile;
            string path = HttpContext.Current.Server.MapPath(Globals.SystemFilePath + file);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(path);
            XmlNode node = xmlDoc.SelectSingleNode(string.Format("Modules/Application[@Type=\"{0}\"]", getTyleName(type)));
            foreach (XmlNode child in node.ChildNodes)
            {
                if (child.NodeType != XmlNodeType.Comment)
                {
                    // Trims and lowercases the stored name. The loop does not stop, so every
                    // matching entry is updated.
                    if (child["Name"].InnerText.Trim().ToLower() == m.Name.ToLower())
                    {
                        // Writes back m.Name, so the stored casing becomes the caller's.
                        child["Name"].InnerText = m.Name;
                        child["Title"].InnerText = m.Title;
                        child["Description"].InnerText = m.Description;
                        // bool.ToString gives "True" or "False", which Convert.ToBoolean in the
                        // constructor reads back.
                        child["DisplayRemove"].InnerText = m.EnableRemove.ToString();
                    }
                }
            }

            xmlDoc.Save(path);

            IFCache.RemoveByPrefix(IFCache.KeyWords.ModulesKey);

        }

        /// <summary>
        /// 移除模块
        /// </summary>
        /// <param name="m"></param>
        /// <param name="type"></param>
        public void RemoveModule(Module m, ApplicationType type)
        {
            //若模块不存在,退出
            if (GetModule(m.Name, type) == null) return;

            //移除Cache
            IFCache.RemoveByPrefix(IFCache.KeyWords.ModulesKey);

            string file = "/" + moduleXmlFile;
            string path = HttpContext.Current.Server.MapPath(Globals.SystemFilePath + file);
            XmlDocument xmlDoc = new XmlDocument();

            xmlDoc.Load(path);
            XmlNode node = xmlDoc.SelectSingleNode(string.Format("Modules/Application[@Type=\"{0}\"]", getTyleName(type)));

            foreach (XmlNode child in node.ChildNodes)
            {
                // Comment nodes have no Name child, so they are skipped here.
                if (child.NodeType != XmlNodeType.Comment && child["Name"].InnerText == m.Name)
                {
                    // Stops after the first match so that enumeration does not continue over a
                    // list it just changed.
                    node.RemoveChild(child);
                    break;
                }
            }

            xmlDoc.Save(path);

        }

        private void RemovieRef(Module m)
        {
            foreach (Module _m in moduleList)
            {
                if (m.Name == _m.Name)
                {
                    moduleList.Remove(m);
                    return;
                }
            }

        }

        /// <summary>
        /// 判断某个模块是否已经存在
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public bool ModuleExists(string name)
        {

            // Reads moduleList, not the loaded lists, so it finds only modules added through
            // AddModule on this instance.
            foreach (Module m in moduleList)
            {
                if (m.Name.ToLower() == name.ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 判断某个模块是否已经存在,Type类型
        /// </summary>
        /// <param name="name"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        public bool ModuleExists(string name, ApplicationType type)
        {

            // Searches the loaded list for the type and throws if that type has no entry.
            foreach (Module m in this[type])
            {
                if (m.Name.ToLower() == name.ToLower())
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 语言包
        /// </summary>
        public string Lanugage
        {
            get { return language; }
            // Only changes the stored name; the modules already loaded are not reread.
            set { language = value; }
        }
        /// <summary>
        /// 添加模块
        /// </summary>
        /// <param name="m"></param>
        public void AddModule(Module m, ApplicationType type)
        {

            // The duplicate test uses moduleList here; names already in the file's section are
            // checked once the file is loaded.
            if (ModuleExists(m.Name))
                return;

            string file = "/" + moduleXmlFile;
            string path = HttpContext.Current.Server.MapPath(Globals.SystemFilePath + file);

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(path);

            XmlNode node = xmlDoc.SelectSingleNode(string.Format("Modules/Application[@Type=\"{0}\"]", getTyleName(type)));

            foreach (XmlNode child in node.ChildNodes)
            {
                // Second duplicate check, against the section in the file, trimmed and
                // case-insensitive; a match ends the call with nothing written.
                if (child.NodeType != XmlNodeType.Comment && child["Name"].InnerText.Trim().ToLower() == m.Name.ToLower())
                    return;
            }

            // Child element names and order match what the constructor reads: Name, Title,
            // Description, DisplayRemove.
            XmlElement module = xmlDoc.CreateElement("Module");

            XmlNode moduleName = xmlDoc.CreateElement("Name");
            moduleName.InnerText = m.Name;
            XmlNode moduleTitle = xmlDoc.CreateElement("Title");
            moduleTitle.InnerText = m.Title;
            XmlNode moduleDes = xmlDoc.CreateElement("Description");
            moduleDes.InnerText = m.Description;
            XmlNode moduleDape = xmlDoc.CreateElement("DisplayRemove");
            moduleDape.InnerText = m.EnableRemove.ToString();

            module.AppendChild(moduleName);
            module.AppendChild(moduleTitle);
            module.AppendChild(moduleDes);
            module.AppendChild(moduleDape);

            // The new module goes at the end of the type's section.
            node.AppendChild(module);

            xmlDoc.Save(path);
            IFCache.RemoveByPrefix(IFCache.KeyWords.ModulesKey);

            // Added to moduleList only; appModules does not see it until the file is reloaded.
            moduleList.Add(m);

        }

        /// <summary>
        /// 根据application类型获取node名称
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        private string getTyleName(ApplicationType type)
        {
            // Any value not handled below gives an empty name. The XPath then matches no section,
            // SelectSingleNode returns null, and the caller's ChildNodes access throws.
            string name = string.Empty;
            switch (type)
            {
                case ApplicationType.Club:
                    name = "Club";
                    break;
                case ApplicationType.Spaces:
                    name = "Spaces";
                    break;

                case ApplicationType.All:
                    name = "*";
                    break;

            }

            return name;
        }

        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="_lanuage">语言名称</param>
        public Modules(string _lanuage)
        {

            language = _lanuage;
            moduleList = new List<Module>();
            string cacheKey = IFCache.KeyWords.GetSpacesModulesKey(language);
            Config config = Config.GetConfig();
            string file = "/" + moduleXmlFile;

            string moduleConfigPath;
            string path = HttpContext.Current.Server.MapPath(Globals.SystemFilePath + file);

            // Without a language, the system file is used directly.
            if (string.IsNullOrEmpty(language))
            {
                moduleConfigPath = path;
            }
            else
            {
                // Builds a path from the mapped language folder, the language name and the file
                // name. If no file exists there, the system file is used instead.
                moduleConfigPath = string.Format("{0}\\{1}\\{2}", HttpContext.Current.Server.MapPath(Globals.LanguageFilePath), language, file);

                if (!File.Exists(moduleConfigPath))
                {
                    moduleConfigPath = path;
                }

            }

            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.Load(moduleConfigPath);

            XmlNode node = xmlDoc.SelectSingleNode("Modules");
            string _t = null;
            List<Module> _ms;
            Module _m;

            //根据不同的Application读取配置文件
            foreach (XmlNode _node in node.ChildNodes)
            {
                // Each child of Modules must carry a Type attribute; a node without one, such as a
                // comment, throws here.
                _t = _node.Attributes["Type"].Value;
                _ms = new List<Module>();
                // Dictionary.Add throws if two sections map to the same type, for example two
                // unknown types that both map to All.
                appModules.Add(GetApplicationType(_t), _ms);
                foreach (XmlNode child in _node.ChildNodes)
                {
                    if (child.NodeType != XmlNodeType.Comment)
                    {
                        _m = new Module();

                        // Only Name is trimmed; Title and Description keep their whitespace.
                        _m.Name = child["Name"].InnerText.Trim();
                        _m.Title = child["Title"].InnerText;
                        _m.Description = child["Description"].InnerText;

                        try
                        {
                            // A missing element throws NullReferenceException and an unparsable
                            // value such as "yes" throws FormatException. Both are caught, and the
                            // module then defaults to removable.
                            _m.EnableRemove = Convert.ToBoolean(child["DisplayRemove"].InnerText);
                        }
                        catch
                        {


                            _m.EnableRemove = true;
                        }
                        _ms.Add(_m);
                    }
                }
            }

            // The dependency is on the file that was actually read, so a change to it makes the
            // cached instance go away.
            CacheDependency dependencyFile = new CacheDependency(moduleConfigPath);
            IFCache.Max(cacheKey, this, dependencyFile);
        }

        public Dictionary<ApplicationType, List<Module>> AppModules
        {
            get { return appModules; }
        }

        /// <summary>
        /// Application Tpye
        /// </summary>
        /// <param name="str"></param>
        /// <returns></returns>
        private ApplicationType GetApplicationType(string str)
        {

            // Null and unknown strings fall back to All. Matching ignores case, so "CLUB" gives
            // Club and "forum" gives All.
            ApplicationType type = ApplicationType.All;
            if (str == null)
                return type;

            switch (str.ToLower())
            {

                case "*":
                    type = ApplicationType.All;
                    break;

                case "spaces":
                    type = ApplicationType.Spaces;
                    break;
                case "club":
                    type = ApplicationType.Club;
                    break;
                default:
                    type = ApplicationType.All;
                    break;
            }
            return type;


        }

        /// <summary>
        /// 根据Type获取指定app下 的modules
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public List<Module> GetModules(ApplicationType type)
        {

            // Throws KeyNotFoundException when the type had no section in the loaded file.
            return appModules[type];
        }
        public List<Module> this[ApplicationType type]
        {

            get
            {

                return this.GetModules(type);

            }

        }
        /// <summary>
        /// Space Modules
        /// </summary>
        public List<Module> SpacesModules
        {

            get
            {

                return this.GetModules(ApplicationType.Spaces);

            }

        }


        /// <summary>
        /// 获取指定Type
        /// </summary>
        /// <param name="type"></param>
        /// <returns></returns>
        public Module this[ApplicationType type, string name]
        {


            get
            {
                // Case-insensitive name match within the type's list; gives null when nothing
                // matches.
                foreach (Module mod in this.GetModules(type))
                {

                    if (mod.Name.ToLower() == name.ToLower())
                        return mod;
                }

                //default
                return null;
            }
        }


        /// <summary>
        /// Club Modules
        /// </summary>
        public List<Module> ClubModules
        {

            get
            {

                // Throws if the file had no Club section.
                return this.GetModules(ApplicationType.Club);

            }

        }

    }



}
