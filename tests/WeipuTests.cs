/*
 * Tests weipuService.asmx: a paged keyword search, the detail behind a search link, the file URL
 * of a paper, and refusal of a url off the site. Titles posts a keyword and page and returns the
 * weipuPaper titles in answer order.
 */
using System.Net;

namespace Tests;

public class WeipuTests
{
    const string Asmx = "weipuService.asmx";

    static string[] Titles(string keyword, int page) =>
        Service.Call(Asmx, "searchWeipu", "keyword", keyword, "page", page.ToString()).Elements(Service.Ns + "weipuPaper").Select(p => p.Get("title")).ToArray();

    [Fact]
    public void SearchWeipuListsMatchingPapersThreeAPage()
    {
        // Three papers fill page one and two more are on page two. A paper with no fund has no
        // fund element, so Get gives null.
        var first = Service.Call(Asmx, "searchWeipu", "keyword", "高血压", "page", "1").Elements(Service.Ns + "weipuPaper").ToArray();
        Assert.Equal(["高血压患者夜间血压变异性分析", "老年高血压的药物治疗进展", "社区慢性病管理模式研究"], first.Select(p => p.Get("title")));
        Assert.Equal("/QK/41339513.html", first[0].Get("link"));
        Assert.Equal("王明;李华", first[0].Get("author"));
        Assert.Equal("中华心血管病杂志 2012年第3期", first[0].Get("source"));
        Assert.Equal("国家自然科学基金", first[0].Get("fund"));
        Assert.Null(first[1].Get("fund"));
        Assert.Equal(["妊娠期高血压疾病的早期预测", "高血压合并糖尿病患者的综合干预"], Titles("高血压", 2));
        Assert.Empty(Titles("肿瘤", 1));
        // The & in the keyword must survive the form encoding and reach the search as part of one
        // term.
        Assert.Equal(["H&E染色切片的数字化质量控制"], Titles("H&E", 1));
    }

    [Fact]
    public void GetWeipuDetailReadsThePaperTheSearchLinked()
    {
        // The link of the first 社区 match is posted back as the url, so the detail must belong to
        // that same paper.
        string link = Service.Call(Asmx, "searchWeipu", "keyword", "社区", "page", "1").Element(Service.Ns + "weipuPaper").Get("link");
        var detail = Service.Call(Asmx, "getWeipuDetail", "url", link);
        Assert.Equal("社区慢性病管理模式研究", detail.Get("chTitle"));
        Assert.Equal("Chronic disease management in community & care", detail.Get("enTitle"));
        Assert.Equal("刘洋;陈静", detail.Get("author"));
        Assert.Equal("上海交通大学医学院", detail.Get("org"));
        Assert.Equal("以社区高血压与糖尿病管理为例探讨慢性病管理模式。", detail.Get("summary"));
        Assert.Equal("高血压;社区管理", detail.Get("keyword"));
        Assert.Equal("R197.1", detail.Get("indexNo"));
    }

    [Fact]
    public void DownFileAnswersThePapersFileUrl()
    {
        Assert.Equal("http://203.0.113.17/download/files/41339517.pdf", Service.Call(Asmx, "downFile", "detailUrl", "/QK/41339517.html").Value);
    }

    [Fact]
    public async Task GetWeipuDetailRefusesPathsOffTheSite()
    {
        // Post is used instead of Call because this call must fail: an absolute URL on another
        // host must give status 500, with ArgumentException in the body.
        HttpResponseMessage response = Service.Post(Asmx, "getWeipuDetail", "url", "http://evil.example/x");
        Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
        Assert.Contains("ArgumentException", await response.Content.ReadAsStringAsync());
    }
}
