/*
 * Manages System_ModuleFormat rows, each holding per-field settings for a module, addressed by an
 * id the caller supplies. Add and update write a ModuleFormat by that id, and the single-row read
 * fills one back with NULLs in most columns replaced by defaults. GetModuleFormatList and its
 * count return only the rows not marked hidden, both sent through PageHelper.GetPageSQL with the
 * same pg table. Every statement runs through a new SqlUtil.
 */
using System;
using System.Collections;
using System.Linq;
using System.Data;
using System.Data.SqlClient;
using SysCore.Control;

namespace SysCore.DAL
{
    public class ModuleFormatDAL
    {
        /// <summary>
        /// 添加
        /// </summary>
        public void AddModuleFormat(SysCore.Model.ModuleFormat m)
        {
            // id is written from m.id, so the caller chooses it. can_edit and color are not in the
            // column list, so this insert never sets them; UpdateModuleFormat is the only method
            // here that writes them.
            string sql = @"insert System_ModuleFormat(id,module,field,field_name,title,width,sort,show,hidden,auth_view,auth_edit,sum_field,type,default_value)
                           select @id,@module,@field,@field_name,@title,@width,@sort,@show,@hidden,@auth_view,@auth_edit,@sum_field,@type,@default_value";


            SqlParameter[] parameters = {
                                        new SqlParameter("@id",m.id),
                                        new SqlParameter("@module",m.module),
                                        new SqlParameter("@field",m.field),
                                        new SqlParameter("@field_name",m.field_name),
                                        new SqlParameter("@title",m.title),
                                        new SqlParameter("@width",m.width),
                                        new SqlParameter("@sort",m.sort),
                                        new SqlParameter("@show",m.show),
                                        new SqlParameter("@hidden",m.hidden),
                                        new SqlParameter("@auth_view",m.auth_view),
                                        new SqlParameter("@auth_edit",m.auth_edit),
                                        new SqlParameter("@sum_field",m.sum_field),
                                        new SqlParameter("@type",m.type),
                                        new SqlParameter("@default_value",m.default_value)
                                        };

            SqlUtil su = new SqlUtil();
            su.ExecuteNonQuery(sql, parameters);
        }

        /// <summary>
        /// 更新
        /// </summary>
        public void UpdateModuleFormat(SysCore.Model.ModuleFormat m)
        {
            // Rewrites every column except id, including can_edit and color, for the row whose id
            // equals m.id; if no row has that id, nothing changes.
            string sql = @" update System_ModuleFormat set 
                            module=@module,
                            field=@field,
                            field_name=@field_name,
                            title=@title,
                            width=@width,
                            sort=@sort,
                            show=@show,
                            hidden=@hidden,
                            auth_view=@auth_view,
                            auth_edit=@auth_edit,
                            sum_field=@sum_field,
                            can_edit=@can_edit,
                            color=@color,
                            type=@type,
                            default_value=@default_value
                            where id=@id";


            SqlParameter[] parameters = {
                                        new SqlParameter("@id",m.id),
                                        new SqlParameter("@module",m.module),
                                        new SqlParameter("@field",m.field),
                                        new SqlParameter("@field_name",m.field_name),
                                        new SqlParameter("@title",m.title),
                                        new SqlParameter("@width",m.width),
                                        new SqlParameter("@sort",m.sort),
                                        new SqlParameter("@show",m.show),
                                        new SqlParameter("@hidden",m.hidden),
                                        new SqlParameter("@auth_view",m.auth_view),
                                        new SqlParameter("@auth_edit",m.auth_edit),
                                        new SqlParameter("@sum_field",m.sum_field),
                                        new SqlParameter("@can_edit",m.can_edit),
                                        new SqlParameter("@color",m.color),
                                        new SqlParameter("@type",m.type),
                                        new SqlParameter("@default_value",m.default_value)
                                        };

            SqlUtil su = new SqlUtil();
            su.ExecuteNonQuery(sql, parameters);
        }


