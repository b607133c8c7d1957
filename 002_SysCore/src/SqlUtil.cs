/*
 * Runs SQL against SQL Server, building the connection string on each call from App_Data/site.xml
 * plus a database name. Every public method creates a fresh connection from GetConnectString, lets
 * PrepareCommand open it and attach the text and parameters, runs the command with a two-hour
 * timeout and clears the parameters. GetDataReader is the one exception that leaves the connection
 * open until the returned reader is closed. The database name is resolved on the first call and
 * kept for the instance, and SetDatabaseName replaces it for all later calls.
 */
using System;
using System.Data.SqlClient;
using System.Data;
using System.Xml;
using System.Web;

namespace SysCore
{
    /// <summary>
    /// SQL语句执行类
    /// </summary>
    public class SqlUtil
    {
        /// <summary>
        /// Holds the reader from the most recent GetDataReader call; each call overwrites it.
        /// </summary>
        public SqlDataReader reader = null;
        /// <summary>
        /// Null means not yet resolved; GetConnectString fills it once from the session or the
        /// login info and reuses it afterwards.
        /// </summary>
        string db_name = null;
        public void SetDatabaseName(string database_name)
        {
            db_name = database_name;
        }

        
        /// <summary>
        /// 从App_Data/site.xml获取数据库连接字符串
        /// </summary>
        public string GetConnectString()
        {
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, loading site.xml does not fetch external DTDs or entities that the
            // file refers to.
            xmlDoc.XmlResolver = null;
            xmlDoc.Load(HttpContext.Current.Server.MapPath("~/App_Data/site.xml"));
            string connectionString = "Data Source=[db_ip];Initial Catalog=[DataBaseName];User ID=[db_user];Password=[db_pwd];";
            // Each lookup takes the first element with that tag; a missing tag gives null from the
            // indexer, so reading InnerText throws.
            string db_ip = xmlDoc.GetElementsByTagName("db_ip")[0].InnerText;
            string db_user = xmlDoc.GetElementsByTagName("db_user")[0].InnerText;
            string db_pwd = xmlDoc.GetElementsByTagName("db_pwd")[0].InnerText;
            connectionString = connectionString.Replace("[db_ip]", db_ip).Replace("[db_user]", db_user)
                .Replace("[db_pwd]", db_pwd);
            if (db_name == null)
            {
                string db_id = "";
                // A db_id in the session takes priority; only when it is absent does LoginInfo
                // supply db_id.
                if (HttpContext.Current.Session["db_id"] != null)
                {
                    db_id = HttpContext.Current.Session["db_id"].ToString();
                }
                else
                {
                    LoginInfo login = new LoginInfo();
                    db_id = login.db_id;
                }
                // Example: db_id "3" gives the database name xplat3.
                db_name = "xplat" + db_id;
            }
            // The database placeholder is filled last because db_name may have been resolved just
            // above.
            connectionString = connectionString.Replace("[DataBaseName]",db_name);
            return connectionString;
        }



        /// <summary>
        /// 为执行命令准备参数
        /// </summary>
        /// <param name="cmd">SqlCommand 命令</param>
        /// <param name="conn">已经存在的数据库连接</param>
        /// <param name="cmdText">存储过程名称或者sql命令语句</param>
        /// <param name="cmdParms">执行命令所用参数集合</param>
        private void PrepareCommand(SqlCommand cmd, SqlConnection conn, string cmdText, SqlParameter[] cmdParms)
        {
            // Only a connection that is not open gets opened, so an already open connection is
            // reused as is.
            if (conn.State != ConnectionState.Open)
            {
                try
                {
                    conn.Open();
                }
                catch (Exception e)
                {
                    // When opening fails, the error text goes to the page and Response.End stops
                    // the request instead of the exception reaching the caller.
                    HttpContext.Current.Response.Write("数据库连接失败！<br/>" + e.Message);
                    HttpContext.Current.Response.End();
                }
            }
                

            cmd.Connection = conn;
            cmd.CommandText = cmdText;

            // An explicit null means no parameters; a params call with no arguments passes an
            // empty array, which adds nothing.
            if (cmdParms != null)
            {
                foreach (SqlParameter parm in cmdParms)
                    cmd.Parameters.Add(parm);
            }
        }


