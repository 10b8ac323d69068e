/*
 * Holds an administrator's sender configuration: a random ID, an edit flag, a default address, the
 * fixed-sender settings and a list of cMailprofile entries, all covered by a validation code that
 * calc_validationcode builds from those fields. The object is saved as a symeDor config file by
 * Export_to_Cfg and read back by Import_from_Cfg. For Active Directory it is stored as a
 * <changesender> block inside a user's info attribute: ConvertToString and ConvertFromString build
 * and parse that block by passing it through a temporary file named config.xml.tmp.
 * Import_from_AD_user reads the block and adds a profile for each SMTP proxy address,
 * Insert_into_AD_user replaces the block, and Clear_AD_info_field removes it. Both loaders
 * recompute the validation code after reading and empty the profile list when it does not match
 * the stored one.
 */
using System;
using System.Linq;
using System.Text;
using System.IO;
using Microsoft.Win32;
using System.Collections;
using System.DirectoryServices;

using System.Windows.Forms;
using System.Xml.Serialization;

using ChangeSender;
using ChangeSenderAdminConfig;
using Base26Calculations;
using ConfigChangeSender;

namespace ChangeSenderAdminConfig
{
    /// <summary>
    /// All state is kept in public fields, which the loaders below write directly and
    /// calc_validationcode reads.
    /// </summary>
    [Serializable]
    public class cChangeSenderAdminConfig
    {
        const string ldapteststr = "";

        /// <summary>
        /// Format number that Export_to_Cfg and ConvertToString write, and the one used for the
        /// validation code of a new or saved config. The loaders also accept format 1, which reads
        /// different sections and combines the fields differently.
        /// </summary>
        const int Config_file_version =2;
        public bool allowProfileEdit; // was Choices
        public string ID;
        public string validationcode;

        public string default_email;
        public ArrayList Mailprofiles;

        public string fixedSender; // Fixed senders copied from AD (nonempty if and only if name is fixed and from AD) 
        public string fixedSenderNewEmail; // Fixed senders copied from AD (nonempty if and only if name is fixed and email is not fixed)
        public string AD_user;

        /// <summary>
        /// The depreciated_ fields are set and read only on the format-1 paths: Import_from_Cfg,
        /// ConvertFromString and calc_validationcode(1). Format-2 data never fills them.
        /// </summary>
        public int depreciated_Choices; // For backwards compatability
        public bool depreciated_allowNameEdit;
        public string depreciated_fixedSenderName;
        public string depreciated_fixedSenderEmail;

        /// <summary>
        /// Starts with an empty profile list and editing allowed, then draws an eight-character
        /// random Base26 ID. The validation code is computed after the ID because the code covers
        /// the ID. default_email is not set here.
        /// </summary>
        public cChangeSenderAdminConfig()
        {
            AD_user = "";
            Clear();

            Base26 random_id = new Base26();
            random_id.Random(8);
            ID = random_id.ToString();

            validationcode = calc_validationcode(Config_file_version).ToString();
        }

        /// <summary>
        /// Adds the fields together with Base26 addition to form one code. The fields used, and
        /// their order, depend on the format, so a stored code must be checked against the format
        /// it was written under. Format 1 covers Choices, the two old fixed-sender fields, the
        /// default address, the ID, the name-edit flag and each profile. Any other format covers
        /// the ID, the edit flag, each profile, the default address, fixedSender and
        /// fixedSenderNewEmail. Mailprofiles must hold only cMailprofile items; any other item
        /// makes the as-cast give null, and the call on it throws.
        /// </summary>
        public Base26 calc_validationcode(int file_version)
        {
            Base26 calc;
            if (file_version == 1)
            {
                // Seven copies of one character computed from Choices, so that the Choices value
                // enters the code.
                calc = new Base26(new string((char)(depreciated_Choices + 66), 7)) + new Base26(depreciated_fixedSenderName)
                + new Base26(depreciated_fixedSenderEmail) + new Base26(default_email)
                + new Base26(ID);
                if (depreciated_allowNameEdit) calc = calc + new Base26("ALLOWNE");
                for (int i = 0; i < Mailprofiles.Count; i++)
                {
                    calc = calc + (Mailprofiles[i] as cMailprofile).validationcode(file_version);
                }
                return calc;
            }
            else
            {
                calc = new Base26(ID);
                // Boolean flags enter the code as fixed words, and each word is added only when
                // its flag is true.
                if (allowProfileEdit) calc = calc + new Base26("ALLOWEDIT");
                for (int i = 0; i < Mailprofiles.Count; i++)
                {
                    calc = calc + (Mailprofiles[i] as cMailprofile).validationcode(file_version);
                }
                calc = calc + new Base26(default_email);
                calc = calc + new Base26(fixedSender);
                calc = calc + new Base26(fixedSenderNewEmail);
                return calc;
            }
        }

