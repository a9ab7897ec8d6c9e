using System;
using System.Web;
using System.Collections.Generic;

namespace Spaces.BBS
{
    /// <summary>
    /// Forum entity. Each forum topic must belong to a forum
    /// </summary>
    public class Forum : ICloneable
    {
        #region Data Members
        private String name;						//Forum name
        private String description;					//Forum description
        private String lastAccount;					//Last poster
        private String lastNickName;				//Last poster's nickname
        private String manger;						//Forum manager
        private List<Forum> forums;					//Contains forum/directory list
        #endregion

        /// <summary>
        /// The backing fields start at -1 for ID, ParentID and LastTopicID, and at 999 for
        /// SortOrder.
        /// </summary>
        public Int32 ID								 //Forum entity's ID
        {
            get { return id; }
            set { id = value; }
        }
        public ForumType ForumType					 //Forum type
        {
            get { return forumType; }
            set { forumType = value; }
        }
        public Int32 ParentID						 //Parent ID
        {
            get { return parentID; }
            set { parentID = value; }
        }
        public Int32 SortOrder						 //Sorting
        {
            get { return sortOrder; }
            set { sortOrder = value; }
        }
        public String Name							 //Forum name
        {
            get { return name; }
            set { name = value; }
        }
        public String Theme							 //Forum theme
        {
            get { return theme; }
            set { theme = value; }
        }
        public String Description					 //Forum description
        {
            get { return description; }
            set { description = value; }
        }
        public Boolean Locked						 //Whether the forum is locked (only members or administrators are allowed to log in)
        {
            get { return locked; }
            set { locked = value; }
        }
        public Boolean Hidden						 //Whether the forum is hidden (hidden is always invisible)
        {
            get { return hidden; }
            set { hidden = value; }
        }
        public Boolean IsPublic						 //Whether it is public for guests {default is true to allow viewing as guests}
        {
            get { return isPublic; }
            set { isPublic = value; }
        }
        public DateTime LastPosted					 //Time of last post
        {
            get { return lastPosted; }
            set { lastPosted = value; }
        }
        public String LastAccount					 //Last poster
        {
            get { return lastAccount; }
            set { lastAccount = value; }
        }
        public String LastNickName					 //Last poster's nickname
        {
            get { return lastNickName; }
            set { lastNickName = value; }
        }
        /// <summary>
        /// Stored as a single string.
        /// </summary>
        public String Manager						 //Administrators are allowed to be provided with delimiters;;
        {
            get { return manger; }
            set { manger = value; }
        }
        public Int32 LastTopicID					 //Last post id
        {
            get { return lastTopicID; }
            set { lastTopicID = value; }
        }
        public Int32 NumTopics						 //Total posts
        {
            get { return numTopics; }
            set { numTopics = value; }
        }
        public Int32 NumPosts						 //Total replies
        {
            get { return numPosts; }
            set { numPosts = value; }
        }
        public DateTime CreateDate					 //Time of creation
        {
            get { return createDate; }
            set { createDate = value; }
        }
        /// <summary>
        /// Contains forum/directory list
        /// </summary>
        public List<Forum> Forums
        {
            // There is no setter. The list is created in the parameterless constructor, so a new
            // Forum never returns null here.
            get { return forums; }
        }

        private Int32 id = -1;
        private Int32 parentID = -1;
        private ForumType forumType = ForumType.Forum;
        private Int32 sortOrder = 999;
        private String theme = "default";
        private Boolean locked = false;
        private Boolean hidden = false;
        private Boolean isPublic = true;
        private DateTime lastPosted = DateTime.Now;
        private Int32 numTopics = 0;
        private Int32 numPosts = 0;
        private Int32 lastTopicID = -1;
        private DateTime createDate = DateTime.Now;

        /// <summary>
        /// The constructor runs after the field initializers, so its values win. For example,
        /// LastPosted ends as 1900-01-01, not the current time set by the field initializer.
        /// </summary>
        public Forum()
        {
            forums = new List<Forum>();
            forumType = ForumType.Forum;
            hidden = false;
            locked = false;
            IsPublic = true;
            theme = "default";
            lastAccount = "";
            lastNickName = "";
            lastPosted = new DateTime(1900, 1, 1);
            numPosts = numTopics = 0;
            sortOrder = 999;
            createDate = DateTime.Now;
            description = string.Empty;
        }

        /// <summary>
        /// Constructor for deep copy of the Forum class
        /// </summary>
        /// <param name="f"></param>
        public Forum(Forum f)
            : this()
        {
            theme = f.theme;
            sortOrder = f.sortOrder;
            parentID = f.parentID;
            numTopics = f.numTopics;
            numPosts = f.numPosts;
            name = f.name;
            manger = f.manger;
            locked = f.locked;
            lastTopicID = f.lastTopicID;
            lastPosted = f.lastPosted;
            lastNickName = f.lastNickName;
            lastAccount = f.lastAccount;
            isPublic = f.isPublic;
            id = f.id;
            hidden = f.hidden;
            forumType = f.forumType;
            // Any field added to Forum must be copied here and in Clone, or the copies will
            // silently keep the default.
            forums = new List<Forum>(f.forums);
            description = f.description;
            createDate = f.createDate;
        }

        /// <summary>
        /// Deep copy a Forum object
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // Private fields of the new instance are set directly, which C# permits within the
            // same class. The field set matches the copy constructor.
            Forum cf = new Forum();
            cf.theme = theme;
            cf.sortOrder = sortOrder;
            cf.parentID = parentID;
            cf.numTopics = numTopics;
            cf.numPosts = numPosts;
            cf.name = name;
            cf.manger = manger;
            cf.locked = locked;
            cf.lastTopicID = lastTopicID;
            cf.lastPosted = lastPosted;
            cf.lastNickName = lastNickName;
            cf.lastAccount = lastAccount;
            cf.isPublic = isPublic;
            cf.id = id;
            cf.hidden = hidden;
            cf.forumType = forumType;
            cf.forums = new List<Forum>(forums);
            cf.description = description;
            cf.createDate = createDate;
            return cf;
        }
    }
}
