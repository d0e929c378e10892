/*
 * Exposes SOAP web methods that download pages from a campus notice site and a mobile news site,
 * parse them with HtmlAgilityPack, and return list or detail objects; it also declares plain data
 * classes for reservations, purchase history and fines. Each list method fetches one page by
 * number, finds the news rows at a fixed XPath and cuts fields out of each row's markup by
 * splitting strings. Each detail method takes an id or link from a list result and reads fixed
 * child nodes of the page. No state is shared between calls: every call makes its own request. The
 * campus methods call HttpWebRequest directly, while the social-news methods go through
 * clsHtmlOperation.getMethod.
 */
using System.Web.Services;
using Entity;
using System.Collections.Generic;
using System;
using HtmlAgilityPack;
using System.IO;
using System.Net;
using System.Text;

namespace mobileLibWebService
{
    /// 预约回执对象,包括书目地点,书在架数目,所在图书馆,预约排队总数.
    /// 
 public class bookReservationApplication
    {
        /// <summary>
        /// All receipt values are kept as strings, including counts such as canBorrowNum and
        /// waitNum and the isReservation flag, so callers must parse them to get numbers or
        /// booleans.
        /// </summary>
        public string indexNo { get; set; }
        public string storePlace { get; set; }
        public string canBorrowNum { get; set; }
        public string stayLibrary { get; set; }
        public string waitNum { get; set; }
        public string isReservation { get; set; }

    }
    /// <summary>
    /// 图书预约的相关信息
    /// </summary>
     public class bookReservation
    {
        public string marc_no { get; set; }
        public string bookNumber { get; set; }

        public string title { get; set; }

        public string author { get; set; }

        public string storePlace { get; set; }

        public string reservationDate { get; set; }

        public string returnDate { get; set; }

        public string takePlace { get; set; }
        public string status { get; set; }
        public string operateReservation { get; set; }
        //首期排队时间
        public string time { get; set; }
    }
     public class purchaseHistory
    {
        /// <summary>
        /// Unlike the other classes, these are public fields rather than properties; XmlSerializer
        /// writes both kinds, so they still appear in the SOAP reply.
        /// </summary>
        public string title;
        public string author;
        public string publicationInfo;
        public string purchaseDate;
        public string purchaseStatus;
    }
    public class bookFine
    {
        public string title { get; set; }

        public string returnDate { get; set; }
        /// 应交金额
        /// 
        public string payMoney { get; set; }
       
        public string status { get; set; }
    }
   
