/*
 * Builds a fixed-size notice dialog with a single message and an OK button that returns
 * DialogResult.OK.
 */
using System.Drawing;
using System.Windows.Forms;

namespace ChangeSender
{
  /// <summary>
  /// Says that the trial or the licence is no longer valid.
  /// </summary>
  public class TrialExpiredForm : Form
  {
    private Label label1;
    private Button btnOK;

    public TrialExpiredForm()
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
      this.label1.Size = new Size(376, 50);
      this.label1.Text = "Your ChangeSender trial period or licence is no longer valid. Please enter a licence code in the ChangeSender configuration.";
      // 
      // btnOK
      // 
      this.btnOK.Text = "OK";
      this.btnOK.DialogResult = DialogResult.OK;
      this.btnOK.Location = new Point(313, 75);
      // 
      // TrialExpiredForm
      // 
      this.AcceptButton = this.btnOK;
      this.ClientSize = new Size(400, 110);
      this.Controls.Add(this.label1);
      this.Controls.Add(this.btnOK);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Text = "ChangeSender";
      this.ResumeLayout(false);
    }
  }
}