        public SysCore.Model.ModuleFormat GetModuleFormat(int id)
        {
            SysCore.Model.ModuleFormat m = new Model.ModuleFormat();

            // isnull supplies '' or 0 for the optional columns, but id, width, sort, show and
            // hidden are read without it, so a NULL in any of them makes Convert.ToInt32 throw.
            // module, field, field_name and title still become "" on NULL through DBNull.ToString.
            string sql = @"select id,module,field,field_name,title,width,sort,show,hidden,
                            isnull(auth_view,'') as auth_view,isnull(auth_edit,'') as auth_edit,
                            isnull(sum_field,0) as sum_field,isnull(color,'') as color,
                            isnull(can_edit,0) as can_edit,isnull(type,'') as type,isnull(default_value,'') as default_value
                            from System_ModuleFormat where id=@id";
            SqlParameter[] parameters = { 
                                          new SqlParameter("@id", id)
                                      };

            SqlUtil su = new SqlUtil();
            using (SqlDataReader rd = su.GetDataReader(sql, parameters))
            {
                // With no matching row, m is returned as constructed; otherwise each row read
                // overwrites it.
                while (rd.Read())
                {
                    m.id = Convert.ToInt32(rd["id"]);
                    m.module = rd["module"].ToString();
                    m.field = rd["field"].ToString();
                    m.field_name = rd["field_name"].ToString();
                    m.title = rd["title"].ToString();
                    m.width = Convert.ToInt32(rd["width"]);
                    m.sort = Convert.ToInt32(rd["sort"]);
                    m.show = Convert.ToInt32(rd["show"]);
                    m.hidden = Convert.ToInt32(rd["hidden"]);
                    m.auth_view = rd["auth_view"].ToString();
                    m.auth_edit = rd["auth_edit"].ToString();
                    // (int) unboxes rather than converts, so this line works only when sum_field
                    // comes back as an SQL int; any other numeric type throws
                    // InvalidCastException.
                    m.sum_field = (int)rd["sum_field"];
                    m.can_edit = Convert.ToInt32(rd["can_edit"]);
                    m.color = rd["color"].ToString();
                    m.type = rd["type"].ToString();
                    m.default_value = rd["default_value"].ToString();
                }
            }

            return m;

        }

        public void DeleteModuleFormat(int id)
        {
            // One parameter holds one id, so only the row with exactly this id is deleted.
            string sql = "delete System_ModuleFormat where id in (@id)";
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
        public DataTable GetModuleFormatList(Hashtable pg)
        {
            // pg must contain order_field, and its value is placed inside OVER(...) by
            // concatenation, so it must be a complete ORDER BY clause such as 'order by sort'; a
            // missing key makes ToString throw.
            string order_field = pg["order_field"].ToString();
            // Only rows with hidden NULL or 0 are listed, across all modules, since there is no
            // filter on module. show_convert is '显示' only when show equals 1, so 0, 2 or NULL all
            // give '隐藏', because NULL=1 is not true.
            string sql = "select ROW_NUMBER() OVER(" + order_field + ") AS row_num,id,field,field_name,title,sort,width,show,case when show=1 then '显示' else '隐藏' end as show_convert,auth_view,sum_field,type,default_value  from System_ModuleFormat where isnull(hidden,0)=0 ";

            PageHelper ph = new PageHelper();
            sql = ph.GetPageSQL(sql, pg, true);

            SqlUtil su = new SqlUtil();
            DataTable dt = su.GetDataTable(sql, null);
            return dt;
        }

        /// <summary>
        /// 获取列表记录数
        /// </summary>
        public int GetModuleFormatList_TotalNumbers(Hashtable pg)
        {
            // Uses the same hidden filter as GetModuleFormatList, so the total counts the same set
            // of rows that list pages through.
            string sql = "select count(1) from System_ModuleFormat where isnull(hidden,0)=0 ";

            PageHelper ph = new PageHelper();
            sql = ph.GetPageSQL(sql, pg, false);

            SqlUtil su = new SqlUtil();
            int total_numbers = (int)su.ExecuteScalar(sql, null);
            return total_numbers;
        }
    }
}
