/*
 * Stores and reads System_Config settings rows, each method running one SQL statement through a
 * new SqlUtil. Add writes new rows, Update rewrites a row found by cf_id, and GetByCode reads a
 * row back by cf_code. GetList and GetList_TotalNumbers return filtered or counted sets.
 * GetModuleList groups settings by the System_Module whose auth_code equals a row's category.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using SysCore;
using System.Collections;
using System.Data;
using SysCore.Control;

namespace SysCore.DAL
{
    public class ConfigDAL
    {
        #region 管理
        /// <summary>
        /// 添加
        /// </summary>
        /// <param name="m"></param>
        public void Add(Config m)
        {
            string s_sql = @"insert System_Config(cf_code,cf_name,cf_value,category,cf_type,value_list,cf_intro)
                           select @cf_code,@cf_name,@cf_value,@category,@cf_type,@value_list,@cf_intro";
            SqlParameter[] arrParams ={ 
                                         new SqlParameter("@cf_code",m.cf_code),
                                         new SqlParameter("@cf_name",m.cf_name),
                                         new SqlParameter("@cf_value",m.cf_value),
                                         new SqlParameter("@category",m.category),
                                         new SqlParameter("@cf_type",m.cf_type),
                                         new SqlParameter("@value_list",m.value_list),
                                         new SqlParameter("@cf_intro",m.cf_intro)
		                              };
            SqlUtil h = new SqlUtil();
            h.ExecuteNonQuery(s_sql, arrParams);
        }

        /// <summary>
        /// 修改
        /// </summary>
        /// <param name="m"></param>
        public void Update(Config m)
        {
            // Every column is overwritten from m, cf_code included, and the row is located only by
            // cf_id, so m.cf_id must be the existing row's id. Parameters bind by name, so their
            // order in the array need not follow the SQL.
            string s_sql = @"update System_Config set 
                            cf_code=@cf_code,
                            cf_name=@cf_name,
                            cf_value=@cf_value,
                            category=@category,
                            cf_type=@cf_type,
                            value_list=@value_list,
                            cf_intro=@cf_intro
                           where cf_id=@cf_id";
            SqlParameter[] arrParams ={ 
                                         new SqlParameter("@cf_code",m.cf_code),
                                         new SqlParameter("@cf_name",m.cf_name),
                                         new SqlParameter("@cf_value",m.cf_value),
                                         new SqlParameter("@cf_intro",m.cf_intro),
                                         new SqlParameter("@category",m.category),
                                         new SqlParameter("@cf_type",m.cf_type),
                                         new SqlParameter("@value_list",m.value_list),
                                         new SqlParameter("@cf_id",m.cf_id)
		                              };
            SqlUtil h = new SqlUtil();
            h.ExecuteNonQuery(s_sql, arrParams);
        }


        /// <summary>
        /// 通过代码
        /// </summary>
        /// <param name="cf_code"></param>
        /// <returns></returns>
        public Config GetByCode(string cf_code)
        {
            // Returns a blank Config when no row has this code. If more than one row does, the
            // last row read overwrites the fields.
            Config m = new Config();
            string Sql = "select * from System_Config where cf_code=@cf_code";
            SqlParameter[] arrParams ={ new SqlParameter("@cf_code", cf_code) };
            SqlUtil h = new SqlUtil();
            using (SqlDataReader dr = h.GetDataReader(Sql, arrParams))
            {
                while (dr.Read())
                {
                    // Columns are read by name, so select * must keep returning these eight
                    // columns; cf_id is converted directly to int.
                    m.cf_id = Convert.ToInt32(dr["cf_id"]);
                    m.cf_code = dr["cf_code"].ToString();
                    m.cf_name = dr["cf_name"].ToString();
                    m.cf_value = dr["cf_value"].ToString();
                    m.cf_intro = dr["cf_intro"].ToString();
                    m.category = dr["category"].ToString();
                    m.cf_type = dr["cf_type"].ToString();
                    m.value_list = dr["value_list"].ToString();
                }
            }
            return m;
        }

        /// <summary>
        /// 删除
        /// </summary>
        /// <param name="cf_id"></param>
        public void Delete(int cf_id)
        {
            Config m = new Config();
            // Removes the row outright; the single parameter in the IN list matches one cf_id.
            string s_sql = @"delete System_Config where cf_id in (@cf_id)";
            SqlParameter[] arrParams ={ new SqlParameter("@cf_id", cf_id)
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
            // sql_where is pasted in as raw SQL text after "where 1=1", so it must be empty or
            // begin with a connective. For example, " and category='x'" yields "... where 1=1  and
            // category='x' order by cf_id asc". A null sql_where makes Replace drop the
            // placeholder, which returns the whole table.
            string Sql = @"select * from System_Config where 1=1 @sql_where order by cf_id asc";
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
            // The count starts from an open "where 1=1 ", so the text PageHelper.GetPageSQL builds
            // from pg can extend it. The (int) cast unboxes the int that count(1) returns.
            string Sql = "select count(1) from System_Config where 1=1 ";
            PageHelper p = new PageHelper();
            Sql = p.GetPageSQL(Sql, pg, false);
            int iTotalNumbers = (int)new SqlUtil().ExecuteScalar(Sql, null);
            return iTotalNumbers;
        }
        #endregion

        #region 系统设置
        /// <summary>
        ///获取系统设置模块
        /// </summary>
        /// <returns></returns>
        public DataTable GetModuleList()
        {
            // The left join starts from System_Config, so a category with no matching module still
            // yields one grouped row whose sort, module_code and module_name are all null.
            // Grouping collapses the many settings per module into one row, ordered by the
            // module's sort value.
            string Sql = @"select m.sort,m.module_code,m.module_name from System_Config c
                            left join System_Module m on c.category=m.auth_code
                            group by m.sort,m.module_code,m.module_name
                            order by m.sort";
            SqlUtil h = new SqlUtil();
            DataTable dt = h.GetDataTable(Sql, null);
            return dt;
        }

        #endregion
    }
}
