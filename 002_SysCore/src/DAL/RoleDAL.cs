/*
 * Keeps System_Role rows, each a role name and status addressed by id. Add, Update, Get and Delete
 * each run one statement through a new SqlUtil. GetList and GetList_TotalNumbers pass the same pg
 * table through PageHelper.GetPageSQL, with true for the page and false for the count. CheckExist
 * looks a role up by name.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using SysCore.Control;


namespace SysCore.DAL
{
    public class RoleDAL
    {
        /// <summary>
        /// 添加角色
        /// </summary>
        public void Add(SysCore.Model.Role m)
        {
            // id is not in the column list, so the new role's id is decided by System_Role rather
            // than by m.id.
            string sql = @"insert System_Role(role_name,status)
                           select @role_name,@status";


            SqlParameter[] parameters = { 
                                          new SqlParameter("@role_name",m.role_name),
                                          new SqlParameter("@status", m.status)
                                      };

            SqlUtil su = new SqlUtil();
            su.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// 更新角色
        /// </summary>
        public void Update(SysCore.Model.Role m)
        {
            // Both columns are overwritten for the row matching m.id, so m.role_name and m.status
            // must both hold the values to keep.
            string sql = @"update System_Role set 
                           role_name=@role_name,
                           status=@status
                           where id=@id";


            SqlParameter[] parameters = { 
                                          new SqlParameter("@role_name",m.role_name),
                                          new SqlParameter("@status", m.status),
                                          new SqlParameter("@id", m.id)
                                      };

            SqlUtil su = new SqlUtil();
            su.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// 获取某一角色
        /// </summary>
        public SysCore.Model.Role Get(int id)
        {
            // With no matching row, m is returned as constructed; otherwise the last row read
            // fills it.
            SysCore.Model.Role m = new Model.Role();

            string sql = @"select id,role_name,status from System_Role where id=@id";
            SqlParameter[] parameters = { 
                                          new SqlParameter("@id", id)
                                      };

            SqlUtil su = new SqlUtil();
            using (SqlDataReader rd = su.GetDataReader(sql, parameters))
            {
                while (rd.Read())
                {
                    m.id = Convert.ToInt32(rd["id"]);
                    m.role_name = rd["role_name"].ToString();
                    // Unlike MemberDAL.Get, status is read without isnull, so a NULL status
                    // becomes "" here instead of 0.
                    m.status = rd["status"].ToString();
                }
            }

            return m;
        }

        /// <summary>
        /// 删除角色
        /// </summary>
        public void Delete(int id)
        {
            // One parameter holds one id, so only the role with exactly this id is deleted.
            string sql = "delete System_Role where id in (@id)";
            SqlParameter[] parameters = { 
                                           new SqlParameter("@id", id)
                                      };

            SqlUtil su = new SqlUtil();
            su.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="pg">此哈希表包含开始与结束行数，若要一页显示全部数据，包含表:XPage:SHOWALL:true</param>
        public DataTable GetList(Hashtable pg,string sql_select_field)
        {
            // pg must contain order_field, and ROW_NUMBER needs its value to be a full ORDER BY
            // clause such as 'order by id'; a missing key makes ToString throw.
            string order_field = pg["order_field"].ToString();
            // The inner query adds status_name: NULL or 0 becomes '停用', any other status '启用'.
            string sql = @"SELECT ROW_NUMBER() OVER(@order_field) AS row_num,@sql_select_field
            FROM(
                select *,case when isnull(status,0)=0 then '停用' else '启用' end as status_name from System_Role
            )t where 1=1 ";

            // Both placeholders are substituted as plain text, so sql_select_field must name
            // columns of the derived table t, e.g. 'id,role_name,status_name'.
            sql = sql.Replace("@order_field", order_field).Replace("@sql_select_field", sql_select_field);

            PageHelper ph = new PageHelper();
            sql = ph.GetPageSQL(sql, pg, true);

            SqlUtil su = new SqlUtil();
            DataTable dt = su.GetDataTable(sql, null);
            return dt;
        }

        /// <summary>
        /// 获取列表记录数
        /// </summary>
        public int GetList_TotalNumbers(Hashtable pg)
        {
            // Counts straight from System_Role, without the status_name subquery, passing the same
            // pg to GetPageSQL with false.
            string sql = "select count(1) from System_Role where 1=1 ";

            PageHelper ph = new PageHelper();
            sql = ph.GetPageSQL(sql, pg, false);

            SqlUtil su = new SqlUtil();
            int total_numbers = (int)su.ExecuteScalar(sql, null);
            return total_numbers;
        }

        public bool CheckExist(string role_name)
        {
            // Whole-name equality, so whether 'Admin' matches 'admin' depends on the column's
            // collation; one or more matching rows give true.
            string sql = "select count(1) from System_Role where role_name=@role_name";
            SqlParameter[] parameters = {
                                        new SqlParameter("@role_name",role_name)
                                        };
            SqlUtil su = new SqlUtil();
            int n = Convert.ToInt32(su.ExecuteScalar(sql, parameters));
            if (n > 0)
                return true;
            else
                return false;
        }
    }
}
