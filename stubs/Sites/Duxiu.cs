// Stand-in for Duxiu: www.duxiu.com (session cookie), qw.duxiu.com/getPage (knowledge search) and
// jour.duxiu.com/searchJour (journal search), 10 a page, for sessions that www.duxiu.com started.
using System.Collections.Concurrent;

namespace Sites;

public static class Duxiu
{
    record Item(int Id, string Title, string Book, string Journal, int Year);

    static readonly string[] subjects = ["高血压", "糖尿病", "冠心病"];
    static readonly string[] aspects = ["流行病学", "诊断标准", "药物治疗", "饮食管理", "运动疗法", "护理", "并发症", "社区管理", "遗传因素", "中医治疗", "健康教育", "预后评估"];
    static readonly string[] journals = ["中华内科杂志", "中国全科医学", "护理学杂志", "中华预防医学杂志"];

    // every subject with every aspect: 12 items a subject
    static readonly Item[] items = subjects.SelectMany((s, i) => aspects.Select((a, j) => new Item(
        1000 + i * 100 + j, s + "的" + a, s + "防治手册", journals[(i + j) % journals.Length], 2005 + j))).ToArray();

    const int PageSize = 10;
    static readonly ConcurrentDictionary<string, bool> sessions = new();

    /// <summary>
    /// Results in this stub come only from the 36 generated items, unlike Duxiu, which searches its
    /// whole catalogue of books and journals.
    /// </summary>
    public static Response Handle(Request request)
    {
        if (request.Host == "www.duxiu.com")
        {
            string id = Guid.NewGuid().ToString("N");
            sessions[id] = true;
            return Response.Html("<title>读秀</title>").With("Set-Cookie", "JSESSIONID=" + id + "; path=/");
        }
        string session = request.Cookie("JSESSIONID");
        if (session == null || !sessions.ContainsKey(session)) return Response.Redirect("http://www.duxiu.com/");
        bool jour = request.Host == "jour.duxiu.com";
        if (request.Path != (jour ? "/searchJour" : "/getPage")) return Response.NotFound();
        Item[] found = items.Where(x => x.Title.Contains(request.Query("sw") ?? "")).ToArray();
        int page = int.Parse(request.Query(jour ? "Pages" : "Page") ?? "1");
        var shown = found.Skip((page - 1) * PageSize).Take(PageSize);
        if (jour)
        {
            return Response.Html($"<div class=\"info\">找到相关的期刊文章 <b>{found.Length}</b> 篇</div>" + string.Concat(shown.Select(x =>
                $"<div class=\"book1\">\n<input type=\"checkbox\" name=\"chk\" value=\"{x.Id}\" /><a href=\"http://jour.duxiu.com/detail?id={x.Id}\">{x.Title}研究</a>\n"
                + $"<div class=\"zy\">{x.Journal} {x.Year}年第{x.Id % 12 + 1}期\n<a href=\"#\">阅读</a></div>\n</div>\n")));
        }
        return Response.Html($"<div id=\"searchinfo\"><b>{found.Length}</b>&nbsp;<a href=\"#\">文献上传</a>&nbsp;<a href=\"#\">专题聚类...</a></div>\n"
            + string.Concat(shown.Select(x =>
                $"<div class=\"book1\">\n<input type=\"checkbox\" name=\"chk\" value=\"{x.Id}\" />\n"
                + $"<a class=\"px14\" href=\"http://qw.duxiu.com/detail?id={x.Id}\" target=\"_blank\">{x.Title}</a>\n"
                + $"<span class=\"gray\">来源：</span>\n<span>{x.Book}</span>\n<span class=\"gray\">页码：</span>\n<span>{x.Id % 100 * 7 + 1}</span>\n"
                + $"<div class=\"zy\">本节论述{x.Title}，并给出常用的方法与实例。&nbsp;<a href=\"#\">阅读</a></div>\n</div>\n")));
    }
}
