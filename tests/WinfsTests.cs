/*
 * Drives BscpClient against a WinfsServer run in this process, over a temp folder of recordings
 * whose file names give channel, type, start (yyyyMMddHHmmss), period, profile and an optional
 * card number. Each request struct is marshalled with StructToBytes and sent under a command
 * number: 257 searches, 258 fetches a page of rows, 259 closes a query, 513 opens a recording, 514
 * reads from it and 516 closes it. The status comes back as the return value, and the reply lands
 * in resp and respLen, read with BytesToStruct. A search gives a queryId and totalEvt, fetches
 * page through the rows, and a row's location opens the recording for export.
 */
using System;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using HDD_Tools;
using Winfs;
using Xunit;

/// <summary>
/// Search and export through BscpClient and the wire structs, against the winfs stand-in hosted
/// here on a free port over a disk folder that each test writes.
/// </summary>
public class WinfsTests : IDisposable
{
    /// <summary>
    /// Wire times are whole seconds counted from this point; Seconds applies no time-zone
    /// conversion.
    /// </summary>
    private static readonly DateTime Epoch = new DateTime(1970, 1, 1);
    /// <summary>
    /// xUnit builds a new instance for each test, so each test gets its own folder, server and
    /// client.
    /// </summary>
    private readonly string disk = Path.Combine(Path.GetTempPath(), "winfs-" + Guid.NewGuid().ToString("N"));
    private readonly WinfsServer server;
    private readonly BscpClient client;
    /// <summary>
    /// Shared by every Execute call and overwritten each time; readers take the reply length from
    /// respLen, not resp.Length.
    /// </summary>
    private byte[] resp;
    private int respLen;

    public WinfsTests()
    {
        Directory.CreateDirectory(this.disk);
        // Port 0 lets the server take a free port, read back through Port.
        this.server = new WinfsServer(this.disk, 0);
        this.server.Start();
        this.client = new BscpClient("127.0.0.1", this.server.Port);
    }

    public void Dispose()
    {
        this.client.Dispose();
        this.server.Stop();
        // The recursive delete removes the recordings each test wrote.
        Directory.Delete(this.disk, true);
    }

    [Fact]
    public void SearchBringsBackTheChannelsRecordingsInTheSpanInOrderOfStart()
    {
        // Fields are channel 1, type 3, start 10:00, period 60, profile 4; the second argument is
        // the file size.
        this.Record("1_3_20240101100000_60_4.h264", 100);
        this.Record("1_1_20240101090000_30_12.h264", 200);
        this.Record("1_1_20240102100000_60_4.h264", 10);
        this.Record("2_1_20240101100000_60_4.h264", 10);

        // The span ends on 1 January, so the 2 January file and the channel 2 file are left out.
        WpQryRes res = this.Search(Request(1, new DateTime(2024, 1, 1), new DateTime(2024, 1, 1, 23, 59, 59), 0));
        WpQryFetchRes page = this.Fetch(res.queryId, 0, (int)res.totalEvt);

        Assert.Equal(2u, res.totalEvt);
        Assert.Equal(2, page.rowCount);
        // The 09:00 file, written second, comes back first because rows are ordered by start.
        WpQryRow first = page.rowList[0], second = page.rowList[1];
        // Period and profile come from the file name, size from the file length.
        Assert.Equal(new object[] { 1u, (char)1, (char)12, Seconds(new DateTime(2024, 1, 1, 9, 0, 0)), (ushort)30, 200ul },
                     new object[] { first.channel, first.type, first.profile, first.time, first.period, first.size });
        Assert.Equal(new object[] { 1u, (char)3, Seconds(new DateTime(2024, 1, 1, 10, 0, 0)), 100ul },
                     new object[] { second.channel, second.type, second.time, second.size });
    }

    [Fact]
    public void FetchingPagesOfFiftyBringsBackEveryRowOnce()
    {
        // Sixty recordings one minute apart, more than one page of 50.
        for (int i = 0; i < 60; i++)
        {
            this.Record("3_2_" + new DateTime(2024, 1, 1).AddMinutes(i).ToString("yyyyMMddHHmmss") + "_60_4.h264", 1);
        }

        WpQryRes res = this.Search(Request(3, new DateTime(2024, 1, 1), new DateTime(2024, 1, 2), 0));
        WpQryFetchRes first = this.Fetch(res.queryId, 0, 50);
        // Asks for 50 from row 50 though only 10 remain; Take(rowCount) skips the unused slots of
        // the fixed row array.
        WpQryFetchRes second = this.Fetch(res.queryId, 50, 50);

        Assert.Equal(new[] { 60u, 50u, 10u }, new[] { res.totalEvt, (uint)first.rowCount, (uint)second.rowCount });
        var starts = first.rowList.Take(first.rowCount).Concat(second.rowList.Take(second.rowCount)).Select(r => r.time);
        Assert.Equal(Enumerable.Range(0, 60).Select(i => Seconds(new DateTime(2024, 1, 1).AddMinutes(i))), starts);
    }

