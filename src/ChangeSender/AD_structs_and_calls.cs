using System;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

namespace ChangeSender
{
  /// <summary>
  /// Defines the ADRENTRY structure.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  public struct ADRENTRY
  {
      /// <summary>
      /// Reserved.
      /// </summary>
      public uint ulReserved1;

      /// <summary>
      /// Count of column value pairs.
      /// </summary>
      public uint cValues;

      /// <summary>
      /// Address of first column/value pair.
      /// </summary>
      public IntPtr rgPropVals;
  }

  /// <summary>
  /// Defines the ADRLIST structure.
  /// </summary>
  [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
  public struct ADRLIST
  {
      /// <summary>
      /// Count of entries.
      /// </summary>
      public uint cEntries;

      /// <summary>
      /// The first entry in a variable-sized array of entries.
      /// </summary>
      public ADRENTRY aEntries;
  }


  /// <summary>
  /// Defines the IMAPIProp interface.
  /// </summary>
  [ComImport]
  [ComVisible(false)]
  [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
  [Guid("00020303-0000-0000-C000-000000000046")]
  public interface IMAPIProp
  {
      /// <summary>
      /// Retrieves extended error messages.
      /// </summary>
      /// <param name="hResult">The result of the call that produced the error. </param>
      /// <param name="ulFlags">Flags defined by the object. Use the default value, 0, for none. </param>
      /// <param name="lppMAPIError">Address of a pointer to a buffer containing a pointer to the error message.</param>
      /// <returns>This method returns one of the following values: S_OK, MAPI_E_NO_SUPPORT, or a related error code.</returns>
      [PreserveSig]
      int GetLastError(
          int hResult,
          uint ulFlags,
          out IntPtr lppMAPIError);

      /// <summary>
      /// Saves changes in a message, folder, or message store object.
      /// </summary>
      /// <param name="ulFlags">Flags that designate property change disposition.</param>
      /// <returns>This method returns one of the following values: S_OK, MAPI_E_NO_SUPPORT, or a related error code.</returns>
      [PreserveSig]
      int SaveChanges(
          uint ulFlags);

      /// <summary>
      /// Retrieves property values for a message, folder, or message store object.
      /// </summary>
      /// <param name="lpPropTagArray">Pointer to an array of property tags to retrieve values for.</param>
      /// <param name="ulFlags">Flags to define behavior.</param>
      /// <param name="lpcValues">Address of the variable to receive the count of the properties returned in lppPropArray.</param>
      /// <param name="lppPropArray">Address of the pointer to the property value array returned from GetProps. </param>
      /// <returns>This method returns one of the following values: S_OK, MAPI_E_NO_SUPPORT, or a related error code.</returns>
      [PreserveSig]
      int GetProps(
          IntPtr lpPropTagArray,
          uint ulFlags,
          out uint lpcValues,
          out IntPtr lppPropArray);

      /// <summary>
      /// Returns an array of IDs for all properties set on an object.
      /// </summary>
      /// <param name="ulFlags">Flags that can be used to restrict the returned array.</param>
      /// <param name="lppPropTagArray">Address of the pointer to the array of property IDs set on the object.</param>
      /// <returns>This method returns one of the following values: S_OK, MAPI_E_NO_SUPPORT, or a related error code.</returns>
      [PreserveSig]
      int GetPropList(
          uint ulFlags,
          out IntPtr lppPropTagArray);

      /// <summary>
      /// Retrieves a pointer to an interface implemented on a contents table. 
      /// </summary>
      /// <param name="ulPropTag">Property tag of the property to be opened.</param>
      /// <param name="lpiid">Address of the interface identifier of the interface.</param>
      /// <param name="ulInterfaceOptions">Flags defining the access mode for the contents table.</param>
      /// <param name="ulFlags">Flags that control when to create a property.</param>
      /// <param name="lppUnk">Address of the pointer to the object on which to create the table.</param>
      /// <returns>This method returns one of the following values: S_OK, MAPI_E_NO_SUPPORT, or a related error code.</returns>
      [PreserveSig]
      int OpenProperty(
          uint ulPropTag,
          ref Guid lpiid,
          uint ulInterfaceOptions,
          uint ulFlags,
          out IntPtr lppUnk);

      /// <summary>
      /// Sets property values in the property list of a message, folder, or message store object.
      /// </summary>
      /// <param name="cValues">Count of the property value structures to read from lpPropArray.</param>
      /// <param name="lpPropArray">Pointer to an array of SPropValue property value structures.</param>
      /// <param name="lppProblems">Address of the pointer to an array that specifies which input properties caused the method to return an error.</param>
      /// <returns>This method returns one of the following values: S_OK, MAPI_E_NO_SUPPORT, or a related error code.</returns>
      [PreserveSig]
      int SetProps(
          uint cValues,
          IntPtr lpPropArray,
          out IntPtr lppProblems);

      /// <summary>
      /// Deletes specified properties from a message, folder, or message store object.
      /// </summary>
      /// <param name="lpPropTagArray">Pointer to a SPropTagArray that specifies the property tags of the properties to be deleted.</param>
      /// <param name="lppProblems">Address of the pointer to an array that specifies which input properties caused the method to return an error.</param>
      /// <returns>This method returns one of the following values: S_OK, MAPI_E_NO_SUPPORT, or a related error code.</returns>
      [PreserveSig]
      int DeleteProps(
          IntPtr lpPropTagArray,
          out IntPtr lppProblems);

      /// <summary>
      /// Copies the properties and property values that are set on a message, folder, or message store object specified by the recipient to a separate, writable object which was opened by an IID specified by the sender.
      /// </summary>
      /// <param name="ciidExclude">Count of IIDs in the rgiidExclude array. </param>
      /// <param name="rgiidExclude">Address of an array of IIDs indicating the interfaces to exclude. </param>
      /// <param name="lpExcludeProps">Pointer to a list of properties to exclude in the copy operation.</param>
      /// <param name="ulUIParam">Handle of a parent window; zero if no parent window is available.</param>
      /// <param name="lpProgress">Address of a progress object for the copy operation; NULL if no progress object is needed. </param>
      /// <param name="lpInterface">Address of the interface identifier of the interface pointed to by lpDestObj.</param>
      /// <param name="lpDestObj">Address of an open object for receiving the new property values. </param>
      /// <param name="ulFlags">Flags controlling the copy operation.</param>
      /// <param name="lppProblems">Address of a pointer to an array containing a list of problems with excluded properties; can be NULL.</param>
      /// <returns>This method returns one of the following values: S_OK, MAPI_E_NO_SUPPORT, or a related error code.</returns>
      [PreserveSig]
      int CopyTo(
          uint ciidExclude,
          ref Guid rgiidExclude,
          IntPtr lpExcludeProps,
          uint ulUIParam,
          IntPtr lpProgress,
          ref Guid lpInterface,
          IntPtr lpDestObj,
          uint ulFlags,
          out IntPtr lppProblems);

      /// <summary>
      /// Copies specified properties and their values from a message, folder, or message store object, to a destination object specified by the sender.
      /// </summary>
      /// <param name="lpIncludeProps">Pointer to a list of properties to copy.</param>
      /// <param name="ulUIParam">Handle of a parent window; zero if no parent window is available.</param>
      /// <param name="lpProgress">Address of a progress object for the copy operation; NULL if no progress object is needed. </param>
      /// <param name="lpInterface">Address of the interface identifier of the interface supported by the object to receive the copied properties.</param>
      /// <param name="lpDestObj">Address of an open object for receiving the new property values. </param>
      /// <param name="ulFlags">Flags controlling the copy operation.</param>
      /// <param name="lppProblems">Address of a pointer to an array that returns a list of problems with the method's processing.</param>
      /// <returns>This method returns one of the following values: S_OK, MAPI_E_NO_SUPPORT, or a related error code.</returns>
      [PreserveSig]
      int CopyProps(
          IntPtr lpIncludeProps,
          uint ulUIParam,
          IntPtr lpProgress,
          ref Guid lpInterface,
          IntPtr lpDestObj,
          uint ulFlags,
          out IntPtr lppProblems);

      /// <summary>
      /// Obtains the name for a specified property ID on an object.
      /// </summary>
      /// <param name="lppPropTags">Address of the pointer to an array of property tags.</param>
      /// <param name="lpPropSetGuid">Pointer to the GUID of the property set that contains the property name.</param>
      /// <param name="ulFlags">Flags that must be set.</param>
      /// <param name="lpcPropNames">Address of the variable to receive the count of elements in the lpppPropNames array.</param>
      /// <param name="lpppPropNames">Address of a pointer to a list of property names.</param>
      /// <returns>This method returns one of the following values: S_OK, MAPI_E_NO_SUPPORT, or a related error code.</returns>
      [PreserveSig]
      int GetNamesFromIDs(
          out IntPtr lppPropTags,
          ref Guid lpPropSetGuid,
          uint ulFlags,
          out uint lpcPropNames,
          out IntPtr lpppPropNames);

      /// <summary>
      /// Obtains the IDs for the specified named properties on an object.
      /// </summary>
      /// <param name="cPropNames">Count of entries in the lppPropNames array.</param>
      /// <param name="lppPropNames">Address of a pointer to an array of MAPINAMEID property name structures.</param>
      /// <param name="ulFlags">Flags that define the scope and behavior.</param>
      /// <param name="lppPropTags">Address of a pointer to an array of property IDs.</param>
      /// <returns>This method returns one of the following values: S_OK, MAPI_E_NO_SUPPORT, or a related error code.</returns>
      [PreserveSig]
      int GetIDsFromNames(
          uint cPropNames,
          ref IntPtr lppPropNames,
          uint ulFlags,
          out IntPtr lppPropTags);
  }

} // namespace ChangeSender.
