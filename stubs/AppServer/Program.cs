// Stand-in for the remote application server: starts it on 127.0.0.1 and the port given as the
// first argument, and runs until stopped.
using System;
using System.Threading;

namespace AppServerStandIn
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            int port = int.Parse(args[0]);
            new StandInServer(port);
            Console.WriteLine("Stand-in application server listening on 127.0.0.1:" + port);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
