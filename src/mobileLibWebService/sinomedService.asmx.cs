/*
 * Searches SinoMed, turns its result tables into sinomedPaper objects, and keeps a local PDF copy
 * of a paper on demand. Searches and downloads each open a fresh site session through getCookie,
 * then fetch or post through clsHtmlOperation. parseResult packs each paper's document id and
 * URL-encoded title into a downId form string. getTextFromLink and getLocalDownLink take that
 * string back, and getFileNameFromLink uses its id part as the db_Sinomed key. When getLocalCopy
 * finds no row, it downloads through downFile into /data/sinomed/ and inserts one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.Services;
using HtmlAgilityPack;
using Entity;
using System.Net;
using System.IO;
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
    public class sinomedService : System.Web.Services.WebService
    {
        /// <summary>
        /// Sends one GET of the cross-database search URL with an empty CookieContainer and
        /// discards the body. It returns the Cookie header the container now holds for that URI,
        /// such as a session id the site set, and callers send that string on later requests.
        /// </summary>
        public string getCookie(string keyword)
        {
            string url = "http://www.sinomed.ac.cn/crossSearch.do?change=true&searchword=" + HttpUtility.UrlEncode(keyword) +
            "&x=20&y=7&dbs=zh&dbs=kp&dbs=lw&dbs=en&dbs=wj&dbs=hy";
            HttpWebRequest req = (HttpWebRequest)HttpWebRequest.Create(url);
            req.CookieContainer = new CookieContainer();
            req.GetResponse().Close();
            return req.CookieContainer.GetCookieHeader(req.RequestUri);
        }

        /// <summary>
        /// Result tables come in pairs. An even index starts a new paper with its title and the
        /// onclick text of its download image, and the next odd index adds author, institute and
        /// source and appends the paper. A null list gives an empty list, and a final table with no
        /// partner is never added. The first table keeps its title in row 1 and later even tables
        /// keep it in row 2, hence the two branches.
        /// </summary>
        public List<sinomedPaper> parseResult(HtmlNodeCollection list)
        {
            List<sinomedPaper> papers = new List<sinomedPaper>();
            sinomedPaper paper = new sinomedPaper();
            for (int i = 0; list != null && i < list.Count; i++)
            {
                if (i % 2 == 0)
                {
                    paper = new sinomedPaper();
                    if (i == 0)
                    {
                        paper.title = clsHtmlOperation.ExtractTextFromNode(list[i], "tr[1]/td[3]/span", true, false, false);
                        HtmlNode imgNode = list[i].SelectSingleNode("tr[1]/td[3]/span/span/a/img");
                        paper.downId = imgNode.Attributes["onclick"].Value;
                        
                    }
                    else
                    {
                        paper.title = clsHtmlOperation.ExtractTextFromNode(list[i], "tr[2]/td[3]/span", true, false, false);
                        HtmlNode imgNode = list[i].SelectSingleNode("tr[2]/td[3]/span/span/a/img");
                        paper.downId = imgNode.Attributes["onclick"].Value;
                    }
                }
                else
                {
                    // Keeps only the text between toGetZHOriginal(" and ", "zh" in the onclick
                    // value, then rebuilds downId as a form body. For example, id 123 and title
                    // Foo give id=123&ti=Foo&db=zh_pdf. downFile posts this string as it is, and
                    // the database methods read id= and ti= back from it.
                    paper.downId = clsHtmlOperation.ExtractStr(paper.downId, "toGetZHOriginal(\"", "\", \"zh\"");
                    paper.downId = "id=" + paper.downId + "&ti=" + HttpUtility.UrlEncode(paper.title) + "&db=zh_pdf";
                    paper.author = clsHtmlOperation.ExtractTextFromNode(list[i], "tr[2]/td[2]/span", true, true, false);
                    paper.institute = clsHtmlOperation.ExtractTextFromNode(list[i], "tr[3]/td[2]/span", true, true, false);
                    paper.source = clsHtmlOperation.ExtractTextFromNode(list[i], "tr[4]/td[2]/span", true, true, false);
                    papers.Add(paper);
                }
                
            }
            return papers;

        }

        [WebMethod]
        public List<sinomedPaper> searchSinomed(string keyword)
        {
            string url = "http://www.sinomed.ac.cn/crossSearch.do?change=true&searchword=" + HttpUtility.UrlEncode(keyword) +
            "&x=20&y=7&dbs=zh&dbs=kp&dbs=lw&dbs=en&dbs=wj&dbs=hy";
            // getCookie runs this same search once only to collect the session cookie; the request
            // below carries it, and its body is the one parsed.
            string cookie = getCookie(keyword);
            string html = clsHtmlOperation.getMethod(url, cookie, "");
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);
            // SelectNodes returns null when no record tables match, and parseResult turns that
            // into an empty list.
            HtmlNodeCollection papers = doc.DocumentNode.SelectNodes("//div[@class=\"recoreddiv\"]/table");
            return parseResult(papers);
        }

        /// <summary>
        /// Pages by replaying the site's stored query under one session cookie. It loads the first
        /// results page, reads the query kept in the statSql input, and posts it back with the
        /// wanted pageNo and a page size of 20.
        /// </summary>
        [WebMethod]
        public List<sinomedPaper> searchMoreSinomed(string keyword, int page)
        {
            string cookie = getCookie(keyword);
            string url = "http://www.sinomed.ac.cn/crossSearch.do?change=true&searchword=" + HttpUtility.UrlEncode(keyword)
            + "&x=20&y=7&dbs=zh&dbs=kp&dbs=lw&dbs=en&dbs=wj&dbs=hy";
            string html = clsHtmlOperation.getMethod(url, cookie, "");
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);

            // Reads the fourth attribute (index 3) of the statSql input by position, so this
            // depends on attribute order in the markup. The value is HTML-decoded, then
            // URL-encoded, so it fits inside the sql=( ) form field.
            string search = doc.DocumentNode.SelectSingleNode("//input[@id=\"statSql\"]").Attributes[3].Value;
            search = HttpUtility.HtmlDecode(search);

            search = HttpUtility.UrlEncode(search);
            url = "http://www.sinomed.ac.cn/crossSearch.do";
            string postPara = "sql=(" + search + ")&dbs=zh,kp,lw&db=zh&pageNo=" + page + "&pageSize=20&ajax=items&searchword=&cmode=tl&orderBy=LIFO&flag=true&selected=undefined";
            html = clsHtmlOperation.postMethod(postPara, url, cookie);
            doc.LoadHtml(html);
            
            HtmlNodeCollection papers = doc.DocumentNode.SelectNodes("//div[@class=\"recoreddiv\"]/table");


            return parseResult(papers);
        }

        [WebMethod]
        public string getTextFromLink(string downId)
        {
            string fileName = getFileNameFromLink(downId);

            PDDocument doc = PDDocument.load(Server.MapPath("/data/sinomed/" + fileName));
            PDFTextStripper stripper = new PDFTextStripper();
            string strText = stripper.getText(doc);
            doc.close();
            
            return strText;
        }

        [WebMethod]
        public string getLocalDownLink(string downId)
        {
            string filename = getFileNameFromLink(downId);
            // Builds an absolute link from the current request's host and port, so the client
            // fetches the copy from this server rather than from SinoMed.
            return "http://" + HttpContext.Current.Request.Url.Authority + "/data/sinomed/" + filename;
        }

       
        //根据链接地址获取文件，返回本地文件名
        public string getFileNameFromLink(string downId)
        {
            // getLocalCopy returns null only when db_Sinomed has no row for this id, and that case
            // alone triggers a download and an insert.
            string filename = getLocalCopy(downId);
            if (filename == null) 
            {
                filename = downFile(downId);
                
                //插入数据库
                
                string link = clsHtmlOperation.ExtractStr(downId, "id=", "&");
                // Both values are cut from downId as sent, so the stored title is still
                // URL-encoded; downFile decodes it for the file name.
                string title = clsHtmlOperation.ExtractStr(downId, "ti=", "&");
                SqlConnection conn = SqlServerHelper.GetConnection();
                string strSql = "insert into [db_Sinomed] ( nvcPaperTitle, nvcLink, nvcFileName, dtmDownloadTime) " +
                    "values  (@nvcPaperTitle, @nvcLink, @nvcFileName, @dtmDownloadTime )";
                SqlServerHelper.ExecuteNonQuery(conn, CommandType.Text, strSql,
                    SqlServerHelper.CreateInputParameter("@nvcPaperTitle", SqlDbType.NVarChar, 100, title),
                    SqlServerHelper.CreateInputParameter("@nvcLink", SqlDbType.NVarChar, 200, link),
                    SqlServerHelper.CreateInputParameter("@nvcFileName", SqlDbType.NVarChar, 100, filename),
                    SqlServerHelper.CreateInputParameter("@dtmDownloadTime", SqlDbType.DateTime, DateTime.Now));
            }
            return filename;
        }

        /// <summary>
        /// Posts downId to the pdfLink endpoint, takes the href of the anchor in the reply, and
        /// saves that target under /data/sinomed/ as the decoded title plus .pdf after
        /// escapeFileName. The cookie comes from a fixed search for brain, which serves only to
        /// open a session. Only the file name is returned, and callers join it to the folder.
        /// </summary>
        public string downFile(string downId)
        {
            string url = "http://www.sinomed.ac.cn/zh/relatedLink.do?method=pdfLink";
            string title = clsHtmlOperation.ExtractStr(downId, "ti=", "&");
            title = HttpUtility.UrlDecode(title);
            string cookie = getCookie("brain");
            string relhtml = clsHtmlOperation.postMethod(downId, url, cookie);
            HtmlDocument relDoc = new HtmlDocument();
            relDoc.LoadHtml(relhtml);

            // The path "a" has no //, so it is read relative to the document node and needs an
            // anchor at the top level of the reply.
            string downurl = relDoc.DocumentNode.SelectSingleNode("a").Attributes["href"].Value;

            string downPath = Server.MapPath("/data/sinomed/");
            string filename = title + ".pdf";
            filename = clsHtmlOperation.escapeFileName(filename);
            

            using (WebClient client = new WebClient())
            {
                Stream stream = client.OpenRead(downurl);
                client.DownloadFile(downurl, downPath + filename);
                stream.Close();
                return filename;
            }
        }

        //获取本地拷贝，存在的话返回文件名，不存在的话返回null
        public string getLocalCopy(string downId)
        {
            //首先查询数据库里面是否已经存在，如果存在的话直接返回
            string link = clsHtmlOperation.ExtractStr(downId, "id=", "&");
            SqlConnection conn = SqlServerHelper.GetConnection();
            conn.Open();
            SqlCommand comm = new SqlCommand("select * from db_Sinomed where nvcLink = @nvcLink", conn);
            comm.Parameters.AddWithValue("@nvcLink", link);
            // The link column is matched against the id alone, the text between id= and the next
            // &. CommandBehavior.CloseConnection closes the connection when the reader is
            // disposed, including on the early return.
            using (SqlDataReader dr = comm.ExecuteReader(CommandBehavior.CloseConnection))
            {
                if (dr.Read())
                {
                    return dr["nvcFileName"].ToString();
                }
            }

            return null;
        }

    }
}
