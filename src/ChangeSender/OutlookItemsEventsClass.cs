/*
 * Moves a sent mail item to a per-address folder after it lands in a watched folder. ItemAdd runs
 * only when the add-in is enabled, visible and licensed. It then reads the item's "Send as" text
 * user property and finds the first profile in Settings.Profiles with exactly that address. It
 * moves the item to that profile's sent-items folder, looked up by entry ID and store ID. The
 * other overridden events do nothing.
 */
using System;
using System.Windows.Forms;
using AddinExpress.MSO;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace ChangeSender
{
  public class OutlookItemsEventsClass : ADXOutlookItemsEvents
  {
    public OutlookItemsEventsClass(ADXAddinModule module) : base(module) { }

    public override void ItemAdd(object item, object sourceFolder)
    {
      // Each guard returns silently, so an item added while the add-in is disabled, hidden or
      // unlicensed stays where it was added.
      if ((ADXAddinModule.CurrentInstance as AddinModule).Settings.Disable_Addin) { return; }
      if ((ADXAddinModule.CurrentInstance as AddinModule).Settings.Hide_Addin) { return; }

      if ((ADXAddinModule.CurrentInstance as AddinModule).License.Is_valid() == false) { return; }
      (ADXAddinModule.CurrentInstance as AddinModule).License.Maybe_warn_about_5_days_trial_left();

      if (item is Outlook.MailItem)
      {
        (ADXAddinModule.CurrentInstance as AddinModule).log("SentAsFolder.ItemAdd");
        Outlook.MailItem mi_old = item as Outlook.MailItem;
        Outlook.UserProperty propSentAs = null;
        try
        {
          // Any exception during the lookup is treated the same as a missing property, so such
          // items are left in place.
          propSentAs = mi_old.UserProperties.Find("Send as", Outlook.OlUserPropertyType.olText);
        }
        catch
        {
          propSentAs = null;
        };
        if (propSentAs != null)
        {
          string emailaddress = propSentAs.Value.ToString();
          string combined_string = "";
          string sent_items_folder_ID = "";
          string sent_items_folder_store_ID = "";

          if (Seldenix.Email_Utilities.IsValidEmail(emailaddress))
          {
            // The address comparison is exact and case-sensitive, and the loop stops at the first
            // match, so the earlier of two duplicate profiles wins.
            foreach (cMailprofile p in (ADXAddinModule.CurrentInstance as AddinModule).Settings.Profiles)
            {
              if (p.emailaddress == emailaddress)
              {
                combined_string = p.combined_string();
                sent_items_folder_ID = p.sent_items_folder_ID;
                sent_items_folder_store_ID = p.sent_items_folder_store_ID;
                break;
              }
            }
            (ADXAddinModule.CurrentInstance as AddinModule).log("xchangesender " + emailaddress);
            // An empty ID means no profile matched or the matched profile has no folder set; in
            // either case nothing is moved.
            if (sent_items_folder_ID != "")
            {
              try
              {
                (ADXAddinModule.CurrentInstance as AddinModule).log("Moving email to folder " + sent_items_folder_ID + "/" + sent_items_folder_store_ID);
                // Both the entry ID and the store ID are passed, so the folder can be found in a
                // store other than the default one.
                Outlook.MAPIFolder folder = (ADXAddinModule.CurrentInstance as AddinModule).OutlookApp.Session.GetFolderFromID(sent_items_folder_ID, sent_items_folder_store_ID);
                mi_old.Move(folder);
              }
              catch (Exception ex)
              {
                (ADXAddinModule.CurrentInstance as AddinModule).log("Exception when trying to move mail to folder " + sent_items_folder_ID + ": " + ex.ToString());
              }
            }
          }
        }
      }
    }

    public override void ItemChange(object item, object sourceFolder)
    {
    }

    public override void ItemRemove(object sourceFolder)
    {
    }

    public override void BeforeFolderMove(object moveTo, object sourceFolder, ADXCancelEventArgs e)
    {
    }

    public override void BeforeItemMove(object item, object moveTo, object sourceFolder, ADXCancelEventArgs e)
    {
    }
  }
} // namespace ChangeSender.
