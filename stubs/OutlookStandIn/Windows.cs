// Stand-in Outlook: its windows. The main window (folder tree, mail list, reading pane with the
// add-ins' explorer panes and the inline reply), the inspector (the add-ins' panes on top, To,
// Subject, Body, Send), the Options dialog and the folder picker.
using System;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AddinExpress.MSO;
using Microsoft.Office.Interop.Outlook;
using Application = Microsoft.Office.Interop.Outlook.Application;

namespace OutlookStandIn
{
    /// <summary>What the main window and the inspector share: activation, Ctrl+digit, closing.</summary>
    public class OutlookWindow : Form
    {
        protected readonly Application app;
        readonly object window;

        protected OutlookWindow(Application app, object window)
        {
            this.app = app;
            this.window = window;
        }

        protected override void OnActivated(EventArgs e) { app.ActiveWindow = window; base.OnActivated(e); }

        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            app.ActiveWindow = window;
            return app.Addins.PressShortcut(keyData) || base.ProcessCmdKey(ref msg, keyData);
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            app.Closed(window);
            base.OnFormClosed(e);
        }
    }

    public class ExplorerWindow : OutlookWindow
    {
        public readonly Explorer Explorer;
        readonly TreeView tree = new TreeView { Dock = DockStyle.Left, Width = 170, HideSelection = false };
        readonly ListView list = new ListView { Dock = DockStyle.Left, Width = 380, View = View.Details, FullRowSelect = true, HideSelection = false, MultiSelect = false };
        readonly Panel panes = Windows.PaneHost();
        readonly Panel inline = new Panel { Dock = DockStyle.Top, Height = 200, Visible = false };
        readonly TextBox inlineTo = new TextBox { Location = new Point(70, 4), Width = 380 };
        readonly TextBox inlineSubject = new TextBox { Location = new Point(70, 30), Width = 380 };
        readonly TextBox inlineBody = new TextBox { Location = new Point(4, 58), Size = new Size(446, 104), Multiline = true, ScrollBars = ScrollBars.Vertical };
        readonly TextBox reader = new TextBox { Dock = DockStyle.Fill, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical };

        public ExplorerWindow(Application app, Explorer explorer) : base(app, explorer)
        {
            Explorer = explorer;
            Text = "Outlook (stand-in)";
            Size = new Size(1100, 650);

            Panel readingPane = new Panel { Dock = DockStyle.Fill };
            inline.Controls.Add(new Label { Text = "To:", Location = new Point(4, 7), AutoSize = true });
            inline.Controls.Add(new Label { Text = "Subject:", Location = new Point(4, 33), AutoSize = true });
            inline.Controls.AddRange(new Control[] { inlineTo, inlineSubject, inlineBody,
                Windows.Button("Send", new Point(4, 168), delegate { SendInline(); }),
                Windows.Button("Discard", new Point(90, 168), delegate { CloseInline(); }) });
            readingPane.Controls.AddRange(new Control[] { reader, inline, panes });

            // The list has only From and Subject columns, whereas Outlook's default mail view also
            // shows columns such as the received date and size; for sent mail with no sender
            // address, FillList puts "To: " and the recipients in the first column instead.
            list.Columns.Add("From", 150);
            list.Columns.Add("Subject", 220);
            list.SelectedIndexChanged += delegate { if (list.SelectedItems.Count > 0) Select((MailItem)list.SelectedItems[0].Tag); };
            list.DoubleClick += delegate { OpenSelected(); };
            AddNodes(tree.Nodes, app.Session.Root);
            tree.ExpandAll();
            tree.AfterSelect += delegate { if (Explorer.CurrentFolder != tree.SelectedNode.Tag) Explorer.CurrentFolder = (MAPIFolder)tree.SelectedNode.Tag; };

            FlowLayoutPanel toolbar = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            toolbar.Controls.AddRange(new Control[] {
                Windows.Button("New mail", Point.Empty, delegate { app.NewMail(); }),
                Windows.Button("Reply", Point.Empty, delegate { ReplyInline(); }),
                Windows.Button("Reply in window", Point.Empty, delegate { ReplyInWindow(); }),
                Windows.Button("Open", Point.Empty, delegate { OpenSelected(); }),
                Windows.Button("New window", Point.Empty, delegate { app.OpenExplorer(); }),
                Windows.Button("Options", Point.Empty, delegate { Options(); }) });
            // The add-ins' ribbon groups are laid out as plain controls in a flowing toolbar, not
            // in a Fluent ribbon with tabs as in Outlook; the add-ins' menus go into an ordinary
            // menu strip.
            toolbar.Controls.AddRange(app.Addins.RibbonGroups(ADXRibbons.msrOutlookExplorer).ToArray());
            MenuStrip menu = new MenuStrip();
            app.Addins.AddMenus(menu);

            Controls.AddRange(new Control[] { readingPane, list, tree, toolbar, menu });
            MainMenuStrip = menu;
            app.Addins.CreateForms(explorer, panes);

            explorer.FolderSwitched += OnFolderSwitched;
            Items.Changed += OnItemsChanged;
            OnFolderSwitched(null, null);
        }

        static void AddNodes(TreeNodeCollection nodes, MAPIFolder folder)
        {
            foreach (MAPIFolder f in folder.Folders)
            {
                TreeNode n = nodes.Add(f.Name);
                n.Tag = f;
                AddNodes(n.Nodes, f);
            }
        }

        void OnFolderSwitched(object sender, EventArgs e)
        {
            TreeNode node = Windows.Nodes(tree.Nodes).FirstOrDefault(n => n.Tag == Explorer.CurrentFolder);
            if (node != null && tree.SelectedNode != node) tree.SelectedNode = node;
            FillList();
        }

        void OnItemsChanged(object folder, EventArgs e) { if (folder == Explorer.CurrentFolder) FillList(); }

        void FillList()
        {
            list.Items.Clear();
            reader.Text = "";
            foreach (MailItem m in Explorer.CurrentFolder.Items.OfType<MailItem>())
                list.Items.Add(new ListViewItem(new[] { m.Sent && m.SenderEmailAddress == "" ? "To: " + m.To : m.SenderEmailAddress, m.Subject }) { Tag = m });
        }

        /// <summary>Selecting a mail in the list: shows it and raises ExplorerSelectionChange.</summary>
        public void Select(MailItem m)
        {
            Explorer.selection = new Selection(new object[] { m });
            // The reading pane shows the headers and body as read-only plain text, whereas Outlook
            // renders the formatted message.
            reader.Text = "From: " + m.SenderName + " <" + m.SenderEmailAddress + ">\r\nTo: " + m.To + "\r\nSubject: " + m.Subject + "\r\n\r\n" + m.Body;
            foreach (ADXOutlookAppEvents a in app.Addins.Events) a.RaiseSelectionChange(Explorer);
        }

        MailItem Selected { get { return Explorer.Selection.Count > 0 ? Explorer.Selection.Item(1) as MailItem : null; } }

        public InspectorWindow OpenSelected() { return Selected == null ? null : app.Open(Selected); }
        public InspectorWindow ReplyInWindow() { return Selected == null ? null : app.Open(Application.Reply(Selected)); }

        /// <summary>Reply in the reading pane: raises ExplorerInlineResponse with the reply.</summary>
        public MailItem ReplyInline()
        {
            if (Selected == null) return null;
            MailItem reply = Application.Reply(Selected);
            Explorer.ActiveInlineResponse = reply;
            inlineTo.Text = reply.To;
            inlineSubject.Text = reply.Subject;
            inlineBody.Text = reply.Body;
            inline.Visible = true;
            foreach (ADXOutlookAppEvents a in app.Addins.Events) a.RaiseInlineResponse(reply);
            return reply;
        }

        public void SendInline()
        {
            MailItem reply = Explorer.ActiveInlineResponse as MailItem;
            if (reply == null) return;
            reply.To = inlineTo.Text;
            reply.Subject = inlineSubject.Text;
            reply.Body = inlineBody.Text;
            if (app.Send(reply)) CloseInline();
        }

        /// <summary>Closing the inline reply raises ExplorerInlineResponseCloseEx.</summary>
        public void CloseInline()
        {
            object reply = Explorer.ActiveInlineResponse;
            Explorer.ActiveInlineResponse = null;
            inline.Visible = false;
            if (reply != null) foreach (ADXOutlookAppEvents a in app.Addins.Events) a.RaiseInlineResponseClose(reply);
        }

        public void Options() { using (OptionsDialog d = new OptionsDialog(app)) d.ShowDialog(this); }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            Items.Changed -= OnItemsChanged;
            base.OnFormClosed(e);
        }
    }

    public class InspectorWindow : OutlookWindow
    {
        public readonly Inspector Inspector;
        readonly MailItem item;
        readonly TextBox to = new TextBox { Location = new Point(70, 4), Width = 500 };
        readonly TextBox subject = new TextBox { Location = new Point(70, 30), Width = 500 };
        readonly TextBox body = new TextBox { Dock = DockStyle.Fill, Multiline = true, ScrollBars = ScrollBars.Vertical };

        public InspectorWindow(Application app, Inspector inspector) : base(app, inspector)
        {
            Inspector = inspector;
            item = (MailItem)inspector.CurrentItem;
            Text = (item.Subject == "" ? "Untitled" : item.Subject) + (item.Sent ? " - Message" : " - Message (compose)");
            Size = new Size(760, 560);

            Panel fields = new Panel { Dock = DockStyle.Top, Height = 60 };
            fields.Controls.Add(new Label { Text = item.Sent ? "From/To:" : "To:", Location = new Point(4, 7), AutoSize = true });
            fields.Controls.Add(new Label { Text = "Subject:", Location = new Point(4, 33), AutoSize = true });
            fields.Controls.AddRange(new Control[] { to, subject });
            to.Text = item.Sent && item.SenderEmailAddress != "" ? item.SenderEmailAddress + " -> " + item.To : item.To;
            subject.Text = item.Subject;
            body.Text = item.Body;
            to.ReadOnly = subject.ReadOnly = body.ReadOnly = item.Sent;
            if (!item.Sent) fields.Controls.Add(Windows.Button("Send", new Point(590, 4), delegate { Send(); }));
            item.BodyChanged += OnBodyChanged;

            FlowLayoutPanel ribbon = new FlowLayoutPanel { Dock = DockStyle.Top, AutoSize = true };
            // The inspector also lays out ribbon groups as a flowing strip of controls rather than
            // a Fluent ribbon; it uses the mail-read groups for a sent item and the compose groups
            // otherwise.
            ribbon.Controls.AddRange(app.Addins.RibbonGroups(item.Sent ? ADXRibbons.msrOutlookMailRead : ADXRibbons.msrOutlookMailCompose).ToArray());
            Panel panes = Windows.PaneHost();
            Controls.AddRange(new Control[] { body, fields, panes, ribbon });
            app.Addins.CreateForms(inspector, panes);
        }

        void OnBodyChanged(object sender, EventArgs e) { if (body.Text != item.Body) body.Text = item.Body; }

        public bool Send()
        {
            item.To = to.Text;
            item.Subject = subject.Text;
            item.Body = body.Text;
            if (!app.Send(item)) return false;
            Close();
            return true;
        }

        protected override void OnFormClosed(FormClosedEventArgs e)
        {
            item.BodyChanged -= OnBodyChanged;
            base.OnFormClosed(e);
        }
    }

    /// <summary>Outlook's Options dialog: a tab of its own and one for each add-in's page.</summary>
    public class OptionsDialog : Form
    {
        public OptionsDialog(Application app)
        {
            Text = "Options";
            Size = new Size(560, 420);
            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            TabPage mail = new TabPage("Mail");
            // The Mail tab holds only a label and has no settings, unlike Outlook's own option
            // pages.
            mail.Controls.Add(new Label { Text = "Outlook stand-in: no settings of its own.", AutoSize = true, Location = new Point(10, 10) });
            tabs.TabPages.Add(mail);
            foreach (var page in app.Addins.OptionPages())
            {
                TabPage tab = new TabPage(page.Key);
                page.Value.Dock = DockStyle.Fill;
                tab.Controls.Add(page.Value);
                tabs.TabPages.Add(tab);
                tabs.SelectedTab = tab;
            }
            Controls.Add(tabs);
            Windows.OkCancel(this, 370);
        }
    }

    static class FolderPicker
    {
        /// <summary>A small dialog over the folder tree: the chosen folder, or null on cancel.</summary>
        internal static MAPIFolder Pick(MAPIFolder root)
        {
            using (Form f = new Form { Text = "Select Folder", Size = new Size(320, 400), StartPosition = FormStartPosition.CenterParent })
            {
                TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
                foreach (MAPIFolder folder in root.AllFolders().Skip(1))
                {
                    TreeNodeCollection nodes = folder.Parent == root ? tree.Nodes : Windows.Nodes(tree.Nodes).First(n => n.Tag == folder.Parent).Nodes;
                    nodes.Add(new TreeNode(folder.Name) { Tag = folder });
                }
                tree.ExpandAll();
                MAPIFolder chosen = null;
                tree.AfterSelect += (s, e) => chosen = (MAPIFolder)e.Node.Tag;
                f.Controls.Add(tree);
                Windows.OkCancel(f, 130);
                return f.ShowDialog() == DialogResult.OK ? chosen : null;
            }
        }
    }

    static class Windows
    {
        internal static Button Button(string text, Point location, EventHandler click)
        {
            Button b = new Button { Text = text, Location = location, AutoSize = true, Name = "btn" + text.Replace(" ", "") };
            b.Click += click;
            return b;
        }

        /// <summary>OK and Cancel at the bottom of a dialog, from x on.</summary>
        internal static void OkCancel(Form f, int x)
        {
            Panel buttons = new Panel { Dock = DockStyle.Bottom, Height = 36 };
            Button ok = Button("OK", new Point(x, 6), delegate { });
            ok.DialogResult = DialogResult.OK;
            Button cancel = Button("Cancel", new Point(x + 85, 6), delegate { });
            cancel.DialogResult = DialogResult.Cancel;
            buttons.Controls.AddRange(new Control[] { ok, cancel });
            f.Controls.Add(buttons);
            f.AcceptButton = ok;
            f.CancelButton = cancel;
        }

        /// <summary>The strip on top of a window that holds the add-ins' panes; as high as the visible ones.</summary>
        internal static Panel PaneHost()
        {
            Panel p = new Panel { Dock = DockStyle.Top, Height = 0 };
            EventHandler fit = delegate { p.Height = p.Controls.Cast<Control>().Where(c => c.Visible).Sum(c => c.Height); };
            p.ControlAdded += (s, e) => { e.Control.SizeChanged += fit; e.Control.VisibleChanged += fit; fit(null, null); };
            return p;
        }

        internal static System.Collections.Generic.IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            foreach (TreeNode n in nodes)
            {
                yield return n;
                foreach (TreeNode c in Nodes(n.Nodes)) yield return c;
            }
        }
    }
}
