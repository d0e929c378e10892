/*
 * Tests each method of cnkiTestService.asmx through Service.Call with name and value pairs: list
 * searches and their paging, detail reading, PDF download, the local copy and text extraction.
 * Href rebuilds the detail link a list answer carries, so the detail, download and text tests pass
 * the service a link in the same form it returned. LocalCopy runs two getLocalDownLink calls and
 * compares the served files.
 */
namespace Tests;

public class CnkiTests
{
    const string Asmx = "cnkiTestService.asmx";

    /// <summary>
    /// Builds a detail link in the form the list answers use; the first search result must carry
    /// Href("ZHYX20130001", 1), with CurRec=1.
    /// </summary>
    static string Href(string file, int n) => $"/detail/detail.aspx?QueryID=0&CurRec={n}&dbcode=CJFQ&filename={file}";

    /// <summary>
    /// Gives the titles of a list answer's cnkiDoc children in order, or an empty array when there
    /// are none, which the no-match asserts rely on.
    /// </summary>
    static string[] Titles(System.Xml.Linq.XElement list) => list.Elements(Service.Ns + "cnkiDoc").Select(d => d.Get("title")).ToArray();

    [Fact]
    public void SearchCnkiListListsTheFirstTwentyMatches()
    {
        // Only twenty come back although 糖尿病 matches more: the next test finds four more on page
        // 2, so 24 match in all and one call gives the first twenty.
        var docs = Service.Call(Asmx, "searchCnkiList", "keyword", "糖尿病").Elements(Service.Ns + "cnkiDoc").ToArray();
        Assert.Equal(20, docs.Length);
        Assert.All(docs, d => Assert.Contains("糖尿病", d.Get("title")));
        Assert.Equal("老年糖尿病患者流行病学调查", docs[0].Get("title"));
        Assert.Equal(Href("ZHYX20130001", 1), docs[0].Get("href"));
        Assert.Equal("王明;刘洋", docs[0].Get("author"));
        Assert.Equal("中华糖尿病杂志", docs[0].Get("source"));
        Assert.Equal("2013-02-15", docs[1].Get("pubdate"));
        Assert.Equal("7", docs[1].Get("count"));
        // A keyword with no match gives an empty list, not a failure.
        Assert.Empty(Titles(Service.Call(Asmx, "searchCnkiList", "keyword", "骨折")));
        // The plus sign must stay part of the keyword, so the one title holding the whole phrase
        // comes back alone.
        Assert.Equal(["胰岛素+二甲双胍联合治疗的疗效观察"], Titles(Service.Call(Asmx, "searchCnkiList", "keyword", "胰岛素+二甲双胍")));
    }

    [Fact]
    public void SearchMoreCnkiListTurnsPagesOfTheQueryInTheCookie()
    {
        // With twenty a page, page 2 holds matches 21 to 24, page 1 must equal the searchCnkiList
        // answer and page 3 is empty.
        var second = Service.Call(Asmx, "searchMoreCnkiList", "keyword", "糖尿病", "page", "2").Elements(Service.Ns + "cnkiDoc").ToArray();
        Assert.Equal(["社区糖尿病患者早期诊断研究", "社区糖尿病患者预后影响因素", "社区糖尿病患者健康管理模式", "社区糖尿病患者中医证候研究"], second.Select(d => d.Get("title")));
        Assert.Equal("赵磊;张伟", second[0].Get("author"));
        Assert.Equal("中华糖尿病杂志", second[0].Get("source"));
        Assert.Equal(Titles(Service.Call(Asmx, "searchCnkiList", "keyword", "糖尿病")), Titles(Service.Call(Asmx, "searchMoreCnkiList", "keyword", "糖尿病", "page", "1")));
        Assert.Empty(Titles(Service.Call(Asmx, "searchMoreCnkiList", "keyword", "糖尿病", "page", "3")));
        Assert.Equal(["胰岛素+二甲双胍联合治疗的疗效观察"], Titles(Service.Call(Asmx, "searchMoreCnkiList", "keyword", "胰岛素+二甲双胍", "page", "1")));
    }

