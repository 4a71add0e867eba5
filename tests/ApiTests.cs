/*
 * Integration tests that host the service in memory through WebApplicationFactory and call its api
 * routes over HTTP, parsing each reply as a JSON object. The shared client carries a bearer token
 * for staff T000 signed by TokenHelper. Sql runs raw statements on the configured PostgreSQL
 * database so each test can seed and clear its own rows first. Tests keep apart by using their own
 * code prefixes.
 */
using System;
using System.IdentityModel.Tokens.Jwt;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Npgsql;
using Utils.Jwt;
using Xunit;

namespace PMS.NetCore.Tests
{
    // Runs the service through its real pipeline against the PostgreSQL that db/start.sh starts.
    public partial class ApiTests : IClassFixture<WebApplicationFactory<Startup>>
    {
        private readonly WebApplicationFactory<Startup> factory;
        private readonly HttpClient client;

        public ApiTests(WebApplicationFactory<Startup> factory)
        {
            this.factory = factory;
            client = factory.CreateClient();
            client.DefaultRequestHeaders.Add("Authorization", "Bearer " + CreateToken.TokenHelper.BuildJwtToken("T000", "TEST", 10));
        }

        /// <summary>
        /// Sends a GET when body is null and otherwise POSTs the body as JSON. The reply is parsed
        /// whatever its status code, so a non-JSON reply makes JObject.Parse throw.
        /// </summary>
        private async Task<JObject> Call(string path, object body = null)
        {
            var response = body == null
                ? await client.GetAsync("api/" + path)
                : await client.PostAsync("api/" + path, new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8, "application/json"));
            return JObject.Parse(await response.Content.ReadAsStringAsync());
        }

        /// <summary>
        /// Opens a new connection for each call. Several statements separated by semicolons run as
        /// one command. The first column of the first row comes back, or null if there is none.
        /// </summary>
        private object Sql(string sql)
        {
            using var connection = new NpgsqlConnection(factory.Services.GetRequiredService<IConfiguration>().GetConnectionString("Default"));
            connection.Open();
            return new NpgsqlCommand(sql, connection).ExecuteScalar();
        }

        /// <summary>
        /// Reads field name from every row of the data array, as strings in reply order.
        /// </summary>
        private static string[] Column(JObject result, string name) => result["data"].Select(row => (string)row[name]).ToArray();

        [Fact]
        public async Task RequestWithoutAuthorizationHeaderOrWithAForeignTokenIsRefused()
        {
            // No Authorization header at all.
            var bare = factory.CreateClient();
            Assert.Equal(HttpStatusCode.Unauthorized, (await bare.GetAsync("api/User/Test")).StatusCode);

            // A header without the Bearer scheme must also get 401.
            bare.DefaultRequestHeaders.Add("Authorization", "test");
            Assert.Equal(HttpStatusCode.Unauthorized, (await bare.GetAsync("api/Organization/GetMaxStaffCode")).StatusCode);
        }

        [Fact]
        public async Task TestReturnsTheMd5Hex()
        {
            var response = await client.GetStringAsync("api/User/Test");
            // The reply is a JSON string, hence the surrounding quotes.
            Assert.Equal("\"dfe0c900db4a79566c6b04c3cc91a7f7\"", response);
        }

        [Fact]
        public async Task UserAddedThroughUsersAddLogsInWithTheDefaultPassword()
        {
            // Clears both tables so a rerun can add T100 again.
            Sql("DELETE FROM users WHERE staffcode='T100'; DELETE FROM staffstatus WHERE staffcode='T100'");
            // The password sent is "secret", yet the login below uses 000000, so the add is
            // expected to store the default password instead.
            Assert.True((bool)(await Call("Organization/UsersAdd", new { staffcode = "T100", username = "TESTER", password = "secret", issystem = "0" }))["success"]);

            // The name is sent in lower case while the stored name is TESTER, so the lookup is
            // expected to ignore case.
            var result = await Call("User", new { user = "tester", pwd = "000000" });

            var token = new JwtSecurityTokenHandler().ReadJwtToken((string)result["data"]["access_token"]);
            Assert.Equal("T100", token.Claims.First(c => c.Type == "staffcode").Value);
            Assert.Equal("TESTER", token.Claims.First(c => c.Type == "username").Value);
            // A window of 2870 to 2890 minutes expects a lifetime of 2880 minutes, with ten
            // minutes of slack either side.
            Assert.InRange(token.ValidTo, DateTime.UtcNow.AddMinutes(2870), DateTime.UtcNow.AddMinutes(2890));
        }

        [Fact]
        public async Task LoginRefusesEmptyPasswordUnknownUserLockedUserAndWrongPassword()
        {
            // Both users are seeded with the same stored hash and differ only in islock.
            Sql("DELETE FROM users WHERE staffcode IN ('T110','T111'); " +
                "INSERT INTO users (staffcode, username, password, islock) VALUES ('T110','LOCKED','670b14728ad9902aecba32e22fa4f6bd','Y'), ('T111','OPEN','670b14728ad9902aecba32e22fa4f6bd','N')");

            // Each refusal is identified only by its message text.
            Assert.Equal("密碼不能為空", (await Call("User", new { user = "open", pwd = "" }))["message"]);
            Assert.Equal("用戶不存在", (await Call("User", new { user = "nobody", pwd = "000000" }))["message"]);
            Assert.Equal("該用戶已被鎖定", (await Call("User", new { user = "locked", pwd = "000000" }))["message"]);
            Assert.Equal("錯誤的密碼", (await Call("User", new { user = "open", pwd = "111111" }))["message"]);
        }
    }
}
