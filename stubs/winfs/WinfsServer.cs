// Stand-in for winfs.exe, the recorder vendor's helper that reads the recorder's own disk format.
// Here the disk is a folder of plain files, each one recording, named
// <channel>_<type>_<yyyyMMddHHmmss>_<seconds>_<profile>[_<card or event type>].<ext>, the start on
// the disk clock (UTC). It speaks BscpClient's framing on 127.0.0.1, each connection on its own
// thread.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;
using HDD_Tools;

namespace Winfs
{
    public class WinfsServer
    {
        private const int PageSize = 50;
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        private readonly string disk;
        private readonly TcpListener listener;
        private readonly object sync = new object();
        private readonly Dictionary<int, List<Recording>> queries = new Dictionary<int, List<Recording>>();
        private readonly Dictionary<int, FileStream> streams = new Dictionary<int, FileStream>();
        private int nextId;

        public WinfsServer(string disk, int port)
        {
            this.disk = disk;
            this.listener = new TcpListener(IPAddress.Loopback, port);
        }

        /// <summary>
        /// The port listened on, once started.
        /// </summary>
        public int Port
        {
            get { return ((IPEndPoint)this.listener.LocalEndpoint).Port; }
        }

        public void Start()
        {
            this.listener.Start();
            new Thread(this.Accept) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            this.listener.Stop();
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = this.listener.AcceptTcpClient();
                    new Thread(() => this.Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (Exception ex) when (ex is SocketException || ex is InvalidOperationException)
            {
                // Stopped.
            }
        }

        private void Serve(TcpClient client)
        {
            using (client)
            {
                try
                {
                    NetworkStream stream = client.GetStream();
                    while (true)
                    {
                        byte[] head = BscpClient.ReadExactly(stream, 8);
                        byte[] req = BscpClient.ReadExactly(stream, BitConverter.ToInt32(head, 4));
                        byte[] reply = new byte[0];
                        int status;
                        try
                        {
                            lock (this.sync)
                            {
                                status = this.Execute(BitConverter.ToInt32(head, 0), req, ref reply);
                            }
                        }
                        catch (Exception ex) when (ex is IOException || ex is ArgumentException || ex is UnauthorizedAccessException)
                        {
                            status = 1;
                        }
                        byte[] answer = BscpClient.Frame(status, reply, reply.Length);
                        stream.Write(answer, 0, answer.Length);
                    }
                }
                catch (IOException)
                {
                    // The client closed the connection.
                }
            }
        }

        /// <summary>
        /// Runs one command; 0 is success, 1 an unknown command, query or stream.
        /// </summary>
        private int Execute(int command, byte[] req, ref byte[] reply)
        {
            switch (command)
            {
                case 2:
                    return Directory.Exists(this.disk) ? 0 : 1;
                case 257:
                    List<Recording> found = this.Search(req);
                    this.queries[++this.nextId] = found;
                    reply = ToBytes(new WpQryRes { queryId = this.nextId, totalEvt = (uint)found.Count });
                    return 0;
                case 258:
                    var fetch = (WpQryFetchReq)BscpClient.BytesToStruct(req, 0, typeof(WpQryFetchReq));
                    List<Recording> rows;
                    if (!this.queries.TryGetValue(fetch.queryId, out rows))
                    {
                        return 1;
                    }
                    var page = new WpQryFetchRes { total = (uint)rows.Count, rowList = new WpQryRow[PageSize] };
                    int end = Math.Min(rows.Count, fetch.rowId + Math.Min(fetch.rowCnt, PageSize));
                    for (int i = Math.Max(0, fetch.rowId); i < end; i++)
                    {
                        page.rowList[page.rowCount++] = rows[i].ToRow(i + 1);
                    }
                    reply = ToBytes(page);
                    return 0;
                case 259:
                    return this.queries.Remove(((WpQryCloseReq)BscpClient.BytesToStruct(req, 0, typeof(WpQryCloseReq))).queryId) ? 0 : 1;
                case 513:
                    var open = (WpStreamOpenReq)BscpClient.BytesToStruct(req, 0, typeof(WpStreamOpenReq));
                    Recording recording = this.Recordings().FirstOrDefault(r =>
                        r.Index == open.recBlkNo && r.Channel == open.chNo && r.Start == open.sTime);
                    if (recording == null)
                    {
                        return 1;
                    }
                    this.streams[++this.nextId] = File.OpenRead(recording.Path);
                    reply = ToBytes(new WpStreamOpenRes { openId = this.nextId });
                    return 0;
                case 514:
                    var read = (WpStreamReadReq)BscpClient.BytesToStruct(req, 0, typeof(WpStreamReadReq));
                    FileStream file;
                    if (!this.streams.TryGetValue(read.openId, out file))
                    {
                        return 1;
                    }
                    byte[] data = new byte[Math.Max(0, read.reqDataLen)];
                    Array.Resize(ref data, file.Read(data, 0, data.Length));
                    reply = data;
                    return 0;
                case 516:
                    int openId = ((WpStreamCloseReq)BscpClient.BytesToStruct(req, 0, typeof(WpStreamCloseReq))).openId;
                    if (!this.streams.TryGetValue(openId, out file))
                    {
                        return 1;
                    }
                    file.Dispose();
                    this.streams.Remove(openId);
                    return 0;
                default:
                    return 1;
            }
        }

        /// <summary>
        /// The recordings of the request's channel whose start lies in its span, of its type (0:
        /// every type), and with its card number or event type when it carries one, in order of
        /// start.
        /// </summary>
        private List<Recording> Search(byte[] req)
        {
            var query = (WpQryReq)BscpClient.BytesToStruct(req, 0, typeof(WpQryReq));
            string extra = null;
            int fifth = Marshal.SizeOf(typeof(WpQryReq));
            if (query.condCount == 5 && req.Length > fifth && req[fifth] == 7)
            {
                byte[] card = ((WpQryCardReq)BscpClient.BytesToStruct(req, 0, typeof(WpQryCardReq))).cardNo.card.card;
                extra = new string(card.TakeWhile(b => b != 0).Select(b => (char)b).ToArray());
            }
            else if (query.condCount == 5 && req.Length > fifth && req[fifth] == 11)
            {
                int iaType = ((WpQryIAReq)BscpClient.BytesToStruct(req, 0, typeof(WpQryIAReq))).iaList.ia.type;
                extra = iaType == 0 ? null : iaType.ToString(CultureInfo.InvariantCulture);
            }
            return this.Recordings()
                .Where(r => r.Channel == query.channel.channel
                            && r.Start >= query.time.time.startTime && r.Start <= query.time.time.endTime
                            && (query.type.type == 0 || r.Type == query.type.type)
                            && (string.IsNullOrEmpty(extra) || r.Extra == extra))
                .OrderBy(r => r.Start)
                .ToList();
        }

        /// <summary>
        /// Every recording on the disk; its place among the disk's files is its location.
        /// </summary>
        private List<Recording> Recordings()
        {
            string[] files = Directory.GetFiles(this.disk);
            Array.Sort(files, StringComparer.Ordinal);
            var result = new List<Recording>();
            for (int i = 0; i < files.Length; i++)
            {
                string[] parts = Path.GetFileNameWithoutExtension(files[i]).Split('_');
                uint channel, type;
                ushort seconds;
                byte profile;
                DateTime start;
                if (parts.Length >= 5
                    && uint.TryParse(parts[0], out channel) && uint.TryParse(parts[1], out type)
                    && DateTime.TryParseExact(parts[2], "yyyyMMddHHmmss", CultureInfo.InvariantCulture,
                                              DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out start)
                    && ushort.TryParse(parts[3], out seconds) && byte.TryParse(parts[4], out profile))
                {
                    result.Add(new Recording
                    {
                        Path = files[i],
                        Index = (uint)i,
                        Channel = channel,
                        Type = type,
                        Start = (uint)(start - Epoch).TotalSeconds,
                        Seconds = seconds,
                        Profile = (char)profile,
                        Extra = parts.Length > 5 ? parts[5] : string.Empty
                    });
                }
            }
            return result;
        }

        private static byte[] ToBytes(object structure)
        {
            byte[] bytes = new byte[Marshal.SizeOf(structure)];
            BscpClient.StructToBytes(structure, bytes, 0);
            return bytes;
        }

        private class Recording
        {
            public string Path;
            public uint Index;
            public uint Channel;
            public uint Type;
            public uint Start;
            public ushort Seconds;
            public char Profile;
            public string Extra;

            public WpQryRow ToRow(int id)
            {
                return new WpQryRow
                {
                    id = id,
                    channel = this.Channel,
                    profile = this.Profile,
                    type = (char)this.Type,
                    time = this.Start,
                    period = this.Seconds,
                    size = (ulong)new FileInfo(this.Path).Length,
                    location = new WpEvtLocalInfo { recordBlockNo = this.Index }
                };
            }
        }
    }
}
