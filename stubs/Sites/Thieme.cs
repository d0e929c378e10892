// Stand-in for Thieme E-Journals (https www.thieme-connect.com): POST /ejournals/search lists the articles
// whose title, subtitle or abstract holds simpleSearch, a page at a time; /products/ejournals/abstract/<doi> shows one.
namespace Sites;

public static class Thieme
{
    record Paper(string Doi, string Title, string Subtitle, string Authors, string Source, string Abstract);

    const int PageSize = 3;

    static readonly Paper[] papers =
    [
        new("10.1055/s-0033-1338401", "Asymmetric Hydrogenation of Ketones", "A Ruthenium Route", "M. Weber, K. Braun", "Synthesis 2013; 45(6): 741-750", "Chiral ruthenium catalysts reduce aryl ketones with up to 99% ee."),
        new("10.1055/s-0033-1338522", "Organocatalytic Michael Additions", "Scope and Limits", "S. Klein, T. Vogel", "Synlett 2013; 24(7): 821-826", "Proline derivatives catalyse asymmetric Michael additions to nitroalkenes."),
        new("10.1055/s-0033-1338617", "Asymmetric Aldol Reactions in Water", "Green Conditions", "L. Rossi, F. Bianchi", "Synthesis 2013; 45(8): 1033-1041", "Aldol products form in water with high selectivity."),
        new("10.1055/s-0033-1338734", "Chiral Phosphoric Acids", "An Account", "H. Tanaka", "Synlett 2013; 24(9): 1101-1110", "Chiral phosphoric acids give asymmetric Mannich products."),
        new("10.1055/s-0033-1338859", "Copper-Catalysed Asymmetric Allylation", "New Ligands", "P. Dubois, A. Martin", "Synthesis 2013; 45(10): 1299-1306", "Bisoxazoline ligands raise the yield of copper allylations."),
        new("10.1055/s-0033-1339001", "Atrial Fibrillation after Cardiac Surgery", "A Cohort Study", "J. Meyer, R. Schulz", "Thorac Cardiovasc Surg 2013; 61(4): 281-287", "One third of patients developed atrial fibrillation after bypass surgery."),
        new("10.1055/s-0033-1339102", "Knee Arthroplasty in the Elderly", "Outcomes at Five Years", "G. Fischer", "Z Orthop Unfall 2013; 151(3): 240-246", "Patients over 80 regained walking ability within six months."),
        new("10.1055/s-0033-1339215", "Lewis Acid Catalysed [4+2] Cycloadditions", "A Review", "C. Wolf", "Synthesis 2013; 45(11): 1401-1412", "Boron Lewis acids speed up Diels-Alder reactions."),
    ];

    public static Response Handle(Request request)
    {
        if (request.Path == "/ejournals/search")
        {
            string keyword = request.Form("simpleSearch") ?? "";
            int page = int.Parse(request.Form("page"));
            var items = papers.Where(p => (p.Title + " " + p.Subtitle + " " + p.Abstract).Contains(keyword, StringComparison.OrdinalIgnoreCase))
                .Skip((page - 1) * PageSize).Take(PageSize).Select(p =>
                    $"<div class=\"articleEntry\"><span class=\"authors\">{p.Authors}</span><a class=\"articleTitle\" href=\"/products/ejournals/abstract/{p.Doi}\">{p.Title}</a>" +
                    $"<span class=\"subTitle\">{p.Subtitle}</span><span class=\"articleSource\">{p.Source}</span></div>\n");
            return Response.Html($"<html><body><div id=\"searchResultArticles\"><div class=\"resultList\">\n{string.Concat(items)}</div></div></body></html>");
        }
        Paper paper = papers.FirstOrDefault(p => request.Path == "/products/ejournals/abstract/" + p.Doi);
        return paper == null ? Response.NotFound() : Response.Html(
            $"<html><body><div id=\"content\"><article><div class=\"articleHeader\"><h1>{paper.Title}</h1><span class=\"articleCategory\">Original Article</span>" +
            $"<span class=\"authors\">{paper.Authors}</span><div class=\"doi\">DOI: {paper.Doi}</div></div>" +
            $"<section id=\"abstract\"><p>{paper.Abstract}</p></section></article></div></body></html>");
    }
}
