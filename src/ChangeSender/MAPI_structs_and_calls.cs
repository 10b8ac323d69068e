using System;
using System.Runtime.InteropServices;

namespace ChangeSender
{
  /// <summary>
  /// The MAPI32.DLL calls and constants that GetInternetHeaders and SetHeader use. Where there is no
  /// MAPI32.DLL the calls throw, and their callers' catches keep the mail going.
  /// </summary>
  public class MAPI
  {
      public const int S_OK = 0;
      public const uint PT_STRING8 = 0x001E;
      public const uint KEEP_OPEN_READWRITE = 0x00000002;

      [DllImport("MAPI32.DLL", EntryPoint = "HrGetOneProp@12")]
      public static extern int HrGetOneProp(IntPtr pmp, uint ulPropTag, out IntPtr ppProp);

      [DllImport("MAPI32.DLL", EntryPoint = "HrGetOneProp")]
      public static extern int HrGetOneProp64(IntPtr pmp, uint ulPropTag, out IntPtr ppProp);

      [DllImport("MAPI32.DLL", EntryPoint = "MAPIFreeBuffer@4")]
      public static extern int MAPIFreeBuffer(IntPtr lpBuffer);

      [DllImport("MAPI32.DLL", EntryPoint = "MAPIFreeBuffer")]
      public static extern int MAPIFreeBuffer64(IntPtr lpBuffer);
  }

  /// <summary>
  /// Defines the SPropValue structure: a property tag and its value (here a pointer or a 64-bit number).
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct SPropValue
  {
      public uint ulPropTag;
      public uint dwAlignPad;
      public long Value;
  }

  /// <summary>
  /// Defines the MAPINAMEID structure: a property set and a name (ulKind 1) or number (ulKind 0).
  /// </summary>
  [StructLayout(LayoutKind.Sequential)]
  public struct MAPINAMEID
  {
      public IntPtr lpguid;
      public uint ulKind;
      public IntPtr lpwstrName;
  }
} // namespace ChangeSender.
