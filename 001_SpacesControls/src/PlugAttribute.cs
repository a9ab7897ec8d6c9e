/*
 * Class-level attributes that describe a plug-in. PlugAttribute carries a name and title fixed at
 * construction, plus an optional description, author and home page. PlugTitleAttribute carries
 * only a title. Both return the title from ToString.
 */
using System;

namespace Spaces.Controls
{
    /// <summary>
    /// 开发插件时请使用该属性标识
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PlugAttribute : Attribute
    {
        /// <summary>
        /// In the shortest form, the description, author and home page stay null unless they are
        /// set as named arguments.
        /// </summary>
        public PlugAttribute(string name,string title)
        {
            _title = title;
            _name = name;
        }

        public PlugAttribute(string name , string title , string des)
        {
            _title = title;
            _name = name;
            _description = des;
        }

        /// <summary>
        /// The full form sets all five values at once.
        /// </summary>
        public PlugAttribute(string name, string title, string des, string author, string homePage)
        {
            _title = title;
            _name = name;
            _description = des;
            this._author = author;
            this._homePage = homePage;
        }


        private string _title;
        private string _name;
        private string _author;
        private string _homePage;
        private string _description;

        /// <summary>
        /// 该插件的说明
        /// </summary>
        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        /// <summary>
        /// Title and Name have no setters, so only a constructor can set them.
        /// </summary>
        public string Title
        {
            get
            {
                return _title;
            }
        }



        public string Name
        {
            get { return _name; }
        }

        /// <summary>
        /// 插件制作者
        /// </summary>
        public string Author
        {
            get { return _author; }
            set { _author = value; }
        }

        /// <summary>
        /// 插件制作者的主页
        /// </summary>
        public string HomePage
        {
            get { return _homePage; }
            set { _homePage = value; }
        }

        /// <summary>
        /// Returns the title, so a null title yields null.
        /// </summary>
        public override string ToString()
        {
            return _title;
        }
    }

    /// <summary>
    /// 插件标题属性
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public class PlugTitleAttribute:Attribute
    {
        private string _title;

        /// <summary>
        /// The title can only be read back through ToString.
        /// </summary>
        public PlugTitleAttribute(string title)
        {
            _title = title;
        }

        public override string ToString()
        {
            return _title;
        }
    }
}
