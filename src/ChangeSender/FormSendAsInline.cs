/*
 * Provides an Outlook form region for choosing the sender profile of a mail. The Load handler
 * makes sure settings and a license exist. It disables the combo box when the add-in is disabled
 * or the license is invalid. Otherwise it reads the mail's "Send as" user property and passes it
 * to Fill_Listbox, which lists the matching profiles. Choosing an entry writes that profile's
 * address into "Send as" on the explorer's active inline response. The properties button opens the
 * configuration dialog and then rebuilds the list, and every step logs to a rolling file in the
 * roaming application data folder.
 */
using System;
using System.IO;
using System.Windows.Forms;
using AddinExpress.MSO;
using AddinExpress.OL;
using Seldenix;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using System.Linq;

namespace ChangeSender
{
    public partial class FormSendAsInline : ADXOlForm
    {
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetForegroundWindow();
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetWindowThreadProcessId(IntPtr hWnd, IntPtr ProcessId);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr AttachThreadInput(IntPtr idAttach,
   IntPtr idAttachTo, bool fAttach);
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        private static extern IntPtr GetFocus();
        [System.Runtime.InteropServices.DllImport("user32.dll")]
        public static extern IntPtr SetFocus(IntPtr hWnd);

        /// <summary>
        /// Appends a timestamped line to the log and keeps it near 1000 lines. It renames the log
        /// to .old and recreates an empty log. It then reads the old copy twice: once to count its
        /// lines and once to copy its tail. Finally it deletes .old and writes the new entry at the
        /// end.
        /// </summary>
        public void log(string Comment)
        {
            string filename = "\\ChangeSenderFormSendAsInline.log";
            int numberOfLines = 1000;

            // The lock object belongs to each instance, so it only orders calls made through one
            // form. An IOException anywhere in the rotation drops this entry silently, while other
            // exception types reach the caller.
            lock (fileLock)
            {
                try
                {
                    // get the current log             
                    string datadir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
                    string main_file = datadir + filename;
                    string old_file = main_file + ".old";

                    if (!Directory.Exists(datadir)) { Directory.CreateDirectory(datadir); }
                    // Creating an empty log first lets the File.Move below succeed on the very
                    // first call.
                    if (!File.Exists(main_file)) { File.CreateText(main_file).Close(); }
                    // A leftover .old file is removed first because File.Move fails when its
                    // target already exists.
                    if (File.Exists(old_file)) { File.Delete(old_file); }

                    File.Move(main_file, old_file);
                    File.CreateText(main_file).Close();

                    int totalLines = 0;
                    using (StreamReader r = new StreamReader(old_file))
                    {
                        while (r.ReadLine() != null)
                        {
                            totalLines++;
                        }
                    }

                    // write it again into log                     
                    using (StreamWriter output = File.AppendText(main_file))
                    {
                        int linenumber = 0;
                        using (StreamReader r = new StreamReader(old_file))
                        {
                            string line;
                            while ((line = r.ReadLine()) != null)
                            {
                                // Keeps lines whose index is greater than totalLines -
                                // numberOfLines. With 1200 old lines, indices 201 to 1199 survive
                                // (999 lines), and the new entry makes 1000. With 5 old lines the
                                // bound is -995, so all of them are kept.
                                if (linenumber > (totalLines - numberOfLines))
                                {
                                    output.WriteLine(line);
                                }
                                linenumber++;
                            }
                        }


                        // Both readers are closed by now, so the old copy can be deleted while the
                        // writer is still open.
                        File.Delete(old_file);

                        // and finally add the actual logline at the end
                        output.WriteLine(DateTime.Now + ":" + Comment);
                        output.Flush();
                        output.Close();
                    }
                } catch (IOException)
                {
                    // sharing or locking problems: skip this log line
                    return;
                }
            }
        }

        object fileLock = new object();

