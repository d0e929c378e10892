// Stand-in for CNKI: epub.cnki.net (SearchHandler.ashx keeps the query in a cookie, brief.aspx lists 20 papers
// a page, the detail page) and www.cnki.net/KCMS (the POST, three "Object moved" hops, each asking for the
// cookie the one before set, then the PDF).
using System.Net;

namespace Sites;

public static class Cnki
{
    record Paper(string File, string Title, string EnTitle, string Author, string Institute, string Journal, string Date, int Cited, string Summary, string Keywords);

    static readonly string[] topics = { "糖尿病", "高血压", "肺癌" }, topicsEn = { "Diabetes", "Hypertension", "Lung cancer" };
    static readonly string[] groups = { "老年", "青年", "社区" };
    static readonly string[] aspects = { "流行病学调查", "药物治疗进展", "护理干预效果", "危险因素分析", "早期诊断研究", "预后影响因素", "健康管理模式", "中医证候研究" };
    static readonly string[] authors = { "王明", "李华", "张伟", "刘洋", "陈静", "杨帆", "赵磊" };
    static readonly string[] institutes = { "北京大学医学部", "复旦大学附属中山医院", "四川大学华西医院", "中山大学附属第一医院" };

    // 72 papers, 24 a topic, and one whose title holds a plus sign
    static readonly Paper[] papers = Enumerable.Range(0, 72).Select(i =>
    {
        string topic = topics[i / 24], title = groups[i / 8 % 3] + topic + "患者" + aspects[i % 8];
        return new Paper($"ZHYX2013{i + 1:D4}", title, $"{topicsEn[i / 24]} study {i + 1}", authors[i % 7] + ";" + authors[(i + 3) % 7],
            institutes[i % 4], "中华" + topic + "杂志", $"2013-{i % 12 + 1:D2}-15", i * 7 % 40,
            $"目的 探讨{title}。方法 纳入{60 + i}例患者进行分析。结论 结果可为临床提供参考。", topic + ";" + aspects[i % 8]);
    }).Append(new Paper("ZHYX20130073", "胰岛素+二甲双胍联合治疗的疗效观察", "Insulin plus metformin", "王明;李华", "北京大学医学部", "中华内分泌代谢杂志",
        "2013-06-15", 5, "目的 观察胰岛素+二甲双胍联合治疗的疗效。方法 纳入80例患者进行分析。结论 联合治疗控糖更好。", "胰岛素;二甲双胍")).ToArray();

    // the download chain on www.cnki.net: a POST, two hops, the PDF
    static readonly string[] chain = { "/KCMS/download.aspx", "/KCMS/logincheck.aspx", "/KCMS/dflogin.aspx", "/KCMS/pdf.aspx" };

    /// <summary>
    /// Searches, detail pages and downloads in this stub work only on the generated records, unlike
    /// CNKI, whose search covers its whole collection.
    /// </summary>
    public static Response Handle(Request request)
    {
        Paper paper = papers.FirstOrDefault(p => p.File == request.Query("filename"));
        switch (request.Host + request.Path)
        {
            case "epub.cnki.net/KNS/request/SearchHandler.ashx":
                return Response.Html("<html><body>1</body></html>").With("Set-Cookie", "KNS_Query=" + Uri.EscapeDataString(request.Query("txt_1_value1") ?? "") + "; path=/");
            case "epub.cnki.net/kns/brief/brief.aspx":
                // the first page from keyValue; a turned page from curpage and the query cookie
                bool turn = request.Query("curpage") != null;
                string keyword = turn ? Uri.UnescapeDataString(request.Cookie("KNS_Query") ?? "") : request.Query("keyValue");
                int page = turn ? int.Parse(request.Query("curpage")) : 1, size = int.Parse(request.Cookie("RsPerPage") ?? "20");
                var rows = papers.Where(p => !string.IsNullOrEmpty(keyword) && p.Title.Contains(keyword)).Skip((page - 1) * size).Take(size);
                return Response.Html("<html><body><table class=\"GridTableContent\"><tr><td>序号</td> <td>题名</td> <td>作者</td> <td>来源</td> <td>发表时间</td> <td>被引</td></tr>"
                    + string.Concat(rows.Select((p, i) => Row(p, (page - 1) * size + i + 1))) + "</table></body></html>");
            case "epub.cnki.net/kns/detail/detail.aspx":
                return paper == null ? Response.NotFound() : Response.Html(Detail(paper));
        }
        int step = request.Host == "www.cnki.net" ? Array.IndexOf(chain, request.Path) : -1;
        if (paper == null || step < 0 || (step == 0) != (request.Method == "POST") || step > 0 && request.Cookie("CNKI_Step" + step) != paper.File)
        {
            return Response.NotFound();
        }
        if (step == chain.Length - 1)
        {
            // The PDF in this stub is one page holding only the title and summary as text, unlike
            // CNKI, which serves the full article.
            return Response.Pdf(Pdf.Make(paper.Title, paper.Summary));
        }
        string next = "http://www.cnki.net" + chain[step + 1] + "?filename=" + paper.File + "&dbcode=CJFQ";
        Response moved = Response.Html($"<html><head><title>Object moved</title></head><body><h2>Object moved to <a href=\"{WebUtility.HtmlEncode(next)}\">here</a>.</h2></body></html>");
        moved.Status = 302;
        return moved.With("Location", next).With("Set-Cookie", $"CNKI_Step{step + 1}={paper.File}; path=/");
    }

    // one result row: td elements at ChildNodes 0, 2, 4, ...; the link is ChildNodes[1] of its cell, href its 2nd attribute
    static string Row(Paper p, int n) =>
        $"<tr><td>{n}</td> <td> <a class=\"fz14\" href=\"/kns/detail/detail.aspx?QueryID=0&CurRec={n}&dbcode=CJFQ&filename={p.File}\">{p.Title}</a></td>"
        + $" <td>{p.Author}</td> <td>{p.Journal}</td> <td>{p.Date}</td> <td>{p.Cited}</td></tr>";

    static string Detail(Paper p) =>
        "<html><body><div id=\"QK_nav\"><ul><li><a href=\"#\">知网节</a></li>"
        + $"<li><a target=\"_blank\" href=\"../download.aspx?filename={p.File}&dbcode=CJFQ\">PDF下载</a></li></ul></div>"
        + $"<div id=\"content\"><div><div><span id=\"chTitle\">{p.Title}</span><br><span id=\"enTitle\">{p.EnTitle}</span></div><div></div>"
        + $"<div><div></div><div><p>【作者】 {p.Author}</p><p>【刊名】 {p.Journal}</p><p>【机构】 {p.Institute}</p>"
        + $"<p>【摘要】 <span id=\"ChDivSummary\">{p.Summary}</span></p><p>【关键词】 <span id=\"ChDivKeyWord\">{p.Keywords}</span></p></div></div></div></div></body></html>";
}
