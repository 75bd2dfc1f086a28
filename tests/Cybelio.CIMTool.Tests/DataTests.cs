/*
 * Round-trips the export records through DataContractSerializer to check that nested lists, names
 * and enum values come back. One test writes and reads a scope that holds a namespace and a class.
 * The class has a subclass name and a property with a qualifier. The other covers the hierarchy
 * tree and the class info record.
 */
using System.IO;
using System.Runtime.Serialization;
using Cybelio.CIMTool.Data;
using Xunit;

namespace Cybelio.CIMTool.Tests
{
    // L9: export records that survive DataContract serialization.
    public class DataTests
    {
        /// <summary>
        /// Serializes to memory and reads the result back. The stream must first be rewound to 0,
        /// or ReadObject would start at the end of what was written.
        /// </summary>
        internal static T RoundTrip<T>(T value)
        {
            var serializer = new DataContractSerializer(typeof(T));
            using (var stream = new MemoryStream())
            {
                serializer.WriteObject(stream, value);
                stream.Position = 0;
                return (T)serializer.ReadObject(stream);
            }
        }

        [Fact]
        public void ScopeWithClassPropertyAndQualifierRoundTrips()
        {
            var scope = new ManagementScopeData { Name = "CIMV2", Path = @"\\.\ROOT\CIMV2" };
            // Namespaces, SubClasses, Properties and Qualifiers are filled without being assigned,
            // so a new record must already hold these lists.
            scope.Namespaces.Add(new ManagementScopeBaseData { Name = "Sub", Path = @"\\.\ROOT\CIMV2\Sub" });
            var cls = new ManagementClassData { Name = "Win32_Disk", BaseClass = "CIM_Disk", Path = "Win32_Disk" };
            cls.SubClasses.Add("Win32_Floppy");
            // Value is stored as text, so "42" must come back as the same string whatever Type
            // says.
            var property = new PropertyData { Name = "Size", Type = CimType.UInt64, IsLocal = true, Origin = "Win32_Disk", Value = "42" };
            property.Qualifiers.Add(new QualifierData { Name = "Key", Value = "True", PropagatesToSubclass = true });
            cls.Properties.Add(property);
            scope.Classes.Add(cls);

            var back = RoundTrip(scope);

            Assert.Equal(@"\\.\ROOT\CIMV2\Sub", back.Namespaces[0].Path);
            var backClass = back.Classes[0];
            Assert.Equal("CIM_Disk", backClass.BaseClass);
            Assert.Equal("Win32_Floppy", backClass.SubClasses[0]);
            Assert.Equal(CimType.UInt64, backClass.Properties[0].Type);
            Assert.Equal("42", backClass.Properties[0].Value);
            Assert.True(backClass.Properties[0].Qualifiers[0].PropagatesToSubclass);
        }

        [Fact]
        public void HierarchyAndClassInfoKeepAllTheirMembers()
        {
            var root = new Hierarchy { name = "Win32_Service" };
            root.children.Add(new Hierarchy { name = "Win32_SystemDriver" });
            var back = RoundTrip(root);
            Assert.Equal("Win32_SystemDriver", back.children[0].name);

            var info = new ManagementClassInfoData { Name = "CIM_Service", BaseClass = "CIM_LogicalElement" };
            info.SubClasses.Add("Win32_Service");
            Assert.Equal("Win32_Service", RoundTrip(info).SubClasses[0]);
        }
    }
}
