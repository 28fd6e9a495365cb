namespace Sollavo.Util.Web
{
    /// <summary>
    /// Different authentication strategies
    /// </summary>
    public enum AuthenticationMode
    {
        /// <summary>
        /// Client calls to WELMEDEX_AS
        /// </summary>
        WELMEDEX_AS,
        
        /// <summary>
        /// Client signs in through the UserX security service
        /// </summary>
        USER_XS,
        
        /// <summary>
        /// Client signs in through the identity server
        /// </summary>
        IDENTITY_SERVER
    }
}
