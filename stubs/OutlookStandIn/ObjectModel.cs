// Stand-in for Outlook's object model (Microsoft.Office.Interop.Outlook) and its command bars
// (Microsoft.Office.Core): only the members the add-in calls, doing their work in memory.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using OutlookStandIn;

namespace Microsoft.Office.Interop.Outlook
{
    public enum OlUserPropertyType { olText = 1 }

    public enum OlDefaultFolders
    {
        olFolderDeletedItems = 3, olFolderOutbox = 4, olFolderSentMail = 5, olFolderInbox = 6,
        olFolderCalendar = 9, olFolderContacts = 10, olFolderNotes = 12, olFolderTasks = 13, olFolderDrafts = 16
    }

    public interface _Application
    {
        Explorer ActiveExplorer();
        Inspector ActiveInspector();
        Inspectors Inspectors { get; }
        NameSpace GetNamespace(string Type);
        NameSpace Session { get; }
    }

    /// <summary>The host program: its folders, windows and the add-ins it loaded.</summary>
    public partial class Application : _Application
    {
        internal readonly NameSpace ns;
        internal readonly List<Explorer> explorers = new List<Explorer>();
        internal readonly Inspectors inspectors = new Inspectors();
        /// <summary>The Inspector or Explorer whose window was activated last.</summary>
        public object ActiveWindow;
        public readonly AddinHost Addins;

        public Application(string mailboxFolder)
        {
            ns = new NameSpace(this);
            if (mailboxFolder != null) Mailbox.Load(ns, mailboxFolder);
            Addins = new AddinHost(this);
        }

        public Explorer ActiveExplorer()
        {
            return ActiveWindow as Explorer ?? explorers.LastOrDefault();
        }

        public Inspector ActiveInspector()
        {
            Inspector i = ActiveWindow as Inspector;
            return i != null && inspectors.list.Contains(i) ? i : null;
        }

        public Inspectors Inspectors { get { return inspectors; } }
        public NameSpace GetNamespace(string Type) { return ns; }
        public NameSpace Session { get { return ns; } }
    }

    public class NameSpace
    {
        internal readonly Application app;
        public readonly MAPIFolder Root;
        readonly Dictionary<OlDefaultFolders, MAPIFolder> defaults = new Dictionary<OlDefaultFolders, MAPIFolder>();

        internal NameSpace(Application app)
        {
            this.app = app;
            Root = new MAPIFolder("Mailbox", null);
            foreach (OlDefaultFolders f in Enum.GetValues(typeof(OlDefaultFolders)))
                defaults[f] = Root.AddFolder(DefaultName(f));
        }

        internal static string DefaultName(OlDefaultFolders f)
        {
            switch (f)
            {
                case OlDefaultFolders.olFolderDeletedItems: return "Deleted Items";
                case OlDefaultFolders.olFolderSentMail: return "Sent Items";
                default: return f.ToString().Substring("olFolder".Length);
            }
        }

        public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType) { return defaults[FolderType]; }

        public MAPIFolder GetFolderFromID(string EntryIDFolder, object EntryIDStore)
        {
            MAPIFolder f = Root.AllFolders().FirstOrDefault(x => x.EntryID == EntryIDFolder && x.StoreID == (string)EntryIDStore);
            if (f == null) throw new ArgumentException("The folder " + EntryIDFolder + " does not exist.");
            return f;
        }

