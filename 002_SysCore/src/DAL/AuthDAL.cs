/*
 * Reads and writes authority codes in System_Auth, and their links to members and roles in
 * System_Member_Auth and System_Role_Auth. Each method builds one parameterised statement and runs
 * it through a new SqlUtil. Codes are treated as prefix-structured strings: the list,
 * module-delete and module-check methods append "%" and match with LIKE, so a module code selects
 * every authority code that starts with it. The two member checks call CheckUserIsAdmin first and
 * return true for any uid it accepts, before they query the link tables. CheckRoleHasAuth has no
 * such shortcut, and no state is kept between calls.
 */
using System;
using System.Linq;
using System.Data.SqlClient;
using SysCore;
using SysCore.Model;
using System.Data;

namespace SysCore.DAL
{
    /// <summary>
    /// 权限
    /// </summary>
    public class AuthDAL
    {
        #region 权限
        /// <summary>
        /// 添加权限
        /// </summary>
        /// <param name="m"></param>
        public void Add(Auth m)
        {
            // The insert-select adds exactly one row from the parameter values. Nothing here
            // checks first whether the auth_code already exists.
            string s_sql = @"insert System_Auth(auth_code,auth_name)
                           select @auth_code,@auth_name";
            SqlParameter[] arrParams ={ 
                                         new SqlParameter("@auth_code",m.auth_code), 
                                         new SqlParameter("@auth_name",m.auth_name)
		                              };
            SqlUtil h = new SqlUtil();
            h.ExecuteNonQuery(s_sql, arrParams);
        }

        /// <summary>
        /// 取得权限
        /// </summary>
        /// <param name="auth_code"></param>
        /// <returns></returns>
        public Auth Get(string auth_code)
        {
            // When no row matches the code, this blank Auth is returned rather than null, so
            // callers have to look at its fields to detect "not found".
            Auth m = new Auth();
            string Sql = "select auth_code,auth_name from System_Auth where auth_code=@auth_code";
            SqlParameter[] arrParams ={ new SqlParameter("@auth_code", auth_code) };
            SqlUtil h = new SqlUtil();
            using (SqlDataReader dr = h.GetDataReader(Sql, arrParams))
            {
                // If several rows share the code, each pass overwrites the fields and the last row
                // read wins.
                while (dr.Read())
                {
                    m.auth_code = dr["auth_code"].ToString();
                    m.auth_name = dr["auth_name"].ToString();
                }
            }
            return m;
        }

        /// <summary>
        /// 删除权限
        /// </summary>
        /// <param name="auth_code"></param>
        public void Delete(string auth_code)
        {
            Auth m = new Auth();
            // The IN list holds a single parameter, so auth_code is compared as one whole value.
            // Passing "a,b" deletes only a row whose code is literally "a,b".
            string s_sql = @"delete System_Auth where auth_code in (@auth_code)";
            SqlParameter[] arrParams ={ new SqlParameter("@auth_code", auth_code)
        };
            SqlUtil h = new SqlUtil();
            h.ExecuteNonQuery(s_sql, arrParams);
        }

        /// <summary>
        /// 获取列表
        /// </summary>
        /// <returns></returns>
        public DataTable GetList(string module)
        {
            string Sql = @"select a.*
                        from System_Auth a
                        where a.auth_code like @module
                        order by a.auth_code";
            // This is a prefix match: module "Sys" becomes "Sys%" and returns every code starting
            // with Sys. An empty or null module becomes "%" and returns all rows. Any "_" or "%"
            // inside module also acts as a LIKE wildcard.
            SqlParameter[] arrParams ={ new SqlParameter("@module", module + "%") };
            SqlUtil h = new SqlUtil();
            DataTable dt = h.GetDataTable(Sql, arrParams);
            return dt;
        }

        /// <summary>
        /// 获取权限目录树
        /// </summary>
        /// <returns></returns>
        public DataTable GetTree()
        {
            // The left outer join keeps every authority row. A code with no matching System_Module
            // row comes back with null module_code and module_name, and a code linked to two
            // modules comes back twice.
            string Sql = @"select a.*,m.module_code,m.module_name
                        from System_Auth a left outer join
                        System_Module m on a.auth_code = m.auth_code 
                        order by a.auth_code";
            SqlUtil h = new SqlUtil();
            DataTable dt = h.GetDataTable(Sql, null);
            return dt;
        }
        #endregion

        #region 预设权限

        /// <summary>
        /// 添加权限到会员
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="auth_code"></param>
        public void AddMemberAuth(int uid, string auth_code)
        {
            // Adds one direct member grant; nothing here stops the same uid/auth_code pair from
            // being inserted twice. CheckMemberHasAuth still returns true in that case, because it
            // only tests for a count above zero.
            string s_sql = @"insert System_Member_Auth(uid,auth_code) select @uid,@auth_code";
            SqlParameter[] arrParams ={ 									 
                                         new SqlParameter("@uid",uid)
                                         ,new SqlParameter("@auth_code",auth_code)
		                              };
            SqlUtil h = new SqlUtil();
            h.ExecuteNonQuery(s_sql, arrParams);
        }

        /// <summary>
        /// 添加权限到角色权限
        /// </summary>
        /// <param name="role_id"></param>
        /// <param name="auth_code"></param>
        public void AddRoleAuth(int role_id, string auth_code)
        {
            // This is the role counterpart of AddMemberAuth. A role's grants reach its members
            // through System_Member_Role in the check queries below.
            string s_sql = @"insert System_Role_Auth(role_id,auth_code) select @role_id,@auth_code";
            SqlParameter[] arrParams ={ 									 
                                         new SqlParameter("@role_id",role_id)
                                         ,new SqlParameter("@auth_code",auth_code)
		                              };
            SqlUtil h = new SqlUtil();
            h.ExecuteNonQuery(s_sql, arrParams);
        }

