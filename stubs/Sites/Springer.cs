// Stand-in for SpringerLink (link.springer.com): /search/page/N?query=... lists the articles whose title
// or abstract holds the keyword, a page at a time; /article/<doi> shows one article's abstract page.
namespace Sites;

public static class Springer
{
    record Article(string Doi, string Title, string Authors, string Journal, string Issue, string Date, string Keywords, string Abstract);

    const int PageSize = 3;

    /// <summary>
    /// This stub holds only these eight articles, unlike SpringerLink, whose search runs over its
    /// whole collection.
    /// </summary>
    static readonly Article[] articles =
    [
        new("10.1007/s00432-013-1401-2", "Metformin and the risk of colorectal cancer", "Wei Zhang|Li Chen", "Journal of Cancer Research and Clinical Oncology", "Volume 139, Issue 5, pp 801-808", "May 2013", "Metformin, Colorectal cancer, Diabetes", "Metformin users showed a lower incidence of colorectal cancer in a cohort of 12,000 patients."),
        new("10.1007/s10549-013-2512-7", "Screening intervals for breast cancer in young women", "Anna Berg|Maria Holm|Jan Olsen", "Breast Cancer Research and Treatment", "Volume 140, Issue 2, pp 219-227", "July 2013", null, "Annual screening found tumours earlier than biennial screening in women under 50."),
        new("10.1007/s13277-013-0733-1", "MicroRNA-21 as a marker in gastric cancer", "Hiroshi Sato|Ken Ito", "Tumor Biology", "Volume 34, Issue 4, pp 2151-2158", "August 2013", "miR-21, Gastric cancer, Biomarker", "Serum miR-21 levels separated patients from healthy controls."),
        new("10.1007/s00280-013-2155-9", "Dose timing of cisplatin in lung cancer", "Peter Novak|Eva Kral", "Cancer Chemotherapy and Pharmacology", "Volume 72, Issue 3, pp 537-544", "September 2013", "Cisplatin, Chronotherapy", "Evening doses of cisplatin caused less kidney damage in lung cancer patients."),
        new("10.1007/s12032-013-0690-3", "Exercise after treatment of prostate tumours", "David Hall|Sam Reed", "Medical Oncology", "Volume 30, Issue 4", "December 2013", null, "Men who exercised after prostate cancer treatment reported less fatigue."),
        new("10.1007/s10853-013-7521-4", "Graphene oxide membranes for water filtration", "Rui Wang|Tao Liu", "Journal of Materials Science", "Volume 48, Issue 20, pp 7034-7041", "October 2013", "Graphene oxide, Membrane", "Stacked graphene oxide sheets removed 98% of dissolved salts."),
        new("10.1007/s00018-013-1333-0", "Chaperones in protein folding", "Laura Stein", "Cellular and Molecular Life Sciences", "Volume 70, Issue 16, pp 2901-2912", "August 2013", "Chaperone, Protein folding", "Heat shock proteins guide newly made chains into their native shape."),
        new("10.1007/s10120-013-0281-6", "Trastuzumab in HER2+ gastric tumours", "Mei Lin", "Gastric Cancer", "Volume 16, Issue 3, pp 301-307", "July 2013", "Trastuzumab, HER2", "HER2-positive tumours of the stomach shrank under trastuzumab."),
    ];

    public static Response Handle(Request request)
    {
        if (request.Path.StartsWith("/search/page/"))
        {
            string keyword = request.Query("query") ?? "";
            int page = int.Parse(request.Path["/search/page/".Length..]);
            var items = articles.Where(a => (a.Title + " " + a.Abstract).Contains(keyword, StringComparison.OrdinalIgnoreCase))
                .Skip((page - 1) * PageSize).Take(PageSize).Select(a =>
                    $"<li><p class=\"content-type\">Article</p><h2><a class=\"title\" href=\"/article/{a.Doi}\">{a.Title}</a></h2>" +
                    $"<p class=\"snippet\">{a.Abstract}</p><p class=\"meta\">{a.Authors.Replace("|", ", ")} in {a.Journal} ({a.Date[^4..]})</p></li>\n");
            return Response.Html($"<html><body><ol id=\"results-list\">\n{string.Concat(items)}</ol></body></html>");
        }
        Article article = articles.FirstOrDefault(a => request.Path == "/article/" + a.Doi);
        if (article == null)
        {
            return Response.NotFound();
        }
        string keywords = article.Keywords == null ? "" : $"<dt>Keywords</dt><dd id=\"abstract-about-keywords\">{article.Keywords}</dd>\n";
        return Response.Html("<html><body><div class=\"abstract-about\"><dl>\n" +
            $"<dt>Article Title</dt><dd id=\"abstract-about-title\">{article.Title}</dd>\n" +
            $"<dt>Authors</dt><dd><ul class=\"authors\"><li>{article.Authors.Replace("|", "</li>, <li>")}</li></ul></dd>\n" + keywords +
            $"<dt>Journal</dt><dd id=\"abstract-about-publication\">{article.Journal}</dd>\n" +
            $"<dt>Volume</dt><dd id=\"abstract-about-issue\">{article.Issue}</dd>\n" +
            $"<dt>Cover Date</dt><dd id=\"abstract-about-cover-date\">{article.Date}</dd>\n" +
            $"<dt>DOI</dt><dd id=\"abstract-about-doi\">{article.Doi}</dd>\n</dl></div>" +
            $"<div class=\"abstract-content formatted\"><p>{article.Abstract}</p></div></body></html>");
    }
}
