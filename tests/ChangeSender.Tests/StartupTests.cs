using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ChangeSenderAdminConfig;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using Xunit;

namespace ChangeSender.Tests
{
    public class StartupTests
    {
        /// <summary>
        /// Dates are stored as yyyyMMdd strings, so comparisons here use the same format.
        /// </summary>
        static string Today { get { return DateTime.Today.ToString("yyyyMMdd"); } }

        [Fact]
        public void FirstStart_ShowsWelcome_PicksUpTheAdminCfg_AndStartsTheTrial()
        {
            using (Session s = new Session())
            {
                // The .cfg must be in AppData before Start, since it is picked up only at the
                // first start.
                s.ProvideCfg();
                s.Start();
                Assert.Equal(new[] { "WelcomeForm" }, Ui.Seen);
                Assert.Equal(2, s.Settings.Profiles.Count);
                Assert.Equal("sales@example.com", s.Settings.Admin_default_email);
                Assert.Equal(Today, s.Settings.Init);
                Assert.Equal(Today, s.Settings.Last_Validation);
                // A fresh trial reports state 0, the same value an unactivated Licensing reports
                // in the last test.
                Assert.Equal(0, s.Module.License.Licensestate());
                Assert.False(s.Settings.Disable_Addin);

                // On the second start no welcome or prompt appears, and the saved profiles and
                // trial start date are kept rather than reset.
                s.Restart();
                Assert.Empty(Ui.Seen);
                Assert.Equal(2, s.Settings.Profiles.Count);
                Assert.Equal(Today, s.Settings.Init);
            }
        }

        [Fact]
        public void FirstStart_WithoutCfg_AsksForOne_AndCancelDisablesTheAddin()
        {
            using (Session s = new Session())
            {
                s.Start();
                // Asked at Startup, and again when the main window's pane loads the settings.
                Assert.Equal(new[] { "WelcomeForm", "FormNeedCFG", "FormNeedCFG" }, Ui.Seen);
                Assert.True(s.Settings.Disable_Addin);
                // The sender list in a new mail's pane is disabled, because Disable_Addin was set
                // by the cancel.
                Ui.Run(() => Assert.False(Session.Senders(Session.Pane<FormSendAs>(s.App.NewMail())).Enabled));
            }
        }

        [Fact]
        public void FirstStart_ImportsTheCfgTheAdminMadeWithTheLibrary()
        {
            using (Session s = new Session())
            {
                string cfg = Path.Combine(s.AppData, "handed-out.cfg");
                Ui.Run(() =>
                {
                    cChangeSenderAdminConfig config = new cChangeSenderAdminConfig();
                    config.Mailprofiles.Add(new cMailprofile { decorative_name = "Sales", emailaddress = "sales@example.com" });
                    config.Mailprofiles.Add(new cMailprofile { decorative_name = "Billing", emailaddress = "billing@example.com" });
                    // Edit opens the admin dialog; the handler picks index 1 (Billing) as the
                    // default, then clicks OK from the dialog's own message loop so Edit returns
                    // true.
                    Assert.True(config.Edit());
                    config.Export_to_Cfg(cfg);
                }, f => { Ui.Find<ComboBox>(f, "cbDefaultEmail").SelectedIndex = 1; return Ui.Later(f, () => Ui.Click(f, "btnOK")); });

                // Handlers are consumed in order: OK for the welcome, Import on the configuration
                // prompt, then the file dialog that Import opens.
                s.Start(Ui.Ok, f => Ui.Later(f, () => Ui.Click(f, "btnImport")), f =>
                {
                    // Of the file dialog's plain ComboBoxes, the path box is the one that does not
                    // list the "cfg files" filter; Single fails if the dialog's layout ever yields
                    // two.
                    f.Controls.OfType<ComboBox>().Single(c => c.GetType() == typeof(ComboBox) && !c.Items.Contains("cfg files (*.cfg)")).Text = cfg;
                    f.Controls.OfType<Button>().Single(b => b.Text == "Open").PerformClick();
                    // Null leaves the file dialog for its own Open button to close.
                    return null;
                });
                Assert.Equal(new[] { "WelcomeForm", "FormNeedCFG", "DialogForm" }, Ui.Seen);
                Assert.False(s.Settings.Disable_Addin);
                Assert.Equal(new[] { "sales@example.com", "billing@example.com" }, s.Settings.Profiles.Cast<cMailprofile>().Select(p => p.emailaddress));
                // The default chosen in the admin dialog (index 1) travels through the exported
                // .cfg into the user's settings.
                Assert.Equal("billing@example.com", s.Settings.Admin_default_email);
            }
        }

