/*
 * Edits the user's sender settings in a dialog. The Load handler copies the profiles from
 * AddinModule.CurrentInstance.Settings into the working list Mailprofiles, shows the licence
 * state, and enables controls according to the licence and the admin rules. The list handlers add,
 * edit, remove and reorder entries in Mailprofiles, and each one calls Fill_Listbox to rebuild the
 * list box and both sender combo boxes from it. OK writes the working copy and the choices back to
 * Settings and saves them. Loading a .cfg file or entering a licence changes Settings directly and
 * then reruns the Load handler.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using ChangeSenderAdminConfig;
using Outlook = Microsoft.Office.Interop.Outlook;
using AddinExpress.OL;
using AddinExpress.MSO;

namespace ChangeSender
{
	public class FormConfiguration : System.Windows.Forms.Form
	{
		/// <summary>
		/// Working copy of the profiles. Fill_Listbox replaces it and fills cbProfiles from it in
		/// the same order, so a list-box index is used directly as an index here.
		/// </summary>
		private ArrayList Mailprofiles;
		/// <summary>
		/// Outlook application object that is handed on to cMailprofile.Edit; this form only reads
		/// it.
		/// </summary>
		public Outlook._Application app;
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.CheckBox bDisableAddin;
		private System.Windows.Forms.CheckBox cbSignatures;
		private System.Windows.Forms.GroupBox groupBox5; 
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.GroupBox groupBox2; 
		private System.Windows.Forms.Button btnLoadConfig;
		private System.Windows.Forms.ListBox cbProfiles;
		private System.Windows.Forms.Button btnRemove;
		private System.Windows.Forms.Button bAdd;
		private System.Windows.Forms.Button bEdit;
		private System.Windows.Forms.Button bMoveup;
		private System.Windows.Forms.Button bMovedown;
		private System.Windows.Forms.RadioButton radioButton2;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cbFixedSenderNewEmail;
		private System.Windows.Forms.ComboBox cbFixedSender;
		private System.Windows.Forms.GroupBox groupBox1; 
		private System.Windows.Forms.RadioButton rbAutoOrFixedAddress;
		private System.Windows.Forms.Label licensestate;
		private System.Windows.Forms.Button btnEnterlicense;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.GroupBox groupBox3; 

		public FormConfiguration()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Activates the licence and then checks it online. The Load handler is rerun so the
		/// licence label, the licence button and the control states reflect the result.
		/// </summary>
		private void btnEnterlicense_Click(object sender, System.EventArgs e)
		{
			((AddinModule)AddinModule.CurrentInstance).License.Activate();
			((AddinModule)AddinModule.CurrentInstance).License.Validate_license_online();
			FormConfiguration_Load(sender, e);
		}

		/// <summary>
		/// No selection gives index -1 and does nothing. Otherwise the profile is edited with
		/// Admin_allowProfileEdit as the second argument, and the list is rebuilt from the
		/// profile's current fields.
		/// </summary>
		private void bEdit_Click(object sender, System.EventArgs e)
		{
			int selectedindex = this.cbProfiles.SelectedIndex;
			if (selectedindex < 0)
			{
				return;
			}
			((cMailprofile)Mailprofiles[selectedindex]).Edit(false,AddinModule.CurrentInstance.Settings.Admin_allowProfileEdit,true, app);
			Fill_Listbox();
			this.cbProfiles.Refresh();
		}

		/// <summary>
		/// The new profile is kept only when its editor returns true and its normalized address is
		/// not already present, comparing with ToLower. For example, an address that differs from
		/// an existing one only in capitals is rejected with FormEmailAlreadyExists. The list is
		/// rebuilt on every path.
		/// </summary>
		private void bAdd_Click(object sender, System.EventArgs e)
		{
			cMailprofile newprofile = new cMailprofile();
			if (newprofile.Edit(true,true,true, app))
			{
				newprofile.emailaddress = newprofile.emailaddress.Normalize();
				bool profileexists = false;
				foreach (Object o in Mailprofiles)
				{
					if (((cMailprofile)o).emailaddress.ToLower() == newprofile.emailaddress.ToLower())
					{
						profileexists = true;
						break;
					}
				}
				if (profileexists)
				{
					FormEmailAlreadyExists f = new FormEmailAlreadyExists();
					f.ShowDialog();
					f.Dispose();
				}
				else
				{
					Mailprofiles.Add(newprofile);
				}
			}
			Fill_Listbox();
			this.cbProfiles.Refresh();
		}

		/// <summary>
		/// Keeps a selection at the same position if one still exists there, or else at the first
		/// entry. Example: removing index 2 of 3 leaves two entries, so index 0 is selected;
		/// removing index 1 of 3 selects the new index 1.
		/// </summary>
		private void btnRemove_Click(object sender, System.EventArgs e)
		{
			int selectedIndex = cbProfiles.SelectedIndex;
			Mailprofiles.RemoveAt(selectedIndex);
			Fill_Listbox();
			this.cbProfiles.Refresh();
			if (cbProfiles.Items.Count > selectedIndex)
			{
				cbProfiles.SetSelected(selectedIndex, true);
			}
			else
			{
				if (cbProfiles.Items.Count > 0)
				{
					cbProfiles.SetSelected(0, true);
				}
			}
		}

		/// <summary>
		/// Moves the selected entry one place up by removing it and inserting it again, then
		/// reselects it; index 0 or no selection does nothing.
		/// </summary>
		private void bMoveup_Click(object sender, System.EventArgs e)
		{
			int selectedIndex = cbProfiles.SelectedIndex;
			if (selectedIndex > 0)
			{
				cMailprofile movedprofile = Mailprofiles[selectedIndex] as cMailprofile;
				Mailprofiles.RemoveAt(selectedIndex);
				Mailprofiles.Insert(selectedIndex - 1,movedprofile);
				Fill_Listbox();
				cbProfiles.SetSelected(selectedIndex - 1, true);
				this.cbProfiles.Refresh();
			}

		}

	

		/// <summary>
		/// Mirrors bMoveup_Click; the guard keeps the last entry (index Count-1) from moving down.
		/// </summary>
		private void bMovedown_Click(object sender, System.EventArgs e)
		{
			int selectedIndex = cbProfiles.SelectedIndex;
			if (selectedIndex < this.cbProfiles.Items.Count - 1)
			{
				cMailprofile movedprofile = Mailprofiles[selectedIndex] as cMailprofile;
				Mailprofiles.RemoveAt(selectedIndex);
				Mailprofiles.Insert(selectedIndex + 1,movedprofile);
				Fill_Listbox();
				cbProfiles.SetSelected(selectedIndex + 1, true);
				this.cbProfiles.Refresh();
			}

		}
		
		/// <summary>
		/// The suggested file name is &lt;Admin_default_email&gt;.cfg. A failed import closes the
		/// dialog without applying anything. On success, the admin fields and the stored profiles
		/// are replaced. The config is exported to AppData as &lt;address, lowercased&gt;.cfg,
		/// which is the name LoadSettings looks for. The Load handler is then rerun, which rebuilds
		/// Mailprofiles from Settings and drops any unsaved list edits.
		/// </summary>
		private void btnLoadConfig_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog openFileDialog1 = new OpenFileDialog();
			openFileDialog1.Filter = "cfg files (*.cfg)|*.cfg";
			openFileDialog1.FilterIndex = 2;
			openFileDialog1.RestoreDirectory = true;
			openFileDialog1.FileName = AddinModule.CurrentInstance.Settings.Admin_default_email + ".cfg";

			if(openFileDialog1.ShowDialog() == DialogResult.OK)
			{
				cChangeSenderAdminConfig adminconfig = new cChangeSenderAdminConfig();
				if (!adminconfig.Import_from_Cfg(openFileDialog1.FileName))
				{
					this.Close();
					return;
				}
				AddinModule.CurrentInstance.Settings.Admin_allowProfileEdit = adminconfig.allowProfileEdit;
				AddinModule.CurrentInstance.Settings.Admin_default_email = adminconfig.default_email;
				AddinModule.CurrentInstance.Settings.Admin_fixedSender = adminconfig.fixedSender;
				AddinModule.CurrentInstance.Settings.Admin_fixedSenderNewEmail = adminconfig.fixedSenderNewEmail;
				AddinModule.CurrentInstance.Settings.Profiles.Clear();
				// Skips any profile whose address equals an earlier one when compared in
				// lowercase, so the first occurrence wins.
				foreach (cMailprofile tr in adminconfig.Mailprofiles)
				{
					bool exists = false;
					foreach (cMailprofile tr2 in AddinModule.CurrentInstance.Settings.Profiles)
					{
						if (tr.emailaddress.ToLower()  == tr2.emailaddress.ToLower() )
						{
							exists = true;
							break;
						}
					}
					if (!exists)
					{
						AddinModule.CurrentInstance.Settings.Profiles.Add(tr);
					}
				}
				AddinModule.CurrentInstance.Settings.own_emailaddress = adminconfig.default_email;
				((AddinModule)AddinModule.CurrentInstance).Settings.Disable_Addin = ! ((AddinModule)AddinModule.CurrentInstance).License.Is_valid();
				adminconfig.Export_to_Cfg(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + AddinModule.CurrentInstance.Settings.own_emailaddress.ToLower () + ".cfg");
				FormConfiguration_Load(sender, e);
			}		
		}

		/// <summary>
		/// SaveSettings runs even if a step in the try block throws, because the empty catch
		/// swallows the exception. An empty fixedSender stands for the automatic option; the Load
		/// handler reads it back to set the radio buttons.
		/// </summary>
		private void btnOK_Click(object sender, System.EventArgs e)
		{
			try
			{
				AddinModule.CurrentInstance.Settings.Hide_Addin = this.bDisableAddin.Checked;
				if (rbAutoOrFixedAddress.Checked)
				{
					AddinModule.CurrentInstance.Settings.fixedSender = "";
				}
				else
				{
					// In fixed mode without a chosen address, the first profile's ToString() is
					// used; with no profiles, fixedSender keeps its old value.
					if (cbFixedSender.SelectedItem != null)
					{
						AddinModule.CurrentInstance.Settings.fixedSender = cbFixedSender.SelectedItem.ToString();
					}
					else if (Mailprofiles.Count > 0)
					{
						AddinModule.CurrentInstance.Settings.fixedSender = ((cMailprofile)Mailprofiles[0]).ToString();
					}
				}
				// The new-email sender uses the same fallback, whatever the radio buttons show.
				if (cbFixedSenderNewEmail.SelectedItem != null)
				{
					AddinModule.CurrentInstance.Settings.fixedSenderNewEmail = cbFixedSenderNewEmail.SelectedItem.ToString();
				}
				else if (Mailprofiles.Count > 0)
				{
					AddinModule.CurrentInstance.Settings.fixedSenderNewEmail = ((cMailprofile)Mailprofiles[0]).ToString();
				}
				AddinModule.CurrentInstance.Settings.Profiles.Clear();
				// The working copy's order becomes the stored order and is saved with it.
				AddinModule.CurrentInstance.Settings.Profiles.AddRange(Mailprofiles);
				AddinModule.CurrentInstance.Settings.autoselect_signatures = this.cbSignatures.Checked;
			}
			catch {}
			AddinModule.CurrentInstance.Settings.SaveSettings();
		}


		/// <summary>
		/// Move up needs an index above 0, and move down needs an entry below the selection. Remove
		/// also needs Admin_allowProfileEdit and never applies to the first entry.
		/// </summary>
		private void cbProfiles_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.bMoveup.Enabled = this.cbProfiles.SelectedIndex > 0;
			this.bMovedown.Enabled = this.cbProfiles.SelectedIndex < this.cbProfiles.Items.Count - 1;
			this.btnRemove.Enabled = this.cbProfiles.SelectedIndex > 0 && AddinModule.CurrentInstance.Settings.Admin_allowProfileEdit;
		}

		private void cbProfiles_DoubleClick(object sender, System.EventArgs e)
		{
			int selectedindex = this.cbProfiles.SelectedIndex;
			if (selectedindex < 0)
			{
				return;
			}
			((cMailprofile)Mailprofiles[selectedindex]).Edit(false,AddinModule.CurrentInstance.Settings.Admin_allowProfileEdit,true,app);
			Fill_Listbox();
			this.cbProfiles.Refresh();
		}

		/// <summary>
		/// The order of steps matters. First the licence label is set, then the first-run config
		/// prompt runs, then the list and the sender boxes are filled, then the first entry is
		/// selected. The enabled states come last and override those set by the selection handler.
		/// </summary>
		private void FormConfiguration_Load(object sender, System.EventArgs e)
		{

			// Only state 2 shows Settings.Code and disables the licence button. A value outside 0
			// to 3 leaves the label and the button unchanged.
			switch(((AddinModule)AddinModule.CurrentInstance).License.Licensestate())
			{
				case 0:
					this.licensestate.Text = Licensestrings.strLicensestate0;
					this.btnEnterlicense.Enabled = true;
					break;
				case 1:
					this.licensestate.Text = Licensestrings.strLicensestate1;
					this.btnEnterlicense.Enabled = true;
					break;
				case 2:
					this.licensestate.Text = Licensestrings.strLicensestate2 + " (" + ((AddinModule)AddinModule.CurrentInstance).Settings.Code + ")";
					this.btnEnterlicense.Enabled = false;
					break;
				case 3:
					this.licensestate.Text = Licensestrings.strLicensestate3;
					this.btnEnterlicense.Enabled = true;
					break;
			}

			// With no stored profiles, asks for an admin config and applies it as
			// btnLoadConfig_Click does. A cancel marks the add-in as disabled, which locks the
			// controls further down.
			if (AddinModule.CurrentInstance.Settings.Profiles.Count == 0)
			{
				FormNeedCFG needconfig = new FormNeedCFG();
				cChangeSenderAdminConfig adminconfig = new cChangeSenderAdminConfig();

				needconfig.currentconfig = adminconfig;
				if (needconfig.ShowDialog() == DialogResult.OK)
				{
					AddinModule.CurrentInstance.Settings.Admin_allowProfileEdit = adminconfig.allowProfileEdit;
					AddinModule.CurrentInstance.Settings.Admin_default_email = adminconfig.default_email;
					AddinModule.CurrentInstance.Settings.Admin_fixedSender = adminconfig.fixedSender;
					AddinModule.CurrentInstance.Settings.Admin_fixedSenderNewEmail = adminconfig.fixedSenderNewEmail;
					AddinModule.CurrentInstance.Settings.Profiles.Clear();
					foreach (cMailprofile tr in adminconfig.Mailprofiles)
					{
						bool exists = false;
						foreach (cMailprofile tr2 in AddinModule.CurrentInstance.Settings.Profiles)
						{
							if (tr.emailaddress.ToLower()  == tr2.emailaddress.ToLower() )
							{
								exists = true;
								break;
							}
						}
						if (!exists)
						{
							AddinModule.CurrentInstance.Settings.Profiles.Add(tr);
						}
					}
					AddinModule.CurrentInstance.Settings.own_emailaddress = adminconfig.default_email;
					((AddinModule)AddinModule.CurrentInstance).Settings.Disable_Addin = ! ((AddinModule)AddinModule.CurrentInstance).License.Is_valid();
					adminconfig.Export_to_Cfg(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + "\\" + AddinModule.CurrentInstance.Settings.own_emailaddress.ToLower () + ".cfg");
				}
				else
				{
					AddinModule.CurrentInstance.Settings.Disable_Addin = true;
				}
				
			}

			Mailprofiles = new System.Collections.ArrayList();
			Mailprofiles.Clear();
			Mailprofiles.AddRange(AddinModule.CurrentInstance.Settings.Profiles);
			Fill_Listbox();
			if (AddinModule.CurrentInstance.Settings.fixedSender == "")
			{
				this.rbAutoOrFixedAddress.Checked = true;
				this.radioButton2.Checked = false;
				this.cbFixedSender.Enabled = false;
			}
			else
			{
				this.rbAutoOrFixedAddress.Checked = false;
				this.radioButton2.Checked = true;
				this.cbFixedSender.Enabled = true;
				try
				{
					// First selects index 0 as a fallback, then the last entry equal to the stored
					// value. With an empty list, assigning 0 throws and the catch leaves nothing
					// selected.
					cbFixedSender.SelectedIndex = 0;
					for(int i = 0; i < cbFixedSender.Items.Count ; i++)
					{
						if (cbFixedSender.Items[i].ToString() == AddinModule.CurrentInstance.Settings.fixedSender)
						{
							cbFixedSender.SelectedIndex = i;
						}
					}
				}
				catch{}
			}
			try
			{
				cbFixedSenderNewEmail.SelectedIndex = 0;
				for(int i = 0; i < cbFixedSenderNewEmail.Items.Count ; i++)
				{
					if (cbFixedSenderNewEmail.Items[i].ToString() == AddinModule.CurrentInstance.Settings.fixedSenderNewEmail)
					{
						cbFixedSenderNewEmail.SelectedIndex = i;
					}
				}
			}
			catch{}

			if (cbProfiles.Items.Count > 0)
			{
				cbProfiles.SetSelected(0, true);
			}

			// Both a disabled add-in and an invalid licence lock every profile and sender control;
			// an invalid licence shows TrialExpiredForm first. Otherwise the controls are enabled,
			// limited by the admin rules and by the stored fixed-sender mode.
			if (AddinModule.CurrentInstance.Settings.Disable_Addin)
			{
				this.bEdit.Enabled = false;
				this.bAdd.Enabled = false;
				this.bMoveup.Enabled = false;
				this.bMovedown.Enabled = false;
				this.btnRemove.Enabled = false;
				this.cbFixedSender.Enabled = false;
				this.cbFixedSenderNewEmail.Enabled = false;
				this.cbProfiles.Enabled = false;
				this.rbAutoOrFixedAddress.Enabled = false;
				this.radioButton2.Enabled = false;
			
			}
			else
				if (!((AddinModule)AddinModule.CurrentInstance).License.Is_valid())
				{
					TrialExpiredForm f = new TrialExpiredForm();
					f.ShowDialog();
					this.bEdit.Enabled = false;
					this.bAdd.Enabled = false;
					this.bMoveup.Enabled = false;
					this.bMovedown.Enabled = false;
					this.btnRemove.Enabled = false;
					this.cbFixedSender.Enabled = false;
					this.cbFixedSenderNewEmail.Enabled = false;
					this.cbProfiles.Enabled = false;
					this.rbAutoOrFixedAddress.Enabled = false;
					this.radioButton2.Enabled = false;
				}
				else
				{
					this.bEdit.Enabled = true;
					this.bAdd.Enabled = true;
					this.bMoveup.Enabled = true;
					this.bMovedown.Enabled = true;
					this.btnRemove.Enabled = true;
					this.cbFixedSender.Enabled = AddinModule.CurrentInstance.Settings.fixedSender != "";
					this.cbFixedSenderNewEmail.Enabled = true;
					this.cbProfiles.Enabled = true;
					this.rbAutoOrFixedAddress.Enabled = true;
					this.radioButton2.Enabled = true;
					this.bEdit.Enabled = true;
					this.bAdd.Enabled = AddinModule.CurrentInstance.Settings.Admin_allowProfileEdit;
					this.btnRemove.Enabled = this.cbProfiles.SelectedIndex > 0 && AddinModule.CurrentInstance.Settings.Admin_allowProfileEdit;
				}

			cbSignatures.Checked = AddinModule.CurrentInstance.Settings.autoselect_signatures;

			this.bDisableAddin.Checked = AddinModule.CurrentInstance.Settings.Hide_Addin;
		}
		/// <summary>
		/// Regroups the list so that profiles with display_in_options come first, each group
		/// keeping its old order. Example: [A hidden, B shown, C hidden] becomes [B, A, C]. All
		/// three controls are then refilled from this new list.
		/// </summary>
		private void Fill_Listbox()
		{
			ArrayList displayedProfiles = new ArrayList();
			foreach (cMailprofile tr in Mailprofiles)
			{
				if (tr.display_in_options)
				{
					displayedProfiles.Add(tr);
				}
			}
			foreach (cMailprofile tr in Mailprofiles)
			{
				if (!tr.display_in_options)
				{
					displayedProfiles.Add(tr);
				}
			}
			Mailprofiles = displayedProfiles;
			
			cbProfiles.Items.Clear();
			foreach (cMailprofile tr in Mailprofiles)
			{
				cbProfiles.Items.Add(tr.combined_string());
			}
			cbFixedSender.Items.Clear();
			foreach (cMailprofile tr in Mailprofiles)
			{
				cbFixedSender.Items.Add(tr.emailaddress) ;
			}
			cbFixedSenderNewEmail.Items.Clear();
			foreach (cMailprofile tr in Mailprofiles)
			{
				cbFixedSenderNewEmail.Items.Add(tr.emailaddress) ;
			}
		}

		/// <summary>
		/// When the automatic option is turned off, the first address is chosen if nothing is
		/// selected. With no addresses the assignment throws and the exception is ignored.
		/// </summary>
		private void rbAutoOrFixedAddress_CheckedChanged(object sender, System.EventArgs e)
		{
			cbFixedSender.Enabled = !rbAutoOrFixedAddress.Checked;
			if (!rbAutoOrFixedAddress.Checked)
			{
				try
				{
					if (cbFixedSender.SelectedItem == null)
					{
						cbFixedSender.SelectedIndex = 0;
					}
				}
				catch{}
			}

		}

		protected override void Dispose( bool disposing )
		{
			if( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		#region Vom Designer generierter Code
		/// <summary>
		/// Erforderliche Methode für die Designerunterstützung. Der Inhalt der Methode darf
		/// nicht mit dem Code-Editor geändert werden.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormConfiguration));
			this.bDisableAddin = new System.Windows.Forms.CheckBox();
			this.cbSignatures = new System.Windows.Forms.CheckBox();
			this.groupBox5 = new System.Windows.Forms.GroupBox();
			this.groupBox4 = new System.Windows.Forms.GroupBox();
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnOK = new System.Windows.Forms.Button();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.btnLoadConfig = new System.Windows.Forms.Button();
			this.cbProfiles = new System.Windows.Forms.ListBox();
			this.btnRemove = new System.Windows.Forms.Button();
			this.bAdd = new System.Windows.Forms.Button();
			this.bEdit = new System.Windows.Forms.Button();
			this.bMoveup = new System.Windows.Forms.Button();
			this.bMovedown = new System.Windows.Forms.Button();
			this.radioButton2 = new System.Windows.Forms.RadioButton();
			this.label2 = new System.Windows.Forms.Label();
			this.cbFixedSenderNewEmail = new System.Windows.Forms.ComboBox();
			this.cbFixedSender = new System.Windows.Forms.ComboBox();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.rbAutoOrFixedAddress = new System.Windows.Forms.RadioButton();
			this.licensestate = new System.Windows.Forms.Label();
			this.btnEnterlicense = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.groupBox5.SuspendLayout();
			this.groupBox4.SuspendLayout();
			this.groupBox2.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.groupBox3.SuspendLayout();
			this.SuspendLayout();
			// 
			// bDisableAddin
			// 
			resources.ApplyResources(this.bDisableAddin, "bDisableAddin");
			this.bDisableAddin.Name = "bDisableAddin";
			this.bDisableAddin.UseVisualStyleBackColor = true;
			// 
			// cbSignatures
			// 
			resources.ApplyResources(this.cbSignatures, "cbSignatures");
			this.cbSignatures.Name = "cbSignatures";
			this.cbSignatures.UseVisualStyleBackColor = true;
			// 
			// groupBox5
			// 
			resources.ApplyResources(this.groupBox5, "groupBox5");
			this.groupBox5.Controls.Add(this.bDisableAddin);
			this.groupBox5.Name = "groupBox5";
			this.groupBox5.TabStop = false;
			// 
			// groupBox4
			// 
			resources.ApplyResources(this.groupBox4, "groupBox4");
			this.groupBox4.Controls.Add(this.cbSignatures);
			this.groupBox4.Name = "groupBox4";
			this.groupBox4.TabStop = false;
			// 
			// btnCancel
			// 
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.UseVisualStyleBackColor = true;
			// 
			// btnOK
			// 
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Name = "btnOK";
			this.btnOK.UseVisualStyleBackColor = true;
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// groupBox2
			// 
			resources.ApplyResources(this.groupBox2, "groupBox2");
			this.groupBox2.Controls.Add(this.btnLoadConfig);
			this.groupBox2.Controls.Add(this.cbProfiles);
			this.groupBox2.Controls.Add(this.btnRemove);
			this.groupBox2.Controls.Add(this.bAdd);
			this.groupBox2.Controls.Add(this.bEdit);
			this.groupBox2.Controls.Add(this.bMoveup);
			this.groupBox2.Controls.Add(this.bMovedown);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.TabStop = false;
			// 
			// btnLoadConfig
			// 
			resources.ApplyResources(this.btnLoadConfig, "btnLoadConfig");
			this.btnLoadConfig.Name = "btnLoadConfig";
			this.btnLoadConfig.UseVisualStyleBackColor = true;
			this.btnLoadConfig.Click += new System.EventHandler(this.btnLoadConfig_Click);
			// 
			// cbProfiles
			// 
			resources.ApplyResources(this.cbProfiles, "cbProfiles");
			this.cbProfiles.FormattingEnabled = true;
			this.cbProfiles.Name = "cbProfiles";
			this.cbProfiles.SelectedIndexChanged += new System.EventHandler(this.cbProfiles_SelectedIndexChanged);
            this.cbProfiles.DoubleClick += new System.EventHandler(this.cbProfiles_DoubleClick);
            // 
            // btnRemove
            // 
            resources.ApplyResources(this.btnRemove, "btnRemove");
			this.btnRemove.Name = "btnRemove";
			this.btnRemove.UseVisualStyleBackColor = true;
			this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
			// 
			// bAdd
			// 
			resources.ApplyResources(this.bAdd, "bAdd");
			this.bAdd.Name = "bAdd";
			this.bAdd.UseVisualStyleBackColor = true;
			this.bAdd.Click += new System.EventHandler(this.bAdd_Click);
			// 
			// bEdit
			// 
			resources.ApplyResources(this.bEdit, "bEdit");
			this.bEdit.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.bEdit.Name = "bEdit";
			this.bEdit.UseVisualStyleBackColor = true;
			this.bEdit.Click += new System.EventHandler(this.bEdit_Click);
			// 
			// bMoveup
			// 
			resources.ApplyResources(this.bMoveup, "bMoveup");
			this.bMoveup.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.bMoveup.Name = "bMoveup";
			this.bMoveup.UseVisualStyleBackColor = true;
			this.bMoveup.Click += new System.EventHandler(this.bMoveup_Click);
			// 
			// bMovedown
			// 
			resources.ApplyResources(this.bMovedown, "bMovedown");
			this.bMovedown.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.bMovedown.Name = "bMovedown";
			this.bMovedown.UseVisualStyleBackColor = true;
			this.bMovedown.Click += new System.EventHandler(this.bMovedown_Click);
			// 
			// radioButton2
			// 
			resources.ApplyResources(this.radioButton2, "radioButton2");
			this.radioButton2.Name = "radioButton2";
			this.radioButton2.TabStop = true;
			this.radioButton2.UseVisualStyleBackColor = true;
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cbFixedSenderNewEmail
			// 
			resources.ApplyResources(this.cbFixedSenderNewEmail, "cbFixedSenderNewEmail");
			this.cbFixedSenderNewEmail.FormattingEnabled = true;
			this.cbFixedSenderNewEmail.Name = "cbFixedSenderNewEmail";
			// 
			// cbFixedSender
			// 
			resources.ApplyResources(this.cbFixedSender, "cbFixedSender");
			this.cbFixedSender.FormattingEnabled = true;
			this.cbFixedSender.Name = "cbFixedSender";
			// 
			// groupBox1
			// 
			resources.ApplyResources(this.groupBox1, "groupBox1");
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.cbFixedSenderNewEmail);
			this.groupBox1.Controls.Add(this.cbFixedSender);
			this.groupBox1.Controls.Add(this.rbAutoOrFixedAddress);
			this.groupBox1.Controls.Add(this.radioButton2);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.TabStop = false;
			// 
			// rbAutoOrFixedAddress
			// 
			resources.ApplyResources(this.rbAutoOrFixedAddress, "rbAutoOrFixedAddress");
			this.rbAutoOrFixedAddress.Name = "rbAutoOrFixedAddress";
			this.rbAutoOrFixedAddress.TabStop = true;
			this.rbAutoOrFixedAddress.UseVisualStyleBackColor = true;
			this.rbAutoOrFixedAddress.CheckedChanged += new System.EventHandler(this.rbAutoOrFixedAddress_CheckedChanged);
			// 
			// licensestate
			// 
			resources.ApplyResources(this.licensestate, "licensestate");
			this.licensestate.Name = "licensestate";
			// 
			// btnEnterlicense
			// 
			resources.ApplyResources(this.btnEnterlicense, "btnEnterlicense");
			this.btnEnterlicense.BackColor = System.Drawing.SystemColors.ControlLightLight;
			this.btnEnterlicense.Name = "btnEnterlicense";
			this.btnEnterlicense.UseVisualStyleBackColor = true;
			this.btnEnterlicense.Click += new System.EventHandler(this.btnEnterlicense_Click);
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// groupBox3
			// 
			resources.ApplyResources(this.groupBox3, "groupBox3");
			this.groupBox3.Controls.Add(this.licensestate);
			this.groupBox3.Controls.Add(this.btnEnterlicense);
			this.groupBox3.Controls.Add(this.label1);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.TabStop = false;
			// 
			// FormConfiguration
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBox5);
			this.Controls.Add(this.groupBox4);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.groupBox2);
			this.Controls.Add(this.groupBox1);
			this.Controls.Add(this.groupBox3);
			this.Name = "FormConfiguration";
			this.Load += new System.EventHandler(this.FormConfiguration_Load);
			this.groupBox5.ResumeLayout(false);
			this.groupBox5.PerformLayout();
			this.groupBox4.ResumeLayout(false);
			this.groupBox4.PerformLayout();
			this.groupBox2.ResumeLayout(false);
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.groupBox3.ResumeLayout(false);
			this.groupBox3.PerformLayout();
			this.ResumeLayout(false);

		}
		#endregion
	}
}
