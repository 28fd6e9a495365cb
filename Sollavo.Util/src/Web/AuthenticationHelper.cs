using System.Web.UI;

namespace Sollavo.Util.Web
{
    public static class AuthenticationHelper
    {
        /// <summary>
        ///   Sets authenticationMode cookie to response cookie (AuthenticationMode.WELMEDEX_AS for default)        
        /// </summary>
        /// <param name = "page"></param>
        /// <param name = "authenticationMode"> </param>
        public static void SetAuthenticationModeCookie(Page page, AuthenticationMode authenticationMode = AuthenticationMode.WELMEDEX_AS)
        {            
            try
            {
                if (page != null && page.Response != null)
                {
                    var type = authenticationMode.GetType();
                    // The cookie name is the enum type's name and its value is the member name.
                    // Get reads it back by the same type name.
                    page.Response.Cookies.Add(new System.Web.HttpCookie(type.Name, System.Enum.GetName(type, authenticationMode)));
                }
            }
            catch
            {
                // do nothing, default is AuthenticationMode.WELMEDEX_AS                
            }
        }

        /// <summary>
        ///   Gets authenticationMode from request cookie, returns AuthenticationMode.WELMEDEX_AS if there is no valid cookie
        /// </summary>
        /// <param name = "page"></param>
        public static AuthenticationMode GetAuthenticationMode(Page page)
        {            
            // This is the default, and it is also returned when the page, the request or the
            // cookie is missing.
            var authenticationMode = AuthenticationMode.WELMEDEX_AS;
            
            try
            {
                var authenticationModeName = authenticationMode.GetType().Name;

                if (page != null && page.Request != null)
                {
                    foreach (string cookieKey in page.Request.Cookies)
                    {
                        // Exact, case-sensitive comparison with the enum type name.
                        if (!string.IsNullOrEmpty(cookieKey) && cookieKey.Equals(authenticationModeName))
                        {
                            // A failed TryParse sets the out value to the enum's zero value, so
                            // the default is restored explicitly. Numeric text is also accepted,
                            // even for a number that names no member.
                            if (!System.Enum.TryParse(page.Request.Cookies[cookieKey].Value, out authenticationMode))
                                authenticationMode = AuthenticationMode.WELMEDEX_AS;
                        }
                    }
                }
            }
            catch
            {
                // do nothing, default is AuthenticationMode.WELMEDEX_AS
            }

            return authenticationMode;
        }
    }
}
