/*
 * Entity classes that SqlSugar maps to tables, each keyed by the property marked
 * [SugarColumn(IsPrimaryKey = true)], along with two request bodies and an empty Identity user
 * type. Every column is a string, including flags and codes.
 */
using Microsoft.AspNetCore.Identity;
using SqlSugar;

namespace Sugar.Enties
{
    public class users
    {
        [SugarColumn(IsPrimaryKey = true)]
        public string staffcode { get; set; }
        public string username { get; set; }
        public string password { get; set; }
        public string deptcode { get; set; }
        public string station { get; set; }
        /// <summary>
        /// The tests store "0" for an ordinary user and "1" for a system user here.
        /// </summary>
        public string issystem { get; set; }
        /// <summary>
        /// The tests use "Y" for locked and "N" for open.
        /// </summary>
        public string islock { get; set; }
        /// <summary>
        /// Not a users column. IsIgnore keeps SqlSugar from writing it. The tests see it filled
        /// from depts in list results.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string deptname { get; set; }
        /// <summary>
        /// Mirrors staffstatus.status, which is keyed by the same staffcode. IsIgnore keeps it out
        /// of the users table's inserts and updates.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public string status { get; set; }
    }

    public class staffstatus
    {
        [SugarColumn(IsPrimaryKey = true)]
        public string staffcode { get; set; }
        public string status { get; set; }
    }

    public class corps
    {
        [SugarColumn(IsPrimaryKey = true)]
        public string corpcode { get; set; }
        public string corpname { get; set; }
    }

    public class depts
    {
        [SugarColumn(IsPrimaryKey = true)]
        public string deptcode { get; set; }
        public string deptname { get; set; }
        /// <summary>
        /// Refers to corps.corpcode. The tests also add departments with no corp, so this can be
        /// null.
        /// </summary>
        public string corpcode { get; set; }
    }

    public class settletype
    {
        [SugarColumn(IsPrimaryKey = true)]
        public string settletypecode { get; set; }
        public string settletypename { get; set; }
    }

    public class fdc_pm_operstate
    {
        [SugarColumn(IsPrimaryKey = true)]
        public string operstatecode { get; set; }
        public string operstatename { get; set; }
    }

    /// <summary>
    /// Key-only table, with no name column.
    /// </summary>
    public class fdc_pm_model
    {
        [SugarColumn(IsPrimaryKey = true)]
        public string modelno { get; set; }
    }

    public class fdc_pm_direction
    {
        [SugarColumn(IsPrimaryKey = true)]
        public string directioncode { get; set; }
    }

    public class fdc_pm_project
    {
        [SugarColumn(IsPrimaryKey = true)]
        public string partcode { get; set; }
        public string partname { get; set; }
    }

    /// <summary>
    /// Single value in para. The tests send a key this way for single-row reads and deletes.
    /// </summary>
    public class SingleParamDTO
    {
        public string para { get; set; }
    }

    /// <summary>
    /// Login body. user is the login name and pwd is the plain password.
    /// </summary>
    public class UserLoginDTO
    {
        public string user { get; set; }
        public string pwd { get; set; }
    }

    /// <summary>
    /// Adds nothing to IdentityUser.
    /// </summary>
    public class AppUser : IdentityUser
    {
    }
}
