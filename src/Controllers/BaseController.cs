/*
 * Gives the API controllers helpers that write, delete and read cookies at path "/" on the current
 * response or request.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Configuration.Json;
using Microsoft.Extensions.Options;
using NLog;
using System;
using System.IO;
using System.Linq;
using Microsoft.Extensions.Caching.Memory;
using Sugar.Enties;
using PMS.NetCore.Filter;

namespace PMS.NetCore.Controllers
{
    public class BaseController : Controller
    {
        protected NLog.Logger logger;
        protected IConfigurationRoot Configuration;
        
        /// <summary>
        /// A two-argument call binds to the overload below, so this one runs only when minutes is
        /// passed explicitly. The cookie then expires that many minutes from local server time, and
        /// because HttpOnly stays off, browser script can read it.
        /// </summary>
        protected void SetCookies(string key, string value, int minutes = 600)
        {
            var cookieOptions = new Microsoft.AspNetCore.Http.CookieOptions();
            cookieOptions.Expires = DateTime.Now.AddMinutes(minutes);
            cookieOptions.Path = "/";
            Response.Cookies.Append(key, value, cookieOptions);
        }

        /// <summary>
        /// Writes a session cookie with no expiry, flagged HttpOnly so browser script cannot read
        /// it.
        /// </summary>
        protected void SetCookies(string key, string value)
        {
            var cookieOptions = new Microsoft.AspNetCore.Http.CookieOptions();
            cookieOptions.HttpOnly = true;
            cookieOptions.Path = "/";
            Response.Cookies.Append(key, value, cookieOptions);
        }

        protected void DeleteCookies(string key)
        {
            Response.Cookies.Delete(key);
        }

        /// <summary>
        /// Returns null when the request carries no cookie with this key.
        /// </summary>
        protected string GetCookies(string key)
        {
            return Request.Cookies[key];
        }
    }
}
