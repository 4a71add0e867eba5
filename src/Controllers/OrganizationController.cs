/*
 * Serves JSON endpoints under api/Organization that list, fetch, add, update and delete rows of
 * the corps, depts, users and staffstatus tables through the shared Comm.SqlSugarHelper.db client.
 * Each action first passes the TokenAuthorize filter. It then either runs raw SQL through db.Ado
 * and wraps the DataTable with Comm.RESULT, or builds an Insertable, Updateable or Deleteable
 * command from the posted data and answers with the matching Comm.RESULT_* wrapper. Every action
 * catches its exceptions and returns them as Comm.ErrorMessage payloads. Adding and deleting a
 * user write both users and staffstatus inside one transaction on the shared client.
 */
using System;
using System.Collections.Generic;
using System.Security.Claims;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Utils;
using Utils.Jwt;
using Sugar.Enties;
using Microsoft.Extensions.Caching.Memory;
using NLog;
using PMS.NetCore.Filter;
using SqlSugar;
using Senparc.CO2NET;
using Senparc.CO2NET.Cache;

namespace PMS.NetCore.Controllers
{
    /// <summary>
    /// ServiceFilter resolves TokenAuthorize from the DI container on each request. The filter must
    /// stay registered (Startup adds it as scoped), or requests to this controller cannot be
    /// served.
    /// </summary>
    [Produces("application/json;charset=UTF-8")]
    [ServiceFilter(typeof(TokenAuthorize))]
    [Route("api/Organization")]
    public class OrganizationController : BaseController
    {
        public OrganizationController(IMemoryCache memoryCache) { }

