/*
 * Supplies version and branding strings: the assembly version read once from the file's metadata,
 * a text label built from it, and a powered-by HTML line whose build letter depends on the
 * configured license type.
 */
using System;
using System.Reflection;

namespace Spaces
{
	public class VersionInfo
	{

		public static Version FrameworkVersion {
			get {
				// Read lazily from the assembly file at Location and kept in _version for later
				// calls.
				if(_version == null) {
					string name = typeof(VersionInfo).Assembly.Location;
					_version = AssemblyName.GetAssemblyName(name).Version;
				}
				return _version;
			}
		}

       
        public static string HomePage
        {
			get {
                return "www.sitebook.example";
			}
		}

		public static string Version {
			get {
                return string.Format(" Sitebook {0}", FrameworkVersion);
			}
		}

		public override string ToString() {
            return VersionInfo.Version;
		}

		private static System.Version _version = null;


	
        /// <summary>
        /// Computed once when the type initializes, so later config changes are not reflected. A
        /// LicenseType above 0 gives R, otherwise U.
        /// </summary>
        public static string Display = string.Format("Powered by <a href = \"http://www.sitebook.example\"   target=\"_blank\">  sitebook v3.0({0}) Build</a>", Config.GetConfig().LicenseType > 0 ? "R" : "U");

        public static string UserAgent
        {
			get {
                return string.Format("{0} - {1}", Display, HomePage);
			}
		}
	}
}
