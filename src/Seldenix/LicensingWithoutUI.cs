using System;
using System.Globalization;
using System.IO;
using System.Net;

namespace Seldenix
{
  /// <summary>
  /// The licence rules that need no window: a 30-day trial from the first start (Init), or a
  /// licence granted by the licence server (Activationcode, valid until LicensedUntil if set).
  /// The server's base URL is the environment variable SELDENIX_LICENSE_SERVER; without it every
  /// online call counts as refused.
  /// </summary>
  public class LicensingWithoutUI
  {
    public const int Trial_days = 30;
    protected string Productcode;
    protected Settings_with_Licensing Settings;

    public LicensingWithoutUI(string productcode, Settings_with_Licensing settings)
    {
      Productcode = productcode;
      Settings = settings;
    }

    /// <summary>
    /// "yyyyMMdd" to a date; "" or text of another form gives DateTime.MinValue.
    /// </summary>
    public static DateTime Timestring_to_DateTime(string timestring)
    {
      DateTime d;
      if (DateTime.TryParseExact(timestring, "yyyyMMdd", CultureInfo.InvariantCulture, DateTimeStyles.None, out d)) return d;
      return DateTime.MinValue;
    }

    public static string DateTime_to_Timestring(DateTime d)
    {
      return d.ToString("yyyyMMdd", CultureInfo.InvariantCulture);
    }

    public int Trial_days_left()
    {
      DateTime init = Timestring_to_DateTime(Settings.Init);
      if (init == DateTime.MinValue) return Trial_days;
      return Trial_days - (DateTime.Today - init).Days;
    }

    /// <summary>
    /// 0 trial running, 1 trial over, 2 licensed, 3 licence expired.
    /// </summary>
    public int Licensestate()
    {
      if (!string.IsNullOrEmpty(Settings.Activationcode))
      {
        if (string.IsNullOrEmpty(Settings.LicensedUntil) || Timestring_to_DateTime(Settings.LicensedUntil) >= DateTime.Today) return 2;
        return 3;
      }
      return Trial_days_left() > 0 ? 0 : 1;
    }

    public bool Is_valid()
    {
      int state = Licensestate();
      return state == 0 || state == 2;
    }

    /// <summary>
    /// True when there is no activation code to check; otherwise only when the licence server
    /// accepts it.
    /// </summary>
    public bool Validate_license_online()
    {
      if (string.IsNullOrEmpty(Settings.Activationcode)) return true;
      return Ask_license_server("validate", Settings.Code) != null;
    }

    /// <summary>
    /// Asks base URL + command with the product, ID and codes. The answer's lines after a first
    /// line "OK", or null when there is no server, it refuses or it cannot be reached.
    /// </summary>
    protected string[] Ask_license_server(string command, string code)
    {
      string server = Environment.GetEnvironmentVariable("SELDENIX_LICENSE_SERVER");
      if (string.IsNullOrEmpty(server)) return null;
      try
      {
        HttpWebRequest request = (HttpWebRequest)WebRequest.Create(server.TrimEnd('/') + "/" + command
          + "?product=" + Uri.EscapeDataString(Productcode) + "&id=" + Uri.EscapeDataString(Settings.ID ?? "")
          + "&code=" + Uri.EscapeDataString(code ?? "") + "&activationcode=" + Uri.EscapeDataString(Settings.Activationcode ?? ""));
        request.Timeout = 10000;
        using (HttpWebResponse response = (HttpWebResponse)request.GetResponse())
        using (StreamReader reader = new StreamReader(response.GetResponseStream()))
        {
          string[] lines = reader.ReadToEnd().Replace("\r", "").Split('\n');
          if (response.StatusCode != HttpStatusCode.OK || lines[0] != "OK") return null;
          string[] answer = new string[lines.Length - 1];
          Array.Copy(lines, 1, answer, 0, answer.Length);
          return answer;
        }
      }
      catch (Exception)
      {
        return null;
      }
    }
  }
}
