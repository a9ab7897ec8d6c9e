/*
 * Keeps an in-memory map from domain name to account. The constructor fills it from
 * Domains.GetDomains(true), and ReLoad refills it. ContainsKey and the indexer lower-case the
 * domain before looking it up, while Load, Add and Remove use the name exactly as given.
 */
using System;
using System.Collections.Generic;

namespace Spaces
{
    public class DomainForUser
    {
        private Dictionary<string, string> domainList;
        public DomainForUser()
        {
            if (domainList == null)
                Load();
        }
        public Dictionary<string, string> DomainList
        {
            get { return domainList; }
        }
        public void Load()
        {
            // Load always starts from a new dictionary. If the same domain appears twice, the
            // first account wins. Any exception stops loading silently and keeps the entries added
            // up to that point.
            domainList = new Dictionary<string, string>();
            try
            {
                List<Domain> lst= Domains.GetDomains(true);
                foreach (Domain d in lst)
                {
                    if (!domainList.ContainsKey(d.DomainName))
                        domainList.Add(d.DomainName, d.Account);
                }
            }
            catch { }

        }
        public void ReLoad()
        {
            Clear();
            Load();
        }
        public bool ContainsKey(string domain)
        {
            return domainList.ContainsKey(domain.ToLower());
        }
        public void Clear()
        {
            domainList.Clear();
        }
        public void Add(string user, string domain)
        {
            // Add never replaces an existing domain, unlike the indexer setter, which overwrites.
            if (!domainList.ContainsKey(domain))
            {
                domainList.Add(domain, user);
            }
        }
        public void Remove(string domain)
        {
            domainList.Remove(domain);
        }
        public string this[string domain]
        {
            // A domain that is not present gives string.Empty instead of throwing.
            get { if (domainList.ContainsKey(domain.ToLower())) return domainList[domain.ToLower()]; else return string.Empty; }
            set { domainList[domain.ToLower()] = value; }
        }
    }
}
