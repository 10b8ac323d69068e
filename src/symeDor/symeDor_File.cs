/*
 * Wraps a symeDor_Element tree as a file that starts with an XML declaration, and gives it
 * ini-style access. Values live at profile / section name="S" / entry name="E"; they are read with
 * a default, or written with any missing levels created. A new file has an unnamed root, so the
 * written file's top element is profile. On reading, that top element becomes the root, and
 * find_subelement matches the root's own name, so the same "profile" lookup works both before
 * writing and after reading. SetValue and GetValue simply pass through to the cc methods.
 */
using System;
using System.Text;

namespace symeDor
{
    public class symeDor_File
    {

        public symeDor_Element RootElement;
        public symeDor_File()
        {
            // An empty root name makes Write_to_file skip the root's own tags.
            RootElement = new symeDor_Element();
        }

        public symeDor_File(string import_from_filename)
        {
            RootElement = new symeDor_Element();
            // The result is not checked. A missing file leaves the tree empty, so every Get
            // returns its default, and a read that fails partway keeps whatever was parsed.
            Read_from_file(import_from_filename);
        }

        public bool Read_from_file(string filename)
        {
            if (!System.IO.File.Exists(filename)) return false;
            using (System.IO.TextReader infile = new System.IO.StreamReader(filename))
            {
                return Read_from_TextReader(infile);
            }
        }
        public bool Read_from_string(string instr)
        {
            System.IO.StringReader infile = new System.IO.StringReader(instr);
            return Read_from_TextReader(infile);
        }

        /// <summary>
        /// Skips text and any tags starting with ?xml until the first other tag, whose text becomes
        /// the root name; the root element then parses the rest. Returns false if the input ends
        /// before a root tag appears or before the root is closed.
        /// </summary>
        private bool Read_from_TextReader(System.IO.TextReader infile)
        {
            string txt;
            int nextch;
            while (true)
            {
                nextch = infile.Read();
                if (nextch < 0)
                    return false;
                char ch = (char)nextch;
                if (ch == '<')
                {
                    txt = "";
                    do
                    {
                        nextch = infile.Read();
                        if (nextch < 0)
                            return false;
                        ch = (char)nextch;
                        if (ch != '>')
                            txt += ch.ToString();
                    } while (ch != '>');
                    txt = txt.Trim();
                    if (!txt.StartsWith("?xml"))
                        break;
                }
            }
            RootElement.Name = txt;
            return RootElement.Read_from_file(infile);
        }

        /// <summary>
        /// Closes the writer once the tree is written. Convert_to_string can still read the text
        /// afterward, because closing a StringWriter leaves its StringBuilder intact.
        /// </summary>
        private void Write_to_TextWriter(System.IO.TextWriter outfile)
        {
            outfile.WriteLine("<?xml version = \"1.0\" encoding = \"UTF-8\" standalone = \"yes\" ?>");
            RootElement.Write_to_file(outfile, 0);
            outfile.Close();
        }

        public void Write_to_file(string filename)
        {
            using (System.IO.TextWriter outfile = new System.IO.StreamWriter(filename))
            {
                Write_to_TextWriter(outfile);
            }
        }

        public string Convert_to_string()
        {
            StringBuilder sb = new StringBuilder();
            System.IO.StringWriter sw = new System.IO.StringWriter(sb);
            Write_to_TextWriter(sw);
            return sb.ToString();
        }

        ////////////////////////////////////////////////////////////////////////
        /// wrapper functions for config files ( like ini file processing)
        ////////////////////////////////////////////////////////////////////////
        private symeDor_Element ccGetProfileValue(string section, string entry)
        {
            // Each level is looked up by its full element name, ignoring case, so section and
            // entry names also match without case. A missing level at any step yields null, which
            // the typed getters turn into their default.
            symeDor_Element profileelement = RootElement.find_subelement("profile");
            if (profileelement == null) return null; // couldn't find profile
            symeDor_Element sectionelement = profileelement.find_subelement("section name=\"" + section + "\"");
            if (sectionelement == null) return null; // couldn't find section
            symeDor_Element entryelement = sectionelement.find_subelement("entry name=\"" + entry + "\"");
            if (entryelement == null) return null; // couldn't find entry
            return entryelement;
        }

