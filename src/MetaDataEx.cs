using System;
using System.Runtime.InteropServices;

namespace MCI
{
    /// <summary>
    /// Track data exchanged with dmci.dll; the layout must match the library's structure field by field.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct MetaDataEx
    {
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string filename;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 260)] public string filename_path;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string title;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string artist;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string album;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string genre;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string composer;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 256)] public string codec;
        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 64)] public string crc_id;
        public int length;
        public int size;
        public int sample_rate;
        public int bps;
        public int rsv;
        public int rsv1;
        public Int16 year;
        public Int16 bitrate;
        public byte trck;
        public byte icodec;
        public byte bitrate_type;
        public byte channel;
        public byte quality;
    }

    /// <summary>
    /// An index buffer owned by dmci.dll: size Int32 values at data, read as (si, pos) pairs.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ShortIndex
    {
        public IntPtr data;
        public int size;
    }

    /// <summary>
    /// Fragment and index settings handed to ProcessFileExSI.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct Params
    {
        public int lengthOfFragment;
        public int shift;
        public int stepOfShift;
        public int lengthOfIndex;
    }
}
