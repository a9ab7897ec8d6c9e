/*
 * Holds one club activity record: its club, title, place, times, planned headcount, contact,
 * charge, content, image, status, sort order, organizer and account, plus lists of members, images
 * and comments. The constructor presets Image, Status and DateCreated, and every other field keeps
 * its language default until a caller assigns it. Each property reads and writes its backing field
 * directly, with no checks or conversion.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Spaces.Utility;

namespace Spaces.Club
{
    ///<summary>
    /// 实体类Activity 。
    ///</summary>
    using System.Collections.Generic;
    public  class Activity
    {
        /// <summary>
        /// Image starts as an empty string rather than null, Status as Beginning, and DateCreated
        /// as the local time at construction; Title, Place and the other strings stay null until
        /// assigned.
        /// </summary>
        public Activity()
        {
            this._Image="";
            this._Status=Spaces.Club.ActivityStatus.Beginning;
            this._DateCreated=System.DateTime.Now;
        }
        #region //Model
        private int id;
        private int _ClubID;
        private string _Title;
        private string _place;
        private string _Location;
        /// <summary>
        /// ActionTime and ApplyTime are not set by the constructor, so they hold DateTime.MinValue
        /// until assigned, and nothing here orders them against each other.
        /// </summary>
        private System.DateTime _ActionTime;
        private System.DateTime _ApplyTime;
        /// <summary>
        /// PlanAmount is stored as given; nothing here keeps it positive or compares it with the
        /// number of members.
        /// </summary>
        private int _PlanAmount;
        private string _Contact;
        private string _Charge;
        private string _Content;
        private string _Image;
        private System.DateTime _DateCreated;
        private ActivityStatus _Status;
        /// <summary>
        /// SortOrder starts at zero.
        /// </summary>
        private int _SortOrder;
        /// <summary>
        /// These back Organiger and Account, and both start as null.
        /// </summary>
        private string organiger, account;
        public int ID
        {
            set{ id=value;}
            get{return id;}
        }
        public int ClubID
        {
            set{ _ClubID=value;}
            get{return _ClubID;}
        }
        public string Title
        {
            set{ _Title=value;}
            get{return _Title;}
        }
        public string Place
        {
            set{ _place=value;}
            get{return _place;}
        }
        public string Location
        {
            set{ _Location=value;}
            get{return _Location;}
        }
        public System.DateTime ActionTime
        {
            set{ _ActionTime=value;}
            get{return _ActionTime;}
        }
        public System.DateTime ApplyTime
        {
            set{ _ApplyTime=value;}
            get{return _ApplyTime;}
        }
        public int PlanAmount
        {
            set{ _PlanAmount=value;}
            get{return _PlanAmount;}
        }
        public string Contact
        {
            set{ _Contact=value;}
            get{return _Contact;}
        }
        public string Charge
        {
            set{ _Charge=value;}
            get{return _Charge;}
        }
        public string Content
        {
            set{ _Content=value;}
            get{return _Content;}
        }
        public string Image
        {
            set{ _Image=value;}
            get{return _Image;}
        }
        public System.DateTime DateCreated
        {
            set{ _DateCreated=value;}
            get{return _DateCreated;}
        }
        public ActivityStatus Status
        {
            set{ _Status=value;}
            get{return _Status;}
        }
        public int SortOrder
        {
            set{ _SortOrder=value;}
            get{return _SortOrder;}
        }
        public string Account
        {
            get { return account; }
            set { account = value; }
        }
        public string Organiger
        {
            get { return organiger; }
            set { organiger = value; }
        }
        /// <summary>
        /// Members, Images and Comments are not created by the constructor, so each list is null
        /// until a caller assigns one; code that adds items must check for null first.
        /// </summary>
        List<ActivityMember> members;
        public List<ActivityMember> Members
        {
            get { return members; }
            set { members = value; }
        }
        List<ActivityImage> images;
        public List<ActivityImage> Images
        {
            get { return images; }
            set { images = value; }
        }

        List<ActivityComment> comments;

        public List<ActivityComment> Comments
        {
            get { return comments; }
            set { comments = value; }
        }
        #endregion Model

    }
}
