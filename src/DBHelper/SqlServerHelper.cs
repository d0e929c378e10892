/*
 * Runs commands against the SQL Server database of the "mobileLib" connection string: callers take
 * a connection from GetConnection, build values with CreateInputParameter and hand both to
 * ExecuteNonQuery.
 */
using System.Configuration;
using System.Data;
using System.Data.SqlClient;

namespace DBHelper
{
    /// <summary>
    /// SQL Server数据库操作，连接字符串在Web.config中
    /// </summary>
    public class SqlServerHelper
    {
        //返回一个新的、未打开的连接
        public static SqlConnection GetConnection()
        {
            return new SqlConnection(ConfigurationManager.ConnectionStrings["mobileLib"].ConnectionString);
        }

        //执行命令，返回受影响的行数；连接若由这里打开，用完即关闭
        public static int ExecuteNonQuery(SqlConnection conn, CommandType cmdType, string cmdText, params SqlParameter[] parameters)
        {
            // Only a Closed connection is opened here and closed again afterwards; a caller who
            // opened it first can run several commands on it and must close it.
            bool opened = conn.State == ConnectionState.Closed;
            if (opened)
            {
                conn.Open();
            }
            try
            {
                using (SqlCommand comm = new SqlCommand(cmdText, conn))
                {
                    comm.CommandType = cmdType;
                    // The parameters join this command's collection, so a later call needs new
                    // SqlParameter objects rather than the same ones again.
                    comm.Parameters.AddRange(parameters);
                    return comm.ExecuteNonQuery();
                }
            }
            finally
            {
                if (opened)
                {
                    conn.Close();
                }
            }
        }

        public static SqlParameter CreateInputParameter(string name, SqlDbType type, int size, object value)
        {
            SqlParameter parameter = new SqlParameter(name, type, size);
            parameter.Value = value;
            return parameter;
        }

        public static SqlParameter CreateInputParameter(string name, SqlDbType type, object value)
        {
            SqlParameter parameter = new SqlParameter(name, type);
            parameter.Value = value;
            return parameter;
        }
    }
}
