/*
 * Drives the add-in's compose behaviour inside a Session: the sender pane, the SendAs value,
 * signature swapping, Ctrl+digit shortcuts, reply profile choice, the Sent as stamp, moving sent
 * items, and the inline reply pane. Every test provides the configuration, then calls Start, then
 * acts inside Ui.Run. Its two profiles are Sales and Support, in that order.
 */
using System.Linq;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using OutlookStandIn;
using Xunit;

namespace ChangeSender.Tests
{
    public class ComposeTests
    {
        /// <summary>
        /// Pane entries and the stored Sent as value use this form: the quoted display name
        /// followed by the address in angle brackets.
        /// </summary>
        const string Sales = "\"Sales\"<sales@example.com>", Support = "\"Support\"<support@example.com>";

        [Fact]
        public void NewMail_StoresTheDefaultSender_AndThePaneListsTheProfilesWithItSelected()
        {
            using (Session s = new Session())
            {
                s.ProvideCfg();
                s.Start();
                Ui.Run(() =>
                {
                    InspectorWindow w = s.App.NewMail();
                    FormSendAs pane = Session.Pane<FormSendAs>(w);
                    Assert.Equal("sales@example.com", Session.SendAs((MailItem)w.Inspector.CurrentItem));
                    Assert.Equal(new[] { Sales, Support }, Session.Senders(pane).Items.Cast<string>());
                    Assert.Equal(0, Session.Senders(pane).SelectedIndex);
                    // A height of 42 is the pane's shown size. The inline test checks that the
                    // height is something else before any reply exists.
                    Assert.Equal(42, pane.Height);
                });
            }
        }

        [Fact]
        public void ChoosingASender_ChangesSendAs_AndSwapsTheSignatureInTheBody()
        {
            using (Session s = new Session())
            {
                s.ProvideCfg(signatures: true);
                // Signatures are keyed by profile name. A new mail ends with the Sales text, and
                // choosing index 1 removes it and appends the Support text.
                s.Signature("Sales", "Sales team");
                s.Signature("Support", "Support team");
                s.Start();
                Ui.Run(() =>
                {
                    InspectorWindow w = s.App.NewMail();
                    MailItem m = (MailItem)w.Inspector.CurrentItem;
                    Assert.EndsWith("Sales team", m.Body);
                    Session.Senders(Session.Pane<FormSendAs>(w)).SelectedIndex = 1;
                    Assert.Equal("support@example.com", Session.SendAs(m));
                    Assert.EndsWith("Support team", m.Body);
                    Assert.DoesNotContain("Sales team", m.Body);
                });
            }
        }

        [Fact]
        public void CtrlDigit_PicksTheEntryInACompose_AndSwitchesFoldersInTheMainWindow()
        {
            using (Session s = new Session())
            {
                s.ProvideCfg();
                s.Start();
                Ui.Run(() =>
                {
                    InspectorWindow w = s.App.NewMail();
                    // In a compose window, Ctrl+2 picks the second pane entry, index 1.
                    // PressShortcut returns true when the keystroke is handled.
                    Assert.True(s.App.Addins.PressShortcut(Keys.Control | Keys.D2));
                    Assert.Equal("support@example.com", Session.SendAs((MailItem)w.Inspector.CurrentItem));
                    Assert.Equal(1, Session.Senders(Session.Pane<FormSendAs>(w)).SelectedIndex);

                    // Once the main window is active, the same digits switch folders instead: 2
                    // opens Calendar, 5 opens Notes and 1 opens Inbox.
                    s.App.ActiveWindow = s.Main.Explorer;
                    s.App.Addins.PressShortcut(Keys.Control | Keys.D2);
                    Assert.Equal("Calendar", s.Main.Explorer.CurrentFolder.Name);
                    s.App.Addins.PressShortcut(Keys.Control | Keys.D5);
                    Assert.Equal("Notes", s.Main.Explorer.CurrentFolder.Name);
                    s.App.Addins.PressShortcut(Keys.Control | Keys.D1);
                    Assert.Equal("Inbox", s.Main.Explorer.CurrentFolder.Name);
                });
            }
        }