    [Fact]
    public void GetCnkiDetailReadsThePaperTheListLinked()
    {
        // The url has the same form as a list href, so the detail is read from a link a search
        // could have returned.
        var detail = Service.Call(Asmx, "getCnkiDetail", "url", Href("ZHYX20130002", 2));
        Assert.Equal("老年糖尿病患者药物治疗进展", detail.Get("chTitle"));
        Assert.Equal("Diabetes study 2", detail.Get("enTitle"));
        Assert.Equal("李华;陈静", detail.Get("author"));
        Assert.Equal("复旦大学附属中山医院", detail.Get("institute"));
        Assert.Equal("目的 探讨老年糖尿病患者药物治疗进展。方法 纳入61例患者进行分析。结论 结果可为临床提供参考。", detail.Get("summary"));
        Assert.Equal("糖尿病;药物治疗进展", detail.Get("keyword"));
        // downLink stays relative and carries the file name and dbcode of the linked paper.
        Assert.Equal("download.aspx?filename=ZHYX20130002&dbcode=CJFQ", detail.Get("downLink"));
    }

    [Fact]
    public void DownFileWalksTheRedirectsAndSavesThePdf()
    {
        // downFile answers with the saved file's name, which is the paper's title plus .pdf.
        Assert.Equal("青年高血压患者护理干预效果.pdf", Service.Call(Asmx, "downFile", "detailUrl", Href("ZHYX20130035", 11)).Value);
    }

    [Fact]
    public void GetLocalDownLinkServesThePdfAndAnswersFromTheTableNextTime()
    {
        LocalCopy.AssertServedFromCache(Asmx, "detailUrl", Href("ZHYX20130050", 2), "cnki", "老年肺癌患者药物治疗进展");
    }

    [Fact]
    public void GetTextFromLinkReadsTitleAndAbstract()
    {
        // The text holds both the title and a sentence from the abstract's method part.
        string text = Service.Call(Asmx, "getTextFromLink", "detailUrl", Href("ZHYX20130060", 12)).Value;
        Assert.Contains("青年肺癌患者危险因素分析", text);
        Assert.Contains("方法 纳入119例患者进行分析。", text);
    }
}

// a getLocalDownLink answer: a PDF served by the service's own host; the second call, answered from the table,
// names the same file and does not write it again
internal static class LocalCopy
{
    static readonly HttpClient client = new HttpClient();

    /// <summary>
    /// The link must be {Service.Url}/data/{source}/{title}.pdf on both calls, and the file's
    /// Last-Modified must not change between them.
    /// </summary>
    public static void AssertServedFromCache(string asmx, string name, string value, string source, string title)
    {
        string link = Service.Call(asmx, "getLocalDownLink", name, value).Value;
        Assert.Equal($"{Service.Url}/data/{source}/{title}.pdf", link);
        DateTimeOffset? written = Served(link);
        Assert.NotNull(written);
        // HTTP dates count whole seconds, so waiting just over one lets a rewrite show as a new
        // Last-Modified; without the wait a rewrite in the same second would pass unseen.
        Thread.Sleep(1100);
        Assert.Equal(link, Service.Call(asmx, "getLocalDownLink", name, value).Value);
        Assert.Equal(written, Served(link));
    }

    /// <summary>
    /// Fetches the link, asserts that it comes as application/pdf, and returns its Last-Modified
    /// header, null when absent, which the caller rejects.
    /// </summary>
    static DateTimeOffset? Served(string link)
    {
        HttpResponseMessage response = client.GetAsync(link).Result;
        Assert.Equal("application/pdf", response.Content.Headers.ContentType?.MediaType);
        return response.Content.Headers.LastModified;
    }
}
