using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System;
using Microsoft.Extensions.Primitives;

namespace PMS.NetCore.Filter
{
    public class TokenAuthorize : System.Attribute, IAuthorizationFilter
    {
        public void OnAuthorization(AuthorizationFilterContext context)
        {
            var request = context.HttpContext.Request;
            var accessToken = request.Headers[Microsoft.Net.Http.Headers.HeaderNames.Authorization];
            //просто проверим что он у нас есть.
            if (string.IsNullOrWhiteSpace(accessToken))
            {
                throw new Exception("Authorization token is required");
            }
        }
    }
}
