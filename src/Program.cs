/*
 * Entry point. It loads NLog from NLog.config, logs the process id, then builds and runs the web
 * host configured by Startup. A fatal error is logged together with its stack trace and rethrown.
 * NLog is shut down on every exit path so buffered messages are flushed.
 */
using System;
using System.Diagnostics;
using System.Threading.Tasks;
using Microsoft.AspNetCore;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Hosting;
using NLog;
using NLog.Web;


namespace PMS.NetCore
{
    public class Program
    {
        public static async Task Main(string[] args)
        {
            var logger = NLog.Web.NLogBuilder.ConfigureNLog("NLog.config").GetCurrentClassLogger();
            try
            {
                logger.Debug($"  Webapi 進程（ID:{Process.GetCurrentProcess().Id}）已經啟動並配置NLog.config");
                await CreateHostBuilder(args).Build().RunAsync();
            }
            catch (Exception ex)
            {
                //NLog: catch setup errors
                logger.Error(ex, $"  Webapi 主進程（ID:{Process.GetCurrentProcess().Id}）發生異常退出");
                logger.Error(ex.StackTrace);
                throw ex;
            }
            finally
            {
                LogManager.Shutdown();
            }
        }

        /// <summary>
        /// UseNLog routes the host's ILogger output into NLog.
        /// </summary>
        public static IHostBuilder CreateHostBuilder(string[] args) =>
            Host.CreateDefaultBuilder(args)
                .ConfigureWebHostDefaults(webBuilder =>
                {
                    webBuilder.UseStartup<Startup>();
                }).UseNLog();
    }
}
