namespace Spaces
{
    /// <summary>
    /// 布局模块：modules.config 中的一项，或由用户列表生成的模块。
    /// </summary>
    public class Module
    {
        public Module()
        {
        }

        public Module(string name, string title, string description)
        {
            Name = name;
            Title = title;
            Description = description;
        }

        public string Name { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        /// <summary>
        /// Whether the user may remove the module from a layout (DisplayRemove in modules.config).
        /// </summary>
        public bool EnableRemove { get; set; }
    }
}
