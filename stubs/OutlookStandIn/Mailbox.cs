// Stand-in Outlook: the mailbox it is given (a folder of .eml files, one subfolder per mail folder)
// and the user's signature files (AppData/Microsoft/Signatures).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Outlook;

namespace OutlookStandIn
{
    public static class Mailbox
    {
        /// <summary>Each subfolder becomes the default folder of that name (Inbox, Sent Items, ...) or a
        /// new folder; each .eml file in it a received mail.</summary>
        public static void Load(NameSpace ns, string folder)
        {
            foreach (string dir in Directory.GetDirectories(folder)) LoadFolder(ns.Root, dir);
        }

        static void LoadFolder(MAPIFolder parent, string dir)
        {
            MAPIFolder f = parent.AddFolder(Path.GetFileName(dir));
            foreach (string file in Directory.GetFiles(dir, "*.eml").OrderBy(x => x)) f.Items.Add(ReadEml(file));
            foreach (string sub in Directory.GetDirectories(dir)) LoadFolder(f, sub);
        }

        /// <summary>From, To, Cc and Subject from the headers (folded lines joined), the rest as body.</summary>
        public static MailItem ReadEml(string file)
        {
            string[] parts = Regex.Split(File.ReadAllText(file).Replace("\r\n", "\n"), "\n\n");
            Dictionary<string, string> headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (string line in Regex.Split(parts[0], "\n(?![ \t])"))
            {
                int colon = line.IndexOf(':');
                if (colon > 0) headers[line.Substring(0, colon).Trim()] = Regex.Replace(line.Substring(colon + 1), @"\s+", " ").Trim();
            }
            Func<string, string> h = name => headers.ContainsKey(name) ? headers[name] : "";
            string from = h("From");
            return new MailItem
            {
                SenderEmailAddress = Addresses(from).FirstOrDefault() ?? "",
                SenderName = from.Contains("<") ? from.Substring(0, from.IndexOf('<')).Trim().Trim('"') : from,
                To = h("To"),
                CC = h("Cc"),
                Subject = h("Subject"),
                Body = string.Join("\r\n\r\n", parts.Skip(1)).Replace("\n", "\r\n"),
                Sent = true,
            };
        }

        public static IEnumerable<string> Addresses(string header)
        {
            return Regex.Matches(header ?? "", @"[^\s<>"",;:]+@[^\s<>"",;:]+").Cast<Match>().Select(m => m.Value);
        }

        static string SignatureFolder
        {
            get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Microsoft", "Signatures"); }
        }

        /// <summary>One file per signature name: the .txt one where there is one.</summary>
        public static IEnumerable<string> SignatureFiles()
        {
            if (!Directory.Exists(SignatureFolder)) return new string[0];
            return Directory.GetFiles(SignatureFolder)
                .Where(f => new[] { ".txt", ".htm", ".rtf" }.Contains(Path.GetExtension(f).ToLowerInvariant()))
                .GroupBy(f => Path.GetFileNameWithoutExtension(f))
                .Select(g => g.OrderBy(f => Path.GetExtension(f).ToLowerInvariant() == ".txt" ? 0 : 1).First())
                .OrderBy(f => f).ToList();
        }

        public static string SignatureText(string file)
        {
            string text = File.ReadAllText(file);
            switch (Path.GetExtension(file).ToLowerInvariant())
            {
                case ".htm": text = Regex.Replace(text, "<[^>]*>", ""); break;
                case ".rtf": text = Regex.Replace(text, @"\\[a-z]+-?\d* ?|[{}]", ""); break;
            }
            return text.Trim();
        }
    }
}
