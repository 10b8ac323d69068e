/*
 * Loads, checks and saves one user's sender settings and licence data. SaveSettings writes every
 * field to ChangeSender.config in AppData with a validation code built from Base26 values, and
 * stores the licence ID in the current user's registry. LoadSettings reads the file once per
 * instance and rebuilds the same code. If either the code or the registry ID disagrees, it resets
 * the licence and the profiles. It then fills gaps from an admin .cfg file, or from the user, and
 * ends by calling SaveSettings. log keeps a rolling text log.
 */
namespace ChangeSender {
  using Seldenix.Windows.Forms;
  using System.IO;
  using System;
  using System.Collections;
  using System.Runtime.InteropServices;
  using System.Windows.Forms;
  using System.DirectoryServices;
  using Microsoft.Win32;

  // Settings Class for ChangeSender
  public class cSettings : Seldenix.Settings_with_Licensing {
    
    /// <summary>
    /// Saved as profile/version. A file without this value counts as version 1, and LoadSettings
    /// then leaves both new-email terms out of the check.
    /// </summary>
    private const int Config_file_version = 2;

    /// <summary>
    /// Marker file placed beside the add-in assembly. If it exists, Hide_Addin defaults to true
    /// whenever the config holds no stored value for it.
    /// </summary>
    private const string EnableDisableFilename =@"DisableAddInForNewUsers.cfg";
    /// <summary>
    /// Holds cMailprofile objects; both load and save cast every element to that type.
    /// </summary>
    public System.Collections.ArrayList Profiles;
    /// <summary>
    /// An empty string means no fixed sender, which the configuration dialog shows as the automatic
    /// option.
    /// </summary>
    public string fixedSender;
    public string fixedSenderNewEmail;
    public bool Admin_allowProfileEdit;
    public string Admin_default_email;
    public string Admin_fixedSender;
    public string Admin_fixedSenderNewEmail;
    /// <summary>
    /// Never written by SaveSettings, so it only holds what the current run sets.
    /// </summary>
    public bool Disable_Addin;
    public string Last_Validation;
    public bool Work_without_AD_connection;
    public bool Warned_user_about_server_component;
    /// <summary>
    /// Makes LoadSettings read the file only once per instance unless ignore_cache is true.
    /// </summary>
    private bool already_loaded;
    /// <summary>
    /// Not saved. It is taken from Admin_default_email or from a .cfg file name, and it names the
    /// per-address admin file.
    /// </summary>
    public string own_emailaddress;
    public string own_full_name;
    public bool autoselect_signatures;
    /// <summary>
    /// Saved and loaded, but not part of the validation code.
    /// </summary>
    public bool Hide_Addin;

    public void log(string Comment) {
      string Logname = "\\SeldenixConfig.log";
      int maxLines = 1000;
      lock (fileLock) {
        try {
          string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
          string Filepath = appDataPath + Logname;
          string tempFilepath = Filepath + ".old";
          if (!Directory.Exists(appDataPath)) {
            Directory.CreateDirectory(appDataPath);
          }
          if (!File.Exists(Filepath)) {
            File.CreateText(Filepath).Close();
          }
          if (File.Exists(tempFilepath)) {
            File.Delete(tempFilepath);
          }
          System.Threading.Thread.Sleep(100);
          File.Move(Filepath, tempFilepath);
          File.CreateText(Filepath).Close();
          // The first pass counts the lines, so the second pass knows where the newest 999 begin.
          int countLines = 0;
          using (StreamReader sr = new StreamReader(tempFilepath)) {
            while (sr.ReadLine() != null) countLines++;
          }
          using (StreamWriter sw = File.AppendText(Filepath)) {
            int lineCounter = 0;
            using (StreamReader sr = new StreamReader(tempFilepath)) {
              string line;
              while ((line = sr.ReadLine()) != null) {
                if (lineCounter > (countLines - maxLines)) sw.WriteLine(line);
                lineCounter++;
              }
            }
            File.Delete(tempFilepath);
            sw.WriteLine(DateTime.Now.ToString() + ":" + Comment);
            sw.Flush();
            sw.Close();
          }
        } catch (IOException) {
          return;
        }
      }
    }

