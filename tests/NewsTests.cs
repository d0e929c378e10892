/*
 * Tests the paged notice and news lists of Service.asmx and their detail calls, posting through
 * Service.Call and reading fields with Get. The tests expect three items on page one, two on page
 * two and none past the end. One detail test feeds a link taken from a list page back into
 * getSocialNewsDetail.
 */
using System.Xml.Linq;

namespace Tests;

// J1-J6 (Service.asmx): the library's and the academic affairs' notices, and Sina's news
public class NewsTests
{
    /// <summary>
    /// The page number goes into the form as its decimal text. Every child of the answer is kept
    /// whatever its name, so an answer with no children gives an empty list.
    /// </summary>
    static List<XElement> Page(string method, int page) =>
        Service.Call("Service.asmx", method, "page", page.ToString()).Elements().ToList();

    [Fact]
    public void LibNewsListsTeachingNotices()
    {
        var news = Page("getLibNews", 1);
        Assert.Equal(new[] { "101", "102", "103" }, news.Select(n => n.Get("id")));
        Assert.Equal("图书馆周末开放时间调整", news[0].Get("title"));
        Assert.Equal("2024-02-20", news[2].Get("pubdate"));
    }

    [Fact]
    public void LibNewsDetailShowsTheNotice()
    {
        XElement detail = Service.Call("Service.asmx", "getLibNewsDetail", "id", "102");
        Assert.Equal("中国知网数据库试用通知", detail.Get("title"));
        Assert.Equal("2024-02-26", detail.Get("pubdate"));
        Assert.Equal("185", detail.Get("pageview"));
        Assert.Equal("试用期至四月底，校园网内可直接访问。", detail.Get("content"));
    }

    [Fact]
    public void SchoolNewsListsAcademicAffairsNotices()
    {
        var news = Page("getSchoolNews", 1);
        Assert.Equal(new[] { "期中考试安排", "选课系统开放通知", "教学评估工作安排" }, news.Select(n => n.Get("title")));
        Assert.Equal("201", news[0].Get("id"));
        Assert.Equal("2024-02-28", news[1].Get("pubdate"));
    }

    [Fact]
    public void SchoolNewsDetailShowsTheNotice()
    {
        XElement detail = Service.Call("Service.asmx", "getSchoolNewsDetail", "id", "204");
        Assert.Equal("补考报名通知", detail.Get("title"));
        Assert.Equal("2024-02-18", detail.Get("pubdate"));
        Assert.Equal("补考报名截至三月一日。", detail.Get("content"));
    }

    [Fact]
    public void SocialNewsListsTheFrontPage()
    {
        var news = Page("getSocialNews", 1);
        Assert.Equal(new[] { "全国春耕生产全面展开", "多地出台措施促进消费", "高铁新线路今日开通" }, news.Select(n => n.Get("title")));
        Assert.Equal("2024-03-10 07:40", news[1].Get("time"));
        Assert.Equal("http://news.sina.cn/detail.d.html?id=3001&vt=4", news[0].Get("link"));
    }

    [Fact]
    public void SocialNewsDetailFollowsALinkFromTheList()
    {
        // The first item of page two is the 气象台 notice, so its link must lead to that detail. The
        // link is posted unchanged as the url field.
        string link = Page("getSocialNews", 2)[0].Get("link");
        XElement detail = Service.Call("Service.asmx", "getSocialNewsDetail", "url", link);
        Assert.Equal("气象台发布大风蓝色预警", detail.Get("title"));
        Assert.Equal("2024-03-09 18:30", detail.Get("pubdate"));
        Assert.Equal("中国天气网", detail.Get("source"));
        Assert.Equal("北方大部地区将出现六级以上阵风。", detail.Get("content"));
    }

    [Fact]
    public void SecondPagesHoldTheRest()
    {
        Assert.Equal(new[] { "104", "105" }, Page("getLibNews", 2).Select(n => n.Get("id")));
        Assert.Equal(new[] { "204", "205" }, Page("getSchoolNews", 2).Select(n => n.Get("id")));
        Assert.Equal(new[] { "气象台发布大风蓝色预警", "高校毕业生就业服务月启动" }, Page("getSocialNews", 2).Select(n => n.Get("title")));
    }

    [Fact]
    public void PagesPastTheEndAreEmpty()
    {
        // Five items in all, three on page one and two on page two, leave page three with no
        // children.
        Assert.Empty(Page("getSocialNews", 3));
        Assert.Empty(Page("getLibNews", 3));
    }
}
