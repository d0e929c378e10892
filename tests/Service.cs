using System.Net;
using System.Xml.Linq;

namespace Tests;

// Calls the running service as the phone does: an HTTP POST form to /X.asmx/method, XML back.
public static class Service
{
    /// <summary>
    /// Falls back to a local port when SERVICE_URL is unset.
    /// </summary>
    public static readonly string Url = Environment.GetEnvironmentVariable("SERVICE_URL") ?? "http://127.0.0.1:8080";
    /// <summary>
    /// Every element read through Get must be in this namespace, or Get finds nothing.
    /// </summary>
    public static readonly XNamespace Ns = "http://tempuri.org/";
    static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(60) };

    public static HttpResponseMessage Post(string asmx, string method, params string[] form)
    {
        var fields = new List<KeyValuePair<string, string>>();
        // Form values go in name, value pairs; an odd count throws on the missing value.
        for (int i = 0; i < form.Length; i += 2)
        {
            fields.Add(new(form[i], form[i + 1]));
        }
        return client.PostAsync($"{Url}/{asmx}/{method}", new FormUrlEncodedContent(fields)).Result;
    }

    // the XML answer of a call that must succeed; form holds name, value pairs
    public static XElement Call(string asmx, string method, params string[] form)
    {
        HttpResponseMessage response = Post(asmx, method, form);
        string body = response.Content.ReadAsStringAsync().Result;
        // The body goes into the failure message so the server's error shows.
        Assert.True(response.StatusCode == HttpStatusCode.OK, $"{method}: {(int)response.StatusCode} {body}");
        // Throws when the answer isn't XML.
        return XElement.Parse(body);
    }

    // the text of the first child element called name
    public static string Get(this XElement element, string name) => (string)element.Element(Ns + name);
}
