/*
 * Lets the user edit one mail profile in a dialog. Load copies the profile's values into the
 * controls and enables them according to the three allow flags, and btnOK_Click writes the
 * controls back into the same profile object. Cancel has no handler, so the profile is changed
 * only by OK. A picked Sent Items folder is held in the public ID fields until OK copies them into
 * the profile. The caller must set profile, and any flags, before the form is shown.
 */
using AddinExpress.MSO;
using System;
using System.ComponentModel;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using Seldenix;

namespace ChangeSender
{
    public class FormMailprofile : Form
    {
        /// <summary>
        /// Must be set before the form loads, because Load reads it without a null check; OK writes
        /// back into this same object.
        /// </summary>
        public cMailprofile profile;
        /// <summary>
        /// Load reads these flags once; changing them after the form is shown has no effect.
        /// allow_signature_edit also controls the sent-folder checkbox and button.
        /// </summary>
        public bool allow_address_edit;
        public bool allow_name_edit;
        public bool allow_signature_edit;
        /// <summary>
        /// These hold the entry and store IDs of the profile's folder, or of the one picked in this
        /// session. OK copies them into the profile.
        /// </summary>
        public String sent_items_folder_ID;
        public String sent_items_folder_store_ID;

        public Outlook._Application app;
        /// <summary>
        /// Fetched again on each use from the current add-in module's host application; the as-cast
        /// yields null if the host is not Outlook.
        /// </summary>
        public Outlook._Application OutlookApp
        {
            get
            {
                return ADXAddinModule.CurrentInstance.HostApplication as Outlook._Application;
            }
        }

        private IContainer components;
        private Button btnSentFolder;
        private TextBox tbSentFolderName;
        private CheckBox cbSendFolder;
        private CheckBox cbDoChangeSignature;
        private ComboBox cbSignatures;
        private TextBox tbEmail;
        private TextBox tbName;
        private CheckBox cbShow;
        private Label label2;
        private Label label1;
        private Button btnCancel;
        private Button btnOK;

        public FormMailprofile()
        {
            this.InitializeComponent();
            this.allow_address_edit = true;
            this.allow_name_edit = true;
            this.allow_signature_edit = true;
            this.sent_items_folder_ID = "";
            this.sent_items_folder_store_ID = "";
            this.app = null;
            // Starts disabled; Load enables it only when the folder option is checked and
            // signature editing is allowed.
            this.btnSentFolder.Enabled = false;
        }

