// Stand-in for the library OPAC's reader pages at 10.100.101.10:8080/reader: login.php (session cookie),
// redr_verify.php (logs the session in) and redr_info.php (the reader's 29 fields, or the login page).
using System.Collections.Concurrent;

namespace Sites;

public static class Opac
{
    record Reader(string Password, string[] Fields);

    static readonly string[] labels =
    [
        "姓名", "证件号", "条码号", "失效日期", "办证日期", "生效日期", "最大可借图书", "最大可预约图书", "最大可委托图书", "读者类型",
        "借阅等级", "累计借书", "违章次数", "欠款金额", "系别", "Email", "身份证号", "工作单位", "职业/职称", "职位",
        "性别", "住址", "邮编", "电话", "手机", "出生日期", "文化程度", "押金", "手续费",
    ];

    /// <summary>
    /// Only these two accounts can log in to this stub, unlike the library system, which checks
    /// against all its registered readers.
    /// </summary>
    static readonly Reader[] readers =
    [
        new("pw2012", ["张三", "2012010101", "B0012345", "2016-07-01", "2012-09-01", "2012-09-01", "20", "5", "0", "本科生",
            "一级", "37", "1", "0.50", "临床医学系", "zhangsan@example.edu", "310101199401011234", "临床医学院", "学生", "无",
            "男", "东区宿舍3号楼", "200032", "021-54237000", "13800000001", "1994-01-01", "本科", "100.00", "0.00"]),
        new("teach88", ["李老师", "T1998003", "B0000456", "2030-12-31", "1998-03-01", "1998-03-01", "50", "10", "5", "教师",
            "三级", "412", "0", "0.00", "药学系", "li@example.edu", "310101197001014321", "药学院", "教授", "系主任",
            "女", "枫林路138号", "200032", "021-54237111", "13900000002", "1970-01-01", "博士研究生", "0.00", "0.00"]),
    ];

    // session id -> the reader it logged in (null until then)
    static readonly ConcurrentDictionary<string, Reader> sessions = new();

    const string LoginPage = "<html><body><form action=\"redr_verify.php\" method=\"post\">证件号：<input name=\"number\" />"
        + "密码：<input type=\"password\" name=\"passwd\" /><input type=\"submit\" value=\"登录\" /></form></body></html>";

    public static Response Handle(Request request)
    {
        string session = request.Cookie("PHPSESSID");
        Reader reader = session != null && sessions.TryGetValue(session, out Reader r) ? r : null;
        switch (request.Path)
        {
            case "/reader/login.php":
                string id = Guid.NewGuid().ToString("N");
                sessions[id] = null;
                return Response.Html(LoginPage).With("Set-Cookie", "PHPSESSID=" + id + "; path=/");
            case "/reader/redr_verify.php":
                reader = readers.FirstOrDefault(x => x.Fields[1] == request.Form("number") && x.Password == request.Form("passwd"));
                if (session == null || !sessions.ContainsKey(session) || reader == null)
                {
                    return Response.Html("<font color=\"red\">对不起，密码错误，请查实！</font>" + LoginPage);
                }
                sessions[session] = reader;
                return Response.Redirect("redr_info.php");
            case "/reader/redr_info.php":
                if (reader == null) return Response.Html(LoginPage);
                return Response.Html("<html><body><table>" + string.Concat(labels.Select((label, i) =>
                    $"<tr><td><span class=\"bluetext\">{label}：</span>{reader.Fields[i]}</td></tr>")) + "</table></body></html>");
        }
        return Response.NotFound();
    }
}
