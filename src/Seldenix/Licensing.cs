using System;
using System.Drawing;
using System.Windows.Forms;

namespace Seldenix
{
  /// <summary>
  /// The licence check with its messages: trial start, the 5-days warning and activation.
  /// </summary>
  public class Licensing : LicensingWithoutUI
  {
    public Licensing(string productcode, Settings_with_Licensing settings) : base(productcode, settings)
    {
    }

    /// <summary>
    /// The first start begins the trial (Init = today). True when the licence or trial is valid.
    /// </summary>
    public bool At_Program_Start()
    {
      if (string.IsNullOrEmpty(Settings.Init)) Settings.Init = DateTime_to_Timestring(DateTime.Today);
      return Is_valid();
    }

    /// <summary>
    /// Warns once, when 5 or fewer trial days are left.
    /// </summary>
    public void Maybe_warn_about_5_days_trial_left()
    {
      if (Licensestate() != 0 || Settings.Warned_about_5_days_left || Trial_days_left() > 5) return;
      MessageBox.Show("The trial period ends in " + Trial_days_left() + " day(s). Please enter a licence code in the configuration.", "Trial period");
      Settings.Warned_about_5_days_left = true;
      Settings.SaveSettings();
    }

    /// <summary>
    /// Asks the user for a licence code and the licence server for an activation. Only a granted
    /// activation is stored.
    /// </summary>
    public bool Activate()
    {
      string code = Ask_for_code();
      if (code == null) return false;
      string[] answer = Ask_license_server("activate", code);
      if (answer == null || answer.Length == 0 || answer[0] == "")
      {
        MessageBox.Show("The activation failed: the licence server did not grant a licence for this code.", "Activation");
        return false;
      }
      Settings.Code = code;
      Settings.Activationcode = answer[0];
      Settings.LicensedUntil = answer.Length > 1 ? answer[1] : "";
      Settings.SaveSettings();
      MessageBox.Show("The licence is activated.", "Activation");
      return true;
    }

    private static string Ask_for_code()
    {
      using (Form f = new Form())
      {
        f.Text = "Enter licence";
        f.FormBorderStyle = FormBorderStyle.FixedDialog;
        f.ClientSize = new Size(340, 90);
        f.StartPosition = FormStartPosition.CenterScreen;
        Label label = new Label() { Text = "Licence code:", Location = new Point(10, 14), AutoSize = true };
        TextBox tbCode = new TextBox() { Name = "tbCode", Location = new Point(100, 11), Width = 228 };
        Button btnOK = new Button() { Text = "OK", DialogResult = DialogResult.OK, Location = new Point(172, 52) };
        Button btnCancel = new Button() { Text = "Cancel", DialogResult = DialogResult.Cancel, Location = new Point(253, 52) };
        f.Controls.AddRange(new Control[] { label, tbCode, btnOK, btnCancel });
        f.AcceptButton = btnOK;
        f.CancelButton = btnCancel;
        if (f.ShowDialog() != DialogResult.OK || tbCode.Text.Trim() == "") return null;
        return tbCode.Text.Trim();
      }
    }
  }
}
