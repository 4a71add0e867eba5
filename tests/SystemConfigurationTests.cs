/*
 * Tests the SystemConfiguration routes for five key-and-name tables through one parameterized
 * test, plus the paged code list. A third test covers the User lookup routes that filter by staff
 * code or role. Each test clears and seeds its own rows with Sql first.
 */
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PMS.NetCore.Tests
{
    public partial class ApiTests
    {
        /// <summary>
        /// The arguments are the route stem, the table to clean, the key column, and the name
        /// column. The name is null for tables that hold only a key.
        /// </summary>
        [Theory]
        [InlineData("SettleType", "settletype", "settletypecode", "settletypename")]
        [InlineData("Fdc_pm_operstate", "fdc_pm_operstate", "operstatecode", "operstatename")]
        [InlineData("Fdc_pm_project", "fdc_pm_project", "partcode", "partname")]
        [InlineData("Fdc_pm_model", "fdc_pm_model", "modelno", null)]
        [InlineData("Fdc_pm_direction", "fdc_pm_direction", "directioncode", null)]
        public async Task ConfigurationRowsAreAddedListedReadChangedAndDeleted(string entity, string table, string key, string name)
        {
            Sql($"DELETE FROM {table} WHERE {key} LIKE 'TK%'");
            foreach (var code in new[] { "TK2", "TK1" })
            {
                var row = new JObject { [key] = code };
                if (name != null) row[name] = "old";
                await Call($"SystemConfiguration/{entity}Add", row);
            }
            // Sorted here, so this test does not depend on the list's order.
            Assert.Equal(new[] { "TK1", "TK2" }, Column(await Call($"SystemConfiguration/Get{entity}List", new { }), key).Where(c => c.StartsWith("TK")).OrderBy(c => c));

            // Update is tried only where a name column exists, since a key-only row has nothing to
            // change.
            if (name != null)
            {
                await Call($"SystemConfiguration/{entity}Update", new JObject { [key] = "TK1", [name] = "new" });
                Assert.Equal(new[] { "new" }, Column(await Call($"SystemConfiguration/Get{entity}", new { para = "TK1" }), name));
            }

            await Call($"SystemConfiguration/{entity}Delete", new { para = "TK1" });
            Assert.Empty((await Call($"SystemConfiguration/Get{entity}", new { para = "TK1" }))["data"]);
            // Deleting TK1 must leave TK2, so the delete is expected to match on the key alone.
            Assert.Single((await Call($"SystemConfiguration/Get{entity}", new { para = "TK2" }))["data"]);
        }

        [Fact]
        public async Task CodeListReturnsOnePageOfCodeTypesWithTheirNames()
        {
            // Empties the whole code table. A, A, B and C give three distinct types, and only C
            // has a codetype name.
            Sql("DELETE FROM code; DELETE FROM paralist WHERE codekey IN ('A','B','C'); INSERT INTO code VALUES ('A'), ('A'), ('B'), ('C'); " +
                "INSERT INTO paralist VALUES ('C','codetype','Gamma'), ('C','other','Wrong')");

            // With page size 2, page 1 holds A and B, so page 2 holds C alone.
            var page = (await Call("SystemConfiguration/GetCodeList?pageIndex=2&pageSize=2"))["data"].Single();

            // Gamma must come from the codetype row, not from the other row holding Wrong.
            Assert.Equal(new[] { "C", "Gamma" }, new[] { (string)page["codetype"], (string)page["codename"] });
        }

        [Fact]
        public async Task LookupsReturnOnlyTheRowsOfTheStaffCodeOrRoleGiven()
        {
            // Each table gets TL1 and TL2, so a filter that ignored para would return both.
            Sql("DELETE FROM roles WHERE staffcode LIKE 'TL%'; DELETE FROM printfiles WHERE staffcode LIKE 'TL%'; DELETE FROM msgtypes WHERE staffcode LIKE 'TL%'; " +
                "DELETE FROM funcs WHERE roleid LIKE 'TL%'; INSERT INTO roles VALUES ('TL1'), ('TL2'); INSERT INTO printfiles VALUES ('TL1'), ('TL2'); " +
                "INSERT INTO msgtypes VALUES ('TL1'), ('TL2'); INSERT INTO funcs VALUES ('TL1'), ('TL2')");

            foreach (var action in new[] { "GetRoles", "GetPrintfiles", "GetMsgtypes" })
                Assert.Equal(new[] { "TL1" }, Column(await Call("User/" + action, new { para = "TL1" }), "staffcode"));
            // funcs is filtered by roleid rather than staffcode.
            Assert.Equal(new[] { "TL1" }, Column(await Call("User/GetFuncs", new { para = "TL1" }), "roleid"));
        }
    }
}
