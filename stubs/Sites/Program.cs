// Starts the stand-ins: the sites proxy (default 127.0.0.1:8888) and SQL Server (default 127.0.0.1:1433).
// Usage: Sites [proxyPort [sqlPort]]; the certificate for the https sites is read from .run/ (run.sh makes it).
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Sites;

public static class Program
{
    public static async Task Main(string[] args)
    {
        Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);
        int proxyPort = args.Length > 0 ? int.Parse(args[0]) : 8888;
        int sqlPort = args.Length > 1 ? int.Parse(args[1]) : 1433;
        Proxy.LoadCertificate(Path.Combine(Directory.GetCurrentDirectory(), ".run"));
        await Task.WhenAll(Proxy.Run(proxyPort), SqlServer.Run(sqlPort));
    }

    // accepts connections on 127.0.0.1:port, each served on its own
    public static async Task Listen(int port, Func<TcpClient, Task> serve)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        while (true)
        {
            TcpClient client = await listener.AcceptTcpClientAsync();
            _ = Task.Run(() => serve(client));
        }
    }
}