    [Fact]
    public void CardSearchBringsBackOnlyTheRecordingWithThatCardNumber()
    {
        this.Record("1_5_20240101100000_60_4_A123.h264", 10);
        this.Record("1_5_20240101110000_60_4_B456.h264", 20);
        // The card field holds 32 bytes, so the four characters are followed by zeros.
        byte[] card = new byte[32];
        "B456".Select(c => Convert.ToByte(c)).ToArray().CopyTo(card, 0);
        WpQryReq basic = Request(1, new DateTime(2024, 1, 1), new DateTime(2024, 1, 2), 5);
        // condCount 5 adds the card condition, tagged with key 7, to the four basic ones.
        var req = new WpQryCardReq
        {
            condCount = (char)5, channel = basic.channel, time = basic.time, type = basic.type, disk = basic.disk,
            cardNo = new CardList { key = (char)7, card = new WpQryATM { card = card } }
        };

        WpQryRes res = this.Search(req);

        Assert.Equal(1u, res.totalEvt);
        Assert.Equal(20ul, this.Fetch(res.queryId, 0, 1).rowList[0].size);
    }

    [Fact]
    public void ExportReadsTheFetchedRecordingsBytesUntilAnEmptyReply()
    {
        // 25000 bytes come back in reads of 10240, 10240 and 4520, then an empty reply.
        byte[] video = this.Record("7_1_20240101100000_60_4.h264", 25000);
        WpQryRes res = this.Search(Request(7, new DateTime(2024, 1, 1), new DateTime(2024, 1, 2), 0));
        WpQryRow row = this.Fetch(res.queryId, 0, 1).rowList[0];

        // The location fields and the start come from the fetched row, and the end time is start
        // plus period.
        var open = new WpStreamOpenReq
        {
            chNo = row.channel, evtRound = row.location.isEvenRound, recBlkNo = row.location.recordBlockNo,
            recBlkOffset = row.location.recordBlockOffset, sTime = row.time, eTime = row.time + row.period,
            logicPartNo = row.location.partNo
        };
        Assert.Equal(0, this.Execute(513, open));
        int openId = ((WpStreamOpenRes)BscpClient.BytesToStruct(this.resp, 0, typeof(WpStreamOpenRes))).openId;
        var exported = new MemoryStream();
        // Stops on a non-zero status or an empty reply; the assert below confirms it was the empty
        // reply.
        while (this.Execute(514, new WpStreamReadReq { openId = openId, reqDataLen = 10240 }) == 0 && this.respLen > 0)
        {
            exported.Write(this.resp, 0, this.respLen);
        }

        Assert.Equal(0, this.respLen);
        Assert.Equal(video, exported.ToArray());
        Assert.Equal(0, this.Execute(516, new WpStreamCloseReq { openId = openId }));
    }

    [Fact]
    public void MissingDiskAndClosedQueryGiveANonZeroStatus()
    {
        // A server whose folder does not exist answers command 2, sent with no body, with a
        // non-zero status.
        var gone = new WinfsServer(Path.Combine(this.disk, "missing"), 0);
        gone.Start();
        using (var other = new BscpClient("127.0.0.1", gone.Port))
        {
            Assert.NotEqual(0, other.ExecuteCommand(2, null, 0, ref this.resp, ref this.respLen));
        }
        gone.Stop();

        WpQryRes res = this.Search(Request(1, new DateTime(2024, 1, 1), new DateTime(2024, 1, 2), 0));
        Assert.Equal(0, this.Execute(259, new WpQryCloseReq { queryId = res.queryId }));
        // Once 259 has closed the query, fetching from its id fails.
        Assert.NotEqual(0, this.Execute(258, new WpQryFetchReq { queryId = res.queryId, rowId = 0, rowCnt = 50 }));
    }

    /// <summary>
    /// A search request as MainWindowView.SetSearchCond builds it, with the span on the disk clock.
    /// </summary>
    private static WpQryReq Request(uint channel, DateTime begin, DateTime end, uint type)
    {
        // Keys 1 to 4 tag the channel, time, type and disk conditions; type 0 matches every type,
        // as the first test gets types 1 and 3 back with it.
        return new WpQryReq
        {
            condCount = (char)4,
            channel = new ChannelList { key = (char)1, channel = channel },
            time = new DateTimeList { key = (char)2, time = new WpQryTime { startTime = Seconds(begin), endTime = Seconds(end) } },
            type = new TypeList { key = (char)3, type = type },
            disk = new DiskList { key = (char)4, disk = 0 }
        };
    }

    private static uint Seconds(DateTime time)
    {
        // Fractions of a second are dropped; 1 January 2024 00:00 gives 1704067200.
        return (uint)(time - Epoch).TotalSeconds;
    }

    private byte[] Record(string name, int size)
    {
        byte[] bytes = new byte[size];
        // Seeding with the size makes the content repeatable for a given size.
        new Random(size).NextBytes(bytes);
        File.WriteAllBytes(Path.Combine(this.disk, name), bytes);
        return bytes;
    }

    private int Execute(int command, object request)
    {
        // The buffer is sized to the struct's marshalled layout.
        byte[] req = new byte[Marshal.SizeOf(request)];
        BscpClient.StructToBytes(request, req, 0);
        return this.client.ExecuteCommand(command, req, req.Length, ref this.resp, ref this.respLen);
    }

    private WpQryRes Search(object request)
    {
        Assert.Equal(0, this.Execute(257, request));
        return (WpQryRes)BscpClient.BytesToStruct(this.resp, 0, typeof(WpQryRes));
    }

    private WpQryFetchRes Fetch(int queryId, int rowId, int rowCnt)
    {
        Assert.Equal(0, this.Execute(258, new WpQryFetchReq { queryId = queryId, rowId = rowId, rowCnt = rowCnt }));
        return (WpQryFetchRes)BscpClient.BytesToStruct(this.resp, 0, typeof(WpQryFetchRes));
    }
}
