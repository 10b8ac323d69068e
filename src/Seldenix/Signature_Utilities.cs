using System;
using System.Collections.Generic;
using System.IO;

namespace Seldenix
{
  public class Signature_Utilities
  {
    /// <summary>
    /// The names of the user's Outlook signatures (AppData\Microsoft\Signatures, .htm, .rtf or
    /// .txt), each once; null when there are none.
    /// </summary>
    public static string[] SignatureList()
    {
      string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "Signatures");
      if (!Directory.Exists(folder)) return null;
      List<string> names = new List<string>();
      foreach (string file in Directory.GetFiles(folder))
      {
        string extension = Path.GetExtension(file).ToLowerInvariant();
        string name = Path.GetFileNameWithoutExtension(file);
        if ((extension == ".htm" || extension == ".rtf" || extension == ".txt") && !names.Contains(name)) names.Add(name);
      }
      if (names.Count == 0) return null;
      names.Sort(StringComparer.OrdinalIgnoreCase);
      return names.ToArray();
    }
  }
}
