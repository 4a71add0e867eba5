/*
 * Groups a security key with its signing credentials, both read-only.
 */
using Microsoft.IdentityModel.Tokens;

namespace PMS.NetCore
{
    public class SigningConfigurations
    {
        public SecurityKey Key { get; }

        public SigningCredentials SigningCredentials { get; }
    }
}
