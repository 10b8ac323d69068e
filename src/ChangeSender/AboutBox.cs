/*
 * Builds a fixed-size dialog that shows the product name with the executing assembly's version,
 * two resource texts, and an OK button that closes it with DialogResult.OK.
 */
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
    private Label lblProduct;
    private Label lblInfo;
    private Label lblCredit;
    private Button btnOK;

    public AboutBox()
    {
      InitializeComponent();
    }

    private void InitializeComponent()
    {
      this.lblProduct = new Label();
      this.lblInfo = new Label();
      this.lblCredit = new Label();
      this.btnOK = new Button();
      this.SuspendLayout();
      // 
      // lblProduct
      // 
      this.lblProduct.Location = new Point(12, 12);
      this.lblProduct.Size = new Size(396, 20);
      this.lblProduct.Font = new Font(this.Font, FontStyle.Bold);
      this.lblProduct.Text = "ChangeSender " + Assembly.GetExecutingAssembly().GetName().Version.ToString();
      // 
      // lblInfo
      // 
      this.lblInfo.Location = new Point(12, 40);
      this.lblInfo.Size = new Size(396, 80);
      this.lblInfo.Text = Properties.Resources.Info_Box_Text;
      // 
      // lblCredit
      // 
      this.lblCredit.Location = new Point(12, 125);
      this.lblCredit.Size = new Size(396, 60);
      this.lblCredit.Text = Properties.Resources.Credit_Box_Text;
      // 
      // btnOK
      // 
      this.btnOK.Text = "OK";
      this.btnOK.DialogResult = DialogResult.OK;
      this.btnOK.Location = new Point(333, 195);
      // 
      // AboutBox
      // 
      this.AcceptButton = this.btnOK;
      this.ClientSize = new Size(420, 230);
      this.Controls.Add(this.lblProduct);
      this.Controls.Add(this.lblInfo);
      this.Controls.Add(this.lblCredit);
      this.Controls.Add(this.btnOK);
      this.FormBorderStyle = FormBorderStyle.FixedDialog;
      this.StartPosition = FormStartPosition.CenterScreen;
      this.Text = "About ChangeSender";
      this.ResumeLayout(false);
    }
  }
}
