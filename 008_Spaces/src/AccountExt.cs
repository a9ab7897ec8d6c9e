/*
 * Plain holder that pairs an account name with an Ext string and an AccountBindType; each setter
 * stores its value as given, with no checks.
 */
namespace Spaces
{
    public class AccountExt
    {
        private string account;

        public string Account
        {
            get { return account; }
            set { account = value; }
        }
        private string ext;

        public string Ext
        {
            get { return ext; }
            set { ext = value; }
        }
        private AccountBindType bindType;

        public AccountBindType BindType
        {
            get { return bindType; }
            set { bindType = value; }
        }  
    }
}
