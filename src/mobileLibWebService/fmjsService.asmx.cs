/*
 * Provides two SOAP web methods over an internal journal search site. searchFmjs posts a title
 * search and scrapes each result row into an fmjsJournal, whose id is built from attributes of a
 * link in that row. getFmjsDetail posts such an id and fills the address, issn and summary fields
 * from three table rows of the reply. Before posting, searchFmjs calls getLoginCookie, which
 * requests the site root and reshapes its Set-Cookie header into a cookie value; getFmjsDetail
 * sends no cookie. All parsing relies on fixed XPath positions in the returned markup.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using DBHelper;
using HtmlAgilityPack;
using Entity;
using System.Data.SqlClient;
using System.Net;
using System.IO;
using System.Net.Mail;
using DAL;
using System.ComponentModel;

namespace mobileLibWebService
{
    /// <summary>
    /// fmjsService 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    // 若要允许使用 ASP.NET AJAX 从脚本中调用此 Web 服务，请取消注释以下行。 
    // [System.Web.Script.Services.ScriptService]
    public class fmjsService : System.Web.Services.WebService
    {

        /// <summary>
        /// 期刊网检索
        /// </summary>
        /// <param name="keyword"></param>
        /// <returns></returns>
        [WebMethod]
        public List<fmjsJournal> searchFmjs(string keyword)
        {
            //结果
            List<fmjsJournal> journals = new List<fmjsJournal>();

            //url
            string url = "http://10.90.0.14/fmjsweb/ck_brower.asp";
            // The URL-encoded keyword appears twice, once inside the prefixed Post_HText value and
            // once as post_words. The search field is fixed to TI, and the other form fields are
            // constants.
            string postStr = "GoName=top_free&Post_HText=%E6%A0%87%E9%A2%98%3D" + HttpUtility.UrlEncode(keyword) + "&post_field=TI&post_words=" + HttpUtility.UrlEncode(keyword) + "&post_aconv=on&post_byear=1000&post_eyear=3000&post_atype=1";

            //cookie
            string newCookie = getLoginCookie();

            //返回值
            string searchResult = clsHtmlOperation.postMethod(postStr, url, newCookie);
            //加载html
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(searchResult);
            // Result rows sit at one fixed absolute XPath; if the page layout differs, SelectNodes
            // returns null and an empty list is returned instead of an error.
            if (doc.DocumentNode.SelectNodes("/html/body/table/tr[2]/td/table[4]/tr/td[1]/table[6]/tr") != null)
            {
                foreach (var node in doc.DocumentNode.SelectNodes("/html/body/table/tr[2]/td/table[4]/tr/td[1]/table[6]/tr"))
                {
                    // Each field below is read by a fixed relative path. A row lacking any of
                    // these cells makes SelectSingleNode return null, and the resulting
                    // NullReferenceException ends the whole search.
                    fmjsJournal journal = new fmjsJournal();
                    //标题
                    journal.title = node.SelectSingleNode("td[2]/table[1]/tr[1]/td[2]/div").InnerText.Trim();
                    //作者
                    journal.author = node.SelectSingleNode("td[2]/table[1]/tr[3]/td[2]/a").InnerText;
                    //来源
                    journal.source = node.SelectSingleNode("td[2]/table[1]/tr[4]/td[2]/a").InnerText;
                    //相关链接
                    journal.relatedLink = node.SelectSingleNode("td[2]/table[3]/tr[1]/td[2]/a[1]").Attributes[0].Value;
                    //外链
                    journal.linkOut = node.SelectSingleNode("td[2]/table[3]/tr[2]/td[2]/a[2]").Attributes[0].Value;
                    //id
                    string hw = node.SelectSingleNode("td[2]/table/tr[5]/td[2]/a").Attributes["hw"].Value;
                    string hf = node.SelectSingleNode("td[2]/table/tr[5]/td[2]/a").Attributes["hf"].Value;
                    string pid = node.SelectSingleNode("td[2]/table/tr[5]/td[2]/a").Attributes["pid"].Value;
                    // The id is a form-encoded string built from the link's hw, hf and pid
                    // attributes, e.g. "hw=1&hf=2&pid=3"; getFmjsDetail passes its id argument
                    // unchanged to postMethod.
                    journal.id = "hw=" + hw + "&hf=" + hf + "&pid=" + pid;
                    journals.Add(journal);
                }
            }
            //返回结果

            return journals;
        }



        /// <summary>
        /// 获取期刊详情
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [WebMethod]
        public fmjsDetail getFmjsDetail(string id)
        {
            fmjsDetail model = new fmjsDetail();

            //url
            string url = "http://10.90.0.14/fmjsweb/data/lan_details.asp?random0.8831345981453869";

            //返回值
            string searchResult = clsHtmlOperation.postMethod(url, id);

            //加载html
            HtmlDocument doc = new HtmlDocument();
            // The reply is treated as a bare fragment of table rows, so the XPaths start at tr
            // from the document node. The second cells of the first three rows fill the model, and
            // a missing row makes that lookup throw.
            doc.LoadHtml(searchResult);
            //赋值
            model.address = doc.DocumentNode.SelectSingleNode("tr/td[2]").InnerText;
            model.issn = doc.DocumentNode.SelectSingleNode("tr[2]/td[2]").InnerText;
            model.summary = doc.DocumentNode.SelectSingleNode("tr[3]/td[2]").InnerText;

            return model;
        }



        /// <summary>
        /// 获取登录cookie
        /// </summary>
        /// <returns></returns>
        private string getLoginCookie()
        {
            string loginurl = "http://10.90.0.14/fmjsweb/";
            // A plain GET of the site root, used only for its Set-Cookie header; the body is not
            // read.
            HttpWebRequest req = (HttpWebRequest)WebRequest.Create(loginurl);

            using (HttpWebResponse rsp = (HttpWebResponse)req.GetResponse())
            {
                string oldCookie = rsp.Headers["Set-Cookie"];
                // Everything from the last "; path=/" onward is cut off, and then "path=/fmjsweb,"
                // is removed. For example, "A=1; path=/fmjsweb, B=2; path=/" becomes "A=1;
                // path=/fmjsweb, B=2" and then "A=1;  B=2". With no Set-Cookie header, oldCookie
                // is null; with no "; path=/", LastIndexOf gives -1 and Substring throws.
                string newCookie = oldCookie.Substring(0, oldCookie.LastIndexOf("; path=/"));
                newCookie = newCookie.Replace("path=/fmjsweb,", "");
                return newCookie;
            }
        }

        /// <summary>
        /// 期刊详情
        /// </summary>
        public class fmjsDetail
        {
            /// <summary>
            /// Public fields are used because the web method returns this type through XML
            /// serialization, which writes public fields as elements.
            /// </summary>
            public string address;
            public string issn;
            public string summary;
        }
    }
}