        #region corps
        [HttpPost]
        [Route("GetCorpsList")]
        public JsonResult GetCorpsList()
        {
            // Failures come back as an ordinary JsonResult from Comm.ErrorMessage with no status
            // code set, so the HTTP status stays 200. Callers must inspect the body to tell
            // success from error.
            try
            {
                string sql = "SELECT * FROM corps ORDER BY corpcode";
                return new JsonResult(Comm.RESULT(Comm.SqlSugarHelper.db.Ado.GetDataTable(sql)));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }

        [HttpPost]
        [Route("GetCorps")]
        public JsonResult GetCorps([FromBody]SingleParamDTO dto)
        {
            try
            {
                string sql = @"SELECT * FROM corps WHERE corpcode=@p0";
                List<object> ps = new List<object>();
                // dto.para is the only element of the parameter array and pairs with the single
                // placeholder @p0. An unknown code yields an empty table, not an error.
                ps.Add(dto.para);

                return new JsonResult(Comm.RESULT(Comm.SqlSugarHelper.db.Ado.GetDataTable(sql, ps.ToArray())));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }

        [HttpPost]
        [Route("CorpsAdd")]
        public JsonResult CorpsAdd([FromBody]corps model)
        {
            try
            {
                // Every mapped property is inserted, nulls included, unlike DeptsAdd, which drops
                // null columns. A duplicate key surfaces as a database exception and is returned
                // through ErrorMessage.
                Comm.SqlSugarHelper.db.Insertable(model).ExecuteCommand();
                return new JsonResult(Comm.RESULT_INSERT(""));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }

        [HttpPost]
        [Route("CorpsUpdate")]
        public JsonResult CorpsUpdate([FromBody]corps model)
        {
            try
            {
                // Updateable writes every column of the posted entity to the row matched by its
                // primary key, so fields the client omits are written as null or default. Success
                // is reported whatever count lands in record, including zero when no row matches.
                int record = Comm.SqlSugarHelper.db.Updateable(model).ExecuteCommand();
                return new JsonResult(Comm.RESULT_UPDATE(""));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        [HttpPost]
        [Route("CorpsDelete")]
        public JsonResult CorpsDelete([FromBody]SingleParamDTO dto)
        {
            try
            {
                // In(dto.para) deletes by primary key. Zero matching rows is not an error, and the
                // message echoes the requested key, not the number of rows deleted.
                Comm.SqlSugarHelper.db.Deleteable<corps>().In(dto.para).ExecuteCommand();
                string msg = "成功删除" + dto.para + "记录";
                return new JsonResult(Comm.RESULT_DELETE(msg));

            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }

        #endregion corps

        #region depts

        [HttpPost]
        [Route("GetDeptsList")]
        public JsonResult GetDeptsList()
        {
            try
            {
                // The LEFT OUTER JOIN keeps departments whose corpcode has no corps row, with
                // corpname null. corpcode appears twice in the result, once from a.* and once from
                // c.
                string sql = @"SELECT a.*,c.corpcode,c.corpname FROM depts a LEFT OUTER JOIN corps c ON a.corpcode=c.corpcode ";
                return new JsonResult(Comm.RESULT(Comm.SqlSugarHelper.db.Ado.GetDataTable(sql)));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }

        [HttpPost]
        [Route("GetDepts")]
        public JsonResult GetDepts([FromBody]SingleParamDTO dto)
        {
            try
            {
                string sql = @"SELECT a.*,c.corpcode,c.corpname FROM depts a LEFT OUTER JOIN corps c ON a.corpcode=c.corpcode WHERE a.deptcode=@p0";
                List<object> ps = new List<object>();
                ps.Add(dto.para);
                return new JsonResult(Comm.RESULT(Comm.SqlSugarHelper.db.Ado.GetDataTable(sql, ps.ToArray())));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        [HttpPost]
        [Route("DeptsAdd")]
        public JsonResult DeptsAdd([FromBody]depts model)
        {
            try
            {
                // With ignoreNullColumn, null properties are left out of the INSERT, so the
                // database's column defaults apply to them.
                Comm.SqlSugarHelper.db.Insertable(model).IgnoreColumns(ignoreNullColumn: true).ExecuteCommand();
                return new JsonResult(Comm.RESULT_INSERT(""));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        [HttpPost]
        [Route("DeptsUpdate")]
        public JsonResult DeptsUpdate([FromBody]depts model)
        {
            try
            {
                // Only non-null properties are written, so a partial body changes just the fields
                // it sends. Sending null cannot clear a column.
                int record = Comm.SqlSugarHelper.db.Updateable(model).IgnoreColumns(ignoreNullColumn: true).ExecuteCommand();
                return new JsonResult(Comm.RESULT_UPDATE(""));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }

        [HttpPost]
        [Route("DeptsDelete")]
        public JsonResult DeptsDelete([FromBody]SingleParamDTO dto)
        {
            try
            {
                Comm.SqlSugarHelper.db.Deleteable<depts>().In(dto.para).ExecuteCommand();
                string msg = "成功删除" + dto.para + "记录";
                return new JsonResult(Comm.RESULT_DELETE(msg));

            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }

        #endregion depts

        #region users

        /// <summary>
        /// Each filter is added only when its argument is non-empty, so a call with none returns
        /// every user. DeptCode, username and station are trimmed and upper-cased before matching;
        /// for example, " it01 " becomes "IT01". staffcode, issystem and islock are compared
        /// exactly as given.
        /// </summary>
        [HttpGet]
        [Route("GetUsersList")]
        public JsonResult GetUsersList(string DeptCode, string staffcode, string username, string station, string issystem, string islock)
        {
            try
            {
                // The inner query attaches deptname from depts, and the outer join adds status
                // from staffstatus. Users with no department or status row are kept with nulls,
                // and the alias a lets the WHERE clauses below refer to the users columns.
                string sql = @"SELECT a.*,s.status FROM (SELECT U.*,d.deptname FROM users u 
LEFT OUTER JOIN depts d ON u.deptcode=d.deptcode) a
LEFT JOIN staffstatus s ON s.staffcode = a.staffcode";
                List<SugarParameter> ps = new List<SugarParameter>();

                List<string> whereSqlList = new List<string>();//定义sql条件
                if (!string.IsNullOrEmpty(DeptCode))
                {
                    whereSqlList.Add(@"a.deptcode=@deptcode");
                    ps.Add(new SugarParameter("@deptcode", DeptCode.Trim().ToUpper()));
                }
                if (!String.IsNullOrEmpty(staffcode))
                {
                    whereSqlList.Add(@"a.staffcode=@staffcode");
                    ps.Add(new SugarParameter("@staffcode", staffcode));
                }
                if (!string.IsNullOrEmpty(username))
                {
                    whereSqlList.Add(@"a.username=@username");
                    ps.Add(new SugarParameter("@username", username.Trim().ToUpper()));
                }
                if (!string.IsNullOrEmpty(station))
                {
                    whereSqlList.Add(@"a.station=@station");
                    ps.Add(new SugarParameter("@station", station.Trim().ToUpper()));
                }
                if (!string.IsNullOrEmpty(issystem))
                {
                    whereSqlList.Add(@"a.issystem=@issystem");
                    ps.Add(new SugarParameter("@issystem", issystem));
                }
                if (!string.IsNullOrEmpty(islock))
                {
                    whereSqlList.Add(@"islock=@islock");
                    ps.Add(new SugarParameter("@islock", islock));
                }

                // Conditions are joined with AND. For example, DeptCode plus islock gives " WHERE
                // a.deptcode=@deptcode and islock=@islock", while the values themselves travel
                // only as named parameters.
                if (whereSqlList.Count > 0) sql += " WHERE " + String.Join(" and ", whereSqlList);
                

                sql += " ORDER BY a.staffcode";
                var dt= Comm.SqlSugarHelper.db.Ado.GetDataTable(sql, ps.ToArray());
                // Unlike the other list actions here, rows are converted to users objects and
                // returned through RESULTList rather than as a DataTable.
                var userlist = Comm.ConvertUtil.ConvertToList<users>(dt);
                return new JsonResult(Comm.RESULTList(userlist));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }

        [HttpGet]
        [Route("GetMaxStaffCode")]
        public JsonResult GetMaxStaffCode()
        {
            try
            {
                // The inner query finds the highest staffcode among rows with issystem '0', and
                // the outer MAX returns that same value. When no such user exists, the result is a
                // single row holding null. If staffcode is stored as text, codes compare
                // lexically, so '999' ranks above '1000'.
                string sql = @"SELECT MAX(staffcode) AS staffcode FROM users WHERE staffcode=(SELECT MAX(staffcode) FROM users WHERE issystem='0')";
                
                return new JsonResult(Comm.RESULT(Comm.SqlSugarHelper.db.Ado.GetDataTable(sql)));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }

        [HttpPost]
        [Route("UsersAdd")]
        public JsonResult UsersAdd([FromBody]users users)
        {
            try
            {
                // Both inserts share one transaction on the shared client, so a failed staffstatus
                // insert also rolls back the new user.
                Comm.SqlSugarHelper.db.Ado.BeginTran();
                // Any password in the request body is replaced by the hash of a fixed default, so
                // every new user starts with the same password. ValidateUser compares against this
                // hash in lower case.
                users.password = EncryptHelper.MD5Encrypt("000000");

                Comm.SqlSugarHelper.db.Insertable(users).ExecuteCommand();
                // Creates the matching staffstatus row with the same staffcode; its other fields
                // keep the values of a newly constructed object.
                Comm.SqlSugarHelper.db.Insertable(new staffstatus { staffcode = users.staffcode }).ExecuteCommand();
                
                Comm.SqlSugarHelper.db.Ado.CommitTran();
                return new JsonResult(Comm.RESULT_INSERT(""));
            }
            catch (Exception ex)
            {
                Comm.SqlSugarHelper.db.Ado.RollbackTran();
                return new JsonResult(Comm.ErrorMessage(ex));
            }

        }
        [HttpGet]
        [Route("GetUsers")]
        public JsonResult GetUsers(string staffcode)
        {
            try
            {
                string sql = @"SELECT * FROM users WHERE staffcode=@p0";
                List<object> ps = new List<object>();
                ps.Add(staffcode);

                // The users object, or whatever SqlQuerySingle yields when no row matches, is
                // handed to RESULTEntity as is.
                users users = Comm.SqlSugarHelper.db.Ado.SqlQuerySingle<users>(sql, ps.ToArray());
                return new JsonResult(Comm.RESULTEntity(users));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        [HttpPost]
        [Route("UsersUpdate")]
        public JsonResult UsersUpdate([FromBody]users users)
        {
            try
            {
                Comm.SqlSugarHelper.db.Ado.BeginTran();
                // password is excluded from the UPDATE, so this action never changes it. All other
                // columns are overwritten, including ones the client left out.
                Comm.SqlSugarHelper.db.Updateable(users).IgnoreColumns(it => new { it.password }).ExecuteCommand();
                
                Comm.SqlSugarHelper.db.Ado.CommitTran();
                return new JsonResult(Comm.RESULT_UPDATE(""));
            }
            catch (Exception ex)
            {
                Comm.SqlSugarHelper.db.Ado.RollbackTran();
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        [HttpPost]
        [Route("UsersDelete")]
        public JsonResult UsersDelete([FromBody]SingleParamDTO dto)
        {
            try
            {
                Comm.SqlSugarHelper.db.Ado.BeginTran();

                // The users and staffstatus rows with key dto.para are deleted together. If the
                // second delete throws, the first is rolled back.
                Comm.SqlSugarHelper.db.Deleteable<users>().In(dto.para).ExecuteCommand();
                Comm.SqlSugarHelper.db.Deleteable<staffstatus>().In(dto.para).ExecuteCommand();

                
                Comm.SqlSugarHelper.db.Ado.CommitTran();
                string msg = "成功删除" + dto.para + "记录";
                return new JsonResult(Comm.RESULT_DELETE(msg));
            }
            catch (Exception ex)
            {
                Comm.SqlSugarHelper.db.Ado.RollbackTran();
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        /// <summary>
        /// A GET request changes data here. The new object sets only staffcode and status, and
        /// Updateable writes the whole entity, so any other staffstatus columns on the row with
        /// that key take the new object's default values.
        /// </summary>
        [HttpGet]
        [Route("SetStaffStatus")]
        public JsonResult SetStaffStatus(string staffcode,string status)
        {
            try
            {
                
                Comm.SqlSugarHelper.db.Ado.BeginTran();

                staffstatus staffstatus = new staffstatus();
                staffstatus.staffcode = staffcode;
                staffstatus.status = status;
                int record = Comm.SqlSugarHelper.db.Updateable(staffstatus).ExecuteCommand();

                
                Comm.SqlSugarHelper.db.Ado.CommitTran();
                string msg = "成功设置" + staffcode + "状态";
                return new JsonResult(Comm.RESULT_UPDATE(msg));
            }
            catch (Exception ex)
            {
                Comm.SqlSugarHelper.db.Ado.RollbackTran();
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        #endregion users

    }
}
