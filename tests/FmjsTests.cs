/*
 * Tests fmjsService.asmx: a keyword search and its result fields, an empty answer when nothing
 * matches, and reading detail rows by the id a search result carries. A changed id must make the
 * call fail with status 500.
 */
using System.Net;

namespace Tests;

public class FmjsTests
{
    const string Asmx = "fmjsService.asmx";

    [Fact]
    public void SearchFmjsFindsTitlesWithTheSiteCookie()
    {
        var journals = Service.Call(Asmx, "searchFmjs", "keyword", "hypertension").Elements(Service.Ns + "fmjsJournal").ToArray();
        Assert.Equal(["Nocturnal Hypertension and Target Organ Damage", "Salt Intake and Resistant Hypertension", "Hypertension Control in Type 2 Diabetes"],
            journals.Select(j => j.Get("title")));
        Assert.Equal(("Smith J", "Hypertension"), (journals[0].Get("author"), journals[0].Get("source")));
        Assert.Equal("related.asp?pid=5101", journals[0].Get("relatedLink"));
        Assert.Equal("http://www.ncbi.nlm.nih.gov/pubmed/?term=5101", journals[0].Get("linkOut"));
        // The id joins a result's hw, hf and pid values, and getFmjsDetail takes that same string
        // back.
        Assert.Equal("hw=J002&hf=2012&pid=5103", journals[2].Get("id"));
        // An ampersand must stay part of the keyword, so the one title holding "Sleep & Obesity"
        // comes back alone.
        Assert.Equal(["Sleep & Obesity in Adolescents"],
            Service.Call(Asmx, "searchFmjs", "keyword", "sleep & obesity").Elements(Service.Ns + "fmjsJournal").Select(j => j.Get("title")));
    }

    [Fact]
    public void SearchFmjsWithoutMatchIsEmpty()
    {
        Assert.Empty(Service.Call(Asmx, "searchFmjs", "keyword", "melanoma").Elements());
    }

    [Fact]
    public void GetFmjsDetailReadsTheRowsForTheId()
    {
        var detail = Service.Call(Asmx, "getFmjsDetail", "id", "hw=J002&hf=2012&pid=5103");
        Assert.Equal(("图书馆四楼过刊库", "0149-5992"), (detail.Get("address"), detail.Get("issn")));
        Assert.Equal("Clinical journal of the American Diabetes Association.", detail.Get("summary"));
        // Changing hw from J002 to J001 with the same pid must fail with 500, not give an empty
        // detail.
        Assert.Equal(HttpStatusCode.InternalServerError, Service.Post(Asmx, "getFmjsDetail", "id", "hw=J001&hf=2012&pid=5103").StatusCode);
    }
}
