/*
 * IDispatch view of one item in a Shell folder. TrashKeeper uses Path as the location of the
 * item's $R data and reports Name in its Deleted events.
 */
using System;
using System.Reflection;
using System.Runtime.InteropServices;

namespace Shell32
{
    [ComImport, Guid("FAC32C80-CBE4-11CE-8350-444553540000"), DefaultMember("Name"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)] 
    public interface FolderItem
    {
        [DispId(0)]
        string Name
        {
            [return: MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            get;
            [param: In, MarshalAs(UnmanagedType.BStr)]
            [DispId(0)]
            set;
        }

        /// <summary>
        /// Read-only here, unlike Name.
        /// </summary>
        [DispId(1610743812)]
        string Path
        {
            [DispId(1610743812)]
            [return: MarshalAs(UnmanagedType.BStr)]
            get;
        }

    }   // FolderItem

}   // Shell32
