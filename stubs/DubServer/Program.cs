// Stand-in for the program's own server and site, and for the vendor speech servers it calls
// (none of them can be reached here). Start: DubServer.exe <port>; it listens on 127.0.0.1.
using System;
using System.Threading;

namespace DubServer
{
    static class Program
    {
        static void Main(string[] args)
        {
            int port = args.Length > 0 ? int.Parse(args[0]) : 8088;
            Server server = new Server(port);
            server.Start();
            Console.WriteLine("DubServer listening on " + server.BaseUrl + " (WebSocket on " + server.WsUrl + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
