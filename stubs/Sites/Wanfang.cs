// Stand-in for Wanfang Data at 10.90.0.17: Periodical.aspx sets the session, Service/Login.aspx logs it in,
// S/paper.aspx searches (q, p; 10 a page), the detail page, and its download link: two redirects, then the PDF.
using System.Collections.Concurrent;

namespace Sites;

public static class Wanfang
{
    record Paper(string Id, string Title, string EnTitle, string Author, string Institute, string Journal, string Date, string Summary, string[] Keywords);

    static readonly string[] topics = { "石墨烯", "深度学习", "城市交通" }, topicsEn = { "Graphene", "Deep learning", "Urban traffic" };
    static readonly string[] fields = { "能源存储", "医学影像", "智能制造" };
    static readonly string[] aspects = { "应用研究", "进展综述", "性能分析", "优化方法", "实验研究" };
    static readonly string[] authors = { "黄磊", "林芳", "何军", "高敏" };
    static readonly string[] institutes = { "清华大学", "哈尔滨工业大学", "华中科技大学" };

    // 45 papers, 15 a topic; the last of each topic has no keywords; one more whose title holds a plus sign
    static readonly Paper[] papers = Enumerable.Range(0, 45).Select(i =>
    {
        string title = topics[i / 15] + "在" + fields[i / 5 % 3] + "中的" + aspects[i % 5];
        return new Paper($"kxtb2014{i + 1:D3}", title, $"{topicsEn[i / 15]} study {i + 1}", authors[i % 4] + " " + authors[(i + 1) % 4],
            institutes[i % 3], "科学通报", $"2014-{i % 12 + 1:D2}-20", $"本文讨论{title}，给出{i + 3}组对比结果。", i % 15 == 14 ? [] : new[] { topics[i / 15], fields[i / 5 % 3] });
    }).Append(new Paper("kxtb2014046", "LiFePO4+C复合正极材料的制备", "Preparation of LiFePO4+C composite cathodes", "黄磊 林芳", "清华大学", "科学通报",
        "2014-06-20", "本文讨论LiFePO4+C复合正极材料的制备。", new[] { "LiFePO4", "正极材料" })).ToArray();

    // session id → logged in
    static readonly ConcurrentDictionary<string, bool> sessions = new();

    public static Response Handle(Request request)
    {
        string session = request.Cookie("ASP.NET_SessionId") ?? "";
        Paper paper = papers.FirstOrDefault(p => p.Id == request.Query("id") || request.Path.Contains(p.Id));
        if (request.Path == "/C/Periodical.aspx")
        {
            Response home = Response.Html("<html><body>期刊</body></html>");
            if (sessions.ContainsKey(session))
            {
                return home;
            }
            session = Guid.NewGuid().ToString("N");
            sessions[session] = false;
            return home.With("Set-Cookie", "ASP.NET_SessionId=" + session + "; path=/");
        }
        if (request.Path == "/Service/Login.aspx" && sessions.ContainsKey(session))
        {
            sessions[session] = true;
            return Response.Redirect(request.Query("ReturnUrl"));
        }
        if (!sessions.TryGetValue(session, out bool loggedIn) || !loggedIn)
        {
            return Response.NotFound();
        }
        if (request.Path == "/S/paper.aspx")
        {
            string keyword = request.Query("q") ?? "";
            var found = papers.Where(p => keyword != "" && p.Title.Contains(keyword)).Skip((int.Parse(request.Query("p") ?? "1") - 1) * 10).Take(10);
            return Response.Html("<html><body><div id=\"content_div\"><div class=\"record-list\">" + string.Concat(found.Select(p =>
                $"<div class=\"record-item\"><ul><li><a href=\"/D/Periodical_{p.Id}.aspx\" target=\"_blank\">{p.Title}</a></li><li>{p.Author} - {p.Journal}</li>"
                + $"<li>{p.Summary}" + (p.Keywords.Length == 0 ? "" : $"<br><p>关键词：{string.Join("&nbsp;&nbsp;&nbsp;", p.Keywords)}</p>") + "</li></ul></div>")) + "</div></div></body></html>");
        }
        if (paper == null)
        {
            return Response.NotFound();
        }
        return request.Path switch
        {
            "/D/downloadft.aspx" => Response.Redirect("http://10.90.0.17/Service/Down.ashx?id=" + paper.Id),
            "/Service/Down.ashx" => Response.Redirect($"http://10.90.0.17/PDF/{paper.Id}.pdf"),
            _ when request.Path.StartsWith("/PDF/") => Response.Pdf(Pdf.Make(paper.Title, paper.Summary)),
            _ when request.Path.StartsWith("/D/Periodical_") => Response.Html("<html><body><div id=\"detail_leftcontent\"><div class=\"baseinfo\">"
                + $"<h1>{paper.Title}</h1><h2>{paper.EnTitle}</h2><a class=\"downloadft\" href=\"/D/downloadft.aspx?id={paper.Id}\">下载全文</a>"
                + $"<p class=\"abstracts\">{paper.Summary}</p><dl><dt>作者</dt><dd>{paper.Author}</dd><dt>作者单位</dt><dd>{paper.Institute}</dd>"
                + $"<dt>刊名</dt><dd>{paper.Journal}</dd><dt>年，卷(期)</dt><dd>2014, 59({paper.Date[5..7]})</dd><dt>在线出版日期</dt><dd>{paper.Date}</dd></dl></div></div></body></html>"),
            _ => Response.NotFound(),
        };
    }
}
