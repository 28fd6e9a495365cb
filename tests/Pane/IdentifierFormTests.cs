using System.Windows.Forms;
using Sollavo.TalvelixApiCommon.DataModel;
using Sollavo.TalvelixComAddin.Forms;
using SollavoTalvelix.Tests.Rtd;
using Xunit;

namespace SollavoTalvelix.Tests.Pane
{
    /// <summary>
    /// The rank identifier forms, opened as the pane would open them: with the rank types of the
    /// selected field and the identifier in the box; OK gives back the parts of the identifier.
    /// </summary>
    [Collection("Rtd")]
    public class IdentifierFormTests
    {
        static RankMaximumSet rankTypes()
        {
            var set = new RankMaximumSet();
            foreach (var rank in new[] { new RankMaximum { RankType = "None", MaximumRanking = 50 },
                new RankMaximum { RankType = "TopByVolume", MaximumRanking = 10 },
                new RankMaximum { RankType = "BottomByPrice", MaximumRanking = 30 } })
                set.Add(rank.RankType, rank);
            return set;
        }

        static void pressOk(Form form)
        {
            using (new Dialogs())
                Assert.Equal(DialogResult.OK, form.ShowDialog());
        }

        [Fact]
        public void Constituent_form_returns_market_rank_type_and_rank_clamped_to_the_type_maximum()
        {
            var form = new ConstituentDataIdentifierForm(rankTypes(), "Market=FTSE100;RankType=TopByVolume;Rank=25");
            pressOk(form);
            Assert.Equal("FTSE100", form.Market);
            Assert.Equal("TopByVolume", form.RankType);
            Assert.Equal("10", form.Rank);
            Assert.False(form.MarketIsCellReference);
        }

        [Fact]
        public void Margin_form_returns_entity_and_rank_of_a_rank_identifier()
        {
            var form = new MarginDataIdentifierForm(rankTypes(), "Entity=F1;RankType=BottomByPrice;Rank=7");
            pressOk(form);
            Assert.Equal(MarginFormMode.Rank, form.Mode);
            Assert.Equal("F1", form.Entity);
            Assert.Equal("BottomByPrice", form.RankType);
            Assert.Equal("7", form.Rank);
        }

        [Fact]
        public void Account_performance_form_returns_account_and_the_referenced_rank()
        {
            var form = new AccountPerformanceIdentifierForm(new System.Collections.Generic.List<string> { "ACCOUNT", "RANKTYPE", "RANK" },
                "\"Account=ACC-1001;RankType=TopByVolume;Rank=\"&B2", rankTypes());
            pressOk(form);
            Assert.Equal("ACC-1001", form.Account);
            Assert.Equal("TopByVolume", form.RankType);
            Assert.True(form.RankIsCellReference);
            Assert.Equal("B2", form.Rank);
        }

        /// <summary>
        /// A literal rank of zero or of text is no rank: the form opens with its first rank.
        /// </summary>
        [Fact]
        public void Literal_ranks_of_zero_or_text_keep_the_first_rank()
        {
            var failures = new System.Collections.Generic.List<System.Exception>();
            System.Threading.ThreadExceptionEventHandler failed = (sender, e) => failures.Add(e.Exception);
            Application.ThreadException += failed;      // an exception in Load would come here
            try
            {
                foreach (string rank in new[] { "0", "top" })
                    using (var constituent = new ConstituentDataIdentifierForm(rankTypes(), "Market=FTSE100;RankType=TopByVolume;Rank=" + rank))
                    using (var account = new AccountPerformanceIdentifierForm(new System.Collections.Generic.List<string> { "ACCOUNT", "RANKTYPE", "RANK" },
                        "Account=ACC-1001;RankType=TopByVolume;Rank=" + rank, rankTypes()))
                    {
                        constituent.Show();
                        account.Show();
                        Assert.Equal(new[] { "1", "1" }, new[] { constituent.Rank, account.Rank });
                    }
            }
            finally
            {
                Application.ThreadException -= failed;
            }
            Assert.Empty(failures);
        }

        /// <summary>
        /// An identifier of the older form "entity;rank;rank type" selects its rank type, and its
        /// rank is kept up to that type's maximum, above the designer's 20.
        /// </summary>
        [Fact]
        public void Legacy_identifiers_select_their_rank_type_and_rank()
        {
            using (var margin = new MarginDataIdentifierForm(rankTypes(), "F1;25;BottomByPrice"))
            using (var constituent = new ConstituentDataIdentifierForm(rankTypes(), "FTSE100;25;BottomByPrice"))
            using (var account = new AccountPerformanceIdentifierForm(new System.Collections.Generic.List<string> { "MARKET", "RANKTYPE", "RANK" },
                "EU;25;TopByVolume", rankTypes()))
            {
                // shown modeless: without a rank type the OK button stays disabled
                margin.Show();
                constituent.Show();
                account.Show();
                Assert.Equal(new[] { "F1", "BottomByPrice", "25" }, new[] { margin.Entity, margin.RankType, margin.Rank });
                Assert.Equal(new[] { "FTSE100", "BottomByPrice", "25" }, new[] { constituent.Market, constituent.RankType, constituent.Rank });
                Assert.Equal(new[] { "TopByVolume", "10" }, new[] { account.RankType, account.Rank });
            }
        }
    }
}
