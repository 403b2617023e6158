namespace HDD_Tools
{
    /// <summary>
    /// Where a recording lies on the disk, as a search row gives it and a stream open asks for it.
    /// </summary>
    public class LocalInfo
    {
        public ushort Period { get; set; }
        public uint ChannelNo { get; set; }
        public byte EvenRound { get; set; }
        public uint RecordBlockNo { get; set; }
        public uint RecordBlockOffset { get; set; }
        public uint LogicPartNo { get; set; }
    }
}
