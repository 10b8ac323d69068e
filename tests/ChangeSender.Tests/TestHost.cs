using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Windows.Forms;
using AddinExpress.OL;
using ChangeSender;
using ChangeSenderAdminConfig;
using Microsoft.Office.Interop.Outlook;
using Microsoft.Win32;
using OutlookStandIn;
using Xunit;
using Application = Microsoft.Office.Interop.Outlook.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace ChangeSender.Tests
{
    /// <summary>Runs test code on one STA thread, as Windows Forms wants, and answers modal dialogs.</summary>
    public static class Ui
    {
        /// <summary>
        /// Actions posted by Run; the UI thread takes them one at a time, so test code never runs
        /// on two threads.
        /// </summary>
        static readonly BlockingCollection<System.Action> work = new BlockingCollection<System.Action>();
        static readonly Thread thread = Start();
        static readonly Queue<Func<Form, DialogResult?>> answers = new Queue<Func<Form, DialogResult?>>();
        static readonly HashSet<Form> handled = new HashSet<Form>();
        /// <summary>The type names of the modal dialogs that opened, in order.</summary>
        public static readonly List<string> Seen = new List<string>();

        static Thread Start()
        {
            Thread t = new Thread(() =>
            {
                // Ticks every 50 ms, including inside ShowDialog's nested loop, which is how a
                // blocking dialog gets answered while the code that opened it waits.
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
                timer.Tick += delegate { Answer(); };
                timer.Start();
                foreach (System.Action a in work.GetConsumingEnumerable()) a();
            });
            t.SetApartmentState(ApartmentState.STA);
            // Background, so the endless consuming loop never keeps the test process alive.
            t.IsBackground = true;
            t.Start();
            return t;
        }

        static void Answer()
        {
            // Only visible modal forms not yet handled are taken; ToList copies first because
            // answering can close forms and change OpenForms.
            foreach (Form f in System.Windows.Forms.Application.OpenForms.Cast<Form>().Where(x => x.Modal && x.Visible && !handled.Contains(x)).ToList())
            {
                // Marked handled before answering, so a handler that returns null and leaves the
                // form open is not answered again on the next tick.
                handled.Add(f);
                Seen.Add(f.GetType().Name);
                // Handlers are used in the order dialogs appear; once the queue is empty every
                // further dialog gets Cancel.
                DialogResult? r = answers.Count > 0 ? answers.Dequeue()(f) : DialogResult.Cancel;
                if (r != null) f.DialogResult = r.Value;
            }
        }

        /// <summary>Runs a on the UI thread; modal dialogs are answered in order by the given handlers
        /// (null: leave it open), the others cancelled.</summary>
        public static void Run(System.Action a, params Func<Form, DialogResult?>[] dialogAnswers)
        {
            System.Runtime.ExceptionServices.ExceptionDispatchInfo error = null;
            ManualResetEventSlim done = new ManualResetEventSlim();
            work.Add(() =>
            {
                // Seen and the handler queue are reset per Run, so leftover handlers never reach a
                // later Run and Seen lists only this Run's dialogs.
                Seen.Clear();
                answers.Clear();
                foreach (var d in dialogAnswers) answers.Enqueue(d);
                // DoEvents lets messages posted during a(), such as Later actions, run before the
                // caller resumes.
                try { a(); System.Windows.Forms.Application.DoEvents(); }
                catch (System.Exception e) { error = ExceptionDispatchInfo.Capture(e); }
                finally { done.Set(); }
            });
            // Blocks the test thread until the action finishes; an exception is rethrown here with
            // its original stack trace.
            done.Wait();
            if (error != null) error.Throw();
        }

        public static DialogResult? Ok(Form f) { return DialogResult.OK; }

        /// <summary>Runs a from the dialog's own message loop, so that dialogs it opens are answered too.</summary>
        public static DialogResult? Later(Form f, System.Action a) { f.BeginInvoke(a); return null; }
        /// <summary>
        /// Searches all descendants and requires exactly one control with that name; none or
        /// several throws.
        /// </summary>
        public static T Find<T>(Control parent, string name) where T : Control { return (T)parent.Controls.Find(name, true).Single(); }
        public static void Click(Control parent, string name) { Find<Button>(parent, name).PerformClick(); }
    }

    /// <summary>A user's start of the stand-in Outlook with the add-in registered, in a fresh AppData.</summary>
    public class Session : IDisposable
    {
        public readonly string AppData;
        public Application App;
        public ExplorerWindow Main;

        public Session()
        {
            // A new folder per Session, so no config file or mailbox from an earlier test is seen.
            AppData = Path.Combine(Path.GetTempPath(), "cs-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(AppData);
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", AppData);
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", AppData);
            // Removing the key clears any ID left in the registry, so each Session starts as a new
            // user; false means no error if the key is absent.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\SeldenixCSC", false);
        }

        /// <summary>
        /// Read live from the static CurrentInstance, so after Restart it returns the newly loaded
        /// module.
        /// </summary>
        public AddinModule Module { get { return AddinModule.CurrentInstance; } }
        public cSettings Settings { get { return Module.Settings; } }

        /// <summary>The admin's .cfg for sales@example.com, picked up from AppData at the first start.</summary>
        public void ProvideCfg(bool signatures = false)
        {
            // Two profiles, Sales and Support, with Sales as the default; signature names are set
            // only when signatures is true.
            cChangeSenderAdminConfig config = new cChangeSenderAdminConfig();
            config.Mailprofiles.Add(new cMailprofile { decorative_name = "Sales", emailaddress = "sales@example.com", signature = signatures ? "Sales" : "" });
            config.Mailprofiles.Add(new cMailprofile { decorative_name = "Support", emailaddress = "support@example.com", signature = signatures ? "Support" : "" });
            config.default_email = "sales@example.com";
            config.Export_to_Cfg(Path.Combine(AppData, "sales@example.com.cfg"));
        }

        /// <summary>Closes the windows and starts the program again in the same AppData.</summary>
        public void Restart(params Func<Form, DialogResult?>[] dialogAnswers)
        {
            // Dispose only closes windows and shuts down add-ins; AppData and the registry stay,
            // so the next Start sees the saved state.
            Dispose();
            Start(dialogAnswers);
        }

        public void Signature(string name, string text)
        {
            // Signatures go in AppData's Microsoft\Signatures folder as <name>.txt.
            string folder = Path.Combine(AppData, "Microsoft", "Signatures");
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, name + ".txt"), text);
        }

        /// <summary>Registers the add-in (regasm's part), loads it and shows the main window.</summary>
        public void Start(params Func<Form, DialogResult?>[] dialogAnswers)
        {
            string mailbox = Path.Combine(AppData, "mailbox");
            string inbox = Path.Combine(mailbox, "Inbox");
            Directory.CreateDirectory(inbox);
            // Rewritten on every Start, so the inbox always holds this one message addressed to
            // the Support address.
            File.WriteAllText(Path.Combine(inbox, "1.eml"), "From: Bob <bob@example.org>\r\nTo: \"Support\" <support@example.com>\r\nSubject: Order\r\n\r\nTen boxes, please.\r\n");
            // An empty "Sales Sent" folder is created next to the Inbox in the mailbox.
            Directory.CreateDirectory(Path.Combine(mailbox, "Sales Sent"));
            Ui.Run(() =>
            {
                // Registration, loading and opening the main window all run inside one Ui.Run, so
                // dialogs raised while the add-in loads get the given handlers.
                AddinHost.Register(typeof(AddinModule).Assembly.Location, false);
                App = new Application(mailbox);
                App.Addins.LoadRegistered();
                Main = App.OpenExplorer();
            }, dialogAnswers);
        }

        public MailItem Inbox(int i) { return (MailItem)App.Session.GetDefaultFolder(OlDefaultFolders.olFolderInbox).Items.Item(i); }
        public MAPIFolder SentItems { get { return App.Session.GetDefaultFolder(OlDefaultFolders.olFolderSentMail); } }

        public static string SendAs(MailItem m)
        {
            // Looks up the "Send as" user property and returns null when the item has none.
            UserProperty p = m.UserProperties.Find("Send as", OlUserPropertyType.olText);
            return p == null ? null : (string)p.Value;
        }

        /// <summary>
        /// Panes are found by control name, which must equal the pane's type name.
        /// </summary>
        public static T Pane<T>(Form window) where T : ADXOlForm { return Ui.Find<T>(window, typeof(T).Name); }
        public static ComboBox Senders(ADXOlForm pane) { return Ui.Find<ComboBox>(pane, "cbSendas"); }

        public void Dispose()
        {
            Ui.Run(() =>
            {
                // Nothing to close if Start never ran.
                if (App != null)
                {
                    // The active window is cleared before closing the forms, and add-ins are shut
                    // down last.
                    App.ActiveWindow = null;
                    foreach (Form f in System.Windows.Forms.Application.OpenForms.Cast<Form>().ToList()) f.Close();
                    App.Addins.Shutdown();
                }
            });
        }
    }
}
