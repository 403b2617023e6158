// Stand-in for winfs.exe, the recorder vendor's helper that reads the recorder's own disk format.
// Start: winfs [disk folder] [port]; the disk folder is "disk" beside winfs.exe unless given, the
// port 11111.
using System;
using System.IO;
using System.Threading;

namespace Winfs
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            string disk = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "disk");
            int port = args.Length > 1 ? int.Parse(args[1]) : 11111;
            new WinfsServer(disk, port).Start();
            Console.WriteLine("winfs: serving " + disk + " on 127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
