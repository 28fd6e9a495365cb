using Sollavo.TalvelixApiCommon;
using Xunit;

namespace SollavoTalvelix.Tests.ApiCommon
{
    public class SmokeTests
    {
        [Fact]
        public void Builds() { Assert.True(true); }
    }
}
