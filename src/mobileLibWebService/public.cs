/*
 * Provides static helpers for the scraping services: HTTP GET and POST wrappers over
 * HttpWebRequest, cleanup of scraped text, and HtmlAgilityPack extraction. The wrappers carry
 * cookies in one of two ways. Some take a raw Cookie header string, as the service's search
 * methods do. Others share a CookieContainer passed by ref, so cookies set by one response reach
 * the next request, as in the service's download chain. CookieAwareWebClient carries such a
 * container into WebClient.DownloadFile, and DP_cnkiInfo only builds query addresses from a base
 * and a keyword.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Web;
using System.Web.Services;

namespace mobileLibWebService
{
    /// <summary>
    /// All members are static, and no state is kept between calls.
    /// </summary>
    public class clsHtmlOperation
    {
        /// <summary>
        /// Posts form data with the given Cookie header and returns the body decoded as UTF-8.
        /// Redirects are not followed, so for a 3xx response its own body is returned.
        /// </summary>
        public static string postMethod(string postData, string linkURL, string cookieStr)//POST请求页面数据
        {
            string Html = "";
            HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(linkURL);
            Request.Method = "POST";
            Request.ContentType = "application/x-www-form-urlencoded";
            // The body is encoded with Encoding.Default, the system code page, while the reply is
            // read as UTF-8, so non-ASCII form values depend on that code page.
            byte[] bytes = Encoding.Default.GetBytes(postData);
            Request.ContentLength = bytes.Length;
            Request.AllowAutoRedirect = false;
            // Headers.Add with one "Name:value" string splits at the colon, which sets the Cookie
            // header to cookieStr.
            Request.Headers.Add("Cookie:" + cookieStr);
            Request.KeepAlive = true;
            Stream stream = Request.GetRequestStream();
            stream.Write(bytes, 0, bytes.Length);
            stream.Close();

            HttpWebResponse ResPonse =(HttpWebResponse)Request.GetResponse();

            StreamReader sr = new StreamReader(ResPonse.GetResponseStream(), Encoding.UTF8);
            Html = sr.ReadToEnd();
            ResPonse.Close();
            sr.Close();
            return Html;
        } 

        /// <summary>
        /// Tracks cookies through cc and returns two strings. [0] is the Cookie header cc holds for
        /// the request URI afterwards, including cookies the response set. [1] is the response
        /// body.
        /// </summary>
        public static string[] postMethod(string postData, string linkURL, CookieContainer cc)
        {
            string[] strArray = new string[2];
            HttpWebRequest ohttp = (HttpWebRequest)WebRequest.Create(linkURL);
            ohttp.Method = "POST";
            ohttp.ContentType = "application/x-www-form-urlencoded";
            byte[] bytes = Encoding.Default.GetBytes(postData);
            ohttp.ContentLength = bytes.Length;
            ohttp.AllowAutoRedirect = false;
            ohttp.CookieContainer = cc;
            ohttp.KeepAlive = true;
            Stream stream = ohttp.GetRequestStream();
            stream.Write(bytes, 0, bytes.Length);
            stream.Close();
            HttpWebResponse ResPonse =(HttpWebResponse)ohttp.GetResponse();
            ResPonse.Cookies = ohttp.CookieContainer.GetCookies(ohttp.RequestUri);
            strArray[0] = ohttp.CookieContainer.GetCookieHeader(ohttp.RequestUri);
            StreamReader sr = new StreamReader(ResPonse.GetResponseStream(), Encoding.UTF8);
			strArray[1] = sr.ReadToEnd();
            sr.Close();
			ResPonse.Close();
			return strArray;
		}

		/// <summary>
		/// Sends a GET with a raw Cookie header and an optional Referer, follows redirects by
		/// default, and reads the body as UTF-8. The service uses it for result and detail pages.
		/// </summary>
		public static string getMethod(string linkURL, string cookieStr, string referer = "")
		{
			string Html = "";
			HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(linkURL);
			Request.Method = "GET";
			Request.Headers.Add("Cookie:" + cookieStr);
			Request.KeepAlive = true;
			Request.Referer = referer;
			HttpWebResponse ResPonse = (HttpWebResponse)Request.GetResponse();
			StreamReader sr = new StreamReader(ResPonse.GetResponseStream(), Encoding.UTF8);
			Html = sr.ReadToEnd();
			ResPonse.Close();
            sr.Close();
            return Html;
		}

		/// <summary>
		/// Reads the whole body in 1024-byte chunks into memory and decodes it with
		/// Encoding.Default instead of UTF-8. Redirects are not followed.
		/// </summary>
		public static string getMethodDecode(string linkURL, string cookieStr)
		{
			string Html = "";
			HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(linkURL);
			Request.Method = "GET";
			Request.AllowAutoRedirect = false;
			Request.Headers.Add("Cookie:" + cookieStr);
			Request.KeepAlive = true;
			try
			{
				using (var response = Request.GetResponse())
				{
					Stream myResponseStream = response.GetResponseStream();

					//string 循环读出
					byte[] myDataBuffer = new byte[1024];
					int myReadCount = 0;
					MemoryStream myData = new MemoryStream();
					while ((myReadCount = myResponseStream.Read(myDataBuffer, 0, myDataBuffer.Length)) > 0)
					{
						myData.Write(myDataBuffer, 0, myReadCount);
					}
					Html = Encoding.Default.GetString(myData.ToArray());
				}
				
			}
			catch (Exception err)
			{
				throw err;
			}
			return Html;
		}

        /// <summary>
        /// Returns the Cookie header that a fresh container holds for linkURL after the response,
        /// not the page body. The result is an empty string when the response set no cookies for
        /// that URI.
        /// </summary>
        public static string getMethod(string linkURL)
        {
            HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(linkURL);
            Request.CookieContainer = new CookieContainer();
            Stream strem = Request.GetResponse().GetResponseStream();
            string cookieStr = Request.CookieContainer.GetCookieHeader(Request.RequestUri);
            strem.Close();
            return cookieStr;
        }

		/// <summary>
		/// Like the cookie-collecting overload, but sends cookieStr as a Cookie header and does not
		/// follow redirects, so cookies set by a 3xx response itself are captured.
		/// </summary>
		public static string getMethodByCookies(string linkURL, string cookieStr)
		{
			HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(linkURL);
			Request.Method = "GET";
			Request.AllowAutoRedirect = false;
			Request.Headers.Add("Cookie:" + cookieStr);
			Request.KeepAlive = true;
			Request.CookieContainer = new CookieContainer();
			Stream strem = Request.GetResponse().GetResponseStream();
			string cookieStr1 = Request.CookieContainer.GetCookieHeader(Request.RequestUri);
			strem.Close();
			return cookieStr1;
		}

		//获取重定向请求时需要的cookie，即原路返回页面时的cookie
		public static string getResponseCookie(string linkURL, string cookieStr0)
        {
            // Builds "name=value; " pairs from each response cookie with a non-empty value. For
            // cookies a=1, b empty and c=3 the result is "a=1; c=3". Setting a CookieContainer is
            // what makes Response.Cookies get filled.
            HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(linkURL);
            Request.Headers.Add("Cookie:" + cookieStr0);
            Request.CookieContainer = new CookieContainer();
            HttpWebResponse Response = (HttpWebResponse)Request.GetResponse();
            string cookieStr = "";
            foreach (Cookie ck in Response.Cookies)
            {
                if (ck.Value != "")
                {
                    cookieStr += ck.Name + "=" + ck.Value + "; ";
                }
            }
            Response.Close();
            if (cookieStr != "")
            {
                // Removing at the last "; " drops only the final separator. When no cookie had a
                // value, the string stays empty.
                cookieStr = cookieStr.Remove(cookieStr.LastIndexOf("; "));
            }
            return cookieStr;
        }

        //取截取字符串中间的字符串
        public static string ExtractStr(string str, string prefix, string suffix)
        {
            // Returns str unchanged when either marker is missing. Otherwise it returns the text
            // after the first prefix up to the next suffix. Example: ExtractStr("f('abc')", "f('",
            // "')") skips three characters to "abc')" and cuts at index 3, giving abc.
            if((str.IndexOf(prefix)==-1)||(str.IndexOf(suffix)==-1))
            {
                return str;
            }
            str = str.Substring(str.IndexOf(prefix) + prefix.Length);
            str = str.Remove(str.IndexOf(suffix));
            return str;
        }

        //去掉所有html tag
        public static string StripHTML(string htmlString)
        {
            // The lazy match from < to the nearest >, across newlines, removes each tag and keeps
            // the text between tags.
            string pattern = @"<(.|\n)*?>";
            return Regex.Replace(htmlString, pattern, string.Empty);
        }

        //自动将一个GB2312编码转化为UTF8编码并存入到另一个字符串中
        public static string GB_2_UTF(string GBInfo)
        {
            // Encodes the string as GB2312 bytes, converts them to UTF-8 bytes and decodes those
            // again. Characters GB2312 can encode come back unchanged, and others come back as the
            // encoder's replacement.
            Encoding GB = Encoding.GetEncoding("gb2312");
            Encoding UTF = Encoding.GetEncoding("UTF-8");
            byte[] GBBytes = GB.GetBytes(GBInfo);
            byte[] UTFBytes = Encoding.Convert(GB, UTF, GBBytes);
            char[] UTFChars = new char[UTF.GetCharCount(UTFBytes, 0, UTFBytes.Length)];
            UTF.GetChars(UTFBytes, 0, UTFBytes.Length, UTFChars, 0);
            string UTFInfo = new string(UTFChars);
            return UTFInfo;
        }

        //GBK编码读取页面
        public static string getMethodGBK(string linkURL)
        {
            // Sends a GET without cookies or redirects and decodes the body as GB2312.
            string Html = "";
            HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(linkURL);
            Request.Method = "GET";
            Request.AllowAutoRedirect = false;
            Request.KeepAlive = true;
            HttpWebResponse ResPonse = (HttpWebResponse)Request.GetResponse();
            Encoding encode = Encoding.GetEncoding("GB2312");
            StreamReader sr = new StreamReader(ResPonse.GetResponseStream(), encode);
            Html = sr.ReadToEnd();
            ResPonse.Close();
            sr.Close();
            return Html;
        }
        //POST请求页面数据
        #region postMethod
        /// <summary>
        /// 发送http post 请求
        /// </summary>
        /// <param name="postdata">传入参数格式为“uname=testname&passwd=1234”</param>
        /// <returns>返回服务器相应的结果</returns>
        public static string postMethod(string url, string postdata)
        {
            // postdata is encoded as ASCII, so it must already be URL-encoded; any other character
            // is sent as '?'. No cookies are sent, and the reply is read with StreamReader's
            // default UTF-8 handling.
            HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(url);
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] data = encoding.GetBytes(postdata);

            //声明方法为“POST”

            webrequest.Method = "POST";

            //声明传送的文件类型

            webrequest.ContentType = "application/x-www-form-urlencoded";

            //声明传入url的长度

            webrequest.ContentLength = data.Length;



            //建立输入流

            using (Stream stream = webrequest.GetRequestStream())
            {
                //将POST参数写入输入流

                stream.Write(data, 0, data.Length);
            }

            //实例化一个Httpresponse对象等于应答后的webrequset

            HttpWebResponse webresponse = (HttpWebResponse)webrequest.GetResponse();

            //将信息读入streamreader对象

            string respStr = new System.IO.StreamReader(webresponse.GetResponseStream()).ReadToEnd();
            webresponse.Close();

            return respStr;

        }


        /// <summary>
        /// 发送http post 请求
        /// </summary>
        /// <param name="postdata">传入参数格式为“uname=testname&passwd=1234”</param>
        /// <returns>返回服务器相应的结果</returns>
        public static string postMethodGBK(string url, string postdata,string cookieStr)
        {
            // Works like the plain overload, but sends cookieStr as the Cookie header and decodes
            // the reply as GB2312.
            HttpWebRequest webrequest = (HttpWebRequest)WebRequest.Create(url);
            ASCIIEncoding encoding = new ASCIIEncoding();
            byte[] data = encoding.GetBytes(postdata);

            //声明方法为“POST”

            webrequest.Method = "POST";

            //声明传送的文件类型

            webrequest.ContentType = "application/x-www-form-urlencoded";

            //声明传入url的长度

            webrequest.ContentLength = data.Length;
            webrequest.Headers.Add("Cookie:" + cookieStr);

            //建立输入流

            using (Stream stream = webrequest.GetRequestStream())
            {
                //将POST参数写入输入流

                stream.Write(data, 0, data.Length);
            }

            //实例化一个Httpresponse对象等于应答后的webrequset

            HttpWebResponse webresponse = (HttpWebResponse)webrequest.GetResponse();

			//将信息读入streamreader对象
			Encoding encode = Encoding.GetEncoding("GB2312");
			string respStr = new System.IO.StreamReader(webresponse.GetResponseStream(), encode).ReadToEnd();
            webresponse.Close();

            return respStr;

        }


        #endregion
        
        #region 移除html tag
        /// <summary>
        /// 移除html注释
        /// </summary>
        /// <param name="input"></param>
        /// <returns></returns>
        public static string RemoveHTMLComments(string input)
        {
            // Splits on <!--, then drops each piece's text up to and including its first --> and
            // keeps pieces without --> whole. Kept pieces are trimmed and joined with no
            // separator, so "a <!--x--> b" splits into "a " and "x--> b" and becomes "ab".
            string result = string.Empty;
            string[] arrComments = System.Text.RegularExpressions.Regex.Split(input, "<!--");
            //先通过<!--将input分割为数组
            foreach (string comment in arrComments)
            {
                //看该节有没有-->，如：a-->b，没有的话则为该节为<!--开头仅是个注释，直接略过
                string stage = string.Empty;
                if (!comment.Contains("-->"))
                {
                    stage = comment;
                }
                else
                {
                    //将该节-->及以前的内容都略过,只添加--->及以后的内容
                    stage = comment.Substring(comment.IndexOf("-->") + 3);
                }
                if (stage.Trim() != string.Empty)
                {
                    result = result + stage.Trim();
                }
            }
            return result;
        }
        #endregion

        #region 清理文件名

        /// <summary>
        /// Replaces each character listed by Path.GetInvalidFileNameChars with an underscore, so a
        /// title a/b becomes a_b. null is returned as null.
        /// </summary>
        public static string escapeFileName(string fileName)
        {
            if (fileName == null)
                return null;
            foreach (var c in System.IO.Path.GetInvalidFileNameChars())
            {
                fileName = fileName.Replace(c, '_');
            }
            return fileName;
        }

        #endregion

        #region 进行http相应，获取urlCode

        /// <summary>
        /// Sends a GET that shares the caller's CookieContainer, so cookies set here are there for
        /// the next call. UserAgent is set only when UA is non-empty, and the body is read as UTF-8
        /// by default.
        /// </summary>
        public static string getUrl(string url, ref CookieContainer cookies, bool allowRedirect = true, string referer = "", string UA = "")
        {
            HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(url);
            Request.AllowAutoRedirect = allowRedirect;
            Request.Referer = referer;
            Request.CookieContainer = cookies;
            if(UA != "")
            {
                Request.UserAgent = UA;
            }
            HttpWebResponse Response = (HttpWebResponse)Request.GetResponse();
            StreamReader sr = new StreamReader(Response.GetResponseStream());
            string result = sr.ReadToEnd();
            Response.Close();
            sr.Close();
            return result;
        }

        #endregion

        #region get getForwardingLocation

        /// <summary>
        /// Requests url without following redirects and returns the response's Location header, or
        /// null when the header is absent.
        /// </summary>
        public static string getForwardingLocation(string url, ref CookieContainer cookies, string referer = "", string UA = "")
        {
            HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(url);
            Request.AllowAutoRedirect = false;
            Request.Referer = referer;
            Request.CookieContainer = cookies;
            if (UA != "")
            {
                Request.UserAgent = UA;
            }
            HttpWebResponse Response = (HttpWebResponse)Request.GetResponse();
            Response.Close();
            return Response.Headers["Location"];
        }

        #endregion

        #region post表单并获取html

        /// <summary>
        /// Sends a form POST with the caller's cookie container, encodes postdata with
        /// Encoding.Default and returns the body. With allowRedirect false, a 3xx page comes back
        /// as is, and the service's download chain reads the next link from it.
        /// </summary>
        public static string postUrl(string url, string postdata, ref CookieContainer cookies, bool allowRedirect = true, string referer = "")
        {
            HttpWebRequest Request = (HttpWebRequest)WebRequest.Create(url);
            Request.Method = "POST";
            Request.AllowAutoRedirect = allowRedirect;
            Request.Referer = referer;
            Request.KeepAlive = true;
            byte[] bytes = Encoding.Default.GetBytes(postdata);
            Request.ContentType = "application/x-www-form-urlencoded";
            Request.ContentLength = bytes.Length;
            Request.CookieContainer = cookies;
            using (Stream stream = Request.GetRequestStream())
            {
                stream.Write(bytes, 0, bytes.Length);
            }
            HttpWebResponse ResPonse = (HttpWebResponse)Request.GetResponse();
            StreamReader sr = new StreamReader(ResPonse.GetResponseStream());
            string result = sr.ReadToEnd();
            ResPonse.Close();
            sr.Close();
            return result;
        }

        #endregion

        #region 拼接站内地址

        //path须为以/开头的站内路径，不能改变站点地址
        public static string buildSiteUrl(string site, string path)
        {
            // Joins site and path and accepts the result only if path starts with /, the whole
            // string parses as an absolute URI, and its authority equals that of site; otherwise
            // ArgumentException names path.
            string full = site + path;
            Uri uri;
            if (path == null || !path.StartsWith("/")
                || !Uri.TryCreate(full, UriKind.Absolute, out uri)
                || uri.Authority != new Uri(site).Authority)
            {
                throw new ArgumentException("Invalid path.", "path");
            }
            return full;
        }

        #endregion

        #region 使用webclient 进行文件下载
        /// <summary>
        /// 使用webclient 进行文件下载 
        /// </summary>
        /// <param name="url">url</param>
        /// <param name="path">保存路径</param>
        /// <param name="fileName">文件名称</param>
        public static string downFile(string url, string path, string fileName, ref CookieContainer cookies)
        {
            // Downloads url to path + fileName through a client that sends the caller's cookies.
            // path must end with a separator, since the two are joined by plain concatenation. The
            // returned name is the escaped one, which may differ from the name passed in.
            using (CookieAwareWebClient webclient = new CookieAwareWebClient(cookies))
            {
                fileName = escapeFileName(fileName);
                // A fixed browser User-Agent and Accept header go on the download request.
                webclient.Headers.Add(HttpRequestHeader.UserAgent, @"Mozilla/5.0 (Windows NT 5.2; rv:22.0) Gecko/20100101 Firefox/22.0");
				webclient.Headers["Accept"] = @"/";
                webclient.DownloadFile(url, path + fileName);
                return fileName;
            }
        }
        #endregion

        #region 从html里面抽取出重定向的url

        /// <summary>
        /// Expects a page whose body has an h2 holding a link, and returns that link's href with
        /// entities decoded, so &amp;amp; becomes &amp;.
        /// </summary>
        public static string getForwardingUrl(string content)
        {
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(content);
            string url = doc.DocumentNode.SelectSingleNode("//body/h2/a").Attributes["href"].Value;
            url = System.Web.HttpUtility.HtmlDecode(url);
            return url;
        }

        #endregion

        #region url内保留非机构编码内容,转为UTF-8编码

        /// <summary>
        /// Encodes each character on its own with HttpUtility.UrlEncode (UTF-8) and upper-cases the
        /// result; characters that encode to a single character are kept as they are. So é becomes
        /// %C3%A9, while a space, which encodes to +, stays a space.
        /// </summary>
        public static string UrlEncode(string str)
        {
            StringBuilder result = new StringBuilder();
            foreach (char ch in str)
            {
                if (HttpUtility.UrlEncode(ch.ToString()).Length > 1)
                {
                    result.Append(HttpUtility.UrlEncode(ch.ToString()).ToUpper());
                }
                else
                {
                    result.Append(ch);
                }
            }
            return result.ToString();
        }

        #endregion

        #region 去掉两端空白，并连续空格缩减为1个，多个回车缩减为1个

        public static string StripSpace(string src)
        {
            // Turns tabs and full-width spaces into spaces and \r into \n, collapses runs of
            // spaces and of newlines to one, and trims both ends. Example: a\r\n\tb gives a\r\n b,
            // then a\n\n b, then a\n b.
            string result = System.Text.RegularExpressions.Regex.Replace(src, "(\t|　)", " ");
            result = System.Text.RegularExpressions.Regex.Replace(result, "\r", "\n");//将所有回车变为\n
            result = System.Text.RegularExpressions.Regex.Replace(result, "( ){2,}", " ");//将多个连续空格变为一个空格
            result = System.Text.RegularExpressions.Regex.Replace(result, "(\n){2,}", "\n");//将多个回车变为1个回车
            result = result.Trim();//去掉前后空白
            return result;
        }

        /// <summary>
        /// Replaces \r and \n separately, so a \r\n pair leaves two spaces.
        /// </summary>
        public static string StripReturn(string src)
        {
            string result = System.Text.RegularExpressions.Regex.Replace(src, "(\r|\n)", " ");//将所有回车变为空格
            return result;
        }

        #endregion

        #region 去掉所有空白

        /// <summary>
        /// Removes only ordinary spaces. Tabs, newlines and full-width spaces inside the text
        /// remain, and Trim then clears whitespace at the ends.
        /// </summary>
        public static string RemoveSpace(string src)
        {
            string result = src.Replace(" ", "");
            result = result.Trim();
            return result;
        }

        #endregion

        #region 提取文本

        /// <summary>
        /// Returns null when xpath matches nothing. Otherwise it takes the node's InnerText with
        /// entities decoded, then optionally flattens it to one line, collapses whitespace and
        /// removes spaces, in that order, and trims the result.
        /// </summary>
        public static string ExtractTextFromNode(HtmlNode node, string xpath, bool singleLine = true, bool stripSpace = false, bool removeSpace = false)
        {
            HtmlNode targetNode = node.SelectSingleNode(xpath);
            if (targetNode != null)
            {
                string result = targetNode.InnerText;
                result = System.Net.WebUtility.HtmlDecode(result);
                if (singleLine)
                {
                    result = StripReturn(result);
                }
                if (stripSpace)
                {
                    result = StripSpace(result);
                }
                if (removeSpace)
                {
                    result = RemoveSpace(result);
                }
                return result.Trim();
            }
            return null;
        }

        #endregion

        #region 提取链接

        /// <summary>
        /// Returns the href of the first node matching xpath, or null when none matches. The
        /// matched node must carry an href attribute.
        /// </summary>
        public static string ExtractHrefFromNode(HtmlNode node, string xpath)
        {
            HtmlNode targetNode = node.SelectSingleNode(xpath);
            if (targetNode != null)
            {
                return targetNode.Attributes["href"].Value;
            }
            return null;
        }

        #endregion
    }

    #region COOKIE AWARE WEB CLIENT

    /// <summary>
    /// Attaches one CookieContainer to every request this WebClient makes. Cookies gathered by
    /// earlier HttpWebRequest calls are sent with the download, and cookies set during it land in
    /// the same container.
    /// </summary>
    public class CookieAwareWebClient : WebClient
    {
        public CookieContainer CookieContainer { get; set; }
        public Uri Uri { get; set; }

        public CookieAwareWebClient()
            : this(new CookieContainer())
        { }

        public CookieAwareWebClient(CookieContainer cookies)
        {
            this.CookieContainer = cookies;
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            var request = base.GetWebRequest(address);
            if (request is HttpWebRequest)
            {
                (request as HttpWebRequest).CookieContainer = CookieContainer;
            }
			HttpWebRequest httpWebRequest = (HttpWebRequest)request;
			// Responses compressed with gzip or deflate are decompressed before they are handed
			// back to WebClient.
			httpWebRequest.AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate;
			return httpWebRequest;
        }

        protected override WebResponse GetWebResponse(WebRequest request)
        {
            WebResponse response = base.GetWebResponse(request);
            return response;
        }
    }

    #endregion

    /// <summary>
    /// Only builds query addresses, and no request is sent.
    /// </summary>
    public class DP_cnkiInfo
    {

        #region 通过重定向内容得到知网查询内容,1

        /// <summary>
        /// Base of the result-page address; SearchMainGetStr appends the page name and the keyword.
        /// </summary>
        public static string url_cnkiSearch = "http://epub.cnki.net/kns/brief/brief.aspx?pagename=";

        /// <summary>
        /// Places returnUrl right after pagename= and appends the keyword URL-encoded as UTF-8.
        /// </summary>
        public static string SearchMainGetStr(string returnUrl, string keyWork)
        {
            string Url_SearchNum = url_cnkiSearch + returnUrl + "&t=1364179825744C&S=1&keyValue=" + HttpUtility.UrlEncode(keyWork, System.Text.Encoding.GetEncoding("UTF-8"));
            return Url_SearchNum;
        }

        #endregion

        #region 通过重定向得到更过图书，即search后获得

        /// <summary>
        /// Builds a catalogue search address with 20 records per page. page and totalNum are
        /// inserted as given, and the keyword is URL-encoded as UTF-8.
        /// </summary>
        public static string MoreBookGetStr(string keyWork, string page, string totalNum)
        {
            string MoreBookGet = "http://opac.library.example:8088/opac/openlink.php?dept=ALL&title=" + HttpUtility.UrlEncode(keyWork, System.Text.Encoding.GetEncoding("UTF-8")) + "&doctype=ALL&lang_code=ALL&match_flag=forward&displaypg=20&showmode=list&orderby=DESC&sort=CATA_DATE&onlylendable=no&count=" + totalNum + "&with_ebook=&page=" + page;
            return MoreBookGet;
        }
        #endregion
    }
}
