/*
 * Keeps print template records in System_PrintTemplate. Each record links a module, a template
 * name, a grf_file and a stored sql_where text, with is_system as an integer flag. Deletion is
 * soft: it sets is_delete to 1. GetList hides those rows and treats a null is_delete as 0, while
 * Get reads by prt_id with no such filter. Every method builds one statement and runs it on a new
 * SqlUtil.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using SysCore;
using SysCore.Model;
using System.Collections;
using System.Data;
using SysCore.Control;

namespace SysCore.DAL
{
    public class PrintTemplateDAL
    {
        #region 模板
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="m"></param>
        public void Add(PrintTemplate m)
        {
            string s_sql = @"insert System_PrintTemplate(module,template_name,is_system,grf_file,sql_where)
                           select @module,@template_name,@is_system,@grf_file,@sql_where";
            SqlParameter[] arrParams ={ 
                                         new SqlParameter("@module",m.module),
                                         new SqlParameter("@template_name",m.template_name),
                                         new SqlParameter("@is_system",m.is_system),
                                         new SqlParameter("@grf_file",m.grf_file),
                                         new SqlParameter("@sql_where",m.sql_where)
		                              };
            SqlUtil h = new SqlUtil();
            h.ExecuteNonQuery(s_sql, arrParams);
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="m"></param>
        public void Update(PrintTemplate m)
        {
            // All five data columns are overwritten for the row with this prt_id. is_delete is not
            // touched, so an update leaves a deleted template deleted.
            string s_sql = @"update System_PrintTemplate set 
                           module=@module,
                           template_name=@template_name,
                           is_system=@is_system,
                           grf_file=@grf_file,
                           sql_where=@sql_where
                           where prt_id=@prt_id";
            SqlParameter[] arrParams ={ 
                                         new SqlParameter("@module",m.module),
                                         new SqlParameter("@template_name",m.template_name),
                                         new SqlParameter("@is_system",m.is_system),
                                         new SqlParameter("@grf_file",m.grf_file),
                                         new SqlParameter("@prt_id",m.prt_id) ,
                                         new SqlParameter("@sql_where",m.sql_where)
		                              };
            SqlUtil h = new SqlUtil();
            h.ExecuteNonQuery(s_sql, arrParams);

        }

        /// <summary>
        /// 取出一张打印模板
        /// </summary>
        /// <param name="prt_id"></param>
        /// <returns></returns>
        public PrintTemplate Get(int prt_id)
        {
            // Reads a template whatever its is_delete value; a missing prt_id gives a blank
            // PrintTemplate.
            PrintTemplate m = new PrintTemplate();
            string Sql = "select * from System_PrintTemplate where prt_id=@prt_id";
            SqlParameter[] arrParams ={ new SqlParameter("@prt_id", prt_id) };
            SqlUtil h = new SqlUtil();
            using (SqlDataReader dr = h.GetDataReader(Sql, arrParams))
            {
                while (dr.Read())
                {
                    // prt_id and is_system are converted directly to int, so those columns must be
                    // non-null in the row read.
                    m.prt_id = Convert.ToInt32(dr["prt_id"]);
                    m.module = dr["module"].ToString();
                    m.template_name = dr["template_name"].ToString();
                    m.is_system = Convert.ToInt32(dr["is_system"]);
                    m.grf_file = dr["grf_file"].ToString();
                    m.sql_where = dr["sql_where"].ToString();
                }
            }
            return m;
        }

        /// <summary>
        /// 删除打印模板
        /// </summary>
        /// <param name="prt_id"></param>
        public void Delete(int prt_id)
        {
            PrintTemplate m = new PrintTemplate();
            // This is a soft delete: the row stays and only is_delete becomes 1, so Get can still
            // read it.
            string s_sql = @"update System_PrintTemplate set is_delete=1 where prt_id in (@prt_id)";
            SqlParameter[] arrParams ={ new SqlParameter("@prt_id", prt_id)
        };
            SqlUtil h = new SqlUtil();
            h.ExecuteNonQuery(s_sql, arrParams);
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetList(string sql_where)
        {
            // isnull(is_delete,0)!=1 keeps rows whose flag is null or 0. sql_where is raw SQL
            // inserted right after that condition, so it must be empty or start with "and", e.g. "
            // and module='X'".
            string Sql = @"select * from System_PrintTemplate where isnull(is_delete,0)!=1 @sql_where order by prt_id";
            Sql = Sql.Replace("@sql_where", sql_where);
            SqlUtil h = new SqlUtil();
            DataTable dt = h.GetDataTable(Sql, null);
            return dt;
        }

        /// <summary>
        /// 获取列表－分页
        /// </summary>
        /// <returns></returns>
        public int GetList_TotalNumbers(Hashtable pg)
        {
            // The base count is an open "where 1=1 " for PageHelper.GetPageSQL to build on from
            // pg. The (int) cast unboxes count(1)'s int result.
            string Sql = "select count(1) from System_PrintTemplate where 1=1 ";
            PageHelper p = new PageHelper();
            Sql = p.GetPageSQL(Sql, pg, false);
            int iTotalNumbers = (int)new SqlUtil().ExecuteScalar(Sql, null);
            return iTotalNumbers;
        }
        #endregion

    }
}
