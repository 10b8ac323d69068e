using System.Linq;
using Xunit;

namespace ChangeSender.Tests
{
    public class StartupTests
    {
        [Fact]
        public void FirstStart_ShowsWelcome_PicksUpTheAdminCfg_AndStartsTheTrial()
        {
            using (Session s = new Session())
            {
                s.ProvideCfg();
                s.Start();
                Assert.Equal(new[] { "WelcomeForm" }, Ui.Seen);
                Assert.Equal(2, s.Settings.Profiles.Count);
                Assert.Equal("sales@example.com", s.Settings.Admin_default_email);
                Assert.Equal(0, s.Module.License.Licensestate());
                Assert.False(s.Settings.Disable_Addin);
            }
        }
    }
}