        public string ccGetProfileString(string section, string entry, string defaultvalue)
        {
            symeDor_Element returnval = ccGetProfileValue(section, entry);
            if (returnval == null) return defaultvalue;
            return returnval.tostring();
        }
        public int ccGetProfileInt(string section, string entry, int defaultvalue)
        {
            symeDor_Element returnval = ccGetProfileValue(section, entry);
            if (returnval == null) return defaultvalue;
            // toint uses Int32.Parse, so an entry that exists but is not numeric throws instead of
            // returning the default.
            return returnval.toint();
        }
        public long ccGetProfileLong(string section, string entry, long defaultvalue)
        {
            symeDor_Element returnval = ccGetProfileValue(section, entry);
            if (returnval == null) return defaultvalue;
            return returnval.tolong();
        }
        public bool ccGetProfileBool(string section, string entry, bool defaultvalue)
        {
            symeDor_Element returnval = ccGetProfileValue(section, entry);
            if (returnval == null) return defaultvalue;
            return returnval.tobool();
        }
        public DateTime ccGetProfileDateTime(string section, string entry, DateTime defaultvalue)
        {
            symeDor_Element returnval = ccGetProfileValue(section, entry);
            if (returnval == null) return defaultvalue;
            // toDateTime parses with the current culture, so the value must have been written
            // under a culture with the same date format.
            return returnval.toDateTime();
        }

        /// <summary>
        /// Finds or creates each level in turn, so setting the same section and entry twice
        /// overwrites one element instead of adding a second.
        /// </summary>
        private symeDor_Element ccMakeProfileValue(string section, string entry)
        {
            symeDor_Element profileelement = RootElement.find_subelement("profile");
            if (profileelement == null)
            {
                profileelement = new symeDor_Element("profile");
                RootElement.Add(profileelement);
            }
            symeDor_Element sectionelement = profileelement.find_subelement("section name=\"" + section + "\"");
            if (sectionelement == null)
            {
                sectionelement = new symeDor_Element("section name=\"" + section + "\"");
                profileelement.Add(sectionelement);
            }
            symeDor_Element entryelement = sectionelement.find_subelement("entry name=\"" + entry + "\"");
            if (entryelement == null)
            {
                entryelement = new symeDor_Element("entry name=\"" + entry + "\"");
                sectionelement.Add(entryelement);
            }
            return entryelement;
        }
        public void ccSetProfileValue(string section, string entry, string stringvalue)
        {
            ccMakeProfileValue(section, entry).set_value(stringvalue);
        }
        public void ccSetProfileValue(string section, string entry, int intvalue)
        {
            ccMakeProfileValue(section, entry).set_value(intvalue);
        }
        public void ccSetProfileValue(string section, string entry, long longvalue)
        {
            ccMakeProfileValue(section, entry).set_value(longvalue);
        }
        public void ccSetProfileValue(string section, string entry, bool boolvalue)
        {
            ccMakeProfileValue(section, entry).set_value(boolvalue);
        }
        public void ccSetProfileValue(string section, string entry, DateTime value)
        {
            ccMakeProfileValue(section, entry).set_value(value);
        }

        ////////////////////////////////////////////
        // alternate names for profile functions
        ///////////////////////////////////////////
        public void SetValue(string section, string entry, string stringvalue)
        {
            ccSetProfileValue(section, entry, stringvalue);
        }
        public void SetValue(string section, string entry, int intvalue)
        {
            ccSetProfileValue(section, entry, intvalue);
        }
        public void SetValue(string section, string entry, bool boolvalue)
        {
            ccSetProfileValue(section, entry, boolvalue);
        }
        public void SetValue(string section, string entry, DateTime value)
        {
            ccSetProfileValue(section, entry, value);
        }
        /// <summary>
        /// A missing entry returns defaultval, and the overload is chosen by the default's type;
        /// for example, GetValue("profile", "version", 1) reads an int.
        /// </summary>
        public string GetValue(string section, string entry, string defaultval)
        {
            return ccGetProfileString(section, entry, defaultval);
        }
        public int GetValue(string section, string entry, int defaultval)
        {
            return ccGetProfileInt(section, entry, defaultval);
        }
        public bool GetValue(string section, string entry, bool defaultval)
        {
            return ccGetProfileBool(section, entry, defaultval);
        }
        public DateTime GetValue(string section, string entry, DateTime defaultval)
        {
            return ccGetProfileDateTime(section, entry, defaultval);
        }
    }
}
