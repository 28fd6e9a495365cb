/*
 * Unit tests for the shared API types, run with no server. They cover identifier type inference
 * and check-digit repair, the ";"-separated error list format, version compatibility, date-window
 * restrictions, and turning exceptions into SOAP faults and back. They also cover
 * ObjectXmlSerializationHelper round trips through files, strings and the binary format. Each test
 * builds its own inputs, so none depends on another.
 */
using System;
using System.IO;
using System.Web.Services.Protocols;
using Sollavo.TalvelixApiCommon;
using Sollavo.TalvelixApiCommon.DataModel;
using Sollavo.TalvelixApiCommon.Exceptions;
using Sollavo.Util.BaseTypes;
using Sollavo.Util.Serialization;
using Xunit;

namespace SollavoTalvelix.Tests.ApiCommon
{
    public class IdentifierTests
    {
        [Fact]
        public void InfersTypeFromCheckDigits()
        {
            // The lengths follow the published formats: ISIN 12 characters, CUSIP 9, SEDOL 7.
            // "MSFT" fits none of the check-digit forms and is expected as TICKER.
            Assert.Equal(Identifier.ISIN, Identifier.InferType("US0378331005"));
            Assert.Equal(Identifier.CUSIP, Identifier.InferType("037833100"));
            Assert.Equal(Identifier.SEDOL, Identifier.InferType("0263494"));
            Assert.Equal(Identifier.DXLID, Identifier.InferType("DX12345678"));
            Assert.Equal(Identifier.TICKER, Identifier.InferType("MSFT"));
        }

        [Fact]
        public void BadCheckDigitSuggestsCorrectedValue()
        {
            string suggested;
            // The input is lower case and has a wrong last digit. The suggestion comes back in
            // upper case with the check digit recomputed.
            Assert.False(Identifier.IsValid("us0378331009", Identifier.ISIN, out suggested));
            Assert.Equal("US0378331005", suggested);
            Assert.False(Identifier.IsValid("037833109", Identifier.CUSIP, out suggested));
            Assert.Equal("037833100", suggested);
            // An empty ticker is invalid; this overload returns no suggestion.
            Assert.False(Identifier.IsValid("", Identifier.TICKER));
        }
    }

    public class ApiErrorListTests
    {
        [Fact]
        public void RoundTripsWireFormatWithoutDuplicates()
        {
            // Empty entries (leading ";" and ";;") are skipped, and the second 3 is dropped while
            // first-seen order is kept. ToString writes a ";" after every code, trailing one
            // included.
            var list = ApiErrorList.FromString(";3;;7;3");
            Assert.Equal(new[] { 3, 7 }, list.ToArray());
            Assert.Equal("3;7;", list.ToString());
            // A non-numeric entry throws instead of being skipped.
            Assert.Throws<FormatException>(() => ApiErrorList.FromString("3;x;"));
        }
    }

    public class ApiVersionTests
    {
        [Fact]
        public void CompatibilityFollowsMinimumOrMajorVersion()
        {
            var server = new ApiVersion("4.2");
            // With no minimum set, only the major version decides: 4.9 is accepted by a 4.2 server
            // even though it is newer, and 5.0 is not.
            Assert.True(server.isCompatible(new ApiVersion("4.9")));
            Assert.False(server.isCompatible(new ApiVersion("5.0")));

            // With a minimum of 2.3, an older major version is accepted down to exactly 2.3, and
            // 2.2 is rejected.
            var withMinimum = new ApiVersion("4.2") { MinimalMajorVersion = 2, MinimalMinorVersion = 3 };
            Assert.True(withMinimum.isCompatible(new ApiVersion("2.3")));
            Assert.False(withMinimum.isCompatible(new ApiVersion("2.2")));
            Assert.True(new ApiVersion("3.1").isOlderThan(new ApiVersion("3.2")));
        }
    }

