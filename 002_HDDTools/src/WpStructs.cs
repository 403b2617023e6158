/*
 * Lays out the request and reply bodies that BscpClient frames, turned to and from bytes by its
 * StructToBytes and BytesToStruct. A search request is answered by a WpQryRes whose queryId names
 * the result set. WpQryFetchReq then takes that set 50 rows at a time into a WpQryFetchRes, and
 * WpQryCloseReq ends it. A recording's stream is opened with WpStreamOpenReq, read and closed by
 * the openId it returns. ClipHeader and the structs under it make the fixed header of an exported
 * file.
 */
using System.Runtime.InteropServices;

// The structs that HDD Tools and the winfs helper exchange: packed to 1 byte, C char fields one
// byte, fixed arrays sized as the helper expects them.
namespace HDD_Tools
{
    /// <summary>
    /// A condition block is a one-byte key and then its value; this one takes 5 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct ChannelList
    {
        public char key;
        public uint channel;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct WpQryTime
    {
        /// <summary>Seconds since 1970-01-01 on the disk clock.</summary>
        public uint startTime;
        public uint endTime;
    }

    /// <summary>
    /// The key and the 8-byte span: 9 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct DateTimeList
    {
        public char key;
        public WpQryTime time;
    }

    /// <summary>
    /// 5 bytes: the key and the 4-byte type.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct TypeList
    {
        public char key;
        /// <summary>An AlarmType value; 0 is every type.</summary>
        public uint type;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct DiskList
    {
        public char key;
        public uint disk;
    }

    /// <summary>
    /// The card number as a fixed 32-byte field, so CardList takes 33 bytes with its key.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct WpQryATM
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 32)]
        public byte[] card;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct CardList
    {
        public char key;
        public WpQryATM card;
    }

    /// <summary>
    /// One byte, so IAList takes 2 bytes with its key.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct WpQryIA
    {
        public char type;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct IAList
    {
        public char key;
        public WpQryIA ia;
    }

    /// <summary>
    /// A search (command 257): the condition blocks in key order.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct WpQryReq
    {
        /// <summary>
        /// How many condition blocks follow. With four blocks the request is 1 + 5 + 9 + 5 + 5 = 25
        /// bytes.
        /// </summary>
        public char condCount;
        public ChannelList channel;
        public DateTimeList time;
        public TypeList type;
        public DiskList disk;
    }

    /// <summary>
    /// Begins with the same 25 bytes as WpQryReq and adds the card block, so that block starts at
    /// offset 25 and the request is 58 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct WpQryCardReq
    {
        public char condCount;
        public ChannelList channel;
        public DateTimeList time;
        public TypeList type;
        public DiskList disk;
        public CardList cardNo;
    }

    /// <summary>
    /// The same 25-byte start as WpQryReq, then the 2-byte event-type block: 27 bytes in all.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct WpQryIAReq
    {
        public char condCount;
        public ChannelList channel;
        public DateTimeList time;
        public TypeList type;
        public DiskList disk;
        public IAList iaList;
    }

    /// <summary>
    /// The search's answer: queryId names the result set for the fetches and the close that follow.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct WpQryRes
    {
        public int queryId;
        public uint totalEvt;
    }

    /// <summary>
    /// A page of a search (command 258): rows rowId .. rowId + rowCnt - 1.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct WpQryFetchReq
    {
        /// <summary>
        /// The id taken from the search's WpQryRes.
        /// </summary>
        public int queryId;
        public int rowId;
        public int rowCnt;
    }

    /// <summary>
    /// 13 bytes. Its fields sit beside LocalInfo's EvenRound, RecordBlockNo, RecordBlockOffset and
    /// LogicPartNo.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct WpEvtLocalInfo
    {
        public byte isEvenRound;
        public uint recordBlockNo;
        public uint recordBlockOffset;
        public uint partNo;
    }

    /// <summary>
    /// 37 bytes when packed: 4 + 4 + 1 + 1 + 4 + 2 + 8 + 13.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct WpQryRow
    {
        public int id;
        public uint channel;
        public char profile;
        public char type;
        /// <summary>Start, in seconds since 1970-01-01 on the disk clock.</summary>
        public uint time;
        /// <summary>Length in seconds.</summary>
        public ushort period;
        public ulong size;
        public WpEvtLocalInfo location;
    }

    /// <summary>
    /// The reply is 4 + 4 + 50 × 37 = 1858 bytes however few rows are filled. Rows at and past
    /// rowCount are not part of the page.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct WpQryFetchRes
    {
        public uint total;
        public int rowCount;
        /// <summary>One page: 50 rows, of which rowCount are filled.</summary>
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 50)]
        public WpQryRow[] rowList;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct WpQryCloseReq
    {
        public int queryId;
    }

    /// <summary>
    /// 25 bytes: a recording's channel and location fields, with sTime and eTime bounding what is
    /// read.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct WpStreamOpenReq
    {
        public uint chNo;
        public byte evtRound;
        public uint recBlkNo;
        public uint recBlkOffset;
        public uint sTime;
        public uint eTime;
        public uint logicPartNo;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct WpStreamOpenRes
    {
        public int openId;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct WpStreamReadReq
    {
        public int openId;
        /// <summary>
        /// The most bytes this read asks for.
        /// </summary>
        public int reqDataLen;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct WpStreamCloseReq
    {
        public int openId;
    }

    /// <summary>
    /// The header at the start of an exported .evtador file.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct ClipHeader
    {
        /// <summary>
        /// Meta takes 13 + 7 + 3 + 112 = 135 bytes, the whole header.
        /// </summary>
        public Meta meta;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct Meta
    {
        public MagicInfo magicInfo;
        public SumInfo sumInfo;
        public NetInfo netInfo;
        public TextInfo textInfo;
    }

    /// <summary>
    /// 9 + 4 = 13 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct MagicInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 9)]
        public char[] logo;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public char[] res;
    }

    /// <summary>
    /// 4 + 3 = 7 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct SumInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 4)]
        public char[] vendor;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public char[] res;
    }

    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct NetInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 3)]
        public char[] res;
    }

    /// <summary>
    /// 16 + 16 + 64 + 16 = 112 bytes of fixed text fields.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct TextInfo
    {
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] host;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] keywords;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 64)]
        public char[] title;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 16)]
        public char[] user;
    }
}
