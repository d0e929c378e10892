/*
 * Tests sinomedService.asmx: a keyword search, paging of further results, the local copy of a
 * paper and reading its text. DownId builds the downId the service hands back for each paper, so
 * expected ids can be compared and also posted again as input.
 */
using System.Web;

namespace Tests;

public class SinomedTests
{
    const string Asmx = "sinomedService.asmx";

    /// <summary>
    /// The title is URL-encoded, so id 20140001 gives id=20140001&amp;ti= followed by the
    /// percent-encoded title, then &amp;db=zh_pdf.
    /// </summary>
    static string DownId(string id, string title) => $"id={id}&ti={HttpUtility.UrlEncode(title)}&db=zh_pdf";

    [Fact]
    public void SearchSinomedListsTheFirstTwentyMatches()
    {
        var papers = Service.Call(Asmx, "searchSinomed", "keyword", "脑卒中").Elements(Service.Ns + "sinomedPaper").ToArray();
        Assert.Equal(20, papers.Length);
        Assert.All(papers, p => Assert.StartsWith("脑卒中", p.Get("title")));
        Assert.Equal("脑卒中患者磁共振成像的临床研究", papers[0].Get("title"));
        Assert.Equal("孙强; 吴昊", papers[0].Get("author"));
        Assert.Equal("中国医学科学院北京协和医院", papers[0].Get("institute"));
        Assert.Equal("中华医学杂志 2014, 94(1)", papers[0].Get("source"));
        Assert.Equal(DownId("20140001", "脑卒中患者磁共振成像的临床研究"), papers[0].Get("downId"));
        Assert.Equal(DownId("20140002", "脑卒中患者血清标志物的临床研究"), papers[1].Get("downId"));
        // A keyword with no matches gives an answer with no child elements at all.
        Assert.Empty(Service.Call(Asmx, "searchSinomed", "keyword", "骨折").Elements());
    }

    [Fact]
    public void SearchMoreSinomedPostsTheStatSqlForThePage()
    {
        string[] Titles(int page) => Service.Call(Asmx, "searchMoreSinomed", "keyword", "脑卒中", "page", page.ToString())
            .Elements(Service.Ns + "sinomedPaper").Select(p => p.Get("title")).ToArray();
        Assert.Equal(["脑卒中患者手术治疗的病例对照研究", "脑卒中患者营养支持的病例对照研究", "脑卒中患者心理干预的病例对照研究", "脑卒中患者药物干预的病例对照研究"], Titles(2));
        // Page one of searchMoreSinomed must list the same titles as searchSinomed in the same
        // order, and page three must be empty.
        Assert.Equal(Service.Call(Asmx, "searchSinomed", "keyword", "脑卒中").Elements(Service.Ns + "sinomedPaper").Select(p => p.Get("title")), Titles(1));
        Assert.Empty(Titles(3));
    }

    [Fact]
    public void GetLocalDownLinkServesThePdfAndAnswersFromTheTableNextTime()
    {
        // The same downId goes to LocalCopy.AssertServedFromCache together with the sinomed folder
        // name and the title the file is expected to carry.
        LocalCopy.AssertServedFromCache(Asmx, "downId", DownId("20140031", "肝硬化患者心理干预的临床研究"), "sinomed", "肝硬化患者心理干预的临床研究");
        // the table is keyed by the id: another title for it still names the file first saved
        Assert.Equal($"{Service.Url}/data/sinomed/肝硬化患者心理干预的临床研究.pdf", Service.Call(Asmx, "getLocalDownLink", "downId", DownId("20140031", "其他")).Value);
    }

    [Fact]
    public void GetTextFromLinkReadsTitleAndAbstract()
    {
        string text = Service.Call(Asmx, "getTextFromLink", "downId", DownId("20140041", "肝硬化患者磁共振成像的病例对照研究")).Value;
        Assert.Contains("肝硬化患者磁共振成像的病例对照研究", text);
        Assert.Contains("方法 回顾分析80例。", text);
    }
}
