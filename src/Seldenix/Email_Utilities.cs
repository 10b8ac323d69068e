using System.Collections;
using System.Text.RegularExpressions;

namespace Seldenix
{
  public class Email_Utilities
  {
    private const string address = @"[^\s<>""(),;:@]+@[^\s<>""(),;:@]+\.[^\s<>""(),;:@]+";

    /// <summary>
    /// True for one plain address such as sales@example.com.
    /// </summary>
    public static bool IsValidEmail(string email)
    {
      return email != null && Regex.IsMatch(email, "^" + address + "$");
    }

    /// <summary>
    /// The addresses in a To or Cc header value: "Sales" &lt;sales@example.com&gt;, bob@example.org; ...
    /// </summary>
    public static ArrayList Parse_Mailaddresses(string header)
    {
      ArrayList addresses = new ArrayList();
      if (header == null) return addresses;
      foreach (Match m in Regex.Matches(header, address)) addresses.Add(m.Value);
      return addresses;
    }
  }
}
