namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// The outcome of a password reset request.
    /// </summary>
    public enum PasswordResetEnum
    {
        /// <summary>The reset link was sent.</summary>
        Success,
        /// <summary>The service could not be reached or failed.</summary>
        Error,
        /// <summary>No account has this email.</summary>
        AccountNotExist,
        /// <summary>The email is not valid.</summary>
        InvalidEmail,
        /// <summary>A device reset is required.</summary>
        DeviceIdNotMatch,
        /// <summary>No country is selected.</summary>
        NotSelectCountry
    }
}
