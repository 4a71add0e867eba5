/*
 * Loads appsettings.json from the application's base folder once and shares that configuration.
 * The static SqlSugarClient takes its Default connection string from it, and TokenHelper reads its
 * signing key from it. The RESULT helpers wrap data or a message in one anonymous {success,
 * message, data} object, which is the shape the tests read back.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json;
using SqlSugar;

namespace Utils
{
    public static class Comm
    {
        /// <summary>
        /// AddJsonFile without optional makes Build throw if the file is absent, which fails Comm's
        /// type initialization.
        /// </summary>
        internal static readonly IConfiguration Configuration = new ConfigurationBuilder()
            .SetBasePath(AppContext.BaseDirectory).AddJsonFile("appsettings.json").Build();

        public static class SqlSugarHelper
        {
            /// <summary>
            /// A single client serves every caller for the process lifetime.
            /// </summary>
            public static readonly SqlSugarClient db = new SqlSugarClient(Configuration.GetConnectionString("Default"));
        }

        public static class ConvertUtil
        {
            /// <summary>
            /// Round-trips through JSON, so each DataTable column fills the property with the
            /// matching name.
            /// </summary>
            public static List<T> ConvertToList<T>(DataTable dt) =>
                JsonConvert.DeserializeObject<List<T>>(JsonConvert.SerializeObject(dt));
        }

        public static object RESULT(DataTable data) => Result(true, "", data);

        public static object RESULTList<T>(List<T> data) => Result(true, "", data);

        public static object RESULTEntity(object data) => Result(true, "", data);

        /// <summary>
        /// A null or empty message falls back to a fixed text for each operation. The update and
        /// delete helpers below do the same.
        /// </summary>
        public static object RESULT_INSERT(string message) => Result(true, string.IsNullOrEmpty(message) ? "新增成功" : message, null);

        public static object RESULT_UPDATE(string message) => Result(true, string.IsNullOrEmpty(message) ? "修改成功" : message, null);

        public static object RESULT_DELETE(string message) => Result(true, string.IsNullOrEmpty(message) ? "删除成功" : message, null);

        /// <summary>
        /// Only the exception text is passed on, with success false and no data.
        /// </summary>
        public static object ErrorMessage(Exception ex) => Result(false, ex.Message, null);

        private static object Result(bool success, string message, object data) => new { success, message, data };
    }
}
