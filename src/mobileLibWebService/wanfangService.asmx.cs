/*
 * Searches the Wanfang paper site, reads a paper's detail page, and keeps local PDF copies under
 * /data/wanfang/. searchPaper and getWanfangDetail each start a fresh session through
 * getNewSessionCookie and store it in the cookies field, which later requests reuse by reference.
 * getFileNameFromLink looks up db_WanFang by the full detail link. On a miss it finds the download
 * URL through getWanfangDetail, follows two redirects, downloads the file and records it through
 * wanfangDAL. getTextFromLink and getLocalDownLink both get their file name from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using HtmlAgilityPack;
using Entity;
using System.Net;
using org.pdfbox.pdmodel;
using org.pdfbox.util;
using DAL;
using DBHelper;
using System.Data.SqlClient;
using System.Data;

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
    public class wanfangService : System.Web.Services.WebService
    {
        //Web服务要始终保持绝对的无状态，所以这样子会存在一个问题，就是当用户使用服务超过了一定的时间后，cookie也会
        //跟着失效，所以需要每次在服务开始的时候，开始一个新的会话，并且获取相应的cookie
        private CookieContainer cookies;

        /// <summary>
        /// 每次启动服务都需要开启一个新的Session
        /// </summary>
        /// <returns></returns>
        private CookieContainer getNewSessionCookie()
        {
            CookieContainer cookie = new CookieContainer();
            // Opens the periodical page and then the login page with one container, so cookies set
            // by both responses carry into later requests.
            clsHtmlOperation.getUrl("http://10.90.0.17/C/Periodical.aspx", ref cookie, true, "", "");
            clsHtmlOperation.getUrl("http://10.90.0.17/Service/Login.aspx?ReturnUrl=http%3a%2f%2f10.90.0.17%2fC%2fPeriodical.aspx",
                ref cookie, true, "", "");

            return cookie;
        }

        [WebMethod]
        public List<wanfangPaper> searchPaper(string keyword, int page)
        {
            cookies = getNewSessionCookie();

            List<wanfangPaper> papers = new List<wanfangPaper>();
            string url = "http://10.90.0.17/S/paper.aspx?q=" + HttpUtility.UrlEncode(keyword) + "&p=" + page;
            string html = clsHtmlOperation.getUrl(url, ref cookies, true, "", "");
            //解析html

            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);

            // Each ul in the first div of content_div is one hit, and a null result leaves the
            // list empty.
            HtmlNodeCollection nodes = doc.DocumentNode.SelectNodes("//div[@id=\"content_div\"]/div[1]/div/ul");

            if (nodes != null)
            {
                foreach (HtmlNode node in nodes)
                {
                    wanfangPaper paper = new wanfangPaper();


                    paper.title = clsHtmlOperation.ExtractTextFromNode(node, "li/a", true, false, false);
                    paper.link = clsHtmlOperation.ExtractHrefFromNode(node, "li/a");

                    //提取摘要和关键词
                    HtmlNode summaryNode = node.SelectSingleNode("li[3]");
                    // The third li holds the abstract, a <br> and the keyword paragraph. The
                    // abstract keeps only the HTML before the first <br> and then has its tags
                    // stripped. A missing li leaves both fields empty.
                    paper.summary = summaryNode == null ? "" : summaryNode.InnerHtml;

                    int brIndex = paper.summary.IndexOf("<br>");
                    if (brIndex >= 0)
                    {
                        paper.summary = paper.summary.Remove(brIndex);
                    }
                    paper.summary = clsHtmlOperation.StripHTML(paper.summary);

                    HtmlNode keywordNode = node.SelectSingleNode("li[3]/p");
                    paper.keyword = keywordNode == null ? "" : keywordNode.InnerText;
                    paper.keyword = paper.keyword.Replace("关键词：", "");
                    // For example, the label followed by A&nbsp;&nbsp;&nbsp;B becomes A,B.
                    paper.keyword = paper.keyword.Replace("&nbsp;&nbsp;&nbsp;", ",");

                    papers.Add(paper);
                }
            }
            return papers;
            
        }

        [WebMethod]
        public wanfangDetail getWanfangDetail(string url)
        {
            // Replaces the cookies field with this call's session, and getFileNameFromLink relies
            // on that for the download that follows.
            cookies = getNewSessionCookie();
            //首先获取文章的详细信息
            wanfangDetail detail = new wanfangDetail();
            url = clsHtmlOperation.buildSiteUrl("http://10.90.0.17", url);
            string html = clsHtmlOperation.getUrl(url, ref cookies, true, "", "");

            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);

            HtmlNode documentNode = doc.DocumentNode;

            HtmlNode node = documentNode.SelectSingleNode("//div[@id=\"detail_leftcontent\"]/div");

            detail.chTitle = clsHtmlOperation.ExtractTextFromNode(node, "h1", true, false, false);
            detail.enTitle = clsHtmlOperation.ExtractTextFromNode(node, "h2", true, false, false);

            // The // path searches the whole page for the downloadft anchor, not only below node.
            detail.downUrl = clsHtmlOperation.ExtractHrefFromNode(node, @"//a[@class=""downloadft""]");

            detail.summary = clsHtmlOperation.ExtractTextFromNode(node, @"p[@class=""abstracts""]", false, false, false);

            detail.author = clsHtmlOperation.ExtractTextFromNode(node, @"dl/dd[1]", true, false, false);
            detail.institute = clsHtmlOperation.ExtractTextFromNode(node, @"dl/dd[2]", true, false, false);
            detail.journal = clsHtmlOperation.ExtractTextFromNode(node, @"dl/dd[3]", true, false, false);
            // The publication date comes from the fifth dd; the fourth is not read.
            detail.pubdate = clsHtmlOperation.ExtractTextFromNode(node, @"dl/dd[5]", true, false, false);
            return detail;


        }

        /// <summary>
        /// 根据find中查找得到的链接获取文章的文本内容，如果没有相应的本地拷贝的话，就进行下载
        /// </summary>
        [WebMethod]
        public string getTextFromLink(string url)
        {
            string fileName = getFileNameFromLink(url);

            PDDocument doc = PDDocument.load(Server.MapPath("/data/wanfang/" + fileName));
            PDFTextStripper stripper = new PDFTextStripper();
            string strText = stripper.getText(doc);
            doc.close();
            

            return strText;
        }

        [WebMethod]
        public string getLocalDownLink(string url)
        {
            string filename = getFileNameFromLink(url);
            return "http://" + HttpContext.Current.Request.Url.Authority + "/data/wanfang/" + filename;
        }

        /// <summary>
        /// 根据链接地址获取文件，返回本地文件名
        /// </summary>
        public string getFileNameFromLink(string url)
        {
            //首先查询数据库里面是否已经存在，如果存在的话直接返回
            SqlConnection conn = SqlServerHelper.GetConnection();
            conn.Open();
            SqlCommand comm = new SqlCommand("select * from db_WanFang where nvcLink = @nvcLink", conn);
            comm.Parameters.AddWithValue("@nvcLink", url);
            // The full link as passed in is the key. CloseConnection closes the connection when
            // the reader is disposed, including on the early return.
            using (SqlDataReader dr = comm.ExecuteReader(CommandBehavior.CloseConnection))
            {
                if (dr.Read())
                {
                    return dr["nvcFileName"].ToString();
                }
            }
            // On a miss the detail page is fetched in a new session to get the download href, plus
            // the title, institute and author stored below.
            wanfangDetail detail = getWanfangDetail(url);


            string downUrl = detail.downUrl;
            string downLink = getDownLinkFromUrl(downUrl);

            // Downloads with the session cookies under the title plus .pdf. The value returned is
            // stored as nvcFileName and returned, and callers append it to /data/wanfang/.
            string filePath = clsHtmlOperation.downFile(downLink, Server.MapPath("/data/wanfang/"),  detail.chTitle + ".pdf", ref cookies);
            WanFang wanFang = new WanFang()
            {
                nvcPaperTitle = detail.chTitle,
                nvcInstitute = detail.institute,
                nvcAuthor = detail.author,
                nvcLink = url,
                nvcFileName = filePath,
                dtmDownloadTime = DateTime.Now.ToString()
            };

            wanfangDAL manager = new wanfangDAL() { wanFang = wanFang };
            manager.Add();

            return filePath;

        }

        /// <summary>
        /// Follows two hops with the shared cookies: first the href joined to the host, then the
        /// location that points to. The second location is the file link.
        /// </summary>
        public string getDownLinkFromUrl(string downUrl)
        {
            string real = clsHtmlOperation.getForwardingLocation("http://10.90.0.17" + downUrl, ref cookies, "", "");
            string downlink = clsHtmlOperation.getForwardingLocation(real, ref cookies, "", "");
            return downlink;
        }

    }
}
