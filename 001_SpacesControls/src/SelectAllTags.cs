/*
 * Hidden field whose value becomes a comma-separated list of the most-used tags for an account and
 * tag type. The constructor defaults the account to the signed-in user, or "*", and the count to
 * 10, and markup can override both through the properties. At PreRender the control optionally
 * clears the tag cache, fetches the top tags and writes them into Value.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Spaces.Controls
{
    public class SelectAllTags : HiddenField
    {
        private string account;
        private int tagNums;
        private bool clearCache;
        private TagType tagType = TagType.Blog;

        public SelectAllTags()
        {
            account = SpacesContext.Current.Context.User.Identity.Name;
            // Anonymous requests have an empty name, so they fall back to "*", the same value the
            // Account property declares as its default.
            if (account == string.Empty)
            {
                account = "*";
            }
            tagNums = 10;
        }

        [Bindable(true)]
        [DefaultValue(10)]
        [Category("Appearance")]
        [Description("显示数量")]
        public int MaxTagNums
        {
            get
            {
                return this.tagNums;
            }
            set
            {
                this.tagNums = value;
            }
        }

        [Category("Appearance")]
        [Description("标签类型")]
        [Bindable(true)]
        [DefaultValue(TagType.Blog)]
        public TagType TagType
        {
            get
            {
                return this.tagType;
            }
            set
            {
                this.tagType = value;
            }
        }

        [Description("默认帐号")]
        [DefaultValue("*")]
        [Bindable(true)]
        [Category("Appearance")]
        public string Account
        {
            get
            {
                return this.account;
            }
            set
            {
                this.account = value;
            }
        }

        public bool ClearCache
        {
            get
            {
                return this.clearCache;
            }
            set
            {
                this.clearCache = value;
            }
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            // Clearing happens before the fetch below and uses the same account, type and count.
            if (clearCache)
            {
                SiteTools.ClearCacheTags(account, tagType, tagNums);
            }

            List<TagItem> tags = SiteTools.GetTagTop(account, tagType, tagNums);
            StringBuilder builder = new StringBuilder();
            foreach (TagItem tag in tags)
            {
                builder.AppendFormat("{0},", tag.TagName);
            }
            // Drops the trailing comma: tags "a" and "bb" build "a,bb," and end up as "a,bb". With
            // no tags, Value is empty.
            if (builder.Length > 1)
            {
                builder.Remove(builder.Length - 1, 1);
            }
            // Set at PreRender, so the rendered value is recomputed on each request and replaces
            // any posted value.
            this.Value = builder.ToString();
        }
    }
}
