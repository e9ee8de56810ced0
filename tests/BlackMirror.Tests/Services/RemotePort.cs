using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace BlackMirror.Tests.Services
{
    // The game's remote server has a fixed port; another test run on this machine may hold it for a while.
    public static class RemotePort
    {
        public static void WaitUntilFree(int port)
        {
            var clock = Stopwatch.StartNew();
            while (clock.Elapsed.TotalSeconds < 60)
            {
                var listener = new TcpListener(IPAddress.Loopback, port);
                try
                {
                    listener.Start();
                    listener.Stop();
                    return;
                }
                catch (SocketException)
                {
                    Thread.Sleep(200);
                }
            }
        }
    }
}
