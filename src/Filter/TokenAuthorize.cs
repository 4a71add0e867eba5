/*
 * Authorization filter applied through ServiceFilter on the controllers. It rejects requests whose
 * Authorization header is blank with 401 and lets AllowAnonymous actions through. Otherwise it
 * validates the JWT signature against TokenHelper.Key and answers 401 if validation throws.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using Microsoft.AspNetCore.Authorization;
using Microsoft.Extensions.Primitives;
using Microsoft.IdentityModel.Tokens;
using Utils.Jwt;

namespace PMS.NetCore.Filter
{
    public class TokenAuthorize : System.Attribute, IAuthorizationFilter
    {
        public void OnAuthorization(AuthorizationFilterContext context)
        {
            var request = context.HttpContext.Request;
            var accessToken = request.Headers[Microsoft.Net.Http.Headers.HeaderNames.Authorization];
            //проверим что он у нас есть, а вне [AllowAnonymous] ещё и что он подписан нами и не истёк.
            if (string.IsNullOrWhiteSpace(accessToken))
            {
                context.Result = new UnauthorizedResult();
                return;
            }
            // This runs after the blank-header check, so anonymous actions still require a
            // non-blank header but skip token validation.
            if (context.ActionDescriptor.EndpointMetadata.OfType<IAllowAnonymous>().Any()) return;
            try
            {
                // Takes the text after the last space, so "Bearer abc" and a bare "abc" both work.
                // Issuer and audience are not checked, but expiry is checked by default. The
                // returned principal is discarded, so HttpContext.User is not set.
                new JwtSecurityTokenHandler().ValidateToken(accessToken.ToString().Split(' ').Last(), new TokenValidationParameters
                {
                    ValidateIssuer = false,
                    ValidateAudience = false,
                    IssuerSigningKey = TokenHelper.Key
                }, out _);
            }
            catch (Exception)
            {
                // Any validation failure, such as a bad signature, an expired token or a malformed
                // string, yields 401; on success Result stays null and the action runs.
                context.Result = new UnauthorizedResult();
            }
        }
    }
}
