/*
 * Exposes three SOAP web methods that scrape a remote journal-search site over HTTP and parse its
 * HTML with HtmlAgilityPack. searchWeipu posts a search form and maps each result entry to a
 * weipuPaper. getWeipuDetail first requests a user-info page for a cookie, then fetches a detail
 * page and fills a weipuPaperDetail. downFile runs a fixed chain of requests that share one
 * CookieContainer: detail page, download info page, a record post, then an export post whose
 * response body it returns. Each call builds its own documents and cookies, so no state is shared
 * between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using System.Net;
using HtmlAgilityPack;
using Entity;


namespace mobileLibWebService
{
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class weipuService : System.Web.Services.WebService
    {

        [WebMethod]
        public List<weipuPaper> searchWeipu(string keyword, int page)
        {
            string searchUrl = "http://203.0.113.17/ZK/search.aspx";
            // The keyword is URL-encoded and inserted three times: twice into the E expression,
            // once for the keyword field and once for the title field, and once into H. P takes
            // the page argument unchanged, with no range check, so the server decides what an
            // out-of-range page returns.
            string postData = "E=%28Keyword_C%3D" + HttpUtility.UrlEncode(keyword) + "%2BTitle_C%3D" + HttpUtility.UrlEncode(keyword) + "%29&M=&P=" + page + "&CP=1&CC=20&LC=0&H=%E9%A2%98%E5%90%8D%E6%88%96%E5%85%B3%E9%94%AE%E8%AF%8D%3D" + HttpUtility.UrlEncode(keyword) + "+%E4%B8%8E+%E8%8C%83%E5%9B%B4%3D%E5%85%A8%E9%83%A8%E6%9C%9F%E5%88%8A&Entry=M&S=1&SJ=0&from=ZK&ZJ=&GC=&Type=&strChkRecord=&ChkRecordCount=0";
            string pageHtml = clsHtmlOperation.postMethod(postData, searchUrl,  "");
            //process current page html
            HtmlDocument htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(pageHtml);
            // Each dl under the element with id result_divlist is one result. SelectNodes returns
            // null rather than an empty collection when nothing matches, so the check below yields
            // an empty list for a page with no hits.
            HtmlNodeCollection searchCollection = htmlDoc.DocumentNode.SelectNodes("//*[@id=\"result_divlist\"]/dl");
            List<weipuPaper> paperList = new List<weipuPaper>();
            weipuPaper paper;
            if (searchCollection != null)
            {
                foreach (HtmlNode node in searchCollection)
                {
                    paper = new weipuPaper();
                    paper.title = clsHtmlOperation.ExtractTextFromNode(node, "dt/a");
                    paper.link = clsHtmlOperation.ExtractHrefFromNode(node, "dt/a");
                    // Author, abstract and fund are optional. Each is set only when its dd exists
                    // and is otherwise left at its default, and its leading label text is stripped
                    // with Replace.
                    HtmlNode dd_author = node.SelectSingleNode("dd[@class=\"author\"]");
                    if (dd_author != null)
                    {
                        paper.author = dd_author.InnerText;
                        paper.author = paper.author.Replace("作者：", "");
                    }

                    // The journal dd is read without a presence check, and its label prefix is
                    // removed like the others.
                    paper.source = node.SelectSingleNode("dd[@class=\"journal\"]").InnerText;
                    paper.source = paper.source.Replace("出处：", "");

                    HtmlNode dd_abstract = node.SelectSingleNode("dd[@class=\"abstract\"]");
                    if (dd_abstract != null)
                    {
                        paper.summary = dd_abstract.InnerText;
                        paper.summary = paper.summary.Replace("摘要：", "");
                    }


                    HtmlNode dd_fund = node.SelectSingleNode("dd[@class=\"fund\"]");
                    if (dd_fund != null)
                    {
                        paper.fund = dd_fund.InnerText;
                        paper.fund = paper.fund.Replace("基金：", "");
                    }
                    
                    paperList.Add(paper);
                }
            }
            return paperList;
        }

        [WebMethod]
        public weipuPaperDetail getWeipuDetail(string url)
        {
            // Relative links from search results are resolved against the site host before
            // fetching.
            url = buildSiteUrl(url);
            // The cookie string returned from the user-info request is sent with the detail
            // request, so this call must come first.
            string cookie = clsHtmlOperation.getResponseCookie("http://203.0.113.17/filehandle/userinfobar.aspx", "");
            string response = clsHtmlOperation.getMethod(url, cookie, "");
            HtmlDocument htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(response);
            // Every field below is looked up relative to this article_detail div.
            HtmlNode article_detail = htmlDoc.DocumentNode.SelectSingleNode("//div[@class=\"article_detail\"]");
            weipuPaperDetail paper = new weipuPaperDetail();

            paper.chTitle = clsHtmlOperation.ExtractTextFromNode(article_detail, "h1");
            paper.enTitle = clsHtmlOperation.ExtractTextFromNode(article_detail, "em");
            // The English title and, later, the index number are HTML-decoded so that entities in
            // the page text become plain characters.
            paper.enTitle = WebUtility.HtmlDecode(paper.enTitle);
            paper.author = article_detail.SelectSingleNode("span[@class=\"author\"]").InnerText;
            paper.author = paper.author.Replace("作\u3000\u3000者：", "");
            paper.org = article_detail.SelectSingleNode("span[@class=\"org\"]").InnerText;
            paper.org = paper.org.Replace("机构地区：", "");
            paper.source = article_detail.SelectSingleNode("span[@class=\"from\"]").InnerText;
            paper.source = paper.source.Replace("出\u3000\u3000处：", "");

            // The abstract span uses the class name abstrack as the page gives it. It is the only
            // optional field here.
            HtmlNode span_abstract = article_detail.SelectSingleNode("span[@class=\"abstrack\"]");
            if (span_abstract != null)
            {
                paper.summary = span_abstract.InnerText;
                paper.summary = paper.summary.Replace("摘\u3000\u3000要：", "");
            }
           
            paper.keyword = article_detail.SelectSingleNode("span[@class=\"keywords\"]").InnerText;
            paper.keyword = paper.keyword.Replace("关键词：", "");
            paper.indexNo = article_detail.SelectSingleNode("span[@class=\"class\"]").InnerText;
            paper.indexNo = paper.indexNo.Replace("分类号：", "");
            paper.indexNo = WebUtility.HtmlDecode(paper.indexNo);
            
            return paper;
        }

        //下载文件，返回文件url，包括html和pdf
        [WebMethod]
        public string downFile(string detailUrl)
        {
            string detailpageUrl = buildSiteUrl(detailUrl);
           
           
            // One CookieContainer is passed by ref through every getUrl and postUrl call, so
            // cookies set by the user-info request carry into each later request. The order of the
            // calls therefore matters.
            CookieContainer cookie = new CookieContainer();
            clsHtmlOperation.getUrl("http://203.0.113.17/filehandle/userinfobar.aspx", ref cookie, true, "", "");
            //先根据详情页地址拿到下载文件信息页面的超链接
            string pageHtml = clsHtmlOperation.getUrl(detailpageUrl, ref cookie, true, "", "");
            // The whole page is HTML-decoded before parsing, so entity-encoded characters in the
            // onclick value appear literally before the substring extraction.
            pageHtml = HttpUtility.HtmlDecode(pageHtml);
            HtmlDocument htmlDoc = new HtmlDocument();
            htmlDoc.LoadHtml(pageHtml);
            string fileurlStr = htmlDoc.DocumentNode.SelectSingleNode("//div[@class=\"article_detail\"]/span[@class=\"op\"]/a").Attributes["onclick"].Value;//管他是哪个方式
            //处理信息页的超链接
            fileurlStr = clsHtmlOperation.ExtractStr(fileurlStr, "downpaper('", "');");
            fileurlStr = "http://203.0.113.17" + fileurlStr;

            string pageurl = clsHtmlOperation.getUrl(fileurlStr, ref cookie, true, "", "");
            htmlDoc.LoadHtml(pageurl);
            // For each listed name, the value of the matching input on the info page is
            // URL-encoded and appended as name=value, with & between pairs but not after the last.
            // Any spaces left after encoding become +.
            string[] paras = new string[] { "Param", "dwNO", "WXID", "GCH", "FLH", "FL", "years", "TM", "Keyword", "Num", "Writer", "PageCount", "SF", "UserID", "UserRight", "GUID" };
            string postdata = "";
            for (int i = 0; i < paras.Length; i++)
            {
                HtmlNode input = htmlDoc.DocumentNode.SelectSingleNode("//input[@name=\"" + paras[i] + "\"]");
                string str = clsHtmlOperation.UrlEncode(input.Attributes["value"].Value);
                str = str.Replace(" ", "+");
                postdata += paras[i] + "=" + str;
                if (i < paras.Length - 1)
                {
                    postdata += "&";
                }
            }

            // The record page is posted with the info page URL as the last argument, and its
            // response supplies the inputs for the export form.
            pageurl = clsHtmlOperation.postUrl("http://203.0.113.17/filehandle/DownLoadRecord.aspx", postdata, ref cookie, false, fileurlStr);
            htmlDoc.LoadHtml(pageurl);
            // The same form-copying loop is used for the export fields, without the space-to-plus
            // step.
            string[] exportParas = new string[] { "pszNo", "FLH", "QWURL", "Writer", "Keyword", "Type", "VOL", "DZSJ", "UserID", "URL", "TM" };
            string exportPostdata = "";
            for (int i = 0; i < exportParas.Length; i++)
            {
                HtmlNode input = htmlDoc.DocumentNode.SelectSingleNode("//input[@name=\"" + exportParas[i] + "\"]");
                exportPostdata += exportParas[i] + "=" + clsHtmlOperation.UrlEncode(input.Attributes["value"].Value);
                if (i < exportParas.Length - 1)
                {
                    exportPostdata += "&";
                }
            }
            // The export page response is returned as received, without parsing.
            pageurl = clsHtmlOperation.postUrl("http://203.0.113.17/download/exporturl.aspx", exportPostdata, ref cookie, false, "http://203.0.113.17/filehandle/DownLoadRecord.aspx");
            return pageurl;
        }

        /// <summary>
        /// Prefixes paths with the fixed site host by delegating to clsHtmlOperation.buildSiteUrl.
        /// Both getWeipuDetail and downFile use it.
        /// </summary>
        private static string buildSiteUrl(string path)
        {
            return clsHtmlOperation.buildSiteUrl("http://203.0.113.17", path);
        }

    }
}
