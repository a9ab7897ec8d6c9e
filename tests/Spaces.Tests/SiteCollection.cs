using Xunit;

namespace Spaces.Tests
{
    /// <summary>
    /// Every test class that talks to the test site over HTTP joins this collection, so they run one after
    /// another, after the site's first account (which User_Create makes the Administrator) is registered.
    /// </summary>
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteAdmin>
    {
    }

    /// <summary>The site's first account, registered through register.aspx, and a browser signed in as it.</summary>
    public class SiteAdmin
    {
        public const string Account = "siteadmin";
        public readonly WebTests.Browser Browser = new WebTests.Browser();

        public SiteAdmin()
        {
            WebTests.Accounts.Register(Browser, Account, WebTests.Accounts.Password);
        }
    }

    /// <summary>A fresh account for a test class (WebTests.Accounts.New), registered and signed in.</summary>
    public class Member
    {
        public readonly string Account;
        public readonly WebTests.Browser Browser;

        public Member()
        {
            Browser = WebTests.Accounts.New("m", out Account);
        }
    }
}
