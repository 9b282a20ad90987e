/*
 * Gets the large icon the Windows shell shows for a file: the 256x256 "jumbo" image or the 48x48
 * "extra large" one from the shell's system image list. Throws when the shell has no icon for the
 * path; callers then fall back to Icon.ExtractAssociatedIcon.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;

namespace SliderView.API
{
    public class CMyGetIcon
    {
        private const uint SHGFI_SYSICONINDEX = 0x4000;
        private const uint SHGFI_USEFILEATTRIBUTES = 0x10;
        private const uint FILE_ATTRIBUTE_NORMAL = 0x80;
        private const int SHIL_EXTRALARGE = 2;
        private const int SHIL_JUMBO = 4;
        private const int ILD_TRANSPARENT = 1;
        private static Guid IID_IImageList = new Guid("46EB5926-582E-4017-9FDF-E8998DAA0950");

        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
        private struct SHFILEINFO
        {
            public IntPtr hIcon;
            public int iIcon;
            public uint dwAttributes;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)]
            public string szDisplayName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 80)]
            public string szTypeName;
        }

        [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SHGetFileInfo(string pszPath, uint dwFileAttributes, ref SHFILEINFO psfi, uint cbFileInfo, uint uFlags);

        [DllImport("shell32.dll", EntryPoint = "#727")]
        private static extern int SHGetImageList(int iImageList, ref Guid riid, out IntPtr ppv);

        // The IImageList pointer that SHGetImageList returns can be used as an HIMAGELIST.
        [DllImport("comctl32.dll")]
        private static extern IntPtr ImageList_GetIcon(IntPtr himl, int i, int flags);

        [DllImport("user32.dll")]
        private static extern bool DestroyIcon(IntPtr hIcon);

        /// <summary>
        /// jumbo chooses 256x256 rather than 48x48; without checkDisk the icon is chosen from the
        /// file name alone, so the file need not exist.
        /// </summary>
        public static Icon icon_of_path_large(string path, bool jumbo, bool checkDisk = true)
        {
            SHFILEINFO info = new SHFILEINFO();
            uint flags = SHGFI_SYSICONINDEX | (checkDisk ? 0 : SHGFI_USEFILEATTRIBUTES);
            if (SHGetFileInfo(path, FILE_ATTRIBUTE_NORMAL, ref info, (uint)Marshal.SizeOf(info), flags) == IntPtr.Zero)
                throw new Exception("No shell icon for " + path);

            IntPtr imageList;
            int hr = SHGetImageList(jumbo ? SHIL_JUMBO : SHIL_EXTRALARGE, ref IID_IImageList, out imageList);
            if (hr != 0)
                Marshal.ThrowExceptionForHR(hr);

            IntPtr hIcon = ImageList_GetIcon(imageList, info.iIcon, ILD_TRANSPARENT);
            if (hIcon == IntPtr.Zero)
                throw new Exception("No shell icon for " + path);
            Icon icon = (Icon)Icon.FromHandle(hIcon).Clone();
            DestroyIcon(hIcon);
            return icon;
        }
    }
}