        /// <summary>
        /// 通过模块删除会员权限
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="module"></param>
        public void DeleteMemberAuthByModule(int uid, string module)
        {
            // Removes every direct grant of this uid whose code starts with module. For example,
            // module "Order" clears "Order_Add" and "Order_Del" but leaves other prefixes alone.
            // Grants the member inherits through roles are untouched.
            string Sql = "delete System_Member_Auth where uid=@uid and auth_code like @module";
            SqlParameter[] arrParams ={ new SqlParameter("@uid", uid), new SqlParameter("@module", module + "%") };
            SqlUtil h = new SqlUtil();
            h.ExecuteNonQuery(Sql, arrParams);
        }

        /// <summary>
        /// 通过模块删除角色权限
        /// </summary>
        /// <param name="role_id"></param>
        /// <param name="module"></param>
        public void DeleteRoleAuthByModule(int role_id, string module)
        {
            // Uses the same prefix rule as DeleteMemberAuthByModule, limited to one role_id.
            // Members keep any direct grants they hold for those codes and lose only what came
            // through this role.
            string Sql = "delete System_Role_Auth where role_id=@role_id and auth_code like @module";
            SqlParameter[] arrParams ={ new SqlParameter("@role_id", role_id), new SqlParameter("@module", module + "%") };
            SqlUtil h = new SqlUtil();
            h.ExecuteNonQuery(Sql, arrParams);
        }

        /// <summary>
        /// 检查会员是否有某权限
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="auth_code"></param>
        /// <returns></returns>
        public bool CheckMemberHasAuth(int uid, string auth_code)
        {
            bool tmp;
            // Admins bypass the grant tables entirely, so a uid accepted by CheckUserIsAdmin
            // passes for every code, even one that is not in System_Auth.
            if (this.CheckUserIsAdmin(uid))
            {
                return true;
            }
            else
            {
                // The derived table t merges direct grants with grants a member inherits through
                // roles. The first select names the columns, so mr.user_id appears as uid. UNION
                // ALL keeps duplicates, which only raises the count, and any count above zero
                // means granted.
                string Sql = @"select count(1) from(
	                        select uid,auth_code from System_Member_Auth
	                        union all
	                        select mr.user_id,ra.auth_code
	                        from System_Role_Auth ra 
	                        inner join System_Member_Role mr
	                        on ra.role_id=mr.role_id
                        )t where uid=@uid and t.auth_code=@auth_code";
                SqlParameter[] arrParams ={ new SqlParameter("@uid", uid),new SqlParameter("@auth_code", auth_code) };
                SqlUtil h = new SqlUtil();
                int iResult = Convert.ToInt32(h.ExecuteScalar(Sql, arrParams));
                tmp = (iResult <= 0) ? false : true;
                if (tmp)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }


        /// <summary>
        ///  检查会员有此模块的某个动作
        /// </summary>
        /// <param name="uid"></param>
        /// <param name="auth_code"></param>
        /// <returns></returns>
        public bool CheckMemberHasModuleAuth(int uid, string auth_code)
        {
            bool tmp;
            if (this.CheckUserIsAdmin(uid))
            {
                return true;
            }
            else
            {
                // Unlike CheckMemberHasAuth, this matches auth_code as a prefix, so asking for
                // "Order" succeeds if the member holds any code starting with "Order", directly or
                // through a role. Codes matching 'System_CommonModule_%' are left out of the
                // count; in LIKE, each "_" there matches any single character.
                string Sql = @"select count(1) from(
	                        select uid,auth_code from System_Member_Auth
	                        union all
	                        select mr.user_id,ra.auth_code
	                        from System_Role_Auth ra 
	                        inner join System_Member_Role mr
	                        on ra.role_id=mr.role_id
                        )t where uid=@uid and t.auth_code like @auth_code
                        and t.auth_code not like 'System_CommonModule_%'";
                SqlParameter[] arrParams ={ new SqlParameter("@uid", uid),new SqlParameter("@auth_code", auth_code + "%") };
                SqlUtil h = new SqlUtil();
                int iResult = Convert.ToInt32(h.ExecuteScalar(Sql, arrParams));
                tmp = (iResult <= 0) ? false : true;
                if (tmp)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// 检查角色是否有某权限
        /// </summary>
        /// <param name="role_id"></param>
        /// <param name="auth_code"></param>
        /// <returns></returns>
        public bool CheckRoleHasAuth(int role_id, string auth_code)
        {
            // Looks only at the role's own rows, with no admin shortcut and no prefix matching, so
            // the code must match exactly.
            string Sql = "select count(1) from System_Role_Auth where role_id=@role_id and auth_code=@auth_code";
            SqlParameter[] arrParams ={ new SqlParameter("@role_id", role_id),new SqlParameter("@auth_code", auth_code) };
            SqlUtil h = new SqlUtil();
            int iResult = Convert.ToInt32(h.ExecuteScalar(Sql, arrParams));
            if (iResult > 0) return true;
            return false;

        }

        /// <summary>
        /// 检查会员是否是超级管理员
        /// </summary>
        /// <param name="uid"></param>
        /// <returns></returns>
        public bool CheckUserIsAdmin(int uid)
        {
            string Sql = "select count(1) from System_Admin where uid=@uid";
            SqlParameter[] arrParams ={ new SqlParameter("@uid", uid) };
            SqlUtil h = new SqlUtil();
            // count(1) comes back as an int, which the direct cast unboxes. Only a count of
            // exactly one System_Admin row for this uid returns true.
            int iResult = (int)h.ExecuteScalar(Sql, arrParams);
            if (iResult == 1) return true;
            return false;
        }
        #endregion

    }
}
