/*
 * A fixed dialog holding one message and an OK button that closes it with DialogResult.OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace Seldenix.Windows.Forms
{
  /// <summary>
  /// Shown on the first start: sending under another address needs the server component.
  /// </summary>
  public class WelcomeForm : Form
  {
    private Label label1;
    private Button btnOK;

    public WelcomeForm()
    {
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      this.label1 = new Label();
      this.btnOK = new Button();
      this.SuspendLayout();
      // 
      // label1
      // 
      this.label1.Location = new Point(12, 12);
      this.label1.Size = new Size(396, 70);
      this.label1.Text = "ChangeSender sends your mail under the sender profiles you choose. Sending under another address needs the ChangeSender server component on your mail server; please ask your administrator to install it.";
      // 
      // btnOK
      // 
      this.btnOK.Text = "OK";
      this.btnOK.DialogResult = DialogResult.OK;
      this.btnOK.Location = new Point(333, 95);
      // 
      // WelcomeForm
      // 
      this.AcceptButton = this.btnOK;
      this.ClientSize = new Size(420, 130);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.btnOK);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Text = "Welcome to ChangeSender";
      this.ResumeLayout(false);
    }
  }
}
