/*
 * Plain data classes with public fields and no behaviour, grouped by source: list entries with
 * their detail records, paged wrappers holding a List of entries, the form fields of one search
 * post, a reader's account record, and WanFang, whose fields match the columns wanfangDAL.Add
 * inserts. Almost every field is a string, counts and dates included, so values keep whatever text
 * they were filled with.
 */
using System.Collections.Generic;

// 实体类：各服务返回给手机端的数据，以及数据库表db_WanFang的一行
namespace Entity
{
    /// <summary>
    /// 图书馆新闻公告
    /// </summary>
    public class libNews
    {
        /// <summary>
        /// The only int field in these classes: an unset libNews has id 0, while the string ids of
        /// schoolNews and fmjsJournal are null when unset.
        /// </summary>
        public int id;
        public string title;
        public string pubdate;
    }

    public class newsDetail
    {
        public string title;
        public string pubdate;
        public string pageview;
        public string content;
    }

    /// <summary>
    /// 校内新闻
    /// </summary>
    public class schoolNews
    {
        public string id;
        public string title;
        public string pubdate;
    }

    public class schoolNewsDetail
    {
        public string title;
        public string pubdate;
        public string content;
    }

    /// <summary>
    /// 社会新闻
    /// </summary>
    public class socialNews
    {
        /// <summary>
        /// Entries here carry a link instead of an id, unlike the two news list types above, and
        /// the date is named time rather than pubdate.
        /// </summary>
        public string link;
        public string title;
        public string time;
    }

    public class socialNewsDetail
    {
        public string title;
        public string pubdate;
        public string source;
        public string content;
    }

    /// <summary>
    /// 维普
    /// </summary>
    public class weipuPaper
    {
        public string title;
        public string link;
        public string author;
        public string source;
        public string summary;
        public string fund;
    }

    public class weipuPaperDetail
    {
        public string chTitle;
        public string enTitle;
        public string author;
        public string org;
        public string source;
        public string summary;
        public string keyword;
        public string indexNo;
    }

    /// <summary>
    /// 读秀
    /// </summary>
    public class duxiuKnowledgeList
    {
        /// <summary>
        /// totalNum, thisPageNum and thisPage are text, so any paging arithmetic must parse them
        /// first, and an unset value is null.
        /// </summary>
        public string totalNum;
        public string thisPageNum;
        public string thisPage;
        /// <summary>
        /// Null until a list is assigned, so a page with no entries is an empty list only if the
        /// code that fills it creates one.
        /// </summary>
        public List<duxiuKnowledge> duxiuknowledge;
    }

    public class duxiuKnowledge
    {
        public string title;
        public string url;
        public string contentabt;
    }

    /// <summary>
    /// Same paging layout as duxiuKnowledgeList, with duxiuJournal entries; the list field is also
    /// null until assigned.
    /// </summary>
    public class duxiuJournalList
    {
        public string totalNum;
        public string thisPageNum;
        public string thisPage;
        public List<duxiuJournal> duxiulournal;
    }

    public class duxiuJournal
    {
        public string chineseTitle;
        public string listUrl;
        public string listAbstract;
    }

    /// <summary>
    /// 期刊网
    /// </summary>
    public class fmjsJournal
    {
        public string title;
        public string author;
        public string source;
        public string relatedLink;
        public string linkOut;
        public string id;
    }

    /// <summary>
    /// 知网
    /// </summary>
    public class cnkiDoc
    {
        public string title;
        public string href;
        public string author;
        public string source;
        public string pubdate;
        /// <summary>
        /// count is text rather than a number, like the other counts in these classes.
        /// </summary>
        public string count;
    }

    public class cnkiDetail
    {
        public string chTitle;
        public string enTitle;
        public string author;
        public string institute;
        public string summary;
        public string keyword;
        public string downLink;
    }

    /// <summary>
    /// 知网检索的post数据
    /// </summary>
    public class cnkiPostDeResult
    {
        /// <summary>
        /// Every field is a string that stays null until set, so a field left unset is null rather
        /// than empty text.
        /// </summary>
        public string action;
        public string againConfigJson;
        public string cjfdcode;
        public string currentid;
        public string dbJson;
        public string dbPrefix;
        public string db_codes;
        public string db_opt;
        public string db_value;
        public string expertvalue;
        public string hidDivIDS;
        public string hidTabChange;
        public string singleDB;
        public string singleDBName;
        public string txt_1_sel;
        public string txt_1_special1;
        public string txt_1_value1;
        public string txt_extension;
        public string ua;
    }

    /// <summary>
    /// 中国生物医学文献服务系统
    /// </summary>
    public class sinomedPaper
    {
        public string title;
        public string author;
        public string institute;
        public string source;
        public string downId;
    }

    /// <summary>
    /// Thieme
    /// </summary>
    public class thiemeJournal
    {
        public string title;
        public string subtitle;
        public string author;
        public string source;
        public string link;
    }

    public class thiemeJournalDetail
    {
        public string title;
        public string doi;
        public string author;
        public string summary;
    }

    /// <summary>
    /// 万方
    /// </summary>
    public class wanfangPaper
    {
        public string title;
        public string link;
        public string summary;
        public string keyword;
    }

    public class wanfangDetail
    {
        public string chTitle;
        public string enTitle;
        public string author;
        public string institute;
        public string journal;
        public string pubdate;
        public string summary;
        public string downUrl;
    }

    /// <summary>
    /// 表db_WanFang
    /// </summary>
    public class WanFang
    {
        /// <summary>
        /// Each field feeds the parameter of the same name in wanfangDAL.Add, where nvcPaperTitle
        /// and nvcFileName are declared NVarChar(100), nvcAuthor NVarChar(50), and nvcInstitute and
        /// nvcLink NVarChar(200).
        /// </summary>
        public string nvcPaperTitle;
        public string nvcAuthor;
        public string nvcInstitute;
        public string nvcLink;
        public string nvcFileName;
        /// <summary>
        /// Held as a string, though wanfangDAL.Add passes it as the value of a parameter created
        /// with SqlDbType.DateTime.
        /// </summary>
        public string dtmDownloadTime;
    }

    /// <summary>
    /// 读者信息
    /// </summary>
    public class userInfo
    {
        /// <summary>
        /// Counts such as maxNum and violationNum, amounts such as amountInArear, and dates such as
        /// expiryDate are all text, so comparing them needs parsing first.
        /// </summary>
        public string userCode;
        public string passWord;
        public string userName;
        public string barCode;
        public string expiryDate;
        public string regDate;
        public string effectiveDate;
        public string maxNum;
        public string maxAppointmentNum;
        public string maxDelegeteNum;
        public string userType;
        public string userLevel;
        public string acctotalNum;
        public string violationNum;
        public string amountInArear;
        public string department;
        public string email;
        public string userID;
        public string workUnit;
        public string career;
        public string position;
        public string sex;
        public string address;
        public string zipCode;
        public string tel;
        public string cellPhone;
        public string birthday;
        public string education;
        public string cashPledge;
        public string poundage;
    }
}
