/*
 * Declares an attribute that tags a class, method, property or delegate with an application module
 * and the permission mask it needs. It may be applied more than once, and derived members inherit
 * it.
 */
using System;
using System.Web;
using System.Net.Mail;
using System.Net.Mime;

namespace Spaces
{
    /// <summary>
    /// Permission Attribute
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Delegate, Inherited = true, AllowMultiple = true)]
    public class CheckPermissionAttribute : Attribute
    {
        private ApplicationType appType;
        /// <summary>
        /// Holds the mask exactly as passed in; this class never checks it against any user.
        /// </summary>
        private Permission _allMask;

        /// <summary>
        /// Application Module Type
        /// </summary>
        public ApplicationType ApplicationType
        {
            get { return appType; }
            set { appType = value; }
        }

        /// <summary>
        /// Required Permissions
        /// </summary>
        public Permission AllMask
        {
            get { return _allMask; }
            set { _allMask = value; }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type"></param>
        /// <param name="allMask"></param>
        public CheckPermissionAttribute(ApplicationType type, Permission allMask)
        {
            appType = type;
            _allMask = allMask;
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="allMask"></param>
        public CheckPermissionAttribute(Permission allMask)
        {
            // Leaves appType at its enum default when only a mask is given.
            _allMask = allMask;
        }
    }
}
