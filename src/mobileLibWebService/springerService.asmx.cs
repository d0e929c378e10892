/*
 * Searches Springer Link for articles and reads one article's abstract page. Both methods fetch
 * HTML with no cookie and pick nodes by XPath. searchSpringer returns springerArticle entries
 * whose link is the site-relative href of each hit. getSpringerDetail takes that link back, joins
 * it to the site root with buildSiteUrl and fills a springerDetail.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using HtmlAgilityPack;
using Entity;
using org.pdfbox.pdmodel;
using org.pdfbox.util;
using DAL;
using DBHelper;
using System.Data.SqlClient;

namespace mobileLibWebService
{
    /// <summary>
    /// Summary description for WebService1
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    // To allow this Web Service to be called from script, using ASP.NET AJAX, uncomment the following line. 
    // [System.Web.Script.Services.ScriptService]

    public class springerService : System.Web.Services.WebService
    {
        [WebMethod]
        public List<springerArticle> searchSpringer(string keyword, int page)
        {
            //http://link.springer.com/search/page/1?showAll=false&query=cancer&facet-content-type="Article"
            string url = String.Format("http://link.springer.com/search/page/{0}?showAll=false&query={1}&facet-content-type=%22Article%22", page, HttpUtility.UrlEncode(keyword));
            // The URL above puts the page number in the path and limits hits to the Article
            // content type. For example, page 2 and keyword cancer request
            // /search/page/2?showAll=false&query=cancer.
            string html = clsHtmlOperation.getMethod(url, "", "");
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);

            HtmlNodeCollection list = doc.DocumentNode.SelectNodes("//*[@id=\"results-list\"]/li");

            List<springerArticle> articles = new List<springerArticle>();

            // A null SelectNodes result, as when there are no hits, becomes an empty collection,
            // so the method returns an empty list.
            foreach (HtmlNode node in list ?? new HtmlNodeCollection(null))
            {
                springerArticle article = new springerArticle();
                // Each hit must have an h2 with an anchor and a p of class meta. If one is
                // missing, SelectSingleNode returns null and the property access throws.
                article.title = node.SelectSingleNode("h2").InnerText;
                article.link = node.SelectSingleNode("h2/a").Attributes["href"].Value;
                article.info = node.SelectSingleNode(@".//p[@class=""meta""]").InnerText;


                articles.Add(article);
            }
            return articles;
        }

        [WebMethod]
        public springerDetail getSpringerDetail(string link)
        {
            string url = clsHtmlOperation.buildSiteUrl("http://link.springer.com", link);
            string html = clsHtmlOperation.getMethod(url, "", "");
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);

            HtmlNode documentNode = doc.DocumentNode;
            springerDetail detail = new springerDetail();

            detail.title = documentNode.SelectSingleNode(@"//dd[@id=""abstract-about-title""]").InnerText;
            detail.author = documentNode.SelectSingleNode(@"//dd/ul[@class=""authors""]").InnerText;
            // Keywords are the only optional field: a missing keyword block leaves detail.keyword
            // null, while any other missing block makes its InnerText access throw.
            HtmlNode keywordNode = documentNode.SelectSingleNode(@"//dd[@id=""abstract-about-keywords""]");
            if (keywordNode != null)
            {
                detail.keyword = keywordNode.InnerText;
            }
            detail.journal = documentNode.SelectSingleNode(@"//*[@id=""abstract-about-publication""]").InnerText;
            // journal joins the publication name and the issue text with a single space.
            detail.journal = detail.journal + " " + documentNode.SelectSingleNode(@"//*[@id=""abstract-about-issue""]").InnerText;
            detail.coverdate = documentNode.SelectSingleNode(@"//dd[@id=""abstract-about-cover-date""]").InnerText;
            detail.doi = documentNode.SelectSingleNode(@"//dd[@id=""abstract-about-doi""]").InnerText;
            detail.summary = documentNode.SelectSingleNode(@"//div[@class=""abstract-content formatted""]").InnerText;

            return detail;


        }
    }

    /// <summary>
    /// 查询结果，不包含摘要
    /// </summary>
    public class springerArticle
    {
        public string title;
        /// <summary>
        /// Site-relative href, in the form getSpringerDetail expects.
        /// </summary>
        public string link;
        public string info;
    }

    public class springerDetail
    {
        public string title;
        public string author;
        public string journal;
        public string keyword;
        public string coverdate;
        public string doi;
        public string summary;
    }
}
