/*
 * Tests base value types and collections. It covers integer range arithmetic, name-keyed and
 * id-keyed collections that track deletions, interned enum types with set-valued enum values, a
 * min/max tracker with dates, an XML round trip of a string group, and compiled expression helpers
 * for unary and binary operators.
 */
using System;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Xml.Serialization;
using Sollavo.Util.BaseTypes;
using Xunit;

namespace SollavoTalvelix.Tests.UtilA
{
    public class BaseTypesTests
    {
        /// <summary>
        /// The search key is the name with a prefix, so name lookups and key lookups use different
        /// strings.
        /// </summary>
        public class Item : ISearchable, INamed
        {
            public string Name { get; set; }
            public int Id { get; set; }
            public string SearchKey { get { return "k:" + Name; } }
        }

        /// <summary>
        /// Exposes the collection's add and find helpers under public names. Other members are
        /// called on the instance directly.
        /// </summary>
        class Items : ModifiableCollection
        {
            public void Add(ISearchable item) { addItem(item); }
            public ISearchable Find(string key) { return findItem(key); }
        }

        [Fact]
        public void IntRangeArithmetic()
        {
            var r = new IntRange(5, 10);
            // Subtraction trims an overlapping end: 5..10 minus 3..6 leaves 7..10. Removing the
            // inner part 6..7 leaves the range unchanged, and removing a covering range gives
            // NullRange.
            Assert.Equal(new IntRange(7, 10), r - new IntRange(3, 6));
            Assert.Equal(new IntRange(5, 7), r - new IntRange(8, 12));
            Assert.Equal(r, r - new IntRange(6, 7));
            Assert.True(IntRange.NullRange == r - new IntRange(0, 20));
            Assert.Equal(new IntRange(8, 10), IntRange.Intersection(r, new IntRange(8, 30)));
            Assert.True(IntRange.NullRange == IntRange.Intersection(r, new IntRange(11, 12)));
            // Addition gives the smallest range covering both operands, 1..10 here, even though 3
            // and 4 lie in neither.
            Assert.Equal(new IntRange(1, 10), new IntRange(1, 2) + r);
            // Span counts both ends: 5..10 spans 6.
            Assert.Equal(6, r.Span);
            // A start after the end is rejected.
            Assert.Throws<ArgumentOutOfRangeException>(() => new IntRange(3, 2));
        }

        [Fact]
        public void NamedSearchableAndModifiableCollections()
        {
            var named = new NamedCollection<Item>();
            named.Add(new Item { Name = "a", Id = 1 });
            // A second item with the same name replaces the first. Find returns Id 2 and Members
            // holds one item.
            named.Add(new Item { Name = "a", Id = 2 });
            Assert.Equal(2, named.Find("a").Id);
            Assert.Single(named.Members);
            // Removal matches by name: a fresh Item with Id 0 removes the stored one.
            Assert.True(named.Remove(new Item { Name = "a" }));
            Assert.Null(named.Find("a"));

            var items = new Items();
            Item x = new Item { Name = "x" }, y = new Item { Name = "y", Id = 10 }, z = new Item { Name = "z" };
            items.Add(x); items.Add(y); items.Add(z);
            // Ids are assigned from the running maximum. x with Id 0 gets 1, y keeps its preset
            // 10, and z follows as 11.
            Assert.Equal(new[] { 1, 10, 11 }, new[] { x.Id, y.Id, z.Id });
            // findItem looks up by id, while Find uses the search key.
            Assert.Same(y, items.findItem(10));
            Assert.Same(z, items.Find("k:z"));
            items.removeItem(x);
            Assert.Null(items.findItem(1));
            // Removed items move to DeletedItems. removeAllItems then adds the two remaining,
            // making three.
            Assert.Equal(new object[] { x }, items.DeletedItems.Cast<object>().ToArray());
            items.removeAllItems();
            Assert.Equal(3, items.DeletedItems.Count);
            Assert.Empty(items.Items);
            // clear empties the deleted list and resets MaxId to 0.
            items.clear();
            Assert.Empty(items.DeletedItems);
            Assert.Equal(0, items.MaxId);
        }

