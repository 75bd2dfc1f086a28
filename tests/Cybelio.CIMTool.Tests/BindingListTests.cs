/*
 * Checks how the bindable lists look to data binding. A ValueMap exposes one property descriptor
 * per entry, and entries with no explicit value take one from their position in the map. The typed
 * collection wrapper describes the properties of its item type, not its own.
 */
using System.ComponentModel;
using Cybelio.CIMTool.Types;
using Xunit;

namespace Cybelio.CIMTool.Tests
{
    // L7: bindable lists shown as element rows; value and bit maps with implicit values.
    public class BindingListTests
    {
        [Fact]
        public void ListShowsOneRowPerElementLabelledByTheElement()
        {
            var map = new ValueMap();
            var off = new ValueMapEntry(map) { Name = "Off" };
            var on = new ValueMapEntry(map) { Name = "On" };
            map.Add(off);
            map.Add(on);

            PropertyDescriptorCollection rows = TypeDescriptor.GetProperties(map);

            Assert.Equal(2, rows.Count);
            // Each row is named "#" plus its index and labelled with the entry's Name, and the
            // row's value is the entry itself.
            Assert.Equal("#1", rows[1].Name);
            Assert.Equal("On", rows[1].DisplayName);
            Assert.Same(on, rows[1].GetValue(map));
            Assert.Equal(typeof(ValueMapEntry), rows[0].PropertyType);
        }

        [Fact]
        public void EntriesWithoutValueTakeTheirPosition()
        {
            var map = new ValueMap();
            var first = new ValueMapEntry(map) { Name = "A" };
            var second = new ValueMapEntry(map) { Name = "B", Value = 7 };
            var third = new ValueMapEntry(map) { Name = "C" };
            map.Add(first);
            map.Add(second);
            map.Add(third);
            // C gets 2, its index, and not 8 after B's 7: the implicit value is the position, not
            // the previous value plus one.
            Assert.Equal(new long?[] { 0, 7, 2 }, new[] { first.Value, second.Value, third.Value });

            var bits = new BitMap();
            var a = new BitMapEntry(bits) { Name = "Read" };
            var b = new BitMapEntry(bits) { Name = "Write" };
            bits.Add(a);
            bits.Add(b);
            // In a BitMap the implicit value is also the position, so Write at index 1 gets 1, and
            // an entry never added to the map gets -1.
            Assert.Equal(1, b.Value);
            Assert.Equal(-1, new BitMapEntry(bits).Value);
        }

        [Fact]
        public void TypedListDescribesItsItemType()
        {
            ITypedList list = new PropertyDataCollectionWrapper();
            Assert.NotNull(list.GetItemProperties(null).Find("IsKey", false));
            Assert.Null(list.GetItemProperties(null).Find("Assembly", false));
            Assert.Equal("PropertyDataWrapper", list.GetListName(null));
        }
    }
}