    /// <summary>
    /// Defaults for a user without a config; autoselect_signatures starts true, which matches the
    /// default LoadSettings uses.
    /// </summary>
    public cSettings() {
      this.fixedSender = "";
      this.fixedSenderNewEmail = "";
      this.Profiles = new ArrayList();
      this.Warned_user_about_server_component = false;
      this.Hide_Addin = false;
      this.already_loaded = false;
      this.autoselect_signatures = true;
    }

    private Object fileLock = new Object();
    public override void SaveSettings() {
      System.GC.Collect();
      string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
      string Filepath = appDataPath + @"\ChangeSender.config";

      // LoadSettings rebuilds this value and compares it with the stored one. Every term added
      // here, including the conditional words, must be added there under the same conditions.
      // Otherwise every saved file fails the check, and its licence and profiles are reset.
      Base26Calculations.Base26 validationCode =
        new Base26Calculations.Base26(this.ID) +
        new Base26Calculations.Base26(this.Code) +
        new Base26Calculations.Base26(this.Init) +
        new Base26Calculations.Base26(this.Activationcode) +
        new Base26Calculations.Base26(this.LicensedUntil);
      validationCode += new Base26Calculations.Base26(this.fixedSender);
      validationCode += new Base26Calculations.Base26(this.fixedSenderNewEmail);
      validationCode += new Base26Calculations.Base26(this.Last_Validation);
      for (int i = 0; i < this.Profiles.Count; i++) {
        cMailprofile p = this.Profiles[i] as cMailprofile;
        validationCode += new Base26Calculations.Base26(p.emailaddress);
        validationCode += new Base26Calculations.Base26(p.decorative_name);
        if (p.from_AD) validationCode += new Base26Calculations.Base26("FROMAD");
        if (p.display_in_options) validationCode += new Base26Calculations.Base26("DISPLAY");
      }
      if (Warned_user_about_server_component) validationCode += new Base26Calculations.Base26("WARNED");
      // These flags are inverted: the words are added when Warned_about_5_days_left or
      // autoselect_signatures is false.
      if (Warned_about_5_days_left == false) validationCode += new Base26Calculations.Base26("NOFIFE");
      if (Admin_allowProfileEdit == true) validationCode += new Base26Calculations.Base26("ALLOWPE");
      validationCode += new Base26Calculations.Base26(this.Admin_default_email);
      validationCode += new Base26Calculations.Base26(this.Admin_fixedSender);
      validationCode += new Base26Calculations.Base26(this.Admin_fixedSenderNewEmail);
      if (this.autoselect_signatures == false) validationCode += new Base26Calculations.Base26("AUTOSIG");
        symeDor.symeDor_File cfile = new symeDor.symeDor_File();
      cfile.SetValue("profile", "version", cSettings.Config_file_version);
      cfile.SetValue("License", "ID", this.ID);
      cfile.SetValue("License", "Code", this.Code);
      cfile.SetValue("License", "Init", this.Init);
      cfile.SetValue("License", "Activationcode", this.Activationcode);
      cfile.SetValue("License", "LicensedUntil", this.LicensedUntil);
      cfile.SetValue("config", "fixedSender", this.fixedSender);
      cfile.SetValue("config", "fixedSenderNewEmail", this.fixedSenderNewEmail);
      cfile.SetValue("config", "LV", this.Last_Validation);
      cfile.SetValue("config", "Warned_user_about_server_component", this.Warned_user_about_server_component);
      cfile.SetValue("config", "Warned_about_5_days_left", this.Warned_about_5_days_left);
      
      // Changed parameters for administrators
      cfile.SetValue("config", "Work_without_AD_connection", Work_without_AD_connection);

      // nProfiles tells LoadSettings how many indexed entries write_to_xml produced.
      cfile.SetValue("config", "nProfiles", this.Profiles.Count);
      for (int i = 0; i < this.Profiles.Count; i++) {
        (this.Profiles[i] as cMailprofile).write_to_xml(cfile, "config", i);
      }
      cfile.SetValue("config", "Admin_allowProfileEdit", this.Admin_allowProfileEdit);
      cfile.SetValue("config", "Admin_default_email", this.Admin_default_email);
      cfile.SetValue("config", "Admin_fixedSender", this.Admin_fixedSender);
      cfile.SetValue("config", "Admin_fixedSenderNewEmail", this.Admin_fixedSenderNewEmail);

      cfile.SetValue("config", "autoselect_signatures", this.autoselect_signatures);

      cfile.SetValue("config", "Hide_Addin", this.Hide_Addin);

      string vc = validationCode.ToString();
      cfile.SetValue("config", "validationcode", vc);

      // Deleting and writing under the static cfg_fileLock keeps a LoadSettings read in this
      // process, which takes the same lock, from falling between the two steps.
      lock (cfg_fileLock) {
        if (File.Exists(Filepath)) {
          File.Delete(Filepath);
        }
        cfile.Write_to_file(Filepath);
      }

      // The value is named after the user; LoadSettings compares the file's ID with it.
      RegistryKey rw = Registry.CurrentUser.OpenSubKey("Software", true).CreateSubKey("SeldenixCSC");
      rw.SetValue(Environment.UserName, this.ID);
      rw.Close();

    }
    /// <summary>
    /// Later calls without ignore_cache skip the file and the check, and start at the welcome step.
    /// </summary>
    public override void LoadSettings(bool ignore_cache) {
      ChangeSenderAdminConfig.cChangeSenderAdminConfig admin_Config;
      if (already_loaded == false || ignore_cache == true) {
        already_loaded = true;

        string appDataPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
        string Filepath = appDataPath + @"\ChangeSender.config";

        // try to load configuration from AppData-Path first
        if (!File.Exists(Filepath)) Filepath = Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData) + @"\ChangeSender.config";
        log("LoadSettings from " + Filepath);
        symeDor.symeDor_File cfile = new symeDor.symeDor_File();
        int count_read_retries = 0;
        bool read_ok = false;
        // Makes up to four attempts, 100 ms apart. If all fail, cfile stays empty and every
        // GetValue below returns its default.
        while (read_ok == false && count_read_retries < 4) {
          lock (cfg_fileLock) {
            read_ok = cfile.Read_from_file(Filepath);
          };
          if (read_ok == false) {
            System.Threading.Thread.Sleep(100);
            ++count_read_retries;
          }
        }

        int read_version = cfile.GetValue("profile", "version", 1);


        this.ID = cfile.GetValue("License", "ID", "");
        this.Code = cfile.GetValue("License", "Code", "");
        this.Init = cfile.GetValue("License", "Init", "");
        this.Activationcode = cfile.GetValue("License", "Activationcode", "");
        this.LicensedUntil = cfile.GetValue("License", "LicensedUntil", "");
        log("got: " + this.ID + "\\" + this.LicensedUntil);
        this.fixedSender = cfile.GetValue("config", "fixedSender", "");
        this.fixedSenderNewEmail = cfile.GetValue("config", "fixedSenderNewEmail", "");
        this.Last_Validation = cfile.GetValue("config", "LV", "");
        this.Warned_user_about_server_component = cfile.GetValue("config", "Warned_user_about_server_component", false);
        this.Warned_about_5_days_left = cfile.GetValue("config", "Warned_about_5_days_left", false);
        // ADMINISTRATOR CREATED:
        this.Work_without_AD_connection = cfile.GetValue("config", "Work_without_AD_connection", false);

        this.Profiles.Clear();
        int n = cfile.GetValue("config", "nProfiles", 0);
        log(n + " profiles");
        // A profile is dropped when both its address and its decorative name equal those of an
        // earlier profile, ignoring case, so the first copy wins.
        for (int i = 0; i < n; i++) {
          cMailprofile p = new cMailprofile();
          p.read_from_xml(cfile, "config", i, read_version);

          // search for already read profiles with same name
          bool already_read = false;
          for (int l = 0; l < this.Profiles.Count; l++) {
            cMailprofile r = Profiles[l] as cMailprofile;
            if (p.emailaddress.ToLower() == r.emailaddress.ToLower() && p.decorative_name.ToLower() == r.decorative_name.ToLower()) {
              already_read = true;
              break;
            }
          }
          if (already_read == false) {
            this.Profiles.Add(p);
          }
        }

        // allow administrators to configure users - variables for UI
        this.Admin_allowProfileEdit = cfile.GetValue("config", "Admin_allowProfileEdit", false);
        this.Admin_default_email = cfile.GetValue("config", "Admin_default_email", "");
        this.Admin_fixedSender = cfile.GetValue("config", "Admin_fixedSender", "");
        this.Admin_fixedSenderNewEmail = cfile.GetValue("config", "Admin_fixedSenderNewEmail", "");

        this.autoselect_signatures = cfile.GetValue("config", "autoselect_signatures", true);

        #region Disable this AddIn (Default for standard version)
        // activated via config-page: just put "DisableAddInForNewUsers.cfg" to the AddIn-Folder
        string DisableFilename = Path.GetDirectoryName(new Uri(System.Reflection.Assembly.GetExecutingAssembly().CodeBase).LocalPath) + @"\" + cSettings.EnableDisableFilename;
        string _prefix = "file:\\";
        if (DisableFilename.IndexOf(_prefix) == 0) {
          DisableFilename = DisableFilename.Substring(_prefix.Length);
        }

        // A stored Hide_Addin value wins; the marker file only supplies the default.
        this.Hide_Addin = cfile.GetValue("config", "Hide_Addin", File.Exists(DisableFilename));
        #endregion
        string vcode = cfile.GetValue("config", "validationcode", "");
        // Rebuilds the code the same way SaveSettings does, skipping the two new-email terms for
        // version-1 files.
        Base26Calculations.Base26 act =
          new Base26Calculations.Base26(this.ID) +
          new Base26Calculations.Base26(this.Code) +
          new Base26Calculations.Base26(this.Init) +
          new Base26Calculations.Base26(this.Activationcode) +
          new Base26Calculations.Base26(this.LicensedUntil);
        act += new Base26Calculations.Base26(this.fixedSender);
        if (read_version > 1) act += new Base26Calculations.Base26(this.fixedSenderNewEmail);
        act += new Base26Calculations.Base26(this.Last_Validation);
        for (int i = 0; i < this.Profiles.Count; i++) {
          cMailprofile p = this.Profiles[i] as cMailprofile;
          act += new Base26Calculations.Base26(p.emailaddress);
          act += new Base26Calculations.Base26(p.decorative_name);
          if (p.from_AD) act += new Base26Calculations.Base26("FROMAD");
          if (p.display_in_options) act += new Base26Calculations.Base26("DISPLAY");
        }
        if (Warned_user_about_server_component) act += new Base26Calculations.Base26("WARNED");
        if (Warned_about_5_days_left == false) act += new Base26Calculations.Base26("NOFIFE");
        if (Admin_allowProfileEdit == true) act += new Base26Calculations.Base26("ALLOWPE");
        act += new Base26Calculations.Base26(Admin_default_email);
        act += new Base26Calculations.Base26(Admin_fixedSender);
        if (read_version > 1) act += new Base26Calculations.Base26(Admin_fixedSenderNewEmail);
        if (this.autoselect_signatures == false) act += new Base26Calculations.Base26("AUTOSIG");

        string chkString = act.ToString();

        // Reads the ID stored under the user name, and if it differs, the one stored under the
        // machine name. Any registry failure leaves an empty ID for the comparison.
        string old_ID = "";
        try {
          using (RegistryKey key = Registry.CurrentUser.OpenSubKey("Software", true)) {
        RegistryKey rw = key.CreateSubKey("SeldenixCSC");
        old_ID = rw.GetValue(Environment.UserName, "") as string;
            if (old_ID != ID) old_ID = rw.GetValue(Environment.MachineName, "") as string;
        rw.Close();
          }
        } catch {
          old_ID = "";
        }

        log("validation:" + chkString + "\\" + vcode + "\\" + ID + "\\"+old_ID);



        // On either mismatch, the licence fields are reset through the base-class init, a
        // non-empty registry ID is put back, and the senders, the last validation and the profiles
        // are cleared. This lets the admin config steps below apply again.
        if ((chkString != vcode) || ID != old_ID) {
          // "Cheating" detected.
          log("mismatch");
          // just reset license, but keep profiles.
          this.Settings_with_Licensing_Init();
          if (old_ID != "") {
            ID = old_ID;
          }
          this.fixedSender = ""; this.fixedSenderNewEmail = "";
          this.Last_Validation = "";
          this.Profiles = new ArrayList();
        }
      }

