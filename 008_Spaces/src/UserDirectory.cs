/*
 * Holds one user directory record as serializable get/set properties; only Description does work
 * in its setter.
 */
using System;
namespace Spaces
{
	[Serializable]
	public class UserDirectory
	{
		int directoryID;
		string account;
		string directory;
		int parentID;
		DirAttribute attribute;
		string password;
		string description;
		string limits;
		DateTime created;
		DateTime updated;
		public int DirectoryID { get{return directoryID;}set{directoryID= value;} } 
		public string Account { get{return account;}set{account= value;} } 
		public string Directory { get{return directory;}set{directory= value;} } 
		public int ParentID { get{return parentID;}set{parentID= value;} } 
		public DirAttribute Attribute { get{return attribute;}set{attribute= value;} } 
		public string Password { get{return password;}set{password= value;} } 
		/// <summary>
		/// The value passes through Formatter.FilterBadWords before it is stored, so reading
		/// Description back can differ from what was assigned; the other setters, Password
		/// included, store values as given.
		/// </summary>
		public string Description { get{return description;}set{description= Formatter.FilterBadWords(value);} } 
		public string Limits { get{return limits;}set{limits= value;} } 
		public DateTime Created { get{return created;}set{created= value;} } 
		public DateTime Updated { get{return updated;}set{updated= value;} } 
	}
}
