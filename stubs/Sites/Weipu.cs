// Stand-in for the VIP (Weipu) journal site at 203.0.113.17: search (3 a page), session cookie, detail pages,
// and the download chain downpaper -> DownLoadRecord.aspx -> exporturl.aspx, which names the paper's PDF.
using System.Collections.Concurrent;
using System.Text.RegularExpressions;

namespace Sites;

public static class Weipu
{
    record Paper(string Id, string Title, string EnTitle, string Authors, string Org, string Journal, string Abstract, string Keywords, string ClassNo, string Fund);

    static readonly Paper[] papers =
    [
        new("41339513", "高血压患者夜间血压变异性分析", "Nocturnal blood pressure variability in hypertension", "王明;李华", "复旦大学附属中山医院", "中华心血管病杂志 2012年第3期", "分析高血压患者夜间血压变异性与靶器官损害的关系。", "高血压;血压变异性", "R544.1", "国家自然科学基金"),
        new("41339514", "老年高血压的药物治疗进展", "Drug therapy of hypertension in the elderly", "张伟", "北京医院", "中国老年学杂志 2012年第5期", "综述老年高血压药物治疗的新进展。", "老年;降压药", "R544.1", null),
        new("41339515", "社区慢性病管理模式研究", "Chronic disease management in community & care", "刘洋;陈静", "上海交通大学医学院", "中国全科医学 2011年第9期", "以社区高血压与糖尿病管理为例探讨慢性病管理模式。", "高血压;社区管理", "R197.1", "上海市科委项目"),
        new("41339516", "妊娠期高血压疾病的早期预测", "Early prediction of hypertensive disorders of pregnancy", "赵敏", "浙江大学医学院附属妇产科医院", "中华妇产科杂志 2013年第1期", "评价多项指标对妊娠期高血压疾病的预测价值。", "妊娠;预测", "R714.24", null),
        new("41339517", "高血压合并糖尿病患者的综合干预", "Comprehensive intervention for hypertension with diabetes", "孙丽;周强", "四川大学华西医院", "华西医学 2012年第7期", "观察综合干预对高血压合并糖尿病患者的效果。", "高血压;糖尿病;干预", "R544.1", null),
        new("41339518", "糖尿病足的护理体会", "Nursing of diabetic foot", "吴芳", "中南大学湘雅医院", "护理学杂志 2010年第2期", "总结糖尿病足患者的护理经验。", "糖尿病足;护理", "R473.5", null),
        new("41339519", "冠心病介入治疗术后随访", "Follow-up after coronary intervention", "郑军", "中国医学科学院阜外医院", "中国介入心脏病学杂志 2011年第4期", "介入治疗术后一年随访结果分析。", "冠心病;介入治疗", "R541.4", null),
        new("41339520", "H&E染色切片的数字化质量控制", "Quality control of digital H&E slides", "钱红", "复旦大学附属肿瘤医院", "临床与实验病理学杂志 2013年第2期", "评价H&E染色切片数字化扫描的质量控制方法。", "H&E染色;数字病理", "R446.8", null),
        new("41339521", "HPV感染与宫颈病变的相关性", "HPV infection and cervical lesions", "孙燕", "北京协和医院", "中华妇产科杂志 2012年第6期", "分析HPV感染与宫颈病变的关系。", "HPV;宫颈病变", "R737.33", null),
    ];

    const int PageSize = 3;
    static readonly ConcurrentDictionary<string, bool> sessions = new();

