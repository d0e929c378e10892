/*
 * Tests the duXiuService.asmx list methods for knowledge and journal entries: totalNum,
 * thisPageNum, thisPage and item fields on first and later pages, and zero totals when nothing
 * matches. Items reads the entries under a named wrapper element, so the same checks serve both
 * kinds of list.
 */
using System.Xml.Linq;

namespace Tests;

public class DuxiuTests
{
    const string Asmx = "duXiuService.asmx";
    /// <summary>
    /// The twelve aspects in the order the entries are expected; a keyword yields twelve entries at
    /// ten a page, so page 1 holds aspects 1 to 10 and page 2 the last two.
    /// </summary>
    static readonly string[] aspects = ["流行病学", "诊断标准", "药物治疗", "饮食管理", "运动疗法", "护理", "并发症", "社区管理", "遗传因素", "中医治疗", "健康教育", "预后评估"];

    /// <summary>
    /// A missing wrapper gives an empty array instead of null, so a list with no matches can be
    /// checked with Assert.Empty.
    /// </summary>
    static XElement[] Items(XElement list, string wrapper, string item) =>
        list.Element(Service.Ns + wrapper)?.Elements(Service.Ns + item).ToArray() ?? [];

    [Fact]
    public void CnKnowledgeListReadsTheFirstPageWhole()
    {
        var list = Service.Call(Asmx, "cnKnowledgeList", "keyword", "高血压");
        Assert.Equal(("12", "10", "1"), (list.Get("totalNum"), list.Get("thisPageNum"), list.Get("thisPage")));
        var items = Items(list, "duxiuknowledge", "duxiuKnowledge");
        // the page is longer than 1024 bytes: every Chinese text must come through whole
        Assert.Equal(aspects.Take(10).Select(a => "高血压的" + a), items.Select(i => i.Get("title")));
        Assert.Equal(aspects.Take(10).Select(a => "本节论述高血压的" + a + "，并给出常用的方法与实例。"), items.Select(i => i.Get("contentabt")));
        Assert.Equal("http://qw.duxiu.com/detail?id=1000", items[0].Get("url"));
    }

    [Fact]
    public void MorecnKnowledgeListGivesTheNextPage()
    {
        // The more methods take keyWord with a capital W, plus a page number.
        var list = Service.Call(Asmx, "morecnKnowledgeList", "keyWord", "高血压", "page", "2");
        Assert.Equal(("12", "2", "2"), (list.Get("totalNum"), list.Get("thisPageNum"), list.Get("thisPage")));
        Assert.Equal(["高血压的健康教育", "高血压的预后评估"], Items(list, "duxiuknowledge", "duxiuKnowledge").Select(i => i.Get("title")));
    }

    [Fact]
    public void JournalListsFilterByKeywordAndPage()
    {
        var list = Service.Call(Asmx, "cnduxiuJournalList", "keyword", "护理");
        // Three matches fit on the first page, so thisPageNum equals totalNum.
        Assert.Equal(("3", "3"), (list.Get("totalNum"), list.Get("thisPageNum")));
        var items = Items(list, "duxiulournal", "duxiuJournal");
        Assert.Equal(["高血压的护理研究", "糖尿病的护理研究", "冠心病的护理研究"], items.Select(i => i.Get("chineseTitle")));
        Assert.Equal("http://jour.duxiu.com/detail?id=1005", items[0].Get("listUrl"));
        Assert.Equal("中国全科医学 2010年第10期", items[0].Get("listAbstract"));

        // Journal paging works like knowledge paging: 糖尿病 has 12 entries and page 2 holds the
        // eleventh and twelfth aspects, 健康教育 and 预后评估.
        var more = Service.Call(Asmx, "morecnJournalList", "keyWord", "糖尿病", "page", "2");
        Assert.Equal(("12", "2", "2"), (more.Get("totalNum"), more.Get("thisPageNum"), more.Get("thisPage")));
        Assert.Equal(["糖尿病的健康教育研究", "糖尿病的预后评估研究"], Items(more, "duxiulournal", "duxiuJournal").Select(i => i.Get("chineseTitle")));
    }

    [Fact]
    public void NoMatchGivesZeroTotals()
    {
        // 肿瘤 matches nothing, so both totals are 0 and the wrapper holds no items.
        var list = Service.Call(Asmx, "cnKnowledgeList", "keyword", "肿瘤");
        Assert.Equal(("0", "0"), (list.Get("totalNum"), list.Get("thisPageNum")));
        Assert.Empty(Items(list, "duxiuknowledge", "duxiuKnowledge"));
        Assert.Equal("0", Service.Call(Asmx, "cnduxiuJournalList", "keyword", "肿瘤").Get("totalNum"));
    }
}
