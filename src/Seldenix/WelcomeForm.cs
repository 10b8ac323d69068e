using System.Drawing;
using System.Windows.Forms;

namespace Seldenix.Windows.Forms
{
  /// <summary>
  /// Shown on the first start: sending under another address needs the server component.
  /// </summary>
  public class WelcomeForm : Form
  {
    public WelcomeForm()
    {
      Text = "Welcome to ChangeSender";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterScreen;
      ClientSize = new Size(420, 130);
      Label label1 = new Label();
      label1.Location = new Point(12, 12);
      label1.Size = new Size(396, 70);
      label1.Text = "ChangeSender sends your mail under the sender profiles you choose. Sending under another address needs the ChangeSender server component on your mail server; please ask your administrator to install it.";
      Button btnOK = new Button();
      btnOK.Text = "OK";
      btnOK.DialogResult = DialogResult.OK;
      btnOK.Location = new Point(333, 95);
      Controls.Add(label1);
      Controls.Add(btnOK);
      AcceptButton = btnOK;
    }
  }
}