        private void FormMailprofile_Load(object sender, EventArgs e)
        {
            this.tbName.Text = this.profile.decorative_name;
            this.tbName.Enabled = this.allow_name_edit;

            this.tbEmail.Text = this.profile.emailaddress;
            this.tbEmail.Enabled = this.allow_address_edit;

            this.cbSendFolder.Enabled = this.allow_signature_edit;

            this.cbShow.Checked = this.profile.display_in_options;

            this.cbSendFolder.Checked = this.profile.change_sent_items_folder;
            this.btnSentFolder.Enabled = (this.cbSendFolder.Checked && this.allow_signature_edit);
            // The profile's folder IDs are copied only when the option is on; otherwise the fields
            // keep the empty strings set in the constructor.
            if (this.cbSendFolder.Checked)
            {
                this.tbSentFolderName.Text = this.profile.sent_items_folder;
                this.sent_items_folder_ID = this.profile.sent_items_folder_ID;
                this.sent_items_folder_store_ID = this.profile.sent_items_folder_store_ID;
            }
            else
            {
                this.tbSentFolderName.Text = "";
            }


            if (!this.allow_signature_edit)
            {
                this.cbSignatures.Enabled = false;
                this.cbDoChangeSignature.Enabled = false;
            }
            else
            {
                string[] signatures = Signature_Utilities.SignatureList();
                // A null list disables both signature controls, so OK then keeps the profile's
                // signature.
                if (signatures == null)
                {
                    this.cbSignatures.Enabled = false;
                    this.cbDoChangeSignature.Enabled = false;
                }
                else
                {
                    this.cbSignatures.Items.AddRange(signatures);
                    // An empty profile signature means the signature is not changed, so the box
                    // starts unchecked and the list disabled.
                    this.cbDoChangeSignature.Checked = (this.profile.signature != "");
                    this.cbSignatures.Enabled = this.cbDoChangeSignature.Checked;
                    // Preselecting the first entry keeps SelectedItem non-null if the user ticks
                    // the box later, which OK relies on.
                    this.cbSignatures.SelectedIndex = 0;
                    if (this.cbSignatures.Enabled)
                    {
                        // Exact string match against the stored name; with no match the first
                        // entry stays selected. The return ends Load, which is safe only because
                        // this is its last step.
                        for (int i = 0; i < this.cbSignatures.Items.Count; i++)
                        {
                            if (this.cbSignatures.Items[i].ToString() == this.profile.signature)
                            {
                                this.cbSignatures.SelectedIndex = i;
                                return;
                            }
                        }
                    }
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            this.profile.decorative_name = this.tbName.Text;
            this.profile.emailaddress = this.tbEmail.Text;
            this.profile.display_in_options = this.cbShow.Checked;
            // With the box checked, the chosen name is saved; unchecked but enabled, the signature
            // is cleared. When the box is disabled (editing not allowed or no signature list), the
            // profile's signature is kept as it was.
            if (this.cbDoChangeSignature.Checked)
            {
                this.profile.signature = this.cbSignatures.SelectedItem.ToString();
            }
            else if (this.cbDoChangeSignature.Enabled)
            {
                this.profile.signature = "";
            }
            this.profile.change_sent_items_folder = this.cbSendFolder.Checked;
            // Turning the option off clears the name and both IDs, so no stale folder stays in the
            // profile.
            if (!this.profile.change_sent_items_folder)
            {
                this.profile.sent_items_folder = "";
                this.profile.sent_items_folder_ID = "";
                this.profile.sent_items_folder_store_ID = "";
            }
            else
            {
                this.profile.sent_items_folder = this.tbSentFolderName.Text;
                this.profile.sent_items_folder_ID = this.sent_items_folder_ID;
                this.profile.sent_items_folder_store_ID = this.sent_items_folder_store_ID;
            }
        }

        private void cbDoChangeSignature_CheckedChanged(object sender, EventArgs e)
        {
            this.cbSignatures.Enabled = this.cbDoChangeSignature.Checked;
        }

        private void cbSendFolder_CheckedChanged(object sender, EventArgs e)
        {
            this.btnSentFolder.Enabled = this.cbSendFolder.Checked;
        }

        private void btnSentFolder_Click(object sender, EventArgs e)
        {
            // PickFolder shows Outlook's folder chooser; on cancel it returns null, and the
            // previous choice and text are kept.
            Outlook.MAPIFolder folder = this.OutlookApp.Session.PickFolder();
            if (folder != null)
            {
                this.sent_items_folder_ID = folder.EntryID;
                this.sent_items_folder_store_ID = folder.StoreID;
                this.tbSentFolderName.Text = folder.Name;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout, applied from the form's resources. It wires Load, the OK click, both
        /// CheckedChanged handlers and the folder button; Cancel only sets DialogResult.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormMailprofile));
            this.btnSentFolder = new Button();
            this.tbSentFolderName = new TextBox();
            this.cbSendFolder = new CheckBox();
            this.cbDoChangeSignature = new CheckBox();
            this.cbSignatures = new ComboBox();
            this.tbEmail = new TextBox();
            this.tbName = new TextBox();
            this.cbShow = new CheckBox();
            this.label2 = new Label();
            this.label1 = new Label();
            this.btnCancel = new Button();
            this.btnOK = new Button();
            base.SuspendLayout();
            resources.ApplyResources(this.btnSentFolder, "btnSentFolder");
            this.btnSentFolder.Name = "btnSentFolder";
            this.btnSentFolder.UseVisualStyleBackColor = true;
            this.btnSentFolder.Click += new EventHandler(this.btnSentFolder_Click);
            resources.ApplyResources(this.tbSentFolderName, "tbSentFolderName");
            this.tbSentFolderName.Name = "tbSentFolderName";
            this.tbSentFolderName.ReadOnly = true;
            resources.ApplyResources(this.cbSendFolder, "cbSendFolder");
            this.cbSendFolder.Name = "cbSendFolder";
            this.cbSendFolder.UseVisualStyleBackColor = true;
            this.cbSendFolder.CheckedChanged += new EventHandler(this.cbSendFolder_CheckedChanged);
            resources.ApplyResources(this.cbDoChangeSignature, "cbDoChangeSignature");
            this.cbDoChangeSignature.Name = "cbDoChangeSignature";
            this.cbDoChangeSignature.UseVisualStyleBackColor = true;
            this.cbDoChangeSignature.CheckedChanged += new EventHandler(this.cbDoChangeSignature_CheckedChanged);
            this.cbSignatures.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbSignatures.FormattingEnabled = true;
            resources.ApplyResources(this.cbSignatures, "cbSignatures");
            this.cbSignatures.Name = "cbSignatures";
            resources.ApplyResources(this.tbEmail, "tbEmail");
            this.tbEmail.Name = "tbEmail";
            resources.ApplyResources(this.tbName, "tbName");
            this.tbName.Name = "tbName";
            resources.ApplyResources(this.cbShow, "cbShow");
            this.cbShow.Name = "cbShow";
            this.cbShow.UseVisualStyleBackColor = true;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.btnCancel.DialogResult = DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnOK.DialogResult = DialogResult.OK;
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.Name = "btnOK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            resources.ApplyResources(this, "$this");
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.btnSentFolder);
            base.Controls.Add(this.tbSentFolderName);
            base.Controls.Add(this.cbSendFolder);
            base.Controls.Add(this.cbDoChangeSignature);
            base.Controls.Add(this.cbSignatures);
            base.Controls.Add(this.tbEmail);
            base.Controls.Add(this.tbName);
            base.Controls.Add(this.cbShow);
            base.Controls.Add(this.label2);
            base.Controls.Add(this.label1);
            base.Controls.Add(this.btnCancel);
            base.Controls.Add(this.btnOK);
            base.Name = "FormMailprofile";
            base.Load += new EventHandler(this.FormMailprofile_Load);
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