        [Fact]
        public void EnumTypesAndValues()
        {
            EnumType colours = EnumType.getType(new object[] { "red", "green", "blue" });
            // getType returns one shared instance for the same values in the same order. Reordered
            // values make a different type.
            Assert.Same(colours, EnumType.getType(new object[] { "red", "green", "blue" }));
            Assert.NotSame(colours, EnumType.getType(new object[] { "blue", "green", "red" }));

            var warm = new EnumValue(new object[] { "blue", "red" }, colours);
            // Values come back in the type's declared order, not the order given, and ToString
            // joins them with commas.
            Assert.Equal(new object[] { "red", "blue" }, warm.Values);
            Assert.Equal("red,blue", warm.ToString());
            Assert.True(warm.IsSuperSetOf(new EnumValue("red", colours)));
            Assert.False(warm.IsSubSetOf(new EnumValue("green", colours)));
            // == compares members, so a separately built value with the same members is equal.
            Assert.True(warm == new EnumValue(new object[] { "red", "blue" }, colours));
            // A value that is not in the type throws.
            Assert.Throws<ArgumentOutOfRangeException>(() => new EnumValue("pink", colours));

            // more than 64 values are held in a bit array
            EnumType big = EnumType.getType(Enumerable.Range(0, 70).Select(i => (object)("v" + i)).ToArray());
            var high = new EnumValue(new object[] { "v69", "v3" }, big);
            // Ordering and set tests also hold across the bit-array case: v3 sorts before v69.
            Assert.Equal(new object[] { "v3", "v69" }, high.Values);
            Assert.True(high.IsSuperSetOf(new EnumValue("v69", big)));
            Assert.False(new EnumValue("v69", big).IsSuperSetOf(high));
        }

        [Fact]
        public void MinMaxHistoryStringGroupAndExpressions()
        {
            var history = new MinMaxHistory();
            history.reset(new DateTime(2020, 1, 1), 5f);
            history.track(new DateTime(2020, 1, 2), 3f);
            history.track(new DateTime(2020, 1, 3), 3f);
            history.track(new DateTime(2020, 1, 4), 9f);
            var other = new MinMaxHistory();
            other.track(new DateTime(2020, 2, 1), 1f);
            // aggregate keeps the lower minimum and the higher maximum with their dates. Other's 1
            // beats the 3 tracked twice, and 9 stays the maximum.
            history.aggregate(other);
            Assert.Equal(new object[] { 1f, new DateTime(2020, 2, 1), 9f, new DateTime(2020, 1, 4) },
                new object[] { history.MinValue, history.MinDate, history.MaxValue, history.MaxDate });

            var ser = new XmlSerializer(typeof(StringGroup));
            var sw = new StringWriter();
            ser.Serialize(sw, new StringGroup { Name = "g", Members = new[] { "a", "b" } });
            // Name is written as an XML attribute.
            Assert.Contains("Name=\"g\"", sw.ToString());
            StringGroup back = (StringGroup)ser.Deserialize(new StringReader(sw.ToString()));
            Assert.Equal(new[] { "a", "b" }, back.Members);

            Assert.Equal(-3, ExpressionUtil.CreateExpression<int, int>(e => Expression.Negate(e))(3));
            Assert.Equal(5, ExpressionUtil.CreateExpression<int, int, int>(Expression.Add)(2, 3));
            // With the extra true argument the int operand is converted, so 1 + 2.5 gives 3.5.
            // Without it, building succeeds but calling the delegate throws.
            Assert.Equal(3.5, ExpressionUtil.CreateExpression<int, double, double>(Expression.Add, true)(1, 2.5));
            var failing = ExpressionUtil.CreateExpression<int, double, double>(Expression.Add);
            Assert.Throws<InvalidOperationException>(() => failing(1, 2.5));
        }
    }
}