      // The welcome form appears once; the flag is saved when this method reaches SaveSettings.
      if (!this.Warned_user_about_server_component && !this.Hide_Addin) {
        WelcomeForm fw = new WelcomeForm();
        fw.ShowDialog();
        fw.Dispose();
        this.Warned_user_about_server_component = true;
      }
      // An empty new-email sender is filled from the admin new-email sender, then from the admin
      // default address, then from the first profile. Example: with both admin values empty and
      // profiles [p1, p2], p1's address is used.
      if (this.fixedSenderNewEmail == null || this.fixedSenderNewEmail == "") {
        this.fixedSenderNewEmail = this.Admin_fixedSenderNewEmail;
      }
      if (this.fixedSenderNewEmail == null || this.fixedSenderNewEmail == "") {
        this.fixedSenderNewEmail = this.Admin_default_email;
      }
      if (this.fixedSenderNewEmail == null || this.fixedSenderNewEmail == "") {
        if (this.Profiles.Count > 0) {
          this.fixedSenderNewEmail = (this.Profiles[0] as cMailprofile).emailaddress;
        }
      }
      log("Profiles:" + Profiles.Count + ", admin default: " + Admin_default_email);
      // End of Code to load and validate personal configuration   
      if (this.Profiles.Count > 0 && this.Admin_default_email != "") {
        // We have a profile - we are done.
        return;
      }
      if (this.own_emailaddress == null || this.own_emailaddress == "") {
        own_emailaddress = Admin_default_email;
      }
      // new for admins: search for global configuration
      // file via <own_email>.cfg; If there is any
      // set with *@*, we use the first one we find.
      admin_Config = new ChangeSenderAdminConfig.cChangeSenderAdminConfig();

