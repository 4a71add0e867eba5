/*
 * Builds signed JWTs. The HMAC-SHA256 key comes from Jwt:SecretKey in Comm's configuration, and
 * each token carries staffcode and username claims. The expiry is the given number of minutes from
 * now, in UTC. CreateToken holds one shared instance, which the tests use to sign their bearer
 * header.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Security.Claims;
using System.Text;
using Microsoft.IdentityModel.Tokens;

namespace Utils.Jwt
{
    public interface ITokenHelper
    {
        string BuildJwtToken(string staffcode, string username, int minutes);
    }

    public class TokenHelper : ITokenHelper
    {
        /// <summary>
        /// Built once at type initialization. If the setting is missing, Encoding.GetBytes receives
        /// null and throws.
        /// </summary>
        internal static readonly SymmetricSecurityKey Key = new SymmetricSecurityKey(Encoding.UTF8.GetBytes(Comm.Configuration["Jwt:SecretKey"]));

        public string BuildJwtToken(string staffcode, string username, int minutes)
        {
            // No issuer or audience is set, so the token holds only the two claims and the expiry.
            var token = new JwtSecurityToken(
                claims: new[] { new Claim("staffcode", staffcode), new Claim("username", username) },
                expires: DateTime.UtcNow.AddMinutes(minutes),
                signingCredentials: new SigningCredentials(Key, SecurityAlgorithms.HmacSha256));
            return new JwtSecurityTokenHandler().WriteToken(token);
        }
    }

    public static class CreateToken
    {
        public static readonly ITokenHelper TokenHelper = new TokenHelper();
    }
}
