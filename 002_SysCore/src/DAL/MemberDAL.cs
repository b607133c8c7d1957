/*
 * Reads and writes member rows in System_Member, plus the member-role links in System_Member_Role
 * and the admin rows in System_Admin. Each method runs one SQL statement through a new SqlUtil,
 * except AddMemberRole, which runs two. Single-row reads fill a new Member from a data reader,
 * list reads return DataTables, and scalar queries answer counts, logins and the highest uid.
 * GetList and GetList_TotalNumbers form a pair: both pass the same pg table through
 * PageHelper.GetPageSQL, with true for the page and false for the count. GetByLogin resolves a uid
 * and then hands it to Get.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using SysCore.Control;

namespace SysCore.DAL
{
    public class MemberDAL
    {
        /// <summary>
        /// The insert lists no uid column, so the uid the new row receives is decided by
        /// System_Member, not by m.uid; status is written exactly as the caller set it.
        /// </summary>
        public void Add(SysCore.Model.Member m)
        {
            string sql = @"insert System_Member(username,nickname,password,status)
                           select @username,@nickname,@password,@status";


            SqlParameter[] parameters = { 
                                          new SqlParameter("@username", m.username),
                                          new SqlParameter("@nickname", m.nickname),
                                          new SqlParameter("@password", m.password),
                                          new SqlParameter("@status", m.status)
                                      };

            SqlUtil su = new SqlUtil();
            su.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// Overwrites all four data columns of the row whose uid equals m.uid, so every field on m
        /// must be filled, not just the changed ones; if no row has that uid, nothing changes.
        /// </summary>
        public void Update(SysCore.Model.Member m)
        {
            string sql = @"update System_Member set 
                           username=@username,
                           nickname=@nickname,
                           password=@password,
                           status=@status
                           where uid=@uid";


            SqlParameter[] parameters = { 
                                          new SqlParameter("@username", m.username),
                                          new SqlParameter("@nickname", m.nickname),
                                          new SqlParameter("@password", m.password),
                                          new SqlParameter("@status", m.status),
                                          new SqlParameter("@uid", m.uid)
                                      };

            SqlUtil su = new SqlUtil();
            su.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// When no row matches, the Member is returned exactly as its constructor left it; if
        /// several rows matched, each would overwrite m and the last one read would win.
        /// </summary>
        public SysCore.Model.Member Get(int? uid)
        {
            SysCore.Model.Member m = new Model.Member();

            string sql = @"select uid,username,nickname,password,
                            isnull(status,0) as status
                            from System_Member where uid=@uid";
            SqlParameter[] parameters = { 
                                          new SqlParameter("@uid", uid)
                                      };

            SqlUtil su = new SqlUtil();
            using (SqlDataReader rd = su.GetDataReader(sql, parameters))
            {
                while (rd.Read())
                {
                    m.uid = Convert.ToInt32(rd["uid"]);
                    m.username = rd["username"].ToString();
                    m.nickname = rd["nickname"].ToString();
                    m.password = rd["password"].ToString();
                    // isnull in the query replaces a NULL status with 0 before ToString, so
                    // callers never see an empty status from this method.
                    m.status = rd["status"].ToString();
                }
            }

            return m;
        }


        /// <summary>
        /// The single parameter inside in (...) carries one value, so only rows with exactly this
        /// uid are removed.
        /// </summary>
        public void Delete(int uid)
        {
            string sql = "delete System_Member where uid in (@uid)";

            SqlParameter[] parameters = { 
                                           new SqlParameter("@uid", uid)
                                      };

            SqlUtil su = new SqlUtil();
            su.ExecuteNonQuery(sql, parameters);

        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <param name="pg">此哈希表包含开始与结束行数，若要一页显示全部数据，包含表:XPage:SHOWALL:true</param>
        public DataTable GetList(Hashtable pg, string sql_select_field)
        {
            // pg must contain order_field: a missing key yields null and ToString throws. The
            // value ends up inside OVER(...), and ROW_NUMBER requires an ORDER BY there, so it
            // must be a whole clause such as 'order by uid desc'.
            string order_field = pg["order_field"].ToString();
            // The inner query adds status_name: NULL or 0 becomes '停用', any other value '启用'. For
            // example, NULL goes through isnull to 0 and gives '停用', while 2 gives '启用'. This lets
            // sql_select_field name status_name.
            string sql = @"select ROW_NUMBER() OVER(@order_field) AS row_num,@sql_select_field 
                from(
                    select m.*,
                    case when isnull(m.status,0)=0 then '停用' else '启用' end as status_name
                    from System_Member m
                )t
                where 1=1 ";

            // Both placeholders are replaced as plain text, not bound as parameters, so
            // sql_select_field must be a valid column list over the derived table t, e.g.
            // 'uid,username,status_name'.
            sql = sql.Replace("@order_field", order_field).Replace("@sql_select_field", sql_select_field);

            PageHelper ph = new PageHelper();
            // GetPageSQL receives the finished statement ending in 'where 1=1 ', with true; its
            // result is run with no parameters.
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
            // Counts straight from System_Member, without the status_name subquery, and passes the
            // same pg to GetPageSQL with false instead of true.
            string sql = "select count(1) from System_Member where 1=1 ";

            PageHelper ph = new PageHelper();
            sql = ph.GetPageSQL(sql, pg, false);

            SqlUtil su = new SqlUtil();
            // The (int) cast unboxes the scalar, which works because count(1) returns an SQL int.
            int total_numbers = (int)su.ExecuteScalar(sql, null);
            return total_numbers;
        }

        /// <summary>
        /// 根据查询条件获取列表，用于文本输入框JS自动完成
        /// </summary>
        public DataTable GetList_FastSearch(string keyword)
        {
            // Only members whose status is 1 qualify, with NULL counted as 0. The keyword may
            // appear anywhere in username or nickname, so 'an' matches both 'Dan' and 'anna', and
            // %, _ or [ inside it act as LIKE wildcards. At most ten rows are returned, ordered by
            // username.
            string sql = @"select top 10 uid,username,nickname from System_Member 
                       where isnull(status,0)=1 and (username like '%'+@keyword+'%' or nickname like '%'+@keyword+'%')
                       order by username";

            SqlParameter[] parameters = {
                                        new SqlParameter("@keyword",keyword)
                                        };
            SqlUtil su = new SqlUtil();
            DataTable dt = su.GetDataTable(sql, parameters);
            return dt;
        }

        /// <summary>
        /// 根据用户名密码验证登录
        /// </summary>
        public bool CheckLogin(SysCore.Model.Member u)
        {
            // True when at least one row has both username and password equal to the supplied
            // values; the password is compared with the column exactly as passed in.
            string sql = "select count(1) from System_Member where username=@username and password=@password";
            SqlParameter[] parameters = { 
                                           new SqlParameter("@username",u.username),
                                           new SqlParameter("@password",u.password)
                                           };

            SqlUtil su = new SqlUtil();
            int n = Convert.ToInt32(su.ExecuteScalar(sql, parameters));
            if (n > 0)
                return true;
            else
                return false;
        }

        public SysCore.Model.Member GetByLogin(string username, string password)
        {
            string sql = "select uid from System_Member where username=@username and password=@password";
            SqlParameter[] parameters = { 
                                           new SqlParameter("@username",username),
                                           new SqlParameter("@password",password)
                                           };

            SqlUtil su = new SqlUtil();
            // Convert.ToInt32 turns a null scalar into 0, so when nothing matches, Get(0) runs and
            // returns either the row with uid 0 or an unfilled Member.
            int uid = Convert.ToInt32(su.ExecuteScalar(sql, parameters));
            return Get(uid);
        }

        /// <summary>
        /// Replaces the member's role set. All existing links for uid are deleted first, then one
        /// link is inserted for each listed id that exists in System_Role. The delete and the
        /// insert are separate ExecuteNonQuery calls.
        /// </summary>
        public void AddMemberRole(int uid, string role_ids)
        {
            string sql = "delete System_Member_Role where user_id=@uid";
            // uid is an int, so its text form contains only digits and possibly a leading minus
            // sign.
            sql = sql.Replace("@uid", uid.ToString());

            SqlUtil su = new SqlUtil();
            su.ExecuteNonQuery(sql, null);

            SqlParameter[] role_parameters = null;
            // When role_ids is blank, sql still holds the delete statement, so the final call runs
            // that delete a second time and the member ends up with no roles.
            if (!string.IsNullOrWhiteSpace(role_ids))
            {
                // Because the insert selects from System_Role, ids that don't exist there are
                // skipped rather than inserted.
                sql = @"insert System_Member_Role(user_id,role_id) 
                    select @uid,id from
                    System_Role 
                    where id in (@role_ids)";

                sql = sql.Replace("@uid", uid.ToString());

                // Each id gets its own parameter. For example, '3, 7' splits into '3' and ' 7',
                // which are trimmed and bound as @role_id0='3' and @role_id1='7', and the clause
                // becomes 'id in (@role_id0,@role_id1)'.
                string[] ids = role_ids.Split(',');
                List<string> names = new List<string>();
                role_parameters = new SqlParameter[ids.Length];
                for (int i = 0; i < ids.Length; i++)
                {
                    names.Add("@role_id" + i);
                    // The values are bound as strings and compared with id on the server, so a
                    // non-numeric piece makes SQL Server raise a conversion error.
                    role_parameters[i] = new SqlParameter("@role_id" + i, ids[i].Trim());
                }

                sql = sql.Replace("@role_ids", string.Join(",", names));
            }
            su.ExecuteNonQuery(sql, role_parameters);
        }

        /// <summary>
        /// isnull turns the max of an empty table into 0, so the result is 0 when no members exist.
        /// </summary>
        public int GetMaxID()
        {
            string sql = "select isnull(max(uid),0) from System_Member";
            SqlUtil su = new SqlUtil();
            int max_id = (int)su.ExecuteScalar(sql, null);
            return max_id;
        }

        public bool IsBelongRole(int user_id, int role_id)
        {
            string sql = "select count(1) from System_Member_Role where user_id=@user_id and role_id=@role_id";
            SqlParameter[] parameters = {
                                        new SqlParameter("@user_id",user_id),
                                        new SqlParameter("@role_id",role_id)
                                        };
            SqlUtil su = new SqlUtil();
            int n = (int)su.ExecuteScalar(sql, parameters);
            // Only a count of exactly one returns true; no link, or duplicate links for the same
            // pair, return false.
            if (n == 1)
                return true;
            else
                return false;
        }

        /// <summary>
        /// Adds one System_Admin row for uid; RemoveAdmin deletes every row with that uid, so a
        /// single call clears repeated additions.
        /// </summary>
        public void AddAdmin(int uid)
        {
            string sql = "insert System_Admin(uid) select @uid";
            SqlParameter[] parameters = { 
                                        new SqlParameter("@uid",uid)
                                        };
            SqlUtil su = new SqlUtil();
            su.ExecuteNonQuery(sql, parameters);
        }

        public void RemoveAdmin(int uid)
        {
            string sql = "delete System_Admin where uid=@uid";
            SqlParameter[] parameters = { 
                                        new SqlParameter("@uid",uid)
                                        };
            SqlUtil su = new SqlUtil();
            su.ExecuteNonQuery(sql, parameters);
        }
    }
}
