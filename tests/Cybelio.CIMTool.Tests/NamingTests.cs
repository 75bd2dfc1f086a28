/*
 * Tests the naming rules of CodeProvider and NamedElement. Known prefixes are replaced before the
 * management or serialization prefix is added, and AddName turns raw names into unique
 * identifiers. Scope is a minimal NamedElement that only supplies a provider.
 */
using Cybelio.CIMTool.CodeGenerator;
using Xunit;

namespace Cybelio.CIMTool.Tests
{
    // L10: the naming rules that generated code rests on.
    public class NamingTests
    {
        class Scope : NamedElement
        {
            readonly CodeProvider provider;
            public Scope(CodeProvider provider) { this.provider = provider; }
            public override CodeProvider CodeProvider { get { return provider; } }
        }

        static CodeProvider Provider()
        {
            // A serialization prefix of a single space adds nothing, so CIM_Disk becomes just
            // CimDisk.
            var options = new GeneratorOptions { ManagementPrefix = "My", SerializationPrefix = " " };
            var provider = new CodeProvider(CodeLanguage.CSharp, options);
            provider.PrefixReplacements.Add("Win32_", "");
            provider.PrefixReplacements.Add("CIM_", "Cim");
            return provider;
        }

        [Fact]
        public void PrefixesReplaceKnownPrefixes()
        {
            var provider = Provider();
            Assert.Equal("MyDisk", provider.PrefixName("Win32_Disk"));
            Assert.Equal("MyCimDisk", provider.PrefixName("CIM_Disk"));
            Assert.Equal("CimDisk", provider.PrefixSerializationName("CIM_Disk"));
            // The provider reads its options each time it names something, so a later change to
            // SerializationPrefix applies at once.
            provider.GeneratorOptions.SerializationPrefix = "S";
            Assert.Equal("SDisk", provider.PrefixSerializationName("Win32_Disk"));
        }

        [Fact]
        public void AddNameMakesUniqueIdentifiers()
        {
            var scope = new Scope(Provider());
            Assert.Equal("FreeSpace", scope.AddName("free_space"));
            Assert.Equal("ManufacturerName", scope.AddName(" manufacturer name "));
            Assert.Equal("C32Bit", scope.AddName("32Bit"));
            Assert.Equal("ReadOrWrite", scope.AddName("Read/Write"));
            // String and Path get a suffix although they were never added, so they count as taken
            // from the start.
            Assert.Equal("String1", scope.AddName("String"));
            Assert.Equal("Path1", scope.AddName("Path"));
            // FREESPACE differs from FreeSpace only in case, yet it gets a suffix, so uniqueness
            // ignores case.
            Assert.Equal("FREESPACE1", scope.AddName("FREE SPACE"));
            Assert.Equal("FreeSpace", scope.Names["free_space"]);
            Assert.Equal("Reserved", scope.AddName("Reserved"));
            Assert.Equal("Reserved1", scope.AddName("Reserved"));
            Assert.Equal("Reserved2", scope.AddName("Reserved"));
        }
    }
}
