/*
 * Exposes web methods that search a remote journal database by keyword, scrape result rows and
 * article detail pages with HtmlAgilityPack, and download full-text PDFs into a local folder. Each
 * search first calls getCookieStr, so the search handler issues session cookies bound to the
 * keyword. The result page is then requested with those cookies. getFileNameFromLink ties the
 * download side together: getLocalCopy looks up a stored file name for the detail link in db_Cnki,
 * and only on a miss does it run downFile, scrape metadata with getCnkiDetail and insert a row.
 * getTextFromLink and getLocalDownLink both go through it, so only the first call for a link
 * downloads the file.
 */
using System;
using System.Data.SqlClient;
using System.Web.Services;
using DBHelper;
using HtmlAgilityPack;
using org.pdfbox.pdmodel;
using org.pdfbox.util;


// 功能：知网查询服务
namespace mobileLibWebService
{
    /// <summary>
    /// Keeps no state between calls: each web method builds its own cookie string or
    /// CookieContainer, so no session is shared across requests.
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    public class cnkiTestService : System.Web.Services.WebService
    {
        /// <summary>
        /// Returns the first page of results for keyword at the site's default page size. The list
        /// is empty when the result grid is absent, for example when nothing matched.
        /// </summary>
        [WebMethod]
        public System.Collections.Generic.List<Entity.cnkiDoc> searchCnkiList(string keyword)
        {
            System.Collections.Generic.List<Entity.cnkiDoc> docs = new System.Collections.Generic.List<Entity.cnkiDoc>();
            // The handler request has to come first: its response cookies carry the query, and the
            // brief page lists results only for the session those cookies name.
            string cookieStr = this.getCookieStr(keyword);
            string url = "http://epub.cnki.net/kns/brief/brief.aspx?pagename=ASP.brief_default_result_aspx&dbPrefix=CJFQ&dbCatalog=%e4%b8%ad%e5%9b%bd%e5%ad%a6%e6%9c%af%e6%96%87%e7%8c%ae%e7%bd%91%e7%bb%9c%e5%87%ba%e7%89%88%e6%80%bb%e5%ba%93&ConfigFile=SCDBINDEX.xml&research=off&t=1368156407002&keyValue=" + System.Web.HttpUtility.UrlEncode(keyword) + "&S=1";
            string html = clsHtmlOperation.getMethod(url, cookieStr, "");
            HtmlDocument htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(html);
            // Each tr of the grid is one result, except the first, which holds the column headings
            // and is removed below.
            HtmlNodeCollection htmlNodeCollection = htmlDocument.DocumentNode.SelectNodes("//table[@class=\"GridTableContent\"]/tr");
            if (htmlNodeCollection != null)
            {
                htmlNodeCollection.RemoveAt(0);
                foreach (HtmlNode current in htmlNodeCollection)
                {
                    Entity.cnkiDoc cnkiDoc = new Entity.cnkiDoc();
                    // Only even child indices are read (2 title, 4 author, 6 source, 8 date, 10
                    // the count column); the odd children between them are not used.
                    cnkiDoc.title = current.ChildNodes[2].ChildNodes[1].InnerText.Trim();
                    // The cell text holds a script call. ExtractStr keeps what lies between
                    // ReplaceJiankuohao(' and '), or the whole text when either marker is missing.
                    // StripHTML then drops any tags left in the title.
                    cnkiDoc.title = clsHtmlOperation.ExtractStr(cnkiDoc.title, "ReplaceJiankuohao('", "')");
                    cnkiDoc.title = clsHtmlOperation.StripHTML(cnkiDoc.title);
                    cnkiDoc.href = current.ChildNodes[2].ChildNodes[1].Attributes[1].Value;
                    // Substring(4) drops the first four characters of the link attribute. The
                    // remainder is the path that getCnkiDetail and downFile append to their base
                    // address, so clients pass href back unchanged.
                    cnkiDoc.href = cnkiDoc.href.Substring(4);
                    cnkiDoc.author = clsHtmlOperation.StripHTML(current.ChildNodes[4].InnerText.Trim());
                    cnkiDoc.source = clsHtmlOperation.StripHTML(current.ChildNodes[6].InnerText.Trim());
                    cnkiDoc.pubdate = current.ChildNodes[8].InnerText.Trim();
                    cnkiDoc.count = current.ChildNodes[10].InnerText.Trim();
                    docs.Add(cnkiDoc);
                }
            }
            return docs;
        }      
        /// <summary>
        /// Returns one page of results at 20 rows per page. page goes straight into curpage, so
        /// page 3 requests curpage=3 with RecordsPerPage=20.
        /// </summary>
        [WebMethod]
        public System.Collections.Generic.List<Entity.cnkiDoc> searchMoreCnkiList(string keyword, int page)
        {
            System.Collections.Generic.List<Entity.cnkiDoc> docs = new System.Collections.Generic.List<Entity.cnkiDoc>();
            string cookieStr = this.getCookieStr(keyword);
            // RsPerPage=20 is added to the session cookies so the server uses the same page size
            // that the paging link asks for.
            cookieStr += "; RsPerPage=20";
            string url = "http://epub.cnki.net/kns/brief/brief.aspx?pagename=ASP.brief_default_result_aspx&dbPrefix=CJFQ&dbCatalog=%e4%b8%ad%e5%9b%bd%e5%ad%a6%e6%9c%af%e6%96%87%e7%8c%ae%e7%bd%91%e7%bb%9c%e5%87%ba%e7%89%88%e6%80%bb%e5%ba%93&ConfigFile=SCDBINDEX.xml&research=off&t=1368156407002&keyValue=" + System.Web.HttpUtility.UrlEncode(keyword) + "&S=1";
            // The first result request is made and its body is discarded. It sets up the query for
            // this session, so the paging request below, which carries no keyword, pages through
            // this keyword's results.
            clsHtmlOperation.getMethod(url, cookieStr, "");
            string linkURL = "http://epub.cnki.net/kns/brief/brief.aspx?curpage=" + page + "&RecordsPerPage=20&QueryID=0&ID=&turnpage=1&tpagemode=L&dbPrefix=CJFQ&Fields=&DisplayMode=listmode&PageName=ASP.brief_default_result_aspx#J_ORDER";
            string html = clsHtmlOperation.getMethod(linkURL, cookieStr, "");
            HtmlDocument htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(html);
            HtmlNodeCollection htmlNodeCollection = htmlDocument.DocumentNode.SelectNodes("//table[@class=\"GridTableContent\"]/tr");
            if (htmlNodeCollection != null)
            {
                htmlNodeCollection.RemoveAt(0);
                foreach (HtmlNode current in htmlNodeCollection)
                {
                    Entity.cnkiDoc cnkiDoc = new Entity.cnkiDoc();
                    cnkiDoc.title = current.ChildNodes[2].ChildNodes[1].InnerText.Trim();
                    cnkiDoc.title = clsHtmlOperation.ExtractStr(cnkiDoc.title, "ReplaceJiankuohao('", "')");
                    cnkiDoc.title = clsHtmlOperation.StripHTML(cnkiDoc.title);
                    cnkiDoc.href = current.ChildNodes[2].ChildNodes[1].Attributes[1].Value;
                    cnkiDoc.href = cnkiDoc.href.Substring(4);
                    // On paged results the author and source cells hold a script with the value
                    // inside return "...". ExtractStr takes the quoted part and falls back to the
                    // whole cell text when the markers are absent.
                    cnkiDoc.author = clsHtmlOperation.ExtractStr(current.ChildNodes[4].InnerText.Trim(), "return \"", "\"");
                    cnkiDoc.source = clsHtmlOperation.ExtractStr(current.ChildNodes[6].InnerText.Trim(), "return \"", "\"");
                    cnkiDoc.pubdate = current.ChildNodes[8].InnerText.Trim();
                    cnkiDoc.count = current.ChildNodes[10].InnerText.Trim();
                    docs.Add(cnkiDoc);
                }
            }
            return docs;
        }

        /// <summary>
        /// Sends the keyword to the site's search handler and returns the cookies set by its
        /// response. getResponseCookie joins them as name=value pairs, and callers pass the result
        /// on as a Cookie header.
        /// </summary>
        public string getCookieStr(string keyword)
        {
            string result = clsHtmlOperation.getResponseCookie("http://epub.cnki.net/KNS/request/SearchHandler.ashx?action=&NaviCode=*&ua=1.11&PageName=ASP.brief_default_result_aspx&DbPrefix=CJFQ&DbCatalog=%e4%b8%ad%e5%9b%bd%e5%ad%a6%e6%9c%af%e6%96%87%e7%8c%ae%e7%bd%91%e7%bb%9c%e5%87%ba%e7%89%88%e6%80%bb%e5%ba%93&ConfigFile=SCDBINDEX.xml&db_opt=CJFQ&txt_1_sel=FT%24%25%3D%7C&txt_1_value1=" + System.Web.HttpUtility.UrlEncode(keyword) + "&txt_1_special1=%25&his=0&parentdb=SCDB&__=Fri%20May%2010%202013%2011%3A26%3A45%20GMT%2B0800%20(%E4%B8%AD%E5%9B%BD%E6%A0%87%E5%87%86%E6%97%B6%E9%97%B4)", "");
            return result;
        }

        /// <summary>
        /// url is a path relative to the kns directory, such as the href of a search result, and is
        /// prefixed with that base. The Referer comes from DP_cnkiPostDeResult.url_defaultResult.
        /// </summary>
        [WebMethod]
        public Entity.cnkiDetail getCnkiDetail(string url)
        {
            url = "http://epub.cnki.net/kns" + url;
            Entity.cnkiDetail cnkiDetail = new Entity.cnkiDetail();
            string html = clsHtmlOperation.getMethod(url, "", DP_cnkiPostDeResult.url_defaultResult);
            // Entities are decoded before parsing, so the InnerText of the fields below comes out
            // as plain characters.
            html = System.Web.HttpUtility.HtmlDecode(html);
            HtmlDocument htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(html);
            HtmlNode documentNode = htmlDocument.DocumentNode;
            // The second item of the navigation list holds the download link. When it is missing,
            // downLink stays null and the other fields are still filled.
            HtmlNode linkNode = documentNode.SelectSingleNode("//div[@id=\"QK_nav\"]/ul/li[2]/a");
            if (linkNode != null)
            {
                cnkiDetail.downLink = linkNode.Attributes[1].Value;
                // Everything up to and including the first ../ is cut off. Without a ../, IndexOf
                // gives -1, so the +3 yields 2 and only the first two characters are dropped.
                cnkiDetail.downLink = cnkiDetail.downLink.Substring(cnkiDetail.downLink.IndexOf("../") + 3);
            }
            // Unlike the download link and English title, the title, author, institute, summary
            // and keyword nodes are read without a null check, so the page must contain them.
            cnkiDetail.chTitle = documentNode.SelectSingleNode("//span[@id=\"chTitle\"]").InnerText.Trim();
            HtmlNode enTitleNode = documentNode.SelectSingleNode("//span[@id=\"enTitle\"]");
            if (enTitleNode != null)
            {
                cnkiDetail.enTitle = enTitleNode.InnerText;
            }
            // Author and institute are found by position: the first and third paragraph under a
            // fixed div path. Their bracketed labels are removed next, and a change in page layout
            // shifts which text lands here.
            cnkiDetail.author = documentNode.SelectSingleNode("//div[@id=\"content\"]/div[1]/div[3]/div[2]/p[1]").InnerText.Trim();
            cnkiDetail.author = cnkiDetail.author.Replace("\u3010作者\u3011", "").Trim();
            cnkiDetail.institute = documentNode.SelectSingleNode("//div[@id=\"content\"]/div[1]/div[3]/div[2]/p[3]").InnerText.Trim();
            cnkiDetail.institute = cnkiDetail.institute.Replace("\u3010机构\u3011", "").Trim();
            cnkiDetail.summary = documentNode.SelectSingleNode("//*[@id=\"ChDivSummary\"]").InnerText.Trim();
            // StripSpace turns tabs and full-width spaces into spaces and collapses runs of spaces
            // and newlines in the abstract.
            cnkiDetail.summary = clsHtmlOperation.StripSpace(cnkiDetail.summary);
            cnkiDetail.keyword = documentNode.SelectSingleNode("//*[@id=\"ChDivKeyWord\"]").InnerText.Trim();
            return cnkiDetail;
        }

        /// <summary>
        /// Ensures a local PDF exists for the link through getFileNameFromLink, then extracts its
        /// text with PDFBox's PDFTextStripper. The document is closed after getText returns.
        /// </summary>
        [WebMethod]
        public string getTextFromLink(string detailUrl)
        {
            string fileNameFromLink = this.getFileNameFromLink(detailUrl);
            PDDocument doc = PDDocument.load(Server.MapPath("/data/cnki/" + fileNameFromLink));
            PDFTextStripper stripper = new PDFTextStripper();
            string text = stripper.getText(doc);
            doc.close();
            return text;
        }      
        /// <summary>
        /// Returns an address on this server's host for the stored PDF, downloading it first if
        /// needed, so a client can fetch the file directly.
        /// </summary>
        [WebMethod]
        public string getLocalDownLink(string detailUrl)
        {
            string fileNameFromLink = this.getFileNameFromLink(detailUrl);
            return "http://" + System.Web.HttpContext.Current.Request.Url.Authority + "/data/cnki/" + fileNameFromLink;
        }

        /// <summary>
        /// Works as a cache keyed by the detail link. When db_Cnki already has a row for detailUrl,
        /// the stored file name is returned and nothing is fetched.
        /// </summary>
        public string getFileNameFromLink(string detailUrl)
        {
            string fileName = this.getLocalCopy(detailUrl);
            if (fileName == null)
            {
                // On a miss the file is downloaded first. The detail page is then fetched again by
                // getCnkiDetail for the title, author and institute stored beside the file name.
                fileName = this.downFile(detailUrl);
                SqlConnection sqlConn = SqlServerHelper.GetConnection();
                Entity.cnkiDetail cnkiDetail = this.getCnkiDetail(detailUrl);
                // The parameters are declared with sizes 100, 50, 200, 200 and 100 for title,
                // author, institute, link and file name. dtmDownloadTime records when the row is
                // written.
                SqlServerHelper.ExecuteNonQuery(sqlConn, System.Data.CommandType.Text, "insert into [db_Cnki] ( nvcPaperTitle, nvcAuthor, nvcInstitute, nvcLink, nvcFileName, dtmDownloadTime) values  (@nvcPaperTitle, @nvcAuthor, @nvcInstitute, @nvcLink, @nvcFileName, @dtmDownloadTime )", new SqlParameter[]
				{
					SqlServerHelper.CreateInputParameter("@nvcPaperTitle", System.Data.SqlDbType.NVarChar, 100, cnkiDetail.chTitle),
					SqlServerHelper.CreateInputParameter("@nvcAuthor", System.Data.SqlDbType.NVarChar, 50, cnkiDetail.author),
					SqlServerHelper.CreateInputParameter("@nvcInstitute", System.Data.SqlDbType.NVarChar, 200, cnkiDetail.institute),
					SqlServerHelper.CreateInputParameter("@nvcLink", System.Data.SqlDbType.NVarChar, 200, detailUrl),
					SqlServerHelper.CreateInputParameter("@nvcFileName", System.Data.SqlDbType.NVarChar, 100, fileName),
					SqlServerHelper.CreateInputParameter("@dtmDownloadTime", System.Data.SqlDbType.DateTime, System.DateTime.Now)
				});
            }
            return fileName;
        }
        /// <summary>
        /// Walks the site's download chain with one CookieContainer shared by every step, so
        /// cookies set by each response reach the next request.
        /// </summary>
        [WebMethod]
        public string downFile(string detailUrl)
        {
            string url = "http://epub.cnki.net/kns" + detailUrl;
            System.Net.CookieContainer cookies = new System.Net.CookieContainer();
            // Fetches the detail page with the Referer from DP_cnkiPostDeResult.url_defaultResult.
            // The page is then parsed for the download link and for the Chinese title, which
            // becomes the file name.
            string html = clsHtmlOperation.getUrl(url, ref cookies, true, DP_cnkiPostDeResult.url_defaultResult, "");
            html = System.Web.HttpUtility.HtmlDecode(html);
            HtmlDocument htmlDocument = new HtmlDocument();
            htmlDocument.LoadHtml(html);
            HtmlNode documentNode = htmlDocument.DocumentNode;
            string link = documentNode.SelectSingleNode("//div[@id=\"QK_nav\"]/ul/li[2]/a").Attributes[1].Value;
            string title = documentNode.SelectSingleNode("//span[@id=\"chTitle\"]").InnerText.Trim();
            // Cuts the link after the first ../ and places the rest under the KCMS base.
            link = link.Substring(link.IndexOf("../") + 3).Trim();
            link = "http://www.cnki.net/KCMS/" + link;
            // Posts empty username and password fields without following redirects, and gets back
            // a page whose body/h2/a link getForwardingUrl reads. The two GETs repeat this, each
            // taking the next link from the page before. The last GET sends the first forwarding
            // address as its Referer.
            html = clsHtmlOperation.postUrl(link, "username=&password=&iplogin=", ref cookies, false, DP_cnkiPostDeResult.url_defaultResult);
            string forwardingUrl = clsHtmlOperation.getForwardingUrl(html);
            html = clsHtmlOperation.getUrl(forwardingUrl, ref cookies, false, "", "");
            link = clsHtmlOperation.getForwardingUrl(html);
            html = clsHtmlOperation.getUrl(link, ref cookies, false, forwardingUrl, "");
            link = clsHtmlOperation.getForwardingUrl(html);
            // Saves the file under /data/cnki/ as the title plus .pdf, with characters not allowed
            // in file names replaced by underscores. The returned escaped name is what
            // getFileNameFromLink stores.
            return clsHtmlOperation.downFile(link, Server.MapPath("/data/cnki/"), title + ".pdf", ref cookies);
        }
        /// <summary>
        /// Returns nvcFileName from the first row whose nvcLink equals detailUrl, or null when
        /// there is none. CloseConnection makes closing the reader also close the connection.
        /// </summary>
        public string getLocalCopy(string detailUrl)
        {
            SqlConnection sqlConnection = SqlServerHelper.GetConnection();
            sqlConnection.Open();
            SqlCommand sqlCommand = new SqlCommand("select * from db_Cnki where nvcLink = @nvcLink", sqlConnection);
            sqlCommand.Parameters.AddWithValue("@nvcLink", detailUrl);
            SqlDataReader sqlDataReader = sqlCommand.ExecuteReader(System.Data.CommandBehavior.CloseConnection);
            string result;
            if (sqlDataReader.Read())
            {
                result = sqlDataReader["nvcFileName"].ToString();
            }
            else
            {
                result = null;
            }
            sqlDataReader.Close();
            return result;
        }
    }

}
