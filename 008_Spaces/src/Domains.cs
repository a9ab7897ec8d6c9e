/*
 * Wraps the data provider's domain calls. Every lookup builds a Domain template with one field set
 * and passes it to Domain_GetDomains, and the writes also keep the in-memory map from
 * Globals.GetDomains in step.
 */
using System.Collections.Generic;
namespace Spaces
{
    public static class Domains
    {
        public static List<Domain> GetDomains(Domain d)
        {
            return SpacesDataProvider.Instance().Domain_GetDomains(d);
        }
        public static List<Domain> GetDomains(bool enable)
        {
            Domain d=new Domain();
            d.Enable = enable;
            return GetDomains(d);
        }
        public static List<Domain> GetDomains()
        {
            return GetDomains(true);
        }
        public static List<Domain> GetDomainByAccount(string account)
        {
            Domain d = new Domain();
            d.Account = account;
            return GetDomains(d);
        }
        public static Domain GetDomain(string domain)
        {
            Domain d = new Domain();
            d.DomainName = domain;
            List<Domain> ds = GetDomains(d);
            // Returns the first match, or null when the lookup finds none.
            if (ds.Count > 0)
                return ds[0];
            else
                return null;
        }
        public static List<Domain> GetDomainByFlag(DomainFlag flag)
        {
            Domain d = new Domain();
            d.Flag = flag;
            return GetDomains(d);
        }
        public static void AddDomain(Domain d)
        {
            SpacesDataProvider.Instance().Domain_Create(d);
            // The store write always happens first, but only enabled domains enter the in-memory
            // map.
            if (d.Enable)
                Globals.GetDomains().Add(d.Account, d.DomainName);
        }
        public static void Remove(string domain)
        {
            SpacesDataProvider.Instance().Domain_Remove(domain);
            Globals.GetDomains().Remove(domain);
        }
        public static void RemoveByAccount(string account)
        {
            SpacesDataProvider.Instance().Domain_RemoveUser(account);
            // The whole map is reloaded here, because the store removed rows by account while
            // Remove above drops a single entry by domain name.
            Globals.GetDomains().ReLoad();
        }
    }

    
}