        [Fact]
        public void DisableFileBesideTheAssembly_HidesAndDisablesTheAddinForANewUser_WithoutAsking()
        {
            // The disable file sits in the add-in assembly's directory, found through its CodeBase
            // URI.
            string disable = Path.Combine(Path.GetDirectoryName(new Uri(typeof(AddinModule).Assembly.CodeBase).LocalPath), "DisableAddInForNewUsers.cfg");
            File.WriteAllText(disable, "");
            try
            {
                using (Session s = new Session())
                {
                    s.Start();
                    // No welcome or prompt: the disable file alone makes the add-in hidden and
                    // disabled.
                    Assert.Empty(Ui.Seen);
                    Assert.True(s.Settings.Hide_Addin);
                    Assert.True(s.Settings.Disable_Addin);
                    // No FormSendAs pane is created in the new mail window at all.
                    Ui.Run(() => Assert.Empty(s.App.NewMail().Controls.Find("FormSendAs", true)));
                }
            }
            finally
            {
                // Removed in finally, since a leftover file would change every later test's first
                // start.
                File.Delete(disable);
            }
        }

        [Fact]
        public void TrialOver_ShowsTrialExpired_AndThePaneStaysClosed()
        {
            using (Session s = new Session())
            {
                s.ProvideCfg();
                s.Start();
                // Back-dating Init by 31 days and saving before the restart makes the next start
                // see an ended trial.
                s.Settings.Init = DateTime.Today.AddDays(-31).ToString("yyyyMMdd");
                s.Settings.SaveSettings();
                s.Restart();
                Assert.Equal(new[] { "TrialExpiredForm" }, Ui.Seen);
                // An ended trial reports state 1.
                Assert.Equal(1, s.Module.License.Licensestate());
                Ui.Run(() =>
                {
                    InspectorWindow w = s.App.NewMail();
                    // The pane is not shown at the height it takes when open.
                    Assert.NotEqual(42, Session.Pane<FormSendAs>(w).Height);
                    // Sending still works when the trial is over, but no "Sent as" user property
                    // is stamped on the sent item.
                    Assert.True(w.Send());
                    Assert.Null(((MailItem)s.SentItems.Items.Item(1)).UserProperties.Find("Sent as", OlUserPropertyType.olText));
                });
            }
        }

        [Fact]
        public void FiveTrialDaysLeft_WarnsOnce()
        {
            using (Session s = new Session())
            {
                s.ProvideCfg();
                s.Start();
                // 26 days since Init puts the restart inside the five-day warning window that the
                // test name refers to.
                s.Settings.Init = DateTime.Today.AddDays(-26).ToString("yyyyMMdd");
                s.Settings.SaveSettings();
                s.Restart();
                Assert.Equal(new[] { "MessageBoxForm" }, Ui.Seen);
                // The warned flag is stored so the message is shown only once.
                Assert.True(s.Settings.Warned_about_5_days_left);
                Ui.Run(() => Assert.True(s.App.NewMail().Send()));
                // Neither a send nor a later restart repeats the warning.
                Assert.Empty(Ui.Seen);
                s.Restart();
                Assert.Empty(Ui.Seen);
            }
        }

        [Fact]
        public void RefusedOnlineValidation_ClearsTheActivation()
        {
            using (Session s = new Session())
            {
                s.ProvideCfg();
                s.Start();
                s.Settings.Activationcode = "GRANTED";
                // Eleven days since the last validation makes the restart revalidate online; the
                // activation code is refused, and the expired dialog appears.
                s.Settings.Last_Validation = DateTime.Today.AddDays(-11).ToString("yyyyMMdd");
                s.Settings.SaveSettings();
                s.Restart();
                Assert.Equal(new[] { "TrialExpiredForm" }, Ui.Seen);
                Assert.Equal("", s.Settings.Activationcode);
                // The validation date moves to today even though the answer was a refusal.
                Assert.Equal(Today, s.Settings.Last_Validation);
            }
        }

        [Fact]
        public void LicenceStates_FollowTheActivationAndItsEnd()
        {
            // Licensing is built straight from settings with no dialogs, so these state numbers
            // can be checked without the host.
            Seldenix.Settings_with_Licensing settings = new Seldenix.Settings_with_Licensing();
            Seldenix.Licensing licence = new Seldenix.Licensing("CHGSNDRA", settings);
            Assert.True(licence.At_Program_Start());
            Assert.Equal(0, licence.Licensestate());
            settings.Activationcode = "GRANTED";
            // An activation code alone gives state 2; an end date in the past gives 3 and makes
            // Is_valid false.
            Assert.Equal(2, licence.Licensestate());
            settings.LicensedUntil = DateTime.Today.AddDays(-1).ToString("yyyyMMdd");
            Assert.Equal(3, licence.Licensestate());
            Assert.False(licence.Is_valid());
            // An end date of today still counts as valid, so the last day is included.
            settings.LicensedUntil = DateTime.Today.ToString("yyyyMMdd");
            Assert.True(licence.Is_valid());
            // Strings not in yyyyMMdd form, including empty and dashed dates, give
            // DateTime.MinValue instead of throwing.
            Assert.Equal(DateTime.MinValue, Seldenix.LicensingWithoutUI.Timestring_to_DateTime(""));
            Assert.Equal(DateTime.MinValue, Seldenix.LicensingWithoutUI.Timestring_to_DateTime("2026-12-01"));
        }
    }
}
