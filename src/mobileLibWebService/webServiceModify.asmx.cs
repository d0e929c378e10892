using System.Linq;
using System.Data.SqlClient;
using System.Web;
using System.Web.Services;
using HtmlAgilityPack;
using DBHelper;
using Entity;
using DAL;
using System.Security.Cryptography;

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
    public class webServiceModify : System.Web.Services.WebService
    {
        private const string url_mainSearchBook = "http://opac.library.example:8088/opac/search.php";//Update Main URL with your book search URL
        private const string url_lib = "http://opac.library.example:8088/opac/";

        

        #region searchBookList
        [WebMethod]
        public string searchBookList()
        {
            // Always returns the same constant string and sends no request.
            return "9a8c";
        }
        #endregion








    }
}
