/*
 * Tests the configuration dialogs that open from the ribbon, the menu and the options page. Ui.Run
 * passes each modal form that appears to the next handler in order, and Ui.Seen records the form
 * type names in the order they were shown. The tests cover listing profiles, saving the fixed
 * sender, the profile editor with its sent-folder picker and duplicate-address check, the editor
 * without signatures, licence entry against a local server process, and the About box.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using ChangeSenderAdminConfig;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using Xunit;

namespace ChangeSender.Tests
{
    public class DialogTests
    {
        /// <summary>
        /// cbProfiles is a ListBox on the configuration form while the other lists are ComboBoxes,
        /// so the item strings are read from whichever control type is found.
        /// </summary>
        static string[] Items(Form f, string name) { return Ui.Find<Control>(f, name) is ListBox ? Ui.Find<ListBox>(f, name).Items.Cast<string>().ToArray() : Ui.Find<ComboBox>(f, name).Items.Cast<string>().ToArray(); }

        [Fact]
        public void Configure_ListsTheProfiles_AndOkSavesTheFixedSender()
        {
            using (Session s = new Session())
            {
                s.ProvideCfg();
                s.Start();
                string[] profiles = null, fixedSenders = null, newMailSenders = null;
                string state = null;
                Ui.Run(() => Ui.Click(s.Main, "ribbonConfigure"), f =>
                {
                    profiles = Items(f, "cbProfiles");
                    fixedSenders = Items(f, "cbFixedSender");
                    newMailSenders = Items(f, "cbFixedSenderNewEmail");
                    state = Ui.Find<Label>(f, "licensestate").Text;
                    // The fixed sender chosen here is read back through a fresh cSettings loaded
                    // with LoadSettings(true), which shows that OK stored it.
                    Ui.Find<RadioButton>(f, "radioButton2").Checked = true;
                    Ui.Find<ComboBox>(f, "cbFixedSender").SelectedIndex = 1;
                    return Ui.Later(f, () => Ui.Click(f, "btnOK"));
                });
                Assert.Equal(new[] { "\"Sales\"<sales@example.com>", "\"Support\"<support@example.com>" }, profiles);
                // The fixed-sender lists hold bare addresses, unlike the profile list with its
                // display names.
                Assert.Equal(new[] { "sales@example.com", "support@example.com" }, fixedSenders);
                Assert.Equal(fixedSenders, newMailSenders);
                Assert.Equal(Licensestrings.strLicensestate0, state);
                cSettings saved = new cSettings();
                saved.LoadSettings(true);
                Assert.Equal("support@example.com", saved.fixedSender);
            }
        }

        [Fact]
        public void ProfileEditor_ShowsTheProfile_PicksASentFolder_AndRefusesADuplicateAddress()
        {
            using (Session s = new Session())
            {
                s.ProvideCfg(signatures: true);
                s.Signature("Support", "Support team");
                s.Signature("Sales", "Sales team");
                s.Start();
                string name = null, address = null;
                string[] signatures = null;
                // The handlers answer, in the order Ui.Seen shows: the Sales editor opened by the
                // first bEdit, the folder picker, the new-profile editor given a duplicate
                // address, the refusal notice, and the final editor. The profile count stays 2.
                Ui.Run(() => Ui.Click(s.Main, "ribbonConfigure"),
                    f => Ui.Later(f, () =>
                    {
                        Ui.Click(f, "bEdit");
                        Ui.Click(f, "bAdd");
                        Ui.Find<ListBox>(f, "cbProfiles").SelectedIndex = 0;
                        Ui.Click(f, "bEdit");
                        Ui.Click(f, "btnOK");
                    }),
                    f =>
                    {
                        name = Ui.Find<TextBox>(f, "tbName").Text;
                        address = Ui.Find<TextBox>(f, "tbEmail").Text;
                        // Signatures are listed Sales then Support, although they were created in
                        // the opposite order.
                        signatures = Items(f, "cbSignatures");
                        Ui.Find<CheckBox>(f, "cbSendFolder").Checked = true;
                        return Ui.Later(f, () => { Ui.Click(f, "btnSentFolder"); Ui.Click(f, "btnOK"); });
                    },
                    f =>
                    {
                        TreeView tree = f.Controls.OfType<TreeView>().Single();
                        tree.SelectedNode = tree.Nodes.Cast<TreeNode>().Single(n => n.Text == "Sales Sent");
                        return DialogResult.OK;
                    },
                    f =>
                    {
                        Ui.Find<TextBox>(f, "tbName").Text = "Sales again";
                        Ui.Find<TextBox>(f, "tbEmail").Text = "sales@example.com";
                        return Ui.Later(f, () => Ui.Click(f, "btnOK"));
                    },
                    Ui.Ok,
                    f => Ui.Later(f, () => Ui.Click(f, "btnOK")));
                Assert.Equal(new[] { "FormConfiguration", "FormMailprofile", "Form", "FormMailprofile", "FormEmailAlreadyExists", "FormMailprofile" }, Ui.Seen);
                Assert.Equal("Sales", name);
                Assert.Equal("sales@example.com", address);
                Assert.Equal(new[] { "Sales", "Support" }, signatures);
                Assert.Equal(2, s.Settings.Profiles.Count);
                cMailprofile sales = (cMailprofile)s.Settings.Profiles[0];
                // Resolving the stored entry ID and store ID gives back the folder picked in the
                // tree.
                MAPIFolder folder = s.App.Session.GetFolderFromID(sales.sent_items_folder_ID, sales.sent_items_folder_store_ID);
                Assert.Equal("Sales Sent", folder.Name);
            }
        }

        [Fact]
        public void ProfileEditor_WithoutOutlookSignatures_DisablesTheSignatureChoice_AndOkKeepsTheSignature()
        {
            using (Session s = new Session())
            {
                bool listEnabled = true, choiceEnabled = true;
                cMailprofile profile = new cMailprofile { decorative_name = "Sales", emailaddress = "sales@example.com", signature = "Sales" };
                // No signatures are provided in this session, so the editor disables both
                // signature controls, and OK leaves the existing signature value in place.
                Ui.Run(() => Assert.True(profile.Edit(true, true, true)), f =>
                {
                    listEnabled = Ui.Find<ComboBox>(f, "cbSignatures").Enabled;
                    choiceEnabled = Ui.Find<CheckBox>(f, "cbDoChangeSignature").Enabled;
                    return Ui.Later(f, () => Ui.Click(f, "btnOK"));
                });
                Assert.False(listEnabled);
                Assert.False(choiceEnabled);
                Assert.Equal("Sales", profile.signature);
            }
        }

        [Fact]
        public void EnterLicence_AsksForACode_AndTheLicenceServerStandInRefusesIt()
        {
            int port;
            // Binding to port 0 gets a free port, and the listener is stopped so the server
            // process can take that port.
            TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            // The server executable sits beside the test assembly and runs under mono with the
            // port as its argument. Its output is redirected so the test can read the lines it
            // prints.
            string server = Path.Combine(Path.GetDirectoryName(new Uri(typeof(DialogTests).Assembly.CodeBase).LocalPath), "LicenseServer.exe");
            using (Process p = Process.Start(new ProcessStartInfo("mono", "\"" + server + "\" " + port) { UseShellExecute = false, RedirectStandardOutput = true }))
            using (Session s = new Session())
            {
                try
                {
                    // Reading the first output line waits until the server is listening, before
                    // the environment variable points the add-in at it.
                    Assert.StartsWith("licence server stand-in listening", p.StandardOutput.ReadLine());
                    Environment.SetEnvironmentVariable("SELDENIX_LICENSE_SERVER", "http://127.0.0.1:" + port + "/");
                    s.ProvideCfg();
                    s.Start();
                    // The configuration form opens the licence entry and is then closed. The code
                    // form receives a code and OK, and the message box that follows is accepted.
                    Ui.Run(() => Ui.Click(s.Main, "ribbonConfigure"),
                        f => Ui.Later(f, () => { Ui.Click(f, "btnEnterlicense"); f.Close(); }),
                        f => { f.Controls.Find("tbCode", true).Single().Text = "ABCD-EFGH"; return DialogResult.OK; },
                        Ui.Ok);
                    Assert.Equal(new[] { "FormConfiguration", "Form", "MessageBoxForm" }, Ui.Seen);
                    // The server reports the refused activation. The activation code and code stay
                    // empty and the licence state stays 0.
                    Assert.Equal("refused: /activate", p.StandardOutput.ReadLine());
                    Assert.Equal("", s.Settings.Activationcode);
                    Assert.Equal("", s.Settings.Code);
                    Assert.Equal(0, s.Module.License.Licensestate());
                }
                finally
                {
                    // The variable is cleared and the process killed in finally, so a failed
                    // assertion leaves neither behind.
                    Environment.SetEnvironmentVariable("SELDENIX_LICENSE_SERVER", null);
                    if (!p.HasExited) p.Kill();
                }
            }
        }

        [Fact]
        public void About_OpensFromTheRibbonTheMenuAndTheOptionsPage_WhichAlsoOpensTheConfiguration()
        {
            using (Session s = new Session())
            {
                s.ProvideCfg();
                s.Start();
                Ui.Run(() =>
                {
                    Ui.Click(s.Main, "ribbonAbout");
                    ((ToolStripMenuItem)s.Main.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "?")).DropDownItems[0].PerformClick();
                    s.Main.Options();
                }, Ui.Ok, Ui.Ok, f => Ui.Later(f, () =>
                {
                    TabControl tabs = f.Controls.OfType<TabControl>().Single();
                    // The options dialog opens on the ChangeSender tab. Its btnAbout opens a third
                    // About box and its btnConfig opens the configuration form, as the Seen list
                    // confirms.
                    Assert.Equal("ChangeSender", tabs.SelectedTab.Text);
                    Ui.Click(tabs.SelectedTab, "btnAbout");
                    Ui.Click(tabs.SelectedTab, "btnConfig");
                    f.Close();
                }));
                Assert.Equal(new[] { "AboutBox", "AboutBox", "OptionsDialog", "AboutBox", "FormConfiguration" }, Ui.Seen);
            }
        }
    }
}
