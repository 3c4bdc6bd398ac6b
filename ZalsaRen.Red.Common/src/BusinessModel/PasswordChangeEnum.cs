namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// The outcome of changing a temporary password.
    /// </summary>
    public enum PasswordChangeEnum
    {
        /// <summary>The password was changed.</summary>
        Success,
        /// <summary>The new password is shorter than 6 characters.</summary>
        ShortPassword,
        /// <summary>The confirmation does not match.</summary>
        NotMatch,
        /// <summary>The service could not be reached or failed.</summary>
        Error
    }
}