     [WebService(Namespace = "http://tempuri.org/")]
     [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
     [System.ComponentModel.ToolboxItem(false)]
     public class newsService : System.Web.Services.WebService
     {
        #region//图书馆新闻公告
         /// <summary>
         /// The page number goes straight into the query string with no range check, so a page the
         /// site does not have fails in parsing rather than returning an empty list.
         /// </summary>
         [WebMethod]
         public List<libNews> getLibNews(int page)
         {
             string uri = "http://notices.campus.example/more.asp?page="+page+"&sort=%BD%CC%D1%A7%D0%C5%CF%A2";
             CookieContainer myCookie = new CookieContainer();
             HttpWebRequest myRequest;
             HttpWebResponse myResponse;
             myRequest = (HttpWebRequest)WebRequest.Create(uri);
             myRequest.KeepAlive = true;
             myRequest.Method = "GET";
             myRequest.CookieContainer = myCookie;
             // With redirects off, a 3xx reply is read as if it were the page, and the XPath below
             // then finds nothing.
             myRequest.AllowAutoRedirect = false;
             myResponse = (HttpWebResponse)myRequest.GetResponse();
             // Encoding.Default is the server machine's ANSI code page on .NET Framework, so
             // titles decode correctly only when the site uses that same code page.
             StreamReader reader = new StreamReader(myResponse.GetResponseStream(), Encoding.Default);
             String Html = reader.ReadToEnd();
             HtmlDocument document = new HtmlDocument();
             document.LoadHtml(Html);
             // SelectNodes returns null when the absolute path does not match, so any change to
             // the page layout makes the [0] index throw NullReferenceException.
             HtmlNodeCollection nodes = document.DocumentNode.SelectNodes("/html[2]/body[1]/table[1]/tr[1]/td[2]/table[1]/tr[2]/td[1]/table[1]")[0].ChildNodes;
             List<libNews> it = new List<libNews>();
             for (int j = 0; j < nodes.Count; j++)
             {
                 // Child nodes alternate between whitespace text and table rows, so only odd
                 // indices are rows; with four children, indices 1 and 3 are read.
                 if (j % 2 == 1)
                 {
                     libNews news = new libNews();
                     // The fourth child of a row holds the link markup, followed by the bracketed
                     // date.
                     string getValue = nodes[j].ChildNodes[3].InnerHtml;
                     string[] getStr = getValue.Split('>');
                     // Splitting on '>' gives the opening tag, "Title</a" and "&nbsp;[X]"; the id
                     // is the fourth '='-separated piece of the tag once the trailing quote and "
                     // target" are removed, and Convert.ToInt32 throws FormatException if that
                     // piece is not a number.
                     news.id = Convert.ToInt32(getStr[0].Split('=')[3].Replace("\" target", ""));//去除指定字符
                     news.title = getStr[1].Replace("</a", "").Trim();
                     // "&nbsp;[X]" becomes "X".
                     news.pubdate = getStr[2].Replace("&nbsp;[", "").Replace("]", "");
                     it.Add(news);
                }
             }
             myResponse.Close();
             reader.Close();
             return it;
         }

         /// <summary>
         /// The id is one produced by getLibNews; the detail page is read from the first table
         /// under body.
         /// </summary>
         [WebMethod]
         public newsDetail getLibNewsDetail(int id)
         {
             string uri = "http://notices.campus.example/show.asp?id=" + id + "&sort=article";
             CookieContainer myCookie = new CookieContainer();
             HttpWebRequest myRequest;
             HttpWebResponse myResponse;
             myRequest = (HttpWebRequest)WebRequest.Create(uri);
             myRequest.KeepAlive = true;
             myRequest.Method = "GET";
             myRequest.CookieContainer = myCookie;
             myRequest.AllowAutoRedirect = false;
             myResponse = (HttpWebResponse)myRequest.GetResponse();
             StreamReader reader = new StreamReader(myResponse.GetResponseStream(), Encoding.Default);
             String Html = reader.ReadToEnd();
             HtmlDocument document = new HtmlDocument();
             document.LoadHtml(Html);
             HtmlNode node = document.DocumentNode.SelectNodes("/html[2]/body[1]/table[1]")[0];
             string Title = node.ChildNodes[3].InnerText;//标题
             // Splitting the sixth child's text on '\r' gives the view count at piece 1 and the
             // date at piece 2, so fewer than three pieces throws IndexOutOfRangeException.
             string pubdate = node.ChildNodes[5].InnerText.Split('\r')[2];//时间
             string pageView = node.ChildNodes[5].InnerText.Split('\r')[1];//浏览量
             // Only &nbsp; entities are stripped; any other entity text is left as it is.
             string content = node.ChildNodes[7].InnerText.Replace("&nbsp;", "");//内容
             newsDetail detail = new newsDetail();
             detail.title = Title;
             detail.pubdate = pubdate;
             detail.pageview = pageView;
             detail.content = content;

             myResponse.Close();
             reader.Close();
             return detail;
         }
         #endregion


         #region//校内新闻列表
         /// <summary>
         /// Same parsing as getLibNews with a different sort value, so both lists break together if
         /// the shared page layout changes.
         /// </summary>
         [WebMethod]
         public List<schoolNews> getSchoolNews(int page)
         {
             string uri = "http://notices.campus.example/more.asp?page="+page+"&sort=%BD%CC%CE%F1%CD%A8%D6%AA";
             CookieContainer myCookie = new CookieContainer();
             HttpWebRequest myRequest;
             HttpWebResponse myResponse;
             myRequest = (HttpWebRequest)WebRequest.Create(uri);
             myRequest.KeepAlive = true;
             myRequest.Method = "GET";
             myRequest.CookieContainer = myCookie;
             myRequest.AllowAutoRedirect = false;
             myResponse = (HttpWebResponse)myRequest.GetResponse();
             StreamReader reader = new StreamReader(myResponse.GetResponseStream(), Encoding.Default);
             String Html = reader.ReadToEnd();
             HtmlDocument document = new HtmlDocument();
             document.LoadHtml(Html);
             HtmlNodeCollection nodes = document.DocumentNode.SelectNodes("/html[2]/body[1]/table[1]/tr[1]/td[2]/table[1]/tr[2]/td[1]/table[1]")[0].ChildNodes;
             List<schoolNews> it = new List<schoolNews>();
             for (int j = 0; j < nodes.Count; j++)
             {
                 if (j % 2 == 1)
                 {
                     schoolNews news = new schoolNews();
                     string getValue = nodes[j].ChildNodes[3].InnerHtml;
                     string[] getStr = getValue.Split('>');
                     // Here the id is kept as the raw string, so a non-numeric id passes through
                     // instead of throwing.
                     news.id = getStr[0].Split('=')[3].Replace("\" target", "");
                     news.title = getStr[1].Replace("</a", "").Trim();
                     news.pubdate = getStr[2].Replace("&nbsp;[", "").Replace("]", "");
                     it.Add(news);
                 }
             }
             myResponse.Close();
             reader.Close();
             return it;
         }
         #endregion

         #region//校内新闻详情
         /// <summary>
         /// Reads the same page layout as getLibNewsDetail; the result type has no page-view field.
         /// </summary>
         [WebMethod]
         public schoolNewsDetail getSchoolNewsDetail(int id)
         {
             string uri = "http://notices.campus.example/show.asp?id=" + id + "&sort=article";
             CookieContainer myCookie = new CookieContainer();
             HttpWebRequest myRequest;
             HttpWebResponse myResponse;
             myRequest = (HttpWebRequest)WebRequest.Create(uri);
             myRequest.KeepAlive = true;
             myRequest.Method = "GET";
             myRequest.CookieContainer = myCookie;
             myRequest.AllowAutoRedirect = false;
             myResponse = (HttpWebResponse)myRequest.GetResponse();
             StreamReader reader = new StreamReader(myResponse.GetResponseStream(), Encoding.Default);
             String Html = reader.ReadToEnd();
             HtmlDocument document = new HtmlDocument();
             document.LoadHtml(Html);
             HtmlNode node = document.DocumentNode.SelectNodes("/html[2]/body[1]/table[1]")[0];
             string Title = node.ChildNodes[3].InnerText;//标题
             string pubdate = node.ChildNodes[5].InnerText.Split('\r')[2];//时间
             string pageView = node.ChildNodes[5].InnerText.Split('\r')[1];//浏览量
             string content = node.ChildNodes[7].InnerText.Replace("&nbsp;", "");//内容
             schoolNewsDetail detail = new schoolNewsDetail();
             detail.title = Title;
             detail.pubdate = pubdate;
             detail.content = content;
             myResponse.Close();
             reader.Close();
             return detail;
         }

         #endregion

         #region//社会新闻列表
         /// <summary>
         /// If no news blocks match, nodes is null and an empty list is returned instead of an
         /// error.
         /// </summary>
         [WebMethod]
         public List<socialNews> getSocialNews(int page)
         {
             List<socialNews> it = new List<socialNews>();
             string uri = "http://news.sina.cn/?cpage=" + page + "&sa=d1t110v414&vt=4";
             String Html = clsHtmlOperation.getMethod(uri, "", "");

             HtmlDocument document = new HtmlDocument();
             document.LoadHtml(Html);
             // Each dl is one item: dt holds the time, and dd holds the title and its anchor.
             HtmlNodeCollection nodes = document.DocumentNode.SelectNodes("//div[@data-sudaclick=\"block_news\"]/div/dl");  
             if (null != nodes)
             {
                 foreach (HtmlNode node in nodes)
                 {
                     
                     socialNews news = new socialNews();
                     // The first attribute of the anchor is taken as the link, so the markup must
                     // list href first; HtmlDecode turns "&amp;" into "&" so the link can be
                     // fetched directly.
                     news.link = node.SelectSingleNode("dd/a").Attributes[0].Value;
                     news.link=WebUtility.HtmlDecode(news.link);
                     // The title is the whole text of dd, including any text outside the anchor.
                     news.title = node.SelectSingleNode("dd").InnerText;
                     news.time = node.SelectSingleNode("dt").InnerText;
                     it.Add(news);
                 }
             }
             return it;
         }
         #endregion

         #region//社会新闻详情
         /// <summary>
         /// The url is normally a link returned by getSocialNews.
         /// </summary>
         [WebMethod]
         public socialNewsDetail getSocialNewsDetail(string url)
         {
             //只取新浪的新闻页
             Uri uri;
             // The url must be absolute, use http or https, and have a host that is exactly the
             // permitted domain or ends with "." plus it; a host that merely ends in the same
             // letters without the dot is rejected. A rejected url throws ArgumentException, which
             // reaches the client as a SOAP fault.
             if (url == null || !Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != "http" && uri.Scheme != "https")
                 || (uri.Host != "sina.cn" && !uri.Host.EndsWith(".sina.cn")))
             {
                 throw new ArgumentException("Invalid url.", "url");
             }
             string Html = clsHtmlOperation.getMethod(url, "", "");

             HtmlDocument document = new HtmlDocument();
             document.LoadHtml(Html);
             HtmlNode node = document.DocumentNode;
             socialNewsDetail detail = new socialNewsDetail();
             // SelectSingleNode returns null for a missing element, so a page without the expected
             // header makes InnerText throw NullReferenceException.
             detail.title = node.SelectSingleNode("//*[@id=\"artI\"]/div[1]/h2").InnerText;
             // text() picks only the text sitting directly inside p, which keeps the date apart
             // from the source held in the span.
             detail.pubdate = node.SelectSingleNode("//*[@id=\"artI\"]/div[1]/p/text()").InnerText;
             detail.source = node.SelectSingleNode("//*[@id=\"artI\"]/div[1]/p/span").InnerText;
             detail.content = node.SelectSingleNode("//*[@id=\"j_articleContent\"]").InnerText.Trim();

             return detail;
         }
         #endregion

     }
}
