namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// A signed-in or remembered user.
    /// </summary>
    public class LoginUserDetails
    {
        /// <summary>The account email.</summary>
        public string Email { get; set; }

        /// <summary>The full name.</summary>
        public string FullName { get; set; }

        /// <summary>The country of the account.</summary>
        public Country Country { get; set; }

        /// <summary>True when the password is temporary.</summary>
        public bool NeedChangePassword { get; set; }

        /// <summary>The remembered password; empty when none.</summary>
        public string TypedPassword { get; set; }

        /// <summary>The service token of the session.</summary>
        public string Token { get; set; }
    }
}