        /// <summary>A small dialog over the folder tree; null when cancelled.</summary>
        public MAPIFolder PickFolder() { return FolderPicker.Pick(Root); }
    }

    public delegate void ItemsEvents_ItemAddEventHandler(object Item);

    public class MAPIFolder
    {
        public string Name;
        public readonly MAPIFolder Parent;
        public readonly List<MAPIFolder> Folders = new List<MAPIFolder>();
        public readonly Items Items;

        internal MAPIFolder(string name, MAPIFolder parent)
        {
            Name = name; Parent = parent; Items = new Items(this);
        }

        public string FolderPath { get { return Parent == null ? "\\\\" + Name : Parent.FolderPath + "\\" + Name; } }
        /// <summary>Derived from the folder's path, so a stored ID finds the same folder on the next start.</summary>
        public string EntryID { get { return Hex(FolderPath); } }
        public string StoreID { get { return Hex("Store:Mailbox"); } }

        static string Hex(string s) { return string.Concat(System.Text.Encoding.UTF8.GetBytes(s).Select(b => b.ToString("X2"))); }

        internal MAPIFolder AddFolder(string name)
        {
            MAPIFolder f = Folders.FirstOrDefault(x => x.Name == name);
            if (f == null) { f = new MAPIFolder(name, this); Folders.Add(f); }
            return f;
        }

        internal IEnumerable<MAPIFolder> AllFolders()
        {
            yield return this;
            foreach (MAPIFolder f in Folders) foreach (MAPIFolder g in f.AllFolders()) yield return g;
        }

        public override string ToString() { return Name; }
    }

    public class Items : IEnumerable
    {
        internal readonly List<object> list = new List<object>();
        readonly MAPIFolder folder;
        public event ItemsEvents_ItemAddEventHandler ItemAdd;
        /// <summary>Raised for the host's windows whenever an item arrives or leaves.</summary>
        internal static event EventHandler Changed;

        internal Items(MAPIFolder folder) { this.folder = folder; }
        public int Count { get { return list.Count; } }
        public object Item(object Index) { return list[Convert.ToInt32(Index) - 1]; }
        public IEnumerator GetEnumerator() { return list.ToList().GetEnumerator(); }

        internal void Add(MailItem item)
        {
            item.Parent = folder;
            list.Add(item);
            if (ItemAdd != null) ItemAdd(item);
            if (Changed != null) Changed(folder, EventArgs.Empty);
        }

        internal void Remove(MailItem item)
        {
            list.Remove(item);
            if (Changed != null) Changed(folder, EventArgs.Empty);
        }
    }

    public interface _MailItem
    {
        string Subject { get; set; }
        string Body { get; set; }
        string To { get; set; }
        Recipients Recipients { get; }
        bool Sent { get; }
        string MessageClass { get; }
        UserProperties UserProperties { get; }
        object MAPIOBJECT { get; }
        object Move(MAPIFolder DestFldr);
    }

    public class MailItem : _MailItem
    {
        public string Subject { get; set; }
        string body;
        public string Body { get { return body; } set { body = value; if (BodyChanged != null) BodyChanged(this, EventArgs.Empty); } }
        internal event EventHandler BodyChanged;
        public string To { get; set; }
        public string CC { get; set; }
        public string SenderName { get; set; }
        public string SenderEmailAddress { get; set; }
        public bool Sent { get; set; }
        public string MessageClass { get { return "IPM.Note"; } }
        public MAPIFolder Parent { get; internal set; }
        public UserProperties UserProperties { get; } = new UserProperties();
        /// <summary>Outlook hands out the MAPI message here; the stand-in has no MAPI, so this is a plain object.</summary>
        public object MAPIOBJECT { get; } = new object();
        /// <summary>The signature text put in last through the signature menu.</summary>
        internal string signature;

        public MailItem()
        {
            Subject = ""; Body = ""; To = ""; CC = ""; SenderName = ""; SenderEmailAddress = "";
        }

        public Recipients Recipients { get { return new Recipients(To + ";" + CC); } }

        public object Move(MAPIFolder DestFldr)
        {
            if (Parent != null) Parent.Items.Remove(this);
            DestFldr.Items.Add(this);
            return this;
        }
    }

    public class Recipients
    {
        readonly List<Recipient> list;
        internal Recipients(string header)
        {
            list = Mailbox.Addresses(header).Select(a => new Recipient { Address = a }).ToList();
        }
        public int Count { get { return list.Count; } }
        public Recipient Item(object Index) { return list[Convert.ToInt32(Index) - 1]; }
    }

    public class Recipient { public string Address { get; set; } }

    public class UserProperties
    {
        readonly List<UserProperty> list = new List<UserProperty>();
        public int Count { get { return list.Count; } }

        public UserProperty Find(string Name, object Custom)
        {
            return list.FirstOrDefault(p => string.Equals(p.Name, Name, StringComparison.OrdinalIgnoreCase));
        }

        public UserProperty Add(string Name, OlUserPropertyType Type, object AddToFolderFields, object DisplayFormat)
        {
            UserProperty p = new UserProperty { Name = Name, Type = Type };
            list.Add(p);
            return p;
        }

        public UserProperty Item(object Index)
        {
            if (Index is string) return Find((string)Index, null);
            return list[Convert.ToInt32(Index) - 1];
        }
    }

    public class UserProperty
    {
        public string Name { get; set; }
        public OlUserPropertyType Type { get; set; }
        public object Value { get; set; } = "";
    }

    public class Inspector
    {
        public object CurrentItem { get; internal set; }
        public Microsoft.Office.Core.CommandBars CommandBars { get; private set; }

        internal Inspector(object item)
        {
            CurrentItem = item;
            CommandBars = new Microsoft.Office.Core.CommandBars(this);
        }
    }

    public class Inspectors : IEnumerable
    {
        internal readonly List<Inspector> list = new List<Inspector>();
        public int Count { get { return list.Count; } }
        public Inspector Item(object Index) { return list[Convert.ToInt32(Index) - 1]; }
        public IEnumerator GetEnumerator() { return list.ToList().GetEnumerator(); }
    }

    public class Explorer
    {
        MAPIFolder current;
        internal Selection selection = new Selection(new object[0]);
        internal event EventHandler FolderSwitched;

        public MAPIFolder CurrentFolder
        {
            get { return current; }
            set { current = value; selection = new Selection(new object[0]); if (FolderSwitched != null) FolderSwitched(this, EventArgs.Empty); }
        }

        public Selection Selection { get { return selection; } }
        /// <summary>The reply being written in the reading pane, or null.</summary>
        public object ActiveInlineResponse { get; internal set; }
    }

    public class Selection : IEnumerable
    {
        readonly object[] items;
        internal Selection(object[] items) { this.items = items; }
        public int Count { get { return items.Length; } }
        public object Item(object Index) { return items[Convert.ToInt32(Index) - 1]; }
        public IEnumerator GetEnumerator() { return items.GetEnumerator(); }
    }
}

