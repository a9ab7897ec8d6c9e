/*
 * Loads payment settings from payment.Config under Globals.SystemFilePath: a security code, a bind
 * price and a table of domain prices by type. GetSettings builds a fresh instance, so each call
 * rereads and reparses the file through the current HTTP context.
 */
using System.Collections.Generic;
using System.Xml;
using System.Security.Cryptography;

namespace Spaces.Payment
{
    public class PaySettings
    {
        private string securityCode;
        private float bindPrice;
        private Dictionary<string, float> domainPrice;
       

        public static PaySettings GetSettings()
        {
            return new PaySettings();
        }


        public PaySettings()
        {
            domainPrice = new Dictionary<string, float>();
            
            string file = System.Web.HttpContext.Current.Server.MapPath(Globals.SystemFilePath + "\\payment.Config");
            XmlDocument doc = new XmlDocument();
            // With no resolver set, the loader does not fetch external DTDs or entities that the
            // file refers to.
            doc.XmlResolver = null;
            doc.Load(file);
            XmlNode n = doc.SelectSingleNode("settings");

            securityCode = n["securityCode"].InnerText;

            // An empty securityCode element falls back to the current domain from Utils.
            if (string.IsNullOrEmpty(securityCode))
            {
                securityCode = Utils.GetCurrentDomain();
            }
           

            XmlNode doms = n.SelectSingleNode("domains");
            bindPrice =  ToFloat(doms["bindPrice"].InnerText);
            // Children lacking a type or price attribute are skipped. A repeated type makes
            // Dictionary.Add throw, which fails the whole constructor.
            foreach (XmlNode p in doms["price"].ChildNodes)
            {
                if (p.Attributes["type"] != null && p.Attributes["price"] != null)
                {
                    domainPrice.Add(p.Attributes["type"].Value, ToFloat(p.Attributes["price"].Value));
                }
            }
        }

        public string SecurityCode
        {
            get { return securityCode; }
        }
        public float BindPrice
        {
            get { return bindPrice; }
        }
     
        public Dictionary<string, float> DomainPrice
        {
            get { return domainPrice; }
        }

        /// <summary>
        /// Null or empty text gives -1, but text that does not parse gives 0, because TryParse
        /// overwrites val on failure.
        /// </summary>
        private float ToFloat(string str)
        {
            if (string.IsNullOrEmpty(str))
                return -1;
            else
            {
                float val = -1;
                float.TryParse(str, out val);
                return val;
            }
        }

        

        
    }
}
