/*
 * Compares the Springer and Thieme service answers with the data of the sites they read.
 * Sites.Thieme matches title, subtitle or abstract without regard to case and serves three a page,
 * so every expected Thieme list can be traced through its paper array. Search posts keyword and
 * page and returns the answer's child elements in order.
 */
using System.Xml.Linq;

namespace Tests;

// J22-J25: Springer (springerService.asmx) and Thieme (thiemeService.asmx) searches and article pages
public class JournalTests
{
    /// <summary>
    /// Each item is a direct child of the answer, so an answer with no matches gives an empty list.
    /// </summary>
    static List<XElement> Search(string asmx, string method, string keyword, int page) =>
        Service.Call(asmx, method, "keyword", keyword, "page", page.ToString()).Elements().ToList();

    [Fact]
    public void SearchSpringerListsMatchingArticles()
    {
        var articles = Search("springerService.asmx", "searchSpringer", "cancer", 1);
        Assert.Equal(new[] { "Metformin and the risk of colorectal cancer", "Screening intervals for breast cancer in young women",
            "MicroRNA-21 as a marker in gastric cancer" }, articles.Select(a => a.Get("title")));
        // Links stay site-relative paths.
        Assert.Equal("/article/10.1007/s10549-013-2512-7", articles[1].Get("link"));
        // each article's own meta line, not the first one's
        Assert.Equal("Anna Berg, Maria Holm, Jan Olsen in Breast Cancer Research and Treatment (2013)", articles[1].Get("info"));
        Assert.Equal("Hiroshi Sato, Ken Ito in Tumor Biology (2013)", articles[2].Get("info"));
    }

    [Fact]
    public void SearchSpringerSecondPageAndNarrowerKeyword()
    {
        // Page 2 of cancer holds two more articles, and "breast cancer" narrows the results to
        // one.
        Assert.Equal(new[] { "Dose timing of cisplatin in lung cancer", "Exercise after treatment of prostate tumours" },
            Search("springerService.asmx", "searchSpringer", "cancer", 2).Select(a => a.Get("title")));
        Assert.Equal(new[] { "Screening intervals for breast cancer in young women" },
            Search("springerService.asmx", "searchSpringer", "breast cancer", 1).Select(a => a.Get("title")));
    }

    [Fact]
    public void SpringerDetailShowsTheArticle()
    {
        XElement detail = Service.Call("springerService.asmx", "getSpringerDetail", "link", "/article/10.1007/s00432-013-1401-2");
        Assert.Equal("Metformin and the risk of colorectal cancer", detail.Get("title"));
        Assert.Equal("Wei Zhang, Li Chen", detail.Get("author"));
        Assert.Equal("Journal of Cancer Research and Clinical Oncology Volume 139, Issue 5, pp 801-808", detail.Get("journal"));
        Assert.Equal("Metformin, Colorectal cancer, Diabetes", detail.Get("keyword"));
        Assert.Equal("May 2013", detail.Get("coverdate"));
        Assert.Equal("10.1007/s00432-013-1401-2", detail.Get("doi"));
        Assert.StartsWith("Metformin users showed a lower incidence", detail.Get("summary"));
    }

    [Fact]
    public void SpringerDetailWithoutKeywordsLeavesThemOut()
    {
        XElement detail = Service.Call("springerService.asmx", "getSpringerDetail", "link", "/article/10.1007/s12032-013-0690-3");
        Assert.Equal("Exercise after treatment of prostate tumours", detail.Get("title"));
        // An article without keywords gives no keyword field, so it reads as null.
        Assert.Null(detail.Get("keyword"));
    }

    [Fact]
    public void SearchesWithoutMatchAreEmpty()
    {
        Assert.Empty(Search("springerService.asmx", "searchSpringer", "zebrafish", 1));
        // zebrafish appears in none of the Thieme papers, so the answer has no elements.
        Assert.Empty(Search("thiemeService.asmx", "searchThieme", "zebrafish", 1));
    }

    [Fact]
    public void SearchesKeepAPlusSignInTheKeyword()
    {
        Assert.Equal(new[] { "Trastuzumab in HER2+ gastric tumours" }, Search("springerService.asmx", "searchSpringer", "HER2+", 1).Select(a => a.Get("title")));
        // If the plus arrived as a space, "[4 2]" would match no Thieme paper; kept whole, it
        // matches only the cycloaddition title.
        Assert.Equal(new[] { "Lewis Acid Catalysed [4+2] Cycloadditions" }, Search("thiemeService.asmx", "searchThieme", "[4+2]", 1).Select(a => a.Get("title")));
    }

    [Fact]
    public void SearchThiemeListsMatchingArticles()
    {
        // Five Thieme papers mention asymmetric, two of them only in the abstract in lower case,
        // and page 1 holds the first three in the site's order.
        var articles = Search("thiemeService.asmx", "searchThieme", "asymmetric", 1);
        Assert.Equal(new[] { "Asymmetric Hydrogenation of Ketones", "Organocatalytic Michael Additions", "Asymmetric Aldol Reactions in Water" },
            articles.Select(a => a.Get("title")));
        // The second entry is checked so that subtitle, author, source and link are shown to come
        // from that entry's own spans and anchor.
        XElement second = articles[1];
        Assert.Equal("Scope and Limits", second.Get("subtitle"));
        Assert.Equal("S. Klein, T. Vogel", second.Get("author"));
        Assert.Equal("Synlett 2013; 24(7): 821-826", second.Get("source"));
        Assert.Equal("/products/ejournals/abstract/10.1055/s-0033-1338522", second.Get("link"));
    }

    [Fact]
    public void SearchThiemeSecondPageAndOtherKeyword()
    {
        // Page 2 skips (2-1)*3 = 3 matches and gives the fourth and fifth, the last of the five;
        // fibrillation matches only the cardiac surgery paper.
        Assert.Equal(new[] { "Chiral Phosphoric Acids", "Copper-Catalysed Asymmetric Allylation" },
            Search("thiemeService.asmx", "searchThieme", "asymmetric", 2).Select(a => a.Get("title")));
        Assert.Equal(new[] { "Atrial Fibrillation after Cardiac Surgery" },
            Search("thiemeService.asmx", "searchThieme", "fibrillation", 1).Select(a => a.Get("title")));
    }

    [Fact]
    public void ThiemeJournalShowsTheArticle()
    {
        // The link is the path a Thieme search result carries, and the site serves the article
        // there.
        XElement detail = Service.Call("thiemeService.asmx", "getThiemeJournal", "link", "/products/ejournals/abstract/10.1055/s-0033-1338734");
        Assert.Equal("Chiral Phosphoric Acids", detail.Get("title"));
        // doi keeps the "DOI: " prefix the article page shows.
        Assert.Equal("DOI: 10.1055/s-0033-1338734", detail.Get("doi"));
        Assert.Equal("H. Tanaka", detail.Get("author"));
        Assert.Equal("Chiral phosphoric acids give asymmetric Mannich products.", detail.Get("summary"));
    }
}
