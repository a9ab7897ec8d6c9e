/*
 * Holds the data of one group as plain get/set properties, with no validation and no logic. Each
 * setter stores its value as given. Only Theme has a default; every other member starts at the
 * type's default, so strings and Tags are null and Created is DateTime.MinValue until they are
 * set.
 */
using System;
using System.Collections.Generic;

namespace Spaces.Group
{
	/// <summary>
	/// 群组信息
	/// </summary>
	public class GroupInfo
	{
		private int clubId;
		private string type;
		private string name;
		private string catchword;
		/// <summary>
		/// Tags is null until it is assigned, so callers must check for null before adding or
		/// enumerating.
		/// </summary>
		private List<string> tags;
		private string descirption;
		private string memo;
		private GroupVerifyType verifyType;
		private double joinCost;
		private DateTime created;
		private string logoUrl;
		private string bannerUrl;
		private string creator;
		private string owner;
		/// <summary>
		/// "default" is the theme used until another one is assigned.
		/// </summary>
		private string theme = "default";

		/// <summary>
		/// GroupId is the public name for the clubId field; both hold the same value.
		/// </summary>
		public int GroupId
		{
			get { return this.clubId; }
			set { this.clubId = value; }
		}

		public string Name
		{
			get { return name; }
			set { name = value; }
		}

		public string Catchword
		{
			get { return catchword; }
			set { catchword = value; }
		}

		public List<string> Tags
		{
			get { return tags; }
			set { tags = value; }
		}
		public string Type
		{
			get { return this.type; }
			set { this.type = value; }
		}

		public string Description
		{
			get { return this.descirption; }
			set { this.descirption = value; }
		}

		public string Memo
		{
			get { return memo; }
			set { memo = value; }
		}

		public GroupVerifyType VerifyType
		{
			get { return verifyType; }
			set { verifyType = value; }
		}

		public double JoinCost
		{
			get { return joinCost; }
			set { joinCost = value; }
		}
		public DateTime Created
		{
			get { return created; }
			set { created = value; }
		}

		public string Theme
		{
			get { return theme; }
			set { theme = value; }
		}

		public string Owner
		{
			get { return owner; }
			set { owner = value; }
		}

		public string LogoUrl
		{
			get { return logoUrl; }
			set { logoUrl = value; }
		}

		/// <summary>
		/// BnanerUrl is the only accessor for the bannerUrl field and must be used under that
		/// spelling.
		/// </summary>
		public string BnanerUrl
		{
			get { return bannerUrl; }
			set { bannerUrl = value; }
		}

		public string Creator
		{
			get { return creator; }
			set { creator = value; }
		}
		private string layout;

		public string Layout
		{
			get { return layout; }
			set { layout = value; }
		}
		private bool locked;

		public bool Locked
		{
			get { return locked; }
			set { locked = value; }
		}
		private bool isOpen;

		public bool IsOpen
		{
			get { return isOpen; }
			set { isOpen = value; }
		}
		private bool isVip;

		public bool IsVip
		{
			get { return isVip; }
			set { isVip = value; }
		}



	}
}
