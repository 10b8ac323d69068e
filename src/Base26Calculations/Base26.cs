using System;
using System.Collections.Generic;
using System.Text;

namespace Base26Calculations
{
  /// <summary>
  /// A non-negative number of any size, written with the letters A (0) to Z (25). Sums of these
  /// are the validation codes of ChangeSender.config, of .cfg files and of profiles.
  /// </summary>
  public class Base26
  {
    // Digits 0..25, least significant first.
    private List<int> digits = new List<int>();
    private static readonly Random random = new Random();

    public Base26()
    {
    }

    /// <summary>
    /// Reads the text as a number with one digit per character (character code + 1, base 65537),
    /// so that every different text gives a different number. Null and "" give zero.
    /// </summary>
    public Base26(string text)
    {
      if (text == null) return;
      foreach (char c in text)
      {
        int carry = c + 1;
        for (int i = 0; i < digits.Count; i++)
        {
          long d = (long)digits[i] * 65537 + carry;
          digits[i] = (int)(d % 26);
          carry = (int)(d / 26);
        }
        while (carry > 0)
        {
          digits.Add(carry % 26);
          carry /= 26;
        }
      }
    }

    /// <summary>
    /// Replaces the number with n random digits.
    /// </summary>
    public void Random(int n)
    {
      digits = new List<int>();
      lock (random)
      {
        for (int i = 0; i < n; i++) digits.Add(random.Next(26));
      }
    }

    public static Base26 operator +(Base26 a, Base26 b)
    {
      Base26 sum = new Base26();
      int carry = 0;
      for (int i = 0; i < Math.Max(a.digits.Count, b.digits.Count) || carry > 0; i++)
      {
        int d = carry + (i < a.digits.Count ? a.digits[i] : 0) + (i < b.digits.Count ? b.digits[i] : 0);
        sum.digits.Add(d % 26);
        carry = d / 26;
      }
      while (sum.digits.Count > 0 && sum.digits[sum.digits.Count - 1] == 0) sum.digits.RemoveAt(sum.digits.Count - 1);
      return sum;
    }

    /// <summary>
    /// The letters, most significant first; zero gives "".
    /// </summary>
    public override string ToString()
    {
      StringBuilder sb = new StringBuilder();
      for (int i = digits.Count - 1; i >= 0; i--) sb.Append((char)('A' + digits[i]));
      return sb.ToString();
    }
  }
}
