// Stand-in for the host service's identity API (Google.Play.Games.Service.Identity.Api).
using System;

namespace Google.Play.Games.Service.Identity.Api
{
    public class IdentityException : Exception
    {
        public IdentityException(int errorCode, string errorMessage)
            : base($"Identity error {errorCode}: {errorMessage}")
        {
            ErrorCode = errorCode;
            ErrorMessage = errorMessage;
        }

        public int ErrorCode { get; }

        public string ErrorMessage { get; }
    }

    public class IdentityAccount
    {
        public string AccountId { get; set; }

        public string Email { get; set; }
    }
}