    public class DateRestrictionTests
    {
        [Fact]
        public void PermitsOnlyTheWindowBeforeTheNamedEndDate()
        {
            // Latest date Wed 15 May 2024: last month end is Tue 30 Apr 2024.
            var restriction = new DateRestriction { NamedDateName = "LAST_MONTH_END", DurationName = DateRangePeriod.ONE_MONTH };
            var latest = new DateTime(2024, 5, 15);
            // The window ends on 30 Apr and reaches back one month, so 2 Apr is inside. 2 May is
            // after the end, and 1 Mar is before the start.
            Assert.True(restriction.isDatePermitted(new DateTime(2024, 4, 30), latest));
            Assert.True(restriction.isDatePermitted(new DateTime(2024, 4, 2), latest));
            Assert.False(restriction.isDatePermitted(new DateTime(2024, 5, 2), latest));
            Assert.False(restriction.isDatePermitted(new DateTime(2024, 3, 1), latest));

            // The asked range, 20 Apr to 15 May, is cut to the window: 25 Apr is kept, and 10 May,
            // after 30 Apr, is dropped.
            var permitted = restriction.getPermittedDates(new DateRange(new DateTime(2024, 4, 20), latest));
            Assert.True(permitted.Contains(new DateTime(2024, 4, 25)));
            Assert.False(permitted.Contains(new DateTime(2024, 5, 10)));
            // 5-15 Mar: last month end is 29 Feb, before the asked range.
            Assert.Empty(restriction.getPermittedDates(new DateRange(new DateTime(2024, 3, 5), new DateTime(2024, 3, 15))));

            var endOnly = new DateRestriction { NamedDateName = "LAST_MONTH_END" };      // no duration: the end date only
            Assert.True(endOnly.isDatePermitted(new DateTime(2024, 4, 30), latest));
            Assert.False(endOnly.isDatePermitted(new DateTime(2024, 4, 29), latest));
            // With no named date, the end is latest minus one week: 15 Mar becomes 8 Mar. The
            // one-week window then runs 1 to 8 Mar, both ends included, so 11 Mar falls outside.
            var offset = new DateRestriction { EndDateOffsetName = DateRangePeriod.ONE_WEEK, DurationName = DateRangePeriod.ONE_WEEK };
            latest = new DateTime(2024, 3, 15);
            Assert.True(offset.isDatePermitted(new DateTime(2024, 3, 1), latest));
            Assert.True(offset.isDatePermitted(new DateTime(2024, 3, 8), latest));
            Assert.False(offset.isDatePermitted(new DateTime(2024, 3, 11), latest));
        }
    }

    public class ApiExceptionFactoryTests
    {
        [Fact]
        public void FaultTurnsBackIntoTypedException()
        {
            // throwExceptionToSoap always ends by throwing a SoapException; the typed exception
            // rebuilt from it keeps the original message.
            var fault = Assert.Throws<SoapException>(() =>
                ApiExceptionFactory.throwExceptionToSoap(new AuthenticationException("bad password")));
            var typed = Assert.Throws<AuthenticationException>(() => ApiExceptionFactory.throwExceptionFromSoap(fault));
            Assert.Equal("bad password", typed.Message);

            fault = Assert.Throws<SoapException>(() => ApiExceptionFactory.throwExceptionToSoap("plain"));
            // A non-ApiException payload comes back as the base ApiException; IsType requires that
            // exact type and no subclass.
            Assert.IsType<ApiException>(Assert.ThrowsAny<ApiException>(() => ApiExceptionFactory.throwExceptionFromSoap(fault)));
        }
    }

    public class ObjectXmlSerializationHelperTests
    {
        [Fact]
        public void RoundTripsThroughFileStringAndBinary()
        {
            var version = new ApiVersion("3.4") { MinimalMajorVersion = 2 };
            // A folder with a new Guid name per run, so runs cannot collide; the finally block
            // removes it even if an assert fails.
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                string xmlPath = Path.Combine(dir, "version.xml");
                ObjectXmlSerializationHelper<ApiVersion>.save(version, xmlPath);
                var fromFile = ObjectXmlSerializationHelper<ApiVersion>.load(xmlPath);
                Assert.Equal(version, fromFile);
                // The minimum is checked on its own, so it is proven to survive the file round
                // trip apart from the equality check.
                Assert.Equal(2, fromFile.MinimalMajorVersion);

                var fromString = ObjectXmlSerializationHelper<ApiVersion>.loadFromString(
                    ObjectXmlSerializationHelper<ApiVersion>.saveToString(version, true), true);
                Assert.Equal(version, fromString);

                var range = new DateRange(new DateTime(2024, 1, 1), new DateTime(2024, 1, 31));
                string binPath = Path.Combine(dir, "range.bin");
                ObjectXmlSerializationHelper<DateRange>.save(range, binPath, SerializedFormat.Binary);
                var loaded = ObjectXmlSerializationHelper<DateRange>.load(binPath, SerializedFormat.Binary);
                // The binary round trip is checked by behaviour: a date inside the range and the
                // day after its end.
                Assert.True(loaded.Contains(new DateTime(2024, 1, 15)));
                Assert.False(loaded.Contains(new DateTime(2024, 2, 1)));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
    }
}
