/*
 * Handles login and per-user lookups under api/User. ValidateUser checks a posted user name and
 * password against the users table by comparing lower-cased MD5 hashes, and on success returns an
 * access token built from the user's staffcode and username. The other lookups return raw
 * DataTables: roles, print files and message types for a staffcode, and funcs for a roleid. Login
 * and Test are marked AllowAnonymous, so TokenAuthorize skips signature validation for them, while
 * every other action needs a valid token.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection.Metadata;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Utils;
using Utils.Jwt;
using Microsoft.Extensions.Configuration;
using System.Net.Http;
using System.Security.Claims;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Microsoft.AspNetCore.Authorization.Infrastructure;
using Sugar.Enties;
using Microsoft.Extensions.Caching.Memory;
using Senparc.CO2NET;
using Senparc.CO2NET.Cache;
using NLog;
using PMS.NetCore.Filter;
using Microsoft.AspNetCore.Identity;

namespace PMS.NetCore.Controllers
{
    [Produces("application/json;charset=UTF-8")]
    [ServiceFilter(typeof(TokenAuthorize))]
    [Route("api/User")]
    public class UserController : BaseController
    {

        public UserController(IMemoryCache memoryCache, IHttpClientFactory httpclientfactory, UserManager<AppUser> userManager,
            SignInManager<AppUser> signInManager, ITokenHelper _tokenHelper,IConfiguration configuration) { }
        #region 用户登录
        /// <summary>
        /// Returns the MD5 of a fixed string. Although anonymous, it still needs some non-blank
        /// Authorization header to get past TokenAuthorize.
        /// </summary>
        [AllowAnonymous]
        [HttpGet]
        [Route("Test")]
        public JsonResult Test() //返回文本用 Content
        {
            var message = "useAsp.Net Core";
            var result = message.MD5Encrypt();
            return new JsonResult(result); //返回Json
        }

        /// <summary>
        /// Mapped to POST api/User itself. Checks run in order: empty password, unknown user, lock
        /// flag "Y", then wrong password. Each returns its own error before any token is built.
        /// </summary>
        [AllowAnonymous]
        [HttpPost]
        [Route("")]
        public JsonResult ValidateUser([FromBody] UserLoginDTO request)
        {
            try
            {
                string pwd = "";
                if (String.IsNullOrEmpty(request.pwd)) return new JsonResult(Comm.ErrorMessage(new Exception("密碼不能為空")));
                else pwd = EncryptHelper.MD5Encrypt(request.pwd).ToLower();


                // The user name is upper-cased before the lookup, matching how GetUsersList
                // filters. A null request.user throws here and comes back through ErrorMessage.
                var user = Comm.SqlSugarHelper.db.Ado.SqlQuerySingle<users>("SELECT * FROM users WHERE username = @p0", new object[] { request.user.ToUpper() });

               
                if (user == null)
                {
                    return new JsonResult(Comm.ErrorMessage(new Exception("用戶不存在")));
                }
                if ("Y".Equals(user.islock))
                {
                    return new JsonResult(Comm.ErrorMessage(new Exception("該用戶已被鎖定")));
                }
                // Both hashes are lower-cased, so hex letter case does not matter. A null stored
                // password becomes "" and can only match an empty hash.
                if (!pwd.Equals((user.password != null) ? user.password.ToLower() : "", StringComparison.Ordinal))
                {
                    return new JsonResult(Comm.ErrorMessage(new Exception("錯誤的密碼")));
                }

                //生成令牌
                return new JsonResult(Comm.RESULTEntity(new
                {
                    access_token = CreateToken.TokenHelper.BuildJwtToken(user.staffcode, user.username,2880)
                }));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }
        #endregion 用户登录
        #region roles

        [HttpPost]
        [Route("GetRoles")]
        public JsonResult GetRoles([FromBody]SingleParamDTO staffcode)
        {
            try
            {
                string sql = @"SELECT * FROM roles WHERE staffcode=@p0";
                List<object> ps = new List<object>();
                // para carries a staffcode and is passed for @p0; every roles row for that
                // staffcode is returned.
                ps.Add(staffcode.para);

                return new JsonResult(Comm.RESULT(Comm.SqlSugarHelper.db.Ado.GetDataTable(sql, ps.ToArray())));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }


        #endregion roles

        #region printfiles

        [HttpPost]
        [Route("GetPrintfiles")]
        public JsonResult GetPrintfiles([FromBody]SingleParamDTO staffcode)
        {
            try
            {
                string sql = @"SELECT * FROM printfiles WHERE staffcode=@p0";
                List<object> ps = new List<object>();
                // Returns every printfiles row for the staffcode passed in para.
                ps.Add(staffcode.para);

                return new JsonResult(Comm.RESULT(Comm.SqlSugarHelper.db.Ado.GetDataTable(sql, ps.ToArray())));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }


        #endregion printfiles

        #region msgtypes

        [HttpPost]
        [Route("GetMsgtypes")]
        public JsonResult GetMsgtypes([FromBody]SingleParamDTO staffcode)
        {
            try
            {
                string sql = @"SELECT * FROM msgtypes WHERE staffcode=@p0";
                List<object> ps = new List<object>();
                ps.Add(staffcode.para);

                return new JsonResult(Comm.RESULT(Comm.SqlSugarHelper.db.Ado.GetDataTable(sql, ps.ToArray())));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }


        #endregion Msgtypes

        #region funcs

        [HttpPost]
        [Route("GetFuncs")]
        public JsonResult GetFuncs([FromBody]SingleParamDTO roleid)
        {
            try
            {
                string sql = @"SELECT * FROM funcs WHERE roleid=@p0";
                List<object> ps = new List<object>();
         
                // Here para carries a roleid, not a staffcode.
                ps.Add(roleid.para);

                return new JsonResult(Comm.RESULT(Comm.SqlSugarHelper.db.Ado.GetDataTable(sql, ps.ToArray())));
            }
            catch (Exception ex)
            {
                return new JsonResult(Comm.ErrorMessage(ex));
            }
        }


        #endregion funcs
    }
}
