/*
 * Holds one top-level forum and its sub-forums. Forums has no setter, so callers fill the list it
 * returns rather than replace it.
 */
using System.Collections.Generic;

namespace Spaces.BBS
{
    /// <summary>
    /// 版块分组：一个顶层版块及其子版块。
    /// </summary>
    public class ForumGroup
    {
        private List<Forum> forums = new List<Forum>();

        public int ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public int SortOrder { get; set; }

        public List<Forum> Forums
        {
            get { return forums; }
        }
    }
}
