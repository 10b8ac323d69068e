/*
 * Outlook pane (an ADXOlForm) that lets the user choose which mail profile the open message is
 * sent as. On load it checks the add-in's settings and license, then fills a combo box with
 * profiles and preselects the one whose address is stored in the message's "Send as" user
 * property, or the configured default for new mail. Choosing an entry writes that profile's
 * address into the property, flags it not to print, and can insert the profile's signature by
 * running a command bar button. The properties button opens the configuration dialog and then
 * rebuilds the list. Each step is written to a log file in the roaming application data folder
 * that is capped at about a thousand lines.
 */
using System.ComponentModel;
using Microsoft.Office.Interop.Outlook;
using System.Windows.Forms;
using Microsoft.Office.Core;
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using AddinExpress.MSO;
using AddinExpress.OL;

namespace ChangeSender
{
    public partial class FormSendAs : ADXOlForm
    {
        /// <summary>
        /// Win32 imports for the foreground window, thread input attachment and keyboard focus;
        /// SetFocus is the only one declared public.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();

        [DllImport("user32.dll")]
        private static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, IntPtr ProcessId);

        [DllImport("user32.dll")]
        private static extern IntPtr AttachThreadInput(IntPtr idAttach, IntPtr idAttachTo, bool fAttach);

        [DllImport("user32.dll")]
        private static extern IntPtr GetFocus();

