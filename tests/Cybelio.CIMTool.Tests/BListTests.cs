/*
 * Tests the sorted keyed list the code generator uses: entries stay in key order, Add reports
 * where each one landed, keys must be unique, and SetByIndex refuses a key that would break the
 * order.
 */
using System;
using Cybelio.CIMTool.CodeGenerator;
using Xunit;

namespace Cybelio.CIMTool.Tests
{
    // L11: a list sorted by key, reachable by key and by index.
    public class BListTests
    {
        [Fact]
        public void KeepsEntriesSortedAndFindsThemByKeyAndIndex()
        {
            var list = new BList<string, int>();
            list.Add("m", 2);
            // "a" sorts before "m", so Add puts it at index 0 and returns 0, pushing "m" to 1.
            Assert.Equal(0, list.Add("a", 1));
            Assert.Equal(2, list.Add("z", 3));

            Assert.Equal(new[] { "a", "m", "z" }, list.Keys);
            Assert.Equal(2, list.Find("m"));
            Assert.Equal(3, list[2]);
            Assert.Equal(0, list.Find("missing"));
        }

        [Fact]
        public void RefusesDuplicateKeysAndMisplacedIndexes()
        {
            var list = new BList<string, int>();
            list.Add("a", 1);
            list.Add("c", 3);
            Assert.Throws<ArgumentException>(() => list.Add("a", 9));
            // Assert.Throws matches the exact type, so SetByIndex must throw a plain Exception
            // when "c" cannot sit before "a".
            Assert.Throws<Exception>(() => list.SetByIndex(0, "c", 4));

            list.SetByIndex(1, "c", 4);
            Assert.Equal(4, list["c"]);
            Assert.Equal(new[] { 1, 4 }, list.Values);

            // A key that differs from the one at the index is inserted there instead of replacing
            // it, shifting "c" to 2.
            list.SetByIndex(1, "b", 2);
            Assert.Equal(new[] { "a", "b", "c" }, list.Keys);
            Assert.Equal(new[] { 1, 2, 4 }, list.Values);
        }
    }
}