      // With no address known, takes the first AppData .cfg path that contains "@", lowercased and
      // without its extension; the loop removes anything up to a remaining backslash.
      if (own_emailaddress == "" || own_emailaddress == null) {
        string[] files = Directory.GetFiles(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "*.cfg");
        if (files.Length > 0) {
          foreach (string file_entry in files) {
            if (file_entry.Contains("@")) {
              own_emailaddress = Path.GetFileNameWithoutExtension(file_entry).ToLower();
              while (own_emailaddress.IndexOf("\\") > 0) {
                own_emailaddress = own_emailaddress.Substring(own_emailaddress.IndexOf("\\") + 1).ToLower();
              }
              break;
            }
          }
        }
      }
      if (own_emailaddress == null) own_emailaddress = "";
      log("own_emailaddress: " + own_emailaddress);
      // AppData\<address, lowercased>.cfg is the same name the configuration dialog exports to.
      if (own_emailaddress != "" && admin_Config.Import_from_Cfg(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\" + own_emailaddress.ToLower() + ".cfg") == true) {

        log("LoadSettings read from " + own_emailaddress + ".cfg file");
        this.Admin_allowProfileEdit = admin_Config.allowProfileEdit;
        this.Admin_default_email = admin_Config.default_email;
        this.Admin_fixedSender = admin_Config.fixedSender;
        this.Admin_fixedSenderNewEmail = admin_Config.fixedSenderNewEmail;
        // Admin profiles replace the list only when it holds at most one profile; duplicates by
        // address are skipped, ignoring case.
        if (this.Profiles.Count <= 1) {  // if we have either no profiles, or one in which to control all users
          this.Profiles.Clear();
          foreach (cMailprofile p in admin_Config.Mailprofiles) {
            bool already_listed = false;
            foreach (cMailprofile p2 in Profiles) {
              if (p.emailaddress.ToLower() == p2.emailaddress.ToLower()) {
                already_listed = true;
                break;
              }
            }
            if (!already_listed) {
              Profiles.Add(p);
            }
          }
        }
        log("Profiles:" + Profiles.Count + ", admin default: " + Admin_default_email);

      } else {
        // If there's no Init from config-Server or .cfg-File from Administrator
        // we ask for the administrator initial config file
        log("LoadSettings needs cfg - so lets ask user");
        // With Hide_Addin set, the user is not asked. Otherwise FormNeedCFG fills admin_Config,
        // and a cancel disables the add-in.
        if (Hide_Addin) {
          this.Disable_Addin = true;
          log("ah, no actually - Addin disabled here.");
        } else if (new FormNeedCFG() { currentconfig = admin_Config }.ShowDialog() == System.Windows.Forms.DialogResult.OK) {
          log("got the .cfg from user");
          // if we got something, apply it to the current User-Object
          this.Admin_allowProfileEdit = admin_Config.allowProfileEdit;
          this.Admin_default_email = admin_Config.default_email;
          this.Admin_fixedSender = admin_Config.fixedSender;
          this.Admin_fixedSenderNewEmail = admin_Config.fixedSenderNewEmail;

          Profiles.Clear();
          foreach (cMailprofile p in admin_Config.Mailprofiles) {
            bool already_listed = false;
            foreach (cMailprofile p2 in Profiles) {
              if (p.emailaddress.ToLower() == p2.emailaddress.ToLower()) {
                already_listed = true;
                break;
              }
            }
            if (!already_listed) {
              Profiles.Add(p);
            }
          }
          // otherwise, we will disable
        } else {
          log("user didn't give us .cfg file - disabling addin.");
          this.Disable_Addin = true;
        }
      }

      // Repeats the fallback because the admin values may have just changed.
      if (this.fixedSenderNewEmail == null || this.fixedSenderNewEmail == "") {
        this.fixedSenderNewEmail = this.Admin_fixedSenderNewEmail;
      }
      if (this.fixedSenderNewEmail == null || this.fixedSenderNewEmail == "") {
        this.fixedSenderNewEmail = this.Admin_default_email;
      }
      if (this.fixedSenderNewEmail == null || this.fixedSenderNewEmail == "") {
        if (this.Profiles.Count > 0) {
          this.fixedSenderNewEmail = (this.Profiles[0] as cMailprofile).emailaddress;
        }
      }
      // Always saves, writing a new validation code for whatever was loaded, imported or reset.
      SaveSettings();
    }

