/*
 * Tests the Organization routes for companies, departments and users. Each test first seeds or
 * clears rows under its own code prefix through Sql. The tests check list ordering, joined names,
 * filters, fields left alone on update, a kept password, removal of the staffstatus row, and that
 * a failed add leaves nothing behind.
 */
using System.Linq;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace PMS.NetCore.Tests
{
    public partial class ApiTests
    {
        [Fact]
        public async Task CorpsAreAddedListedByCodeChangedAndDeleted()
        {
            // TC2 is added before TC1, so the unsorted comparison below expects the list ordered
            // by code.
            Sql("DELETE FROM corps WHERE corpcode LIKE 'TC%'");
            await Call("Organization/CorpsAdd", new { corpcode = "TC2", corpname = "Beta" });
            await Call("Organization/CorpsAdd", new { corpcode = "TC1", corpname = "Alpha" });
            Assert.Equal(new[] { "TC1", "TC2" }, Column(await Call("Organization/GetCorpsList", new { }), "corpcode").Where(c => c.StartsWith("TC")));

            await Call("Organization/CorpsUpdate", new { corpcode = "TC1", corpname = "Alpha2" });
            Assert.Equal(new[] { "Alpha2" }, Column(await Call("Organization/GetCorps", new { para = "TC1" }), "corpname"));

            await Call("Organization/CorpsDelete", new { para = "TC1" });
            Assert.Empty((await Call("Organization/GetCorps", new { para = "TC1" }))["data"]);
        }

        [Fact]
        public async Task DeptsCarryTheirCorpNameAndKeepANullFieldOnUpdate()
        {
            // Seeds the corp directly so GetDepts can join its name.
            Sql("DELETE FROM depts WHERE deptcode LIKE 'TD%'; DELETE FROM corps WHERE corpcode='TDC'; INSERT INTO corps VALUES ('TDC','Gamma')");
            await Call("Organization/DeptsAdd", new { deptcode = "TD1", deptname = "Sales", corpcode = "TDC" });
            await Call("Organization/DeptsAdd", new { deptcode = "TD2", deptname = "Ops" });
            // corpcode is left out, so the expected TDC below shows that a null field is not
            // written on update.
            await Call("Organization/DeptsUpdate", new { deptcode = "TD1", deptname = "Sales2" });

            var dept = (await Call("Organization/GetDepts", new { para = "TD1" }))["data"].Single();
            Assert.Equal(new[] { "Sales2", "TDC", "Gamma" }, new[] { (string)dept["deptname"], (string)dept["corpcode"], (string)dept["corpname"] });
            Assert.Equal(2, Column(await Call("Organization/GetDeptsList", new { }), "deptcode").Count(c => c.StartsWith("TD")));

            await Call("Organization/DeptsDelete", new { para = "TD2" });
            Assert.Empty((await Call("Organization/GetDepts", new { para = "TD2" }))["data"]);
        }

        [Fact]
        public async Task UsersListMatchesEveryFilterGivenWithDeptName()
        {
            // TU2 fails the issystem filter and TU3 fails the department filter, leaving only TU1.
            Sql("DELETE FROM users WHERE staffcode LIKE 'TU%'; DELETE FROM depts WHERE deptcode='TUD'; INSERT INTO depts VALUES ('TUD','Lab',NULL); " +
                "INSERT INTO users (staffcode, username, deptcode, issystem) VALUES ('TU1','U1','TUD','0'), ('TU2','U2','TUD','1'), ('TU3','U3','TUX','0')");

            // A GET with query parameters. The department is given as tud against the stored TUD,
            // so the filter is expected to ignore case.
            var result = await Call("Organization/GetUsersList?DeptCode=tud&issystem=0");

            Assert.Equal(new[] { "TU1" }, Column(result, "staffcode"));
            Assert.Equal("Lab", (string)result["data"][0]["deptname"]);
        }

        [Fact]
        public async Task UsersUpdateKeepsThePasswordAndUsersDeleteRemovesTheStatusRow()
        {
            Sql("DELETE FROM users WHERE staffcode='TM1'; DELETE FROM staffstatus WHERE staffcode='TM1'");
            await Call("Organization/UsersAdd", new { staffcode = "TM1", username = "KEEPER" });

            // No password is sent, and the login with 000000 below must still succeed.
            await Call("Organization/UsersUpdate", new { staffcode = "TM1", username = "KEEPER", station = "S9" });
            Assert.Equal("S9", (string)(await Call("Organization/GetUsers?staffcode=TM1"))["data"]["station"]);
            Assert.True((bool)(await Call("User", new { user = "keeper", pwd = "000000" }))["success"]);

            await Call("Organization/UsersDelete", new { para = "TM1" });
            // An unknown staffcode is expected to give null data rather than an empty list.
            Assert.Equal(JTokenType.Null, (await Call("Organization/GetUsers?staffcode=TM1"))["data"].Type);
            // COUNT(*) comes back from PostgreSQL as a bigint, which is a boxed long, so the
            // expected value must be 0L.
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM staffstatus WHERE staffcode='TM1'"));
        }

        [Fact]
        public async Task MaxStaffCodePassesOverSystemUsers()
        {
            // zzzz1 is a system user. The expectation holds only if no other ordinary user's code
            // sorts above zzzz0.
            Sql("DELETE FROM users WHERE staffcode IN ('zzzz0','zzzz1'); INSERT INTO users (staffcode, issystem) VALUES ('zzzz0','0'), ('zzzz1','1')");

            Assert.Equal(new[] { "zzzz0" }, Column(await Call("Organization/GetMaxStaffCode"), "staffcode"));
        }

        [Fact]
        public async Task StaffStatusSetIsSeenInTheUsersList()
        {
            Sql("DELETE FROM users WHERE staffcode='TS1'; DELETE FROM staffstatus WHERE staffcode='TS1'");
            await Call("Organization/UsersAdd", new { staffcode = "TS1", username = "STATUS" });

            // Sets the status through a GET with query parameters.
            await Call("Organization/SetStaffStatus?staffcode=TS1&status=ON");

            Assert.Equal(new[] { "ON" }, Column(await Call("Organization/GetUsersList?staffcode=TS1"), "status"));
        }

        [Fact]
        public async Task UsersAddThatFailsPartWayLeavesNoUser()
        {
            // The staffstatus row for TR1 already exists, so the add's status insert collides on
            // the key after the user row is written.
            Sql("DELETE FROM users WHERE staffcode='TR1'; DELETE FROM staffstatus WHERE staffcode='TR1'; INSERT INTO staffstatus VALUES ('TR1','ON')");

            Assert.False((bool)(await Call("Organization/UsersAdd", new { staffcode = "TR1", username = "ROLLBACK" }))["success"]);

            // No users row may remain, so the add is expected to undo its user insert when the
            // later step fails.
            Assert.Equal(0L, Sql("SELECT COUNT(*) FROM users WHERE staffcode='TR1'"));
        }
    }
}
