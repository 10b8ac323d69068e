/*
 * Edits the restriction settings of the cChangeSenderAdminConfig held in currentconfig. On Load,
 * the checkbox and three drop-down lists are filled from the config's mail profiles, and the
 * stored addresses are preselected. On OK, the selections are read back into that same object.
 * Cancel only closes the form, so the object stays as it was.
 */
using System;
using System.Windows.Forms;
using ChangeSender;
using ChangeSenderAdminConfig;

namespace ConfigChangeSender
{
    /// <summary>
    /// Lets the administrator set what a config restricts: whether users may add and remove
    /// profiles, the default address (one of the profiles), and the fixed senders for replies and
    /// for new mail (the first entry, empty, for the automatic choice). OK writes them into
    /// currentconfig.
    /// </summary>
    public class FormRestrictions : Form
    {
        /// <summary>
        /// Must be assigned before the form is shown, because Load reads from it and OK writes back
        /// into this same object.
        /// </summary>
        public cChangeSenderAdminConfig currentconfig;

        private System.ComponentModel.IContainer components = null;
        private CheckBox cbAllowProfileEdit;
        private Label label1;
        private Label label2;
        private Label label3;
        private ComboBox cbDefaultEmail;
        private ComboBox cbFixedSender;
        private ComboBox cbFixedSenderNewEmail;
        private Button btnOK;
        private Button btnCancel;

        public FormRestrictions()
        {
            InitializeComponent();
        }

        private void FormRestrictions_Load(object sender, EventArgs e)
        {
            cbAllowProfileEdit.Checked = currentconfig.allowProfileEdit;
            Fill(cbDefaultEmail, currentconfig.default_email, false);
            Fill(cbFixedSender, currentconfig.fixedSender, true);
            Fill(cbFixedSenderNewEmail, currentconfig.fixedSenderNewEmail, true);
        }

        // The profiles' addresses, after "(automatic)", standing for "", where automatic is set.
        // The given address is selected, else the first entry.
        private void Fill(ComboBox combo, string address, bool automatic)
        {
            combo.Items.Clear();
            if (automatic) combo.Items.Add("(automatic)");
            foreach (cMailprofile p in currentconfig.Mailprofiles)
            {
                int index = combo.Items.Add(p.emailaddress);
                // If two profiles share the address, the later one stays selected.
                if (p.emailaddress == address) combo.SelectedIndex = index;
            }
            // An address that no profile has falls back to index 0. That index is "(automatic)"
            // when automatic is set, else the first profile. With no profiles and no automatic
            // entry, nothing is selected.
            if (combo.SelectedIndex < 0 && combo.Items.Count > 0) combo.SelectedIndex = 0;
        }

        private static string Address(ComboBox combo, bool automatic)
        {
            // In a list with the automatic entry, index 0 maps back to "". For example, automatic
            // with index 2 gives the second profile's address, and no selection (-1) gives "" in
            // both kinds of list.
            return combo.SelectedIndex >= (automatic ? 1 : 0) ? combo.SelectedItem.ToString() : "";
        }

        /// <summary>
        /// btnOK carries DialogResult.OK, so the form closes after this handler has copied the
        /// values.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            currentconfig.allowProfileEdit = cbAllowProfileEdit.Checked;
            currentconfig.default_email = Address(cbDefaultEmail, false);
            currentconfig.fixedSender = Address(cbFixedSender, true);
            currentconfig.fixedSenderNewEmail = Address(cbFixedSenderNewEmail, true);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.cbAllowProfileEdit = new CheckBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.cbDefaultEmail = new ComboBox();
            this.cbFixedSender = new ComboBox();
            this.cbFixedSenderNewEmail = new ComboBox();
            this.btnOK = new Button();
            this.btnCancel = new Button();
            this.SuspendLayout();
            // 
            // cbAllowProfileEdit
            // 
            this.cbAllowProfileEdit.AutoSize = true;
            this.cbAllowProfileEdit.Location = new System.Drawing.Point(12, 12);
            this.cbAllowProfileEdit.Name = "cbAllowProfileEdit";
            this.cbAllowProfileEdit.TabIndex = 0;
            this.cbAllowProfileEdit.Text = "Users may add and remove profiles";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(12, 46);
            this.label1.Name = "label1";
            this.label1.Text = "Default address:";
            // 
            // cbDefaultEmail
            // 
            this.cbDefaultEmail.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbDefaultEmail.Location = new System.Drawing.Point(180, 43);
            this.cbDefaultEmail.Name = "cbDefaultEmail";
            this.cbDefaultEmail.Size = new System.Drawing.Size(240, 21);
            this.cbDefaultEmail.TabIndex = 1;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 78);
            this.label2.Name = "label2";
            this.label2.Text = "Fixed sender for replies:";
            // 
            // cbFixedSender
            // 
            this.cbFixedSender.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbFixedSender.Location = new System.Drawing.Point(180, 75);
            this.cbFixedSender.Name = "cbFixedSender";
            this.cbFixedSender.Size = new System.Drawing.Size(240, 21);
            this.cbFixedSender.TabIndex = 2;
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 110);
            this.label3.Name = "label3";
            this.label3.Text = "Fixed sender for new mail:";
            // 
            // cbFixedSenderNewEmail
            // 
            this.cbFixedSenderNewEmail.DropDownStyle = ComboBoxStyle.DropDownList;
            this.cbFixedSenderNewEmail.Location = new System.Drawing.Point(180, 107);
            this.cbFixedSenderNewEmail.Name = "cbFixedSenderNewEmail";
            this.cbFixedSenderNewEmail.Size = new System.Drawing.Size(240, 21);
            this.cbFixedSenderNewEmail.TabIndex = 3;
            // 
            // btnOK
            // 
            this.btnOK.DialogResult = DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(264, 148);
            this.btnOK.Name = "btnOK";
            this.btnOK.TabIndex = 4;
            this.btnOK.Text = "OK";
            this.btnOK.Click += new EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.DialogResult = DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(345, 148);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.TabIndex = 5;
            this.btnCancel.Text = "Cancel";
            // 
            // FormRestrictions
            // 
            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(432, 183);
            this.Controls.Add(this.cbAllowProfileEdit);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbDefaultEmail);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.cbFixedSender);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.cbFixedSenderNewEmail);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.btnCancel);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.Name = "FormRestrictions";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "ChangeSender restrictions";
            this.Load += new EventHandler(this.FormRestrictions_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
