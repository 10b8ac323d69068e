/*
 * Prompts the user to import a configuration file. The import button opens a file dialog preset to
 * a name built from the configuration's default email, then hands the chosen path to
 * currentconfig.Import_from_Cfg. A successful import closes the form with DialogResult.OK. Cancel
 * closes it with DialogResult.Cancel, so the caller can tell the two outcomes apart. currentconfig
 * must be set before import is clicked.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ChangeSenderAdminConfig;

namespace ChangeSender
{
    public class FormNeedCFG : Form
    {
        /// <summary>
        /// Supplies the suggested file name and receives the imported settings.
        /// </summary>
        public cChangeSenderAdminConfig currentconfig;

        private IContainer components;
        private Label label1;
        private Label label2;
        private Button btnImport;
        private Button btnCancel;

        public FormNeedCFG()
        {
            InitializeComponent();
        }

        private void btnImport_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Filter = "cfg files (*.cfg)|*.cfg";
            ofd.FilterIndex = 2;
            ofd.RestoreDirectory = true;
            ofd.FileName = currentconfig.default_email + ".cfg";

            if (ofd.ShowDialog() == DialogResult.OK)
            {
                // A failed import leaves the form open, so the user can pick another file or
                // cancel.
                if (currentconfig.Import_from_Cfg(ofd.FileName))
                {
                    DialogResult = DialogResult.OK;
                    Close();
                }
            }
            ofd.Dispose();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(FormNeedCFG));
            label1 = new Label();
            label2 = new Label();
            btnImport = new Button();
            btnCancel = new Button();
            SuspendLayout();
            label1.AccessibleDescription = null;
            label1.AccessibleName = null;
            resources.ApplyResources(label1, "label1");
            label1.Font = null;
            label1.Name = "label1";
            label2.AccessibleDescription = null;
            label2.AccessibleName = null;
            resources.ApplyResources(label2, "label2");
            label2.Font = null;
            label2.Name = "label2";
            btnImport.AccessibleDescription = null;
            btnImport.AccessibleName = null;
            resources.ApplyResources(btnImport, "btnImport");
            btnImport.BackgroundImage = null;
            btnImport.Font = null;
            btnImport.Name = "btnImport";
            btnImport.UseVisualStyleBackColor = true;
            btnImport.Click += new EventHandler(btnImport_Click);
            btnCancel.AccessibleDescription = null;
            btnCancel.AccessibleName = null;
            resources.ApplyResources(btnCancel, "btnCancel");
            btnCancel.BackgroundImage = null;
            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Font = null;
            btnCancel.Name = "btnCancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += new EventHandler(btnCancel_Click);
            AccessibleDescription = null;
            AccessibleName = null;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            BackgroundImage = null;
            Controls.Add(btnCancel);
            Controls.Add(btnImport);
            Controls.Add(label2);
            Controls.Add(label1);
            Font = null;
            Name = "FormNeedCFG";
            ResumeLayout(false);
        }
    }
}
