/*
 * Logs a reader into the library catalogue with the given code and password, then scrapes the
 * account page into an Entity.userInfo. The steps share one cookie string and run in a fixed
 * order. It fetches the main page, posts the login form built by DP_userInfo.loginPostStr, and
 * then fetches the account page. On that page each labelled value sits beside a span of class
 * bluetext.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.Services;
using HtmlAgilityPack;
using Entity;
using DAL;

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

    public class userInfo : System.Web.Services.WebService
    {
        [WebMethod]
        public Entity.userInfo userinfo(string userCode, string passWord)
        {
            // The result of this one-argument getMethod is used only as the cookie string for the
            // two later requests, which ties the login and the account page to one session.
            string strCookie = clsHtmlOperation.getMethod(DP_userInfo.url_mainPage);
            Entity.userInfo userInfo = new Entity.userInfo();
            userInfo.userCode = userCode;
            userInfo.passWord = passWord;
            // The login response is discarded; whether the login worked shows only in whether the
            // account page has the labelled spans.
            clsHtmlOperation.postMethod(DP_userInfo.loginPostStr(userInfo), 
                DP_userInfo.url_login, strCookie);
            string html = clsHtmlOperation.getMethod(DP_userInfo.url_userInfo,strCookie,"");
            HtmlDocument doc = new HtmlDocument();
            doc.LoadHtml(html);
            HtmlNodeCollection pros = doc.DocumentNode.SelectNodes(@"//span[@class=""bluetext""]");

            // If no spans are found, as after a failed login, the returned object carries only the
            // userCode and passWord passed in.
            if (pros != null)
            {
                // Fields are read by position, pros[0] to pros[28], so the page must list these 29
                // labels in this order, and fewer spans throw an index exception. Each value is
                // the parent element's trimmed text with its label removed, so a parent reading
                // the name label followed by X gives X.
                userInfo.userName = pros[0].ParentNode.InnerText.Trim().Replace("姓名：", "");
                // Replaces the userCode passed in with the value the page shows.
                userInfo.userCode = pros[1].ParentNode.InnerText.Trim().Replace("证件号：", "");
                userInfo.barCode = pros[2].ParentNode.InnerText.Trim().Replace("条码号：", "");
                userInfo.expiryDate = pros[3].ParentNode.InnerText.Trim().Replace("失效日期：", "");
                userInfo.regDate = pros[4].ParentNode.InnerText.Trim().Replace("办证日期：", "");
                userInfo.effectiveDate = pros[5].ParentNode.InnerText.Trim().Replace("生效日期：", "");
                userInfo.maxNum = pros[6].ParentNode.InnerText.Trim().Replace("最大可借图书：", "");
                userInfo.maxAppointmentNum = pros[7].ParentNode.InnerText.Trim().Replace("最大可预约图书：", "");
                userInfo.maxDelegeteNum = pros[8].ParentNode.InnerText.Trim().Replace("最大可委托图书：", "");
                userInfo.userType = pros[9].ParentNode.InnerText.Trim().Replace("读者类型：", "");
                userInfo.userLevel = pros[10].ParentNode.InnerText.Trim().Replace("借阅等级：", "");
                userInfo.acctotalNum = pros[11].ParentNode.InnerText.Trim().Replace("累计借书：", "");
                userInfo.violationNum = pros[12].ParentNode.InnerText.Trim().Replace("违章次数：", "");
                userInfo.amountInArear = pros[13].ParentNode.InnerText.Trim().Replace("欠款金额：", "");
                userInfo.department = pros[14].ParentNode.InnerText.Trim().Replace("系别：", "");
                // Email also has every space removed, not just its label.
                userInfo.email = pros[15].ParentNode.InnerText.Trim().Replace("Email：", "").Replace(" ", "");
                userInfo.userID = pros[16].ParentNode.InnerText.Trim().Replace("身份证号：", "");
                userInfo.workUnit = pros[17].ParentNode.InnerText.Trim().Replace("工作单位：", "");
                userInfo.career = pros[18].ParentNode.InnerText.Trim().Replace("职业/职称：", "");
                userInfo.position = pros[19].ParentNode.InnerText.Trim().Replace("职位：", "");
                userInfo.sex = pros[20].ParentNode.InnerText.Trim().Replace("性别：", "");
                userInfo.address = pros[21].ParentNode.InnerText.Trim().Replace("住址：", "");
                userInfo.zipCode = pros[22].ParentNode.InnerText.Trim().Replace("邮编：", "");
                userInfo.tel = pros[23].ParentNode.InnerText.Trim().Replace("电话：", "");
                userInfo.cellPhone = pros[24].ParentNode.InnerText.Trim().Replace("手机：", "");
                userInfo.birthday = pros[25].ParentNode.InnerText.Trim().Replace("出生日期：", "");
                userInfo.education = pros[26].ParentNode.InnerText.Trim().Replace("文化程度：", "");
                userInfo.cashPledge = pros[27].ParentNode.InnerText.Trim().Replace("押金：", "");
                userInfo.poundage = pros[28].ParentNode.InnerText.Trim().Replace("手续费：", "");
            }
            return userInfo;
        }
    }
}
