/*
 * Holds one second-level domain entry: an account, a domain name, a DomainFlag and an enabled
 * switch. Its properties read and write these fields without checks.
 */
namespace Spaces
{
    /// <summary>
    /// 二级域名
    /// </summary>
    public class Domain
    {
        /// <summary>
        /// The parameterless constructor keeps these defaults: both strings are "*", the flag is
        /// DomainFlag.All and the entry is enabled.
        /// </summary>
        string account = "*";
        string domainName = "*";
        DomainFlag flag = DomainFlag.All;
        bool enable = true;

        public Domain()
        {

        }

        public string Account
        {
            get { return account; }
            set { account = value; }
        }

        public string DomainName
        {
            get { return domainName; }
            set { domainName = value; }
        }

        public DomainFlag Flag
        {
            get { return flag; }
            set { flag = value; }
        }

        public bool Enable
        {
            get { return enable; }
            set { enable = value; }
        }

        /// <summary>
        /// Sets all four fields at once and replaces every default above.
        /// </summary>
        public Domain(string _Account, string _Domain, DomainFlag _Flag, bool _Enable)
        {
            account = _Account;
            domainName = _Domain;
            flag = _Flag;
            enable = _Enable;
        }

    }
}
