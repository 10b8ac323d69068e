// Stand-in for the Add-in Express framework (AddinExpress.MSO, AddinExpress.OL): the members the
// add-in calls. The stand-in Outlook (AddinHost and its windows) raises the events and shows the
// forms, ribbon buttons and menus that the add-in's module declares.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AddinExpress.MSO
{
    public enum ADXOfficeHostApp { ohaOutlook = 4 }

    [Flags]
    public enum ADXRibbons { msrOutlookMailRead = 1, msrOutlookMailCompose = 2, msrOutlookExplorer = 4 }

    public enum ADXOlDefaultFolders
    {
        adxolFolderOutbox = 4, adxolFolderSentMail = 5, adxolFolderInbox = 6, adxolFolderCalendar = 9,
        adxolFolderContacts = 10, adxolFolderNotes = 12, adxolFolderTasks = 13, adxolFolderDrafts = 16
    }

    public delegate void ADXEvents_EventHandler(object sender, EventArgs e);
    public delegate void ADXOlItemSend_EventHandler(object sender, ADXOlItemSendEventArgs e);
    public delegate void ADXOlInspector_EventHandler(object sender, object inspector, string folderName);
    public delegate void ADXOlExplorer_EventHandler(object sender, object explorer);
    public delegate void ADXOlExplorerInlineResponse_EventHandler(object sender, object itemObject);
    public delegate void ADXOlExplorerInlineResponseCloseEx_EventHandler(object sender, object sourceObject);
    public delegate void ADXClick_EventHandler(object sender);
    public delegate void ADXAction_EventHandler(object sender);
    public delegate void ADXRibbonOnAction_EventHandler(object sender, IRibbonControl control, bool pressed);

    public class ADXOlItemSendEventArgs : EventArgs
    {
        public object Item { get; internal set; }
        public bool Cancel { get; set; }
    }

    public class ADXCancelEventArgs : EventArgs
    {
        public bool Cancel { get; set; }
    }

    public interface IRibbonControl
    {
        string Id { get; }
    }

    public class ADXAddinModule : Component
    {
        /// <summary>Where ADXRegister records the add-ins and the stand-in Outlook looks for them.</summary>
        public const string AddinsKey = @"Software\Microsoft\Office\Outlook\Addins";

        public static ADXAddinModule CurrentInstance { get; private set; }
        public object HostApplication { get; internal set; }
        public string AddinName { get; set; }
        public string Description { get; set; }
        public bool HandleShortcuts { get; set; }
        public string PageType { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        public event ADXEvents_EventHandler AddinStartupComplete;
        public event ADXEvents_EventHandler AddinBeginShutdown;

        public ADXAddinModule() { CurrentInstance = this; }

        public virtual IContainer GetContainer() { return null; }
        public virtual void UninstallControls() { }

        internal void RaiseStartupComplete() { if (AddinStartupComplete != null) AddinStartupComplete(this, EventArgs.Empty); }
        internal void RaiseBeginShutdown() { if (AddinBeginShutdown != null) AddinBeginShutdown(this, EventArgs.Empty); }

        internal static string ProgId(Type t)
        {
            ProgIdAttribute a = (ProgIdAttribute)Attribute.GetCustomAttribute(t, typeof(ProgIdAttribute));
            return a != null ? a.Value : t.FullName;
        }

        public static void ADXRegister(Type t)
        {
            using (RegistryKey k = Registry.CurrentUser.CreateSubKey(AddinsKey + "\\" + ProgId(t)))
            {
                k.SetValue("Assembly", t.Assembly.Location);
                k.SetValue("LoadBehavior", 3);
            }
        }

        public static void ADXUnregister(Type t)
        {
            Registry.CurrentUser.DeleteSubKeyTree(AddinsKey + "\\" + ProgId(t), false);
        }
    }

    public class ADXOutlookAppEvents : Component
    {
        public ADXOutlookAppEvents(IContainer container) { container.Add(this); }

        public event ADXOlItemSend_EventHandler ItemSend;
        public event EventHandler Startup;
        public event ADXOlInspector_EventHandler NewInspector;
        public event ADXOlExplorer_EventHandler NewExplorer;
        public event ADXOlExplorer_EventHandler ExplorerSelectionChange;
        public event ADXOlExplorerInlineResponse_EventHandler ExplorerInlineResponse;
        public event ADXOlExplorerInlineResponseCloseEx_EventHandler ExplorerInlineResponseCloseEx;

        internal void RaiseStartup() { if (Startup != null) Startup(this, EventArgs.Empty); }
        /// <summary>
        /// folderName is always an empty string in this stub, whereas Add-in Express passes the
        /// name of the inspected item's folder.
        /// </summary>
        internal void RaiseNewInspector(Outlook.Inspector i) { if (NewInspector != null) NewInspector(this, i, ""); }
        internal void RaiseNewExplorer(Outlook.Explorer e) { if (NewExplorer != null) NewExplorer(this, e); }
        internal void RaiseSelectionChange(Outlook.Explorer e) { if (ExplorerSelectionChange != null) ExplorerSelectionChange(this, e); }
        internal void RaiseInlineResponse(object item) { if (ExplorerInlineResponse != null) ExplorerInlineResponse(this, item); }
        internal void RaiseInlineResponseClose(object item) { if (ExplorerInlineResponseCloseEx != null) ExplorerInlineResponseCloseEx(this, item); }

        internal bool RaiseItemSend(object item)
        {
            ADXOlItemSendEventArgs e = new ADXOlItemSendEventArgs { Item = item };
            if (ItemSend != null) ItemSend(this, e);
            return !e.Cancel;
        }
    }

    public class ADXKeyboardShortcut : Component
    {
        public ADXKeyboardShortcut(IContainer container) { container.Add(this); }
        public string ShortcutText { get; set; }
        public ADXOfficeHostApp SupportedApps { get; set; }
        public event ADXAction_EventHandler Action;
        internal void RaiseAction() { if (Action != null) Action(this); }
    }

    public class ADXCommandBarControl : Component
    {
        public string Caption { get; set; }
        public string ControlTag { get; set; }
        public bool Temporary { get; set; }
        public int UpdateCounter { get; set; }
    }

    public class ADXCommandBarPopup : ADXCommandBarControl
    {
        public ADXCommandBarPopup(IContainer container) { container.Add(this); }
        public int Id { get; set; }
        public List<ADXCommandBarControl> Controls { get; } = new List<ADXCommandBarControl>();
    }

    public class ADXCommandBarButton : ADXCommandBarControl
    {
        public ADXCommandBarButton(IContainer container) { container.Add(this); }
        public int BeforeID { get; set; }
        public bool BeginGroup { get; set; }
        public Color ImageTransparentColor { get; set; }
        public event ADXClick_EventHandler Click;
        internal void RaiseClick() { if (Click != null) Click(this); }
    }

    /// <summary>The main window's menu bar; the stand-in shows its popups as menus.</summary>
    public class ADXOlExplorerMainMenu : Component
    {
        public ADXOlExplorerMainMenu(IContainer container) { container.Add(this); }
        public string CommandBarName { get; set; }
        public string CommandBarTag { get; set; }
        public bool Temporary { get; set; }
        public int UpdateCounter { get; set; }
        public bool UseForRibbon { get; set; }
        public List<ADXCommandBarControl> Controls { get; } = new List<ADXCommandBarControl>();
    }

    public class ADXRibbonControl : Component
    {
        public string Caption { get; set; }
        public string Id { get; set; }
        public ADXRibbons Ribbons { get; set; }
    }

    public class ADXRibbonTab : ADXRibbonControl
    {
        public ADXRibbonTab(IContainer container) { container.Add(this); }
        public string IdMso { get; set; }
        public List<ADXRibbonControl> Controls { get; } = new List<ADXRibbonControl>();
    }

    public class ADXRibbonGroup : ADXRibbonControl
    {
        public ADXRibbonGroup(IContainer container) { container.Add(this); }
        public Color ImageTransparentColor { get; set; }
        public List<ADXRibbonControl> Controls { get; } = new List<ADXRibbonControl>();
    }

    public class ADXRibbonButton : ADXRibbonControl, IRibbonControl
    {
        public ADXRibbonButton(IContainer container) { container.Add(this); }
        public Color ImageTransparentColor { get; set; }
        public event ADXRibbonOnAction_EventHandler OnClick;
        internal void RaiseClick() { if (OnClick != null) OnClick(this, this, false); }
    }

    /// <summary>A page the add-in adds to Outlook's Options dialog.</summary>
    public class ADXOlPropertyPage : UserControl { }

    /// <summary>Watches the items of one default folder.</summary>
    public class ADXOutlookItemsEvents : IDisposable
    {
        readonly ADXAddinModule module;
        Outlook.MAPIFolder folder;

        public ADXOutlookItemsEvents(ADXAddinModule module) { this.module = module; }

        public virtual void ItemAdd(object item, object sourceFolder) { }
        public virtual void ItemChange(object item, object sourceFolder) { }
        public virtual void ItemRemove(object sourceFolder) { }
        public virtual void BeforeFolderMove(object moveTo, object sourceFolder, ADXCancelEventArgs e) { }
        public virtual void BeforeItemMove(object item, object moveTo, object sourceFolder, ADXCancelEventArgs e) { }

        /// <summary>
        /// Only ItemAdd of the folder's Items is wired here, so ItemChange and ItemRemove are never
        /// called in this stub, while the real class raises them for the connected folder. The
        /// second argument is ignored.
        /// </summary>
        public void ConnectTo(ADXOlDefaultFolders folderType, bool eventClassReleasesComObjects)
        {
            RemoveConnection();
            folder = ((Outlook._Application)module.HostApplication).Session.GetDefaultFolder((Outlook.OlDefaultFolders)(int)folderType);
            folder.Items.ItemAdd += OnItemAdd;
        }

        void OnItemAdd(object item) { ItemAdd(item, folder); }

        public void RemoveConnection()
        {
            if (folder != null) folder.Items.ItemAdd -= OnItemAdd;
            folder = null;
        }

        public void Dispose() { RemoveConnection(); }
    }
}

namespace AddinExpress.OL
{
    using AddinExpress.MSO;

    [Flags]
    public enum ADXOlInspectorItemTypes { olMailItem = 1, olPostItem = 2, olMeetingItem = 4 }
    public enum ADXOlInspectorLayout { TopSubpane = 1 }
    public enum ADXOlInspectorMode { Compose = 1, Read = 2 }
    [Flags]
    public enum ADXOlExplorerItemTypes { olMailItem = 1 }
    public enum ADXOlExplorerLayout { Unknown = 0, TopReadingPane = 1 }

    /// <summary>A form that the forms manager docks into an Outlook window.</summary>
    public class ADXOlForm : Form
    {
        public object OutlookAppObj { get; internal set; }
        /// <summary>The Inspector or Explorer whose window holds this form.</summary>
        internal object window;
    }

    public class ADXOlFormsManager : Component
    {
        public ADXOlFormsManager(IContainer container) { container.Add(this); }
        public List<ADXOlFormsCollectionItem> Items { get; } = new List<ADXOlFormsCollectionItem>();
        internal ADXAddinModule owner;
        public void SetOwner(ADXAddinModule module) { owner = module; foreach (ADXOlFormsCollectionItem i in Items) i.manager = this; }
    }

    public class ADXOlFormsCollectionItem : Component
    {
        public ADXOlFormsCollectionItem(IContainer container) { container.Add(this); Enabled = true; }
        public string FormClassName { get; set; }
        public ADXOlInspectorItemTypes InspectorItemTypes { get; set; }
        public ADXOlInspectorLayout InspectorLayout { get; set; }
        public ADXOlInspectorMode InspectorMode { get; set; }
        public ADXOlExplorerItemTypes ExplorerItemTypes { get; set; }
        public ADXOlExplorerLayout ExplorerLayout { get; set; }
        public bool UseOfficeThemeForBackground { get; set; }
        public bool Enabled { get; set; }
        internal ADXOlFormsManager manager;
        internal readonly List<ADXOlForm> instances = new List<ADXOlForm>();

        public int FormInstanceCount { get { return instances.Count; } }
        public ADXOlForm FormInstances(int index) { return instances[index]; }

        /// <summary>The instance in the active window, or null.</summary>
        public ADXOlForm GetCurrentForm()
        {
            object active = ((Outlook.Application)manager.owner.HostApplication).ActiveWindow;
            return instances.FirstOrDefault(f => f.window == active);
        }

        /// <summary>Whether this item shows a form in a window of the given kind.</summary>
        internal bool Matches(object window)
        {
            if (!Enabled) return false;
            Outlook.Inspector i = window as Outlook.Inspector;
            if (i != null)
            {
                Outlook.MailItem m = i.CurrentItem as Outlook.MailItem;
                if (m == null || (InspectorItemTypes & ADXOlInspectorItemTypes.olMailItem) == 0) return false;
                return InspectorMode == (m.Sent ? ADXOlInspectorMode.Read : ADXOlInspectorMode.Compose);
            }
            return ExplorerLayout == ADXOlExplorerLayout.TopReadingPane && (ExplorerItemTypes & ADXOlExplorerItemTypes.olMailItem) != 0;
        }

        /// <summary>Makes an instance of FormClassName for the window and docks it on top of host.</summary>
        internal ADXOlForm CreateForm(object window, Control host)
        {
            ADXOlForm f = (ADXOlForm)Activator.CreateInstance(manager.owner.GetType().Assembly.GetType(FormClassName, true));
            f.OutlookAppObj = manager.owner.HostApplication;
            f.window = window;
            f.TopLevel = false;
            f.FormBorderStyle = FormBorderStyle.None;
            f.Dock = DockStyle.Top;
            instances.Add(f);
            f.Disposed += delegate { instances.Remove(f); };
            host.Controls.Add(f);
            f.Show();
            return f;
        }
    }
}
