/*
 * Exercises the admin configuration's round trips: to a cfg file and back, through an embeddable
 * string, and through its edit dialog. Each test gets its own Session, and the files it writes go
 * under that session's AppData folder. Config builds a two-profile configuration with restrictions
 * set. AssertSame compares it field by field, treating the profiles as an ordered list of their
 * combined string plus display flag. The tests also show that a tampered or missing file is
 * refused, and that a version 1 file is still read.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using ChangeSenderAdminConfig;
using Xunit;

namespace ChangeSender.Tests
{
    public class AdminConfigTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for every test, so each test gets its own Session. Dispose
        /// below releases it when the test ends.
        /// </summary>
        readonly Session session = new Session();

        public void Dispose() { session.Dispose(); }

        static cChangeSenderAdminConfig Config()
        {
            cChangeSenderAdminConfig config = new cChangeSenderAdminConfig();
            config.allowProfileEdit = false;
            config.default_email = "sales@example.com";
            config.fixedSender = "support@example.com";
            config.fixedSenderNewEmail = "sales@example.com";
            config.Mailprofiles.Add(new cMailprofile { decorative_name = "Sales", emailaddress = "sales@example.com" });
            // Support is hidden from the options list, so the display flag that AssertSame
            // compares differs between the two profiles.
            config.Mailprofiles.Add(new cMailprofile { decorative_name = "Support", emailaddress = "support@example.com", display_in_options = false });
            return config;
        }

        static void AssertSame(cChangeSenderAdminConfig expected, cChangeSenderAdminConfig actual)
        {
            Assert.Equal(expected.allowProfileEdit, actual.allowProfileEdit);
            Assert.Equal(expected.default_email, actual.default_email);
            Assert.Equal(expected.fixedSender, actual.fixedSender);
            Assert.Equal(expected.fixedSenderNewEmail, actual.fixedSenderNewEmail);
            // The two sequences must match in order, so a reordered list or a flipped
            // display_in_options fails even when the addresses match.
            Assert.Equal(expected.Mailprofiles.Cast<cMailprofile>().Select(p => p.combined_string() + p.display_in_options),
                actual.Mailprofiles.Cast<cMailprofile>().Select(p => p.combined_string() + p.display_in_options));
        }

        /// <summary>
        /// Keeping every path under the session's AppData means the tests never share a file.
        /// </summary>
        string FileName(string name) { return Path.Combine(session.AppData, name); }

        [Fact]
        public void ExportThenImport_GivesBackTheProfilesAndRestrictions_AndAChangedValueIsRefused()
        {
            cChangeSenderAdminConfig config = Config();
            config.Export_to_Cfg(FileName("a.cfg"));
            cChangeSenderAdminConfig imported = new cChangeSenderAdminConfig();
            Assert.True(imported.Import_from_Cfg(FileName("a.cfg")));
            AssertSame(config, imported);

            // Renames a profile in the written text without recomputing the validation code. The
            // import must then return false and leave the target as new: no profiles and an empty
            // fixedSender.
            File.WriteAllText(FileName("b.cfg"), File.ReadAllText(FileName("a.cfg")).Replace(">Support<", ">Boss<"));
            cChangeSenderAdminConfig changed = new cChangeSenderAdminConfig();
            Assert.False(changed.Import_from_Cfg(FileName("b.cfg")));
            Assert.Empty(changed.Mailprofiles);
            Assert.Equal("", changed.fixedSender);
            // A file that doesn't exist is refused the same way as a tampered one.
            Assert.False(new cChangeSenderAdminConfig().Import_from_Cfg(FileName("missing.cfg")));

            // The symeDor reader also accepts a short root element, and its children can be looked
            // up by name.
            symeDor.symeDor_File shortRoot = new symeDor.symeDor_File();
            Assert.True(shortRoot.Read_from_string("<cs><ID>X</ID></cs>"));
            Assert.Equal("X", shortRoot.RootElement["ID"].tostring());
        }

        [Fact]
        public void AVersion1File_IsRead()
        {
            // The expected object only serves to compute the version 1 validation code. Its fields
            // must carry the same values that are written into the file, or the computed code
            // won't match.
            cChangeSenderAdminConfig expected = new cChangeSenderAdminConfig();
            expected.ID = "OLDFILE";
            expected.default_email = "sales@example.com";
            expected.depreciated_fixedSenderEmail = "";
            expected.depreciated_fixedSenderName = "";
            expected.Mailprofiles.Add(new cMailprofile { emailaddress = "sales@example.com" });
            expected.Mailprofiles.Add(new cMailprofile { emailaddress = "info@example.com" });
            symeDor.symeDor_File file = new symeDor.symeDor_File();
            // A choices value of 0 imports as allowProfileEdit true. The second half of the test
            // writes 1 and gets false.
            file.SetValue("config", "choices", 0);
            file.SetValue("config", "default_email", "sales@example.com");
            file.SetValue("config", "nEmails", 2);
            file.SetValue("config", "Emails0emailaddress", "sales@example.com");
            file.SetValue("config", "Emails1emailaddress", "info@example.com");
            file.SetValue("config", "ID", "OLDFILE");
            // calc_validationcode is called with 1, matching the version of the file format being
            // written.
            file.SetValue("config", "validationcode", expected.calc_validationcode(1).ToString());
            file.Write_to_file(FileName("v1.cfg"));

            cChangeSenderAdminConfig imported = new cChangeSenderAdminConfig();
            Assert.True(imported.Import_from_Cfg(FileName("v1.cfg")));
            Assert.True(imported.allowProfileEdit);
            Assert.Equal("sales@example.com", imported.default_email);
            Assert.Equal(new[] { "sales@example.com", "info@example.com" }, imported.Mailprofiles.Cast<cMailprofile>().Select(p => p.emailaddress));
            // Profiles read from a version 1 file come back flagged from_AD.
            Assert.True(((cMailprofile)imported.Mailprofiles[0]).from_AD);

            // The choices value in the file and depreciated_Choices on the expected object must
            // change together, and the code must be recomputed, or the import is refused.
            expected.depreciated_Choices = 1;
            file.SetValue("config", "choices", 1);
            file.SetValue("config", "validationcode", expected.calc_validationcode(1).ToString());
            file.Write_to_file(FileName("v1.cfg"));
            cChangeSenderAdminConfig restricted = new cChangeSenderAdminConfig();
            Assert.True(restricted.Import_from_Cfg(FileName("v1.cfg")));
            Assert.False(restricted.allowProfileEdit);
            Assert.Equal(2, restricted.Mailprofiles.Count);
        }

        [Fact]
        public void ConvertToString_ThenConvertFromString_GivesBackTheConfig()
        {
            string previous = Environment.CurrentDirectory;
            // The current directory is restored in finally, so a failed assertion can't leave it
            // changed for later tests.
            Environment.CurrentDirectory = session.AppData;
            try
            {
                cChangeSenderAdminConfig config = Config();
                string text = config.ConvertToString();
                // The string is wrapped in a version 2 envelope.
                Assert.StartsWith("<changesender><version>2</version><v2content>", text);
                cChangeSenderAdminConfig back = new cChangeSenderAdminConfig();
                // Text around the envelope is ignored. A string with no envelope at all makes
                // ConvertFromString return false.
                Assert.True(back.ConvertFromString("notes before " + text + " notes after"));
                AssertSame(config, back);
                Assert.False(back.ConvertFromString("no config here"));
            }
            finally
            {
                Environment.CurrentDirectory = previous;
            }
        }

        [Fact]
        public void Edit_OkWritesTheRestrictions_CancelChangesNothing()
        {
            cChangeSenderAdminConfig config = Config();
            // With no default set, the first dialog preselects the first profile address, sales.
            config.default_email = "";
            bool ok = false, cancelled = true;
            string defaults = null, firstPreselected = null, secondPreselected = null;
            // Edit is called twice. Each handler receives one of the dialogs in turn: the first
            // ends with OK, the second with Cancel, and Edit returns true and false to match.
            Ui.Run(() => { ok = config.Edit(); cancelled = config.Edit(); },
                f =>
                {
                    ComboBox cbDefaultEmail = Ui.Find<ComboBox>(f, "cbDefaultEmail");
                    defaults = string.Join(",", cbDefaultEmail.Items.Cast<object>());
                    firstPreselected = cbDefaultEmail.SelectedItem as string;
                    cbDefaultEmail.SelectedIndex = 1;
                    Ui.Find<CheckBox>(f, "cbAllowProfileEdit").Checked = true;
                    // Index 0 of cbFixedSender yields an empty fixedSender, and index 2 of
                    // cbFixedSenderNewEmail yields support. So both lists start with an empty
                    // entry ahead of the two addresses.
                    Ui.Find<ComboBox>(f, "cbFixedSender").SelectedIndex = 0;
                    Ui.Find<ComboBox>(f, "cbFixedSenderNewEmail").SelectedIndex = 2;
                    return Ui.Later(f, () => Ui.Click(f, "btnOK"));
                },
                f =>
                {
                    ComboBox cbDefaultEmail = Ui.Find<ComboBox>(f, "cbDefaultEmail");
                    // The second dialog preselects support, the value the first OK saved. Changing
                    // it and then cancelling leaves default_email at support.
                    secondPreselected = cbDefaultEmail.SelectedItem as string;
                    cbDefaultEmail.SelectedIndex = 0;
                    return Ui.Later(f, () => Ui.Click(f, "btnCancel"));
                });
            Assert.True(ok);
            Assert.False(cancelled);
            Assert.Equal("sales@example.com,support@example.com", defaults);
            Assert.Equal("sales@example.com", firstPreselected);
            Assert.Equal("support@example.com", secondPreselected);
            Assert.True(config.allowProfileEdit);
            Assert.Equal("", config.fixedSender);
            Assert.Equal("support@example.com", config.fixedSenderNewEmail);
            Assert.Equal("support@example.com", config.default_email);
        }
    }
}
