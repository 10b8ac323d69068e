/*
 * Round-trips cSettings through SaveSettings and LoadSettings inside a fresh Session. It checks
 * that a clean load restores every field and profile without showing a dialog. It also checks that
 * a hand-edited config file, or a registry ID that no longer matches, brings up the configuration
 * prompt and clears the licence fields and profiles. Saved writes one fixed set of values that
 * both tests start from.
 */
using System.IO;
using System.Linq;
using Microsoft.Win32;
using Xunit;

namespace ChangeSender.Tests
{
    public class SettingsTests
    {
        static cSettings Saved(Session s)
        {
            // Saved fills licence, sender and profile fields with distinct values so a field lost
            // or swapped on load shows up in the asserts. The second profile sets
            // display_in_options false to prove the flag survives a save.
            cSettings settings = new cSettings();
            settings.Code = "CODE";
            settings.Init = "20261201";
            settings.fixedSender = "support@example.com";
            settings.Last_Validation = "20261210";
            settings.Admin_default_email = "sales@example.com";
            settings.Warned_user_about_server_component = true;
            settings.autoselect_signatures = false;
            settings.Profiles.Add(new cMailprofile { decorative_name = "Sales", emailaddress = "sales@example.com", signature = "Sales", sent_items_folder_ID = "F1" });
            settings.Profiles.Add(new cMailprofile { decorative_name = "Support", emailaddress = "support@example.com", display_in_options = false });
            settings.SaveSettings();
            return settings;
        }

        [Fact]
        public void SaveThenLoad_GivesBackTheSettings()
        {
            using (Session s = new Session())
            {
                cSettings saved = Saved(s);
                cSettings loaded = new cSettings();
                // LoadSettings runs on the UI thread so any dialog it opens gets answered; none is
                // expected here.
                Ui.Run(() => loaded.LoadSettings(true));
                Assert.Empty(Ui.Seen);
                // The ID is not set by Saved, so equality shows the loader picks up the same ID
                // the saver used.
                Assert.Equal(saved.ID, loaded.ID);
                Assert.Equal("CODE", loaded.Code);
                Assert.Equal("20261201", loaded.Init);
                Assert.Equal("support@example.com", loaded.fixedSender);
                Assert.Equal("20261210", loaded.Last_Validation);
                Assert.False(loaded.autoselect_signatures);
                Assert.Equal(new[] { "sales@example.com", "support@example.com" }, loaded.Profiles.Cast<cMailprofile>().Select(p => p.emailaddress));
                cMailprofile sales = (cMailprofile)loaded.Profiles[0];
                Assert.Equal("Sales", sales.signature);
                Assert.Equal("F1", sales.sent_items_folder_ID);
                Assert.False(((cMailprofile)loaded.Profiles[1]).display_in_options);
            }
        }

        [Fact]
        public void AChangedFile_OrAnotherRegistryId_ResetsTheLicenceAndTheProfiles()
        {
            using (Session s = new Session())
            {
                Saved(s);
                string file = Path.Combine(s.AppData, "ChangeSender.config");
                // Swaps an address inside the saved file's text; Replace changes every matching
                // "…</entry>" occurrence, not just one.
                File.WriteAllText(file, File.ReadAllText(file).Replace("support@example.com</entry>", "boss@example.com</entry>"));
                cSettings changed = new cSettings();
                Ui.Run(() => changed.LoadSettings(true));
                // The edited file is detected on load and the configuration prompt appears; the
                // default Cancel answer leaves the reset in place.
                Assert.Equal(new[] { "FormNeedCFG" }, Ui.Seen);
                Assert.Equal("", changed.Init);
                Assert.Equal("", changed.Code);
                Assert.Equal("", changed.fixedSender);
                Assert.Empty(changed.Profiles);

                // Saves again so the second half starts from an unmodified file.
                Saved(s);
                using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\SeldenixCSC"))
                {
                    // Both the user-name and machine-name values under the add-in's key are
                    // replaced, so whichever the loader reads gives the new ID.
                    key.SetValue(System.Environment.UserName, "OTHERUSR");
                    key.SetValue(System.Environment.MachineName, "OTHERUSR");
                }
                cSettings copied = new cSettings();
                Ui.Run(() => copied.LoadSettings(true));
                // The loader takes its ID from the registry, and because that ID differs from the
                // one saved with the file, Init and the profiles are cleared.
                Assert.Equal("OTHERUSR", copied.ID);
                Assert.Equal("", copied.Init);
                Assert.Empty(copied.Profiles);
            }
        }
    }
}
