using System;
using SQLite;

namespace ZalsaRen.Red.Common.Business
{
    /// <summary>
    /// A row of the User table: one per account (email and country) that signed in on this device.
    /// </summary>
    [Table("User")]
    internal class UserRecord
    {
        [PrimaryKey, AutoIncrement]
        public int RowId { get; set; }

        public string Email { get; set; }

        /// <summary>The account's country code.</summary>
        public string ServiceCode { get; set; }

        public string FullName { get; set; }

        /// <summary>The session token; empty when signed out.</summary>
        public string Token { get; set; }

        public bool NeedChangePassword { get; set; }

        /// <summary>True while the session is open (signed in, password not temporary, not signed out).</summary>
        public bool IsLogin { get; set; }

        public DateTime LastLoginTime { get; set; }

        /// <summary>The remembered password; empty when none.</summary>
        public string TypedPassword { get; set; }
    }
}
