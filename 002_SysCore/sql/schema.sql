-- Tables of an account-set database (xplat<db_id>), as the SQL in SysCore and SysReport reads and writes them.
create table System_Auth(auth_code nvarchar(100) primary key, auth_name nvarchar(100));
create table System_Admin(uid int);
create table System_Member(uid int identity(1,1) primary key, username nvarchar(50), nickname nvarchar(50), password nvarchar(50), status int);
create table System_Member_Auth(uid int, auth_code nvarchar(100));
create table System_Member_Role(user_id int, role_id int);
create table System_Role(id int identity(1,1) primary key, role_name nvarchar(50), status int);
create table System_Role_Auth(role_id int, auth_code nvarchar(100));
create table System_Module(id int identity(1,1) primary key, category nvarchar(50), module_code nvarchar(50), module_name nvarchar(50),
    sort int, auth_code nvarchar(100), node_img nvarchar(100), url nvarchar(200), flow_url nvarchar(200));
create table System_ModuleFormat(id int primary key, module nvarchar(50), field nvarchar(50), field_name nvarchar(50), title nvarchar(50),
    width int, sort int, show int, hidden int, auth_view nvarchar(100), auth_edit nvarchar(100), sum_field int, can_edit int,
    color nvarchar(20), type nvarchar(20), can_select int, default_value nvarchar(100));
create table System_ModuleScript(ms_id int identity(1,1) primary key, ms_code nvarchar(50), ms_name nvarchar(50), ms_type nvarchar(20),
    remark nvarchar(200), script nvarchar(max));
create table System_Config(cf_id int identity(1,1) primary key, cf_code nvarchar(50), cf_name nvarchar(50), cf_value nvarchar(200),
    cf_intro nvarchar(200), category nvarchar(100), cf_type nvarchar(20), value_list nvarchar(200));
create table System_DepAuth(da_id int identity(1,1) primary key, uid int, dep_id int);
create table System_WhAuth(wa_id int identity(1,1) primary key, uid int, wh_id int);
create table System_OnlineUsers(ou_id int identity(1,1) primary key, u_id int, login_date datetime, ip nvarchar(50));
create table System_PrintTemplate(prt_id int identity(1,1) primary key, module nvarchar(50), template_name nvarchar(50), is_system int,
    grf_file nvarchar(200), sql_where nvarchar(500), is_delete int);
create table System_UserLog(log_id int identity(1,1) primary key, module nvarchar(50), op_type nvarchar(50), order_id int,
    order_number nvarchar(50), uid int, nickname nvarchar(50), login_date datetime, system_date datetime, ip_addr nvarchar(50));
create table System_XReport(xr_id int identity(1,1) primary key, module_code nvarchar(50), module_name nvarchar(50),
    column_names nvarchar(max), filters nvarchar(500), keywords nvarchar(500), date1 nvarchar(50), date2 nvarchar(50),
    textbox1 nvarchar(50), textbox2 nvarchar(50), order_field nvarchar(200), html nvarchar(max), temp_sql nvarchar(max), report_sql nvarchar(max));
create table System_XReportFilter(xf_id int identity(1,1) primary key, xf_code nvarchar(50), xf_name nvarchar(50), xf_sql nvarchar(max));
GO
-- The one administrator: admin, password admin (stored as XTools.Encrypt makes it: SHA1, upper-case hex).
insert System_Member(username, nickname, password, status) select 'admin', 'Administrator', 'D033E22AE348AEB5660FC2140AEC35850C4DA997', 1;
insert System_Admin(uid) select 1;
GO
