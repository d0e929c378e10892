/*
 * Exposes four SOAP web methods that run keyword searches against a remote library search site and
 * turn its result pages into entity lists. Two methods cover general documents and two cover
 * journals, and each kind has a first-page form and a later-page form. Every method first fetches
 * the site's home page to refresh the static cookie. It then requests a search URL built by
 * DP_duXiuKnowledge with that cookie, loads the HTML with HtmlAgilityPack and reads each div of
 * class book1 into one item. The static cookie is shared by every caller and reassigned on each
 * call, so the search request always uses the cookie fetched just before it in the same method.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Services;
using DBHelper;
using HtmlAgilityPack;
using Entity;
using System.Data.SqlClient;
using DAL;

namespace mobileLibWebService
{
    /// <summary>
    /// duXiuService 的摘要说明
    /// </summary>
    [WebService(Namespace = "http://tempuri.org/")]
    [WebServiceBinding(ConformsTo = WsiProfiles.BasicProfile1_1)]
    [System.ComponentModel.ToolboxItem(false)]
    // 若要允许使用 ASP.NET AJAX 从脚本中调用此 Web 服务，请取消注释以下行。 
    // [System.Web.Script.Services.ScriptService]
    public class duXiuService : System.Web.Services.WebService
    {
        //服务器域名
        private const string url_duxiuMain = "http://www.duxiu.com/";
        //首页cookie
        private static string strCookie = "";

        #region 读秀
        /// <summary>  
        /// 读秀文献检索，总数与单次数量  
        /// </summary>  
        /// <param name="keyword">检索词</param>  
        /// <returns></returns>  
        [WebMethod]
        public duxiuKnowledgeList cnKnowledgeList(string keyword)
        {
            duxiuKnowledgeList duxiulist = new duxiuKnowledgeList();

            // The home-page cookie goes into the shared static field and is sent with the search
            // request on the next line; without this call the search would carry whatever cookie
            // an earlier request left there.
            strCookie = clsHtmlOperation.getMethod(url_duxiuMain);//首页cookie

            //检索
            string searchstr = clsHtmlOperation.getMethodDecode(DP_duXiuKnowledge.url_searchMainStrCn(keyword), strCookie);

            //返回列表
            List<duxiuKnowledge> listduxiuknowledge = new List<duxiuKnowledge>();
            // Counts start as the string "0", so a page with no book1 divs still returns an object
            // with totalNum and thisPageNum of "0". The item list field is only assigned when
            // matches exist.
            duxiulist.totalNum = "0";
            duxiulist.thisPageNum = "0";
            //加载页面
            HtmlDocument searchdoc = new HtmlDocument();
            searchdoc.LoadHtml(searchstr);
            //取出结果
            HtmlNodeCollection nodes = searchdoc.DocumentNode.SelectNodes("//div[@class=\"book1\"]");
            // SelectNodes returns null rather than an empty collection when nothing matches, so
            // this check is what keeps an empty search from throwing.
            if (nodes != null)
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    duxiuKnowledge eachduxiuknowledge = new duxiuKnowledge();
                    // HtmlAgilityPack's ChildNodes counts whitespace text nodes as well as
                    // elements, so indexes 3 and 13 depend on the exact layout of the result
                    // markup. If that layout shifts, these lookups read the wrong node or throw
                    // ArgumentOutOfRangeException.
                    eachduxiuknowledge.title = nodes[i].ChildNodes[3].InnerText.Trim();//标题
                    // The link is read by attribute position, not by name, so it takes whichever
                    // attribute comes second on that child node.
                    eachduxiuknowledge.url = nodes[i].ChildNodes[3].Attributes[1].Value;//链接
                    // Non-breaking space entities, newlines and the reading label are stripped so
                    // mostly summary text remains; other whitespace is kept.
                    eachduxiuknowledge.contentabt = nodes[i].ChildNodes[13].InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("阅读", "");//简述
                    listduxiuknowledge.Add(eachduxiuknowledge);
                }
                duxiulist.duxiuknowledge = listduxiuknowledge;
                // thisPageNum is the number of items parsed from this page, e.g. 10 book1 divs
                // give "10", while totalNum below is the site's own figure.
                duxiulist.thisPageNum = listduxiuknowledge.Count.ToString();
                // totalNum is the trimmed text of the searchinfo element with fixed label text and
                // entities removed, kept as a string and not parsed. If the element is absent,
                // GetElementbyId returns null and this line throws.
                duxiulist.totalNum = searchdoc.GetElementbyId("searchinfo").InnerText.Trim().Replace("文献上传", "").Replace("专题聚类...", "").Replace("&nbsp;", "");
            }
            // The first-page method always reports page "1"; later pages go through
            // morecnKnowledgeList.
            duxiulist.thisPage = "1";
            return duxiulist;
        }
        /// <summary>  
        /// 读秀文献检索，更多页的
        /// </summary>  
        /// <param name="keyWord">检索词</param>
        /// <param name="page">页数</param>  
        /// <returns></returns>  
        [WebMethod]
        public duxiuKnowledgeList morecnKnowledgeList(string keyWord, string page)
        {
            duxiuKnowledgeList duxiulist = new duxiuKnowledgeList();

            // Same cookie refresh as in cnKnowledgeList; the page number only changes the URL
            // built by MoreStrCn, and the parsing below matches the first-page method.
            strCookie = clsHtmlOperation.getMethod(url_duxiuMain);//首页cookie

            //检索
            string searchstr = clsHtmlOperation.getMethodDecode(DP_duXiuKnowledge.MoreStrCn(keyWord, page), strCookie);

            //返回列表
            List<duxiuKnowledge> listduxiuknowledge = new List<duxiuKnowledge>();
            duxiulist.totalNum = "0";
            duxiulist.thisPageNum = "0";
            //加载页面
            HtmlDocument searchdoc = new HtmlDocument();
            searchdoc.LoadHtml(searchstr);
            //取出结果
            HtmlNodeCollection nodes = searchdoc.DocumentNode.SelectNodes("//div[@class=\"book1\"]");
            if (nodes != null)
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    duxiuKnowledge eachduxiuknowledge = new duxiuKnowledge();
                    eachduxiuknowledge.title = nodes[i].ChildNodes[3].InnerText.Trim();
                    eachduxiuknowledge.url = nodes[i].ChildNodes[3].Attributes[1].Value;
                    eachduxiuknowledge.contentabt = nodes[i].ChildNodes[13].InnerText.Replace("&nbsp;", "").Replace("\n", "").Replace("阅读", "");
                    listduxiuknowledge.Add(eachduxiuknowledge);
                }
                duxiulist.duxiuknowledge = listduxiuknowledge;
                duxiulist.thisPageNum = listduxiuknowledge.Count.ToString();
                duxiulist.totalNum = searchdoc.GetElementbyId("searchinfo").InnerText.Trim().Replace("文献上传", "").Replace("专题聚类...", "").Replace("&nbsp;", "");
            }
            // page is echoed back exactly as the caller sent it, without any check that it is
            // numeric or matches the page the site returned.
            duxiulist.thisPage = page;
            return duxiulist;
        }
        #endregion 
        #region 读秀期刊
        /// <summary>
        /// 读秀期刊检索 总数
        /// </summary>
        /// <param name="keyword">检索词</param>
        /// <returns></returns>
        [WebMethod]
        public duxiuJournalList cnduxiuJournalList(string keyword)
        {
            duxiuJournalList duxiulist = new duxiuJournalList();
            // Journal searches call getMethod with a third, empty argument instead of
            // getMethodDecode.
            strCookie = clsHtmlOperation.getMethod(url_duxiuMain);//首页cookie

            //检索
            string searchstr = clsHtmlOperation.getMethod(DP_duXiuKnowledge.url_searchjournalStrCn(keyword), strCookie, "");

            List<duxiuJournal> listduxiujournal = new List<duxiuJournal>();
            duxiulist.totalNum = "0";
            duxiulist.thisPageNum = "0";

            HtmlDocument searchdoc = new HtmlDocument();
            searchdoc.LoadHtml(searchstr);
            //取出结果
            HtmlNodeCollection nodes = searchdoc.DocumentNode.SelectNodes("//div[@class=\"book1\"]");
            if (nodes != null)
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    duxiuJournal eachduxiujournal = new duxiuJournal();
                    // Journal result divs are read at child indexes 2 and 4, with the link taken
                    // from the first attribute. These positions again count whitespace text nodes.
                    eachduxiujournal.chineseTitle = nodes[i].ChildNodes[2].InnerText.Trim();
                    eachduxiujournal.listUrl = nodes[i].ChildNodes[2].Attributes[0].Value;
                    eachduxiujournal.listAbstract = nodes[i].ChildNodes[4].InnerText.Replace("&nbsp", "").Replace("\n", "").Replace("阅读", "");
                    listduxiujournal.Add(eachduxiujournal);
                }
                duxiulist.duxiulournal = listduxiujournal;
                duxiulist.thisPageNum = listduxiujournal.Count.ToString();
                // The total is the text of the first b element anywhere in the page, so it holds
                // the count only while that number is the page's first bold element. If there is
                // no b element, SelectSingleNode returns null and this line throws.
                duxiulist.totalNum = searchdoc.DocumentNode.SelectSingleNode("//b").InnerText.Trim();
            }
            // Always "1" here; paging continues through morecnJournalList.
            duxiulist.thisPage = "1";
            return duxiulist;
        }
        /// <summary>
        /// 读秀期刊检索，更多
        /// </summary>
        /// <param name="keyWord">检索词</param>
        /// <param name="page">第几页</param>
        /// <returns></returns>
        [WebMethod]
        public duxiuJournalList morecnJournalList(string keyWord, string page)
        {
            duxiuJournalList duxiulist = new duxiuJournalList();

            // Cookie refresh as in the first-page journal search; url_morejournalStrCn puts the
            // page into the URL.
            strCookie = clsHtmlOperation.getMethod(url_duxiuMain);//首页cookie

            //检索
            string searchstr = clsHtmlOperation.getMethod(DP_duXiuKnowledge.url_morejournalStrCn(keyWord, page), strCookie, "");

            List<duxiuJournal> listduxiujournal = new List<duxiuJournal>();
            duxiulist.totalNum = "0";
            duxiulist.thisPageNum = "0";

            HtmlDocument searchdoc = new HtmlDocument();
            searchdoc.LoadHtml(searchstr);
            //取出结果
            HtmlNodeCollection nodes = searchdoc.DocumentNode.SelectNodes("//div[@class=\"book1\"]");
            if (nodes != null)
            {
                for (int i = 0; i < nodes.Count; i++)
                {
                    duxiuJournal eachduxiujournal = new duxiuJournal();
                    eachduxiujournal.chineseTitle = nodes[i].ChildNodes[2].InnerText.Trim();
                    eachduxiujournal.listUrl = nodes[i].ChildNodes[2].Attributes[0].Value;
                    eachduxiujournal.listAbstract = nodes[i].ChildNodes[4].InnerText.Replace("&nbsp", "").Replace("\n", "").Replace("阅读", "");
                    listduxiujournal.Add(eachduxiujournal);
                }
                duxiulist.duxiulournal = listduxiujournal;
                duxiulist.thisPageNum = listduxiujournal.Count.ToString();
                duxiulist.totalNum = searchdoc.DocumentNode.SelectSingleNode("//b").InnerText.Trim();
            }
            // Echoes the caller's page string unchanged.
            duxiulist.thisPage = page;
            return duxiulist;
        }
        #endregion
    }
}
