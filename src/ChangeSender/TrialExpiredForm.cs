using System.Drawing;
using System.Windows.Forms;

namespace ChangeSender
{
  /// <summary>
  /// Says that the trial or the licence is no longer valid.
  /// </summary>
  public class TrialExpiredForm : Form
  {
    public TrialExpiredForm()
    {
      Text = "ChangeSender";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterScreen;
      ClientSize = new Size(400, 110);
      Label label1 = new Label();
      label1.Location = new Point(12, 12);
      label1.Size = new Size(376, 50);
      label1.Text = "Your ChangeSender trial period or licence is no longer valid. Please enter a licence code in the ChangeSender configuration.";
      Button btnOK = new Button();
      btnOK.Text = "OK";
      btnOK.DialogResult = DialogResult.OK;
      btnOK.Location = new Point(313, 75);
      Controls.Add(label1);
      Controls.Add(btnOK);
      AcceptButton = btnOK;
    }
  }
}
