// Stand-in for the foreign medical journals site at 10.90.0.14/fmjsweb: the start page's two cookies,
// the title search ck_brower.asp (for that session only) and the journal rows of data/lan_details.asp.
using System.Collections.Concurrent;

namespace Sites;

public static class Fmjs
{
    record Journal(string Hw, string Name, string Issn, string Address, string Summary);
    record Article(string Pid, string Title, string Author, string Hw, string Hf);

    /// <summary>
    /// This stub holds only three journals and seven articles, unlike the site, which lists its
    /// full holdings.
    /// </summary>
    static readonly Journal[] journals =
    [
        new("J001", "Hypertension", "0194-911X", "图书馆三楼外文期刊阅览室", "American Heart Association journal on high blood pressure."),
        new("J002", "Diabetes Care", "0149-5992", "图书馆四楼过刊库", "Clinical journal of the American Diabetes Association."),
        new("J003", "The Lancet", "0140-6736", "图书馆三楼现刊架", "General medical weekly."),
    ];

    static readonly Article[] articles =
    [
        new("5101", "Nocturnal Hypertension and Target Organ Damage", "Smith J", "J001", "2012"),
        new("5102", "Salt Intake and Resistant Hypertension", "Brown K", "J001", "2013"),
        new("5103", "Hypertension Control in Type 2 Diabetes", "Lee M", "J002", "2012"),
        new("5104", "Insulin Pump Therapy in Adolescents", "Garcia R", "J002", "2011"),
        new("5105", "Global Burden of Stroke", "Chen Y", "J003", "2013"),
        new("5106", "Sleep & Obesity in Adolescents", "Park H", "J003", "2013"),
        new("5107", "Sleep Apnoea in Adults", "Novak P", "J003", "2012"),
    ];

    const string SessionName = "ASPSESSIONIDQQTDRBAR";
    static readonly ConcurrentDictionary<string, bool> sessions = new();

    public static Response Handle(Request request)
    {
        switch (request.Path)
        {
            case "/fmjsweb/":
                string id = Guid.NewGuid().ToString("N")[..24].ToUpper();
                sessions[id] = true;
                return Response.Html("<html><body>外文医学期刊服务</body></html>")
                    .With("Set-Cookie", "fmjsweb=UserType=guest; path=/fmjsweb")
                    .With("Set-Cookie", SessionName + "=" + id + "; path=/");
            case "/fmjsweb/ck_brower.asp":
                string session = request.Cookie(SessionName);
                if (session == null || !sessions.ContainsKey(session) || request.Cookie("fmjsweb") != "UserType=guest")
                {
                    return Response.Redirect("/fmjsweb/");
                }
                string words = request.Form("post_words");
                string rows = string.Concat(articles.Where(a => a.Title.Contains(words, StringComparison.OrdinalIgnoreCase)).Select(a =>
                {
                    Journal j = journals.First(x => x.Hw == a.Hw);
                    return $"<tr><td></td><td><table><tr><td>标题</td><td><div> {a.Title} </div></td></tr><tr><td>年份</td><td>{a.Hf}</td></tr>"
                        + $"<tr><td>作者</td><td><a href=\"#\">{a.Author}</a></td></tr><tr><td>刊名</td><td><a href=\"#\">{j.Name}</a></td></tr>"
                        + $"<tr><td>馆藏</td><td><a href=\"#\" hw=\"{a.Hw}\" hf=\"{a.Hf}\" pid=\"{a.Pid}\">详细</a></td></tr></table><table></table>"
                        + $"<table><tr><td>相关</td><td><a href=\"related.asp?pid={a.Pid}\">相关文献</a></td></tr>"
                        + $"<tr><td>链接</td><td><a href=\"#\">收藏</a><a href=\"http://www.ncbi.nlm.nih.gov/pubmed/?term={a.Pid}\">外链</a></td></tr></table></td></tr>";
                }));
                string empty(int n) => string.Concat(Enumerable.Repeat("<table></table>", n));
                return Response.Html("<html><body><table><tr><td>检索结果</td></tr><tr><td>" + empty(3) + "<table><tr><td>" + empty(5)
                    + "<table>" + rows + "</table></td></tr></table></td></tr></table></body></html>");
            case "/fmjsweb/data/lan_details.asp":
                Article article = articles.FirstOrDefault(a => a.Pid == request.Form("pid") && a.Hw == request.Form("hw") && a.Hf == request.Form("hf"));
                if (article == null) return Response.NotFound();
                Journal journal = journals.First(x => x.Hw == article.Hw);
                return Response.Html($"<tr><td>馆藏地址</td><td>{journal.Address}</td></tr><tr><td>ISSN</td><td>{journal.Issn}</td></tr>"
                    + $"<tr><td>简介</td><td>{journal.Summary}</td></tr>");
        }
        return Response.NotFound();
    }
}