        [DllImport("user32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        /// <summary>
        /// Appends one timestamped line, first rotating the file so only its newest lines survive.
        /// Every call serializes on fileLock and swallows IOException, so a logging failure never
        /// reaches the caller.
        /// </summary>
        public void log(string Comment)
        {
            // Leading backslash so the name can be appended directly to the folder path returned
            // by GetFolderPath.
            string path = "\\ChangeSenderFormSendAs.log";
            int maxLines = 1000;

            lock (fileLock){
                try
                {
                    string LogPath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
                    string logfile = LogPath + path;
                    string logfile2 = (logfile + ".old");
                    if (!System.IO.Directory.Exists(LogPath))
                    {
                        System.IO.Directory.CreateDirectory(LogPath);
                    }
                    // Creates an empty file when none exists, so the Move below always has a
                    // source.
                    if (!System.IO.File.Exists(logfile))
                    {
                        System.IO.File.CreateText(logfile).Close();
                    }
                    if (System.IO.File.Exists(logfile2))
                    {
                        System.IO.File.Delete(logfile2);
                    }
                    // The current log becomes the .old copy, and a fresh empty file takes its
                    // place to receive the kept lines.
                    System.IO.File.Move(logfile, logfile2);
                    System.IO.File.CreateText(logfile).Close();
                    int lineCount = 0;
                    // First pass only counts lines, so the copy pass can tell which lines are
                    // among the newest.
                    using (System.IO.StreamReader streamReader = new System.IO.StreamReader(logfile2))
                    {
                        while (streamReader.ReadLine() != null)
                        {
                            lineCount++;
                        }
                    }
                    using (System.IO.StreamWriter streamWriter = System.IO.File.AppendText(logfile))
                    {
                        int lineIndex = 0;
                        using (System.IO.StreamReader streamReader2 = new System.IO.StreamReader(logfile2))
                        {
                            string text;
                            while ((text = streamReader2.ReadLine()) != null)
                            {
                                // Keeps lines whose index is greater than lineCount minus
                                // maxLines. With 1500 lines, indices 501 to 1499 are copied, which
                                // is 999 lines, and the new entry makes 1000. With fewer than
                                // maxLines lines the bound is negative and every line is kept.
                                if (lineIndex > lineCount - maxLines)
                                {
                                    streamWriter.WriteLine(text);
                                }
                                lineIndex++;
                            }
                            streamReader2.Close();
                        }
                        try
                        {
                            // If the first delete throws, it waits half a second and tries once
                            // more; a second failure is ignored and the .old file stays until the
                            // next call deletes it.
                            System.IO.File.Delete(logfile2);
                        }
                        catch
                        {
                            System.Threading.Thread.Sleep(500);  // just to be very sure / wait for the very slow people
                            try
                            {
                                System.IO.File.Delete(logfile2);
                            }
                            catch
                            {

                            }
                        }
                        // Written after the trimmed copy, so the new entry is always the last line
                        // of the file.
                        streamWriter.WriteLine(DateTime.Now.ToString() + ":" + Comment);
                        streamWriter.Flush();
                        streamWriter.Close();
                    }
                }
                catch (System.IO.IOException)
                {
                }
            }
        
        }

        /// <summary>
        /// Logs only after InitializeComponent, once the controls and the Load handler are in
        /// place.
        /// </summary>
        public FormSendAs()
        {
            this.InitializeComponent();
            this.log("formsendas");
        }

        /// <summary>
        /// Disposes the designer container, which owns the tooltip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }


        /// <summary>
        /// Builds the three controls from the form's resources and wires the handlers.
        /// SelectedIndexChanged is hooked here, so every later change to the selection, including
        /// changes made in code, runs cbSendas_SelectedIndexChanged.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormSendAs));
            this.label1 = new Label();
            this.cbSendas = new ComboBox();
            this.SendAsProperties = new Button();
            this.toolTip1 = new ToolTip(this.components);
            base.SuspendLayout();
            this.label1.AccessibleDescription = null;
            this.label1.AccessibleName = null;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Font = null;
            this.label1.Name = "label1";
            this.toolTip1.SetToolTip(this.label1, resources.GetString("label1.ToolTip"));
            this.cbSendas.AccessibleDescription = null;
            this.cbSendas.AccessibleName = null;
            resources.ApplyResources(this.cbSendas, "cbSendas");
            this.cbSendas.BackgroundImage = null;
            this.cbSendas.Font = null;
            this.cbSendas.FormattingEnabled = true;
            this.cbSendas.Name = "cbSendas";
            this.toolTip1.SetToolTip(this.cbSendas, resources.GetString("cbSendas.ToolTip"));
            this.cbSendas.SelectedIndexChanged += this.cbSendas_SelectedIndexChanged;

            this.SendAsProperties.AccessibleDescription = null;
            this.SendAsProperties.AccessibleName = null;
            resources.ApplyResources(this.SendAsProperties, "SendAsProperties");
            this.SendAsProperties.BackgroundImage = null;
            this.SendAsProperties.Font = null;
            this.SendAsProperties.ForeColor = SystemColors.ActiveCaption;
            this.SendAsProperties.Name = "SendAsProperties";
            this.toolTip1.SetToolTip(this.SendAsProperties, resources.GetString("SendAsProperties.ToolTip"));
            this.SendAsProperties.UseVisualStyleBackColor = true;
            this.SendAsProperties.Click += this.SendAsProperties_Click;
            this.AccessibleDescription = null;
            this.AccessibleName = null;
            resources.ApplyResources(this, "$this");
            this.BackColor = SystemColors.GradientActiveCaption;
            this.BackgroundImage = null;
            base.Controls.Add(this.SendAsProperties);
            base.Controls.Add(this.cbSendas);
            base.Controls.Add(this.label1);
            base.Name = nameof(FormSendAs);
            this.toolTip1.SetToolTip(this, resources.GetString("$this.ToolTip"));
            base.Load += this.FormSendAs_Load;

            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// Rebuilds the combo box and selects the profile whose address equals SendAs. Because each
        /// selection fires SelectedIndexChanged, filling the list also writes that profile into the
        /// open message.
        /// </summary>
        private void Fill_Listbox(string SendAs)
        {
            this.log("filllistbox " + SendAs);
            // Clearing the items and the selection first means a stale entry can't stay selected
            // when no profile matches.
            this.cbSendas.Items.Clear();
            this.cbSendas.SelectedItem = null;
            string address = SendAs;
            // An empty argument means the message has no stored sender, so the address configured
            // for new mail is looked up instead.
            if (SendAs == "")
            {
                address = ((ADXAddinModule.CurrentInstance as AddinModule).Settings.fixedSenderNewEmail);

            }
            this.log(" searching for " + address);
            foreach (cMailprofile mailprofile in (ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles)
            {
                // A profile hidden from the options is still listed when it is the one being
                // searched for, so a stored sender remains visible and selectable.
                if (mailprofile.display_in_options || address == mailprofile.emailaddress)
                {
                    int index = this.cbSendas.Items.Add(mailprofile.combined_string());
                    // If several profiles share the address, each match in turn becomes the
                    // selection, so the last one wins.
                    if (address == mailprofile.emailaddress)
                    {
                        this.cbSendas.SelectedItem = this.cbSendas.Items[index];
                        this.log(" found: " + index.ToString());
                    }
                }
            }
            // With no match the first listed entry is selected, so a non-empty list always ends up
            // with a selection.
            if (this.cbSendas.SelectedItem == null && cbSendas.Items.Count > 0)
            {
                this.cbSendas.SelectedItem = this.cbSendas.Items[0];
                SendAs = ((ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles[0] as cMailprofile).emailaddress;
            }
            this.cbSendas.Refresh();
        }

        /// <summary>
        /// Runs when the pane loads. It starts with a height of zero and grows to 42 only when the
        /// add-in is enabled and licensed, so the pane stays collapsed in every other case.
        /// </summary>
        private void FormSendAs_Load(object sender, EventArgs e)
        {
            this.log("formsendas/load");
            this.Height = 0;
            _Application outlookAppObj = base.OutlookAppObj as _Application;
            if (outlookAppObj != null)
            {
                this.log("app not null");
                AddinModule addinModule = (ADXAddinModule.CurrentInstance as AddinModule);
                if (addinModule != null)
                {
                    this.log("addin not null");
                    // When no settings exist yet they are created, loaded with the true flag, and
                    // a license is checked at program start. Settings are then loaded with the
                    // false flag on every load.
                    if (addinModule.Settings == null)
                    {
                        addinModule.Settings = new cSettings();
                        addinModule.Settings.LoadSettings(true);
                        addinModule.License = new Seldenix.Licensing("CHGSNDRA", addinModule.Settings);
                        if (addinModule.License.At_Program_Start())
                        {
                            log("licensed");
                        }
                        else
                        {
                            log("unlicensed");
                        }
                    }
                    addinModule.Settings.LoadSettings(false);
                    // Covers the case where settings existed but no license object did, so License
                    // can be dereferenced below.
                    bool noLicense = addinModule.License == null;
                    if (noLicense)
                    {
                        addinModule.License = new Seldenix.Licensing("CHGSNDRA", addinModule.Settings);
                        addinModule.License.At_Program_Start();
                    }
                    if (addinModule.Settings.Disable_Addin)
                    {
                        this.cbSendas.Enabled = false;
                    }
                    else
                    {
                        bool unlicensed = !addinModule.License.Is_valid();
                        if (unlicensed)
                        {
                            this.cbSendas.Enabled = false;
                        }
                        else
                        {
                            this.Height = 42;
                            this.cbSendas.Enabled = true;
                            // Falls back to the first open inspector when none is active.
                            Microsoft.Office.Interop.Outlook.Inspector inspector = outlookAppObj.ActiveInspector();
                            if (inspector == null && outlookAppObj.Inspectors.Count > 0)
                            {
                                inspector = outlookAppObj.Inspectors.Item(1);
                            }
                            if (inspector != null && inspector.CurrentItem != null)
                            {
                                if (inspector.CurrentItem is MailItem)
                                {
                                    MailItem mailItem = inspector.CurrentItem as MailItem;
                                    string sendAs = "";
                                    UserProperty userProperty = mailItem.UserProperties.Find("Send as", OlUserPropertyType.olText);
                                    if (userProperty != null)
                                    {
                                        sendAs = userProperty.Value.ToString();
                                    }
                                    // Stored text equal to the full type name of cMailprofile is
                                    // treated like no stored address, so the default sender for
                                    // new mail is used.
                                    if (sendAs == "ChangeSender.cMailprofile"){
                                        sendAs = "";
                                    }
                                    this.Fill_Listbox(sendAs);
                                }
                            }
                            else
                            {
                                // Reached when no inspector or item is found. The list is then
                                // filled with the new-mail default; an item that is not a MailItem
                                // leaves the list untouched.
                                this.Fill_Listbox("");
                            }
                            this.toolTip1.SetToolTip(this.SendAsProperties, this.SendAsProperties.Text);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Gets the flags property at dispatch ID 107 through late-bound reflection, clears the bit
        /// with value 4 and sets the result back. Any exception is swallowed, so the property stays
        /// as it was.
        /// </summary>
        private static void SuppressUserPropertyPrinting(MailItem message, UserProperty userProperty)
        {
            try
            {
                Type type;
                long WORDFILTERBINARY = 107L;
                long WORDFILTERINHERITED = 4L;
                string name = string.Format("[DispID={0}]", WORDFILTERBINARY);
                // Suppress printing of UserProperties 
                // The call is skipped when the message has no user properties.
                if (message.UserProperties.Count != 0)
                {
                    type = userProperty.GetType();
                    object[] array;
                    // The flags come back as an object and are parsed from their string form into
                    // a long before masking.
                    long flags = long.Parse(type.InvokeMember(name, System.Reflection.BindingFlags.GetProperty, null, userProperty, null, null, null, null).ToString());
                    flags &= ~(WORDFILTERINHERITED);
                    array = new object[] { flags };
                    type.InvokeMember(name, System.Reflection.BindingFlags.SetProperty, null, userProperty, array, null, null, null);
                }
            }
            catch { };
        }

        /// <summary>
        /// Stores the chosen profile's address as "Send as" on the compose window's mail and, with
        /// auto-select signatures on, puts in the profile's signature. The selections that
        /// Fill_Listbox makes run through here too.
        /// </summary>
        private void cbSendas_SelectedIndexChanged(object sender, EventArgs e)
        {
            _Application outlookAppObj = base.OutlookAppObj as _Application;
            if (outlookAppObj == null || this.cbSendas.SelectedItem == null)
            {
                return;
            }
            AddinModule addinModule = (ADXAddinModule.CurrentInstance as AddinModule);
            cMailprofile chosen = null;
            // Finds the profile by comparing its combined_string with the selected text; the first
            // profile that matches is used.
            foreach (cMailprofile mailprofile in addinModule.Settings.Profiles)
            {
                if (mailprofile.combined_string() == this.cbSendas.SelectedItem.ToString())
                {
                    chosen = mailprofile;
                    break;
                }
            }
            Microsoft.Office.Interop.Outlook.Inspector inspector = outlookAppObj.ActiveInspector();
            if (inspector == null && outlookAppObj.Inspectors.Count > 0)
            {
                inspector = outlookAppObj.Inspectors.Item(1);
            }
            if (chosen != null && inspector != null && inspector.CurrentItem is MailItem)
            {
                MailItem mailItem = inspector.CurrentItem as MailItem;
                // The property is created on first use; after that it is only overwritten.
                if (mailItem.UserProperties.Find("Send as", OlUserPropertyType.olText) == null)
                {
                    mailItem.UserProperties.Add("Send as", OlUserPropertyType.olText, true, OlUserPropertyType.olText);
                }
                mailItem.UserProperties.Item("Send as").Value = chosen.emailaddress;
                SuppressUserPropertyPrinting(mailItem, mailItem.UserProperties.Item("Send as"));
                this.log("send as " + chosen.emailaddress);
                // A signature is inserted only when auto-select is on and the profile names a
                // non-empty signature.
                if (addinModule.Settings.autoselect_signatures && chosen.signature != null && chosen.signature != "")
                {
                    this.InsertSignature_by_pressing_Word_buttons(chosen.signature, inspector);
                }
            }
        }

        /// <summary>
        /// Selects by list position, which fires SelectedIndexChanged and applies that profile. An
        /// index past the end is ignored; -1 clears the selection, and a smaller value throws
        /// ArgumentOutOfRangeException in WinForms.
        /// </summary>
        public void Select_signature_by_number(int signum)
        {
            if (signum < this.cbSendas.Items.Count)
            {
                this.cbSendas.SelectedIndex = signum;
            }
        }

        /// <summary>
        /// Looks through the inspector's popup command bar controls for the one with Id 5608 and
        /// runs the child button whose caption equals the signature name. It returns true only if a
        /// button was executed, and false when nothing matched or any COM call threw.
        /// </summary>
        private bool InsertSignature_by_pressing_Word_buttons(string name, Microsoft.Office.Interop.Outlook.Inspector Inspector)
        {
            try
            {
                foreach (CommandBarControl commandBarControl in Inspector.CommandBars.FindControls(Microsoft.Office.Core.MsoControlType.msoControlButtonPopup, null, null, null))
                {
                    if (commandBarControl.Id == 5608)
                    {
                        foreach (CommandBarButton commandBarButton in (commandBarControl as CommandBarPopup).Controls)
                        {
                            if (commandBarButton.Caption == name)
                            {
                                this.log("inserting the signature via Word commands...");
                                commandBarButton.Execute();
                                return true;
                            }
                        }
                        // Only the first popup with that Id is searched; without a matching
                        // caption the loop ends.
                        break;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Shows the configuration dialog modally, then repeats the enable and license checks,
        /// because the dialog can change settings and profiles.
        /// </summary>
        private void SendAsProperties_Click(object sender, EventArgs e)
        {
            _Application outlookAppObj = base.OutlookAppObj as _Application;
            if (outlookAppObj != null)
            {
                using (FormConfiguration formConfiguration = new FormConfiguration
                {
                    app = outlookAppObj
                })
                {
                    formConfiguration.ShowDialog();
                }
                // As on load, falls back to the first inspector when none is active.
                Microsoft.Office.Interop.Outlook.Inspector inspector = outlookAppObj.ActiveInspector();
                if (inspector == null && outlookAppObj.Inspectors.Count > 0)
                {
                    inspector = outlookAppObj.Inspectors.Item(1);
                }
                if (inspector != null)
                {
                    if ((ADXAddinModule.CurrentInstance as AddinModule).Settings.Disable_Addin)
                    {
                        this.cbSendas.Enabled = false;
                    }
                    else
                    {
                        bool unlicensed = !(ADXAddinModule.CurrentInstance as AddinModule).License.Is_valid();
                        if (unlicensed)
                        {
                            this.cbSendas.Enabled = false;
                        }
                        else
                        {
                            if (inspector.CurrentItem != null)
                            {
                                if (inspector.CurrentItem is MailItem)
                                {
                                    MailItem mailItem = inspector.CurrentItem as MailItem;
                                    string mail_from = "";
                                    UserProperty userProperty = mailItem.UserProperties.Find("Send as", OlUserPropertyType.olText);
                                    if (userProperty != null)
                                    {
                                        mail_from = userProperty.Value.ToString();
                                    }
                                    if (mail_from == "ChangeSender.cMailprofile"){
                                        mail_from = "";
                                    }
                                    // Refilling the list fires SelectedIndexChanged, which may
                                    // write the selected profile's address into "Send as".
                                    this.Fill_Listbox(mail_from);
                                    userProperty = mailItem.UserProperties.Find("Send as", OlUserPropertyType.olText);
                                    if (userProperty == null)
                                    {
                                        mailItem.UserProperties.Add("Send as", OlUserPropertyType.olText, true, OlUserPropertyType.olText);
                                    }
                                    // Writes back the address read before the refill, so after
                                    // this line the property holds that earlier text, which is
                                    // empty when nothing or the type-name text was stored.
                                    mailItem.UserProperties.Item("Send as").Value = mail_from;
                                    SuppressUserPropertyPrinting(mailItem, mailItem.UserProperties.Item("Send as"));
                                }
                            }
                        }
                    }
                }
            }
        }

        private Label label1;

        private ComboBox cbSendas;

        private Button SendAsProperties;

        private ToolTip toolTip1;

        private IContainer components;

        /// <summary>
        /// Lock that serializes log calls made through this form instance.
        /// </summary>
        private object fileLock = new object();
    }

}
