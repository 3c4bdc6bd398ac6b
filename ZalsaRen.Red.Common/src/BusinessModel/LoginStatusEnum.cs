namespace ZalsaRen.Red.Common.BusinessModel
{
    /// <summary>
    /// The outcome of a sign-in attempt.
    /// </summary>
    public enum LoginStatusEnum
    {
        /// <summary>Signed in.</summary>
        Success,
        /// <summary>The service could not be reached.</summary>
        WebExceptionMsg,
        /// <summary>The email is not valid.</summary>
        InvalidEmailAndValidPwdMsg,
        /// <summary>The password is too short.</summary>
        ValidEmailAndInvalidPwdMsg,
        /// <summary>The email is not valid and the password is too short.</summary>
        InvalidEmailAndInvalidPwdMsg,
        /// <summary>The password is empty.</summary>
        ValidEmailAndEmptyPwdMsg,
        /// <summary>The email is empty.</summary>
        EmptyEmailAndValidPwdMsg,
        /// <summary>The email is not valid and the password is empty.</summary>
        InvalidEmailAndEmptyPwdMsg,
        /// <summary>No country is selected.</summary>
        NotSelectCountryMsg,
        /// <summary>No account has this email.</summary>
        AccountNotExistErrorMsg,
        /// <summary>The email or password is wrong.</summary>
        EmailOrPwdErrorMsg,
        /// <summary>Both email and password are empty.</summary>
        EmptyEmailAndEmptyPwdMsg,
        /// <summary>The account already has the most devices allowed.</summary>
        Limit534
    }
}
