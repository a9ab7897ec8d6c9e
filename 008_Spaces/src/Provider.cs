/*
 * Wraps one XML element's attributes as a provider description: the name and type attributes
 * become read-only properties, and every other attribute is kept by name in a collection.
 */
using System;
using System.Collections.Specialized;
using System.Xml;
using System.Web;

namespace Spaces
{
	public class Provider
	{
        private string name;
        private string providerType;
        private NameValueCollection providerAttributes = new NameValueCollection();

		/// <summary>
		/// The name and type attributes must both be present, because a missing one makes the
		/// indexer return null and the Value read then throws.
		/// </summary>
		public Provider(XmlAttributeCollection attributes)
		{
			name = attributes["name"].Value;
			providerType = attributes["type"].Value;
			foreach (XmlAttribute a in attributes)
			    if (a.Name != "name" && a.Name != "type") providerAttributes.Add(a.Name, a.Value);
		}

        public string Name
        {
            get { return name; }                        
        }

        public string Type
        {
            get { return providerType; }
        }

        /// <summary>
        /// Returns the stored collection itself, so a caller's changes are seen through this
        /// provider.
        /// </summary>
        public NameValueCollection Attributes
        {
            get { return providerAttributes; }
        }
	}
}