        /// <summary>
        /// Resets only the edit flag, the profile list and the two fixed-sender fields. ID,
        /// default_email, AD_user and validationcode keep their current values.
        /// </summary>
        private void Clear()
        {
            allowProfileEdit = true;
            Mailprofiles = new ArrayList();
            fixedSender = "";
            fixedSenderNewEmail = "";
        }

        /// <summary>
        /// Turns each character that is special in an LDAP search filter into a backslash and two
        /// hex digits, so the account name is matched literally inside the sAMAccountName clause.
        /// For example, "a*b" becomes "a\2ab". A null input becomes an empty string.
        /// </summary>
        private static string EscapeLdapFilterValue(string value)
        {
            if (value == null) return "";
            StringBuilder sb = new StringBuilder();
            foreach (char c in value)
            {
                switch (c)
                {
                    case '\\': sb.Append("\\5c"); break;
                    case '*': sb.Append("\\2a"); break;
                    case '(': sb.Append("\\28"); break;
                    case ')': sb.Append("\\29"); break;
                    case '\0': sb.Append("\\00"); break;
                    default: sb.Append(c); break;
                }
            }
            return sb.ToString();
        }

        /// <summary>
        /// Removes the &lt;changesender&gt; block from the info attribute of each user with this
        /// account name. It searches every naming context that rootDSE lists and, unlike the import
        /// and insert methods, keeps going after a match. Any directory or string error is
        /// swallowed and ends the loop.
        /// </summary>
        public void Clear_AD_info_field(string username)
        {
            try
            {
                string acctName = EscapeLdapFilterValue(username);
                DirectoryEntry root = new DirectoryEntry("LDAP://rootDSE");

                foreach (string context in root.Properties["namingContexts"])
                {
                    DirectoryEntry dir = new DirectoryEntry("LDAP://" + context);
                    DirectorySearcher searcher = new DirectorySearcher(dir)
                    {
                        Filter = "(&(objectCategory=person)(objectClass=user)(SAmAccountName=" + acctName + "))"
                    };
                    SearchResult result = searcher.FindOne();
                    if (result != null)
                    {
                        DirectoryEntry user = result.GetDirectoryEntry();
                        string tstr = "";
                        if (user.Properties["info"].Value != null) tstr = user.Properties["info"].Value.ToString();
                        string infostr_lower = tstr.ToLower();
                        string tag = "changesender";
                        // Both tags are found in a lowercased copy, so their case in the stored
                        // text does not matter, while the cut is made on the original text. The
                        // closing tag "</changesender>" is 3 + 12 = 15 characters long, so the
                        // text after it is kept together with everything before the opening tag.
                        if (infostr_lower.IndexOf("<" + tag + ">") >= 0 && infostr_lower.IndexOf("</" + tag + ">") > 0)
                            tstr = tstr.Substring(0, infostr_lower.IndexOf("<" + tag + ">")) + tstr.Substring(infostr_lower.IndexOf("</" + tag + ">") + 3 + tag.Length);

                        // The value is written back and committed even when no block was found, in
                        // which case its text is unchanged.
                        user.Properties["info"].Value = tstr;
                        user.CommitChanges();
                    }
                }

            }
            catch
            {
            }
        }

