// Stand-in for the campus notices site (notices.campus.example): more.asp lists one category's notices
// (sort = its name, GBK %-form) a page at a time; show.asp?id=N shows one notice.
using System.Text;

namespace Sites;

public static class Notices
{
    record Notice(int Id, string Sort, string Title, string Date, int Views, string Content);

    const int PageSize = 3;

    /// <summary>
    /// This stub serves only these ten notices in two categories, unlike the campus site, which
    /// holds its whole notice history.
    /// </summary>
    static readonly Notice[] notices =
    [
        new(101, "教学信息", "图书馆周末开放时间调整", "2024-03-01", 230, "自三月起，周末开放时间延长至晚上十点。"),
        new(102, "教学信息", "中国知网数据库试用通知", "2024-02-26", 185, "试用期至四月底，校园网内可直接访问。"),
        new(103, "教学信息", "新生入馆教育讲座安排", "2024-02-20", 96, "讲座在图书馆报告厅举行，每场一小时。"),
        new(104, "教学信息", "馆际互借服务说明", "2024-02-14", 64, "读者可在线提交馆际互借申请。"),
        new(105, "教学信息", "寒假借还书安排", "2024-01-10", 310, "寒假期间可借图书十册，开学后两周内归还。"),
        new(201, "教务通知", "期中考试安排", "2024-03-05", 540, "期中考试于第九周进行，请各学院按时上报考场。"),
        new(202, "教务通知", "选课系统开放通知", "2024-02-28", 720, "选课系统于三月四日上午九点开放。"),
        new(203, "教务通知", "教学评估工作安排", "2024-02-22", 133, "本学期教学评估分三个阶段进行。"),
        new(204, "教务通知", "补考报名通知", "2024-02-18", 402, "补考报名截至三月一日。"),
        new(205, "教务通知", "毕业论文开题要求", "2024-01-15", 288, "开题报告须在第四周前提交。"),
    ];

    public static Response Handle(Request request)
    {
        if (request.Path == "/more.asp")
        {
            string sort = request.Query("sort", Encoding.GetEncoding("GBK"));
            int page = int.Parse(request.Query("page"));
            var rows = notices.Where(n => n.Sort == sort).Skip((page - 1) * PageSize).Take(PageSize).Select(n =>
                $"<tr>\n<td>·</td>\n<td><a href=\"show.asp?sort=article&id={n.Id}\" target=\"_blank\">{n.Title}</a>&nbsp;[{n.Date}]</td>\n</tr>\n");
            return Page($"<table><tr><td>栏目</td><td><table><tr><td>{sort}</td></tr><tr><td><table>\n{string.Concat(rows)}</table></td></tr></table></td></tr></table>");
        }
        Notice notice = notices.FirstOrDefault(n => request.Path == "/show.asp" && n.Id.ToString() == request.Query("id"));
        if (notice == null)
        {
            return Response.NotFound();
        }
        // rows: category, title, "clicks\r<views>\r<date>", content
        return Page($"<table>\n<tr><td>{notice.Sort}</td></tr>\n<tr><td>{notice.Title}</td></tr>\n<tr><td>点击：\r{notice.Views}\r{notice.Date}</td></tr>\n<tr><td>&nbsp;&nbsp;{notice.Content}</td></tr>\n</table>");
    }

    // the site's pages begin with a stray html element before the real one
    static Response Page(string body) =>
        Response.Html($"<html><head><meta charset=\"utf-8\"></head></html>\n<html><body>{body}</body></html>");
}
