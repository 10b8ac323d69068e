/*
 * Shows, in an Outlook form region, the address stored in the "Sent as" user property of the mail
 * open in the active inspector. The form stays at height 0 and grows to 42 only when that property
 * exists, which reveals the "Sent as:" label and the address. A missing application or inspector,
 * a disabled add-in, an invalid license, a missing item or a non-mail item keep it collapsed.
 */
using System;
using System.Windows.Forms;
using AddinExpress.MSO;
using AddinExpress.OL;
using Seldenix;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;

namespace ChangeSender
{
    public class FormSentAs : ADXOlForm
    {
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label lblAddress;

        public FormSentAs()
        {
            InitializeComponent();
        }

        private void FormSentAs_Load(object sender, EventArgs e)
        {
            Height = 0;
            // prevent crashes on Outlook exit
            Outlook._Application APP = OutlookAppObj as Outlook._Application;
            if (APP == null)
            {
                return;
            }
            if (APP.ActiveInspector() == null)
            {
                return;
            }

            if ((ADXAddinModule.CurrentInstance as AddinModule).Settings.Disable_Addin) { Height = 0; return; }

            if (!(ADXAddinModule.CurrentInstance as AddinModule).License.Is_valid())
            {
                Height = 0;
                return;
            }

            if (APP.ActiveInspector().CurrentItem != null) 
            { 
                Height = 0;

                if (APP.ActiveInspector().CurrentItem is Outlook.MailItem)
                {
                    Outlook.MailItem mi = APP.ActiveInspector().CurrentItem as Outlook.MailItem;

                    // The "(default)" value is never displayed, because the label is only set when
                    // the property is found.
                    string rsa = "(default)";
                    Outlook.UserProperty up = null;
                    try 
                    { 
                        // A failing Find is treated like an absent property, so the region stays
                        // collapsed.
                        up = mi.UserProperties.Find("Sent as", Outlook.OlUserPropertyType.olText); 
                    } catch { up = null; }

                    if (up != null) 
                    {
                        rsa = up.Value.ToString();
                        lblAddress.Text = rsa;
                        // 42 is tall enough for the label row placed at y 13 in
                        // InitializeComponent.
                        Height = 42;
                    }
                }
            }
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
            this.label1 = new System.Windows.Forms.Label();
            this.lblAddress = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(0, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(46, 13);
            this.label1.TabIndex = 0;
            this.label1.Text = "Sent as:";
            // 
            // lblAddress
            // 
            this.lblAddress.AutoSize = true;
            this.lblAddress.Location = new System.Drawing.Point(62, 13);
            this.lblAddress.Name = "lblAddress";
            this.lblAddress.Size = new System.Drawing.Size(19, 13);
            this.lblAddress.TabIndex = 1;
            this.lblAddress.Text = "<>";
            // 
            // FormSentAs
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.ClientSize = new System.Drawing.Size(656, 52);
            this.Controls.Add(this.lblAddress);
            this.Controls.Add(this.label1);
            this.Location = new System.Drawing.Point(0, 0);
            this.Name = "FormSentAs";
            this.Text = "FormSentAs";
            this.Load += new System.EventHandler(this.FormSentAs_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
