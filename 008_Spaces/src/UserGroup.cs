namespace Spaces
{
    /// <summary>
    /// 用户组：空间大小、月费及能否绑定域名。
    /// </summary>
    public class UserGroup
    {
        public int GroupID { get; set; }
        public string Name { get; set; }
        public bool DefaultGroup { get; set; }
        public bool DomainBind { get; set; }
        /// <summary>
        /// Disk space of the group (the TotalSize column).
        /// </summary>
        public int DiskSize { get; set; }
        public int MonthPrice { get; set; }
    }
}