    public static Response Handle(Request request)
    {
        switch (request.Path)
        {
            case "/ZK/search.aspx":
                string keyword = request.Form("E").Split('=', '+', ')')[1];
                int page = int.Parse(request.Form("P"));
                return Response.Html("<div id=\"result_divlist\">" + string.Concat(papers
                    .Where(p => p.Title.Contains(keyword) || p.Keywords.Contains(keyword))
                    .Skip((page - 1) * PageSize).Take(PageSize)
                    .Select(p => $"<dl><dt><a href=\"/QK/{p.Id}.html\">{p.Title}</a></dt><dd class=\"author\">作者：{p.Authors}</dd>"
                        + $"<dd class=\"journal\">出处：{p.Journal}</dd><dd class=\"abstract\">摘要：{p.Abstract}</dd>"
                        + (p.Fund == null ? "" : $"<dd class=\"fund\">基金：{p.Fund}</dd>") + "</dl>")) + "</div>");
            case "/filehandle/userinfobar.aspx":
                string id = Guid.NewGuid().ToString("N");
                sessions[id] = true;
                return Response.Html("<html><body>游客</body></html>").With("Set-Cookie", "ASP.NET_SessionId=" + id + "; path=/");
        }
        // the paper is named by the path (/QK/N.html, /download/files/N.pdf), ?id=N, or the posted WXID / pszNo
        string paperId = request.Query("id") ?? request.Form("WXID") ?? request.Form("pszNo") ?? Regex.Match(request.Path, @"/(\d+)\.").Groups[1].Value;
        Paper paper = papers.FirstOrDefault(p => p.Id == paperId);
        if (paper == null) return Response.NotFound();
        if (request.Path.StartsWith("/download/files/")) return Response.Pdf(Pdf.Make(paper.Title, paper.Abstract));
        string session = request.Cookie("ASP.NET_SessionId");
        if (session == null || !sessions.ContainsKey(session)) return new Response { Status = 403 };
        if (request.Path == "/download/exporturl.aspx") return Response.Html($"http://203.0.113.17/download/files/{paper.Id}.pdf");
        return request.Path switch
        {
            "/download/downpaper.aspx" => Inputs(("Param", "down"), ("dwNO", "1"), ("WXID", paper.Id), ("GCH", "96387X"), ("FLH", paper.ClassNo),
                ("FL", "医药卫生"), ("years", paper.Journal.Split(' ')[1][..4]), ("TM", paper.Title), ("Keyword", paper.Keywords), ("Num", "1"), ("Writer", paper.Authors),
                ("PageCount", "4"), ("SF", "0"), ("UserID", "guest"), ("UserRight", "1"), ("GUID", session)),
            "/filehandle/DownLoadRecord.aspx" when request.Form("TM") == paper.Title => Inputs(
                ("pszNo", paper.Id), ("FLH", paper.ClassNo), ("QWURL", $"/download/files/{paper.Id}.pdf"), ("Writer", paper.Authors), ("Keyword", paper.Keywords),
                ("Type", "pdf"), ("VOL", paper.Journal), ("DZSJ", "2013-01-01"), ("UserID", "guest"), ("URL", $"/QK/{paper.Id}.html"), ("TM", paper.Title)),
            _ when request.Path == $"/QK/{paper.Id}.html" => Response.Html(
                $"<div class=\"article_detail\"><h1>{paper.Title}</h1><em>{System.Net.WebUtility.HtmlEncode(paper.EnTitle)}</em>"
                + $"<span class=\"author\">作\u3000\u3000者：{paper.Authors}</span><span class=\"org\">机构地区：{paper.Org}</span>"
                + $"<span class=\"from\">出\u3000\u3000处：{paper.Journal}</span><span class=\"abstrack\">摘\u3000\u3000要：{paper.Abstract}</span>"
                + $"<span class=\"keywords\">关键词：{paper.Keywords}</span><span class=\"class\">分类号：{paper.ClassNo}</span>"
                + $"<span class=\"op\"><a href=\"#\" onclick=\"downpaper('/download/downpaper.aspx?id={paper.Id}');\">下载全文</a></span></div>"),
            _ => Response.NotFound(),
        };
    }

    static Response Inputs(params (string Name, string Value)[] inputs) =>
        Response.Html("<form>" + string.Concat(inputs.Select(i => $"<input type=\"hidden\" name=\"{i.Name}\" value=\"{i.Value}\" />")) + "</form>");
}