        [Fact]
        public void ReplyInWindow_ChoosesTheProfileTheOriginalWasAddressedTo()
        {
            using (Session s = new Session())
            {
                s.ProvideCfg();
                s.Start();
                Ui.Run(() =>
                {
                    // Replying to Inbox(1) selects Support, so that message was addressed to the
                    // support address.
                    s.Main.Select(s.Inbox(1));
                    InspectorWindow w = s.Main.ReplyInWindow();
                    Assert.Equal("support@example.com", Session.SendAs((MailItem)w.Inspector.CurrentItem));
                    Assert.Equal(Support, Session.Senders(Session.Pane<FormSendAs>(w)).SelectedItem);
                });
            }
        }

        [Fact]
        public void Send_StampsSentAs_AndTheSentMailShowsItInItsReadPane()
        {
            using (Session s = new Session())
            {
                s.ProvideCfg();
                s.Start();
                Ui.Run(() =>
                {
                    InspectorWindow w = s.App.NewMail();
                    Session.Senders(Session.Pane<FormSendAs>(w)).SelectedIndex = 1;
                    Assert.True(w.Send());
                    MailItem sent = (MailItem)s.SentItems.Items.Item(1);
                    Assert.True(sent.Sent);
                    // The Sent as property stores the full pane entry, not just the address.
                    Assert.Equal(Support, sent.UserProperties.Find("Sent as", OlUserPropertyType.olText).Value);

                    // Opening a sent mail shows the read-side pane with the stored entry in
                    // lblAddress.
                    FormSentAs pane = Session.Pane<FormSentAs>(s.App.Open(sent));
                    Assert.Equal(42, pane.Height);
                    Assert.Equal(Support, Ui.Find<Label>(pane, "lblAddress").Text);
                });
            }
        }

        [Fact]
        public void SentItemsWatcher_MovesMailToTheProfilesFolder_UntilShutdown()
        {
            using (Session s = new Session())
            {
                s.ProvideCfg();
                s.Start();
                Ui.Run(() =>
                {
                    MAPIFolder salesSent = s.App.Session.Root.Folders.Single(f => f.Name == "Sales Sent");
                    cMailprofile sales = (cMailprofile)s.Settings.Profiles[0];
                    // The folder is identified by both its EntryID and its StoreID, which are the
                    // two values GetFolderFromID needs elsewhere.
                    sales.sent_items_folder_ID = salesSent.EntryID;
                    sales.sent_items_folder_store_ID = salesSent.StoreID;

                    Assert.True(s.App.NewMail().Send());
                    // While the watcher runs, a sent sales mail goes to Sales Sent and leaves Sent
                    // Items empty. After Shutdown, the next sent mail stays in Sent Items.
                    Assert.Equal(0, s.SentItems.Items.Count);
                    Assert.Equal("sales@example.com", Session.SendAs((MailItem)salesSent.Items.Item(1)));

                    s.App.Addins.Shutdown();
                    Assert.True(s.App.NewMail().Send());
                    Assert.Equal(1, s.SentItems.Items.Count);
                });
            }
        }

        [Fact]
        public void InlineReply_FillsThePane_ChoosingSetsSendAs_ClosingOrANewWindowHidesIt()
        {
            using (Session s = new Session())
            {
                s.ProvideCfg();
                s.Start();
                Ui.Run(() =>
                {
                    // The inline pane belongs to the main window and stays collapsed until an
                    // inline reply starts.
                    FormSendAsInline pane = Session.Pane<FormSendAsInline>(s.Main);
                    Assert.NotEqual(42, pane.Height);
                    s.Main.Select(s.Inbox(1));
                    MailItem reply = s.Main.ReplyInline();
                    Assert.Equal(42, pane.Height);
                    Assert.Equal(Support, Session.Senders(pane).SelectedItem);
                    Assert.Equal("support@example.com", Session.SendAs(reply));

                    Session.Senders(pane).SelectedIndex = 0;
                    Assert.Equal("sales@example.com", Session.SendAs(reply));
                    s.Main.SendInline();
                    Assert.Equal(Sales, ((MailItem)s.SentItems.Items.Item(1)).UserProperties.Find("Sent as", OlUserPropertyType.olText).Value);
                    // Sending the inline reply hides the pane. Starting another reply shows it
                    // again, and opening a new explorer hides it.
                    Assert.False(pane.Visible);

                    s.Main.ReplyInline();
                    Assert.True(pane.Visible);
                    s.App.OpenExplorer();
                    Assert.False(pane.Visible);

                    // With Hide_Addin set, an inline reply no longer shows the pane.
                    s.Settings.Hide_Addin = true;
                    s.Main.ReplyInline();
                    Assert.False(pane.Visible);
                });
            }
        }
    }
}
