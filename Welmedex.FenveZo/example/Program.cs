using System;
using Sollavo.TalvelixApiClient;
using Sollavo.TalvelixClientCommon;
using Sollavo.TalvelixRtdServer;

namespace Welmedex.FenveZo.Example
{
    /// <summary>
    /// Runs the simple test (API version through the proxy) and, when the server answers, the RTD
    /// test (the RTD server driven as Excel drives it), printing every event. Given a user name
    /// and password, first stores them as the login dialog's "remember me" does, so the RTD
    /// server logs in without asking. Exit code 1 when a test failed.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            bool failed = false;
            var helper = new ConnectionTestHelper();
            helper.ConnectionTestStart += (sender, e) => Console.WriteLine("START: " + e.Message);
            helper.ConnectionTestFail += (sender, e) => { failed = true; Console.WriteLine("FAIL: " + e.Message); };
            helper.ConnectionTestEnd += (sender, e) => Console.WriteLine("END: " + e.Message);

            if (args.Length == 2)
            {
                try
                {
                    string hash = new ApiClient(RtdLocalConfig.Instance.ApiUrl).validate(args[0], args[1]);
                    var registry = new RegistryHelper();
                    registry.UserName = args[0];
                    registry.PasswordHash = hash;
                }
                catch (Exception ex)
                {
                    failed = true;
                    Console.WriteLine("FAIL: " + ex.Message);
                }
            }

            if (!failed)
                helper.RunSimpleTest();
            if (!failed)
                helper.RunTest();

            Console.WriteLine(failed ? "Connection test failed." : "Connection test passed.");
            return failed ? 1 : 0;
        }
    }
}