        public FormSendAsInline()
        {
            InitializeComponent();
            log("formsendasinline");
        }
        /// <summary>
        /// Rebuilds the combo from the profiles in the settings. A profile is listed when
        /// display_in_options is set or when its address equals the wanted one, so the mail's
        /// current sender appears even if it is hidden from the options. An empty SendAs falls back
        /// to fixedSenderNewEmail. The last listed profile with a matching address ends up
        /// selected.
        /// </summary>
        public void Fill_Listbox(string SendAs)
        {
            log("filllistbox " + SendAs);

            cbSendas.Items.Clear();
            cbSendas.SelectedItem = null;

            string rsa = SendAs;
            if (rsa == "")
            {
                rsa = (ADXAddinModule.CurrentInstance as AddinModule).Settings.fixedSenderNewEmail;
            }

            log(" searching for " + rsa);

            for (int k = 0; k < (ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles.Count; k++)
            {
                cMailprofile profile = ((ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles[k] as cMailprofile);

                if ((profile.display_in_options) || (profile.emailaddress == rsa))
                {
                    int row = cbSendas.Items.Add(profile.combined_string());
                    if (profile.emailaddress == rsa)
                    {
                        // A programmatic selection that changes the index raises
                        // SelectedIndexChanged. When an explorer with an inline response is
                        // active, that handler writes this profile's address to the response.
                        cbSendas.SelectedItem = cbSendas.Items[row];
                        log(" found: " + row);
                    }
                }
            }

            // If no listed profile matched the wanted address, the first list entry is selected
            // instead.
            if ((cbSendas.SelectedItem == null) && (cbSendas.Items.Count > 0))
            {
                cbSendas.SelectedItem = cbSendas.Items[0];
                SendAs = ((ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles[0] as cMailprofile).emailaddress;
            }
            cbSendas.Refresh();
        }

        /// <summary>
        /// On the first load the settings are created and loaded with true, and a license is built
        /// from them. Every load then reloads the settings with false before deciding whether the
        /// combo is usable.
        /// </summary>
        private void FormSendAsInline_Load(object sender, EventArgs e)
        {
            log("formsendasinline/load");

            Height = 0;

            Outlook._Application APP = OutlookAppObj as Outlook._Application;

            // Without an Outlook application object the combo is left neither filled nor switched
            // on or off.
            if (APP == null)
            {
                return;
            }
            else
            {
                log("app not null");
            }

            AddinModule am = (ADXAddinModule.CurrentInstance as AddinModule);
            if (am.Settings == null)
            {
                am.Settings = new cSettings();
                am.Settings.LoadSettings(true);

                am.License = new Seldenix.Licensing("CHGSNDRA", (am.Settings as Seldenix.Settings_with_Licensing));
                if (am.License.At_Program_Start()) { log("licensed"); } else { log("unlicensed"); }
            }
            am.Settings.LoadSettings(false);
            // Creates the license when the settings already existed but no license object did.
            // Here the At_Program_Start result is not logged.
            if (am.License == null)
            {
                am.License = new Seldenix.Licensing("CHGSNDRA", (am.Settings as Seldenix.Settings_with_Licensing));
                am.License.At_Program_Start();
            }

            // A disabled add-in or an invalid license leaves the combo disabled and unfilled.
            if (am.Settings.Disable_Addin)
            {
                cbSendas.Enabled = false;
                return;
            }

            if (!am.License.Is_valid())
            {
                cbSendas.Enabled = false;
                return;
            }
            else
            {
                cbSendas.Enabled = true;
            }


            // Prefers the active inspector and otherwise takes the first open one; the Inspectors
            // collection is 1-based.
            Outlook.Inspector Inspector = APP.ActiveInspector();
            if ((Inspector == null) && (APP.Inspectors.Count > 0))
            {
                Inspector = APP.Inspectors.Item(1);
            }

            // A current item that is not a MailItem leaves the list unfilled. Only a missing
            // inspector or a missing item leads to the default fill.
            if ((Inspector != null) && (Inspector.CurrentItem != null))
            {
                if (Inspector.CurrentItem is Outlook.MailItem)
                {
                    Outlook.MailItem mi = Inspector.CurrentItem as Outlook.MailItem;
                    string rsa = "";


                    Outlook.UserProperty up = mi.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
                    if (up != null)
                    {
                        rsa = up.Value.ToString();
                    }

                    // A stored type name counts as no address, so the list falls back to the
                    // default sender.
                    if (rsa == "ChangeSender.cMailprofile")
                    {
                        //Viele alte Mails 
                        rsa = "";
                    }

                    Fill_Listbox(rsa);
                }
            }
            else
            {
                Fill_Listbox("");
            }

            toolTip1.SetToolTip(SendAsProperties, SendAsProperties.Text);
        }

        /// <summary>
        /// Selects by list position, not by profile index, and ignores positions at or beyond
        /// Count. A changed index also stores that profile's address through SelectedIndexChanged.
        /// </summary>
        public void Select_signature_by_number(int signum)
        {
            if (signum < cbSendas.Items.Count)
            {
                cbSendas.SelectedIndex = signum;
            }
        }

        /// <summary>
        /// Stores the chosen profile's address as "Send as" on the inline reply. The inline reply
        /// has no inspector, so no signature is put in.
        /// </summary>
        private void cbSendas_SelectedIndexChanged(object sender, EventArgs e)
        {
            Outlook._Application APP = OutlookAppObj as Outlook._Application;
            // Only an explorer's inline response is written to. A change made while no explorer is
            // active, or while there is no inline response, stores nothing.
            if (APP == null || cbSendas.SelectedItem == null || APP.ActiveExplorer() == null)
            {
                return;
            }

            cMailprofile chosen = null;
            // Profiles are matched by their combined_string text, and the first equal one wins.
            // Two profiles with the same text therefore both map to the first of them.
            foreach (cMailprofile profile in (ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles)
            {
                if (profile.combined_string() == cbSendas.SelectedItem.ToString())
                {
                    chosen = profile;
                    break;
                }
            }
            Outlook.MailItem mi = APP.ActiveExplorer().ActiveInlineResponse as Outlook.MailItem;
            if (chosen != null && mi != null)
            {
                // The property is created when missing, with AddToFolderFields set to true, before
                // its value is set through Item.
                if (mi.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText) == null)
                {
                    mi.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText, true, Outlook.OlUserPropertyType.olText);
                }
                mi.UserProperties.Item("Send as").Value = chosen.emailaddress;
                log("send as " + chosen.emailaddress);
            }
        }

        /// <summary>
        /// Searches the inspector's popup controls for the one whose Id is 5608 and runs the first
        /// child button whose caption equals name, returning true. Only the first popup with that
        /// Id is searched. Any COM or cast failure is swallowed and reported as false.
        /// </summary>
        private bool InsertSignature_by_pressing_Word_buttons(string name, Outlook.Inspector Inspector)
        {
            try
            {
                foreach (Office.CommandBarControl c in Inspector.CommandBars.FindControls(Office.MsoControlType.msoControlButtonPopup, null, null, null))
                {
                    if (c.Id == 5608)
                    {
                        foreach (Office.CommandBarButton cb in ((Office.CommandBarPopup)c).Controls)
                        {
                            if (cb.Caption == name)
                            {
                                log("inserting the signature via Word commands...");
                                cb.Execute();
                                return true;
                            }
                        }
                        break;
                    }
                }
            }
            catch { }

            return false;
        }

        /// <summary>
        /// Shows the configuration dialog modally and, once it closes, refreshes the list from the
        /// mail in the active or first inspector. Without an inspector it stops right after the
        /// dialog.
        /// </summary>
        private void SendAsProperties_Click(object sender, EventArgs e)
        {
            Outlook._Application APP = OutlookAppObj as Outlook._Application;
            if (APP == null)
            {
                return;
            }

            FormConfiguration f = new FormConfiguration();
            f.app = APP;
            f.ShowDialog();

            Outlook.Inspector Inspector = APP.ActiveInspector();
            if ((Inspector == null) && (APP.Inspectors.Count > 0))
            {
                Inspector = APP.Inspectors.Item(1);
            }

            if (Inspector == null)
            {
                return;
            }

            // The disable and license checks run again after the dialog, and either one failing
            // disables the combo and skips the refill.
            if ((ADXAddinModule.CurrentInstance as AddinModule).Settings.Disable_Addin)
            {
                cbSendas.Enabled = false;
                return;
            }
            else
            {
                if (!(ADXAddinModule.CurrentInstance as AddinModule).License.Is_valid())
                {
                    cbSendas.Enabled = false;
                    return;
                }
            }

            if ((Inspector != null) && (Inspector.CurrentItem != null))
            {
                if (Inspector.CurrentItem is Outlook.MailItem)
                {
                    Outlook.MailItem mi = Inspector.CurrentItem as Outlook.MailItem;

                    string rsa = "";
                    Outlook.UserProperty up = mi.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);

                    if (up != null)
                    {
                        rsa = up.Value.ToString();
                    }

                    // Applies the same type-name rule as the Load handler, so a stored type name
                    // becomes an empty address.
                    if (rsa == "ChangeSender.cMailprofile")
                    {
                        rsa = "";
                    }

                    Fill_Listbox(rsa);

                    // Stores rsa back to the mail as the value it was read with, or as an empty
                    // string when the property was absent or held the type name. The property is
                    // created first if missing, and the true argument adds it to the folder fields.
                    up = mi.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
                    if (up == null)
                    {
                        mi.UserProperties.Add("Send as", Outlook.OlUserPropertyType.olText, true, Outlook.OlUserPropertyType.olText);
                    }
                    mi.UserProperties.Item("Send as").Value = rsa;
                }
            }
        }
    }
}
