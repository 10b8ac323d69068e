using System.Drawing;
using System.Reflection;
using System.Windows.Forms;

namespace ChangeSender
{
  /// <summary>
  /// Name, version, and the info and credit texts of the resources.
  /// </summary>
  public class AboutBox : Form
  {
    public AboutBox()
    {
      Text = "About ChangeSender";
      FormBorderStyle = FormBorderStyle.FixedDialog;
      StartPosition = FormStartPosition.CenterScreen;
      ClientSize = new Size(420, 230);
      Label lblProduct = new Label();
      lblProduct.Location = new Point(12, 12);
      lblProduct.Size = new Size(396, 20);
      lblProduct.Font = new Font(Font, FontStyle.Bold);
      lblProduct.Text = "ChangeSender " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
      Label lblInfo = new Label();
      lblInfo.Location = new Point(12, 40);
      lblInfo.Size = new Size(396, 80);
      lblInfo.Text = Properties.Resources.Info_Box_Text;
      Label lblCredit = new Label();
      lblCredit.Location = new Point(12, 125);
      lblCredit.Size = new Size(396, 60);
      lblCredit.Text = Properties.Resources.Credit_Box_Text;
      Button btnOK = new Button();
      btnOK.Text = "OK";
      btnOK.DialogResult = DialogResult.OK;
      btnOK.Location = new Point(333, 195);
      Controls.Add(lblProduct);
      Controls.Add(lblInfo);
      Controls.Add(lblCredit);
      Controls.Add(btnOK);
      AcceptButton = btnOK;
    }
  }
}
