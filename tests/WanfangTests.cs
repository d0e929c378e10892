/*
 * Tests wanfangService.asmx: a paged keyword search, the detail of a paper found by its link, the
 * local copy of a paper and its text. Search posts a keyword and page and keeps only the
 * wanfangPaper children of the answer.
 */
namespace Tests;

public class WanfangTests
{
    const string Asmx = "wanfangService.asmx";

    static System.Xml.Linq.XElement[] Search(string keyword, int page) =>
        Service.Call(Asmx, "searchPaper", "keyword", keyword, "page", page.ToString()).Elements(Service.Ns + "wanfangPaper").ToArray();

    [Fact]
    public void SearchPaperListsTenMatchesAPage()
    {
        // Page one is full at ten papers, while page two holds only five.
        var first = Search("石墨烯", 1);
        Assert.Equal(10, first.Length);
        Assert.Equal("石墨烯在能源存储中的应用研究", first[0].Get("title"));
        Assert.Equal("/D/Periodical_kxtb2014001.aspx", first[0].Get("link"));
        Assert.Equal("本文讨论石墨烯在能源存储中的应用研究，给出3组对比结果。", first[0].Get("summary"));
        Assert.Equal("石墨烯,能源存储", first[0].Get("keyword"));
        var second = Search("石墨烯", 2);
        Assert.Equal(["石墨烯在智能制造中的应用研究", "石墨烯在智能制造中的进展综述", "石墨烯在智能制造中的性能分析", "石墨烯在智能制造中的优化方法", "石墨烯在智能制造中的实验研究"],
            second.Select(p => p.Get("title")));
        // a paper without keywords has no line break in its summary item
        Assert.Equal(("本文讨论石墨烯在智能制造中的实验研究，给出17组对比结果。", ""), (second[4].Get("summary"), second[4].Get("keyword")));
        // No match gives an empty array. The + in LiFePO4+C is sent as %2B by the form encoding,
        // so the service sees a literal plus, and only one title must match.
        Assert.Empty(Search("骨折", 1));
        Assert.Equal(["LiFePO4+C复合正极材料的制备"], Search("LiFePO4+C", 1).Select(p => p.Get("title")));
    }

    [Fact]
    public void GetWanfangDetailReadsThePaperTheSearchLinked()
    {
        // The url is the site path from a search result's link field, here the second paper of the
        // first 石墨烯 page.
        var detail = Service.Call(Asmx, "getWanfangDetail", "url", "/D/Periodical_kxtb2014002.aspx");
        Assert.Equal("石墨烯在能源存储中的进展综述", detail.Get("chTitle"));
        Assert.Equal("Graphene study 2", detail.Get("enTitle"));
        Assert.Equal("林芳 何军", detail.Get("author"));
        Assert.Equal("哈尔滨工业大学", detail.Get("institute"));
        Assert.Equal("科学通报", detail.Get("journal"));
        Assert.Equal("2014-02-20", detail.Get("pubdate"));
        Assert.Equal("本文讨论石墨烯在能源存储中的进展综述，给出4组对比结果。", detail.Get("summary"));
        Assert.Equal("/D/downloadft.aspx?id=kxtb2014002", detail.Get("downUrl"));
    }

    [Fact]
    public void GetLocalDownLinkServesThePdfAndAnswersFromTheTableNextTime()
    {
        // The url, the wanfang folder name and the expected title go to the shared local copy
        // check.
        LocalCopy.AssertServedFromCache(Asmx, "url", "/D/Periodical_kxtb2014021.aspx", "wanfang", "深度学习在医学影像中的应用研究");
    }

    [Fact]
    public void GetTextFromLinkReadsTitleAndAbstract()
    {
        string text = Service.Call(Asmx, "getTextFromLink", "url", "/D/Periodical_kxtb2014033.aspx").Value;
        Assert.Contains("城市交通在能源存储中的性能分析", text);
        Assert.Contains("给出35组对比结果。", text);
    }
}