        /// <summary>
        /// 执行不返回查询结果的语句
        /// </summary>
        /// <param name="cmdText">存储过程名称或者sql命令语句</param>
        /// <param name="cmdParms">执行命令所用参数集合</param>
        /// <returns>执行命令所影响的行数</returns>
        public int ExecuteNonQuery(string cmdText, params SqlParameter[] cmdParms)
        {
            SqlCommand cmd = new SqlCommand();

            using (SqlConnection conn = new SqlConnection(GetConnectString()))
            {
                PrepareCommand(cmd, conn, cmdText, cmdParms);
                // 7200 seconds lets each command run for up to two hours before it times out.
                cmd.CommandTimeout = 7200;
                int val = cmd.ExecuteNonQuery();
                // Clearing detaches the SqlParameter objects so the caller can add the same
                // instances to another command, since a parameter can belong to only one
                // collection.
                cmd.Parameters.Clear();
                conn.Close();
                return val;
            }
        }

        /// <summary>
        /// 执行查询返回第一行第一列数据
        /// </summary>
        /// <param name="cmdText">存储过程名称或者sql命令语句</param>
        /// <param name="cmdParms">执行命令所用参数集合</param>
        /// <returns>查询结果</returns>
        public object ExecuteScalar(string cmdText, params SqlParameter[] cmdParms)
        {
            SqlCommand cmd = new SqlCommand();

            using (SqlConnection conn = new SqlConnection(GetConnectString()))
            {
                PrepareCommand(cmd, conn, cmdText, cmdParms);
                cmd.CommandTimeout = 7200;
                // Returns the first column of the first row: null when there are no rows, and
                // DBNull.Value when that cell is NULL.
                object val = cmd.ExecuteScalar();
                cmd.Parameters.Clear();
                conn.Close();
                return val;
            }
        }

        /// <summary>
        /// 执行SQL语句或sql另类,返回结果集DataSet
        /// </summary>
        /// <param name="cmdText">存储过程名称或者sql命令语句</param>
        /// <param name="cmdParms">执行命令所用参数集合</param>
        /// <returns>返回结果集</returns>
        public DataSet GetDataSet(string cmdText, params SqlParameter[] cmdParms)
        {
            SqlCommand cmd = new SqlCommand();

            using (SqlConnection conn = new SqlConnection(GetConnectString()))
            {
                cmd.CommandTimeout = 7200;
                PrepareCommand(cmd, conn, cmdText, cmdParms);
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet ds = new DataSet();
                // Fill adds one DataTable for each result set that the command returns.
                da.Fill(ds);//为DataSet填充数据
                cmd.Parameters.Clear();
                conn.Close();
                return ds;
            }
        }

        /// <summary>
        /// 执行SQL语句或sql另类,返回结果集DataTable
        /// </summary>
        /// <param name="cmdText">存储过程名称或者sql命令语句</param>
        /// <param name="cmdParms">执行命令所用参数集合</param>
        /// <returns>返回结果集DataTable</returns>
        public DataTable GetDataTable(string cmdText, params SqlParameter[] cmdParms)
        {
            SqlCommand cmd = new SqlCommand();

            using (SqlConnection conn = new SqlConnection(GetConnectString()))
            {
                cmd.CommandTimeout = 7200;
                PrepareCommand(cmd, conn, cmdText, cmdParms);
                SqlDataAdapter da = new SqlDataAdapter();
                da.SelectCommand = cmd;
                DataSet ds = new DataSet();
                da.Fill(ds);//为DataSet填充数据
                cmd.Parameters.Clear();
                conn.Close();
                // Only the first result set is returned; a command that yields no result set
                // leaves Tables empty, so this index throws.
                return ds.Tables[0];
            }
        }

        /// <summary>
        /// 执行查询语句    *****注意：读取完记得关闭连接*****
        /// </summary>
        /// <param name="cmdText">存储过程名称或者sql命令语句</param>
        /// <param name="cmdParms">执行命令所用参数集合</param>
        /// <returns>只读前移SqlDataReader</returns>
        public SqlDataReader GetDataReader(string cmdText, params SqlParameter[] cmdParms)
        {
            SqlCommand cmd = new SqlCommand();
            // The connection is not in a using block because it must stay open after this method
            // returns, while the caller reads.
            SqlConnection conn = new SqlConnection(GetConnectString());

            try
            {
                cmd.CommandTimeout = 7200;
                PrepareCommand(cmd, conn, cmdText, cmdParms);
                // With CloseConnection, closing the returned reader also closes this connection,
                // so the caller has to close the reader.
                reader = cmd.ExecuteReader(CommandBehavior.CloseConnection);
                cmd.Parameters.Clear();
                return reader;
            }
            catch
            {
                // If setup or execution throws, no reader owns the connection, so it is closed
                // here before the exception is rethrown.
                conn.Close();
                throw;
            }
        }
    }
}
