// Stand-in for Sina's mobile news site (news.sina.cn): the front page lists the news a page at a time
// (cpage=N); detail.d.html?id=N shows one story.
namespace Sites;

public static class Sina
{
    record Story(int Id, string Title, string Time, string Source, string Text);

    const int PageSize = 3;

    /// <summary>
    /// This stub lists five fixed stories, unlike the live news site, whose list changes as news is
    /// published.
    /// </summary>
    static readonly Story[] stories =
    [
        new(3001, "全国春耕生产全面展开", "2024-03-10 08:15", "新华网", "各地抢抓农时，春耕备耕有序推进。"),
        new(3002, "多地出台措施促进消费", "2024-03-10 07:40", "人民网", "多个城市发放消费券，带动餐饮零售回暖。"),
        new(3003, "高铁新线路今日开通", "2024-03-09 21:05", "央视新闻", "新线路全长三百公里，沿途设站八座。"),
        new(3004, "气象台发布大风蓝色预警", "2024-03-09 18:30", "中国天气网", "北方大部地区将出现六级以上阵风。"),
        new(3005, "高校毕业生就业服务月启动", "2024-03-09 10:00", "中国新闻网", "活动期间将举办线上线下招聘会两千场。"),
    ];

    public static Response Handle(Request request)
    {
        if (request.Path == "/detail.d.html")
        {
            Story story = stories.FirstOrDefault(s => s.Id.ToString() == request.Query("id"));
            return story == null ? Response.NotFound() : Response.Html(
                $"<html><body><div id=\"artI\"><div class=\"art_t\"><h2>{story.Title}</h2><p>{story.Time}<span>{story.Source}</span></p></div>" +
                $"<div id=\"j_articleContent\">\n<p>{story.Text}</p>\n</div></div></body></html>");
        }
        if (request.Path != "/")
        {
            return Response.NotFound();
        }
        int page = int.Parse(request.Query("cpage") ?? "1");
        var items = stories.Skip((page - 1) * PageSize).Take(PageSize).Select(s =>
            $"<div class=\"carditems\"><dl><dt>{s.Time}</dt><dd><a href=\"http://news.sina.cn/detail.d.html?id={s.Id}&amp;vt=4\" class=\"title\">{s.Title}</a></dd></dl></div>");
        return Response.Html($"<html><body><div data-sudaclick=\"block_news\">{string.Concat(items)}</div></body></html>");
    }
}
