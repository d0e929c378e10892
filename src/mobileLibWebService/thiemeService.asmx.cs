/*
 * Searches Thieme E-Journals by posting the site's search form, and reads one article's header and
 * abstract. Both methods HTML-decode the whole response before parsing. searchThieme returns
 * thiemeJournal entries with site-relative links, which getThiemeJournal joins to the site root
 * with buildSiteUrl.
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

    public class thiemeService : System.Web.Services.WebService
    {
        [WebMethod]
        public List<thiemeJournal> searchThieme(string keyword, int page)
        {
            //https://www.thieme-connect.com/ejournals/search
            string url = "https://www.thieme-connect.com/ejournals/search";

            // The keyword is URL-encoded and page picks the result page. For example, heart and 1
            // give simpleSearch=heart&searchRadius=&searchFilter=&searchButton=&page=1.
            string para = String.Format("simpleSearch={0}&searchRadius=&searchFilter=&searchButton=&page={1}", HttpUtility.UrlEncode(keyword), page);
            string html = clsHtmlOperation.postMethod(url, para);
            // Entities are decoded across the whole page before parsing, so node text comes out
            // with no escapes.
            html = HttpUtility.HtmlDecode(html);
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);
            HtmlNodeCollection nodes = doc.DocumentNode.SelectNodes("//*[@id=\"searchResultArticles\"]/div/div");



            List<thiemeJournal> journals = new List<thiemeJournal>();
            foreach (HtmlNode node in nodes ?? new HtmlNodeCollection(null))
            {
                thiemeJournal journal = new thiemeJournal();
                // Each result div needs authors, articleTitle, subTitle and articleSource
                // children. If one is missing, SelectSingleNode returns null and the access
                // throws.
                journal.author = node.SelectSingleNode(@"span[@class=""authors""]").InnerText;
                journal.title = node.SelectSingleNode(@"a[@class=""articleTitle""]").InnerText;
                journal.link = node.SelectSingleNode(@"a[@class=""articleTitle""]").Attributes["href"].Value;
                journal.subtitle = node.SelectSingleNode(@"span[@class=""subTitle""]").InnerText;
                journal.source = node.SelectSingleNode(@"span[@class=""articleSource""]").InnerText;


                journals.Add(journal);

            }
            return journals;
        }

        [WebMethod]
        public thiemeJournalDetail getThiemeJournal(string link)
        {
            string url = clsHtmlOperation.buildSiteUrl("https://www.thieme-connect.com", link);

            string html = clsHtmlOperation.getMethodDecode(url, "");

            html = HttpUtility.HtmlDecode(html);
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);

            HtmlNode node = doc.DocumentNode.SelectSingleNode(@"//div[@id=""content""]/article/div[@class=""articleHeader""]");

            thiemeJournalDetail detail = new thiemeJournalDetail();
            detail.title = node.SelectSingleNode("h1").InnerText; 
            detail.doi = node.SelectSingleNode(@"div[@class=""doi""]").InnerText;
            // The author is taken by position, as the second span under the header.
            detail.author = node.SelectSingleNode(@"span[2]").InnerText;
            // The leading // makes this search the whole document, not only the header node.
            detail.summary = node.SelectSingleNode(@"//section[@id=""abstract""]").InnerText;
            return detail;
        }
    }
}
