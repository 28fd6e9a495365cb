namespace Sollavo.TalvelixRtdServer
{
    /// <summary>
    /// ApiException.ExceptionType of a fault that reports a failed connection; it is none of the
    /// server's ApiExceptionTypes codes.
    /// </summary>
    public static class ApiErrorCode
    {
        public const int ApiConnectionError = -1;
    }
}
