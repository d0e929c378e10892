/*
 * Holds the reader-portal page addresses and builds the form body for logging in with a user code
 * and password.
 */
using System.Text;
using Entity;
using System.Web;
namespace mobileLibWebService
{
    public class DP_userInfo
    {
        public const string url_mainPage = "http://10.100.101.10:8080/reader/login.php";

        public const string url_login = "http://10.100.101.10:8080/reader/redr_verify.php";

        public const string url_userInfo = "http://10.100.101.10:8080/reader/redr_info.php";

        public static string loginPostStr(Entity.userInfo userinfo)
        {
            string str = "";
            // Both credentials are URL-encoded as UTF-8, while returnUrl is sent empty and select
            // is fixed to cert_no.
            str = "number=" + HttpUtility.UrlEncode(userinfo.userCode, Encoding.GetEncoding("UTF-8"))
                + "&passwd=" + HttpUtility.UrlEncode(userinfo.passWord, Encoding.GetEncoding("UTF-8"))
                + "&returnUrl=&select=cert_no";
            return str;
        }
 



    }
}
