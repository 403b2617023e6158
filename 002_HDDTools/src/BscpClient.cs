using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Threading;

namespace HDD_Tools
{
    /// <summary>
    /// The client of the winfs helper. One TCP connection, opened on the first command. A command
    /// goes out as its number and the request's length, then the request; the helper answers with
    /// a status (0 success) and the reply's length, then the reply. Numbers are 4-byte little
    /// endian.
    /// </summary>
    public class BscpClient : IDisposable
    {
        private readonly string host;
        private readonly int port;
        private readonly object sync = new object();
        private TcpClient client;
        private NetworkStream stream;

        public BscpClient(string host, int port)
        {
            this.host = host;
            this.port = port;
            this.TimeOutMilliseconds = 10 * 1000;
        }

        /// <summary>
        /// How long connecting is retried, and how long a reply may take.
        /// </summary>
        public int TimeOutMilliseconds { get; set; }

        /// <summary>
        /// Sends the command and waits for its reply, which lands in resp (grown when it is too
        /// small) with its length in respLen. Returns the helper's status, or -1 when the helper
        /// cannot be reached, does not answer in time or drops the connection.
        /// </summary>
        public int ExecuteCommand(int command, byte[] req, int reqLen, ref byte[] resp, ref int respLen)
        {
            lock (this.sync)
            {
                respLen = 0;
                try
                {
                    this.Connect();
                    byte[] head = Frame(command, req, reqLen);
                    this.stream.Write(head, 0, head.Length);

                    byte[] answer = ReadExactly(this.stream, 8);
                    int status = BitConverter.ToInt32(answer, 0);
                    int length = BitConverter.ToInt32(answer, 4);
                    byte[] body = ReadExactly(this.stream, length);
                    if (resp == null || resp.Length < length)
                    {
                        resp = new byte[length];
                    }
                    body.CopyTo(resp, 0);
                    respLen = length;
                    return status;
                }
                catch (Exception ex) when (ex is IOException || ex is SocketException || ex is ObjectDisposedException)
                {
                    this.Dispose();
                    return -1;
                }
            }
        }

        /// <summary>
        /// One message on the wire: a number (the command or the status), the body's length, then
        /// the body.
        /// </summary>
        public static byte[] Frame(int number, byte[] body, int length)
        {
            byte[] message = new byte[8 + length];
            BitConverter.GetBytes(number).CopyTo(message, 0);
            BitConverter.GetBytes(length).CopyTo(message, 4);
            if (length > 0)
            {
                Array.Copy(body, 0, message, 8, length);
            }
            return message;
        }

        /// <summary>
        /// Reads count bytes, or throws IOException when the connection ends first.
        /// </summary>
        public static byte[] ReadExactly(Stream stream, int count)
        {
            byte[] buffer = new byte[count];
            for (int read = 0, n; read < count; read += n)
            {
                n = stream.Read(buffer, read, count - read);
                if (n == 0)
                {
                    throw new IOException("connection closed");
                }
            }
            return buffer;
        }

        private void Connect()
        {
            if (this.client != null)
            {
                return;
            }
            // The helper may still be starting, so a refused connection is tried again until the
            // time-out has passed.
            Stopwatch watch = Stopwatch.StartNew();
            while (true)
            {
                var tcp = new TcpClient { ReceiveTimeout = this.TimeOutMilliseconds, SendTimeout = this.TimeOutMilliseconds };
                try
                {
                    tcp.Connect(this.host, this.port);
                    this.client = tcp;
                    this.stream = tcp.GetStream();
                    return;
                }
                catch (SocketException)
                {
                    tcp.Close();
                    if (watch.ElapsedMilliseconds >= this.TimeOutMilliseconds)
                    {
                        throw;
                    }
                    Thread.Sleep(200);
                }
            }
        }

        public void Dispose()
        {
            if (this.client != null)
            {
                this.client.Close();
                this.client = null;
                this.stream = null;
            }
        }

        /// <summary>
        /// Copies the struct's marshalled bytes into bytes at offset.
        /// </summary>
        public static void StructToBytes(object structure, byte[] bytes, int offset)
        {
            int size = Marshal.SizeOf(structure);
            IntPtr buffer = Marshal.AllocHGlobal(size);
            try
            {
                Marshal.StructureToPtr(structure, buffer, false);
                Marshal.Copy(buffer, bytes, offset, size);
            }
            finally
            {
                Marshal.FreeHGlobal(buffer);
            }
        }

        /// <summary>
        /// Reads a struct of the given type from bytes at offset; bytes missing at the end read as
        /// zero.
        /// </summary>
        public static object BytesToStruct(byte[] bytes, int offset, Type type)
        {
            byte[] copy = new byte[Marshal.SizeOf(type)];
            Array.Copy(bytes, offset, copy, 0, Math.Max(0, Math.Min(copy.Length, bytes.Length - offset)));
            GCHandle handle = GCHandle.Alloc(copy, GCHandleType.Pinned);
            try
            {
                return Marshal.PtrToStructure(handle.AddrOfPinnedObject(), type);
            }
            finally
            {
                handle.Free();
            }
        }
    }
}
