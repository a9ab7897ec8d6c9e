using System;
using System.IO.Compression;
using System.Web;
using System.Collections.Generic;

namespace Spaces
{
    /// <summary>
    /// Generic friendship link processing utility class
    /// </summary>
    public static class UserLinks
    {
        /// <summary>
        /// Create friendship links
        /// </summary>
        /// <param name="ul"></param>
        /// <returns></returns>
        public static Int32 CreateUserLink(UserLink ul)
        {
            return SpacesDataProvider.Instance().CreateUserLink(ul);
        }

        /// <summary>
        /// Update friendship link
        /// </summary>
        /// <param name="ul"></param>
        /// <returns></returns>
        public static Int32 UpdateUserLink(UserLink ul)
        {
            return SpacesDataProvider.Instance().UpdateUserLink(ul);
        }

        /// <summary>
        /// Delete multiple items
        /// </summary>
        /// <param name="IDs"></param>
        public static void DelUserLinks(List<Int32> IDs)
        {
            SpacesDataProvider.Instance().DelUserLinks(IDs);
        }

        /// <summary>
        /// Delete a single record
        /// </summary>
        /// <param name="ID"></param>
        public static void DelUserLink(Int32 ID)
        {
            // The single ID is wrapped in a list so single and batch deletes use one provider
            // path.
            List<Int32> listIDs = new List<int>();
            listIDs.Add(ID);
            DelUserLinks(listIDs);
        }

        /// <summary>
        /// Returns the links of the specified account
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        public static List<UserLink> GetUserLinks(String account)
        {
            return SpacesDataProvider.Instance().GetUserLinks(account);
        }

        /// <summary>
        /// Returns the links of the specified type from the List.
        /// </summary>
        /// <param name="list">List</param>
        /// <param name="linkType">Link type</param>
        /// <returns></returns>
        public static List<UserLink> GetLinks(List<UserLink> list, LinkType linkType)
        {
            // Always returns a new list, empty when nothing matches. The input list must not be
            // null here, unlike in Remove and FindLink.
            List<UserLink> links = new List<UserLink>();
            foreach (UserLink ul in list)
            {
                if (ul.LinkType == linkType)
                    links.Add(ul);
            }
            return links;
        }

        /// <summary>
        /// Remove the record with the specified ID from the List.
        /// This method is just a list operation and does not involve database operations.
        /// </summary>
        /// <param name="list">List</param>
        /// <param name="linkID">Deleted record ID</param>
        public static void Remove(List<UserLink> list, int linkID)
        {
            if (list == null)
            {
                return;
            }
            // Only the first link with this ID is removed. Returning right after List.Remove is
            // needed because continuing the foreach over a changed list throws.
            foreach (UserLink ul in list)
            {
                if (ul.LinkID == linkID)
                {
                    list.Remove(ul);
                    return;
                }
            }
        }

        /// <summary>
        /// Find the corresponding object according to ID
        /// </summary>
        /// <param name="list"></param>
        /// <param name="linkID"></param>
        /// <returns></returns>
        public static UserLink FindLink(List<UserLink> list, int linkID)
        {
            // Returns the first link with a matching ID. It returns null when the list is null or
            // nothing matches.
            if (list == null)
                return null;
            foreach (UserLink ul in list)
            {
                if (ul.LinkID == linkID)
                {
                    return ul;
                }
            }
            return null;
        }
    }
}
namespace Spaces
{
    /// <summary>
    ///Generic friendship link entity
    ///</summary>
    public class UserLink
    {
        private Int32 linkID;
        /// <summary>
        /// Link name
        /// </summary>
        public String LinkName
        {
            get { return linkName; }
            set { linkName = value; }
        }
        /// <summary>
        /// Link ID
        /// </summary>
        public Int32 LinkID
        {
            get { return linkID; }
            set { linkID = value; }
        }
        private String account;
        /// <summary>
        /// user account
        /// </summary>
        public String Account
        {
            get { return account; }
            set { account = value; }
        }
        private String urlAddress;
        /// <summary>
        /// Link URL
        /// </summary>
        public String UrlAddress
        {
            get { return urlAddress; }
            set { urlAddress = value; }
        }
        private Boolean newWindow;
        /// <summary>
        /// Whether to open in a new window
        /// </summary>
        public Boolean NewWindow
        {
            get { return newWindow; }
            set { newWindow = value; }
        }
        private LinkType linkType;
        /// <summary>
        /// Link Classification
        /// </summary>
        public LinkType LinkType
        {
            get { return linkType; }
            set { linkType = value; }
        }
        private String linkName;
        private String description;
        /// <summary>
        /// Link Description
        /// </summary>
        public String Description
        {
            get { return description; }
            set { description = value; }
        }
    }
}
