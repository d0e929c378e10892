// Stand-in for SinoMed (www.sinomed.ac.cn): crossSearch.do GET sets the session and lists the first 20 papers
// (with the query in statSql), POST answers the page asked for from that sql; relatedLink.do links the PDF.
using System.Collections.Concurrent;
using System.Net;

namespace Sites;

public static class Sinomed
{
    record Paper(string Id, string Title, string Author, string Institute, string Source, string Summary);

    static readonly string[] diseases = { "脑卒中", "肝硬化", "慢性肾病" };
    static readonly string[] means = { "磁共振成像", "血清标志物", "基因多态性", "康复训练", "手术治疗", "营养支持", "心理干预", "药物干预" };
    static readonly string[] designs = { "临床研究", "Meta分析", "病例对照研究" };
    static readonly string[] authors = { "孙强", "周琳", "吴昊", "郑洁", "冯涛" };
    static readonly string[] institutes = { "中国医学科学院北京协和医院", "首都医科大学宣武医院", "浙江大学医学院附属第一医院" };

    // 72 papers, 24 a disease
    static readonly Paper[] papers = Enumerable.Range(0, 72).Select(i =>
    {
        string title = diseases[i / 24] + "患者" + means[i % 8] + "的" + designs[i / 8 % 3];
        return new Paper($"2014{i + 1:D4}", title, authors[i % 5] + "; " + authors[(i + 2) % 5], institutes[i % 3],
            $"中华医学杂志 2014, 94({i % 12 + 1})", $"目的 评价{title}的价值。方法 回顾分析{40 + i}例。结论 值得推广。");
    }).ToArray();

    static readonly ConcurrentDictionary<string, bool> sessions = new();

    /// <summary>
    /// Searches and PDF links in this stub cover only the generated papers, unlike SinoMed, which
    /// searches its whole database.
    /// </summary>
    public static Response Handle(Request request)
    {
        string session = request.Cookie("JSESSIONID");
        bool known = session != null && sessions.ContainsKey(session);
        if (request.Path == "/crossSearch.do" && request.Method == "GET")
        {
            string keyword = request.Query("searchword") ?? "";
            string statSql = WebUtility.HtmlEncode($"\"{keyword}\"[常用字段:智能]");
            Response page = Response.Html($"<html><body><input type=\"hidden\" id=\"statSql\" name=\"statSql\" value=\"{statSql}\">"
                + Results(keyword, 1, 20) + "</body></html>");
            if (!known)
            {
                session = Guid.NewGuid().ToString("N");
                sessions[session] = true;
                page.With("Set-Cookie", "JSESSIONID=" + session + "; path=/");
            }
            return page;
        }
        if (request.Path == "/crossSearch.do" && known)
        {
            // sql=("keyword"[常用字段:智能])
            string sql = request.Form("sql") ?? "";
            string keyword = sql.Split('"').ElementAtOrDefault(1) ?? "";
            return Response.Html(Results(keyword, int.Parse(request.Form("pageNo")), int.Parse(request.Form("pageSize"))));
        }
        if (request.Path == "/zh/relatedLink.do" && request.Query("method") == "pdfLink" && known)
        {
            Paper paper = papers.FirstOrDefault(p => p.Id == request.Form("id"));
            return paper == null ? Response.NotFound() : Response.Html($"<a href=\"http://www.sinomed.ac.cn/pdf/{paper.Id}.pdf\" target=\"_blank\">全文</a>");
        }
        if (request.Path.StartsWith("/pdf/"))
        {
            Paper paper = papers.FirstOrDefault(p => "/pdf/" + p.Id + ".pdf" == request.Path);
            // The PDF in this stub is one page holding only the title and summary as text, unlike
            // the full article the real site links to.
            return paper == null ? Response.NotFound() : Response.Pdf(Pdf.Make(paper.Title, paper.Summary));
        }
        return Response.NotFound();
    }

    // two tables a paper: the title (after a rule row, but for the first) with the PDF icon, then author, institute, source
    static string Results(string keyword, int page, int size)
    {
        var found = papers.Where(p => keyword != "" && p.Title.Contains(keyword)).Skip((page - 1) * size).Take(size).ToList();
        if (found.Count == 0)
        {
            return "<div class=\"noresult\">没有检索到相关文献</div>";
        }
        return "<div class=\"recoreddiv\">" + string.Concat(found.Select((p, k) =>
            "<table>" + (k > 0 ? "<tr><td colspan=\"3\"><hr></td></tr>" : "")
            + $"<tr><td>{(page - 1) * size + k + 1}</td><td><input type=\"checkbox\"></td><td><span>{p.Title}<span><a href=\"javascript:void(0)\">"
            + $"<img src=\"/images/pdf.gif\" onclick='toGetZHOriginal(\"{p.Id}\", \"zh\", \"{k}\")'></a></span></span></td></tr></table>"
            + $"<table><tr><td colspan=\"2\"></td></tr><tr><td>作者：</td><td><span>{p.Author}</span></td></tr>"
            + $"<tr><td>单位：</td><td><span>{p.Institute}</span></td></tr><tr><td>出处：</td><td><span>{p.Source}</span></td></tr></table>")) + "</div>";
    }
}
