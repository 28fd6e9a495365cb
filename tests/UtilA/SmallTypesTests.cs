/*
 * Checks small utility types: XML round trips of the nullable wrapper types, and the attribute and
 * element shapes two definition types read. It also covers an enumerator that chains others, enum
 * parsing and Description lookups, numeric extension methods, filters built from conditions, and a
 * lock that times out while another thread holds it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Xml.Serialization;
using ReportRiskReports.PerformanceRisk;
using Sollavo.Util.ComplexTypes;
using Sollavo.Util.Enumerator;
using Sollavo.Util.Enums;
using Sollavo.Util.Extensions;
using Sollavo.Util.Filter;
using Sollavo.Util.Import;
using Sollavo.Util.Locking;
using Sollavo.Util.Reports;
using Xunit;

namespace SollavoTalvelix.Tests.UtilA
{
    public class SmallTypesTests
    {
        /// <summary>
        /// Green carries three Description attributes. The asserts show that the one without a
        /// number is its default and that the number picks among the others. Blue has none and
        /// falls back to its name.
        /// </summary>
        public enum Shade
        {
            [Description("Light red")] Red,
            [Description("Dark", 2), Description("Default green"), Description("Pale", 1)] Green,
            Blue
        }

        /// <summary>
        /// Writes the value to a string and reads it back with the same XmlSerializer, so each
        /// assert sees only what survives XML.
        /// </summary>
        static T RoundTrip<T>(T value)
        {
            var ser = new XmlSerializer(typeof(T));
            var sw = new StringWriter();
            ser.Serialize(sw, value);
            return (T)ser.Deserialize(new StringReader(sw.ToString()));
        }

        static T FromXml<T>(string xml) { return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml)); }

        [Fact]
        public void XmlShapesOfSmallTypes()
        {
            // Unset wrappers come back unset rather than holding a default value. Set ones keep
            // their value and ToString form.
            Assert.Equal("5", RoundTrip(new NullableInt(5)).ToString());
            Assert.False(RoundTrip(new NullableInt()).IsSet);
            Assert.False(RoundTrip(new NullableDouble()).IsSet);
            Assert.Equal("True", RoundTrip(new NullableBoolean(true)).ToString());
            Assert.Equal(1.5f, RoundTrip(new NullableFloat(1.5f)).FloatValue);
            Assert.False(RoundTrip(new NullableLong()).IsSet);
            Assert.False(RoundTrip(new NullableBoolean()).IsSet);
            Assert.False(RoundTrip(new NullableFloat()).IsSet);

            // IndexDefinition takes name, id and AssetClass from attributes. PropertyDefinitionSet
            // collects its repeated child elements into one array.
            IndexDefinition index = FromXml<IndexDefinition>("<IndexDefinition name='World' id='42' AssetClass='Equity'/>");
            Assert.Equal(new[] { "World", "42", "Equity" }, new[] { index.Name, index.Id, index.AssetClass });
            PropertyDefinitionSet set = FromXml<PropertyDefinitionSet>(
                "<PropertyDefinitionSet Name='Risk'><PropertyDefinitionSets>Beta</PropertyDefinitionSets><PropertyDefinitionSets>Vol</PropertyDefinitionSets></PropertyDefinitionSet>");
            Assert.Equal(new[] { "Beta", "Vol" }, set.PropertyDefinitionSets);
            // RequiredData values convert to the characters the expected string spells: N, F and
            // R.
            Assert.Equal("NFR", new string(new[] { (char)RequiredData.None, (char)RequiredData.Instrument, (char)RequiredData.MarketArea }));
        }

        [Fact]
        public void MultiEnumeratorChainsAndResets()
        {
            // The empty enumerator in the middle is skipped. Reset in the loop's step starts the
            // second pass from 1 again, and after the final Reset Current is null.
            var multi = new MultiEnumerator();
            multi.add(new[] { 1, 2 }.GetEnumerator());
            multi.add(new int[0].GetEnumerator());
            multi.add(new[] { 3 }.GetEnumerator());
            var seen = new List<object>();
            for (int pass = 0; pass < 2; pass++, multi.Reset())
                while (multi.MoveNext()) seen.Add(multi.Current);
            Assert.Equal(new object[] { 1, 2, 3, 1, 2, 3 }, seen);
            Assert.Null(multi.Current);

            var query = new MultiEnumerator();                          // an iterator cannot reset
            query.add(System.Linq.Enumerable.Where(new[] { 4, 5 }, i => i > 4).GetEnumerator());
            // A LINQ Where iterator still moves forward normally, yielding only 5.
            Assert.True(query.MoveNext());
            Assert.Equal(5, query.Current);
        }

        [Fact]
        public void EnumParsingAndDescriptions()
        {
            // Parse ignores case. An unknown name makes TryParse return false and Parse throw
            // KeyNotFoundException.
            Assert.Equal(Shade.Green, EnumParser<Shade>.Parse("GREEN"));
            Assert.False(EnumParser<Shade>.TryParse("pink", out Shade none));
            Assert.Throws<KeyNotFoundException>(() => EnumParser<Shade>.Parse("pink"));

            Assert.Equal("Light red", EnumUtil.GetEnumDesc(Shade.Red));
            Assert.Equal("Default green", EnumUtil.GetEnumDesc(Shade.Green));
            Assert.Equal("Pale", EnumUtil.GetEnumDesc(Shade.Green, 1));
            Assert.Equal("Blue", EnumUtil.GetEnumDesc(Shade.Blue));
            // Descriptions map back to values, with the number choosing which attribute to match.
            // A bare name works for Blue, which has no description. An int type argument throws
            // ArgumentException.
            Assert.Equal(Shade.Green, EnumUtil.GetEnumValue<Shade>("Dark", 2));
            Assert.Equal(Shade.Red, EnumUtil.GetEnumValue<Shade>("Light red"));
            Assert.Equal(Shade.Blue, EnumUtil.GetEnumValue<Shade>("Blue"));
            Assert.Throws<ArgumentException>(() => EnumUtil.GetEnumValue<int>("1"));
        }

        [Fact]
        public void NumberExtensions()
        {
            // The sign is ignored, so -345 has 3 digits, and 0 counts as one digit.
            Assert.Equal(new[] { 3, 3, 1 }, new[] { 345.NumOfDigits(), (-345).NumOfDigits(), 0.NumOfDigits() });
            // Both ends are included unless false is passed.
            Assert.True(10.Between(1, 10));
            Assert.False(10.Between(1, 10, false));
            // Truncate cuts toward zero, so -3.14159 gives -3.14. Round(2) takes 2.567 up to 2.57.
            Assert.Equal(3.14f, 3.14159f.Truncate(2));
            Assert.Equal(-3.14f, (-3.14159f).Truncate(2));
            Assert.Equal(4, 123.45f.GetDecimalDigits());
            Assert.Equal(0, 12345678f.GetDecimalDigits());
            Assert.Equal(2.57f, 2.567f.Round(2));
        }

        [Fact]
        public void FiltersCombineConditions()
        {
            // This combines greater than 10 with not at least 20. So 10 and 20 fail, and the
            // string "15.5" passes, compared as a number.
            IFilter between = new FilterAnd(new FilterCondition(10, DoubleComparator.DoubleGreaterThan),
                new FilterNot(new FilterCondition(20, DoubleComparator.DoubleGreaterThanOrEquals)));
            Assert.Equal(new[] { false, true, false }, new[] { between.contains(10), between.contains("15.5"), between.contains(20) });

            // CaseInsensitiveLike finds "ELL" inside "Hello" whatever the case, while the
            // case-sensitive equality accepts "World" and rejects "world".
            IFilter text = new FilterOr(new FilterCondition("ELL", StringComparator.CaseInsensitiveLike),
                new FilterCondition("World", StringComparator.CaseSensitiveEquals));
            Assert.Equal(new[] { true, true, false }, new[] { text.contains("Hello"), text.contains("World"), text.contains("world") });
            // LessThan puts "apple" before "banana". Like on a DoubleComparator returns false even
            // for 1 and 1.
            Assert.True(new StringComparator(Comparison.LessThan, false).compare("apple", "banana"));
            Assert.False(new DoubleComparator(Comparison.Like).compare(1, 1));
        }

        [Fact]
        public void LockTimesOutWhenHeldElsewhere()
        {
            var target = new object();
            var held = new ManualResetEventSlim();
            var done = new ManualResetEventSlim();
            // The held event makes sure the holder owns the lock before the timed attempt. The
            // done event keeps it held until the exception has been checked.
            var holder = new Thread(() => { Lock.getLock(target); held.Set(); done.Wait(); Lock.releaseLock(target); });
            holder.Start();
            held.Wait();
            // A 50 ms attempt on a lock held elsewhere throws LockingException, and its
            // InternalMessage carries the reason.
            LockingException ex = Assert.Throws<LockingException>(() => Lock.getLock(target, 50));
            Assert.Contains("Failed to acquire lock", ex.InternalMessage);
            done.Set();
            holder.Join();
            // Once the holder has released and ended, a 1000 ms attempt succeeds. Releasing here
            // leaves the target unlocked afterwards.
            Lock.getLock(target, 1000);
            Lock.releaseLock(target);
        }
    }
}