    /// <summary>
    /// Static, so all instances in the process share it for the config file, unlike the
    /// per-instance fileLock used by log.
    /// </summary>
    private static Object cfg_fileLock = new Object();
  }

  /// <summary>
  /// COM-registered property page; the fixed GUID and ProgId identify it to Outlook. Its buttons
  /// open the configuration dialog and the about box modally.
  /// </summary>
  [Guid("E7E77BA3-36EA-431C-A7BE-B8E9C36F6322")]
  [System.Runtime.InteropServices.ProgIdAttribute("ChangeSender.CSPropertyPage")]
  public class CSPropertyPage : AddinExpress.MSO.ADXOlPropertyPage
  {
    public CSPropertyPage()
    {
      InitializeComponent();
    }

    private System.Windows.Forms.PictureBox pictureBox1;
    private System.Windows.Forms.Button btnAbout;
    private System.ComponentModel.Container components;
    private System.Windows.Forms.Button btnConfig;
    private System.Windows.Forms.Label label1;

    private void InitializeComponent()
    {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CSPropertyPage));
            this.btnConfig = new System.Windows.Forms.Button();
            this.label1 = new System.Windows.Forms.Label();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            this.btnAbout = new System.Windows.Forms.Button();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // btnConfig
            // 
            resources.ApplyResources(this.btnConfig, "btnConfig");
            this.btnConfig.Name = "btnConfig";
            this.btnConfig.UseVisualStyleBackColor = true;
            this.btnConfig.Click += new System.EventHandler(this.btnConfig_Click);
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // pictureBox1
            // 
            this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            resources.ApplyResources(this.pictureBox1, "pictureBox1");
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.TabStop = false;
            // 
            // btnAbout
            // 
            resources.ApplyResources(this.btnAbout, "btnAbout");
            this.btnAbout.Name = "btnAbout";
            this.btnAbout.UseVisualStyleBackColor = true;
            this.btnAbout.Click += new System.EventHandler(this.btnAbout_Click);
            // 
            // CSPropertyPage
            // 
            this.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.btnAbout);
            this.Controls.Add(this.pictureBox1);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.btnConfig);
            this.Name = "CSPropertyPage";
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

    protected override void Dispose(bool disposing)
    {
      if (disposing && components != null)
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    /// <summary>
    /// The dialog is modal and is disposed once it closes.
    /// </summary>
    private void btnConfig_Click(object sender, System.EventArgs e)
    {
      FormConfiguration f = new FormConfiguration();
      f.ShowDialog();
      f.Dispose();
    }

    private void btnAbout_Click(object sender, EventArgs e) {
      AboutBox ab = new AboutBox();
      ab.ShowDialog();
    }
  }
}
