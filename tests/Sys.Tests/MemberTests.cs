/*
 * Tests MemberDAL together with AuthDAL and RoleDAL. It covers adding, reading, updating and
 * deleting members, fast search, login checks, admin grants, paged lists with a status name, and
 * member-role links. It also holds the Column helper, which the other classes in this namespace
 * call to compare one DataTable column as a string array.
 */
using System.Collections;
using System.Data;
using System.Linq;
using SysCore;
using SysCore.DAL;
using SysCore.Model;
using Xunit;

namespace Sys.Tests
{
    [Collection("web")]
    public class MemberTests
    {
        readonly Web web;

        public MemberTests(Web web)
        {
            this.web = web;
        }

        /// <summary>
        /// Each row's value becomes a string in row order, and DBNull becomes an empty string.
        /// </summary>
        internal static string[] Column(DataTable dt, string column) => dt.Rows.Cast<DataRow>().Select(r => r[column].ToString()).ToArray();

        [Fact]
        public void MemberDAL_adds_edits_finds_and_deletes_members_and_administrators()
        {
            web.Run(() =>
            {
                var members = new MemberDAL();
                members.Add(new Member { username = "zhang", nickname = "张三", password = XTools.Encrypt("1"), status = "1" });
                members.Add(new Member { username = "zhao", nickname = "赵四", password = XTools.Encrypt("1"), status = "0" });
                // GetMaxID gives the highest uid, which belongs to the member just added.
                int uid = members.GetMaxID();
                Member m = members.Get(uid);
                Assert.Equal("zhao", m.username);
                Assert.Equal("0", m.status);
                // Fast search matches user name or nickname but returns only enabled members.
                // zhao, with status 0, is left out until it is enabled below.
                Assert.Equal(new[] { "zhang" }, Column(members.GetList_FastSearch("zh"), "username"));
                Assert.Equal(new[] { "zhang" }, Column(members.GetList_FastSearch("张"), "username"));

                m.status = "1";
                m.nickname = "赵六";
                members.Update(m);
                Assert.Equal("赵六", members.Get(uid).nickname);
                Assert.Equal(new[] { "zhang", "zhao" }, Column(members.GetList_FastSearch("zh"), "username"));
                // CheckLogin and GetByLogin compare against the stored hash, so the caller passes
                // the hashed password.
                Assert.True(members.CheckLogin(new Member { username = "zhao", password = XTools.Encrypt("1") }));
                Assert.False(members.CheckLogin(new Member { username = "zhao", password = XTools.Encrypt("2") }));
                Assert.Equal(uid, members.GetByLogin("zhao", XTools.Encrypt("1")).uid);

                // Admin rights are granted and removed through MemberDAL and read back through
                // AuthDAL.
                members.AddAdmin(uid);
                Assert.True(new AuthDAL().CheckUserIsAdmin(uid));
                members.RemoveAdmin(uid);
                Assert.False(new AuthDAL().CheckUserIsAdmin(uid));
                members.Delete(uid);
                Assert.Equal(0, members.Get(uid).uid);
                // GetMaxID reads the current highest uid, so after the delete it falls back to the
                // previous member.
                Assert.Equal(uid - 1, members.GetMaxID());
            });
        }

        [Fact]
        public void MemberDAL_GetList_gives_one_page_in_order_with_the_status_name_and_counts_them_all()
        {
            web.Run(() =>
            {
                var members = new MemberDAL();
                // This adds five members, page1 to page5; i % 2 gives odd ones status 1 and even
                // ones status 0.
                for (int i = 1; i <= 5; i++)
                    members.Add(new Member { username = "page" + i, nickname = "P" + i, password = "x", status = (i % 2).ToString() });
                var pg = new Hashtable { { "order_field", "order by username desc" }, { "page", "2" }, { "page_size", "2" }, { "sql_end", "and username like 'page%'" } };
                DataTable dt = members.GetList(pg, "username,status_name");
                // In descending order the names run from page5 to page1, so page 2 of size 2 holds
                // page3 and page2.
                Assert.Equal(new[] { "page3", "page2" }, Column(dt, "username"));
                // status_name turns status 1 into the enabled text and 0 into the disabled text.
                Assert.Equal(new[] { "启用", "停用" }, Column(dt, "status_name"));
                // The count ignores page and page_size and counts all five matches.
                Assert.Equal(5, members.GetList_TotalNumbers(pg));
                // Without username in the field list, the outer order by username has no column to
                // bind to, so the database throws.
                Assert.Throws<System.Data.SqlClient.SqlException>(() => members.GetList(pg, "status_name"));
            });
        }

        [Fact]
        public void RoleDAL_keeps_roles_and_AddMemberRole_replaces_the_roles_of_a_member()
        {
            web.Run(() =>
            {
                var roles = new RoleDAL();
                // CheckExist looks a role up by its name.
                Assert.False(roles.CheckExist("Buyer"));
                roles.Add(new Role { role_name = "Buyer", status = "1" });
                roles.Add(new Role { role_name = "Seller", status = "0" });
                Assert.True(roles.CheckExist("Buyer"));
                var pg = new Hashtable { { "order_field", "order by id" }, { "page", "1" }, { "page_size", "10" }, { "sql_end", "and role_name in ('Buyer','Seller')" } };
                // Rows come back in id order, so row 0 is Buyer and row 1 is Seller.
                DataTable dt = roles.GetList(pg, "id,role_name,status_name");
                Assert.Equal(new[] { "启用", "停用" }, Column(dt, "status_name"));
                Assert.Equal(2, roles.GetList_TotalNumbers(pg));
                int buyer = (int)dt.Rows[0]["id"], seller = (int)dt.Rows[1]["id"];
                Role r = roles.Get(seller);
                r.role_name = "Vendor";
                r.status = "1";
                roles.Update(r);
                Assert.Equal("Vendor", roles.Get(seller).role_name);

                var members = new MemberDAL();
                // AddMemberRole takes a comma list of role ids, spaces allowed, and replaces the
                // member's roles with exactly that list.
                members.AddMemberRole(1, buyer + ", " + seller);
                Assert.True(members.IsBelongRole(1, buyer));
                Assert.True(members.IsBelongRole(1, seller));
                // Passing only Seller drops Buyer, and an empty list removes every role.
                members.AddMemberRole(1, seller.ToString());
                Assert.False(members.IsBelongRole(1, buyer));
                members.AddMemberRole(1, "");
                Assert.False(members.IsBelongRole(1, seller));
                // Deleting by id removes the role, so a lookup by its name then fails.
                roles.Delete(buyer);
                Assert.False(roles.CheckExist("Buyer"));
            });
        }
    }
}
