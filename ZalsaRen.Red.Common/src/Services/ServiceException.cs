using System;

namespace ZalsaRen.Red.Common.Services
{
    /// <summary>
    /// An error answer from the content service: its {"code", "message"} body, or the HTTP status when the body has none.
    /// </summary>
    public class ServiceException : Exception
    {
        /// <summary>
        /// Creates the exception for an error answer.
        /// </summary>
        public ServiceException(int code, string message)
            : base(message)
        {
            Code = code;
        }

        /// <summary>
        /// The service's error code: 401 session not valid, 403 wrong password, 404 unknown account, 534 device limit.
        /// </summary>
        public int Code { get; }
    }
}
