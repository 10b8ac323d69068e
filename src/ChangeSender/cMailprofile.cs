/*
 * Holds one sender profile: an address, display name, signature, flags and a target sent-items
 * folder given by name, entry ID and store ID. Edit shows FormMailprofile and copies the edited
 * values back only when the dialog returns OK. combined_string builds a quoted name-plus-address
 * string. validationcode derives a Base26 value from the profile's fields. write_to_xml and
 * read_from_xml store and load the fields under per-entry keys in a symeDor_File section.
 */
using System;

using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ChangeSender
{
  [Serializable]
  public class cMailprofile
  {
    public string emailaddress = null;
    public string  decorative_name = null;
    public string  signature = null;
    public bool    from_AD = false;
    public bool display_in_options = true;
    public bool    change_sent_items_folder = false;
    /// <summary>
    /// The folder ID and store ID are used as a pair to look up the folder by ID; the folder name
    /// is only stored and read back here.
    /// </summary>
    public string  sent_items_folder;
    public string  sent_items_folder_ID;
    public string  sent_items_folder_store_ID;

    public bool Edit (bool allow_address_edit, bool allow_name_edit, bool allow_signature_edit)
    {
      // Passes a null application to the full overload, so the form receives no Outlook
      // application.
      return Edit(allow_address_edit, allow_name_edit, allow_signature_edit, null);
    }

    /// <summary>
    /// On OK, only the name, address, display flag and signature are copied back; from_AD and the
    /// sent-items fields are not copied by this method. The using block disposes the form once the
    /// dialog closes.
    /// </summary>
    public bool Edit (bool allow_address_edit, bool allow_name_edit, bool allow_signature_edit, Outlook._Application OutlookApp)
    {
      using (FormMailprofile form_mailprofile = new FormMailprofile())
      {
        form_mailprofile.profile = this;
        form_mailprofile.allow_address_edit = allow_address_edit;
        form_mailprofile.allow_name_edit = allow_name_edit;
        form_mailprofile.allow_signature_edit = allow_signature_edit;
        form_mailprofile.app = OutlookApp;
        if (form_mailprofile.ShowDialog() == DialogResult.OK)
        {
          this.decorative_name = form_mailprofile.profile.decorative_name;
          this.emailaddress = form_mailprofile.profile.emailaddress;
          this.display_in_options = form_mailprofile.profile.display_in_options;
          this.signature = form_mailprofile.profile.signature;
          return true;
        }
        return false; 
      }
    }

    /// <summary>
    /// For name N and address A this gives "N"&lt;A&gt;; a null field is concatenated as an empty
    /// string.
    /// </summary>
    public string combined_string() {
      return "\"" + decorative_name + "\"<" + emailaddress + ">";
    }

    /// <summary>
    /// With version 1 only the address counts. Otherwise the name and address are combined, then
    /// "DISPLAY" and "FROMAD" are added when their flags are set. The signature and folder fields
    /// never affect the code.
    /// </summary>
    public Base26Calculations.Base26 validationcode(int fileversion)
    {
      if (fileversion == 1)
      {
        return new Base26Calculations.Base26(emailaddress);
      }
      else
      {
        Base26Calculations.Base26 code = new Base26Calculations.Base26(decorative_name) + new Base26Calculations.Base26(emailaddress);
        if (display_in_options)
        {
          code = code + new Base26Calculations.Base26("DISPLAY");
        }
        if (from_AD)
        {
          code = code + new Base26Calculations.Base26("FROMAD");
        }
        return code;
      }
    }

    /// <summary>
    /// Keys are "Profile" plus the entry number plus the field name, e.g. Profile3emailaddress,
    /// matching the keys that read_from_xml uses for versions other than 1.
    /// </summary>
    public void write_to_xml(symeDor.symeDor_File xmlfile, string xmlsection, int entrynumber)
    {
      xmlfile.SetValue(xmlsection, string.Format("Profile{0}emailaddress", entrynumber), emailaddress);
      xmlfile.SetValue(xmlsection, string.Format("Profile{0}decorative_name", entrynumber), decorative_name);
      xmlfile.SetValue(xmlsection, string.Format("Profile{0}from_AD", entrynumber), from_AD);
      xmlfile.SetValue(xmlsection, string.Format("Profile{0}display_in_options", entrynumber), display_in_options);
      xmlfile.SetValue(xmlsection, string.Format("Profile{0}signature", entrynumber), signature);
      xmlfile.SetValue(xmlsection, string.Format("Profile{0}change_sent_items_folder", entrynumber), change_sent_items_folder);
      xmlfile.SetValue(xmlsection, string.Format("Profile{0}sent_items_folder", entrynumber), sent_items_folder);
      xmlfile.SetValue(xmlsection, string.Format("Profile{0}sent_items_folder_ID", entrynumber), sent_items_folder_ID);
      xmlfile.SetValue(xmlsection, string.Format("Profile{0}sent_items_folder_store_ID", entrynumber), sent_items_folder_store_ID);
    }

    public void read_from_xml(symeDor.symeDor_File xmlfile, string xmlsection, int entrynumber, int fileversion)
    {
      // Version 1 stores only an address under an Emails{n} key. The other fields get fixed
      // values: empty name and signature, from_AD true, display true. The sent-items fields are
      // not assigned.
      if (fileversion == 1)
      {
        emailaddress = xmlfile.GetValue(xmlsection, string.Format("Emails{0}emailaddress", entrynumber), "");
        decorative_name = "";
        from_AD = true;
        display_in_options = true;
        signature = "";
      }
      else
      {
        // Missing keys fall back to an empty string, false for from_AD and the folder switch, and
        // true for display_in_options.
        emailaddress = xmlfile.GetValue(xmlsection, string.Format("Profile{0}emailaddress", entrynumber), "");
        decorative_name = xmlfile.GetValue(xmlsection, string.Format("Profile{0}decorative_name", entrynumber), "");
        from_AD = xmlfile.GetValue(xmlsection, string.Format("Profile{0}from_AD", entrynumber), false);
        display_in_options = xmlfile.GetValue(xmlsection, string.Format("Profile{0}display_in_options", entrynumber), true);
        signature = xmlfile.GetValue(xmlsection, string.Format("Profile{0}signature", entrynumber), "");
        change_sent_items_folder = xmlfile.GetValue(xmlsection, string.Format("Profile{0}change_sent_items_folder", entrynumber), false);
        sent_items_folder = xmlfile.GetValue(xmlsection, string.Format("Profile{0}sent_items_folder", entrynumber), "");
        sent_items_folder_ID = xmlfile.GetValue(xmlsection, string.Format("Profile{0}sent_items_folder_ID", entrynumber), "");
        sent_items_folder_store_ID = xmlfile.GetValue(xmlsection, string.Format("Profile{0}sent_items_folder_store_ID", entrynumber), "");
      }
    }

  } // class cMailprofile
  
} // namespace ChangeSender.
