/*
 * Configures dependency injection and the request pipeline. It registers controllers with
 * Newtonsoft JSON, the memory cache, the HttpClient factory, the TokenAuthorize filter, the token
 * helper, and ASP.NET Core Identity backed by PostgreSQL. Requests are then routed straight to
 * controller actions.
 */
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Authentication.JwtBearer;
using Microsoft.IdentityModel.Tokens;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Utils.Jwt;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Authentication.Cookies;
using PMS.NetCore.Filter;
using Sugar.Enties;
using Microsoft.AspNetCore.Identity;
using SqlSugar;
using Newtonsoft.Json.Linq;
using Microsoft.AspNetCore.SignalR;
using PMS.NetCore.Controllers;

using System.Security.Claims;
using Microsoft.Extensions.Logging;
using Microsoft.AspNetCore.Cors.Infrastructure;
using Microsoft.Extensions.Options;
using Microsoft.AspNetCore.Identity.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore;

namespace PMS.NetCore
{
    public class Startup
    {
        public Startup(IConfiguration configuration)
        {
            this.Configuration = configuration;            
        }
        public IConfiguration Configuration { get; }
        public void ConfigureServices(IServiceCollection services)
        {
            services.AddControllers().AddNewtonsoftJson();
            services.AddMemoryCache();
            services.AddHttpClient();
            // The controllers resolve TokenAuthorize through ServiceFilter, so it must be
            // registered here. The cache, HttpClient factory, token helper and Identity
            // registrations supply UserController's constructor arguments.
            services.AddScoped<TokenAuthorize>();
            services.AddSingleton<ITokenHelper, TokenHelper>();
            // Identity stores use the "Default" connection string through Npgsql, while the
            // controllers' own queries go through Comm.SqlSugarHelper.
            services.AddDbContext<IdentityDbContext<AppUser>>(options => options.UseNpgsql(Configuration.GetConnectionString("Default")));
            services.AddIdentity<AppUser, IdentityRole>().AddEntityFrameworkStores<IdentityDbContext<AppUser>>();
        }
        public void Configure(IApplicationBuilder app, IWebHostEnvironment env)
        {
            // UseRouting must come before UseEndpoints. No authentication middleware is added, so
            // token checks depend entirely on the TokenAuthorize filter.
            app.UseRouting();
            app.UseEndpoints(endpoints => endpoints.MapControllers());
}
}
}
