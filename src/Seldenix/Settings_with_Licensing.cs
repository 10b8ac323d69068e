namespace Seldenix
{
  /// <summary>
  /// Base of a product's settings: the licence fields that Licensing reads and writes. The product
  /// stores them in its own file through SaveSettings and LoadSettings.
  /// </summary>
  public class Settings_with_Licensing
  {
    public string ID;
    public string Code;
    public string Init;
    public string Activationcode;
    public string LicensedUntil;
    public bool Warned_about_5_days_left;

    public Settings_with_Licensing()
    {
      Settings_with_Licensing_Init();
    }

    /// <summary>
    /// Resets the licence: a new random 8-letter ID, no trial start, no licence code, no warning given.
    /// </summary>
    public void Settings_with_Licensing_Init()
    {
      Base26Calculations.Base26 random_id = new Base26Calculations.Base26();
      random_id.Random(8);
      ID = random_id.ToString();
      Code = "";
      Init = "";
      Activationcode = "";
      LicensedUntil = "";
      Warned_about_5_days_left = false;
    }

    public virtual void SaveSettings()
    {
    }

    public virtual void LoadSettings(bool ignore_cache)
    {
    }
  }
}