namespace Microsoft.Office.Core
{
    using Microsoft.Office.Interop.Outlook;

    public enum MsoControlType { msoControlButton = 1, msoControlPopup = 10, msoControlButtonPopup = 12 }

    /// <summary>An inspector's command bars: the signature menu (popup Id 5608), one button per
    /// file in AppData/Microsoft/Signatures.</summary>
    public class CommandBars
    {
        readonly Inspector inspector;
        internal CommandBars(Inspector inspector) { this.inspector = inspector; }

        public CommandBarControls FindControls(object Type, object Id, object Tag, object Visible)
        {
            CommandBarPopup signatures = new CommandBarPopup { Id = 5608, Caption = "Signature", Type = MsoControlType.msoControlButtonPopup };
            foreach (string file in Mailbox.SignatureFiles())
                signatures.Controls.list.Add(new CommandBarButton { Caption = Path.GetFileNameWithoutExtension(file), file = file, inspector = inspector });
            CommandBarControls all = new CommandBarControls();
            if (Type == null || (MsoControlType)Type == signatures.Type) all.list.Add(signatures);
            return all;
        }
    }

    public class CommandBarControls : IEnumerable
    {
        internal readonly List<CommandBarControl> list = new List<CommandBarControl>();
        public int Count { get { return list.Count; } }
        public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
    }

    public class CommandBarControl
    {
        public int Id { get; internal set; }
        public string Caption { get; internal set; }
        public MsoControlType Type { get; internal set; }
    }

    public class CommandBarPopup : CommandBarControl
    {
        public CommandBarControls Controls { get; } = new CommandBarControls();
    }

    public class CommandBarButton : CommandBarControl
    {
        internal string file;
        internal Inspector inspector;

        /// <summary>Puts this signature at the end of the body, in place of the one put there before.</summary>
        public void Execute()
        {
            MailItem m = inspector.CurrentItem as MailItem;
            if (m == null) return;
            string body = m.Body ?? "";
            if (m.signature != null && body.EndsWith(m.signature)) body = body.Substring(0, body.Length - m.signature.Length);
            m.signature = "\r\n-- \r\n" + Mailbox.SignatureText(file);
            m.Body = body + m.signature;
        }
    }
}
