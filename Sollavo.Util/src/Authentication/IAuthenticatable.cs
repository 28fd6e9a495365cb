using System;

namespace Sollavo.Util.Authentication
{
    /// <summary>
    /// Result of attempting to sign-in 
    /// </summary>
    public enum UserSignInResult
    {
        // the user has passed all sign-in processes
        Pass,

        // the user requires a valid client certificates before being able to authenticate
        RequireClientCertificate,

        // the user has failed as they are denied site access
        FailAccessDenied,
                
        // the user has failed as their account is locked-out
        FailLocked,

        // the user has succeeded in sign ing in, but their access has been ip restricted
        FailIpAccessRestricted,

        // the user has succeeded in sign-in in, but must change their password because it has expired
        FailPasswordExpired,

        // because a server-side validation of password strength wasn't allowed
        FailPasswordStrength,

        // request that the user is signed in using the UserX security service
        PassUserXS,

        // request that the user is signed in using the built-in identity server
        PassIdentityServer
    }

    /// <summary>   An IAuthenticatable Interface  </summary>
    public interface IAuthenticatable
    {
        String Name { get; }

        String Password { get; set; }
        
        /// <summary>
        /// Holds the requested replacement, kept apart from Password so the current value is still
        /// there while a change is handled.
        /// </summary>
        String NewPassword { get; set; }
       
        bool PasswordRequiresChanging { get; set; }

        /// <summary>
        /// Settable so sign-in code can record the moment a change succeeds.
        /// </summary>
        DateTime LastPasswordChangeTime { get; set; }

        /// <summary>
        /// Read-only, unlike PasswordRequiresChanging, which callers can set directly.
        /// </summary>
        Boolean HasExpiredPassword { get; }
    }
}
