/*
 * Builds GET addresses for a book and journal search site from a keyword. There is one address for
 * a first search and another for later result pages, for both books and journals. Each keyword is
 * URL-encoded as UTF-8 before it is appended, while page numbers are inserted as given.
 */
using System.Text;
using Entity;
using System.Web;

namespace mobileLibWebService
{
    public class DP_duXiuKnowledge
    {
        public static string url_searchCn = "http://qw.duxiu.com/getPage?allsw=&searchtype=1&channel=goqw.jsp&bCon=&bbshow=&is=&iType=&sw=";


        /// <summary>
        /// 主要方法，拼接图书搜索的初始链接去搜索
        /// </summary>
        /// <param name="keyWork">想要搜索的关键字</param>
        public static string url_searchMainStrCn(string keyWork)
        {
            string url_search = url_searchCn + HttpUtility.UrlEncode(keyWork, Encoding.GetEncoding("UTF-8"));
            return url_search;

        }

        //拼接图书的更多数据的搜索链接
        public static string MoreStrCn(string keyWork, string page)
        {
            // page goes first in the query unencoded, and ps=10 asks for ten results per page. For
            // keyword "x" and page "2", the address starts with getPage?Page=2 and ends with
            // sw=x&ps=10.
            string url_More = "http://qw.duxiu.com/getPage?Page=" + page + "&fenleiID=&iType=&bbshow=&sw=" + HttpUtility.UrlEncode(keyWork, Encoding.GetEncoding("UTF-8")) + "&ps=10";
            return url_More;
        }


        /// <summary>
        /// 拼接查找期刊报纸的url搜索字符串
        /// </summary>
        public static string url_searchjournalStrCn(string keyWork)
        {
            string url_more = "http://jour.duxiu.com/searchJour?allsw=&channel=searchJour&bCon=&ecode=utf-8&searchtype=1&Field=all&sw=" + HttpUtility.UrlEncode(keyWork, Encoding.GetEncoding("UTF-8"));

            return url_more;
        }

        /// <summary>
        /// 拼接查询期刊报纸的更多数据
        /// </summary>
        /// <param name="keyWork">关键字</param>
        /// <param name="page">query中的page</param>
        public static string url_morejournalStrCn(string keyWork, string page)
        {
            // Here the keyword sits in the middle of a long fixed query, and the page text is
            // appended last, unencoded, as the Pages parameter.
            string url_more = "http://jour.duxiu.com/searchJour?channel=searchJour&sw=" + HttpUtility.UrlEncode(keyWork, Encoding.GetEncoding("UTF-8")) +
                "&stype=&year=&said=0&pid=0&uscol=0&sgcount=0&Field=all&qihao=&ecode=utf-8&bCon=&allsw=%23%2Calllinux&sectyear=&jourid=&fenlei=&core=&isort=0&searchtype=1&view=0&Pages=" +
                page;

            return url_more;
        }
    }
}
