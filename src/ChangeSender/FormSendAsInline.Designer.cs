namespace ChangeSender
{
    partial class FormSendAsInline
    {
        private System.ComponentModel.IContainer components = null;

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
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormSendAsInline));
            this.SendAsProperties = new System.Windows.Forms.Button();
            this.cbSendas = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.toolTip1 = new System.Windows.Forms.ToolTip(this.components);
            this.SuspendLayout();
            // 
            // SendAsProperties
            // 
            resources.ApplyResources(this.SendAsProperties, "SendAsProperties");
            this.SendAsProperties.ForeColor = System.Drawing.SystemColors.ActiveCaption;
            this.SendAsProperties.Name = "SendAsProperties";
            this.SendAsProperties.UseVisualStyleBackColor = true;
            this.SendAsProperties.Click += new System.EventHandler(this.SendAsProperties_Click);
            // 
            // cbSendas
            // 
            this.cbSendas.FormattingEnabled = true;
            resources.ApplyResources(this.cbSendas, "cbSendas");
            this.cbSendas.Name = "cbSendas";
            this.cbSendas.SelectedIndexChanged += new System.EventHandler(this.cbSendas_SelectedIndexChanged);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // FormSendAsInline
            // 
            this.BackColor = System.Drawing.SystemColors.GradientActiveCaption;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.SendAsProperties);
            this.Controls.Add(this.cbSendas);
            this.Controls.Add(this.label1);
            this.Name = "FormSendAsInline";
            this.Load += new System.EventHandler(this.FormSendAsInline_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button SendAsProperties;
        private System.Windows.Forms.ComboBox cbSendas;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.ToolTip toolTip1;
    }
}
