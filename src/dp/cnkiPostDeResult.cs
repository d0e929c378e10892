/*
 * Builds request text for a remote literature search. One method turns a cnkiPostDeResult entity
 * into a form-style POST body, and the other turns the same entity into a GET address for the
 * search handler. Both are static and keep no state, so they can be called in any order.
 * url_defaultResult is a fixed page address kept beside them.
 */
using System.Text;
using Entity;
using System.Web;
namespace mobileLibWebService
{
    public class DP_cnkiPostDeResult
    {
        /// <summary>
        /// 拼接成http形式的post数据
        /// </summary>
        /// <param name="_cnki">cnkiPostDeResult实体类</param>
        public static string cnkiPostDeRe_Str(cnkiPostDeResult _cnki)
        {
            // Fields are joined as name=value pairs in a fixed order. Only txt_1_value1 is
            // URL-encoded as UTF-8, and every other field is inserted as it stands. String
            // concatenation turns a null field into an empty value.
            string str = "action=" + _cnki.action
                + "&againConfigJson=" + _cnki.againConfigJson
                + "&cjfdcode=" + _cnki.cjfdcode
                + "&currentid=" + _cnki.currentid
                + "&dbJson=" + _cnki.dbJson
                + "&dbPrefix=" + _cnki.dbPrefix
                + "&db_codes=" + _cnki.db_codes
                + "&db_opt=" + _cnki.db_opt
                + "&db_value=" + _cnki.db_value
                + "&expertvalue=" + _cnki.expertvalue
                + "&hidDivIDS=" + _cnki.hidDivIDS
                + "&hidTabChange=" + _cnki.hidTabChange
                + "&singleDB=" + _cnki.singleDB
                + "&singleDBName=" + _cnki.singleDBName
                + "&txt_1_sel=" + _cnki.txt_1_sel
                + "&txt_1_special1=" + _cnki.txt_1_special1
                + "&txt_1_value1=" + HttpUtility.UrlEncode(_cnki.txt_1_value1, Encoding.GetEncoding("UTF-8"))
                + "&txt_extension=" + _cnki.txt_extension
                + "&ua=" + _cnki.ua;

            return str;

        }
        public static string url_defaultResult = "http://epub.cnki.net/kns/brief/default_result.aspx";
        public static string url_getSearchHandler(cnkiPostDeResult _cnki)
        {
            // Everything before txt_1_value1 is fixed text that is already percent-encoded. Only
            // txt_1_value1 and ua come from the entity, following the same rule as the POST body:
            // txt_1_value1 is encoded and ua is appended unencoded.
            string str = "http://epub.cnki.net/KNS/request/SearchHandler.ashx?action=&NaviCode=*&PageName=ASP.brief_default_result_aspx&DbPrefix=SCDB&DbCatalog=%e4%b8%ad%e5%9b%bd%e5%ad%a6%e6%9c%af%e6%96%87%e7%8c%ae%e7%bd%91%e7%bb%9c%e5%87%ba%e7%89%88%e6%80%bb%e5%ba%93&ConfigFile=SCDBINDEX.xml&l&db_opt=CJFQ%2CCJFN%2CCDFD%2CCMFD%2CCPFD%2CIPFD%2CCCND%2CCCJD%2CHBRD%2CMTRD&txt_1_sel=FT%24%25%3D%7C&txt_1_special1=%25&his=0&parentdb=SCDB&__=Mon%20Mar%2025%202013%2010%3A32%3A00%20GMT%2B0800"
                + "&txt_1_value1=" + HttpUtility.UrlEncode(_cnki.txt_1_value1, Encoding.GetEncoding("UTF-8"))
                + "&ua=" + _cnki.ua;

            return str;
        }




    }
}
