/*
 * Provides a small XML-like tree in which each symeDor_Element has a name, a text value and child
 * elements, and can write itself out and parse itself back recursively. A name may carry attribute
 * text such as section name="x"; only the part before the first space is used for closing tags and
 * for matching them when reading. Values are HTML-encoded on write and decoded on read through
 * Globals. Typed setters and getters convert values to and from text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Net;

namespace symeDor
{
    public class symeDor_Element
    {
        public string Name;
        private string Value;
        public List<symeDor_Element> sub_elements;
        public symeDor_Element()
        {
            Name = "";
            Value = "";
            sub_elements = new List<symeDor_Element>();
        }
        ////// new style tags
        public symeDor_Element(string newName, string newValue)
        {
            Name = newName;
            set_value(newValue);
            sub_elements = new List<symeDor_Element>();
        }
        public symeDor_Element(string newName, int newValue)
        {
            Name = newName;
            set_value(newValue);
            sub_elements = new List<symeDor_Element>();
        }
        public symeDor_Element(string newName, long newValue)
        {
            Name = newName;
            set_value(newValue);
            sub_elements = new List<symeDor_Element>();
        }
        public symeDor_Element(string newName, bool newValue)
        {
            Name = newName;
            set_value(newValue);
            sub_elements = new List<symeDor_Element>();
        }
        //////

        /// old style tags
        public symeDor_Element(string newName)
        {
            Name = newName;
            Value = "";
            sub_elements = new List<symeDor_Element>();
        }
        /// <summary>
        /// This is a shallow copy: the copy and the source share one sub_elements list, so a child
        /// added to either one shows in both.
        /// </summary>
        public symeDor_Element(symeDor_Element from) // shallow copy
        {
            Name = from.Name;
            Value = from.Value;
            sub_elements = from.sub_elements;
        }
        public void CopyFrom(symeDor_Element from) // shallow copy
        {
            Name = from.Name;
            Value = from.Value;
            sub_elements = from.sub_elements;
        }
        public void Add(symeDor_Element addthis)
        {
            sub_elements.Add(addthis);
        }
        public symeDor_Element this[string index]
        {
            get { return find_subelement(index); }
            set { find_subelement(index); }
        }
        /// <summary>
        /// Resolves a slash-separated path such as profile/section name="a", comparing names
        /// without case. The first segment may match this element itself; otherwise the first
        /// direct child with that name is taken, and the rest of the path is resolved from that
        /// child. Returns null when any segment has no match.
        /// </summary>
        public symeDor_Element find_subelement(string index)
        {
            string prefix = index;
            if (index.IndexOf('/') > -1)
            {
                prefix = index.Substring(0, index.IndexOf("/"));
                index = index.Substring((prefix.Length + 1));
            }
            else
                index = "";

            if (Name.ToLower() == prefix.ToLower())
            {
                if (index != "")
                    return find_subelement(index);
                else
                    return this;
            }
            else
            {
                foreach (symeDor_Element subele in sub_elements)
                {
                    if (subele.Name.ToLower() == prefix.ToLower())
                    {
                        if (index != "")
                            return subele.find_subelement(index);
                        return subele;
                    }
                }
                return null; //not found
            }
        }
        /// <summary>
        /// An element with children writes its start and end tags on separate lines around the
        /// children, which are indented two more spaces per level; its own value is not written. An
        /// element with an empty name writes only its children. A leaf writes one line with its
        /// encoded value, e.g. &lt;entry name="ID"&gt;ABC&lt;/entry&gt;.
        /// </summary>
        public void Write_to_file(System.IO.TextWriter outfile, int indent)
        {
            string indentstr = "";
            for (int i = 0; i < indent; i++) indentstr += " ";
            string endtag;
            if (Name.IndexOf(" ") < 0)
                endtag = Name;
            else
                endtag = Name.Substring(0, Name.IndexOf(" "));
            if (sub_elements.Count > 0)
            {
                if(Name != "")
                    outfile.WriteLine(indentstr + "<" + Name + ">");
                foreach (symeDor_Element subele in sub_elements)
                {
                    subele.Write_to_file(outfile, indent + 2);
                }
                if (Name != "")
                    outfile.WriteLine(indentstr + "</" + endtag + ">");
            }
            else
            {
                outfile.WriteLine(indentstr + "<" + Name + ">" + Globals.HtmlEncode(Value) + "</" + endtag + ">");
            }
        }
        /// <summary>
        /// Parses the content that follows this element's start tag, up to its matching end tag.
        /// Each pass reads text up to '&lt;' and then a tag up to '&gt;'. Any tag that is not this
        /// element's end tag starts a child, which is read recursively. Returns false if the input
        /// ends first.
        /// </summary>
        public bool Read_from_file(System.IO.TextReader infile)
        {
            string tagname = "";
            string tagname_clean = ""; string tagname2_clean = "";

            do {
                int nextch;
                string value = "";
                char next;
                do
                {
                    nextch = infile.Read();
                    if (nextch < 0)
                        return false;
                    next = (char)nextch;
                    if (next != '<')
                        value += next.ToString();
                } while (next != '<');
                // Line breaks are removed and the text is trimmed, so a value loses any CR, LF and
                // leading or trailing spaces in a round trip.
                value = value.Replace("\r", "");
                value = value.Replace("\n", "");
                value = value.Trim();

                tagname = "";
                do
                {
                    nextch = infile.Read();
                    if (nextch < 0)
                        return false;
                    next = (char)nextch;
                    if (next != '>')
                        tagname += next.ToString();
                } while (next != '>');
                tagname = tagname.Trim();

                // Value is overwritten on every pass, so it ends up as the text just before the
                // end tag. For an element with children, that is the gap after its last child.
                Value = Globals.HtmlDecode(value);

                if (tagname.IndexOf(" ") < 0)
                    tagname_clean = tagname;
                else
                    tagname_clean = tagname.Substring(0, tagname.IndexOf(" "));

                if (Name.IndexOf(" ") < 0)
                    tagname2_clean = Name;
                else
                    tagname2_clean = Name.Substring(0, Name.IndexOf(" "));

                // End tags match ignoring case and attribute text; for example, </section> closes
                // section name="config".
                if (tagname_clean.ToLower() != ("/" + tagname2_clean).ToLower())
                {
                    symeDor_Element newele = new symeDor_Element(tagname);
                    if (!newele.Read_from_file(infile))
                        return false;
                    Add(newele);
                }
            } while (tagname_clean.ToLower() != ("/" + tagname2_clean).ToLower());
            return true;
        }

        public int toint()
        {
            return Int32.Parse(Value);
        }
        public long tolong()
        {
            return Int64.Parse(Value);
        }
        public bool tobool()
        {
            // Only the text false, in any case, reads as false; every other value, including an
            // empty one, reads as true.
            return Value.ToLower() != "false";
        }
        public string tostring()
        {
            return Value;
        }
        public DateTime toDateTime()
        {
            return DateTime.Parse(Value);
        }

        /// <summary>
        /// Each copied child shares its own children list with the source child, just as the copy
        /// constructor does.
        /// </summary>
        public void copy_all_subelements(ref symeDor_Element to)
        {
            foreach (symeDor_Element subele in sub_elements)
            {
                symeDor_Element copied = new symeDor_Element(subele);
                to.Add(copied);
            }
        }


        public void set_value(string newval)
        {
            Value = newval;
        }
        public void set_value(int newval)
        {
            Value = "" + newval;
        }
        public void set_value(long newval)
        {
            Value = "" + newval;
        }
        public void set_value(bool newval)
        {
            if (newval) Value = "True";
            else Value = "False";
        }
        /// <summary>
        /// Uses the current culture's DateTime text, which is the culture DateTime.Parse in
        /// toDateTime reads with.
        /// </summary>
        public void set_value(DateTime newval)
        {
            Value = "" + newval;
        }
    }

    ////////////////////////////////////////////////////////super generic classes ////////////////////////////////
    public class Globals
    {
        /// <summary>
        /// WebUtility.HtmlEncode escapes &lt;, &gt;, &amp; and quotes, so a value's text cannot end
        /// its tag early.
        /// </summary>
        public static string HtmlEncode(string Value)
        {
            return WebUtility.HtmlEncode(Value);
        }

        public static string HtmlDecode(string elementstr)
        {
            return WebUtility.HtmlDecode(elementstr);
        }
    }
}
