/*
 * Carries one comment record as plain get/set properties: int ID and ActivityID, title, content,
 * an account string and the time it was added, with no checks.
 */
using System;

namespace Spaces.Club
{
    public class ActivityComment
    {
        private int _ID;

        public int ID
        {
            get { return _ID; }
            set { _ID = value; }
        }
        private int _ActivityID;

        public int ActivityID
        {
            get { return _ActivityID; }
            set { _ActivityID = value; }
        }
        private string _Title;

        public string Title
        {
            get { return _Title; }
            set { _Title = value; }
        }
        private string _Content;

        public string Content
        {
            get { return _Content; }
            set { _Content = value; }
        }
        private string _Account;

        public string Account
        {
            get { return _Account; }
            set { _Account = value; }
        }
        /// <summary>
        /// Nothing here sets DateAdded, so a new instance reads DateTime.MinValue until it is
        /// assigned.
        /// </summary>
        private DateTime _DateAdded;

        public DateTime DateAdded
        {
            get { return _DateAdded; }
            set { _DateAdded = value; }
        }
    }
}