        /// <summary>
        /// Loads an AD user's configuration: first the stored &lt;changesender&gt; block, then one
        /// profile for each SMTP proxy address not already present. Returns true at the first
        /// naming context that holds the account. Returns false when no context matches or any
        /// exception occurs; by then Clear has already emptied the profile list.
        /// </summary>
        public bool Import_from_AD_user(string username)
        {
            AD_user = username;
            string acctName = username;
            Clear();
            try
            {
                DirectoryEntry root = new DirectoryEntry("LDAP://rootDSE");

                foreach (string context in root.Properties["namingContexts"])
                {
                    DirectoryEntry dir = new DirectoryEntry("LDAP://" + context);
                    DirectorySearcher searcher = new DirectorySearcher(dir)
                    {
                        Filter = "(&(objectCategory=person)(objectClass=user)(SAmAccountName=" + EscapeLdapFilterValue(acctName) + "))"
                    };

                    SearchResult result = searcher.FindOne();
                    if (result != null)
                    {
                        DirectoryEntry user = result.GetDirectoryEntry();
                        string decorative_name = "";
                        // The display name starts as cn and is replaced by displayName when that
                        // attribute exists; an empty result at either step falls back to the
                        // account name. For example, cn "u1" with displayName "User One" gives
                        // "User One".
                        if (user.Properties["cn"].Value != null) decorative_name = user.Properties["cn"].Value.ToString();
                        if (decorative_name == "") decorative_name = acctName;
                        if (user.Properties["displayName"].Value != null) decorative_name = user.Properties["displayName"].Value.ToString();
                        if (decorative_name == "") decorative_name = acctName;
                        if (user.Properties["info"].Value != null)
                        {
                            string tstr = user.Properties["info"].Value.ToString();
                            // The stored block is parsed before the proxy loop, so profiles from
                            // the stored config come first and proxy addresses only add the ones
                            // that are missing.
                            ConvertFromString(tstr);
                        }
                        // default_email is reset after the stored block has been read, so it
                        // always comes from the proxy addresses. The last entry with an upper-case
                        // "SMTP:" prefix sets it, and it stays empty when no entry has that
                        // prefix.
                        default_email = "";
                        foreach (string str in result.Properties["proxyaddresses"])
                        {
                            if (str.StartsWith("SMTP:"))
                            {
                                default_email = str.Substring(5).ToLower();
                            }
                            // Every SMTP address, whatever the case of its prefix, is lowercased
                            // and compared exactly against the existing profile addresses. New
                            // addresses become profiles marked as from AD and shown in options.
                            if (str.ToLower().StartsWith("smtp:"))
                            {
                                string emaddr = str.Substring(5).ToLower();
                                bool exists = false;
                                foreach (cMailprofile thisprofile in Mailprofiles) if (thisprofile.emailaddress == emaddr) exists = true;
                                if (!exists)
                                {
                                    cMailprofile newprofile = new cMailprofile();
                                    newprofile.decorative_name = decorative_name;
                                    newprofile.emailaddress = emaddr;
                                    newprofile.from_AD = true;
                                    newprofile.display_in_options = true;
                                    Mailprofiles.Add(newprofile);
                                }
                            }
                        }
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Writes this config into the info attribute of the first matching account. Any existing
        /// &lt;changesender&gt; block is cut out and the new one appended, so other text in info is
        /// kept. The config string is built before the search, which also refreshes validationcode
        /// and rewrites config.xml.tmp. Returns false when no naming context holds the account or
        /// when any step throws.
        /// </summary>
        public bool Insert_into_AD_user(string username)
        {
            string configstr = ConvertToString();

            try
            {
                string acctName = EscapeLdapFilterValue(username);
                DirectoryEntry root = new DirectoryEntry("LDAP://rootDSE");

                foreach (string context in root.Properties["namingContexts"])
                {
                    DirectoryEntry dir = new DirectoryEntry("LDAP://" + context);
                    DirectorySearcher searcher = new DirectorySearcher(dir)
                    {
                        Filter = "(&(objectCategory=person)(objectClass=user)(SAmAccountName=" + acctName + "))"
                    };
                    SearchResult result = searcher.FindOne();
                    if (result != null)
                    {
                        DirectoryEntry user = result.GetDirectoryEntry();
                        string infostr = "";
                        if (user.Properties["info"].Value != null) infostr = user.Properties["info"].Value.ToString();

                        string tstr = infostr.ToLower();
                        string tag = "changesender";
                        if (tstr.IndexOf("<" + tag + ">") >= 0 && tstr.IndexOf("</" + tag + ">") > 0)
                            infostr = infostr.Substring(0, tstr.IndexOf("<" + tag + ">")) + infostr.Substring(tstr.IndexOf("</" + tag + ">") + 3 + tag.Length);

                        infostr += configstr;
                        user.Properties["info"].Value = infostr;
                        user.CommitChanges();
                        return true;
                    }
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Builds the one-line block stored in AD:
        /// &lt;changesender&gt;&lt;version&gt;2&lt;/version&gt;&lt;v2content&gt;…&lt;/v2content&gt;&lt;/changesender&gt;.
        /// The inner part is the Export_to_Cfg file with its line breaks dropped. The validation
        /// code is refreshed first, and the temporary file is created in the current working
        /// directory and left there.
        /// </summary>
        public string ConvertToString()
        {
            validationcode = calc_validationcode(Config_file_version).ToString();

            string tempfilename = "config.xml.tmp";
            Export_to_Cfg(tempfilename);

            string configstr = "";
            configstr = configstr + "<changesender>";
            configstr = configstr + "<version>" + Config_file_version + "</version>";
            configstr = configstr + "<v2content>";
            System.IO.TextReader afile = new System.IO.StreamReader(tempfilename);
            // ReadLine drops the line endings, so the file's lines are joined into one string
            // without separators.
            while (afile.Peek() >= 0)
            {
                configstr = configstr + afile.ReadLine();
            }
            afile.Close();

            configstr = configstr + "</v2content>";
            configstr = configstr + "</changesender>";

            return configstr;
        }

        /// <summary>
        /// Returns the text between the first &lt;name&gt; and the first &lt;/name&gt;, or
        /// defaultval when either tag is missing. The tags are matched ignoring case, but the text
        /// is cut from the original string. Example: for fromstr "&lt;A&gt;x&lt;/a&gt;" and name
        /// "a", the opening tag is at 0 and is 3 characters long, and the closing tag is at 4, so
        /// the length is 4 − 0 − 3 = 1 and the result is "x".
        /// </summary>
        private string xmlgetstring(string fromstr, string inname, string defaultval)
        {
            string name = inname.ToLower();
            string lowerstr = fromstr.ToLower();
            if (lowerstr.IndexOf("<" + name + ">") >= 0 && lowerstr.IndexOf("</" + name + ">") > 0)
                return fromstr.Substring(lowerstr.IndexOf("<" + name + ">") + (name.Length + 2), lowerstr.IndexOf("</" + name + ">") - lowerstr.IndexOf("<" + name + ">") - (name.Length + 2));
            else return defaultval;
        }

        /// <summary>
        /// Does the same extraction as xmlgetstring, but on the lowercased text, then parses the
        /// result with Int32.Parse, which throws on non-numeric or out-of-range content. Names are
        /// lowercased too, so "Choices" matches &lt;choices&gt;.
        /// </summary>
        private int xmlgetint(string fromstr, string inname, int defaultval)
        {
            string name = inname.ToLower();
            string lowerstr = fromstr.ToLower();
            if (lowerstr.IndexOf("<" + name + ">") >= 0 && lowerstr.IndexOf("</" + name + ">") > 0)
                return Int32.Parse(lowerstr.Substring(lowerstr.IndexOf("<" + name + ">") + (name.Length + 2), lowerstr.IndexOf("</" + name + ">") - lowerstr.IndexOf("<" + name + ">") - (name.Length + 2)));
            else return defaultval;
        }

        private bool xmlgetbool(string fromstr, string name, bool defaultval)
        {
            // The default is turned into "True" or "False" and passed through. A missing tag
            // therefore yields the default, and any present text other than "true" (in any case)
            // yields false.
            return xmlgetstring(fromstr, name, "" + defaultval).ToLower() == "true";
        }

        /// <summary>
        /// Parses a &lt;changesender&gt; block in the format-2 layout that ConvertToString writes,
        /// or in the older format-1 layout. Returns false for null input, a missing or empty block,
        /// or an unknown version. The version defaults to 1 when there is no &lt;version&gt; tag.
        /// </summary>
        public bool ConvertFromString(string instr)
        {
            if (instr == null) return false;
            string pstr = xmlgetstring(instr, "changesender", "");
            if (pstr == "") return false;

            int version = xmlgetint(pstr, "version", 1);
            if (version == 1)
            {
                depreciated_Choices = xmlgetint(pstr, "Choices", 1);
                string fixedSenderName = xmlgetstring(pstr, "fixedSenderName", "");
                string fixedSenderEmail = xmlgetstring(pstr, "fixedSenderEmail", "");
                depreciated_allowNameEdit = xmlgetbool(pstr, "allowNameEdit", true);

                // Only a Choices value of 2 or more adds the old fixed address as a profile, and
                // only if no profile already has that address, compared without case.
                if (depreciated_Choices >= 2)
                {
                    bool exists = false;

                    foreach (cMailprofile thisprofile in Mailprofiles) if (thisprofile.emailaddress.ToLower() == fixedSenderEmail.ToLower()) exists = true;
                    if (!exists)
                    {
                        cMailprofile newprofile = new cMailprofile();
                        newprofile.decorative_name = fixedSenderName;
                        newprofile.emailaddress = fixedSenderEmail.ToLower();
                        newprofile.from_AD = true;
                        newprofile.display_in_options = true;
                        Mailprofiles.Add(newprofile);
                    }
                }
                return true;
            }
            else if (version == 2)
            {
                // v2content is taken from the whole input and written to config.xml.tmp in the
                // working directory so that Import_from_Cfg can parse it as a file. The format-2
                // branch returns true whatever Import_from_Cfg reports.
                string v2content = xmlgetstring(instr, "v2content", "");
                string tempfilename = "config.xml.tmp";
                System.IO.File.Delete(tempfilename);

                System.IO.StreamWriter tmpfile = new System.IO.StreamWriter(tempfilename, false);
                tmpfile.Write(v2content);
                tmpfile.Close();
                Import_from_Cfg(tempfilename);
                return true;
            }

            else return false;
        }

        /// <summary>
        /// Writes the config as a symeDor file. The format version, flags, addresses and profiles
        /// go under section "profile"; the ID and validation code go under section "config". An
        /// empty ID is first replaced by a new random one, because the validation code covers the
        /// ID. Any existing file is deleted and then written again.
        /// </summary>
        public void Export_to_Cfg(string filename)
        {
            if (ID == "") { Base26 random_id = new Base26(); random_id.Random(8); ID = random_id.ToString(); }
            validationcode = calc_validationcode(Config_file_version).ToString();
            System.IO.File.Delete(filename);

            symeDor.symeDor_File cfgfile = new symeDor.symeDor_File();
            cfgfile.SetValue("profile", "version", Config_file_version);

            cfgfile.SetValue("profile", "allowProfileEdit", allowProfileEdit);
            cfgfile.SetValue("profile", "default_email", default_email);
            cfgfile.SetValue("profile", "fixedSender", fixedSender);
            cfgfile.SetValue("profile", "fixedSenderNewEmail", fixedSenderNewEmail);
            // The profile count is written so that Import_from_Cfg knows how many indexed profile
            // entries to read back.
            cfgfile.SetValue("profile", "nMailprofiles", Mailprofiles.Count);
            for (int i = 0; i < Mailprofiles.Count; i++)
            {
                (Mailprofiles[i] as cMailprofile).write_to_xml(cfgfile, "profile", i);
            }
            cfgfile.SetValue("config", "ID", ID);
            cfgfile.SetValue("config", "validationcode", validationcode);
            cfgfile.Write_to_file(filename);
        }

        /// <summary>
        /// Loads a symeDor config file of either format. Returns false when the file is missing,
        /// when the stored validation code differs from the one recomputed from the loaded fields,
        /// or when any exception occurs. In the last two cases the profiles and fixed-sender fields
        /// are emptied, while the other loaded fields keep their new values.
        /// </summary>
        public bool Import_from_Cfg(string filename)
        {
            if (!System.IO.File.Exists(filename)) return false;

            try
            {
                symeDor.symeDor_File config_file = new symeDor.symeDor_File(filename);
                /////////// convert from old style version //////
                int file_version = config_file.GetValue("profile", "version", 1);
                if (file_version == 1)
                {
                    int Choices = config_file.GetValue("config", "choices", 1);
                    depreciated_Choices = Choices;
                    // Format-1 files allow editing only when Choices is 0, and both fixed-sender
                    // fields take the old fixed email.
                    allowProfileEdit = (Choices == 0);
                    depreciated_allowNameEdit = config_file.GetValue("config", "allowNameEdit", false);
                    default_email = config_file.GetValue("config", "default_email", "");
                    depreciated_fixedSenderName = config_file.GetValue("config", "fixedSenderName", "");
                    depreciated_fixedSenderEmail = config_file.GetValue("config", "fixedSenderEmail", "");
                    fixedSender = depreciated_fixedSenderEmail;
                    fixedSenderNewEmail = depreciated_fixedSenderEmail;

                    Mailprofiles.Clear();
                    int nprofiles = config_file.GetValue("config", "nEmails", 0);
                    for (int i = 0; i < nprofiles; i++)
                    {
                        cMailprofile newprofile = new cMailprofile();
                        newprofile.read_from_xml(config_file, "config", i, file_version);

                        bool found = false;
                        // A profile whose address exactly equals an earlier one is dropped, so
                        // duplicate addresses in the file keep only their first entry.
                        foreach (cMailprofile mailprofile in Mailprofiles) if (mailprofile.emailaddress == newprofile.emailaddress)
                            {
                                found = true;
                                break;
                            }
                        if (!found) Mailprofiles.Add(newprofile);
                    }
                    // The ID must be loaded before the code is recomputed, because both formats
                    // include it in the code.
                    ID = config_file.GetValue("config", "ID", "");
                    string vcodegiven = config_file.GetValue("config", "validationcode", "");

                    validationcode = calc_validationcode(file_version).ToString();
                    if (validationcode != vcodegiven)
                    {
                        Mailprofiles.Clear();
                        fixedSender = "";
                        fixedSenderNewEmail = "";
                        return false;
                    }
                    return true;
                }


                ////////////////  file_version > 1 ///////////
                allowProfileEdit = config_file.GetValue("profile", "allowProfileEdit", false);
                // A missing allowProfileEdit entry means editing is not allowed, unlike the
                // constructor, which starts with editing allowed.
                default_email = config_file.GetValue("profile", "default_email", "");
                fixedSender = config_file.GetValue("profile", "fixedSender", "");
                fixedSenderNewEmail = config_file.GetValue("profile", "fixedSenderNewEmail", "");
                Mailprofiles.Clear();
                int nprof = config_file.GetValue("profile", "nMailprofiles", 0);
                for (int i = 0; i < nprof; i++)
                {
                    cMailprofile newprofile = new cMailprofile();
                    newprofile.read_from_xml(config_file, "profile", i, file_version);

                    bool found = false;
                    foreach (cMailprofile mailprofile in Mailprofiles) if (mailprofile.emailaddress == newprofile.emailaddress)
                        {
                            found = true;
                            break;
                        }

                    if (!found) Mailprofiles.Add(newprofile);
                }
                ID = config_file.GetValue("config", "ID", "");
                string validcodestr = config_file.GetValue("config", "validationcode", "");
                validationcode = calc_validationcode(file_version).ToString();
                if (validationcode != validcodestr)
                {
                    Mailprofiles.Clear();
                    fixedSender = "";
                    fixedSenderNewEmail = "";
                    return false;
                }

                return true;
            }
            catch (Exception)
            {
                Mailprofiles.Clear();
                fixedSender = "";
                fixedSenderNewEmail = "";
                return false;
            }
        }

        /// <summary>
        /// Shows FormRestrictions modally with this very instance, not a copy, and reports whether
        /// the form closed with OK.
        /// </summary>
        public bool Edit()
        {
            FormRestrictions configform = new FormRestrictions();
            configform.currentconfig = this;
            if (configform.ShowDialog() == DialogResult.OK)
                return true;
            return false;
        }

    }

}
