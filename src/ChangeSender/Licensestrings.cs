namespace ChangeSender
{
  /// <summary>
  /// The configuration dialog's text for each Licensing.Licensestate().
  /// </summary>
  public class Licensestrings
  {
    public static string strLicensestate0 = "Trial version: the trial period is running.";
    public static string strLicensestate1 = "Trial version: the trial period is over.";
    public static string strLicensestate2 = "Licensed";
    public static string strLicensestate3 = "The licence has expired.";
  }
}
