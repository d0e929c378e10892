/*
 * Inserts one row into the db_WanFang table from the WanFang object held in the public wanFang
 * field, passing each column as a typed SQL parameter through SqlServerHelper on a connection it
 * gets from SqlServerHelper.GetConnection.
 */
using System.Data;
using DBHelper;
using Entity;

namespace DAL
{
    /// <summary>
    /// 表db_WanFang的数据访问
    /// </summary>
    public class wanfangDAL
    {
        /// <summary>
        /// Must be set before Add is called; Add reads every column from it, so a null here makes
        /// Add throw NullReferenceException.
        /// </summary>
        public WanFang wanFang;

        //插入wanFang这一行
        public int Add()
        {
            string strSql = "insert into [db_WanFang] ( nvcPaperTitle, nvcAuthor, nvcInstitute, nvcLink, nvcFileName, dtmDownloadTime) " +
                "values  (@nvcPaperTitle, @nvcAuthor, @nvcInstitute, @nvcLink, @nvcFileName, @dtmDownloadTime )";
            // Returns the value ExecuteNonQuery gives for the insert; the sizes 100, 50, 200, 200
            // and 100 are the nvarchar lengths declared for the parameters, and dtmDownloadTime
            // gets no size because it is declared as DateTime.
            return SqlServerHelper.ExecuteNonQuery(SqlServerHelper.GetConnection(), CommandType.Text, strSql,
                SqlServerHelper.CreateInputParameter("@nvcPaperTitle", SqlDbType.NVarChar, 100, wanFang.nvcPaperTitle),
                SqlServerHelper.CreateInputParameter("@nvcAuthor", SqlDbType.NVarChar, 50, wanFang.nvcAuthor),
                SqlServerHelper.CreateInputParameter("@nvcInstitute", SqlDbType.NVarChar, 200, wanFang.nvcInstitute),
                SqlServerHelper.CreateInputParameter("@nvcLink", SqlDbType.NVarChar, 200, wanFang.nvcLink),
                SqlServerHelper.CreateInputParameter("@nvcFileName", SqlDbType.NVarChar, 100, wanFang.nvcFileName),
                SqlServerHelper.CreateInputParameter("@dtmDownloadTime", SqlDbType.DateTime, wanFang.dtmDownloadTime));
        }
    }
}
