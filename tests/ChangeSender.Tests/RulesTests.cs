using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using Seldenix;
using Xunit;

namespace ChangeSender.Tests
{
    public class RulesTests
    {
        [Fact]
        public void EmailUtilities_AcceptPlainAddresses_AndFindThemInHeaders()
        {
            // A bare address passes, but null, empty, a word with no @, an embedded space, and the
            // display-name form are all rejected, so IsValidEmail accepts nothing that needs
            // parsing first.
            Assert.True(Email_Utilities.IsValidEmail("sales@example.com"));
            Assert.False(Email_Utilities.IsValidEmail(null));
            Assert.False(Email_Utilities.IsValidEmail(""));
            Assert.False(Email_Utilities.IsValidEmail("Sales"));
            Assert.False(Email_Utilities.IsValidEmail("sales @example.com"));
            Assert.False(Email_Utilities.IsValidEmail("\"Sales\" <sales@example.com>"));
            // The comma inside the quoted "Sales, EU" must not split the entry, both ',' and ';'
            // separate entries, and only the bare addresses come back, in header order.
            Assert.Equal(new object[] { "sales@example.com", "bob@example.org", "carol@example.net" },
                Email_Utilities.Parse_Mailaddresses("\"Sales, EU\" <sales@example.com>, bob@example.org; Carol <carol@example.net>").ToArray());
            // An empty header yields an empty list, not null and not an error.
            Assert.Empty(Email_Utilities.Parse_Mailaddresses(""));
        }

        /// <summary>The test's own stand-in for MAPI's message: records what SetHeader asks for.</summary>
        class Message : IMAPIProp
        {
            /// <summary>
            /// Names of the calls in the order they arrive, each with its count argument, so the
            /// test can check the exact sequence.
            /// </summary>
            public readonly List<string> Calls = new List<string>();
            public string Name, Value;
            public Guid PropertySet;
            public uint Tag, CreateFlags, SaveFlags;

            public int GetIDsFromNames(uint cPropNames, ref IntPtr lppPropNames, uint ulFlags, out IntPtr lppPropTags)
            {
                // Reads only the first MAPINAMEID even if more are passed; the test expects
                // cPropNames to be 1.
                MAPINAMEID id = (MAPINAMEID)Marshal.PtrToStructure(lppPropNames, typeof(MAPINAMEID));
                PropertySet = (Guid)Marshal.PtrToStructure(id.lpguid, typeof(Guid));
                // Only a string-kind name (ulKind 1) is copied; any other kind leaves Name null,
                // and the test's name assertion then fails.
                Name = id.ulKind == 1 ? Marshal.PtrToStringUni(id.lpwstrName) : null;
                CreateFlags = ulFlags;
                Calls.Add("GetIDsFromNames " + cPropNames);
                // Builds a property-tag array by hand: a 32-bit count of 1, then one tag at offset
                // 4, for 8 bytes in all.
                lppPropTags = Marshal.AllocHGlobal(8);
                Marshal.WriteInt32(lppPropTags, 1);
                // The returned ID ends in 0x001F; the test expects SetHeader to write with 0x001E
                // in those low bits, so the caller must rewrite the type part rather than pass the
                // tag through.
                Marshal.WriteInt32(lppPropTags, 4, unchecked((int)0x8123001F));
                return 0;
            }

            public int SetProps(uint cValues, IntPtr lpPropArray, out IntPtr lppProblems)
            {
                SPropValue v = (SPropValue)Marshal.PtrToStructure(lpPropArray, typeof(SPropValue));
                Tag = v.ulPropTag;
                // The value is read as an ANSI string at the pointer in v.Value, matching the
                // String8 type the test expects.
                Value = Marshal.PtrToStringAnsi(new IntPtr(v.Value));
                Calls.Add("SetProps " + cValues);
                lppProblems = IntPtr.Zero;
                return 0;
            }

            public int SaveChanges(uint ulFlags) { SaveFlags = ulFlags; Calls.Add("SaveChanges"); return 0; }
            public int GetLastError(int hResult, uint ulFlags, out IntPtr lppMAPIError) { throw new NotImplementedException(); }
            public int GetProps(IntPtr lpPropTagArray, uint ulFlags, out uint lpcValues, out IntPtr lppPropArray) { throw new NotImplementedException(); }
            public int GetPropList(uint ulFlags, out IntPtr lppPropTagArray) { throw new NotImplementedException(); }
            public int OpenProperty(uint ulPropTag, ref Guid lpiid, uint ulInterfaceOptions, uint ulFlags, out IntPtr lppUnk) { throw new NotImplementedException(); }
            public int DeleteProps(IntPtr lpPropTagArray, out IntPtr lppProblems) { throw new NotImplementedException(); }
            public int CopyTo(uint ciidExclude, ref Guid rgiidExclude, IntPtr lpExcludeProps, uint ulUIParam, IntPtr lpProgress, ref Guid lpInterface, IntPtr lpDestObj, uint ulFlags, out IntPtr lppProblems) { throw new NotImplementedException(); }
            public int CopyProps(IntPtr lpIncludeProps, uint ulUIParam, IntPtr lpProgress, ref Guid lpInterface, IntPtr lpDestObj, uint ulFlags, out IntPtr lppProblems) { throw new NotImplementedException(); }
            public int GetNamesFromIDs(out IntPtr lppPropTags, ref Guid lpPropSetGuid, uint ulFlags, out uint lpcPropNames, out IntPtr lpppPropNames) { throw new NotImplementedException(); }
        }

        [Fact]
        public void SetHeader_CreatesTheNamedProperty_AndSetsOneString8ValueWithTheHeaderText()
        {
            using (Session s = new Session())
            {
                Message message = new Message();
                // SetHeader is non-public, so it is found by reflection and invoked on a new
                // AddinModule on the UI thread.
                Ui.Run(() => typeof(AddinModule).GetMethod("SetHeader", BindingFlags.Instance | BindingFlags.NonPublic)
                    .Invoke(new AddinModule(), new object[] { message, "X-ChangeSender", "\"Sales\"<sales@example.com>" }));
                // One name lookup, one property write and one save, in that order; an extra or
                // reordered call fails here.
                Assert.Equal(new[] { "GetIDsFromNames 1", "SetProps 1", "SaveChanges" }, message.Calls);
                Assert.Equal("X-ChangeSender", message.Name);
                Assert.Equal(new Guid("{00020386-0000-0000-C000-000000000046}"), message.PropertySet);
                // Flags passed with the name lookup must be exactly 2.
                Assert.Equal(2u, message.CreateFlags);
                Assert.Equal(0x8123001Eu, message.Tag);
                // The header text is stored verbatim, quotes and angle brackets included, with no
                // address parsing.
                Assert.Equal("\"Sales\"<sales@example.com>", message.Value);
                Assert.Equal(MAPI.KEEP_OPEN_READWRITE, message.SaveFlags);
            }
        }
    }
}
