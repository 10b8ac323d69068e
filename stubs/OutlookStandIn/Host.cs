// Stand-in Outlook: what a user does in it (new mail, open, reply, send, new window), raising the
// add-ins' events in Outlook's order.
using System;
using System.Linq;
using AddinExpress.MSO;
using OutlookStandIn;

namespace Microsoft.Office.Interop.Outlook
{
    public partial class Application
    {
        /// <summary>A main window. The first one is there before the add-ins; later ones raise NewExplorer.</summary>
        public ExplorerWindow OpenExplorer()
        {
            Explorer e = new Explorer();
            e.CurrentFolder = ns.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
            bool first = explorers.Count == 0;
            explorers.Add(e);
            ActiveWindow = e;
            if (!first) foreach (ADXOutlookAppEvents a in Addins.Events) a.RaiseNewExplorer(e);
            ExplorerWindow w = new ExplorerWindow(this, e);
            w.Show();
            return w;
        }

        /// <summary>An inspector: NewInspector is raised before its panes are made.</summary>
        public InspectorWindow Open(MailItem item)
        {
            Inspector i = new Inspector(item);
            inspectors.list.Add(i);
            ActiveWindow = i;
            foreach (ADXOutlookAppEvents a in Addins.Events) a.RaiseNewInspector(i);
            InspectorWindow w = new InspectorWindow(this, i);
            w.Show();
            return w;
        }

        public InspectorWindow NewMail() { return Open(new MailItem()); }

        /// <summary>An Inspector's or Explorer's window closed.</summary>
        internal void Closed(object window)
        {
            inspectors.list.Remove(window as Inspector);
            explorers.Remove(window as Explorer);
            if (ActiveWindow == window) ActiveWindow = explorers.LastOrDefault();
        }

        public static MailItem Reply(MailItem original)
        {
            return new MailItem
            {
                To = original.SenderEmailAddress,
                Subject = "RE: " + original.Subject,
                Body = "\r\n\r\n----- Original message -----\r\nFrom: " + original.SenderEmailAddress + "\r\nTo: " + original.To + "\r\n\r\n" + original.Body,
            };
        }

        /// <summary>ItemSend first; unless cancelled the mail is marked sent and put into Sent Items.</summary>
        public bool Send(MailItem m)
        {
            if (!Addins.Events.All(a => a.RaiseItemSend(m))) return false;
            m.Sent = true;
            if (m.Parent != null) m.Parent.Items.Remove(m);
            ns.GetDefaultFolder(OlDefaultFolders.olFolderSentMail).Items.Add(m);
            return true;
        }
    }
}
