/*
 * Builds GET addresses for searching a library catalogue by title, one for the first page of
 * results and one for any later page.
 */
using System.Text;
using Entity;
using System.Web;
namespace mobileLibWebService
{
    public class DP_storeBookInfo
    {
        public static string url_searchBook = "http://10.100.101.10:8080/opac/openlink.php?strSearchType=title&match_flag=forward&historyCount=1&doctype=ALL&displaypg=20&showmode=list&sort=CATA_DATE&orderby=desc&dept=ALL";
        public static string SearchMainGetStr(string keyWork)
        {
            string url_search = url_searchBook + "&strText=" + HttpUtility.UrlEncode(keyWork, Encoding.GetEncoding("UTF-8"));
            return url_search;
        }

        public static string MoreBookGetStr(string keyWork, string page,string totalNum)
        {
            // Unlike the first-page address, this one passes the keyword as title. It also sends
            // totalNum as count and page as page, both unencoded, with twenty results per page.
            string url_More = "http://10.100.101.10:8080/opac/openlink.php?dept=ALL&title=" + HttpUtility.UrlEncode(keyWork, Encoding.GetEncoding("UTF-8")) + "&doctype=ALL&lang_code=ALL&match_flag=forward&displaypg=20&showmode=list&orderby=DESC&sort=CATA_DATE&onlylendable=no&count="+totalNum+"&with_ebook=&page=" + page;

            return url_More;
        }


    }
}
