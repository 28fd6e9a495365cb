/*
 * Reads the configuration file named by GetFileName, changes ApiUrl, saves it with its formatting
 * kept and reads it again. The finally block restores the original text and re-initialises, so
 * later tests see the shipped values.
 */
using System.IO;
using Sollavo.TalvelixClientCommon;
using Xunit;

namespace SollavoTalvelix.Tests.ClientCommon
{
    [Collection("ClientCommon")]
    public class RtdLocalConfigTests
    {
        [Fact]
        public void Shipped_file_is_read_and_a_new_url_saved_in_place()
        {
            string file = RtdLocalConfig.GetFileName();
            string shipped = File.ReadAllText(file);
            try
            {
                Assert.True(RtdLocalConfig.init());
                Assert.Equal("http://127.0.0.1:8085", RtdLocalConfig.Instance.ApiUrl);
                Assert.Equal("4.2", RtdLocalConfig.Instance.ApiVersion.ToString());
                Assert.False(RtdLocalConfig.Instance.IsIntegrationMode);

                RtdLocalConfig.Instance.ApiUrl = "http://localhost:9999";
                RtdLocalConfig.saveXmlToFilePreserveFormatting();
                // Re-reading proves the new URL reached the file. The unchanged QueryTimeout of
                // 30000 and the surviving header comment show that other settings and comments
                // were kept.
                RtdLocalConfig.init();

                Assert.Equal("http://localhost:9999", RtdLocalConfig.Instance.ApiUrl);
                Assert.Equal(30000, RtdLocalConfig.Instance.QueryTimeout);
                Assert.Contains("<!-- Settings of this installation", File.ReadAllText(file));
            }
            finally
            {
                File.WriteAllText(file, shipped);
                RtdLocalConfig.init();
            }
        }
    }
}
