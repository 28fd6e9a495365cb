/*
 * Checks ProxyHelper's connection fallback, using a delegate that records the proxy type in use
 * for each attempted URL. With LAN override on, a failure under NtAccount is reported once through
 * LogError and retried under NETWORK, which then stays current. Without the override, the
 * delegate's exception reaches the caller.
 */
using System;
using System.Collections.Generic;
using Sollavo.TalvelixClientCommon;
using Xunit;

namespace SollavoTalvelix.Tests.ClientCommon
{
    public class ProxyHelperTests
    {
        [Fact]
        public void Lan_override_falls_back_to_the_network_settings_and_throws_the_last_failure()
        {
            var tried = new List<string>();
            var errors = new List<Exception>();
            // Declared before it is assigned, so the lambda can read the helper's CurrentProxyType
            // during each attempt.
            ProxyHelper helper = null;
            helper = new ProxyHelper(url =>
            {
                tried.Add(helper.CurrentProxyType + " " + url);
                if (helper.CurrentProxyType == ProxyHelper.ApiWebServiceProxyType.NtAccount) throw new Exception("proxy refused");
            }, new RtdLocalConfig { EnableLanOverride = true });
            helper.LogError += errors.Add;

            helper.InitialiseConnection("http://127.0.0.1:1");
            Assert.Equal(new[] { "NtAccount http://127.0.0.1:1", "NETWORK http://127.0.0.1:1" }, tried);
            Assert.Equal(ProxyHelper.ApiWebServiceProxyType.NETWORK, helper.CurrentProxyType);
            Assert.Single(errors);

            var plain = new ProxyHelper(url => { throw new TimeoutException(); }, new RtdLocalConfig());
            Assert.Throws<TimeoutException>(() => plain.InitialiseConnection("http://127.0.0.1:1"));
        }
    }
}
