// Stand-in for the remote sites the services scrape: an HTTP proxy that the FastCGI server reaches
// through http_proxy. It answers each request itself, by host, from the site classes beside this file
// (one file a site, each with its own small data set); https (CONNECT) is answered with TLS under a
// certificate that run.sh makes and puts into the machine's trust store.
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Web;

namespace Sites;

public class Request
{
    public string Method, Host, Path, QueryString = "";
    public Dictionary<string, string> Headers = new(StringComparer.OrdinalIgnoreCase);
    public byte[] Body = [];

    // a query parameter, its %XX bytes decoded in enc (UTF-8 unless given)
    public string Query(string name, Encoding enc = null) => HttpUtility.ParseQueryString(QueryString, enc ?? Encoding.UTF8)[name];

    // a field of a form-urlencoded body; unescaped bytes are read as UTF-8
    public string Form(string name, Encoding enc = null) => HttpUtility.ParseQueryString(Encoding.UTF8.GetString(Body), enc ?? Encoding.UTF8)[name];

    public string Cookie(string name)
    {
        Headers.TryGetValue("Cookie", out string header);
        foreach (string part in (header ?? "").Split(';'))
        {
            int eq = part.IndexOf('=');
            if (eq > 0 && part[..eq].Trim() == name) return part[(eq + 1)..].Trim();
        }
        return null;
    }
}

public class Response
{
    public int Status = 200;
    public List<KeyValuePair<string, string>> Headers = new();
    public byte[] Body = [];

    public static Response Html(string html, Encoding enc = null)
    {
        enc ??= Encoding.UTF8;
        return new Response { Body = enc.GetBytes(html) }.With("Content-Type", "text/html; charset=" + enc.WebName);
    }

    public static Response Pdf(byte[] pdf) => new Response { Body = pdf }.With("Content-Type", "application/pdf");

    public static Response Redirect(string location) => new Response { Status = 302 }.With("Location", location);

    public static Response NotFound() => new Response { Status = 404, Body = Encoding.UTF8.GetBytes("not found") };

    public Response With(string name, string value)
    {
        Headers.Add(new(name, value));
        return this;
    }
}

public static class Proxy
{
    static readonly Dictionary<string, Func<Request, Response>> sites = new()
    {
        ["notices.campus.example"] = Notices.Handle,
        ["news.sina.cn"] = Sina.Handle,
        ["link.springer.com"] = Springer.Handle,
        ["www.thieme-connect.com"] = Thieme.Handle,
        ["epub.cnki.net"] = Cnki.Handle,
        ["www.cnki.net"] = Cnki.Handle,
        ["www.sinomed.ac.cn"] = Sinomed.Handle,
        ["10.90.0.17"] = Wanfang.Handle,
        ["203.0.113.17"] = Weipu.Handle,
        ["www.duxiu.com"] = Duxiu.Handle,
        ["qw.duxiu.com"] = Duxiu.Handle,
        ["jour.duxiu.com"] = Duxiu.Handle,
        ["10.90.0.14"] = Fmjs.Handle,
        ["10.100.101.10:8080"] = Opac.Handle,
    };

    static X509Certificate2 certificate;

    public static void LoadCertificate(string dir)
    {
        string crt = Path.Combine(dir, "sites.crt");
        if (File.Exists(crt))
        {
            certificate = X509Certificate2.CreateFromPemFile(crt, Path.Combine(dir, "sites.key"));
        }
    }

    public static Task Run(int port) => Program.Listen(port, Serve);

    static async Task Serve(TcpClient client)
    {
        using (client)
        {
            Stream stream = client.GetStream();
            string tlsHost = null;
            try
            {
                while (await ReadRequest(stream, tlsHost) is Request request)
                {
                    if (request.Method == "CONNECT")
                    {
                        await stream.WriteAsync(Encoding.ASCII.GetBytes("HTTP/1.1 200 Connection established\r\n\r\n"));
                        SslStream ssl = new SslStream(stream);
                        await ssl.AuthenticateAsServerAsync(certificate);
                        stream = ssl;
                        tlsHost = request.Host;
                        continue;
                    }
                    await Write(stream, Dispatch(request));
                }
            }
            catch (Exception e) when (e is IOException || e is System.Security.Authentication.AuthenticationException)
            {
            }
        }
    }

    static Response Dispatch(Request request)
    {
        try
        {
            // A host missing from sites gets a 404 built here, whereas a real HTTP proxy would
            // forward the request to that host.
            return sites.TryGetValue(request.Host, out var site) ? site(request) : Response.NotFound();
        }
        catch (Exception e)
        {
            Console.Error.WriteLine(request.Host + request.Path + ": " + e);
            return new Response { Status = 500, Body = Encoding.UTF8.GetBytes(e.Message) };
        }
    }

    static async Task<Request> ReadRequest(Stream stream, string tlsHost)
    {
        List<byte> head = new();
        byte[] one = new byte[1];
        while (head.Count < 4 || head[^1] != '\n' || head[^2] != '\r' || head[^3] != '\n' || head[^4] != '\r')
        {
            if (await stream.ReadAsync(one) == 0) return null;
            head.Add(one[0]);
        }
        string[] lines = Encoding.UTF8.GetString(head.ToArray()).Split("\r\n");
        string[] first = lines[0].Split(' ');
        Request request = new Request { Method = first[0] };
        foreach (string line in lines.Skip(1).Where(l => l.Contains(':')))
        {
            int colon = line.IndexOf(':');
            string name = line[..colon].Trim(), value = line[(colon + 1)..].Trim();
            // Repeated headers are joined with "; ", which suits Cookie; HTTP itself joins
            // repeated header values with a comma.
            request.Headers[name] = request.Headers.TryGetValue(name, out string old) && old != "" ? old + "; " + value : value;
        }
        string target = first[1];
        if (request.Method == "CONNECT")
        {
            request.Host = target.EndsWith(":443") ? target[..^4] : target;
            return request;
        }
        Uri uri = new Uri(target.StartsWith("http") ? target : "http://" + (tlsHost ?? request.Headers["Host"]) + target);
        request.Host = tlsHost ?? uri.Authority;
        request.Path = Uri.UnescapeDataString(uri.AbsolutePath);
        request.QueryString = uri.Query.TrimStart('?');
        // The body is read only by Content-Length; a chunked body, which HTTP/1.1 servers must
        // decode, is not decoded here.
        if (request.Headers.TryGetValue("Content-Length", out string length))
        {
            request.Body = new byte[int.Parse(length)];
            await stream.ReadExactlyAsync(request.Body);
        }
        return request;
    }

    static async Task Write(Stream stream, Response response)
    {
        // The reason phrase is the enum name, such as NotFound for 404, where servers
        // conventionally send "Not Found".
        StringBuilder head = new StringBuilder("HTTP/1.1 " + response.Status + " " + (HttpStatusCode)response.Status + "\r\n");
        foreach (var header in response.Headers)
        {
            head.Append(header.Key + ": " + header.Value + "\r\n");
        }
        head.Append("Content-Length: " + response.Body.Length + "\r\n\r\n");
        await stream.WriteAsync(Encoding.UTF8.GetBytes(head.ToString()));
        await stream.WriteAsync(response.Body);
        await stream.FlushAsync();
    }
}
