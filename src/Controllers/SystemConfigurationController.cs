/*
 * Serves api/SystemConfiguration with list, get, add and delete endpoints for the settletype,
 * fdc_pm_operstate, fdc_pm_model, fdc_pm_direction and fdc_pm_project tables, plus update for
 * three of them. It also offers a paged listing of code types. Each action passes TokenAuthorize,
 * then either runs SQL through Comm.SqlSugarHelper.db.Ado or issues an Insertable, Updateable or
 * Deleteable command built from the posted entity, and wraps the outcome in a Comm.RESULT*
 * envelope. Every action catches its exceptions and returns them as Comm.ErrorMessage payloads, so
 * database errors reach the client as ordinary JSON. Single-row lookups take their key from
 * SingleParamDTO.para and pass it for @p0.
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
using Senparc.CO2NET;
using Senparc.CO2NET.Cache;
using NLog;
using PMS.NetCore.Filter;

namespace PMS.NetCore.Controllers
{
    /// <summary>
    /// Every action here requires the TokenAuthorize check; none is marked AllowAnonymous.
    /// </summary>
    [Produces("application/json;charset=UTF-8")]
    [ServiceFilter(typeof(TokenAuthorize))]
    [Route("api/SystemConfiguration")]
    public class SystemConfigurationController : BaseController
    {
        #region settletype
        [HttpPost]
        [Route("GetSettleTypeList")]
        public JsonResult GetSettleTypeList()
        {
            try
            {
                // This query has no ORDER BY, unlike the other list queries, so rows come back in
                // whatever order the database returns.
                string sql = "SELECT * FROM settletype";
                return new JsonResult(Comm.RESULT(Comm.SqlSugarHelper.db.Ado.GetDataTable(sql)));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        [HttpPost]
        [Route("GetSettleType")]
        public JsonResult GetSettleType([FromBody]SingleParamDTO dto)
        {
            try
            {
                string sql = @"SELECT * FROM settletype WHERE settletypecode=@p0";
                List<object> ps = new List<object>();
                // The key from dto.para is the sole parameter value for @p0. A code with no match
                // yields an empty table, not an error.
                ps.Add(dto.para);

                return new JsonResult(Comm.RESULT(Comm.SqlSugarHelper.db.Ado.GetDataTable(sql, ps.ToArray())));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        [HttpPost]
        [Route("SettleTypeAdd")]
        public JsonResult SettleTypeAdd([FromBody]settletype dto)
        {
            try
            {
                // Every property is inserted, nulls included. A duplicate key throws in the
                // database, and the exception is returned as an ErrorMessage response.
                Comm.SqlSugarHelper.db.Insertable(dto).ExecuteCommand();
                return new JsonResult(Comm.RESULT_INSERT(""));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        [HttpPost]
        [Route("SettleTypeUpdate")]
        public JsonResult SettleTypeUpdate([FromBody]settletype dto)
        {
            try
            {                
                // The posted entity replaces every column of the row with the same primary key, so
                // omitted fields become null or default. Success is reported even when record is
                // zero because no row matched.
                int record = Comm.SqlSugarHelper.db.Updateable(dto).ExecuteCommand();
                return new JsonResult(Comm.RESULT_UPDATE(""));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        [HttpPost]
        [Route("SettleTypeDelete")]
        public JsonResult SettleTypeDelete([FromBody]SingleParamDTO dto)
        {
            try
            {
                // Deletes by primary key value. If nothing matches, the success message still
                // names the requested key.
                Comm.SqlSugarHelper.db.Deleteable<settletype>().In(dto.para).ExecuteCommand();
                string msg = "成功删除" + dto.para + "记录";
                return new JsonResult(Comm.RESULT_DELETE(msg));

            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        #endregion  settletype

        #region code

        /// <summary>
        /// pageIndex is 1-based. Zero or negative values, or a pageSize of zero or less, produce a
        /// range that holds no row number and so an empty page; missing query values bind as 0 and
        /// behave the same way. Both arguments are ints, so only digits and a sign are concatenated
        /// into the SQL.
        /// </summary>
        [HttpGet]
        [Route("GetCodeList")]
        public JsonResult GetCodeList(int pageIndex,int pageSize)
        {
            try
            {
                // Numbers the distinct codetype values in ascending order, joins each to its
                // paralist name (classtype 'codetype'), and keeps rows in ((pageIndex-1)*pageSize,
                // pageIndex*pageSize]. For example, pageIndex 3 with pageSize 10 keeps rows 21 to
                // 30. Numbering happens before the join, so a codetype with several paralist
                // matches repeats its row number and can push a page past pageSize, while one with
                // no match gets a null codename.
                string sql = @"SELECT *
                                FROM (SELECT b.*,p.codename FROM 
                                (SELECT ROW_NUMBER() OVER(ORDER BY codetype ASC) row,a.*
                                FROM (SELECT codetype FROM code GROUP BY codetype) AS a ) AS b LEFT OUTER JOIN paralist AS p ON b.codetype=p.codekey AND p.classtype='codetype') AS z
                WHERE z.row>" + ((pageIndex-1) * pageSize).ToString()+" AND z.row<="+(pageIndex*pageSize).ToString()+" ORDER BY z.row";

                return new JsonResult(Comm.RESULT(Comm.SqlSugarHelper.db.Ado.GetDataTable(sql)));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        #endregion code

        #region fdc_pm_operstate
        [HttpPost]
        [Route("GetFdc_pm_operstateList")]
        public JsonResult GetFdc_pm_operstateList()
        {
            try
            {
                // Ordered by operstatecode, the same column that GetFdc_pm_operstate filters on.
                string sql = "SELECT * FROM fdc_pm_operstate ORDER BY operstatecode";
                return new JsonResult(Comm.RESULT(Comm.SqlSugarHelper.db.Ado.GetDataTable(sql)));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        [HttpPost]
        [Route("GetFdc_pm_operstate")]
        public JsonResult GetFdc_pm_operstate([FromBody]SingleParamDTO dto)
        {
            try
            {
                string sql = @"SELECT * FROM fdc_pm_operstate WHERE operstatecode=@p0";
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
        [Route("Fdc_pm_operstateAdd")]
        public JsonResult Fdc_pm_operstateAdd([FromBody]fdc_pm_operstate dto)
        {
            try
            {
                // Inserts every property of the posted entity, nulls included, so the body must
                // carry any column the table requires.
                Comm.SqlSugarHelper.db.Insertable(dto).ExecuteCommand();
                return new JsonResult(Comm.RESULT_INSERT(""));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        [HttpPost]
        [Route("Fdc_pm_operstateUpdate")]
        public JsonResult Fdc_pm_operstateUpdate([FromBody]fdc_pm_operstate dto)
        {
            try
            {
                // The posted entity replaces every column of the row with the same primary key,
                // and success is reported regardless of how many rows changed.
                int record = Comm.SqlSugarHelper.db.Updateable(dto).ExecuteCommand();
                return new JsonResult(Comm.RESULT_UPDATE(""));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        [HttpPost]
        [Route("Fdc_pm_operstateDelete")]
        public JsonResult Fdc_pm_operstateDelete([FromBody]SingleParamDTO dto)
        {
            try
            {
                // In() matches on the primary key of fdc_pm_operstate, and the message echoes the
                // key rather than a row count.
                Comm.SqlSugarHelper.db.Deleteable<fdc_pm_operstate>().In(dto.para).ExecuteCommand();
                string msg = "成功删除" + dto.para + "记录";
                return new JsonResult(Comm.RESULT_DELETE(msg));

            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }

        #endregion  fdc_pm_operstate

        #region fdc_pm_model
        [HttpPost]
        [Route("GetFdc_pm_modelList")]
        public JsonResult GetFdc_pm_modelList()
        {
            try
            {
                // Ordered by modelno, the column that GetFdc_pm_model looks rows up by.
                string sql = "SELECT * FROM fdc_pm_model ORDER BY modelno";
                return new JsonResult(Comm.RESULT(Comm.SqlSugarHelper.db.Ado.GetDataTable(sql)));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        [HttpPost]
        [Route("GetFdc_pm_model")]
        public JsonResult GetFdc_pm_model([FromBody]SingleParamDTO dto)
        {
            try
            {
                string sql = @"SELECT * FROM fdc_pm_model WHERE modelno=@p0";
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
        [Route("Fdc_pm_modelAdd")]
        public JsonResult Fdc_pm_modelAdd([FromBody]fdc_pm_model dto)
        {
            try
            {
                // All properties are inserted as posted; a duplicate modelno or another constraint
                // failure comes back through ErrorMessage.
                Comm.SqlSugarHelper.db.Insertable(dto).ExecuteCommand();
                return new JsonResult(Comm.RESULT_INSERT(""));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        
        [HttpPost]
        [Route("Fdc_pm_modelDelete")]
        public JsonResult Fdc_pm_modelDelete([FromBody]SingleParamDTO dto)
        {
            try
            {
                // Deletes the fdc_pm_model row whose primary key equals dto.para; zero matches
                // still report success.
                Comm.SqlSugarHelper.db.Deleteable<fdc_pm_model>().In(dto.para).ExecuteCommand();
                string msg = "成功删除" + dto.para + "记录";
                return new JsonResult(Comm.RESULT_DELETE(msg));

            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        
        #endregion  fdc_pm_model

        #region fdc_pm_direction
        [HttpPost]
        [Route("GetFdc_pm_directionList")]
        public JsonResult GetFdc_pm_directionList()
        {
            try
            {
                // Ordered by directioncode, the column that GetFdc_pm_direction filters on.
                string sql = "SELECT * FROM fdc_pm_direction ORDER BY directioncode";
                return new JsonResult(Comm.RESULT(Comm.SqlSugarHelper.db.Ado.GetDataTable(sql)));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        [HttpPost]
        [Route("GetFdc_pm_direction")]
        public JsonResult GetFdc_pm_direction([FromBody]SingleParamDTO dto)
        {
            try
            {
                string sql = @"SELECT * FROM fdc_pm_direction WHERE directioncode=@p0";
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
        [Route("Fdc_pm_directionAdd")]
        public JsonResult Fdc_pm_directionAdd([FromBody]fdc_pm_direction dto)
        {
            try
            {
                // All properties are inserted, nulls included; a database rejection is caught and
                // returned as ErrorMessage.
                Comm.SqlSugarHelper.db.Insertable(dto).ExecuteCommand();
                return new JsonResult(Comm.RESULT_INSERT(""));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        
        [HttpPost]
        [Route("Fdc_pm_directionDelete")]
        public JsonResult Fdc_pm_directionDelete([FromBody]SingleParamDTO dto)
        {
            try
            {
                // Deletes by primary key; the message names the requested key whether or not a row
                // existed.
                Comm.SqlSugarHelper.db.Deleteable<fdc_pm_direction>().In(dto.para).ExecuteCommand();
                string msg = "成功删除" + dto.para + "记录";
                return new JsonResult(Comm.RESULT_DELETE(msg));

            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        
        #endregion  fdc_pm_direction

        #region fdc_pm_project
        [HttpPost]
        [Route("GetFdc_pm_projectList")]
        public JsonResult GetFdc_pm_projectList()
        {
            try
            {
                // Projects are listed in partcode order and fetched singly by partcode.
                string sql = "SELECT * FROM fdc_pm_project ORDER BY partcode";
                return new JsonResult(Comm.RESULT(Comm.SqlSugarHelper.db.Ado.GetDataTable(sql)));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        [HttpPost]
        [Route("GetFdc_pm_project")]
        public JsonResult GetFdc_pm_project([FromBody]SingleParamDTO dto)
        {
            try
            {
                string sql = @"SELECT * FROM fdc_pm_project WHERE partcode=@p0";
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
        [Route("Fdc_pm_projectAdd")]
        public JsonResult Fdc_pm_projectAdd([FromBody]fdc_pm_project dto)
        {
            try
            {
                // Inserts the whole posted project; a database error is returned through
                // ErrorMessage.
                Comm.SqlSugarHelper.db.Insertable(dto).ExecuteCommand();
                return new JsonResult(Comm.RESULT_INSERT(""));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        [HttpPost]
        [Route("Fdc_pm_projectUpdate")]
        public JsonResult Fdc_pm_projectUpdate([FromBody]fdc_pm_project dto)
        {
            try
            {
                // Whole-row update keyed by the primary key, so a field omitted from the body is
                // written as null or default.
                int record = Comm.SqlSugarHelper.db.Updateable(dto).ExecuteCommand();
                return new JsonResult(Comm.RESULT_UPDATE(""));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        [HttpPost]
        [Route("Fdc_pm_projectDelete")]
        public JsonResult Fdc_pm_projectDelete([FromBody]SingleParamDTO dto)
        {
            try
            {
                // Deletes by primary key and echoes the requested key in the success message.
                Comm.SqlSugarHelper.db.Deleteable<fdc_pm_project>().In(dto.para).ExecuteCommand();
                string msg = "成功删除" + dto.para + "记录";
                return new JsonResult(Comm.RESULT_DELETE(msg));

            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        
        #endregion  fdc_pm_project

    }
}
