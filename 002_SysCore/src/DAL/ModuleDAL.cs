/*
 * Stores and looks up System_Module rows, each carrying a code, name, category, sort order, auth
 * code, image and two URLs. Each method builds one SQL statement and runs it through a new
 * SqlUtil. Lookups by code fill a Module from a reader, list queries return DataTables ordered by
 * sort, and CheckExist reports whether a code is already present. GetByCode, Delete and CheckExist
 * all key on module_code, not on id.
 */
using System;
using System.Linq;
using System.Data;
using System.Data.SqlClient;

namespace SysCore.DAL
{
    public class ModuleDAL
    {
        /// <summary>
        /// The column list leaves out id, so the new row's id is decided by System_Module rather
        /// than by m.id.
        /// </summary>
        public void Add(SysCore.Model.Module m)
        {
            string sql = @"insert System_Module(category,module_code,module_name,sort,auth_code,node_img,url,flow_url)
                           select @category,@module_code,@module_name,@sort,@auth_code,@node_img,@url,@flow_url";


            SqlParameter[] parameters = { 
                                          new SqlParameter("@category",m.category),
                                          new SqlParameter("@id", m.id),
                                          new SqlParameter("@module_code", m.module_code),
                                          new SqlParameter("@module_name", m.module_name),
                                          new SqlParameter("@sort",m.sort),
                                          new SqlParameter("@auth_code",m.auth_code),
                                          new SqlParameter("@node_img",m.node_img),
                                          new SqlParameter("@url", m.url),
                                          new SqlParameter("@flow_url", m.flow_url)
                                      };

            SqlUtil su = new SqlUtil();
            su.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// Rows come back ordered by sort and each one overwrites m, so if several rows share the
        /// code, the last in sort order is returned; with no row, m stays as constructed. A NULL id
        /// or sort makes Convert.ToInt32 throw, while NULL text columns become empty strings
        /// through DBNull.ToString.
        /// </summary>
        public SysCore.Model.Module GetByCode(string module_code)
        {
            SysCore.Model.Module m = new Model.Module();

            string sql = @"select * from System_Module where module_code=@module_code order by sort";
            SqlParameter[] parameters = { 
                                          new SqlParameter("@module_code",module_code)
                                      };

            SqlUtil su = new SqlUtil();
            using (SqlDataReader rd = su.GetDataReader(sql, parameters))
            {
                while (rd.Read())
                {
                    m.id = Convert.ToInt32(rd["id"]);
                    m.module_code = rd["module_code"].ToString();
                    m.module_name = rd["module_name"].ToString();
                    m.category = rd["category"].ToString();
                    m.auth_code = rd["auth_code"].ToString();
                    m.sort = Convert.ToInt32(rd["sort"]);
                    m.node_img = rd["node_img"].ToString();
                    m.url = rd["url"].ToString();
                    m.flow_url = rd["flow_url"].ToString();
                }
            }

            return m;
        }


        public void Delete(string module_code)
        {
            // The code is one parameter, so a value such as 'a,b' is compared as a single code and
            // is not split into two.
            string sql = "delete System_Module where module_code in (@module_code)";

            SqlParameter[] parameters = { 
                                           new SqlParameter("@module_code", module_code)
                                      };

            SqlUtil su = new SqlUtil();
            su.ExecuteNonQuery(sql, parameters);

        }

        public DataTable GetList(string where)
        {
            string sql = @"select * from System_Module where 1=1 @where order by sort ";

            // where is inserted as text right after 'where 1=1', so it must be empty or start with
            // 'and'. For example, " and category='sys'" yields "where 1=1  and category='sys'
            // order by sort". A null where simply removes the placeholder, because String.Replace
            // treats a null replacement as empty.
            sql = sql.Replace("@where", where);

            SqlUtil su = new SqlUtil();
            DataTable dt = su.GetDataTable(sql, null);
            return dt;
        }

        public DataTable GetListByCategory(string category)
        {
            // Exact match on category, with every matching row returned unpaged and ordered by
            // sort.
            string sql = @"select * from System_Module where category=@category order by sort ";
            SqlParameter[] parameters = {
                                        new SqlParameter("@category",category)
                                        };

            SqlUtil su = new SqlUtil();
            DataTable dt = su.GetDataTable(sql, parameters);
            return dt;
        }

        /// <summary>
        /// True when any row has this code; several duplicates count the same as one.
        /// </summary>
        public bool CheckExist(string module_code)
        {
            string sql = "select count(1) from System_Module where module_code=@module_code";
            SqlParameter[] parameters = {
                                        new SqlParameter("@module_code",module_code)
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
