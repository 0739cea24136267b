/*
 * Late-bound IDispatch view of a Shell folder. TrashKeeper casts the result of the
 * Shell.Application NameSpace call to it and reads the folder's items and the detail text of each
 * item.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Shell32
{
    [ComImport, DefaultMember("Title"), Guid("BBCBDE60-C3FF-11CE-8350-444553540000"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface Folder
    {
        [DispId(0)]
        string Title
        {
            [DispId(0)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

        [DispId(1610743812)]
        [return: MarshalAs(UnmanagedType.Interface)]
        FolderItems Items();

        /// <summary>
        /// vItem is marshalled as a VARIANT, and TrashKeeper passes a FolderItem in it.
        /// </summary>
        [return: MarshalAs(UnmanagedType.BStr)]
        [DispId(1610743817)]
        string GetDetailsOf([In, MarshalAs(UnmanagedType.Struct)] object vItem, [In] int iColumn);
    }   // Folder

}
